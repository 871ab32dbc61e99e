/*
 * Exercises DataRecordParser with inputs built in place: "\r"-separated text data and background
 * records, 120-byte binary records made by RecordBytes, and a file written by RawBinaryFileWriter.
 * The cases cover the mapping of all 59 values to fields, rejection of short input, a
 * write-then-read round trip, forward-only searches shared by the sync and async methods, and the
 * coefficient, configuration, DCAL and TA/TV header layouts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using L200XLibrary.Implementations;
using L200XLibrary.Models;
using Xunit;

namespace L200XLibrary.Tests
{
    public class DataRecordParserTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets a fresh parser.
        /// </summary>
        private readonly DataRecordParser _parser = new DataRecordParser();

        [Fact]
        public void ParseDataRecordFromTextPutsEveryValueInItsField()
        {
            // The values 3, 6, ... 177 are distinct and differ from their positions, so a field
            // read from the wrong slot fails; TransmittedPower, the 37th value, must be 111.
            var values = Enumerable.Range(1, 59).Select(x => x * 3).ToArray();
            var record = _parser.ParseDataRecord(string.Join("\r", values) + "\r");

            Assert.Equal(values.Take(36).Select(x => (double)x), record.DetectorCounts);
            var fields = new double[] { record.TransmittedPower, record.SupplyVoltage, record.AnalogInput1, record.ReferencePower,
                record.Depth, record.Temperature, record.Year, record.Month, record.Day, record.Hour, record.Minute, record.Second,
                record.AnalogInput2, record.EstimatedMeanDiameter, record.EstimatedConcentration, record.Humidity,
                record.AccelerometerX, record.AccelerometerY, record.AccelerometerZ, record.RawPressure_msw,
                record.RawPressure_lsw, record.AmbientLight, record.AnalogInput3 };
            Assert.Equal(values.Skip(36).Select(x => (double)x), fields);

            // Assert.Throws<Exception> needs exactly Exception, not a subclass. Here 58 values
            // without a trailing separator must fail with this message, while the call above shows
            // that a trailing "\r" is accepted.
            var ex = Assert.Throws<Exception>(() => _parser.ParseDataRecord(string.Join("\r", values.Take(58))));
            Assert.Equal("Cannot parse incomplete L200X data record", ex.Message);
        }

        [Fact]
        public void ParseBackgroundRecordFromTextReadsPathlengthInTheConcentrationSlot()
        {
            var values = Enumerable.Range(1, 59).Select(x => x.ToString()).ToArray();
            // An unparsable value in a ring slot is expected to read as 0 rather than throw.
            values[3] = "junk";
            var record = _parser.ParseBackgroundRecord(string.Join("\r", values));
            Assert.Equal(new double[] { 1, 2, 3, 0, 5 }, record.DetectorCounts.Take(5));
            // The 51st value of a background holds the effective pathlength where a data record
            // holds EstimatedConcentration; this input also has no trailing separator.
            Assert.Equal(new double[] { 37, 40, 51, 52, 59 }, new double[] { record.TransmittedPower, record.ReferencePower, record.EffectivePathlength, record.Humidity, record.AnalogInput3 });
            Assert.Throws<Exception>(() => _parser.ParseBackgroundRecord(string.Join("\r", values.Take(58))));
        }

        [Fact]
        public async Task AWrittenDataRecordReadsBackEqual()
        {
            var path = RecordBytes.TempPath("records.RBN");
            var written = RecordBytes.DataRecord(0);
            written.AnalogInput1 = 11;
            written.AnalogInput2 = 12;
            written.EstimatedMeanDiameter = 13;
            written.Humidity = 14;
            written.AccelerometerX = 15;
            written.AccelerometerY = 16;
            written.AccelerometerZ = 17;
            written.RawPressure_msw = 18;
            written.RawPressure_lsw = 19;
            written.AmbientLight = 20;
            new RawBinaryFileWriter().WriteRawDataRecord(path, written);

            using (var stream = File.OpenRead(path))
            {
                var read = await _parser.GetRawDataRecord(stream);
                // Checks first that the helper's record has negative counts, so the round trip is
                // shown to keep them.
                Assert.Contains(read.DetectorCounts, x => x < 0);
                Assert.Equal(written.DetectorCounts, read.DetectorCounts);
                foreach (var property in typeof(L200XRawDataModel).GetProperties().Where(x => x.Name != "DetectorCounts"))
                    Assert.Equal(property.GetValue(written), property.GetValue(read));
                // After the only record, a second read returns null instead of throwing.
                Assert.Null(await _parser.GetRawDataRecord(stream));
            }
        }

        [Fact]
        public async Task SearchesSkipOtherRecordsAndStopAtTheEnd()
        {
            var bytes = new[] { RecordBytes.Words(0x1111, 1), RecordBytes.Words(0xDADA, 2), RecordBytes.Words(0x2222, 3), RecordBytes.Words(0xDADA, 4) }
                .SelectMany(x => x).ToArray();
            using (var stream = new MemoryStream(bytes))
            {
                // The sync and async searches share the stream position. The first finds the
                // record with payload 2, the second continues to payload 4, and both give null
                // once the stream is spent.
                Assert.Equal(RecordBytes.Words(0xDADA, 2), _parser.FindRecordBytes(stream, 0xDADA));
                Assert.Equal(RecordBytes.Words(0xDADA, 4), await _parser.FindRecordBytesAsync(stream, 0xDADA));
                Assert.Null(_parser.FindRecordBytes(stream, 0xDADA));
                Assert.Null(await _parser.FindRecordBytesAsync(stream, 0xDADA));

                stream.Position = 0;
                Assert.True(_parser.MoveStreamToRecord(stream, 0x2222));
                // 240 is two 120-byte records, so MoveStreamToRecord leaves the stream at the
                // start of the 0x2222 record rather than after it.
                Assert.Equal(240, stream.Position);
                Assert.False(_parser.MoveStreamToRecord(stream, 0x3333));
            }
        }

        [Fact]
        public void ParsesHeaderRecords()
        {
            // Values 1 to 17 are distinct, so each float must land in the field listed at its
            // position.
            var coefficients = _parser.ParseCoeffRecord(RecordBytes.Floats(0xCEC0, Enumerable.Range(1, 17).Select(x => (float)x).ToArray()));
            Assert.Equal(Enumerable.Range(1, 17).Select(x => (double)x), new[] { coefficients.PressureSensorGain, coefficients.PressureSensorOffset,
                coefficients.DepthDisplayFactor, coefficients.DepthDisplayOffset, coefficients.SupplyVoltageGain, coefficients.SupplyVoltageOffset,
                coefficients.ThermistorA, coefficients.ThermistorB, coefficients.ThermistorC, coefficients.ThermistorSlope, coefficients.ThermistorOffset,
                coefficients.TemperatureDisplayFactor, coefficients.TemperatureDisplayoffset, coefficients.EstimatedConcentrationScaleFactor,
                coefficients.EstimatedMeanDiameterScaleFactor, coefficients.LaserReferenceScale, coefficients.LaserTransmissionScale });

            var bytes = RecordBytes.Config(2028, 34973, 2400);
            bytes[32] = 1;
            // Each word put here is a field the parser decodes: 3 at offset 36 reads as endcap
            // SettlingColumn, 2 at 38 as start condition Time, 5 at 60 as stop SampleNumber, and 1
            // at 86 as Burst sampling.
            RecordBytes.Put(bytes, 36, 3);
            RecordBytes.Put(bytes, 38, 2);
            Encoding.ASCII.GetBytes("2017/05/10 11:30:00").CopyTo(bytes, 40);
            RecordBytes.Put(bytes, 60, 5);
            RecordBytes.Put(bytes, 82, 30);
            RecordBytes.Put(bytes, 86, 1);
            RecordBytes.Put(bytes, 90, 600);
            RecordBytes.Put(bytes, 104, 9);
            var config = _parser.ParseConfigRecord(bytes);
            Assert.Equal(new double[] { 2028, 1.413, 34973, 25, 24, 30, 600, 9 }, new double[] { config.SerialNumber, config.FirmwareVersionDouble,
                config.VCC, config.FullPathlength_mm, config.EffectivePathlength_mm, config.MeasurementsPerAverage, config.BurstInterval,
                config.AmbientLightSubtraction });
            Assert.True(config.BioBlock && !config.SettlingColumn);
            Assert.Equal(EndcapConfigurationType.SettlingColumn, config.EndcapConfiguration);
            Assert.Equal(StartConditionType.Time, config.StartCondition);
            // The start-condition text sits in a fixed-width field padded with NULs, hence the
            // trim.
            Assert.Equal("2017/05/10 11:30:00", config.StartConditionData.TrimEnd('\0'));
            Assert.Equal(StopConditionType.SampleNumber, config.StopCondition);
            Assert.Equal(SamplingModeType.Burst, config.SampleMode);

            // Words 1000, 1500, ... 19500 give 36 values: 1500 becomes 1.5 and 19000 becomes 19.0,
            // so the first and last data words are not among the outputs.
            var dcal = _parser.ParseDCALRecord(RecordBytes.Words(0xAEEA, Enumerable.Range(0, 38).Select(x => (ushort)(x == 0 ? 1000 : 1000 + x * 500)).ToArray()));
            Assert.Equal(36, dcal.Length);
            Assert.Equal(new[] { 1.5, 19.0 }, new[] { dcal[0], dcal[35] });

            var table = new double[36];
            // The table is filled in two parts: the first record (flag true) writes entries 0 to
            // 28, the second (flag false) entries 29 to 35.
            _parser.ParseTATVRecord(RecordBytes.Floats(0xAC0F, Enumerable.Range(1, 29).Select(x => (float)x).ToArray()), table, true);
            _parser.ParseTATVRecord(RecordBytes.Floats(0xACF2, Enumerable.Range(101, 7).Select(x => (float)x).ToArray()), table, false);
            Assert.Equal(Enumerable.Range(1, 29).Concat(Enumerable.Range(101, 7)).Select(x => (double)x), table);

            Assert.Throws<Exception>(() => _parser.ParseDataRecord(new byte[119]));
            Assert.Throws<Exception>(() => _parser.ParseConfigRecord(new byte[119]));
            // A stream with no coefficient record still yields a model, with DepthDisplayFactor
            // equal to 0.01f.
            Assert.Equal(0.01f, new DataRecordParser().GetCoefficientRecord(new MemoryStream(RecordBytes.Words(0xDADA))).DepthDisplayFactor);
        }
    }
}
