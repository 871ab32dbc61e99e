/*
 * Turns raw ring scatter into a volume size distribution: InvertRawToPSD runs CorrectScatter and
 * feeds its result to InvertCorrectedScatterToPSD. Each kernel is built once, on first use, from
 * the static bin tables, and is then shared by every instance. The transmission ratio both
 * de-attenuates the scatter and gives the beam attenuation. ComputeMeanSize reads the same median
 * table, so a distribution must follow the kernel's bin order.
 */
using L200XLibrary.Interfaces;
using L200XLibrary.Models;
using MathNet.Numerics;
using System;
using System.Linq;

namespace L200XLibrary.Implementations
{
    /// <summary>
    /// Corrects ring scatter for background and calibration, and inverts it to a volume size
    /// distribution over 36 bins through a Fraunhofer diffraction kernel per particle shape.
    /// </summary>
    public class ScatterProcessor : IScatterProcessor
    {
        #region Fields
        /// <summary>
        /// The three tables share the bin index j, which is also the kernel's column. Each upper
        /// edge is the next bin's lower edge, so the bins are contiguous. A median sits near the
        /// geometric mean of its edges: 1.48 and 1.74 give 1.60.
        /// </summary>
        private static readonly double[] _lowerSizeBins = { 1.00, 1.48, 1.74, 2.05, 2.42, 2.86, 3.38, 3.98, 4.70, 5.55, 6.55, 7.72,
            9.12, 10.8, 12.7, 15.0, 17.7, 20.9, 24.6, 29.1, 34.3, 40.5, 47.7, 56.3, 66.5, 78.4, 92.6, 109, 129, 152, 180, 212, 250, 297, 354, 420 };
        private static readonly double[] _upperSizeBins = { 1.48, 1.74, 2.05, 2.42, 2.86, 3.38, 3.98, 4.70, 5.55, 6.55, 7.72, 9.12,
            10.8, 12.7, 15.0, 17.7, 20.9, 24.6, 29.1, 34.3, 40.5, 47.7, 56.3, 66.5, 78.4, 92.6, 109, 129, 152, 180, 212, 250, 297, 354, 420, 500 };
        private static readonly double[] _medianSizeBins = { 1.21, 1.60, 1.89, 2.23, 2.63, 3.11, 3.67, 4.33, 5.11, 6.03, 7.11, 8.39,
            9.90, 11.7, 13.8, 16.3, 19.2, 22.7, 26.7, 31.6, 37.2, 43.9, 51.9, 61.2, 72.2, 85.2, 101, 119, 140, 165, 195, 230, 273, 324, 386, 459 };

        /// <summary>
        /// The wavelength is in the same unit as the diameters, so the argument passed to
        /// EnergyBeyond has no unit.
        /// </summary>
        private const double WavelengthMicrometres = 0.670;
        private const double KernelVolumeScale = 0.22;

        /// <summary>
        /// Lazy&lt;T&gt; builds each kernel at most once, even under concurrent first calls.
        /// </summary>
        private static readonly Lazy<double[,]> _sphericalKernel = new Lazy<double[,]>(() => BuildKernel(ParticleInversionType.Spherical));
        private static readonly Lazy<double[,]> _irregularShapeKernel = new Lazy<double[,]>(() => BuildKernel(ParticleInversionType.IrregularShape));
        #endregion

        #region Methods/Public
        public double[] InvertRawToPSD(IScatterData data, IScatterData userBackground, IScatterData factoryBackground, double[] dcal, ulong VCC, ParticleInversionType inversionModel, int iterations)
        {
            return InvertCorrectedScatterToPSD(CorrectScatter(data, userBackground, factoryBackground, dcal, VCC), inversionModel, iterations);
        }

