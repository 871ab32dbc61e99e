using System;
using System.Linq;
using L200XLibrary.Implementations;
using Xunit;

namespace L200XLibrary.Tests
{
    public class DataRecordParserTests
    {
        private readonly DataRecordParser _parser = new DataRecordParser();

        [Fact]
        public void ParseDataRecordFromTextPutsEveryValueInItsField()
        {
            var values = Enumerable.Range(1, 59).Select(x => x * 3).ToArray();
            var record = _parser.ParseDataRecord(string.Join("\r", values) + "\r");

            Assert.Equal(values.Take(36).Select(x => (double)x), record.DetectorCounts);
            var fields = new double[] { record.TransmittedPower, record.SupplyVoltage, record.AnalogInput1, record.ReferencePower,
                record.Depth, record.Temperature, record.Year, record.Month, record.Day, record.Hour, record.Minute, record.Second,
                record.AnalogInput2, record.EstimatedMeanDiameter, record.EstimatedConcentration, record.Humidity,
                record.AccelerometerX, record.AccelerometerY, record.AccelerometerZ, record.RawPressure_msw,
                record.RawPressure_lsw, record.AmbientLight, record.AnalogInput3 };
            Assert.Equal(values.Skip(36).Select(x => (double)x), fields);

            var ex = Assert.Throws<Exception>(() => _parser.ParseDataRecord(string.Join("\r", values.Take(58))));
            Assert.Equal("Cannot parse incomplete L200X data record", ex.Message);
        }
    }
}
