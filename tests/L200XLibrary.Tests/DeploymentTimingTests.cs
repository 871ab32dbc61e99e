/*
 * Checks timing arithmetic on sampling configurations, date conversion on record models, battery
 * runtime estimates and firmware version rules against hand-worked numbers. Timing cases start
 * from fixed-rate mode with 10 measurements per average, which takes 0.561 s to acquire. They then
 * vary the interval, the external sensor, bio block and burst settings. The battery expectations
 * are rebuilt from the same timing figures, so a change to a timing rule shows up in both places.
 */
using System;
using L200XLibrary.Models;
using L200XLibrary.Utilities;
using Xunit;

namespace L200XLibrary.Tests
{
    public class DeploymentTimingTests
    {
        private static L200XSamplingConfigurationModel Config(ushort interval)
        {
            return new L200XSamplingConfigurationModel { SampleMode = SamplingModeType.FixedRate, MeasurementsPerAverage = 10, SampleInterval = interval };
        }

        [Fact]
        public void SampleTimingWithAndWithoutSleep()
        {
            var config = Config(60);
            Assert.True(config.Will200XSleepBetweenSamples());
            // With a 60 s interval there are 60 - 0.561 = 59.439 s between samples. Sleep is 60 -
            // 2 s warm-up - 1.561 s executing = 56.439 s.
            Assert.Equal(59.439, config.GetSecondsBetweenSamples(), 9);
            Assert.Equal(2, config.GetSecondsWarmingUpBeforeSamples(), 9);
            Assert.Equal(1.561, config.GetSecondsExecutingSample(), 9);
            Assert.Equal(56.439, config.GetSecondsSleepingBetweenSamples(), 9);
            Assert.Equal(0, config.GetSecondsRunningExternalSensor());
            config.ExternalSensorPowerEnabled = true;
            config.ExternalSensorWarmup = 5;
            // The 5 s sensor warm-up adds to the 2 s base. The sensor runs through warm-up and
            // execution, so 7 + 1.561 = 8.561 s.
            Assert.Equal(7, config.GetSecondsWarmingUpBeforeSamples(), 9);
            Assert.Equal(8.561, config.GetSecondsRunningExternalSensor(), 9);

            // 4 - 0.561 - 2 = 1.439 idle seconds is just over the minimum; 3 s is not.
            Assert.True(Config(4).Will200XSleepBetweenSamples());
            // When the instrument stays awake, execution fills the whole 3 s interval, warm-up and
            // sleep drop to zero, and the external sensor runs for the full interval.
            var awake = Config(3);
            awake.ExternalSensorPowerEnabled = true;
            Assert.False(awake.Will200XSleepBetweenSamples());
            Assert.Equal(3, awake.GetSecondsExecutingSample());
            Assert.Equal(0, awake.GetSecondsWarmingUpBeforeSamples());
            Assert.Equal(0, awake.GetSecondsSleepingBetweenSamples());
            Assert.Equal(3, awake.GetSecondsRunningExternalSensor());
        }

        [Fact]
        public void BioBlockRunsOnlyWhenEnabledAndTheGapIsLongEnough()
        {
            var config = Config(11);
            Assert.False(config.WillBioBlockRunBetweenSamples());
            config.BioBlock = true;
            Assert.True(config.WillBioBlockRunBetweenSamples());
            // Bio block adds 3 s to warm-up (2 to 5) and 1.5 s to execution (1.561 to 3.061). An
            // 11 s interval allows it; a 10 s interval does not.
            Assert.Equal(5, config.GetSecondsWarmingUpBeforeSamples(), 9);
            Assert.Equal(3.061, config.GetSecondsExecutingSample(), 9);
            config.SampleInterval = 10;
            Assert.False(config.WillBioBlockRunBetweenSamples());
        }

