/*
 * Writes instrument data to binary files. One method replaces a file with a byte array; the other
 * appends one raw data record as a sequence of 16-bit big-endian words. Fields that may be
 * negative are first folded into unsigned range, and every word goes through the same big-endian
 * conversion.
 */
using L200XLibrary.Interfaces;
using L200XLibrary.Models;
using System;
using System.IO;

namespace L200XLibrary.Implementations
{
    public class RawBinaryFileWriter : IRawBinaryFileWriter
    {
        public void WriteBytes(string filename, byte[] bytes)
        {
            // FileMode.Create truncates an existing file, so each call replaces the whole file.
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void WriteRawDataRecord(string filename, L200XRawDataModel record)
        {
            // Append mode lets successive calls build a file record by record, and the write order
            // below is the record layout, starting with the DATA_RecordID marker. With 36 detector
            // counts a record is 1 + 36 + 23 words, or 120 bytes, which equals RecordLength_bytes.
            using (FileStream stream = new FileStream(filename, FileMode.Append))
            {
                WriteUshortBytes(stream, L200XFirmwareConstants.DATA_RecordID);
                for (int i = 0; i < record.DetectorCounts.Length; i++)
                {
                    WriteSemiSignedUshort(stream, (int)record.DetectorCounts[i]);
                }
                WriteSemiSignedUshort(stream, (int)record.TransmittedPower);
                WriteUshortBytes(stream, record.SupplyVoltage);
                WriteUshortBytes(stream, record.AnalogInput1);
                WriteSemiSignedUshort(stream, (int)record.ReferencePower);
                WriteUshortBytes(stream, record.Depth);
                WriteUshortBytes(stream, record.Temperature);
                WriteUshortBytes(stream, record.Year);
                WriteUshortBytes(stream, record.Month);
                WriteUshortBytes(stream, record.Day);
                WriteUshortBytes(stream, record.Hour);
                WriteUshortBytes(stream, record.Minute);
                WriteUshortBytes(stream, record.Second);
                WriteUshortBytes(stream, record.AnalogInput2);
                WriteUshortBytes(stream, record.EstimatedMeanDiameter);
                WriteUshortBytes(stream, record.EstimatedConcentration);
                WriteUshortBytes(stream, record.Humidity);
                WriteUshortBytes(stream, record.AccelerometerX);
                WriteUshortBytes(stream, record.AccelerometerY);
                WriteUshortBytes(stream, record.AccelerometerZ);
                WriteUshortBytes(stream, record.RawPressure_msw);
                WriteUshortBytes(stream, record.RawPressure_lsw);
                WriteUshortBytes(stream, record.AmbientLight);
                WriteUshortBytes(stream, record.AnalogInput3);
            }
        }

        private void WriteSemiSignedUshort(Stream stream, int value)
        {
            // Negative values are stored in two's-complement form by adding 65536, so −1 becomes
            // 65535 and −2 becomes 65534.
            if (value < 0)
            {
                value += L200XFirmwareConstants.SemiSignedSubtract;
            }
            WriteUshortBytes(stream, (ushort)value);
        }
        private void WriteUshortBytes(Stream stream, ushort value)
        {
            stream.Write(GetBigEndianBytes(value), 0, 2);
        }
        private byte[] GetBigEndianBytes(ushort value)
        {
            byte[] output = BitConverter.GetBytes(value);
            // BitConverter uses host byte order; reversing on little-endian hosts makes 0x1234
            // come out as 0x12, 0x34 on every platform.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(output);
            }
            return output;
        }
    }
}
