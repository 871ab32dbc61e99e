/*
 * Snapshot of instrument status: the sampling settings plus clock, identity, supply voltage and
 * free memory. Unlike L200XConfigModel, the serial number is an int and the firmware version is
 * stored directly as a double.
 */
using System;

namespace L200XLibrary.Models
{
    public class L200XStatusModel : L200XSamplingConfigurationModel
    {
        public DateTime CurrentTime { get; set; }
        public Boolean ExternalSwitch { get; set; }
        public EndcapConfigurationType EndcapConfiguration { get; set; }
        public int SerialNumber { get; set; }
        public double FirmwareVersionDouble { get; set; }
        public UInt16 SupplyVoltage { get; set; }
        /// <summary>
        /// Raw 64-bit amount as reported; no unit conversion is applied.
        /// </summary>
        public UInt64 AvailibleMemory { get; set; }
        /// <summary>
        /// Reads and writes the raw SupplyVoltage word through the supply-voltage multiplier,
        /// truncating on set.
        /// </summary>
        public double SupplyVoltage_volts { get { return SupplyVoltage / L200XFirmwareConstants.SupplyVoltgeMultiplier; } set { SupplyVoltage = (UInt16)(value * L200XFirmwareConstants.SupplyVoltgeMultiplier); } }
    }
}
