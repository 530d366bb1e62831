/*
 * Collects a chart's appearance and toolbar settings: colours as int values, smoothing, Y zoom and
 * stacked axes, tool strip and time strip visibility with their font sizes, button size, which
 * buttons and time labels are enabled, and overview and tooltip switches.
 */
using System.Drawing;


namespace TwinCAT.Scope2.Communications
{
    public interface IScopeChartStyle
	{
        int BackgroundColorValue { get; set; }
        int BorderColorValue { get; set; }
        bool IsSmooth { get; set; }
        int SmoothTime { get; set; }
        bool YZoom { get; set; }
        bool StackedYAxes { get; set; }
        bool VisibleToolstrip { get; set; }
        bool VisibleTimestrip { get; set; }
        long BaseTime { get; set; }
        string Comment { get; set; }
        bool ScaleOnZoom { get; set; }
        bool AutoStartOnRecord { get; set; }
        Size ButtonSize { get; set; }
        float ToolStripFontSize { get; set; }
        float TimeStripFontSize { get; set; }
        ButtonsEnabled EnabledButtons { get; set; }
        /// <summary>
        /// EnabledTimeLabels is a TimesEnabled flags value, so several labels can be on at once;
        /// StartTimeLabel | EndTimeLabel gives 5.
        /// </summary>
        TimesEnabled EnabledTimeLabels { get; set; }
        bool ShowName { get; set; }
        bool VisibleOverview { get; set; }
        bool DataPointToolTip { get; set; }
        bool ExtendTimeStringFormat { get; set; }
        bool DisplayOverwriteMode { get; set; }
    }
}
