/*
 * Counts the parts of a scope configuration, all read-only: axes, charts, triggers, X and Y
 * cursors, and channels split into enabled and disabled and again by kind, namely array, XY, YT
 * and single bar. CursorName is the one member that is not a count.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IScopeStatisticsGeneral
    {
        int AxisCount { get; }
        int ChannelCountDisabled { get; }
        int ChannelCountDisabledArray { get; }
        int ChannelCountDisabledXY { get; }
        int ChannelCountDisabledYT { get; }
        int ChannelCountEnabled { get; }
        int ChannelCountEnabledArray { get; }
        int ChannelCountEnabledXY { get; }
        int ChannelCountEnabledYT { get; }
        int ChannelCountEnabledSingleBar { get; }
        int ChannelCountDisabledSingleBar { get; }
        int ChartCount { get; }
        int TriggerCount { get; }
        int XCursorCount { get; }
        int YCursorCount { get; }
        string CursorName { get; }
    }
}
