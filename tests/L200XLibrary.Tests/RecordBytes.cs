/*
 * Builds the byte arrays, model objects and raw files that the tests feed to the library. Each
 * record is 120 bytes, with big-endian 16-bit values written through Put. Words, Floats and
 * Background fill records that start with a record ID, while Config puts a name where the ID would
 * go. WriteRawFile puts nine such header records in front of data records made by DataRecord.
 * TempPath gives each call its own new folder, so tests never share a file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using L200XLibrary.Implementations;
using L200XLibrary.Models;

namespace L200XLibrary.Tests
{
    /// <summary>
    /// Builds 120-byte big-endian records and small raw files for the tests.
    /// </summary>
    internal static class RecordBytes
    {
        /// <summary>
        /// Word i goes at offset 2 + 2i, after the two ID bytes. A 60th word would start at offset
        /// 120 and throw, because the record is only 120 bytes long.
        /// </summary>
        public static byte[] Words(ushort id, params ushort[] words)
        {
            var record = new byte[120];
            Put(record, 0, id);
            for (int i = 0; i < words.Length; i++)
                Put(record, 2 + 2 * i, words[i]);
            return record;
        }

        public static byte[] Floats(ushort id, params float[] floats)
        {
            var record = new byte[120];
            Put(record, 0, id);
            for (int i = 0; i < floats.Length; i++)
                BitConverter.GetBytes(floats[i]).Reverse().ToArray().CopyTo(record, 2 + 4 * i);
            return record;
        }

        /// <summary>
        /// A configuration record: the ID bytes start the 20-byte name, then serial, firmware, VCC,
        /// full and effective pathlength.
        /// </summary>
        public static byte[] Config(ushort serial, uint vcc, ushort effectivePathlength)
        {
            var record = new byte[120];
            Encoding.ASCII.GetBytes("LI TEST").CopyTo(record, 0);
            Put(record, 20, serial);
            Put(record, 22, 1413);
            // VCC is split into a high word at offset 24 and a low word at offset 26. For example,
            // 40000 is below 65536, so it gives 0 and then 40000.
            Put(record, 24, (ushort)(vcc >> 16));
            Put(record, 26, (ushort)vcc);
            Put(record, 28, 2500);
            Put(record, 30, effectivePathlength);
            return record;
        }

        /// <summary>
        /// A background record with every ring at ringCount and the given powers.
        /// </summary>
        public static byte[] Background(ushort id, ushort ringCount, ushort transmitted, ushort reference)
        {
            // 36 ring words come first, so the four trailing words are at word indexes 36 to 39,
            // which are offsets 74, 76, 78 and 80. Here 1200 and 0 are fixed values.
            var words = Enumerable.Repeat(ringCount, 36).Concat(new ushort[] { transmitted, 1200, 0, reference }).ToArray();
            return Words(id, words);
        }

        public static L200XBackgroundScatterModel Scatter(double ring, double transmitted, double reference)
        {
            return new L200XBackgroundScatterModel { DetectorCounts = Enumerable.Repeat(ring, 36).ToArray(), TransmittedPower = transmitted, ReferencePower = reference };
        }

        public static L200XRawDataModel DataRecord(int seed)
        {
            var record = new L200XRawDataModel
            {
                DetectorCounts = Enumerable.Range(0, 36).Select(k => (double)(seed * 10 + k * 7 - 20)).ToArray(),
                TransmittedPower = 900 + seed, ReferencePower = 1000, SupplyVoltage = 1200, Depth = 1010, Temperature = 25000,
                Year = 2026, Month = 12, Day = 14, Hour = 1, Minute = 2, Second = (ushort)seed,
                EstimatedConcentration = (ushort)(seed + 1), AnalogInput3 = (ushort)(seed + 2)
            };
            return record;
        }

        /// <summary>
        /// The nine header records in a raw file's order, then the data records.
        /// </summary>
        public static void WriteRawFile(string path, params L200XRawDataModel[] dataRecords)
        {
            // The order is configuration, DCAL (37 words of 1000), TV1, TV2, TA1, TA2, HOUSEK,
            // FZSCAT, ZSCAT.
            var header = new[] {
                Config(2028, 40000, 2500),
                Words(L200XFirmwareConstants.DCAL_RecordID, Enumerable.Repeat((ushort)1000, 37).ToArray()),
                Floats(L200XFirmwareConstants.TV1_RecordID, 1, 2), Floats(L200XFirmwareConstants.TV2_RecordID, 3),
                Floats(L200XFirmwareConstants.TA1_RecordID, 4, 5), Floats(L200XFirmwareConstants.TA2_RecordID, 6),
                Floats(L200XFirmwareConstants.HOUSEK_RecordID, 0, 0, 0.01f, -10, 0, 0, 0, 0, 0, 1, 0, 0.001f, -5, 0.1f, 0.1f, 0.0007f, 0.0007f),
                Background(L200XFirmwareConstants.FZSCAT_RecordID, 50, 1300, 1400),
                Background(L200XFirmwareConstants.ZSCAT_RecordID, 40, 1000, 1000) };
            // The header is written in one call, and then each data record goes to the same path
            // through its own writer.
            new RawBinaryFileWriter().WriteBytes(path, header.SelectMany(x => x).ToArray());
            foreach (var record in dataRecords)
                new RawBinaryFileWriter().WriteRawDataRecord(path, record);
        }

        /// <summary>
        /// Records every report as it comes, on the caller's thread.
        /// </summary>
        public class Progress : IProgress<double>
        {
            /// <summary>
            /// Reports are kept in call order, and nothing locks the list.
            /// </summary>
            public System.Collections.Generic.List<double> Reports = new System.Collections.Generic.List<double>();
            public void Report(double value) { Reports.Add(value); }
        }

        public static string TempPath(string name)
        {
            // Format "N" gives 32 hex digits with no hyphens. Only this folder is created, so a
            // name such as "missing/x" points into a folder that does not exist.
            var folder = Path.Combine(Path.GetTempPath(), "L200XTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        public static void Put(byte[] record, int offset, ushort value)
        {
            // The high byte comes first. For example, 2028 = 0x07EC is stored as 0x07, 0xEC.
            record[offset] = (byte)(value >> 8);
            record[offset + 1] = (byte)value;
        }
    }
}