        [Fact]
        public void BurstTiming()
        {
            var config = Config(10);
            config.SampleMode = SamplingModeType.Burst;
            config.SamplesPerBurst = 5;
            config.BurstInterval = 600;
            // A five-sample burst spans 4 intervals plus one acquisition, 40.561 s, which leaves
            // 600 - 40.561 = 559.439 s. Sleep is that less the 2 s warm-up, and bio block takes a
            // further 4.5 s, giving 552.939.
            Assert.Equal(559.439, config.GetSecondsBetweenBurstSamples(), 9);
            Assert.True(config.Will200XSleepBetweenBursts());
            Assert.Equal(2, config.GetSecondsWarmingUpBeforeBursts(), 9);
            Assert.Equal(557.439, config.GetSecondsSleepingBetweenBursts(), 9);
            config.BioBlock = true;
            Assert.True(config.WillBioBlockRunBetweenBursts());
            Assert.Equal(552.939, config.GetSecondsSleepingBetweenBursts(), 9);
            // At 43 s only 2.439 s remain after the burst, so the instrument stays awake and
            // sleeping time is zero.
            config.BurstInterval = 43;
            Assert.False(config.Will200XSleepBetweenBursts());
            Assert.Equal(0, config.GetSecondsSleepingBetweenBursts());
        }

        [Fact]
        public void RecordDatesAndImpossibleDates()
        {
            var raw = RecordBytes.DataRecord(9);
            Assert.Equal(new DateTime(2026, 12, 14, 1, 2, 9), raw.ToDateTime());
            raw.Day = 31;
            raw.Month = 11;
            // An impossible date such as 31 November gives default(DateTime) rather than throwing,
            // and so does month 0. A model holding only a date converts to midnight.
            Assert.Equal(default(DateTime), raw.ToDateTime());
            Assert.Equal(default(DateTime), new L200XBackgroundScatterModel { Year = 2026, Month = 0, Day = 1 }.ToDateTime());
            Assert.Equal(new DateTime(2018, 4, 19), new L200XProcessedDataModel { Year = 2018, Month = 4, Day = 19 }.ToDateTime());
        }

        [Fact]
        public void BatteryRuntimeForEachMode()
        {
            var calculator = new BatteryLifeCalculator();
            var config = Config(60);
            // Per sample: 2 s warming at 35 mA, 1.561 s at 120 mA, 56.439 s asleep at 3 mA.
            var chargePerSample = (2 * 35 + 1.561 * 120 + 56.439 * 3) / 3600;
            Assert.Equal(chargePerSample, calculator.GetChargePerSample(config, 0), 12);
            // Expected runtimes divide a fixed figure by the charge per sample, multiply by the 60
            // s each sample covers, then divide by 3600 to give hours.
            Assert.Equal(28000 * 0.6 / chargePerSample * 60 / 3600, calculator.GetLargeBatteryRuntimeHours(config, 0), 9);
            Assert.Equal(10000 / 5 * 0.8 * 0.8 / chargePerSample * 60 / 3600, calculator.GetSmallBatteryRuntimeHours(config, 0), 9);

            config.SampleMode = SamplingModeType.Burst;
            config.SamplesPerBurst = 5;
            config.BurstInterval = 600;
            // Five samples, less one warm-up and one sleep, plus 2 s warming and 600 - (300 - 59.439) - 2 s asleep before the next burst.
            var chargePerBurst = 5 * chargePerSample - (2 * 35 + 56.439 * 3) / 3600 + (2 * 35 + (600 - 240.561 - 2) * 3) / 3600;
            Assert.Equal(chargePerBurst, calculator.GetChargePerBurst(config, 0), 12);
            Assert.Equal(28000 * 0.6 / chargePerBurst * 600 / 3600, calculator.GetLargeBatteryRuntimeHours(config, 0), 9);

            config.SampleMode = SamplingModeType.Undefined;
            // Undefined sampling mode yields a runtime of zero rather than an error.
            Assert.Equal(0, calculator.GetLargeBatteryRuntimeHours(config, 0));
        }

        [Fact]
        public void FirmwareRules()
        {
            Assert.Equal(0.561, L200XFirmwareConstants.GetSecondsToAquireMeasurementAverage(10), 12);
            // Bio block support is refused at 1.46 and 2.0 and accepted at 1.461, 1.999 and 2.02.
            Assert.False(L200XFirmwareConstants.DoesFirmwareSupportBioBlockOperation(1.46));
            Assert.True(L200XFirmwareConstants.DoesFirmwareSupportBioBlockOperation(1.461));
            Assert.True(L200XFirmwareConstants.DoesFirmwareSupportBioBlockOperation(1.999));
            Assert.False(L200XFirmwareConstants.DoesFirmwareSupportBioBlockOperation(2.0));
            Assert.True(L200XFirmwareConstants.DoesFirmwareSupportBioBlockOperation(2.02));
        }
    }
}
