/*
 * Checks that DataRecordProcessor turns a raw record and a coefficient set into a processed
 * record. The power, depth, temperature and voltage fields must match fixed values to within 1e-9.
 * The date, time and humidity fields must pass through unchanged.
 */
using L200XLibrary.Implementations;
using L200XLibrary.Models;
using Xunit;

namespace L200XLibrary.Tests
{
    public class DataRecordProcessorTests
    {
        [Fact]
        public void ScalesPowersDepthAndTemperatureAndCopiesTheRest()
        {
            var raw = RecordBytes.DataRecord(7);
            raw.Humidity = 33;
            // An AnalogInput2 of 5000 is expected back as 0.5 in AnalogInput2_volts.
            raw.AnalogInput2 = 5000;
            var coefficients = new L200XCoeffModel { LaserTransmissionScale = 0.5, LaserReferenceScale = 0.25, DepthDisplayFactor = 0.01,
                DepthDisplayOffset = -10, TemperatureDisplayFactor = 0.001, TemperatureDisplayoffset = -5 };

            var processed = new DataRecordProcessor().ApplyMetaDataCoefficients(raw, coefficients);
            Assert.Equal(new[] { 453.5, 250, 0.1, 20, 12, 0.5, 0.0009 }, new[] { processed.TransmittedPower, processed.ReferencePower,
                processed.Depth, processed.Temperature, processed.SupplyVoltage_volts, processed.AnalogInput2_volts, processed.AnalogInput3_volts },
                new ToleranceComparer());
            Assert.Equal(new ushort[] { 2026, 12, 14, 1, 2, 7, 33 }, new[] { processed.Year, processed.Month, processed.Day, processed.Hour,
                processed.Minute, processed.Second, processed.Humidity });
        }

        /// <summary>
        /// The constant hash sends every pair to Equals, so two doubles match when they differ by
        /// less than 1e-9, not only when they are bit-identical.
        /// </summary>
        private class ToleranceComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) { return System.Math.Abs(x - y) < 1e-9; }
            public int GetHashCode(double obj) { return 0; }
        }
    }
}
