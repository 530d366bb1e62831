/*
 * Four single-bit flags packed into one byte, combinable with bitwise OR.
 */
using System;

namespace TwinCAT.Scope2.Communications
{
    [Flags]
    public enum AnalyticsStreamHeaderFlags : byte
    {
        HeadTimeStamp = 1,
        SampleTimeStamp = 2,
        DCTime = 4,
        Reserved = 8,
    }
}
