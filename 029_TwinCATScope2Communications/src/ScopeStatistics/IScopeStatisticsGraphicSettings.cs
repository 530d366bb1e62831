/*
 * Summarises drawing settings as read-only counts of antialiased, auto-marked, marked and
 * unmarked, visible and invisible channels, overwrite mode and charts using core separation, plus
 * the smallest and largest line width and mark size and the graphics library.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public interface IScopeStatisticsGraphicSettings
    {
        int Antialias { get; }
        int AutoMarks { get; }
        int ChartsUsingCoreSeparation { get; }
        int DisabledMarks { get; }
        int EnabledMarks { get; }
        GraphicLibrary GraphicLib { get; }
        int InvisibleChannels { get; }
        float MaxLineWidth { get; }
        int MaxMarkSize { get; }
        float MinLineWidth { get; }
        int MinMarkSize { get; }
        int OverwriteMode { get; }
        int VisibleChannels { get; }
    }
}
