/*
 * Defines time units in 100-nanosecond ticks, the step of .NET TimeSpan ticks: a microsecond is 10
 * ticks, a second 10,000,000 and a day 864,000,000,000. The constants need long because Hour
 * already exceeds the int range.
 */
namespace TwinCAT.Scope2.Communications
{
    public struct ScopeTimes
    {
        public const long Microsecond = 10;
        public const long Millisecond = 10000;
        public const long Second = 10000000;
        public const long Minute = 600000000;
        public const long Hour = 36000000000;
        public const long Day = 864000000000;
    }
}
