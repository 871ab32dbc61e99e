/*
 * Holds calibration and display coefficients for turning raw records into processed values. Sensor
 * gains, offsets and thermistor terms start at 0. Display, scale and laser factors start from
 * configuration defaults, so any left unset keep those defaults rather than 0.
 */
namespace L200XLibrary.Models
{
    public class L200XCoeffModel
    {
        /// <summary>
        /// Each gain is paired with an offset of the same name prefix; both start at 0 until a
        /// parsed coefficient record sets them.
        /// </summary>
        public double PressureSensorGain { get; set; }

        public double PressureSensorOffset { get; set; }

        public double SupplyVoltageGain { get; set; }

        public double SupplyVoltageOffset { get; set; }

        public double ThermistorA { get; set; }

        public double ThermistorB { get; set; }

        public double ThermistorC { get; set; }

        public double ThermistorSlope { get; set; }

        public double ThermistorOffset { get; set; }
        
        /// <summary>
        /// These defaults are read from configuration when each instance is created, not when a
        /// value is later used.
        /// </summary>
        public double DepthDisplayFactor { get; set; } = L200XConfigurationSettings.DefaultDepthDisplayFactor;

        public double DepthDisplayOffset { get; set; } = L200XConfigurationSettings.DefaultDepthDisplayOffset;

        public double TemperatureDisplayFactor { get; set; } = L200XConfigurationSettings.DefaultTemperatureDisplayFactor;

        public double TemperatureDisplayoffset { get; set; } = L200XConfigurationSettings.DefaultTemperatureDisplayOffset;

        public double EstimatedConcentrationScaleFactor { get; set; } = L200XConfigurationSettings.DefaultEstimatedConcentrationFactor;

        public double EstimatedMeanDiameterScaleFactor { get; set; } = L200XConfigurationSettings.DefaultEstimatedMeanDiameterFactor;

        public double LaserReferenceScale { get; set; } = L200XConfigurationSettings.DefaultLaserReferenceScale;

        public double LaserTransmissionScale { get; set; } = L200XConfigurationSettings.DefaultLaserTransmissionScale;
    }
}
