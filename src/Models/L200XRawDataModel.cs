/*
 * Holds one raw measurement record: ring detector counts plus raw ushort words. It is the input to
 * IDataRecordProcessor.ApplyMetaDataCoefficients. Only the supply and analog voltages have
 * conversion properties here. Depth and temperature stay raw, and L200XProcessedDataModel holds
 * them as doubles.
 */
using L200XLibrary.Interfaces;

namespace L200XLibrary.Models
{
    public class L200XRawDataModel : IScatterData
    {
        /// <summary>
        /// 4096 * number of rings + 1
        /// </summary>
        public double[] DetectorCounts { get; set; } = new double[L200XConfigurationSettings.NumberOfRings];

        #region Scalar Fields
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
        public ushort SupplyVoltage { get; set; }
        /// <summary>
        /// volts = AnalogInput1/10000
        /// </summary>
        public ushort AnalogInput1 { get; set; }
        /// <summary>
        /// meters = (Depth+100)/1000
        /// </summary>
        public ushort Depth { get; set; }
        /// <summary>
        /// Raw temperature word; no conversion is defined in this class.
        /// </summary>
        public ushort Temperature { get; set; }
        /// <summary>
        /// The timestamp is stored as separate fields and is not checked as a valid date.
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
        public ushort AnalogInput2 { get; set; }
        /// <summary>
        /// Raw estimate carried into processing; the coefficient model holds a matching scale
        /// factor.
        /// </summary>
        public ushort EstimatedMeanDiameter { get; set; }
        /// <summary>
        /// Present here but not in the background record; the processed model reports a total
        /// concentration instead.
        /// </summary>
        public ushort EstimatedConcentration { get; set; }
        public ushort Humidity { get; set; }
        public ushort AccelerometerX { get; set; }
        public ushort AccelerometerY { get; set; }
        public ushort AccelerometerZ { get; set; }
        /// <summary>
        /// The pressure reading arrives as two ushort words kept separately.
        /// </summary>
        public ushort RawPressure_msw { get; set; }
        public ushort RawPressure_lsw { get; set; }
        public ushort AmbientLight { get; set; }
        /// <summary>
        /// volts = AnalogInput3/10000
        /// </summary>
        public ushort AnalogInput3 { get; set; }
        #endregion

        #region calculated_properties
        /// <summary>
        /// Reading divides by the firmware multiplier; writing multiplies and truncates to ushort.
        /// </summary>
        public double SupplyVoltage_volts { get { return SupplyVoltage / L200XFirmwareConstants.SupplyVoltgeMultiplier; } set { SupplyVoltage = (ushort)(value * L200XFirmwareConstants.SupplyVoltgeMultiplier); } }
        public double AnalogInput1_volts { get { return AnalogInput1 / L200XFirmwareConstants.AnalogInputMultiplier; } set { AnalogInput1 = (ushort)(value * L200XFirmwareConstants.AnalogInputMultiplier); } }
        public double AnalogInput2_volts { get { return AnalogInput2 / L200XFirmwareConstants.AnalogInputMultiplier; } set { AnalogInput2 = (ushort)(value * L200XFirmwareConstants.AnalogInputMultiplier); } }
        /// <summary>
        /// Uses the same analog multiplier as the other two inputs.
        /// </summary>
        public double AnalogInput3_volts { get { return AnalogInput3 / L200XFirmwareConstants.AnalogInputMultiplier; } set { AnalogInput3 = (ushort)(value * L200XFirmwareConstants.AnalogInputMultiplier); } }
        #endregion
    }
}
