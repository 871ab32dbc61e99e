namespace L200XLibrary
{
    /// <summary>
    /// Values that must match the instrument firmware's record layout and timing.
    /// </summary>
    public static class L200XFirmwareConstants
    {
        /// <summary>
        /// Size of each firmware record in bytes.
        /// </summary>
        public const ushort RecordLength_bytes = 120;
        public const ushort NumTATVCoeffInFirstRecord = 29;

        // A signed number (-1, -2, etc.) is converted to 65535 and lower,
        // so a signed number greater than this means it was originally negative
        // and so it should be subtracted from the full amount (2^16)
        public const ushort SemiSignedMax = 40950; 
        /// <summary>
        /// Adding 65536 maps a negative value like -1 to its 16-bit pattern 65535.
        /// </summary>
        public const int SemiSignedSubtract = 65536;
        public const int NumberOfHeaderRecords = 9;

        // The firmware has some magic number multipliers
        public const double FirmwareVersionMultiplier = 1000.0;
        public const double PathlengthMultiplier = 100.0;
        public const double SupplyVoltgeMultiplier = 100.0;
        public const double AnalogInputMultiplier = 10000.0;

        public const ushort DCAL_RecordID = 0xAEEA;  //Metadata in 44778
        public const ushort TV1_RecordID = 0xC0EF;   // min for voltage, temp, depth in 49391
        public const ushort TV2_RecordID = 0xC0F2;   // max depth in 49394
        public const ushort TA1_RecordID = 0xAC0F;   // tick_min in 44047
        public const ushort TA2_RecordID = 0xACF2;   // tick_max in 44274
        public const ushort ZSCAT_RecordID = 0xBACC; // bgtSurface 47820
        public const ushort FZSCAT_RecordID = 0xFBAC;// bgt FALS 64428
        public const ushort CONFIG_RecordID = 0x4C49;// Configuration record in 19529
        public const ushort HOUSEK_RecordID = 0xCEC0; // in 52928
        public const ushort DATA_RecordID = 0xDADA;  //Raw data records in 56026

        // The command prompt has a wake-up option of 1 second, so that is the minimum.
        // So if sleeptime is 1 second but we need 0 seconds to run the sample and power off,
        // it will sleep 1 second anyway
        public const double MinimumSecondsForSleep = 1;
        public const double FixedWarmUpTime_sec = 2;
        public const double ShutDownTime_sec = 1;

        /// <summary>
        /// Minimum idle seconds before the BioBlock will be run.
        /// </summary>
        public const double BioBlockClosureMinimumSeconds = 10;
        public const double BioBlockWarmupSeconds = 3;
        public const double BioBlockActualOperatingSeconds = 1.5;

        /// <summary>
        /// Linear time model for averaging. Example: 10 measurements takes 10*0.0201+0.36 = 0.561
        /// seconds.
        /// </summary>
        public static double GetSecondsToAquireMeasurementAverage(int measurementAverage)
        {
            return (measurementAverage * 0.0201 + .36);
        }

        /// <summary>
        /// Supported from 1.461 up to but not including 2.0, and from 2.02 on; &amp;&amp; binds
        /// tighter than ||.
        /// </summary>
        public static bool DoesFirmwareSupportBioBlockOperation(double firmwareVersion)
        {
            return firmwareVersion < 2.0 && firmwareVersion >= 1.461 || firmwareVersion >= 2.02;
        }
    }
}
