/*
 * Selects the particle shape model passed to the IScatterProcessor inversion methods.
 */
namespace L200XLibrary.Models
{
    public enum ParticleInversionType : int
    {
        Spherical = 0,
        IrregularShape = 1,
    }
}
