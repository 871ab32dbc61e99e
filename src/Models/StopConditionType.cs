/*
 * Stop trigger codes; the first four share their values with StartConditionType, and Undefined is
 * likewise 99.
 */
namespace L200XLibrary.Models
{
    public enum StopConditionType : int
    {
        Depth = 1,
        Time = 2,
        Switch = 3,
        Digital = 4,
        SampleNumber = 5,
        MaxMemBatt = 6,
        Command = 7,
        Undefined = 99
    }
}
