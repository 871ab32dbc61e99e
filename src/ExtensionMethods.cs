/*
 * Extension methods that build a DateTime from a record's separate date fields, and that work out
 * an instrument's timeline from a sampling configuration: time spent warming up, measuring,
 * shutting down and sleeping per sample interval and per burst interval. The sample-side and
 * burst-side methods form two parallel chains. Each chain decides whether a BioBlock run fits,
 * adds that to the warm-up total, then checks whether enough slack remains to sleep. The BioBlock
 * decisions depend only on interval arithmetic, so the warm-up and sleep checks can call them
 * without looping back on themselves.
 */
using L200XLibrary.Models;
using System;

namespace L200XLibrary
{
    public static class ExtensionMethods
    {
        public static DateTime ToDateTime(this L200XBackgroundScatterModel record)
        {
            // If the six fields don't form a valid date or time, the DateTime constructor throws,
            // the empty catch swallows it, and the caller gets DateTime.MinValue; the two
            // overloads below behave the same way.
            DateTime output = new DateTime();
            try
            {
                output = new DateTime(
                    record.Year,
                    record.Month,
                    record.Day,
                    record.Hour,
                    record.Minute,
                    record.Second);
            }
            catch { }
            return output;
        }

        public static DateTime ToDateTime(this L200XRawDataModel record)
        {
            DateTime output = new DateTime();
            try
            {
                output = new DateTime(
                    record.Year,
                    record.Month,
                    record.Day,
                    record.Hour,
                    record.Minute,
                    record.Second);
            }
            catch { }
            return output;
        }

        public static DateTime ToDateTime(this L200XProcessedDataModel record)
        {
            DateTime output = new DateTime();
            try
            {
                output = new DateTime(
                    record.Year,
                    record.Month,
                    record.Day,
                    record.Hour,
                    record.Minute,
                    record.Second);
            }
            catch { }
            return output;
        }

        public static double GetSecondsExecutingSample(this L200XSamplingConfigurationModel config)
        {
            // Example with SampleInterval 60, MeasurementsPerAverage 10 and no BioBlock: averaging
            // takes 10 × 0.0201 + 0.36 = 0.561 s, and adding the 1 s shutdown gives 1.561 s; if
            // the unit stays awake, the whole interval counts as executing.
            double output = 0;
            if (config.Will200XSleepBetweenSamples())
            {
                output = L200XFirmwareConstants.GetSecondsToAquireMeasurementAverage(config.MeasurementsPerAverage);
                output += (config.WillBioBlockRunBetweenSamples() ? L200XFirmwareConstants.BioBlockActualOperatingSeconds : 0);
                output += L200XFirmwareConstants.ShutDownTime_sec; // add second for shutting down
            }
            else
            {
                output = config.SampleInterval;
            }

            return output;
        }
        public static double GetSecondsWarmingUpBeforeSamples(this L200XSamplingConfigurationModel config)
        {
            if (config.Will200XSleepBetweenSamples())
            {
                return config.GetRequiredWarmupTimeBeforeSamples();
            }
            return 0;
        }
        public static double GetSecondsSleepingBetweenSamples(this L200XSamplingConfigurationModel config)
        {
            double output = 0;
            if (config.Will200XSleepBetweenSamples())
            {
                // Continuing the example with the 2 s fixed warm-up: 60 − 2 − 1.561 = 56.439 s
                // asleep. The sleep check already required more than 1 s of slack, which covers
                // the 1 s shutdown subtracted here, so this branch always yields a positive value.
                output = config.SampleInterval - config.GetSecondsWarmingUpBeforeSamples();
                output -= config.GetSecondsExecutingSample();
            }

            return output;
        }
        public static double GetSecondsRunningExternalSensor(this L200XSamplingConfigurationModel config)
        {
            double sensorRuntimeSeconds = 0;

            if (config.ExternalSensorPowerEnabled)
            {
                if (config.Will200XSleepBetweenSamples())
                {
                    // Interval minus sleep equals warm-up plus execution, so the sensor counts as
                    // powered for exactly the awake part; in the example 60 − 56.439 = 3.561 s.
                    sensorRuntimeSeconds = config.SampleInterval - config.GetSecondsSleepingBetweenSamples();
                }
                else
                {
                    sensorRuntimeSeconds = config.SampleInterval;
                }
            }

            return sensorRuntimeSeconds;
        }
        public static double GetSecondsBetweenSamples(this L200XSamplingConfigurationModel config)
        {
            // Time left in the interval once the measurement average is taken, e.g. 60 − 0.561 =
            // 59.439 s; it goes negative when the interval is shorter than the averaging time.
            double secondsToGetMeasureAverage = L200XFirmwareConstants.GetSecondsToAquireMeasurementAverage(config.MeasurementsPerAverage);
            return config.SampleInterval - secondsToGetMeasureAverage;
        }
        public static bool Will200XSleepBetweenSamples(this L200XSamplingConfigurationModel config)
        {
            double secondsBetweenSamples = config.GetSecondsBetweenSamples();
            double secondsIn200XToWarmup = config.GetRequiredWarmupTimeBeforeSamples();
            // Slack must strictly exceed MinimumSecondsForSleep (1 s); in the example 59.439 − 2 =
            // 57.439, so the unit sleeps. When BioBlock runs, its 3 s extra warm-up and 1.5 s
            // operating time also come off.
            var secondsLeft = secondsBetweenSamples - secondsIn200XToWarmup;
            if (config.WillBioBlockRunBetweenSamples())
            {
                secondsLeft -= L200XFirmwareConstants.BioBlockActualOperatingSeconds;
            }
            return secondsLeft > L200XFirmwareConstants.MinimumSecondsForSleep;
        }
        public static bool WillBioBlockRunBetweenSamples(this L200XSamplingConfigurationModel config)
        {
            double secondsToRun = 0;
            if (config.BioBlock)
            {
                secondsToRun = config.GetSecondsBetweenSamples();
            }
            // BioBlock runs only when it is enabled and the gap after averaging is at least 10 s;
            // a 10 s interval with a 0.561 s average leaves 9.439 s, so it does not run.
            return secondsToRun >= L200XFirmwareConstants.BioBlockClosureMinimumSeconds;
        }
        private static double GetRequiredWarmupTimeBeforeSamples(this L200XSamplingConfigurationModel config)
        {
            // Warm-up is the fixed 2 s, plus the configured external sensor warm-up when that
            // power is on, plus 3 s when BioBlock runs.
            double timeInSecondsIn200XToWarmup = L200XFirmwareConstants.FixedWarmUpTime_sec;
            if (config.ExternalSensorPowerEnabled)
            {
                timeInSecondsIn200XToWarmup += config.ExternalSensorWarmup;
            }
            if (config.WillBioBlockRunBetweenSamples())
            {
                timeInSecondsIn200XToWarmup += L200XFirmwareConstants.BioBlockWarmupSeconds;
            }
            return timeInSecondsIn200XToWarmup;
        }

