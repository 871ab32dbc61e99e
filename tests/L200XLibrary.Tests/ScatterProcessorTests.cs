/*
 * Checks ScatterProcessor's transmission, attenuation, scatter correction, inversion, mean size
 * and size bins against values worked out by hand. Kernel reads the processor's private static
 * lazy kernels through reflection. The inversion test uses them to build scatter from one known
 * kernel column, so the size it should recover is known in advance.
 */
using System;
using System.Linq;
using System.Reflection;
using L200XLibrary.Implementations;
using L200XLibrary.Models;
using Xunit;

namespace L200XLibrary.Tests
{
    public class ScatterProcessorTests
    {
        private readonly ScatterProcessor _processor = new ScatterProcessor();

        private static double[,] Kernel(ParticleInversionType model)
        {
            var name = model == ParticleInversionType.Spherical ? "_sphericalKernel" : "_irregularShapeKernel";
            // The cast and field names must match the private Lazy<double[,]> fields, or this
            // returns null or throws. Reading .Value forces the kernel to be built.
            return ((Lazy<double[,]>)typeof(ScatterProcessor).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Value;
        }

        [Fact]
        public void TransmissionAndBeamAttenuation()
        {
            var data = RecordBytes.Scatter(0, 2000, 4000);
            var background = RecordBytes.Scatter(0, 1000, 1000);
            // The expected 0.5 is the data ratio 2000/4000 over the background ratio 1000/1000.
            Assert.Equal(0.5, _processor.ComputeOpticalTransmission(data, background), 12);
            // -ln(0.5) / 0.05 = 0.693147 / 0.05 = 13.8629. The overload that takes the
            // transmission directly must give the same result.
            Assert.Equal(13.8629, _processor.ComputeBeamAttenuation(data, background, 0.05), 4);
            Assert.Equal(13.8629, _processor.ComputeBeamAttenuation(0.5, 0.05), 4);
        }

        [Fact]
        public void CorrectScatterAppliesEachTermOnce()
        {
            // r = 2 and tau = 0.5: (1000 / 10 / 0.5 - 200 / 10 * 2) = 160, times dcal, times 4000 / 2000, over 64.
            var dcal = Enumerable.Range(1, 36).Select(x => (double)x).ToArray();
            var cscat = _processor.CorrectScatter(RecordBytes.Scatter(1000, 1000, 2000), RecordBytes.Scatter(200, 1000, 1000), RecordBytes.Scatter(0, 0, 4000), dcal, 64);
            // 160 * 4000 / 2000 / 64 = 5, so each ring must come out at 5 times its dcal. Rounding
            // to 9 places absorbs floating-point error.
            Assert.Equal(dcal.Select(x => 5 * x), cscat.Select(x => Math.Round(x, 9)));
        }

        [Theory]
        [InlineData(ParticleInversionType.Spherical, 50)]
        [InlineData(ParticleInversionType.IrregularShape, 150)]
        public void InversionRecoversANarrowPeak(ParticleInversionType model, int iterations)
        {
            var kernel = Kernel(model);
            // Five times kernel column 20 is the ideal scatter for a mass of 5 in bin 20. The
            // asserts allow ±5% on the total and require more than 4 in bins 18 to 22.
            var cscat = Enumerable.Range(0, 36).Select(k => kernel[k, 20] * 5).ToArray();
            var psd = _processor.InvertCorrectedScatterToPSD(cscat, model, iterations);

            Assert.InRange(psd.Sum(), 4.75, 5.25);
            Assert.True(psd.Skip(18).Take(5).Sum() > 4, string.Join(" ", psd));
            // Scatter that is all zero or all negative must both invert to an all-zero
            // distribution.
            Assert.Equal(new double[36], _processor.InvertCorrectedScatterToPSD(new double[36], model, iterations));
            Assert.Equal(new double[36], _processor.InvertCorrectedScatterToPSD(Enumerable.Repeat(-1.0, 36).ToArray(), model, iterations));
        }

        [Fact]
        public void TheTwoModelsGiveDifferentDistributions()
        {
            // A falling 1/(k+1) profile must give different results under the two kernels.
            var cscat = Enumerable.Range(0, 36).Select(k => 1.0 / (k + 1)).ToArray();
            Assert.NotEqual(_processor.InvertCorrectedScatterToPSD(cscat, ParticleInversionType.Spherical, 50),
                _processor.InvertCorrectedScatterToPSD(cscat, ParticleInversionType.IrregularShape, 50));
        }

        [Fact]
        public void MeanSizeAndSizeBins()
        {
            var psd = new double[36];
            // An empty distribution gives a mean of 0, not a division by zero.
            Assert.Equal(0, _processor.ComputeMeanSize(psd));
            psd[10] = 3;
            Assert.Equal(7.11, _processor.ComputeMeanSize(psd), 9);

            var lower = _processor.GetLowerSizeBins();
            var upper = _processor.GetUpperSizeBins();
            Assert.Equal(36, lower.Length);
            Assert.Equal(36, upper.Length);
            Assert.Equal(36, _processor.GetMedianSizeBins().Length);
            // Each bin's lower edge equals the previous bin's upper edge, so the bins are
            // contiguous from 1.00 to 500.
            Assert.Equal(lower.Skip(1), upper.Take(35));
            Assert.Equal(1.00, lower[0]);
            Assert.Equal(500, upper[35]);
        }
    }
}
