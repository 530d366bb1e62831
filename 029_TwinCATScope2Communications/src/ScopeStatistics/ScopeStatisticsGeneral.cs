namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// Computes every count once in the constructor from the given scope; later changes to that
    /// scope are not reflected. The scope, its charts, axes, channels, cursor module and trigger
    /// module must be non-null, since every count dereferences them without checks.
    /// </summary>
    public class ScopeStatisticsGeneral : IScopeStatisticsGeneral
    {
        #region Fields
        private int chartCount;
        private int axisCount;
        private int channelCountEnabled;
        private int channelCountDisabled;
        private int channelCountEnabledYT;
        private int channelCountDisabledYT;
        private int channelCountEnabledXY;
        private int channelCountDisabledXY;
        private int channelCountEnabledArray;
        private int channelCountDisabledArray;
        private int xCursorCount;
        private int yCursorCount;
        private int triggerCount;
        #endregion //Fields

        #region Constructors
        public ScopeStatisticsGeneral(ScopeViewSerializable scope)
        {
            this.chartCount = this.countChart(scope);
            this.axisCount = this.countAxis(scope);
            this.channelCountEnabledYT = this.countEnabledYTChannel(scope);
            this.channelCountDisabledYT = this.countDisabledYTChannel(scope);
            this.channelCountEnabledXY = this.countEnabledXYChannel(scope);
            this.channelCountDisabledXY = this.countDisabledXYChannel(scope);
            this.channelCountEnabledArray = this.countEnabledArrayChannel(scope);
            this.channelCountDisabledArray = this.countDisabledArrayChannel(scope);
            // combine all channels to single return value for Enabled, Disabled, etc.
            this.channelCountEnabled = this.countEnabledYTChannel(scope) + this.countEnabledXYChannel(scope) + this.countEnabledArrayChannel(scope);
            this.channelCountDisabled = this.countDisabledYTChannel(scope) + this.countDisabledXYChannel(scope) + this.countDisabledArrayChannel(scope);
            // X and Y cursor counts split on the same Orientation flag, so their sum is always the
            // total cursor count over all charts.
            this.xCursorCount = this.countXCursor(scope);
            this.yCursorCount = this.countYCursor(scope);
            // Counts only trigger sets inside trigger groups; a group with no sets adds nothing.
            this.triggerCount = this.countTrigger(scope);
        }
        #endregion //Consructors

        #region Public Properties
        /// <summary>
        /// Returns the number of charts
        /// </summary>
        public int ChartCount
        {
            get
            {
                return chartCount;
            }
        }

        /// <summary>
        /// Returns the number of axes
        /// </summary>
        public int AxisCount
        {
            get
            {
                return axisCount;
            }
        }

        /// <summary>
        /// Returns the number of enabled channels over all YT/XY/Array axes
        /// </summary>
        public int ChannelCountEnabled
        {
            get
            {
                return channelCountEnabled;
            }
        }

        /// <summary>
        /// Returns the number of disabled channels over all YT/XY/Array axes
        /// </summary>
        public int ChannelCountDisabled
        {
            get
            {
                return channelCountDisabled;
            }
        }

        /// <summary>
        /// Returns the number of enabled channels over all YT axes
        /// </summary>
        public int ChannelCountEnabledYT
        {
            get
            {
                return channelCountEnabledYT;
            }
        }

        /// <summary>
        /// Returns the number of disabled channels over all YT axes
        /// </summary>
        public int ChannelCountDisabledYT
        {
            get
            {
                return channelCountDisabledYT;
            }
        }

        /// <summary>
        /// Returns the number of enabled channels over all XY axes
        /// </summary>
        public int ChannelCountEnabledXY
        {
            get
            {
                return channelCountEnabledXY;
            }
        }

        /// <summary>
        /// Returns the number of disabled channels over all XY axes
        /// </summary>
        public int ChannelCountDisabledXY
        {
            get
            {
                return channelCountDisabledXY;
            }
        }

        /// <summary>
        /// Returns the number of enabled channels over all Array axes
        /// </summary>
        public int ChannelCountEnabledArray
        {
            get
            {
                return channelCountEnabledArray;
            }
        }

        /// <summary>
        /// Returns the number of disabled channels over all Array axes
        /// </summary>
        public int ChannelCountDisabledArray
        {
            get
            {
                return channelCountDisabledArray;
            }
        }

        /// <summary>
        /// Returns the number of enabled channels over all Bar axes
        /// </summary>
        public int ChannelCountEnabledSingleBar
        {
            // Always 0; no bar-axis channels are counted by this class.
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the number of disabled channels over all Bar axes
        /// </summary>
        public int ChannelCountDisabledSingleBar
        {
            // Always 0, matching the enabled single-bar count.
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the number of XCursors
        /// </summary>
        public int XCursorCount
        {
            get
            {
                return xCursorCount;
            }
        }

        /// <summary>
        /// Returns the number of YCursors
        /// </summary>
        public int YCursorCount
        {
            get
            {
                return yCursorCount;
            }
        }

        /// <summary>
        /// Returns the number of Triggers
        /// </summary>
        public int TriggerCount
        {
            get
            {
                return triggerCount;
            }
        }

        /// <summary>
        /// Returns the Name for Cursor
        /// </summary>
        public string CursorName
        {
            get
            {
                // Fixed label, independent of the scope.
                return "Cursor";
            }
        }
        #endregion //Public Properties

        #region Private Properties
        /// <summary>
        /// Returns the number of charts
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countChart(ScopeViewSerializable scope)
        {
            return scope.Charts.Count;
        }

        /// <summary>
        /// Returns the number of axes
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countAxis(ScopeViewSerializable scope)
        {
            int axisYT = 0;
            int axisXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                // YT and XY axes are summed; array axes sit in YAxes and are therefore already
                // included here.
                axisYT += chart.YAxes.Count;
                axisXY += chart.XYAxes.Count;
            }
            return axisYT+axisXY;
        }

        /// <summary>
        /// Returns the number of enabled channels over all axes
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countEnabledYTChannel(ScopeViewSerializable scope)
        {
            int channelsEnable = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    // Array axes are kept in YAxes, so they are excluded here and counted
                    // separately by the array counters.
                    if (!(axis is ScopeArrayAxisSerializable))
                    {
                    foreach (ScopeChannelSerializable channel in axis.Channels)
                    {
                        if (!channel.Acquisition.Disabled)
                        {
                            channelsEnable++;
                        }
                    }
                    }
                }
            }
            return channelsEnable;
        }

        /// <summary>
        /// Returns the number of disabled channels over all axes
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countDisabledYTChannel(ScopeViewSerializable scope)
        {
            int channelsDisabled = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    // Same exclusion as the enabled YT count, so YT and array counts never
                    // overlap.
                    if (!(axis is ScopeArrayAxisSerializable))
                    {
                        foreach (ScopeChannelSerializable channel in axis.Channels)
                        {
                            if (channel.Acquisition.Disabled)
                            {
                                channelsDisabled++;
                            }
                        }
                    }
                }
            }
            return channelsDisabled;
        }

        /// <summary>
        /// Returns the number of enabled channels over all axes
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countEnabledXYChannel(ScopeViewSerializable scope)
        {
            int channelsEnable = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeXYAxisSerializable axis in chart.XYAxes)
                {
                    // Iterates XYChannels.
                    foreach (ScopeXYChannelSerializable xyChannel in axis.XYChannels)
                    {
                        if (!xyChannel.Acquisition.Disabled)
                        {
                            channelsEnable++;
                        }
                    }
                }
            }
            return channelsEnable;
        }

        /// <summary>
        /// Returns the number of disabled channels over all axes
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countDisabledXYChannel(ScopeViewSerializable scope)
        {
            int channelsDisabled = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeXYAxisSerializable axis in chart.XYAxes)
                {
                    // Iterates XYChannels, as the enabled XY count does.
                    foreach (ScopeXYChannelSerializable channel in axis.XYChannels)
                    {
                        if (channel.Acquisition.Disabled)
                        {
                            channelsDisabled++;
                        }
                    }
                }
            }
            return channelsDisabled;
        }

        /// <summary>
        /// Returns the number of enabled channels over all array axes
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countEnabledArrayChannel(ScopeViewSerializable scope)
        {
            int channelsEnable = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    // Only array axes taken from YAxes are counted here.
                    if (axis is ScopeArrayAxisSerializable)
                    {
                        foreach (ScopeChannelSerializable channel in axis.Channels)
                        {
                            if (!channel.Acquisition.Disabled)
                            {
                                channelsEnable++;
                            }
                        }
                    }
                }
            }
            return channelsEnable;
        }

        /// <summary>
        /// Returns the number of disabled channels over all array axes
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countDisabledArrayChannel(ScopeViewSerializable scope)
        {
            int channelsDisabled = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable axis in chart.YAxes)
                {
                    if (axis is ScopeArrayAxisSerializable)
                    {
                        foreach (ScopeChannelSerializable channel in axis.Channels)
                        {
                            if (channel.Acquisition.Disabled)
                            {
                                channelsDisabled++;
                            }
                        }
                    }
                }
            }
            return channelsDisabled;
        }

        /// <summary>
        /// Returns the number of XCursors
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countXCursor(ScopeViewSerializable scope)
        {
            int xCursor = 0;
            foreach (ScopeChartSerializable channel in scope.Charts)
            {
                foreach (ScopeCursorSerializable cursor in channel.CursorModule.Cursors)
                {
                    // A false Orientation is counted as an X cursor; a true one is counted by
                    // countYCursor.
                    if (!cursor.Style.Orientation)
                    {
                        xCursor++;
                    }
                }
            }
            return xCursor;
        }

        /// <summary>
        /// Returns the number of YCursors
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countYCursor(ScopeViewSerializable scope)
        {
            int yCursor = 0;
            foreach (ScopeChartSerializable channel in scope.Charts)
            {
                foreach (ScopeCursorSerializable cursor in channel.CursorModule.Cursors)
                {
                    if (cursor.Style.Orientation)
                    {
                        yCursor++;
                    }
                }
            }
            return yCursor;
        }

        /// <summary>
        /// Returns the number of Triggers
        /// </summary>
        /// <param name="scope">ScopeView as basis for return value</param>
        /// <returns></returns>
        private int countTrigger(ScopeViewSerializable scope)
        {
            int trigger = 0;
            foreach (ScopeTriggerGroupSerializable module in scope.TriggerModule.TriggerGroups)
            {
                foreach (ScopeTriggerSingleSetSerializable triggerSetting in module.TriggerSets)
                {
                    trigger++;
                }
            }
            return trigger;
        }
        #endregion //Private properties
    }
}