        /// <summary>
        /// Multiplicative non-negative iteration starting from equal bins; negative scatter is
        /// taken as 0, and rings with no predicted scatter add nothing.
        /// </summary>
        public double[] InvertCorrectedScatterToPSD(double[] cscat, ParticleInversionType inversionModel, int iterations)
        {
            // Any model other than IrregularShape uses the spherical kernel.
            var kernel = inversionModel == ParticleInversionType.IrregularShape ? _irregularShapeKernel.Value : _sphericalKernel.Value;
            int rings = kernel.GetLength(0), bins = kernel.GetLength(1);
            // The first rings entries of cscat are read, so it must be at least that long.
            var y = cscat.Select(x => Math.Max(x, 0)).ToArray();
            var columnSums = new double[bins];
            for (int j = 0; j < bins; j++)
                for (int k = 0; k < rings; k++)
                    columnSums[j] += kernel[k, j];
            // This start makes the total predicted scatter equal the measured total. For example,
            // a ring sum of 72 over a kernel sum of 36 starts every bin at 2.
            var start = y.Sum() / columnSums.Sum();
            var v = Enumerable.Repeat(start, bins).ToArray();
            var p = new double[rings];
            for (int n = 0; n < iterations; n++)
            {
                // Forward model: p is the scatter that the current v would give on each ring.
                for (int k = 0; k < rings; k++)
                {
                    p[k] = 0;
                    for (int j = 0; j < bins; j++)
                        p[k] += kernel[k, j] * v[j];
                }
                // Each bin is scaled by a kernel-weighted average of measured over predicted
                // scatter. Where the prediction already matches, ratio equals columnSums[j] and
                // the bin is unchanged. A bin at 0 stays 0, and zero iterations return the flat
                // start.
                for (int j = 0; j < bins; j++)
                {
                    double ratio = 0;
                    for (int k = 0; k < rings; k++)
                        if (p[k] != 0)
                            ratio += kernel[k, j] * y[k] / p[k];
                    v[j] *= ratio / columnSums[j];
                }
            }
            return v;
        }

        /// <summary>
        /// Ring values are a tenth of the stored counts. The background is scaled by the
        /// laser-reference ratio, the data de-attenuated by the transmission, then each ring is
        /// calibrated by dcal and by VCC at the factory background's laser reference.
        /// </summary>
        public double[] CorrectScatter(IScatterData data, IScatterData userBackground, IScatterData factoryBackground, double[] dcal, ulong VCC)
        {
            // r corrects the background for any change in laser reference power between the two
            // readings.
            var r = data.ReferencePower / userBackground.ReferencePower;
            var tau = ComputeOpticalTransmission(data, userBackground);
            var cscat = new double[data.DetectorCounts.Length];
            // The loop length comes from data, so the background counts and dcal need at least
            // that many entries. Example: counts 1000 at tau 0.8 give 125; a background of 200
            // with r 1.1 gives 22; the remaining 103 is then calibrated.
            for (int k = 0; k < cscat.Length; k++)
                cscat[k] = (data.DetectorCounts[k] / 10 / tau - userBackground.DetectorCounts[k] / 10 * r)
                    * dcal[k] * (factoryBackground.ReferencePower / data.ReferencePower) / VCC;
            return cscat;
        }

        public double ComputeOpticalTransmission(IScatterData data, IScatterData background)
        {
            // This is 1 when the sample passes as much light, relative to its reference, as the
            // background did.
            return (data.TransmittedPower / data.ReferencePower) / (background.TransmittedPower / background.ReferencePower);
        }

        public double ComputeBeamAttenuation(IScatterData data, IScatterData background, double pathlength)
        {
            return ComputeBeamAttenuation(ComputeOpticalTransmission(data, background), pathlength);
        }

        public double ComputeBeamAttenuation(double tau, double pathlength)
        {
            // Beer–Lambert: tau 0.5 over a path of 5 gives about 0.139 per unit path. A tau of 1
            // or more gives 0 or less.
            return -Math.Log(tau) / pathlength;
        }