        public static double GetSecondsWarmingUpBeforeBursts(this L200XSamplingConfigurationModel config)
        {
            if (config.Will200XSleepBetweenBursts())
            {
                return config.GetRequiredWarmupTimeBeforeBursts();
            }
            return 0;
        }
        public static double GetSecondsSleepingBetweenBursts(this L200XSamplingConfigurationModel config)
        {
            double output = 0;
            if (config.Will200XSleepBetweenBursts())
            {
                // Only warm-up and BioBlock operating time are taken off the burst gap here; no
                // averaging or shutdown time is subtracted.
                output = config.GetSecondsBetweenBurstSamples() - config.GetSecondsWarmingUpBeforeBursts();
                output -= (config.WillBioBlockRunBetweenBursts() ? L200XFirmwareConstants.BioBlockActualOperatingSeconds : 0);
            }

            return output;
        }
        public static double GetSecondsBetweenBurstSamples(this L200XSamplingConfigurationModel config)
        {
            // Example with BurstInterval 600, SampleInterval 10, 5 samples per burst and 10
            // measurements per average: 50 − 9.439 = 40.561, and 600 − 40.561 = 559.439 s.
            double secondsNeededForOtherSamples = (config.SampleInterval * config.SamplesPerBurst);
            secondsNeededForOtherSamples -= config.GetSecondsBetweenSamples();
            return config.BurstInterval - secondsNeededForOtherSamples;
        }
        public static bool Will200XSleepBetweenBursts(this L200XSamplingConfigurationModel config)
        {
            double secondsBetweenBurstSamples = config.GetSecondsBetweenBurstSamples();
            double secondsIn200XToWarmup = config.GetRequiredWarmupTimeBeforeBursts();
            var secondsLeft = secondsBetweenBurstSamples - secondsIn200XToWarmup;
            if (config.WillBioBlockRunBetweenBursts())
            {
                secondsLeft -= L200XFirmwareConstants.BioBlockActualOperatingSeconds;
            }
            return secondsLeft > L200XFirmwareConstants.MinimumSecondsForSleep;
        }
        public static bool WillBioBlockRunBetweenBursts(this L200XSamplingConfigurationModel config)
        {
            double secondsToRun = 0;
            if (config.BioBlock)
            {
                secondsToRun = config.GetSecondsBetweenBurstSamples();
            }
            return secondsToRun >= L200XFirmwareConstants.BioBlockClosureMinimumSeconds;
        }
        private static double GetRequiredWarmupTimeBeforeBursts(this L200XSamplingConfigurationModel config)
        {
            double timeInSecondsIn200XToWarmup = L200XFirmwareConstants.FixedWarmUpTime_sec;
            if (config.ExternalSensorPowerEnabled)
            {
                timeInSecondsIn200XToWarmup += config.ExternalSensorWarmup;
            }
            if (config.WillBioBlockRunBetweenBursts())
            {
                timeInSecondsIn200XToWarmup += L200XFirmwareConstants.BioBlockWarmupSeconds;
            }
            return timeInSecondsIn200XToWarmup;
        }
    }
}
