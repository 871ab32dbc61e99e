/*
 * Shared shape for scatter measurements: per-detector counts plus transmitted and reference power.
 */
namespace L200XLibrary.Interfaces
{
    public interface IScatterData
    {
        double[] DetectorCounts { get; set; }
        double TransmittedPower { get; set; }
        double ReferencePower { get; set; }
    }
}