        /// <summary>
        /// Volume-weighted geometric mean of the bin medians; 0 for an empty distribution.
        /// </summary>
        public double ComputeMeanSize(double[] psd)
        {
            var total = psd.Sum();
            if (total == 0)
                return 0;
            // If all the volume is in one bin, this returns that bin's median exactly.
            return Math.Exp(psd.Select((x, j) => x * Math.Log(_medianSizeBins[j])).Sum() / total);
        }

        /// <summary>
        /// These return copies, so callers cannot alter the shared tables the kernels were built
        /// from.
        /// </summary>
        public double[] GetUpperSizeBins() { return (double[])_upperSizeBins.Clone(); }
        public double[] GetLowerSizeBins() { return (double[])_lowerSizeBins.Clone(); }
        public double[] GetMedianSizeBins() { return (double[])_medianSizeBins.Clone(); }
        #endregion

        #region Methods/Private
        /// <summary>
        /// K[k, j]: scatter on ring k per unit volume concentration in bin j, the mean over 10
        /// diameters per bin (and, for irregular shapes, 8 turns of a 1.5 : 1 ellipse).
        /// </summary>
        private static double[,] BuildKernel(ParticleInversionType inversionModel)
        {
            // The ring count sets the kernel's rows, and so the scatter length that the inversion
            // expects.
            int rings = L200XConfigurationSettings.NumberOfRings, bins = _lowerSizeBins.Length, samples = 10, turns = 8;
            // The angles run log-evenly from 0.00085 (e = 0) to 0.34 (e = rings), giving rings + 1
            // ring edges.
            var sinEdges = Enumerable.Range(0, rings + 1).Select(e => Math.Sin(0.00085 * Math.Pow(0.34 / 0.00085, e / (double)rings))).ToArray();
            var kernel = new double[rings, bins];
            for (int j = 0; j < bins; j++)
                for (int s = 0; s < samples; s++)
                {
                    // Diameters are spread geometrically inside the bin. For s = 0 in the
                    // 1.00–1.48 bin, d = 1.48^0.05 ≈ 1.020.
                    var d = _lowerSizeBins[j] * Math.Pow(_upperSizeBins[j] / _lowerSizeBins[j], (s + 0.5) / samples);
                    var radii = new[] { d / 2 };
                    if (inversionModel == ParticleInversionType.IrregularShape)
                    {
                        // a·b = d²/4, so the ellipse has the area of a circle of diameter d. The
                        // radii are its semi-axis extents at 8 midpoint angles across a quarter
                        // turn.
                        var b = d / (2 * Math.Sqrt(1.5));
                        var a = 1.5 * b;
                        radii = Enumerable.Range(0, turns).Select(o => (o + 0.5) / turns * Math.PI / 2)
                            .Select(phi => Math.Sqrt(Math.Pow(a * Math.Cos(phi), 2) + Math.Pow(b * Math.Sin(phi), 2))).ToArray();
                    }
                    foreach (var radius in radii)
                    {
                        // The energy difference between consecutive edges is the share that lands
                        // on ring k. Dividing by d turns the per-particle weight into a per-volume
                        // weight, and the divisors average over the samples and radii.
                        var energy = sinEdges.Select(x => EnergyBeyond(2 * Math.PI * radius * x / WavelengthMicrometres)).ToArray();
                        for (int k = 0; k < rings; k++)
                            kernel[k, j] += KernelVolumeScale * (energy[k] - energy[k + 1]) / d / samples / radii.Length;
                    }
                }
            return kernel;
        }

        /// <summary>
        /// Share of the diffracted light beyond the angle that gives z.
        /// </summary>
        private static double EnergyBeyond(double z)
        {
            // J0² + J1² is 1 at z = 0 and falls toward 0, so it gives the diffracted fraction
            // outside that angle.
            return Math.Pow(SpecialFunctions.BesselJ(0, z), 2) + Math.Pow(SpecialFunctions.BesselJ(1, z), 2);
        }
        #endregion
    }
}
