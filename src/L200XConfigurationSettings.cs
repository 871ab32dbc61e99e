/*
 * Process-wide settings held in static fields: serial connection defaults, prompt and
 * sleep-message text, and instrument defaults for display scaling, time format and ring count. Any
 * code can reassign them, and the change is seen everywhere.
 */
namespace L200XLibrary
{
    public static class L200XConfigurationSettings
    {
        // The following are general configuration settings
        public static bool AutoSearch = true;
        public static string LastComPort = "";
        public static string UserSetCom = "";
        public static string CommandPrompt = "L200x:>";
        public static string SleepingString = "zzz...Press Stop or <Ctrl>C to wake up.";
        public static int BaudRate = 9600;

        // The following are settings for the 200X
        public static double FullPathlength_mm = 25;

        public static string TimeFormat = "yyyy/MM/dd HH:mm:ss";
        /// <summary>
        /// ReadBGTFile reads this many detector count lines before the fixed fields.
        /// </summary>
        public static int NumberOfRings = 36;
        /// <summary>
        /// Float literals are widened to double, so 0.01f becomes about 0.0099999998 rather than
        /// exactly 0.01; the same holds for the 1f / 1000 and 1f / 10 values below.
        /// </summary>
        public static double DefaultDepthDisplayFactor = 0.01f;
        public static double DefaultDepthDisplayOffset = -10;
        public static double DefaultTemperatureDisplayFactor = 1f / 1000;
        public static double DefaultTemperatureDisplayOffset = -5;
        public static double DefaultEstimatedMeanDiameterFactor = 1f / 10;
        public static double DefaultEstimatedConcentrationFactor = 1f / 10;
        public static double DefaultLaserReferenceScale = 1;
        public static double DefaultLaserTransmissionScale = 1;
    }
}
