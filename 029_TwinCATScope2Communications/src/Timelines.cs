/*
 * Chooses All, OnePerSampleTime or None for timelines, numbered 0 to 2.
 */
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    public enum Timelines : int
    {
        All = 0,
        OnePerSampleTime = 1,
        None = 2,
    }
}
