namespace TwinCAT.Measurement.Scope.API.Model
{
    using Properties;
    using Scope2.Communications;
    using Scope2.ScopeClient;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Scope2.Export;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.WizardBase;
    using TF6420DBSrv.ADSCommunication;
    /// <summary>
    /// Abstract class describes a chart -> recorder 
    /// </summary>
    public partial class Chart
    {

        #region event handler
        /// <summary>
        /// Swaps sort priorities with the nearest layer in the chosen direction, where moving up
        /// means a lower priority value.
        /// </summary>
        private void ChartLayer_MoveLayer(object sender, MoveChartLayerArgs e)
        {
            var chartLayer = sender as ChartLayerBase;
            if (chartLayer != null)
            {
                // A value of -1 marks that no neighbour exists; it also matches any layer that
                // really has priority -1.
                int neighborSortPrio = -1;
                ChartLayerBase nearestLayer = null;
                List<ChartLayerBase> candidates = null;

                if (e.MoveUp)
                {
                    candidates = this.GetSubMember<ChartLayerBase>()
                                     .Where(x => x.SortPriority < chartLayer.SortPriority)
                                     .ToList();

                    if (candidates.Count > 0)
                    {
                        neighborSortPrio = candidates.Max(x => x.SortPriority);
                    }
                }
                else
                {
                    candidates = this.GetSubMember<ChartLayerBase>()
                                     .Where(x => x.SortPriority > chartLayer.SortPriority)
                                     .ToList();

                    if (candidates.Count > 0)
                    {
                        neighborSortPrio = candidates.Min(x => x.SortPriority);
                    }
                }

                // If no neighbour is found, the lookup for -1 normally fails, so the layer at the
                // top or bottom edge stays put.
                nearestLayer = this.FirstOrDefault<ChartLayerBase>(x => x.SortPriority == neighborSortPrio);
                if (nearestLayer != null)
                {
                    nearestLayer.SortPriority = chartLayer.SortPriority;
                    chartLayer.SortPriority = neighborSortPrio;
                }
            }
        }

