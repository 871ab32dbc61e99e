using L200XLibrary.Interfaces;

namespace L200XLibrary.Models
{
    /// <summary>
    /// Scaled values held as doubles, unlike the UInt16 fields of the raw record; this class does
    /// not implement IScatterData. Example using the formulas below: 2000 / 4000 gives a
    /// transmission of 0.5, and with a 0.05 m path the attenuation is −(1/0.05)·ln 0.5 ≈ 13.86.
    /// </summary>
    public class L200XProcessedDataModel
    {
        #region fields
        /// <summary>
        /// counts [0:4096]
        /// </summary>
        public double TransmittedPower { get; set; }
        /// <summary>
        /// counts [0:4096]
        /// </summary>
        public double ReferencePower { get; set; }
        /// <summary>
        /// volts = SupplyVoltage/100
        /// </summary>
        public double SupplyVoltage_volts { get; set; }
        /// <summary>
        /// volts = AnalogInput1/10000
        /// </summary>
        public double AnalogInput1_volts { get; set; }
        /// <summary>
        /// meters = (Depth+100)/1000
        /// </summary>
        public double Depth { get; set; }

        public double Temperature { get; set; }

        /// <summary>
        /// The timestamp stays split into separate fields, as in the raw record.
        /// </summary>
        public ushort Year { get; set; }
        public ushort Month { get; set; }
        public ushort Day { get; set; }
        public ushort Hour { get; set; }
        public ushort Minute { get; set; }
        public ushort Second { get; set; }

        /// <summary>
        /// volts = AnalogInput2/10000
        /// </summary>
        public double AnalogInput2_volts { get; set; }
        /// <summary>
        /// Humidity, accelerometer, raw pressure and ambient light are carried as unscaled ushort
        /// values.
        /// </summary>
        public ushort Humidity { get; set; }
        public ushort AccelerometerX { get; set; }
        public ushort AccelerometerY { get; set; }
        public ushort AccelerometerZ { get; set; }
        public ushort RawPressure_msw { get; set; }
        public ushort RawPressure_lsw { get; set; }
        public ushort AmbientLight { get; set; }
        /// <summary>
        /// volts = AnalogInput3/10000
        /// </summary>
        public double AnalogInput3_volts { get; set; }
        #endregion

        /// <summary>
        /// 200X diagnostic models say: OpticalTranmsision = TransmittedPower/ReferencePower
        /// </summary>
        public double OpticalTranmsision { get; set; }

        /// <summary>
        /// 200X diagnostic models say: BeamAttenuation = (-1/Path_meters)*ln(OpticalTransmission)
        /// </summary>
        public double BeamAttenuation { get; set; }

        /// <summary>
        /// micrometers (um), value defaults to the raw estimated mean diameter, does not use an Mstar table
        /// </summary>
        public double MeanDiameter { get; set; }

        /// <summary>
        /// milligrams per milliliter (mg/mL)
        /// </summary>
        public double TotalConcentration { get; set; }

        /// <summary>
        /// 200X diagnostic models say: SP[i] = A*(SC[i]+DC[i])-B for five rings i=0,1,2,3,4
        /// </summary>
        public double[] ParticleSizeDistribution { get; set; } = new double[L200XConfigurationSettings.NumberOfRings];
    }
}
