/*
 * Declares the scatter math: correcting raw scatter against user and factory backgrounds,
 * inverting corrected scatter to a particle size distribution, deriving transmission, beam
 * attenuation and mean size, and exposing the size bin edges and medians.
 */
using L200XLibrary.Models;

namespace L200XLibrary.Interfaces
{
    public interface IScatterProcessor
    {
        /// <summary>
        /// Its parameters are those of CorrectScatter followed by those of
        /// InvertCorrectedScatterToPSD.
        /// </summary>
        double[] InvertRawToPSD(IScatterData data, IScatterData userBackground, IScatterData factoryBackground, double[] dcal, ulong VCC, ParticleInversionType inversionModel, int iterations);
        double[] InvertCorrectedScatterToPSD(double[] cscat, ParticleInversionType inversionModel, int iterations);
        double[] CorrectScatter(IScatterData data, IScatterData userBackground, IScatterData factoryBackground, double[] dcal, ulong VCC);
        double ComputeOpticalTransmission(IScatterData data, IScatterData background);
        double ComputeBeamAttenuation(IScatterData data, IScatterData background, double pathlength);
        /// <summary>
        /// This overload takes tau directly instead of data and background scatter.
        /// </summary>
        double ComputeBeamAttenuation(double tau, double pathlength);
        double ComputeMeanSize(double[] psd);
        double[] GetUpperSizeBins();
        double[] GetLowerSizeBins();
        double[] GetMedianSizeBins();

    }
}
