/*
 * Summarizes the graphic settings of a deserialized scope view as counts and as minimum and
 * maximum values over its charts, axes and channels. The constructor runs each private Get or
 * Count method once against the scope and stores the result in a field, and the public properties
 * only return those stored values, so later changes to the scope are not reflected. The channel
 * methods walk the YAxes and XYAxes of every chart. Apart from the two visibility counts, they
 * skip channels whose acquisition is disabled. The min and max methods keep separate YT and XY
 * results and merge them at the end.
 */
namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// Instances are snapshots: nothing is recomputed after construction, and InvisibleChannels is
    /// the only value that can be written from outside.
    /// </summary>
    public class ScopeStatisticsGraphicSettings : IScopeStatisticsGraphicSettings
    {
        #region Fields
        /// <summary>
        /// Graphics library named in the scope's Operating settings.
        /// </summary>
        private GraphicLibrary graphicLib;
        /// <summary>
        /// Smallest line width among enabled channels, or 0 when no channel is enabled, which
        /// includes a scope with no channels at all.
        /// </summary>
        private float minLineWidth;
        /// <summary>
        /// Largest line width among enabled channels; it is 0 when none is enabled, because the
        /// search starts at 0.
        /// </summary>
        private float maxLineWidth;
        /// <summary>
        /// Number of enabled channels with Style.Marks set; a channel that also has AutoMarks set
        /// is counted in autoMarks too.
        /// </summary>
        private int enabledMarks;
        private int autoMarks;
        /// <summary>
        /// Number of enabled channels with both Marks and AutoMarks off; channels with disabled
        /// acquisition are not counted here.
        /// </summary>
        private int disabledMarks;
        /// <summary>
        /// Smallest mark size among enabled channels, or 0 when no channel is enabled.
        /// </summary>
        private int minMarkSize;
        /// <summary>
        /// Largest mark size among enabled channels, or 0 when no channel is enabled.
        /// </summary>
        private int maxMarkSize;
        /// <summary>
        /// Number of enabled channels with antialiasing on; it is a count, not a flag.
        /// </summary>
        private int antialias;
        /// <summary>
        /// Number of charts with overwrite display mode on, counted per chart.
        /// </summary>
        private int overwriteMode;
        /// <summary>
        /// Number of charts whose AssignedCore is any value other than -1.
        /// </summary>
        private int chartsUsingCoreSeparation;
        /// <summary>
        /// Channels counted by Style.Visible alone, whatever their acquisition state; at
        /// construction, visible plus invisible equals the total number of YT and XY channels.
        /// </summary>
        private int visibleChannels;
        private int invisibleChannels;
        #endregion //Fields

        #region Constructor
        /// <summary>
        /// Each value comes from its own pass over the same scope; no method reads another's
        /// result, so the order of these calls does not matter.
        /// </summary>
        public ScopeStatisticsGraphicSettings(ScopeViewSerializable scope)
        {
            graphicLib = this.GetGraphicLib(scope);
            minLineWidth = this.GetMinLineWidth(scope);
            maxLineWidth = this.GetMaxLineWidth(scope);
            enabledMarks = this.CountEnabledMarks(scope);
            autoMarks = this.CountAutoMarks(scope);
            disabledMarks = this.CountDisabledMarks(scope);
            minMarkSize = this.GetMinMarkSize(scope);
            maxMarkSize = this.GetMaxMarkSize(scope);
            antialias = this.CountAntialiasChannels(scope);
            overwriteMode = this.CountOverwriteMode(scope);
            chartsUsingCoreSeparation = this.CountCoreSeparation(scope);
            visibleChannels = this.CountVisibleChannels(scope);
            invisibleChannels = this.CountInvisibleChannels(scope);
        }
        #endregion //Constructor

        #region Public Properties
        public GraphicLibrary GraphicLib
        {
            get
            {
                return graphicLib;
            }
        }

        public float MinLineWidth
        {
            get
            {
                return minLineWidth;
            }
        }
        public float MaxLineWidth
        {
            get
            {
                return maxLineWidth;
            }
        }

        public int EnabledMarks
        {
            get
            {
                return enabledMarks;
            }
        }

        public int AutoMarks
        {
            get
            {
                return autoMarks;
            }
        }

        public int DisabledMarks
        {
            get
            {
                return disabledMarks;
            }
        }

        public int MinMarkSize
        {
            get
            {
                return minMarkSize;
            }
        }

        public int MaxMarkSize
        {
            get
            {
                return maxMarkSize;
            }
        }

        public int Antialias
        {
            get
            {
                return antialias;
            }
        }

        public int OverwriteMode
        {
            get
            {
                return overwriteMode;
            }
        }

        public int ChartsUsingCoreSeparation
        {
            get
            {
                return chartsUsingCoreSeparation;
            }
        }

        public int VisibleChannels
        {
            get
            {
                return visibleChannels;
            }
        }

        /// <summary>
        /// This is the only settable property. A value written here replaces the count made at
        /// construction, and VisibleChannels is not updated with it.
        /// </summary>
        public int InvisibleChannels
        {
            get
            {
                return invisibleChannels;
            }
            set
            {
                invisibleChannels = value;
            }
        }
        #endregion //Public Properties

        #region Private Properties
        /// <summary>
        /// Returns the used graphic lib
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private GraphicLibrary GetGraphicLib(ScopeViewSerializable scope)
        {
            // Taken directly from the scope's Operating settings; no chart or channel is involved.
            return scope.Operating.UseGraphic;
        }

        /// <summary>
        /// Returns the used minimum linewidth
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private float GetMinLineWidth(ScopeViewSerializable scope)
        {
            // set LineWidths to high values to ensure singling out unaltered ones
            float minLineWidthYT = 100000;
            // The XY minimum gets its own sentinel. In a view with enabled YT channels and no
            // enabled XY channels, the untouched 100000 loses the final comparison, so the YT
            // value is returned.
            float minLineWidthXY = 100000;
            // The total and disabled counters exist only for the all-disabled test below; they
            // tell an untouched sentinel apart from a real width.
            int totalChannelsYT = 0;
            int totalChannelsXY = 0;
            int hiding = 0;
            int hidingXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                // Every entry in YAxes is walked, array axes included, so channels on array axes
                // count toward the YT side here.
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        totalChannelsYT++;
                        // A disabled channel is counted as hidden and never takes part in the
                        // minimum.
                        if (!channel.Acquisition.Disabled)
                        {
                            if (minLineWidthYT > channel.Style.LineWidth)
                            {
                                minLineWidthYT = channel.Style.LineWidth;
                            }
                        }
                        else
                        {
                            hiding++;
                        }
                    }
                }
                // The XY side uses the same rule with its own counters and sentinel.
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        totalChannelsXY++;
                        if (!channelXY.Acquisition.Disabled)
                        {
                            if (minLineWidthXY > channelXY.Style.LineWidth)
                            {
                                minLineWidthXY = channelXY.Style.LineWidth;
                            }
                        }
                        else
                        {
                            hidingXY++;
                        }
                    }
                }
            }
            // if all channels are disabled, the value returned is 0, due to being unused
            if (hiding == totalChannelsYT && hidingXY == totalChannelsXY)
            {
                // Also reached when the scope has no channels, since both comparisons are then 0
                // == 0. Example: 3 YT channels, all disabled, and no XY channels give hiding 3 ==
                // 3 and 0 == 0, so 0 is returned instead of the 100000 sentinel.
                return 0;
            }
            // return the lower line width
            if (minLineWidthYT < minLineWidthXY)
            {
                // Example: enabled YT widths 2 and 1.5 with one enabled XY width 3 give 1.5 < 3,
                // so 1.5 is returned. With no enabled XY channel, the XY side stays at 100000 and
                // the YT value wins.
                return minLineWidthYT;
            }
            else
            {
                // Equal values also land here, which returns the same number.
                return minLineWidthXY;
            }
        }

        /// <summary>
        /// Returns the used maximum linewidth
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private float GetMaxLineWidth(ScopeViewSerializable scope)
        {
            // set LineWidths to lowest possible values to ensure finding the highest one
            float maxLineWidthYT = 0;
            // No all-disabled check is needed: with no enabled channel both sides stay 0 and 0 is
            // returned, which matches the empty result of GetMinLineWidth.
            float maxLineWidthXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        // Disabled is tested first, so the width of a disabled channel never
                        // reaches the comparison.
                        if (!channel.Acquisition.Disabled && maxLineWidthYT < channel.Style.LineWidth)
                        {
                            maxLineWidthYT = channel.Style.LineWidth;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        if (!channelXY.Acquisition.Disabled && maxLineWidthXY < channelXY.Style.LineWidth)
                        {
                            maxLineWidthXY = channelXY.Style.LineWidth;
                        }
                    }
                }
            }
            // return the higher line width
            if(maxLineWidthYT > maxLineWidthXY)
            {
                return maxLineWidthYT;
            }
            else
            {
                // Example: a YT maximum of 2 and an XY maximum of 4 give 4; when both are 3, this
                // branch returns 3.
                return maxLineWidthXY;
            }
        }

        /// <summary>
        /// Returns the used amount of enabled marks
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int CountEnabledMarks(ScopeViewSerializable scope)
        {
            // The YT and XY sums are kept apart only to be added at the end; all YAxes are
            // included, array axes as well.
            int enableMarksYT = 0;
            int enableMarksXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        // A channel with both Marks and AutoMarks set is counted here and again in
                        // CountAutoMarks.
                        if (!channel.Acquisition.Disabled && channel.Style.Marks)
                        {
                            enableMarksYT++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        if (!channelXY.Acquisition.Disabled && channelXY.Style.Marks)
                        {
                            enableMarksXY++;
                        }
                    }
                }
            }
            return enableMarksYT + enableMarksXY;
        }

        /// <summary>
        /// Returns the used amount of auto marks
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int CountAutoMarks(ScopeViewSerializable scope)
        {
            int autoMarksYT = 0;
            int autoMarksXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        // AutoMarks is checked independently of Marks, so EnabledMarks + AutoMarks
                        // + DisabledMarks can exceed the number of enabled channels. Example: one
                        // enabled channel with both flags and one with neither give 1 + 1 + 1 = 3
                        // for two channels.
                        if (!channel.Acquisition.Disabled && channel.Style.AutoMarks)
                        {
                            autoMarksYT++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        if (!channelXY.Acquisition.Disabled && channelXY.Style.AutoMarks)
                        {
                            autoMarksXY++;
                        }
                    }
                }
            }
            return autoMarksYT + autoMarksXY;
        }

        /// <summary>
        /// Returns the used amount of disabled marks
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int CountDisabledMarks(ScopeViewSerializable scope)
        {
            int disabledMarksYT = 0;
            int disabledMarksXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        // A channel counts only when it is enabled and both mark flags are off, so
                        // this never overlaps the other two mark counts.
                        if (!channel.Acquisition.Disabled && !channel.Style.Marks && !channel.Style.AutoMarks)
                        {
                            disabledMarksYT++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        if (!channelXY.Acquisition.Disabled && !channelXY.Style.Marks && !channelXY.Style.AutoMarks)
                        {
                            disabledMarksXY++;
                        }
                    }
                }
            }
            return disabledMarksYT + disabledMarksXY;
        }

        /// <summary>
        /// Returns the used minimum mark size
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int GetMinMarkSize(ScopeViewSerializable scope)
        {
            // set MarkSizes to high values to ensure singling out unaltered ones
            int minMarkSizeYT = int.MaxValue;
            // Same shape as GetMinLineWidth, but the sentinel is int.MaxValue, so any real mark
            // size replaces it.
            int minMarkSizeXY = int.MaxValue;
            int totalChannelsYT = 0;
            int totalChannelsXY = 0;
            int hiding = 0;
            int hidingXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        // Every channel is counted here, disabled or not, so the all-disabled test
                        // below compares against the full channel count.
                        totalChannelsYT++;
                        if (!channel.Acquisition.Disabled)
                        {
                            if (minMarkSizeYT > channel.Style.MarkSize)
                            {
                                minMarkSizeYT = channel.Style.MarkSize;
                            }
                        }
                        else
                        {
                            hiding++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    // Iterates XYChannels, as the line-width methods do.
                    foreach (ScopeChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        totalChannelsXY++;
                        if (!channelXY.Acquisition.Disabled)
                        {
                            if (minMarkSizeXY > channelXY.Style.MarkSize)
                            {
                                minMarkSizeXY = channelXY.Style.MarkSize;
                            }
                        }
                        else
                        {
                            hidingXY++;
                        }
                    }
                }
            }
            // if all channels are disabled, the value returned is 0, due to being unused
            if (hiding == totalChannelsYT && hidingXY == totalChannelsXY)
            {
                // The same all-disabled and no-channel rule as for line width. Example: a scope
                // with zero charts returns 0 rather than int.MaxValue.
                return 0;
            }
            // return the lower mark size
            if (minMarkSizeYT < minMarkSizeXY)
            {
                // Example: enabled YT mark sizes 5 and 3 with one enabled XY size 4 give 3 < 4, so
                // 3 is returned.
                return minMarkSizeYT;
            }
            else
            {
                return minMarkSizeXY;
            }
        }

        /// <summary>
        /// Returns the used maximum mark size
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int GetMaxMarkSize(ScopeViewSerializable scope)
        {
            // set MarkSizes to lowest possible values to ensure finding the highest one
            int maxMarkSizeYT = 0;
            // Starting at 0 means a view with no enabled channel returns 0 without a separate
            // check.
            int maxMarkSizeXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        // The short-circuit on Disabled keeps disabled channels out of the
                        // maximum.
                        if (!channel.Acquisition.Disabled && maxMarkSizeYT < channel.Style.MarkSize)
                        {
                            maxMarkSizeYT = channel.Style.MarkSize;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        if (!channelXY.Acquisition.Disabled && maxMarkSizeXY < channelXY.Style.MarkSize)
                        {
                            maxMarkSizeXY = channelXY.Style.MarkSize;
                        }
                    }
                }
            }
            // return the higher mark size
            if (maxMarkSizeYT > maxMarkSizeXY)
            {
                return maxMarkSizeYT;
            }
            else
            {
                // Ties take this branch, which returns the same value.
                return maxMarkSizeXY;
            }
        }

        /// <summary>
        /// Returns the used amount of enabled antialias flags for channels
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int CountAntialiasChannels(ScopeViewSerializable scope)
        {
            // Counts enabled channels of both axis kinds with Style.Antialias on.
            int antialiasYT = 0;
            int antialiasXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        if (!channel.Acquisition.Disabled && channel.Style.Antialias)
                        {
                            antialiasYT++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        if (!channelXY.Acquisition.Disabled && channelXY.Style.Antialias)
                        {
                            antialiasXY++;
                        }
                    }
                }
            }
            return antialiasYT + antialiasXY;
        }

        /// <summary>
        /// Returns the used amount of overwrite mode flags for charts.
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int CountOverwriteMode(ScopeViewSerializable scope)
        {
            int overwriteMode = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                // Counted once per chart, whether or not the chart has any enabled channels.
                if (chart.Style.DisplayOverwriteMode)
                {
                    overwriteMode++;
                }
            }
            return overwriteMode;
        }

        /// <summary>
        /// Returns the used amount of assigned Cores
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int CountCoreSeparation(ScopeViewSerializable scope)
        {
            int coreSeparation = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                // Only -1 is treated as unassigned; any other value, including 0, counts the chart
                // once.
                if (chart.AssignedCore != -1)
                {
                    coreSeparation++;
                }
            }
            return coreSeparation;
        }

        /// <summary>
        /// Returns the used amount of visible channels
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int CountVisibleChannels(ScopeViewSerializable scope)
        {
            int visibleChannels = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        // Acquisition state is not checked, so a disabled but visible channel
                        // counts here, unlike in the width and mark statistics.
                        if (channel.Style.Visible)
                        {
                            visibleChannels++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeXYChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        if (channelXY.Style.Visible)
                        {
                            visibleChannels++;
                        }
                    }
                }
            }
            return visibleChannels;
        }
        
        /// <summary>
        /// Returns the used amount of invisible channels
        /// </summary>
        /// <param name="scope">scopeview for properties</param>
        /// <returns></returns>
        private int CountInvisibleChannels(ScopeViewSerializable scope)
        {
            int invisibleChannels = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        // The exact complement of CountVisibleChannels over the same axes, so the
                        // two counts add up to the total number of YT and XY channels.
                        if (!channel.Style.Visible)
                        {
                            invisibleChannels++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable axisXY in chart.XYAxes)
                {
                    foreach (ScopeXYChannelSerializable channelXY in axisXY.XYChannels)
                    {
                        if (!channelXY.Style.Visible)
                        {
                            invisibleChannels++;
                        }
                    }
                }
            }
            return invisibleChannels;
        }
        #endregion //Private Properties
    }
}