        private void RepeatDataCollector_DataEvent(object sender, DisplayFrameEventArgs e)
        {
            var rdc = sender as RepeatDataCollector;
            if (rdc != null)
            {
                // Frames from a collector that no chart layer contains are ignored.
                ChartLayer parentLayer = this.GetChartLayers().FirstOrDefault(x => x.Contains(rdc, false));

                if (parentLayer == null)
                {
                    return;
                }

                try
                {
                    // A time-only refresh skips the data but still raises DisplayFrameEnded.
                    if (!e.RefreshTimeOnly)
                    {
                        var channels = this.GetSubMember<AxisGroup, Channel>(x => x.Enabled);
                        foreach (var ch in channels)
                        {
                            // Channels without a layer tied to this chart layer get no data from
                            // this frame.
                            var chLayer = ch.FirstOrDefault<ChannelLayer>(x => x.RelatedChartLayer == parentLayer.Guid);
                            if (chLayer == null)
                            {
                                continue;
                            }

                            try
                            {
                                foreach (var frame in e.ChannelFrames)
                                {
                                    if (ch.CheckFrame(frame))
                                    {
                                        // The window end is DisplayStartTime plus the collector's
                                        // layer width, for example 5000 plus 2000 gives 7000.
                                        this.AddDataToChannelLayer(frame, e.Forward ? Direction.Forward : Direction.Reverse,
                                            e.ClearDisplay,
                                            e.DisplayStartTime, e.DisplayStartTime + this.CalcLayerDisplayWidth(rdc),
                                            chLayer);
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // A failure in one channel is reported and the remaining channels
                                // are still filled.
                                this.Errorhandler(exc);
                            }
                        }
                    }

                    // raise event to signalize client that the display has finished
                    this.DisplayFrameEnded?.Invoke(this, EventArgs.Empty);
                }

                catch (Exception)
                {
                    // Any other failure, including one in a DisplayFrameEnded subscriber, is only
                    // logged.
                    Logging.LoggingManager.LogLine(new ScopeLog(Resource.Chart_DisplayGroup_DisplayEvent_Error_in_ScopeViewControlChart_NewDisplayFrame, Logging.Severity.Error, null, "Scope View", null, this, this.Namespace));
                }
            }
        }

        private void ChartLayer_OpacityValueChanged(object sender, EventArgs e)
        {
            this.updateLayerOpacity(sender as ChartLayer);
        }

        private void ChartLayer_DisplayColorChanged(object sender, EventArgs e)
        {
            var chartLayer = sender as ChartLayer;
            if (chartLayer != null)
            {
                if (chartLayer.Style != null)
                {
                    // The style colour is synced first so the layer colour update reads the new
                    // value.
                    chartLayer.Style.DisplayColor = chartLayer.DisplayColor;
                }

                this.updateLayerColor(chartLayer);
            }
        }

        private void ChartLayer_StyleModeChanged(object sender, EventArgs e)
        {
            this.updateLayerStyle(sender as ChartLayer);
        }

        private void ChartLayer_VisibleChanged(object sender, EventArgs e)
        {
            // The sender is the layer's style, not the layer, so the owning layer is looked up by
            // style; a null result is still passed on.
            var chartLayerStyle = sender as ChannelStyle;
            if (chartLayerStyle != null)
            {
                ChartLayer parentLayer = this.GetChartLayers().FirstOrDefault(x => x.Style == chartLayerStyle);
                this.RefreshLayerVisibility(parentLayer);
            }
        }

        private void RepeatDataCollector_TimeOffsetChanged(object sender, EventArgs e)
        {
            this.updateAnchorTimestamp(sender as RepeatDataCollector);
        }
        private void RepeatDataCollector_TimeRefreshModeChanged(object sender, EventArgs e)
        {
            var rdc = sender as RepeatDataCollector;
            if (rdc != null)
            {
                // The anchor is updated before visibility, since visibility may depend on the new
                // anchor.
                this.updateAnchorTimestamp(rdc);
                this.RefreshLayerVisibility(rdc);
            }
        }

        /// <summary>
        /// Handles the event the ShowFullGraph property of the associeted RepeatDataCollector has changed. 
        /// Refreshes the displayed ChartLayer.
        /// </summary>
        protected virtual void RepeatDataCollector_ShowFullGraphChanged(object sender, EventArgs e)
        {
            RepeatDataCollector repeatDataCollector = sender as RepeatDataCollector;
            if (Equals(repeatDataCollector, null))
            {
                return;
            }
            ChartLayer chartLayer = GetChartLayers().FirstOrDefault(x => x.Contains(repeatDataCollector, false));
            if (Equals(chartLayer, null))
            {
                return;
            }
            // Refreshes the layer's display width and then its visible width for the changed
            // ShowFullGraph value.
            this.RefreshChartLayerDW(chartLayer);
            this.RefreshChartLayerVisibleDW(chartLayer);
        }

        private void DataCollector_DurationLengthChanged(object sender, EventArgs e)
        {
            var rdc = sender as RepeatDataCollector;
            if (rdc != null)
            {
                this.updateAnchorTimestamp(rdc);
            }
        }
        private void DataCollector_AnchorTimestampChanged(object sender, EventArgs e)
        {
            var dataCollector = sender as RepeatDataCollector;
            if (dataCollector != null)
            {
                ChartLayer parentLayer = this.GetChartLayers().FirstOrDefault(x => x.Contains(dataCollector, false));
                if (parentLayer != null)
                {
                    this.RefreshInsideDisplay(parentLayer);
                }
            }
        }

        /// <summary>
        /// The parameter is not read; the check uses the chart's AnchorTimestamp against the end of
        /// the current window.
        /// </summary>
        private bool RepeatDataCollector_CanShowLiveData(long collectorAnchorTime)
        {
            long collectorTotalTime = CurrentChartPosition + this.DisplayWidth;

            if (this.AnchorTimestamp < collectorTotalTime)
            {
                // Live data shows when the anchor is before the window end and either the layer
                // has no end time or the end lies after the window start.
                if ((this.LayerEndTimeRefreshMode == TimeRefreshMode.NoTime || this.LayerEndTimestamp > CurrentChartPosition))
                {
                    return true;
                }
            }
            return false;
        }

        private void ChartLayer_Highlight(object sender, EventArgs e)
        {
            ChartLayer chartLayer = sender as ChartLayer;
            if (chartLayer != null)
            {
                foreach (Channel ch in this.GetSubMember<AxisGroup, Channel>())
                {
                    ch.HighlightLayer(chartLayer.Guid); //Highlighten
                }
            }
        }

        private void ChartLayer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            var chartLayer = sender as ChartLayer;

            if (chartLayer != null)
            {
                foreach (var member in e.Added.OfType<MeasurementMemberBase>())
                {
                    // A repeat collector gets a channel layer; a reference collector refreshes the
                    // data of the existing layer.
                    if (member is RepeatDataCollector)
                    {
                        this.addChannelLayer(chartLayer);
                    }
                    else if (member is RefDataCollector)
                    {
                        this.UpdateLayerData(chartLayer);
                    }
                    else
                    {
                        continue;
                    }
                }

                foreach (var member in e.Removed.OfType<MeasurementMemberBase>())
                {
                    if (member is RepeatDataCollector)
                    {
                        // A channel layer is only removed when the last repeat collector has gone.
                        if (chartLayer.Any<RepeatDataCollector>())
                        {
                            continue;
                        }

                        this.removeChannelLayer(chartLayer);
                    }
                    else if (member is RefDataCollector)
                    {
                        // Marker values for this layer are removed only when no reference
                        // collector is left.
                        if (!chartLayer.Any<RefDataCollector>())
                        {
                            foreach (var marker in this.GetAllMarker(true, false).OfType<Marker>())
                            {
                                marker.RemoveValue(chartLayer);
                            }
                        }
                    }
                }
            }
        }

        private IEnumerable<SeriesStyle> getChannelRelatedSeriesStyle(ChartLayer chartLayer)
        {
            foreach (var ch in this.GetSubMember<AxisGroup, Channel>())
            {
                foreach (var chlayer in ch.GetSubMember<ChannelLayer>(x => x.RelatedChartLayer == chartLayer.Guid && x.Style != null))
                {
                    // A channel layer style without a SeriesStyle is skipped.
                    var defaultSStyle = chlayer.Style.FirstOrDefault<SeriesStyle>();

                    if (defaultSStyle != null)
                        yield return defaultSStyle;
                }
            }
        }

        private void SeriesStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var seriesStyle = sender as SeriesStyle;
            if (seriesStyle != null)
            {
                var chartLayer = this.GetChartLayers().FirstOrDefault(x => x.Contains(seriesStyle, true));
                if (chartLayer != null)
                {
                    foreach (var chLayerStyle in this.getChannelRelatedSeriesStyle(chartLayer))
                    {
                        // Only LineWidth is copied from the layer style to the channel series
                        // styles; other properties are not.
                        if (e.PropertyName == "LineWidth")
                        {
                            chLayerStyle.LineWidth = seriesStyle.LineWidth;
                        }
                    }
                }
            }
        }

