/*
 * Finds fixed-length binary records in a byte stream by their big-endian two-byte ID and turns
 * them into data, background, coefficient, configuration and calibration models. Text forms of
 * data and background records, one value per line, are parsed as well. The Get methods call
 * FindRecordBytes or its async twin and then the matching Parse method, so they share the stream
 * position: each search continues from where the last one stopped. Record content is big-endian
 * and is converted for the host word by word, with the semi-signed rule applied to detector and
 * power readings.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using L200XLibrary.Interfaces;
using L200XLibrary.Models;

#endregion

namespace L200XLibrary.Implementations {
    public class DataRecordParser : IDataRecordParser {
        #region Methods
        #region Public

        #region Data reading from stream
        /// <summary>
        /// Each getter searches forward from the stream's current position for the first record
        /// with its ID. A null result means no complete matching record was found before the end of
        /// the stream.
        /// </summary>
        public async Task<L200XRawDataModel> GetRawDataRecord(Stream stream) {
            var rawBytes = await FindRecordBytesAsync(stream, L200XFirmwareConstants.DATA_RecordID);
            return rawBytes == null ? null : ParseDataRecord(rawBytes);
        }

        public L200XConfigModel GetConfigurationRecord(Stream stream) {
            var rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.CONFIG_RecordID);
            return rawBytes == null ? null : ParseConfigRecord(rawBytes);
        }

        /// <summary>
        /// Unlike the other getters, this returns an empty coefficient model rather than null when
        /// the record is absent.
        /// </summary>
        public L200XCoeffModel GetCoefficientRecord(Stream stream) {
            var model = new L200XCoeffModel();
            var rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.HOUSEK_RecordID);
            if (rawBytes != null)
                model = ParseCoeffRecord(rawBytes);
            return model;
        }

        public L200XBackgroundScatterModel GetUserBackgroundRecord(Stream stream) {
            var rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.ZSCAT_RecordID);
            return rawBytes == null ? null : ParseBackgroundRecord(rawBytes);
        }

        public L200XBackgroundScatterModel GetFactoryBackgroundRecord(Stream stream) {
            var rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.FZSCAT_RecordID);
            if (rawBytes != null)
                return ParseBackgroundRecord(rawBytes);
            return null;
        }

        /// <summary>
        /// The coefficients are split over two records: the first fills the leading
        /// NumTATVCoeffInFirstRecord slots and the second fills the rest. The second search starts
        /// where the first stopped, so TA2 is found only if it lies after TA1. If either record is
        /// missing, the partly filled array is dropped and null is returned.
        /// </summary>
        public double[] GetTARecord(Stream stream) {
            var rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.TA1_RecordID);
            if (rawBytes != null) {
                var result = new double[L200XConfigurationSettings.NumberOfRings];
                ParseTATVRecord(rawBytes, result, true);
                rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.TA2_RecordID);
                if (rawBytes != null) {
                    ParseTATVRecord(rawBytes, result, false);
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Same two-record assembly as GetTARecord, using the TV record IDs.
        /// </summary>
        public double[] GetTVRecord(Stream stream) {
            var rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.TV1_RecordID);
            if (rawBytes != null) {
                var result = new double[L200XConfigurationSettings.NumberOfRings];
                ParseTATVRecord(rawBytes, result, true);
                rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.TV2_RecordID);
                if (rawBytes != null) {
                    ParseTATVRecord(rawBytes, result, false);
                    return result;
                }
            }
            return null;
        }

        public double[] GetDCALRecord(Stream stream) {
            var rawBytes = FindRecordBytes(stream, L200XFirmwareConstants.DCAL_RecordID);
            return rawBytes == null ? null : ParseDCALRecord(rawBytes);
        }
        #endregion

        #region Bytestream searching
        /// <summary>
        /// Only the two-byte ID read is awaited; the content read and the skip run synchronously.
        /// </summary>
        public async Task<byte[]> FindRecordBytesAsync(Stream stream, int recordID) {
            var buffer = new byte[L200XFirmwareConstants.RecordLength_bytes];
            var numIDBytes = sizeof(short);
            var numRecordContentBytes = L200XFirmwareConstants.RecordLength_bytes - numIDBytes;
            while (await stream.ReadAsync(buffer, 0, numIDBytes) == numIDBytes) {
                if (SwapBytes(BitConverter.ToInt16(buffer, 0)) == recordID &&
                    stream.Read(buffer, numIDBytes, numRecordContentBytes) == numRecordContentBytes)
                    return buffer;
                stream.Seek(numRecordContentBytes, SeekOrigin.Current);
            }
            return null;
        }

        /// <summary>
        /// Expects a seekable stream positioned on a record boundary, with every record exactly
        /// RecordLength_bytes long. On a match the whole record, ID included, comes back in a fresh
        /// buffer and the stream is left just past it. Otherwise the content is skipped with a
        /// relative seek; if RecordLength_bytes were 128, each miss would read 2 bytes and seek
        /// 126.
        /// </summary>
        public byte[] FindRecordBytes(Stream stream, int recordID) {
            var buffer = new byte[L200XFirmwareConstants.RecordLength_bytes];
            var numIDBytes = sizeof(short); // 2 bytes
            var numRecordContentBytes = L200XFirmwareConstants.RecordLength_bytes - numIDBytes;
            while (stream.Read(buffer, 0, numIDBytes) == numIDBytes) {
                // SwapBytes yields an unsigned value from 0 to 65535 before the comparison, so
                // only a recordID in that range can match.
                if (SwapBytes(BitConverter.ToInt16(buffer, 0)) == recordID &&
                    stream.Read(buffer, numIDBytes, numRecordContentBytes) == numRecordContentBytes)
                    return buffer;
                stream.Seek(numRecordContentBytes, SeekOrigin.Current);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Leaves the stream at the start of the matching record, not after it, by seeking back
        /// over the two ID bytes it just read. A following FindRecordBytes with the same ID
        /// therefore matches at once. Returns false at the end of the stream.
        /// </summary>
        public bool MoveStreamToRecord(Stream stream, int recordID) {
            var recordIDSize = sizeof(short);
            var buffer = new byte[recordIDSize];
            while (stream.Read(buffer, 0, recordIDSize) == recordIDSize) {
                if (SwapBytes(BitConverter.ToInt16(buffer, 0)) == recordID) {
                    stream.Seek(-recordIDSize, SeekOrigin.Current);
                    return true;
                }
                stream.Seek(L200XFirmwareConstants.RecordLength_bytes - recordIDSize, SeekOrigin.Current);
            }
            return false;
        }

        #region Record Parsing
        /// <summary>
        /// Skips the two ID bytes and reads the rest as big-endian 16-bit words. After the detector
        /// loop, i equals DetectorCounts.Length, so each i++ below takes the next word in the fixed
        /// order.
        /// </summary>
        public L200XRawDataModel ParseDataRecord(byte[] byteRecord) {
            if (byteRecord.Length < L200XFirmwareConstants.RecordLength_bytes)
                throw new Exception("Cannot parse incomplete L200X data record");
            var uints = ConvertByteArrayToUshort(byteRecord, sizeof(short));
            var model = new L200XRawDataModel();
            int i;
            for (i = 0; i < model.DetectorCounts.Length; i++)
                model.DetectorCounts[i] = Convert2SemiSignedInt(uints[i]);
            model.TransmittedPower = Convert2SemiSignedInt(uints[i++]);
            model.SupplyVoltage = uints[i++];
            model.AnalogInput1 = uints[i++];
            model.ReferencePower = Convert2SemiSignedInt(uints[i++]);
            model.Depth = uints[i++];
            model.Temperature = uints[i++];
            model.Year = uints[i++];
            model.Month = uints[i++];
            model.Day = uints[i++];
            model.Hour = uints[i++];
            model.Minute = uints[i++];
            model.Second = uints[i++];
            model.AnalogInput2 = uints[i++];
            model.EstimatedMeanDiameter = uints[i++];
            model.EstimatedConcentration = uints[i++];
            model.Humidity = uints[i++];
            model.AccelerometerX = uints[i++];
            model.AccelerometerY = uints[i++];
            model.AccelerometerZ = uints[i++];
            model.RawPressure_msw = uints[i++];
            model.RawPressure_lsw = uints[i++];
            model.AmbientLight = uints[i++];
            model.AnalogInput3 = uints[i++];
            return model;
        }

        /// <summary>
        /// Same word layout as ParseDataRecord(byte[]), except that the slot read there as
        /// EstimatedConcentration is read here as EffectivePathlength.
        /// </summary>
        public L200XBackgroundScatterModel ParseBackgroundRecord(byte[] byteRecord) {
            if (byteRecord.Length < L200XFirmwareConstants.RecordLength_bytes)
                throw new Exception("Cannot parse incomplete L200X data record");
            var uints = ConvertByteArrayToUshort(byteRecord, sizeof(short));
            var model = new L200XBackgroundScatterModel();
            int i;
            for (i = 0; i < model.DetectorCounts.Length; i++)
                model.DetectorCounts[i] = Convert2SemiSignedInt(uints[i]);
            model.TransmittedPower = Convert2SemiSignedInt(uints[i++]);
            model.SupplyVoltage = uints[i++];
            model.AnalogInput1 = uints[i++];
            model.ReferencePower = Convert2SemiSignedInt(uints[i++]);
            model.Depth = uints[i++];
            model.Temperature = uints[i++];
            model.Year = uints[i++];
            model.Month = uints[i++];
            model.Day = uints[i++];
            model.Hour = uints[i++];
            model.Minute = uints[i++];
            model.Second = uints[i++];
            model.AnalogInput2 = uints[i++];
            model.EstimatedMeanDiameter = uints[i++];
            model.EffectivePathlength = uints[i++];
            model.Humidity = uints[i++];
            model.AccelerometerX = uints[i++];
            model.AccelerometerY = uints[i++];
            model.AccelerometerZ = uints[i++];
            model.RawPressure_msw = uints[i++];
            model.RawPressure_lsw = uints[i++];
            model.AmbientLight = uints[i++];
            model.AnalogInput3 = uints[i++];
            return model;
        }

        /// <summary>
        /// Text form of a data record: one value per CR-separated line, 59 lines in the same order
        /// as the binary layout.
        /// </summary>
        public L200XRawDataModel ParseDataRecord(string stringRecord) {
            // Trim keeps a trailing carriage return from adding an empty last entry. Lines beyond
            // the ones consumed are ignored.
            var lines = stringRecord.Trim().Split('\r');
            if (lines.Length < 59)
                throw new Exception("Cannot parse incomplete L200X data record");
            var model = new L200XRawDataModel();
            int i;
            for (i = 0; i < model.DetectorCounts.Length; i++)
                model.DetectorCounts[i] = double.TryParse(lines[i], out var detector) ? detector : 0;
            model.TransmittedPower = double.TryParse(lines[i++], out var transPower) ? transPower : 0;
            model.SupplyVoltage = ushort.TryParse(lines[i++], out var tShort) ? tShort : (ushort)0;
            model.AnalogInput1 = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.ReferencePower = double.TryParse(lines[i++], out transPower) ? transPower : 0;
            model.Depth = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Temperature = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Year = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Month = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Day = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Hour = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Minute = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Second = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AnalogInput2 = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.EstimatedMeanDiameter = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.EstimatedConcentration = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Humidity = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AccelerometerX = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AccelerometerY = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AccelerometerZ = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.RawPressure_msw = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.RawPressure_lsw = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AmbientLight = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AnalogInput3 = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            return model;
        }

        /// <summary>
        /// Text twin of ParseBackgroundRecord(byte[]). It follows the same order and zero fallback
        /// as the text ParseDataRecord, with EffectivePathlength in the slot that holds
        /// EstimatedConcentration there.
        /// </summary>
        public L200XBackgroundScatterModel ParseBackgroundRecord(string stringRecord) {
            var lines = stringRecord.Trim().Split('\r');
            if (lines.Length < 59)
                throw new Exception("Cannot parse incomplete L200X background record");
            var model = new L200XBackgroundScatterModel();
            int i;
            for (i = 0; i < model.DetectorCounts.Length; i++)
                model.DetectorCounts[i] = double.TryParse(lines[i], out var detector) ? detector : 0;
            model.TransmittedPower = double.TryParse(lines[i++], out var transPower) ? transPower : 0;
            model.SupplyVoltage = ushort.TryParse(lines[i++], out var tShort) ? tShort : (ushort)0;
            model.AnalogInput1 = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.ReferencePower = double.TryParse(lines[i++], out transPower) ? transPower : 0;
            model.Depth = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Temperature = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Year = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Month = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Day = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Hour = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Minute = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Second = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AnalogInput2 = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.EstimatedMeanDiameter = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.EffectivePathlength = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.Humidity = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AccelerometerX = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AccelerometerY = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AccelerometerZ = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.RawPressure_msw = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.RawPressure_lsw = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AmbientLight = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            model.AnalogInput3 = ushort.TryParse(lines[i++], out tShort) ? tShort : (ushort)0;
            return model;
        }

        /// <summary>
        /// After the two ID bytes the record is read as big-endian 32-bit floats. The first 17 are
        /// assigned in the order below and any later ones are ignored.
        /// </summary>
        public L200XCoeffModel ParseCoeffRecord(byte[] byteRecord) {
            if (byteRecord.Length < L200XFirmwareConstants.RecordLength_bytes)
                throw new Exception("Cannot parse incomplete L200X coefficients record");
            var floats = ConvertByteArrayToSingle(byteRecord, sizeof(short));
            var model = new L200XCoeffModel();
            var i = 0;
            model.PressureSensorGain = floats[i++];
            model.PressureSensorOffset = floats[i++];
            model.DepthDisplayFactor = floats[i++];
            model.DepthDisplayOffset = floats[i++];
            model.SupplyVoltageGain = floats[i++];
            model.SupplyVoltageOffset = floats[i++];
            model.ThermistorA = floats[i++];
            model.ThermistorB = floats[i++];
            model.ThermistorC = floats[i++];
            model.ThermistorSlope = floats[i++];
            model.ThermistorOffset = floats[i++];
            model.TemperatureDisplayFactor = floats[i++];
            model.TemperatureDisplayoffset = floats[i++];
            model.EstimatedConcentrationScaleFactor = floats[i++];
            model.EstimatedMeanDiameterScaleFactor = floats[i++];
            model.LaserReferenceScale = floats[i++];
            model.LaserTransmissionScale = floats[i++];
            return model;
        }

        public L200XConfigModel ParseConfigRecord(byte[] byteRecord) {
            if (byteRecord.Length < L200XFirmwareConstants.RecordLength_bytes)
                throw new Exception("Cannot parse incomplete L200X configuration record");
            var model = new L200XConfigModel();
            // BinaryReader reads the fields one after another from the start of the array and
            // decodes integers as little-endian, so each integer goes through SwapBytes to be read
            // as big-endian. The layout consumed is a 20-byte name, shorts and ints, one-byte
            // booleans at offsets 32 and 33, and two more 20-byte text fields, with the last field
            // ending at byte 106.
            using (var reader = new BinaryReader(new MemoryStream(byteRecord), System.Text.Encoding.ASCII)) {
                // ASCII decoding takes one byte per character, so each text field is exactly 20
                // bytes even when non-ASCII bytes appear.
                model.Name = new string(reader.ReadChars(20));
                model.SerialNumber = SwapBytes(reader.ReadInt16());
                model.FirmwareVersion = SwapBytes(reader.ReadInt16());
                model.VCC = SwapBytes(reader.ReadInt32());
                model.FullPathlength = SwapBytes(reader.ReadInt16());
                model.EffectivePathlength = SwapBytes(reader.ReadInt16());
                // ReadBoolean consumes one byte and returns true for any nonzero value.
                model.BioBlock = reader.ReadBoolean();
                model.SettlingColumn = reader.ReadBoolean();
                model.AnalogConcentrationScale = SwapBytes(reader.ReadInt16());
                // The enum casts accept any number, including values that have no named member.
                model.EndcapConfiguration = (EndcapConfigurationType)SwapBytes(reader.ReadInt16());
                model.StartCondition = (StartConditionType)SwapBytes(reader.ReadInt16());
                model.StartConditionData = new string(reader.ReadChars(20));
                model.StopCondition = (StopConditionType)SwapBytes(reader.ReadInt16());
                model.StopConditionData = new string(reader.ReadChars(20));
                model.MeasurementsPerAverage = SwapBytes(reader.ReadInt16());
                model.SampleInterval = SwapBytes(reader.ReadInt16());
                model.SampleMode = (SamplingModeType)SwapBytes(reader.ReadInt16());
                model.SamplesPerBurst = SwapBytes(reader.ReadInt16());
                model.BurstInterval = SwapBytes(reader.ReadInt16());
                model.TransmitRaw = SwapBytes(reader.ReadInt16());
                model.LifetimeSamples = SwapBytes(reader.ReadInt32());
                model.LifetimeLaserOn = SwapBytes(reader.ReadInt32());
                model.SupportBoard = SwapBytes(reader.ReadInt16());
                model.AmbientLightSubtraction = SwapBytes(reader.ReadInt16());
            }
            return model;
        }

        /// <summary>
        /// The first word after the ID divides each of the next NumberOfRings words; a divisor of
        /// 1000 and a word of 2500 give 2.5. Because the division is done in double, a zero divisor
        /// gives Infinity, or NaN for a zero word, rather than an exception. A short array simply
        /// yields fewer values.
        /// </summary>
        public double[] ParseDCALRecord(byte[] byteRecord) {
            var ushorts = ConvertByteArrayToUshort(byteRecord, sizeof(short));
            var DCALScaleFactor = ushorts[0];
            return ushorts.Skip(1).Take(L200XConfigurationSettings.NumberOfRings)
                .Select(x => (double)x / DCALScaleFactor).ToArray();
        }

        /// <summary>
        /// Fills one part of a TA or TV array from a single record. With a 10-slot destination and
        /// a first-record count of 6, the first call copies 6 floats into slots 0 to 5 and the
        /// second copies 4 into slots 6 to 9. Array.Copy throws if the record holds fewer floats
        /// than the slice needs.
        /// </summary>
        public void ParseTATVRecord(byte[] byteRecord, double[] destination, bool firstRecord) {
            var floats = ConvertByteArrayToSingle(byteRecord, sizeof(short));
            int destinationIndex, length;
            if (firstRecord) {
                destinationIndex = 0;
                length = L200XFirmwareConstants.NumTATVCoeffInFirstRecord;
            }
            else {
                destinationIndex = L200XFirmwareConstants.NumTATVCoeffInFirstRecord;
                length = destination.Length - L200XFirmwareConstants.NumTATVCoeffInFirstRecord;
            }
            Array.Copy(floats, 0, destination, destinationIndex, length);
        }
        #endregion

        #region Bytestream conversions
        /// <summary>
        /// Converts all bytes from startIndex onward into 16-bit words, rounding the word count up.
        /// Buffer.BlockCopy copies in host byte order, so on little-endian hosts each word is
        /// swapped: the bytes 0x01 0x02 become 0x0102 = 258. An odd trailing byte fills only half
        /// of the last word.
        /// </summary>
        private ushort[] ConvertByteArrayToUshort(byte[] bytes, int startIndex) {
            var byteLen = bytes.Length - startIndex;
            var uints = new ushort[(int)Math.Ceiling(byteLen / (double)sizeof(ushort))];
            Buffer.BlockCopy(bytes, startIndex, uints, 0, byteLen);
            if (BitConverter.IsLittleEndian)
                for (var i = 0; i < uints.Length; i++)
                    uints[i] = SwapBytes((short)uints[i]);
            return uints;
        }

        /// <summary>
        /// Float counterpart of ConvertByteArrayToUshort. It works in four-byte groups, rounds the
        /// count up and reverses all four bytes on little-endian hosts, so big-endian floats read
        /// correctly.
        /// </summary>
        private float[] ConvertByteArrayToSingle(byte[] bytes, int startIndex) {
            var byteLen = bytes.Length - startIndex;
            var floats = new float[(int)Math.Ceiling(byteLen / (double)sizeof(float))];
            Buffer.BlockCopy(bytes, startIndex, floats, 0, byteLen);
            if (BitConverter.IsLittleEndian)
                for (var i = 0; i < floats.Length; i++)
                    floats[i] = SwapBytes(floats[i]);
            return floats;
        }
        #endregion
        #endregion

        #region Private
        #region Parsing methods
        // instead call IPAddress.NetworkToHostOrder, they have gone through pains to make this work on little-endian systems even though network order is big-endian.
        private ushort SwapBytes(short value) { return (ushort)IPAddress.NetworkToHostOrder(value); }

        /// <summary>
        /// 32-bit version: reads a big-endian int as an unsigned host value.
        /// </summary>
        private uint SwapBytes(int value) { return (uint)IPAddress.NetworkToHostOrder(value); }

        /// <summary>
        /// Reverses the bytes whatever the host is. It is only called from
        /// ConvertByteArrayToSingle, and only on little-endian hosts.
        /// </summary>
        private float SwapBytes(float value) {
            var bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        /// Gets the unsigned 16-bit word widened to int, so the input ranges over 0 to 65535.
        /// Values up to SemiSignedMax come back unchanged.
        /// </summary>
        private int Convert2SemiSignedInt(int value) {
            if (value > L200XFirmwareConstants.SemiSignedMax) value -= L200XFirmwareConstants.SemiSignedSubtract; // handle L200X 2 semi-signed int instead of int
            return value;
        }
        #endregion
        #endregion
        #endregion
    }
}
