/*
 * Numeric codes for endcap configurations; the values are explicit and not contiguous, with 5 and
 * 6 unused and Undefined at 7.
 */
namespace L200XLibrary.Models
{
    public enum EndcapConfigurationType : int
    {
        DigitalAnalogInput = 0,
        DualAnalogInput = 1,
        DualAnalogOutput = 2,
        SettlingColumn = 3,
        TripleAnalogInput = 4,
        Undefined = 7,
        AUV = 8
    }
}