        private void EchoChartLayer_CollectDurationInformation(object sender, DurationArgs e)
        {
            e.DurationLength = this.DurationLength;
            // Echo layers take their duration from this chart and use it only in Duration refresh
            // mode.
            e.UseParentDuration = this.TimeRefreshMode == TimeRefreshMode.Duration;
        }

        private void EchoChartLayer_VisibilityChanged(object sender, EventArgs e)
        {
            var echoChartLayer = sender as EchoChartLayerCollection;
            if (echoChartLayer != null)
            {
                this.RefreshLayerVisibility(echoChartLayer);
            }
        }
        private void RefreshAxisStyleColors()
        {
            foreach (var axis in GetSubMember<AxisGroup, Axis>())
            {
                RefreshAxisStyleColor(axis.Style);
            }
        }

        private void RefreshAxisStyleColor(AxisStyle axisStyle)
        {
            if (axisStyle != null)
            {
                // Channel colour is used only when a channel is found; otherwise the axis falls
                // back to its own display colour.
                if (axisStyle.ColorMode == UseColorFrom.Channel)
                {
                    var ch = this.FirstOrReferencedChannel(axisStyle);
                    if (ch != null)
                    {
                        axisStyle.SelectedColor = ch.DisplayColor;
                        return;
                    }
                    
                }
                axisStyle.SelectedColor = axisStyle.DisplayColor;
            }
        }

        private void AxStyle_ColorModeChanged(object sender, EventArgs e)
        {
            RefreshAxisStyleColor(sender as AxisStyle);
        }

