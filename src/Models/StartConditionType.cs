/*
 * Start trigger codes numbered from 1, so no member has the value 0; Undefined is 99.
 */
namespace L200XLibrary.Models
{
    public enum StartConditionType : int
    {
        Depth = 1,
        Time = 2,
        Switch = 3,
        Digital = 4,
        Delay = 5,
        Undefined = 99
    }
}
