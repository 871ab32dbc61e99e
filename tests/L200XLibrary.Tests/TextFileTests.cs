/*
 * Round-trips processed CSV records, background (BGT) files and sampling procedure (LOP) files
 * through TextFileWriter and TextFileReader, comparing every public property by reflection. It
 * also checks the exact text of a raw record line. Each test writes into a new temp folder from
 * RecordBytes.TempPath. The failure cases write into a subfolder that was never created and expect
 * an IOException. After that, AssertOneRawLine writes a raw record to a new path and checks that
 * it still takes a single line.
 */
using System;
using System.IO;
using System.Linq;
using L200XLibrary.Implementations;
using L200XLibrary.Models;
using Xunit;

namespace L200XLibrary.Tests
{
    public class TextFileTests
    {
        private readonly TextFileWriter _writer = new TextFileWriter();
        private readonly TextFileReader _reader = new TextFileReader();

        private static L200XProcessedDataModel Processed(int seed)
        {
            // Distribution bin j holds seed + 0.25j and Second holds the seed, so a record read
            // back can be matched to the record that was written.
            return new L200XProcessedDataModel
            {
                ParticleSizeDistribution = Enumerable.Range(0, 36).Select(j => seed + j * 0.25).ToArray(),
                TransmittedPower = 0.9574, SupplyVoltage_volts = 10.1, AnalogInput1_volts = 0.077, ReferencePower = 0.9821, Depth = 0.06,
                Temperature = 19.968, Year = 2018, Month = 4, Day = 19, Hour = 7, Minute = 14, Second = (ushort)seed, AnalogInput2_volts = 6.554,
                MeanDiameter = 10.82, TotalConcentration = 0.0151, Humidity = 24, AccelerometerX = 2826, AccelerometerY = 3241,
                AccelerometerZ = 2707, RawPressure_msw = 1, RawPressure_lsw = 23240, AmbientLight = 1516, AnalogInput3_volts = 0.001,
                OpticalTranmsision = 0.956, BeamAttenuation = 1.812
            };
        }

        /// <summary>
        /// A record written after a failed file write still takes one line.
        /// </summary>
        private void AssertOneRawLine()
        {
            var path = RecordBytes.TempPath("after-failure.rtx");
            _writer.WriteRawRecordCSV(path, RecordBytes.DataRecord(0));
            Assert.Single(File.ReadAllLines(path));
        }

        [Fact]
        public void ProcessedRecordsWrittenAsCsvReadBack()
        {
            var path = RecordBytes.TempPath("processed.csv");
            for (int i = 0; i < 4; i++)
                _writer.WriteProcessedRecordCSV(path, Processed(i));
            // 36 distribution values plus the 25 other fields give 61 comma-separated fields per
            // line.
            Assert.All(File.ReadAllLines(path), x => Assert.Equal(61, x.Split(',').Length));
            Assert.Equal(4, _reader.GetNumberOfRecordsInFile(path));

            // Arguments 1 and 2 return the records with Second 1 and 2, the second and third
            // written. So records[1] must equal Processed(2).
            var records = _reader.ReadProcessedDataRecords(path, 1, 2);
            Assert.Equal(new ushort[] { 1, 2 }, records.Select(x => x.Second));
            var expected = Processed(2);
            foreach (var property in typeof(L200XProcessedDataModel).GetProperties())
                Assert.Equal(property.GetValue(expected), property.GetValue(records[1]));

            // Appending a newline, the first line and another newline adds a blank line and a
            // copy. The line count rises to 6, but reading indexes 0 to 10 still returns only 4
            // records.
            File.AppendAllText(path, Environment.NewLine + File.ReadAllLines(path)[0] + Environment.NewLine);
            Assert.Equal(6, _reader.GetNumberOfRecordsInFile(path));
            Assert.Equal(4, _reader.ReadProcessedDataRecords(path, 0, 10).Count);
        }