        private void Channel_DisplayColorChanged(object sender, EventArgs e)
        {
            // Every axis is recoloured, because any axis may take its colour from the changed
            // channel.
            this.RefreshAxisStyleColors();

        }

        private void Channel_NameChanged(object sender, EventArgs e)
        {
            var channel = sender as Channel;
            if (channel == null)
            {
                return;
            }
            this.RefreshAxisTitle(x => x.Contains(channel, false));
        }

        private void RefreshAxisTitle(AxisStyle axisStyle)
        {
            if (axisStyle != null && axisStyle.ShowName == UseTitleFrom.Channel)
            {
                var axis = this.GetSubMember<AxisGroup, Axis>().FirstOrDefault(x => x.Style == axisStyle);
                if (axis != null)
                {
                    this.RefreshAxisTitle(axis);
                }
            }

        }

        private void RefreshAxisTitle(Axis axis)
        {
            if (axis != null && axis.Style != null && axis.Style.ShowName == UseTitleFrom.Channel)
            {
                var ch = FirstOrReferencedChannel(axis.Style);
                if (ch != null)
                {
                    // The interpreter whose usage matches the axis orientation is looked up by
                    // numeric value.
                    var acqInter = ch.FirstOrDefault<AcquisitionInterpreter>(x => (int)x.Usage == (int)axis.Orientation);
                    // The channel name is the title when no interpreter matches or the channel has
                    // at most one interpreter; otherwise the interpreter name without usage is
                    // shown.
                    if (acqInter == null || ch.GetSubMember<AcquisitionInterpreter>().Count() <= 1)
                    {
                        axis.ActualTitle = ch.Name;
                    }
                    else
                    {
                        axis.ActualTitle = acqInter.NameWithoutUsage;
                    }
                }
            }
        }

        private void RefreshAxisTitle(Func<AxisGroup, bool> predicate)
        {
            // Only the first axis group matching the predicate is refreshed.
            var ag = this.AxisGroups.FirstOrDefault(predicate);
            if (ag == null)
            {
                return;
            }

            foreach (var axis in ag.GetSubMember<Axis>())
            {
                this.RefreshAxisTitle(axis);
            }
        }

        private void AxisStyle_ShowNameChanged(object sender, EventArgs e)
        {
            this.RefreshAxisTitle(sender as AxisStyle);
        }

        private void Axis_UpdateActualTitle()
        {
            foreach (Axis axis in GetSubMember<AxisGroup, Axis>())
            {
                this.RefreshAxisTitle(axis);
            }
        }

        private IEnumerable<AxisGroup> AffectedAxisGroups(AxisStyle axisStyle)
        {
            return GetSubMember<AxisGroup>(x => x.Any<Axis>(y => y.Style == axisStyle));
        }

        private IEnumerable<Channel> AffectedAxisGroupChannels(IEnumerable<AxisGroup> axisGroups)
        {
            return axisGroups.SelectMany(x => x.GetSubMember<Channel>());
        }

        private IEnumerable<Channel> SortedAffectedAxisGroupChannels(IEnumerable<AxisGroup> axisGroups)
        {
            return axisGroups.OrderBySortPrioAndName().SelectMany(x => x.GetSubMember<Channel>().OrderBySortPrioAndName());
        }

        private Channel FirstOrReferencedChannel(AxisStyle axisStyle)
        {
            var affectedAxisGroups = this.AffectedAxisGroups(axisStyle).ToList();
            // The referenced channel wins; otherwise the first channel by sort priority and name
            // across affected groups is used, or null if there are none.
            var ch = this.AffectedAxisGroupChannels(affectedAxisGroups).FirstOrDefault(x => x.Guid == axisStyle.ChannelRelatedGuid);
            if (ch == null)
            {
                ch = this.SortedAffectedAxisGroupChannels(affectedAxisGroups).FirstOrDefault();
            }
            return ch;
        }

        private void AxStyle_ChannelRelatedGuidChanged(object sender, EventArgs e)
        {
            RefreshAxisStyleColor(sender as AxisStyle);
            this.RefreshAxisTitle(sender as AxisStyle);
        }

        private void Channel_OrderRelatedPropChanged(object sender, EventArgs e)
        {
           // A change in sort order can change which channel is first, so titles and colours are
           // both refreshed.
           this.Axis_UpdateActualTitle();
            this.RefreshAxisStyleColors();
        }
        #endregion
    }
}
