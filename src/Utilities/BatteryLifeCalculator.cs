/*
 * Estimates battery runtime from a sampling configuration. It computes the charge used per sample
 * (FixedRate) or per burst (Burst), works out how many of those fit in the derated battery
 * capacity, and multiplies by the interval between them. Every sampling mode other than these two
 * yields 0 hours. The currents and capacities are settable properties with defaults, so callers
 * can override them before estimating.
 */
using L200XLibrary.Models;

namespace L200XLibrary.Utilities
{
    public class BatteryLifeCalculator
    {
        #region Properties
        /// <summary>
        /// Currents are in mA and capacities in mAh; the charge helpers below return mAh.
        /// </summary>
        public double CurrentExecutingSample_mA { get; set; } = 120; 
        public double CurrentDuringWarmUp_mA { get; set; } = 35; //Confirmed
        public double CurrentDuringSleep_mA { get; set; } = 3;
        public double CurrentFromBioBlock_mA { get; set; } = 250; //Confirmed
        public double LargeBatteryCapacity_mAhr { get; set; } = 28000;
        public double SmallBatteryCapacity_mAhr { get; set; } = 10000;
        public double AlkalineDeratingFactor { get; set; } = 0.6;
        public double NiMHDeratingFactor { get; set; } = 0.8;
        #endregion

        public double GetLargeBatteryRuntimeHours(L200XSamplingConfigurationModel config, double externalSensorCurrent_mA)
        {
            // Large pack: 28000 mAh × 0.6 = 16800 mAh usable with the defaults.
            return GetBatteryRuntimeHours(config, externalSensorCurrent_mA, LargeBatteryCapacity_mAhr, AlkalineDeratingFactor);
        }

        public double GetSmallBatteryRuntimeHours(L200XSamplingConfigurationModel config, double externalSensorCurrent_mA)
        {
            // With the defaults, 10000 / 5 × 0.8 = 1600 mAh, which the NiMH factor then lowers to
            // 1280 mAh.
            double deratedSmallBatteryCapacity = SmallBatteryCapacity_mAhr / 5 * 0.8;
            return GetBatteryRuntimeHours(config, externalSensorCurrent_mA, deratedSmallBatteryCapacity, NiMHDeratingFactor);
        }

        public double GetBatteryRuntimeHours(L200XSamplingConfigurationModel config, double externalSensorCurrent_mA, double cellCapacity_mAhr, double deratingFactor)
        {
            double deratedCapacity_mAhr = cellCapacity_mAhr * deratingFactor;

            // Despite the name, this holds mAh as returned by the charge helpers.
            double chargePerSampleOrBurst_mA_sec = 0;
            double secondsBetweenSamplesOrBursts = 0;

            switch (config.SampleMode)
            {
                case SamplingModeType.FixedRate:
                    chargePerSampleOrBurst_mA_sec = GetChargePerSample(config, externalSensorCurrent_mA);
                    secondsBetweenSamplesOrBursts = config.SampleInterval;
                    break;
                case SamplingModeType.Burst:
                    chargePerSampleOrBurst_mA_sec = GetChargePerBurst(config, externalSensorCurrent_mA);
                    secondsBetweenSamplesOrBursts = config.BurstInterval;
                    break;
                default:
                    break;
            }

            double totalRuntimeHours = 0;
            // Capacity ÷ charge gives the number of samples or bursts; × interval gives seconds; ÷
            // 3600 gives hours. For example, 16800 ÷ 0.05 = 336000 samples × 60 s = 20160000 s, or
            // 5600 h. A zero charge or interval returns 0 instead of dividing by zero.
            if (chargePerSampleOrBurst_mA_sec > 0 && secondsBetweenSamplesOrBursts > 0)
                totalRuntimeHours = (deratedCapacity_mAhr / chargePerSampleOrBurst_mA_sec) * secondsBetweenSamplesOrBursts / 3600;

            return totalRuntimeHours;
        }

        public double GetChargePerSample(L200XSamplingConfigurationModel config, double externalSensorCurrent_mA)
        {
            double secondsWarmingUp = config.GetSecondsWarmingUpBeforeSamples();
            double secondsSampling = config.GetSecondsExecutingSample();
            double secondsSleeping = config.GetSecondsSleepingBetweenSamples();

            double secondsExternalSensorRunning = config.GetSecondsRunningExternalSensor();

            double chargePerSample_mAh = 0;
            // Each phase adds seconds × mA ÷ 3600 mAh. For example, 10 s sampling at 120 mA adds
            // 1200 ÷ 3600 ≈ 0.333 mAh.
            chargePerSample_mAh += secondsWarmingUp * CurrentDuringWarmUp_mA / 3600;
            chargePerSample_mAh += secondsSampling * CurrentExecutingSample_mA / 3600;
            chargePerSample_mAh += secondsSleeping * CurrentDuringSleep_mA / 3600;
            chargePerSample_mAh += secondsExternalSensorRunning * externalSensorCurrent_mA / 3600;
            // BioBlock warm-up is charged per sample at the BioBlock current only when it runs
            // between samples.
            if (config.WillBioBlockRunBetweenSamples())
            {
                chargePerSample_mAh += L200XFirmwareConstants.BioBlockWarmupSeconds * CurrentFromBioBlock_mA / 3600;
            }

            return chargePerSample_mAh;
        }

        public double GetChargePerBurst(L200XSamplingConfigurationModel config, double externalSensorCurrent_mA)
        {
            // Starts from N full samples, each including its own warm-up and sleep.
            double chargePerBurst_mAh = GetChargePerSample(config, externalSensorCurrent_mA) * config.SamplesPerBurst;

            // Removes one sample's warm-up and sleep, so N−1 of each remain before the burst-level
            // terms are added. For example, with N = 5 and a 2 s warm-up at 35 mA, 5 × 70 ÷ 3600
            // becomes 4 × 70 ÷ 3600.
            chargePerBurst_mAh -= config.GetSecondsWarmingUpBeforeSamples() * CurrentDuringWarmUp_mA / 3600;
            chargePerBurst_mAh -= config.GetSecondsSleepingBetweenSamples() * CurrentDuringSleep_mA / 3600;

            // If the instrument sleeps between bursts, the burst gets a sleep and warm-up;
            // otherwise it is charged at the sampling current for the gaps between burst samples.
            if (config.Will200XSleepBetweenBursts())
            {
                chargePerBurst_mAh += config.GetSecondsSleepingBetweenBursts() * CurrentDuringSleep_mA / 3600;
                chargePerBurst_mAh += config.GetSecondsWarmingUpBeforeBursts() * CurrentDuringWarmUp_mA / 3600;
            }
            else
            {
                chargePerBurst_mAh += config.GetSecondsBetweenBurstSamples() * CurrentExecutingSample_mA / 3600;
            }
            // Charged once per burst only when not already charged per sample, so BioBlock time is
            // never counted twice.
            if (config.WillBioBlockRunBetweenBursts() && !config.WillBioBlockRunBetweenSamples())
            {
                chargePerBurst_mAh += L200XFirmwareConstants.BioBlockWarmupSeconds * CurrentFromBioBlock_mA / 3600;

                // Time after warm-up is charged at the sampling current, not the BioBlock current.
                chargePerBurst_mAh += L200XFirmwareConstants.BioBlockActualOperatingSeconds * CurrentExecutingSample_mA / 3600;
            }

            return chargePerBurst_mAh;
        }
        
    }
}