        [Fact]
        public void RawRecordIsWrittenAsOneLineInRecordOrder()
        {
            var path = RecordBytes.TempPath("raw.rtx");
            var record = RecordBytes.DataRecord(3);
            _writer.WriteRawRecordCSV(path, record);
            // The 36 counts come first, then transmitted 900 + 3 = 903, 1200, 0, reference 1000,
            // depth 1010, temperature 25000 and the date and time. EstimatedConcentration is 3 + 1
            // = 4, and AnalogInput3 is 3 + 2 = 5, which comes last. Values are joined by ", " on
            // one newline-terminated line.
            var expected = record.DetectorCounts.Concat(new double[] { 903, 1200, 0, 1000, 1010, 25000, 2026, 12, 14, 1, 2, 3, 0, 0, 4, 0, 0, 0, 0, 0, 0, 0, 5 });
            Assert.Equal(string.Join(", ", expected) + Environment.NewLine, File.ReadAllText(path));
        }

        [Fact]
        public void BackgroundFileRoundTripsWithRingsDividedByTen()
        {
            var path = RecordBytes.TempPath("background.BGT");
            // The 59 values 11, 22, … 649 are joined with "\r". The first ring, 11, appears in the
            // file as 1.100000e+000, one tenth of its value, and reading the file back restores
            // the parsed counts exactly.
            var background = new DataRecordParser().ParseBackgroundRecord(string.Join("\r", Enumerable.Range(1, 59).Select(x => x * 11)));
            _writer.WriteBGTFile(path, background);
            Assert.Equal("1.100000e+000,", File.ReadLines(path).First());
            var read = _reader.ReadBGTFile(path);
            Assert.Equal(background.DetectorCounts, read.DetectorCounts);
            foreach (var property in typeof(L200XBackgroundScatterModel).GetProperties().Where(x => x.Name != "DetectorCounts"))
                Assert.Equal(property.GetValue(background), property.GetValue(read));

            // TempPath does not create the "missing" subfolder, so the write must throw. ThrowsAny
            // also accepts exceptions derived from IOException.
            Assert.ThrowsAny<IOException>(() => _writer.WriteBGTFile(RecordBytes.TempPath("missing/background.BGT"), background));
            AssertOneRawLine();
        }

        [Fact]
        public void SamplingProcedureFileRoundTrips()
        {
            var path = RecordBytes.TempPath("procedure.LOP");
            var config = new L200XSamplingConfigurationModel
            {
                EffectivePathlength = 2500, BioBlock = true, SettlingColumn = true, StartCondition = StartConditionType.Time,
                StartConditionData = "2026/12/14 01:02:03", StopCondition = StopConditionType.SampleNumber, StopConditionData = "300",
                MeasurementsPerAverage = 20, SampleInterval = 5, SampleMode = SamplingModeType.Burst, SamplesPerBurst = 7, BurstInterval = 600,
                TransmitRaw = 1, AutoStart = true, ExternalSensorPowerEnabled = true, ExternalSensorWarmup = 4
            };
            _writer.WriteLOPFile(path, config);
            var lines = File.ReadAllLines(path);
            Assert.Equal("", lines[16]);
            // Only the prefix is checked, because the saved date changes with each run.
            Assert.StartsWith("Date Saved: ", lines[17]);

            // An unknown key and a line with no colon come before the real content, and every
            // property must still read back unchanged.
            File.WriteAllLines(path, new[] { "Unknown Key: 5", "no colon here" }.Concat(lines));
            var read = _reader.ReadLOPFile(path);
            foreach (var property in typeof(L200XSamplingConfigurationModel).GetProperties())
                Assert.Equal(property.GetValue(config), property.GetValue(read));

            Assert.ThrowsAny<IOException>(() => _writer.WriteLOPFile(RecordBytes.TempPath("missing/procedure.LOP"), config));
            AssertOneRawLine();
        }
    }
}
