/*
 * Describes the instrument's stored configuration record. It extends the sampling settings with
 * identity, hardware options and lifetime counters. The calculated properties convert raw ushort
 * words by dividing by firmware multipliers, and their setters multiply and truncate back to
 * ushort.
 */
namespace L200XLibrary.Models
{
    public class L200XConfigModel: L200XSamplingConfigurationModel
    {
        /// <summary>
        /// Description
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Previously "Profiler_type"
        /// </summary>
        public ushort SerialNumber { get; set; }
        /// <summary>
        /// Previously "firmware_version"
        /// </summary>
        public ushort FirmwareVersion { get; set; }
        /// <summary>
        /// Kept as an unscaled uint.
        /// </summary>
        public uint VCC { get; set; }
        /// <summary>
        /// Previously "Rc="
        /// </summary>
        public ushort FullPathlength { get; set; }
        /// <summary>
        /// Raw ushort; no scaling is applied in this class.
        /// </summary>
        public ushort AnalogConcentrationScale { get; set; }
        /// <summary>
        /// Previously "Oc="
        /// </summary>
        public EndcapConfigurationType EndcapConfiguration { get; set; }
        /// <summary>
        /// Lifetime totals are unsigned 32-bit counters, carried as read.
        /// </summary>
        public uint LifetimeSamples { get; set; }
        public uint LifetimeLaserOn { get; set; }
        public ushort SupportBoard { get; set; }
        public ushort AmbientLightSubtraction { get; set; }

        #region calculated_properties
        /// <summary>
        /// The setter casts to ushort, so a fractional product is truncated and reading back may
        /// not equal the value set.
        /// </summary>
        public double FullPathlength_mm { get { return FullPathlength / L200XFirmwareConstants.PathlengthMultiplier; } set { FullPathlength = (ushort)(value * L200XFirmwareConstants.PathlengthMultiplier); } }
        /// <summary>
        /// The same multiply-and-truncate rule applies to the firmware version number.
        /// </summary>
        public double FirmwareVersionDouble { get { return FirmwareVersion / L200XFirmwareConstants.FirmwareVersionMultiplier; } set { FirmwareVersion = (ushort)(value * L200XFirmwareConstants.FirmwareVersionMultiplier); } }
        #endregion
    }
}
