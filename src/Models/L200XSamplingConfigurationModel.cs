/*
 * Holds the sampling-schedule settings shared by the configuration and status models.
 * BatteryLifeCalculator reads them to estimate runtime. Start and stop data are strings because
 * they can hold either a number or a date, matching the int and date setters in
 * InstrumentProgrammer.
 */
using System;
using System.CodeDom;
using System.Xml.Serialization;

namespace L200XLibrary.Models
{
    /// <summary>
    /// a partial imitation of the L200X configuration firmware structure
    /// </summary>
    public class L200XSamplingConfigurationModel
    {
        //StartConditions
        public StartConditionType StartCondition { get; set; }
        /// <summary>
        /// Can hold a numeric value or date text, depending on the start condition.
        /// </summary>
        public string StartConditionData { get; set; }

        //StopConditions
        public StopConditionType StopCondition { get; set; }
        /// <summary>
        /// Same dual form as the start data, for the stop condition.
        /// </summary>
        public string StopConditionData { get; set; }

        //SampleConfiguration
        public SamplingModeType SampleMode { get; set; }
        /// <summary>
        /// Matches the value InstrumentProgrammer sends with "MA".
        /// </summary>
        public UInt16 MeasurementsPerAverage { get; set; }
        /// <summary>
        /// BatteryLifeCalculator uses this as the seconds between samples in FixedRate mode.
        /// </summary>
        public UInt16 SampleInterval { get; set; }

        //Burst Mode
        public UInt16 SamplesPerBurst { get; set; }
        /// <summary>
        /// In Burst mode this is the seconds between bursts for the runtime estimate.
        /// </summary>
        public UInt16 BurstInterval { get; set; }
        public UInt16 TransmitRaw { get; set; }
        public Boolean AutoStart { get; set; }

        //External Sensor
        public Boolean ExternalSensorPowerEnabled { get; set; } //copy the value of Switch
        public UInt16 ExternalSensorWarmup { get; set; }

        //BioBlock
        public UInt16 EffectivePathlength { get; set; }
        public Boolean BioBlock { get; set; }
        public Boolean SettlingColumn { get; set; }


        /// <summary>
        /// Divides the raw word by PathlengthMultiplier; the setter truncates to UInt16.
        /// </summary>
        public double EffectivePathlength_mm { get { return EffectivePathlength / L200XFirmwareConstants.PathlengthMultiplier; } set { EffectivePathlength = (UInt16)(value * L200XFirmwareConstants.PathlengthMultiplier); } }
    }
}
