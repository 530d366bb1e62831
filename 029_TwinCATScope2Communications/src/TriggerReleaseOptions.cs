/*
 * Lists release conditions 0 to 5: rising or falling edge, end of change, time interval and two
 * one-shot variants.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum TriggerReleaseOptions
    {
        RisingEdge = 0,
        FallingEdge,
        OnChangeEnds,
        TimeInterval,
        OneShot,
        OneShotIfExist
    }
}
