/*
 * Sampling modes as explicit int codes, with Undefined set apart at 99.
 */
namespace L200XLibrary.Models
{
    public enum SamplingModeType : int
    {
        FixedRate = 0,
        Burst = 1,
        Undefined = 99
    }
}
