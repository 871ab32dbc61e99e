/*
 * Holds one background scatter record: ring detector counts plus housekeeping values stored as raw
 * UInt16 words. The volts and mm properties convert by dividing the raw word by a firmware
 * multiplier. Their setters multiply back and cast to UInt16, which drops any fraction, so a value
 * set and read back can differ from the input. It shares the IScatterData interface with
 * L200XRawDataModel, so either can serve as scatter data.
 */
using System;
using L200XLibrary.Interfaces;

namespace L200XLibrary.Models
{
    public class L200XBackgroundScatterModel : IScatterData
    {
        /// <summary>
        /// 4096 * number of rings + 1
        /// </summary>
        public double[] DetectorCounts { get; set; } = new double[L200XConfigurationSettings.NumberOfRings];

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
        public UInt16 SupplyVoltage { get; set; }
        /// <summary>
        /// volts = AnalogInput1/10000
        /// </summary>
        public UInt16 AnalogInput1 { get; set; }
        /// <summary>
        /// depth = (Depth+100)/1000
        /// </summary>
        public UInt16 Depth { get; set; }

        /// <summary>
        /// Stored raw; no unit conversion is offered for it in this class.
        /// </summary>
        public UInt16 Temperature { get; set; }
        
        /// <summary>
        /// The timestamp is kept as six separate fields, and no DateTime is built or validated
        /// here.
        /// </summary>
        public UInt16 Year { get; set; }
        public UInt16 Month { get; set; }
        public UInt16 Day { get; set; }
        public UInt16 Hour { get; set; }
        public UInt16 Minute { get; set; }
        public UInt16 Second { get; set; }
        
        /// <summary>
        /// volts = AnalogInput2/10000
        /// </summary>
        public UInt16 AnalogInput2 { get; set; }
        /// <summary>
        /// Raw word with no scale factor applied in this model.
        /// </summary>
        public UInt16 EstimatedMeanDiameter { get; set; }

        /// <summary>
        /// Pathlength = EffectivePathlength/100
        /// </summary>
        public UInt16 EffectivePathlength { get; set; } //meters * 100
        /// <summary>
        /// These sensor words are kept exactly as received, with no conversion properties.
        /// </summary>
        public UInt16 Humidity { get; set; }
        public UInt16 AccelerometerX { get; set; }
        public UInt16 AccelerometerY { get; set; }
        public UInt16 AccelerometerZ { get; set; }
        public UInt16 RawPressure_msw { get; set; }
        public UInt16 RawPressure_lsw { get; set; }
        public UInt16 AmbientLight { get; set; }
        /// <summary>
        /// The getter divides by PathlengthMultiplier; the setter multiplies and truncates to
        /// UInt16.
        /// </summary>
        public double EffectivePathlength_mm { get { return EffectivePathlength / L200XFirmwareConstants.PathlengthMultiplier; } set { EffectivePathlength = (UInt16)(value * L200XFirmwareConstants.PathlengthMultiplier); } }
        /// <summary>
        /// Same divide-on-read, multiply-and-truncate-on-write pattern, using the supply-voltage
        /// multiplier.
        /// </summary>
        public double SupplyVoltage_volts { get { return SupplyVoltage / L200XFirmwareConstants.SupplyVoltgeMultiplier; } set { SupplyVoltage = (UInt16)(value * L200XFirmwareConstants.SupplyVoltgeMultiplier); } }
        public double AnalogInput1_volts { get { return AnalogInput1 / L200XFirmwareConstants.AnalogInputMultiplier; } set { AnalogInput1 = (UInt16)(value * L200XFirmwareConstants.AnalogInputMultiplier); } }
        public double AnalogInput2_volts { get { return AnalogInput2 / L200XFirmwareConstants.AnalogInputMultiplier; } set { AnalogInput2 = (UInt16)(value * L200XFirmwareConstants.AnalogInputMultiplier); } }
        /// <summary>
        /// The third analog input uses the same multiplier as the first two inputs.
        /// </summary>
        public UInt16 AnalogInput3 { get; set; }
        public double AnalogInput3_volts { get { return AnalogInput3/ L200XFirmwareConstants.AnalogInputMultiplier; } set { AnalogInput3 = (UInt16)(value * L200XFirmwareConstants.AnalogInputMultiplier); } }
    }
}
