/*
 * Manages the chart's markers and layers, and keeps each channel's layer data in step with the
 * chart's layers. Each ChartLayer is mirrored as a ChannelLayer inside every channel of every
 * AxisGroup, and the two are linked through RelatedChartLayer holding the chart layer's Guid. The
 * Added… and Removed… handlers attach or detach event handlers as members come and go. They also
 * create missing styles and channel layers and refresh layer data. Whether a layer shows in the
 * current window, and its visible width, are worked out from AnchorTimestamp, CurrentChartPosition
 * and DisplayWidth. Absolute position changes can be recorded as undo/redo commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using TwinCAT.Measurement.ProjectBase;
using System.Resources;

using System.Drawing;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using System.Collections.Concurrent;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public abstract partial class Chart : AnchorTimeBase, IRptCloneInformation
    {
        /// <summary>
        /// Adds the position command to the 'UndoRedoManager'.
        /// </summary>
        /// <param name="preValue">The last position.</param>
        /// <param name="setValue">The new position.</param>
        /// <returns>The multi command if undo-stack is enabled otherwise null.</returns>
        private MeasurementMultiCommand AppendPositionCommand(long preValue, long setValue)
        {
            // Without an undo namespace nothing is recorded and null is returned, so callers must
            // accept a null result.
            if (UndoStackNamespace != null)
            {
                MeasurementCommand command = new MeasurementCommand($"{Title}.PositionAbsolute <{setValue}->{preValue}>", UndoStackNamespace);
                command.PreValue = preValue;
                command.SetValue = setValue;
                // Undo and redo both write the backing field directly, between
                // OnBeforePositionAbsoluteChanged and OnPositionAbsoluteChanged, so observers are
                // notified before and after every restore.
                command.UndoAction = (preVal) =>
                {
                    OnBeforePositionAbsoluteChanged();
                    _positionAbsolute = (long)preVal;
                    OnPositionAbsoluteChanged();
                };
                command.RedoAction = (setVal) =>
                {
                    OnBeforePositionAbsoluteChanged();
                    _positionAbsolute = (long)setVal;
                    OnPositionAbsoluteChanged();
                };
                // The command goes to the singleton UndoRedoManager, and the multi command it
                // returns becomes this method's result.
                return UndoRedoManager.Instance.StartMultiCommand(command);
            }

            return null;
        }

        /// <summary>
        /// Refreshes the marker time position. time position refers to the dw of the chart
        /// </summary>
        protected void RefreshMarkerTimePosition()
        {
            // First collects the markers in the chart's own MarkerContainers, then adds those in
            // the MarkerContainers of each AxisGroup, so markers at both levels are updated.
            List<Marker> allMarker = SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()).ToList();
            allMarker.AddRange(subMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<MarkerContainer>()).SelectMany(x => x.SubMember.OfType<Marker>()));

            foreach (Marker marker in allMarker)
            {
                TimeMarker timeMarker = marker as TimeMarker;
                if (timeMarker != null)
                {
                    // Time markers are placed by UpdateTimeMarkerPosition rather than by the
                    // right-edge rule below.
                    UpdateTimeMarkerPosition(timeMarker);
                }
                else
                {
                    // Every other marker is pinned to the right edge of the visible window, e.g.
                    // PositionAbsolute 1000 and DisplayWidth 500 give a TimePosition of 1500.
                    marker.TimePosition = PositionAbsolute + DisplayWidth;
                }
            }
        }


        /// <summary>
        ///     Adds the new <see cref="Marker" /> of the markerContainer to the overviewChart.
        /// </summary>
        /// <param name="markerContainer">The marker container.</param>
        /// <param name="overviewChart">The overview chart.</param>
        private void AddAllMarkerFromMarkerContainer(MarkerContainer markerContainer, OverviewChart overviewChart)
        {
            // A null container is ignored. Only TimeMarker children are handed to the overview
            // chart.
            if (markerContainer != null)
            {
                foreach (TimeMarker timeMarker in markerContainer.SubMember.OfType<TimeMarker>())
                {
                    // The Contains check stops a marker being added twice when this runs again for
                    // the same container.
                    if (!overviewChart.Markers.Contains(timeMarker))
                    {
                        overviewChart.AddMarker(timeMarker);
                    }
                }
            }
        }

        /// <summary>
        ///     Add a new <see cref="TimeMarker" /> to the chart, if no <see cref="MarkerContainer" /> exists, this is also
        ///     created.
        /// </summary>
        private void AddTimeMarker()
        {
            // The container is created on demand, so this works on a chart that has no markers
            // yet.
            _GetMarkerContainer().AddMember(new TimeMarker());
        }

        /// <summary>
        ///     Add a new <see cref="ImageMarker" /> to the chart, if no <see cref="MarkerContainer" /> exists, this is also
        ///     created.
        /// </summary>
        private void AddImageMarker()
        {
            _GetMarkerContainer().AddMember(new ImageMarker());
        }

        /// <summary>
        ///     Determines whether the specified <see cref="MarkerContainer" /> contains <see cref="ImageMarker" />.
        /// </summary>
        /// <returns></returns>
        private bool ContainsImageMarker()
        {
            // Because it goes through _GetMarkerContainer, this check adds an empty
            // MarkerContainer to the chart if none exists.
            return _GetMarkerContainer().SubMember.Any(x => x is ImageMarker);
        }

        

        /// <summary>
        ///     Gets all <see cref="PropertyUpdater" /> from memberContainerBase and its submember.
        /// </summary>
        /// <param name="memberContainerBase">The member container base.</param>
        /// <returns></returns>
        internal IEnumerable<PropertyUpdater> GetPropertyUpdaters(MeasurementMemberContainerBase memberContainerBase)
        {
            // Walks the member tree depth first and lazily: the container itself is yielded before
            // its descendants, and the tree is only read while the result is being enumerated.
            PropertyUpdater propertyUpdater = memberContainerBase as PropertyUpdater;
            if (propertyUpdater != null)
            {
                yield return propertyUpdater;
            }

            foreach (MeasurementMemberContainerBase container in memberContainerBase.SubMember.OfType<MeasurementMemberContainerBase>())
            {
                foreach (PropertyUpdater subUpdater in GetPropertyUpdaters(container))
                {
                    yield return subUpdater;
                }
            }
        }

        /// <summary>
        ///     Gets the marker container.
        /// </summary>
        /// <returns></returns>
        protected MarkerContainer _GetMarkerContainer()
        {
            // Only the first MarkerContainer child is used; any further ones are left alone.
            MarkerContainer markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
            if (markerContainer == null)
            {
                markerContainer = new MarkerContainer();
                // The new container is added as a child, so later calls find it instead of
                // creating another.
                AddMember(markerContainer);
            }
            return markerContainer;
        }

    
      
        /// <summary>
        ///     Checks whether one or more enabled <see cref="Channel" /> used historical data. If <c>true</c> is returned, the
        ///     license info need to be re-checked.
        /// </summary>
        /// <returns></returns>
        internal bool ContainsHistorical()
        {
            // Only enabled channels inside axis groups are checked, and interpreters without an
            // Acquisition are skipped. The search returns true on the first historical time
            // context it finds.
            foreach (Model.AxisGroup axisgroup in subMember.OfType<Model.AxisGroup>())
            {
                foreach (Model.Channel channelOfGroup in from x in axisgroup.SubMember.OfType<Model.Channel>() where x.Enabled select x)
                {
                    foreach (Model.AcquisitionInterpreter acquisition in from x in channelOfGroup.SubMember.OfType<Model.AcquisitionInterpreter>() where x.Acquisition != null select x)
                    {
                        if(acquisition.Acquisition.DataAccess.TimeContext == DataAccessMode.TimeContextType.Historical)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        protected virtual void AddedChannelStyle(ChannelStyle channelStyle)
        {
            // Only a style that is the direct Style of a chart layer gets the handlers. Styles
            // owned by anything else are ignored here.
            ChartLayer chartLayer = GetChartLayers().FirstOrDefault(x => x.Style == channelStyle);
            if (chartLayer != null)
            {
                channelStyle.VisibleChanged += ChartLayer_VisibleChanged;
                channelStyle.DisplayColorChanged += ChannelStyle_DisplayColorChanged;
                // Visibility is brought up to date at once, without waiting for the first
                // VisibleChanged event.
                RefreshLayerVisibility(chartLayer);
            }
        }
        /// <summary>
        /// Displaycolor of channelStyle was changed manually
        /// </summary>
        private void ChannelStyle_DisplayColorChanged(object sender, EventArgs e)
        {
            // Copies a style's new DisplayColor onto the chart layer that owns the style. Styles
            // with no owning layer are ignored.
            ChannelStyle channelStyle = sender as ChannelStyle;
            if(channelStyle != null)
            {
                ChartLayer chartLayer = GetChartLayers().FirstOrDefault(x => x.Style == channelStyle);
                if(chartLayer != null)
                {
                    chartLayer.DisplayColor = channelStyle.DisplayColor;
                }
            }
        }
        protected virtual void RemovedChannelStyle(ChannelStyle channelStyle)
        {
            // Handlers are removed without a check; in .NET, removing a handler that was never
            // attached does nothing.
            channelStyle.VisibleChanged -= ChartLayer_VisibleChanged;
            channelStyle.DisplayColorChanged -= ChannelStyle_DisplayColorChanged;
        }
        protected virtual void AddedChannelLayer(ChannelLayer channelLayer)
        {
            // The channel layer finds its chart layer through the Guid stored in
            // RelatedChartLayer. Nothing happens if there is no match, or if the chart layer has
            // no style yet.
            ChartLayer chartLayer = GetChartLayers().FirstOrDefault(x => x.Guid == channelLayer.RelatedChartLayer);
            if(chartLayer != null && chartLayer.Style != null)
            {
                // An existing style is removed first, so the chart layer's cloned style replaces
                // it instead of sitting beside it.
                if(channelLayer.Style != null)
                {
                    channelLayer.RemoveMember(channelLayer.Style);
                }
                channelLayer.AddMember(chartLayer.Style.CloneRecursive());

                // Looks for the channel that directly contains this channel layer (non-recursive
                // Contains). Only the Opacity and Color style modes are pushed to it; other modes
                // change nothing.
                Channel channel = GetSubMember<AxisGroup, Channel>().FirstOrDefault(x => x.Contains(channelLayer, false));
                if (channel != null)
                {
                    if(chartLayer.StyleMode == StyleType.Opacity)
                    {
                        channel.RefreshLayerOpacity(chartLayer.Guid, chartLayer.OpacityValue);
                    }
                    else if(chartLayer.StyleMode == StyleType.Color)
                    {
                        channel.RefreshLayerColor(chartLayer.Guid, chartLayer.DisplayColor);
                    }
                }

                // echoLayer is null when the chart layer is in no echo collection, and that null
                // is passed on to IsLayerVisible.
                var echoLayer = GetSubMember<EchoChartLayerCollection>().FirstOrDefault(x => x.Contains(chartLayer, false));
                channelLayer.IsFullLayerVisible = IsLayerVisible(echoLayer, chartLayer); 
            }
        }

        /// <summary>
        /// License gate for showing a layer. A null layer, or the Unknown and None states, give
        /// false; Full gives true. Basic gives true only when the chart and the layer's first
        /// RepeatDataCollector both use NoTime, and the layer is the first ChartLayer child that
        /// holds a RepeatDataCollector.
        /// </summary>
        protected virtual bool CanShowLayer(ChartLayer chartLayer)
        {
            if(chartLayer != null)
            {
                switch (LoadedLayerLicenseState)
                {
                    case LayerLicenseState.Unknown:
                    case LayerLicenseState.None:
                        break;
                    case LayerLicenseState.Basic:
                        if (TimeRefreshMode == TimeRefreshMode.NoTime)
                        {
                            // by default it is only allowed to show layers with noTime mode
                            RepeatDataCollector repeatDataCollector = chartLayer.FirstOrDefault<RepeatDataCollector>();
                            if (repeatDataCollector != null && repeatDataCollector.TimeRefreshMode == TimeRefreshMode.NoTime)
                            {
                                // only the first layer containing a RepeatDataCollector is allowed
                                var layer = this.subMember.OfType<ChartLayer>().Where(x => x.Any<RepeatDataCollector>()).FirstOrDefault();
                                if(layer == chartLayer)
                                {
                                    return true;
                                }
                            }
                        }
                        break;
                    case LayerLicenseState.Full:
                        return true;
                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets up a newly added chart layer. It attaches the event handlers, makes sure the layer
        /// has a ChannelStyle with a SeriesStyle, and sets the initial sort priority and opacity.
        /// It then creates the matching channel layers, aligns the anchor and display width of each
        /// repeat collector, and finally loads the layer data.
        /// </summary>
        protected virtual void AddedChartLayer(ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                chartLayer.OpacityValueChanged += ChartLayer_OpacityValueChanged;
                chartLayer.StyleModeChanged += ChartLayer_StyleModeChanged;
                chartLayer.DisplayColorChanged += ChartLayer_DisplayColorChanged;
                chartLayer.HighlightLayer += ChartLayer_Highlight;
                chartLayer.MemberContentChanged += ChartLayer_MemberContentChanged;
                chartLayer.SubMemberContentChanged += ChartLayer_SubMemberContentChanged;

                //add a new style if the layer doesnt contain one
                if (!chartLayer.SubMember.Any(x => x is ChannelStyle))
                {
                    ChannelStyle newStyle = new ChannelStyle();
                    newStyle.AddMember(new SeriesStyle(false));
                    chartLayer.AddMember(newStyle);
                }

                chartLayer.MoveLayer += ChartLayer_MoveLayer;

                // A SortPriority of -1 is treated as not yet assigned. Only then are the initial
                // priority and opacity set, so a layer that already has a priority keeps both
                // values.
                if (chartLayer.SortPriority == -1)
                {
                    SetInitialLayerSortPrio(chartLayer);
                    SetOpacityValue(chartLayer);
                }

                if (!chartLayer.Any<RefDataCollector>())
                {
                    // Layers holding a RefDataCollector get no ChannelLayer in the channels; all
                    // other layers get one in each channel.
                    addChannelLayer(chartLayer);
                }
                

                foreach (RepeatDataCollector repeatDataCollector in chartLayer.GetSubMember<RepeatDataCollector>())
                {
                    updateAnchorTimestamp(repeatDataCollector);
                    // RefreshChartLayerDW handles every collector of the layer itself, so with
                    // several collectors the layer is refreshed once per collector.
                    RefreshChartLayerDW(chartLayer);
                }
                
                UpdateLayerData(chartLayer);
            }
        }

        private void ChartLayer_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            ChartLayer chartLayer = sender as ChartLayer;
            if (chartLayer != null)
            {
                // Data is reloaded only once, however many AcquisitionInterpreters were added.
                // Then each removed interpreter has its data cleared separately.
                bool hasAdded = false;

                foreach (MeasurementMemberBase member in e.Added)
                {
                    if (member is AcquisitionInterpreter)
                        hasAdded = true;
                }
                if (hasAdded)
                {
                    UpdateLayerData(chartLayer);
                }


                foreach (MeasurementMemberBase member in e.Removed)
                {
                    AcquisitionInterpreter acq = member as AcquisitionInterpreter;
                    if (acq != null)
                    {
                        ClearLayerData(chartLayer, acq);
                    }
                }
            }
        }

        private void removeChannelLayer(ChartLayer chartLayer)
        {
            foreach (Channel item in this.GetSubMember<AxisGroup, Channel>())
            {
                // The matching layers are copied into an array first, so the channel's member list
                // is not changed while a query over it is still running.
                MeasurementMemberBase[] rem_chanellayer = item.GetSubMember<ChannelLayer>(x => x.RelatedChartLayer == chartLayer.Guid).ToArray();
                
                

                item.RemoveMemberRange(rem_chanellayer);
            }
        }
        private void addChannelLayer(ChartLayer chartLayer)
        {
            foreach (Channel item in this.GetSubMember<AxisGroup, Channel>())
            {
                // The Guid check makes this idempotent: running it again adds no duplicate
                // ChannelLayer to a channel that already has one for this layer.
                if (!item.GetSubMember<ChannelLayer>().Any(x=> x.RelatedChartLayer == chartLayer.Guid))
                {
                    
                    ChannelLayer new_chanellayer = new ChannelLayer(chartLayer.Guid);
                    item.AddMember(new_chanellayer);
                }
            }
        }


        /// <summary>
        /// Recomputes InsideDisplay first. Then, for each repeat collector that has a DisplayGroup,
        /// it sets the group's full display width and then its visible width; collectors without a
        /// group are skipped.
        /// </summary>
        protected virtual void RefreshChartLayerDW(ChartLayer chartLayer)
        {
            RefreshInsideDisplay(chartLayer);
            foreach (RepeatDataCollector repeatDataCollector in chartLayer.GetSubMember<RepeatDataCollector>(x=>x.DisplayGroup!=null))
            {
                this.SetDisplayWidth(repeatDataCollector.DisplayGroup);
                RefreshChartLayerVisibleDW(repeatDataCollector);
            }
        }
        /// <summary>
        /// Same as RefreshChartLayerDW, but it leaves the DisplayGroup's full display width as it
        /// is and only refreshes the visible width.
        /// </summary>
        protected virtual void RefreshChartLayerVisibleDW(ChartLayer chartLayer)
        {
            RefreshInsideDisplay(chartLayer);
            foreach (RepeatDataCollector repeatDataCollector in chartLayer.GetSubMember<RepeatDataCollector>(x => x.DisplayGroup != null))
            {
                RefreshChartLayerVisibleDW(repeatDataCollector);
            }
        }

        /// <summary>
        /// Visible width is end minus start. The end is the window's right edge, clipped to
        /// LayerEndTimestamp unless the end mode is NoTime. E.g. position 1000, width 500, anchor
        /// 1200, no full graph, layer end 1400: 1400 − 1200 = 200. The result is not clamped, so an
        /// anchor of 1600 gives −100.
        /// </summary>
        protected virtual long CalcLayerDisplayWidth(RepeatDataCollector repeatDataCollector)
        {
            long startTime = CalcLayerDisplayWidth_CalcStartTime(repeatDataCollector);

            long endTime = CurrentChartPosition + DisplayWidth;
            if (LayerEndTimeRefreshMode != TimeRefreshMode.NoTime)
            {
               
                endTime = Math.Min(endTime, LayerEndTimestamp);

            }

            return endTime - startTime;
        }

        protected long CalcLayerDisplayWidth_CalcStartTime(RepeatDataCollector repeatDataCollector)
        {
            if (repeatDataCollector.ShowFullGraph)
            {
                // With ShowFullGraph, the start moves back by the gap between the chart's anchor
                // and the collector's anchor. E.g. StartTime 0, chart anchor 1200 and collector
                // anchor 200 give 1000. The start never lies left of CurrentChartPosition.
                long fullStartTime = (StartTime + (AnchorTimestamp - repeatDataCollector.AnchorTimestamp));
                return Math.Max(CurrentChartPosition, fullStartTime);
            }
            else
            {
                // Without the full graph, the layer starts at the chart's anchor, or at the window
                // start if the anchor lies left of it.
                return Math.Max(CurrentChartPosition, AnchorTimestamp);
            }
        }

        protected virtual void RefreshChartLayerVisibleDW(RepeatDataCollector repeatDataCollector)
        {
            // The lock only covers reading SuppressRefreshLayer. When refresh is suppressed,
            // NeedDWUpdate marks the collector so its width can be recalculated later. The
            // calculation itself runs outside the lock.
            lock (RefreshLayerLock)
            {
                if (SuppressRefreshLayer)
                {
                    repeatDataCollector.NeedDWUpdate = true;
                    return;
                }
            }
            if (repeatDataCollector?.DisplayGroup != null)
            {
                long newDisplayWidth = CalcLayerDisplayWidth(repeatDataCollector);
                // UpdateVisibleDisplayWidth is called only when the width actually changes, which
                // avoids updates for the same value.
                if (newDisplayWidth != repeatDataCollector.DisplayGroup.VisibleDisplayWidth)
                    repeatDataCollector.UpdateVisibleDisplayWidth(newDisplayWidth);
            }
        }

        internal virtual void RefreshInsideDisplay(ChartLayer chartLayer)
        {
            chartLayer.InsideDisplay = CalcInsideDisplay(chartLayer);
        }

        /// <summary>
        /// A RepeatDataCollector takes precedence over a RefDataCollector. A layer with neither is
        /// never inside the display.
        /// </summary>
        protected virtual bool CalcInsideDisplay(ChartLayer chartLayer)
        {
            var repeatDataCollector = chartLayer.FirstOrDefault<RepeatDataCollector>();
            if (repeatDataCollector != null)
            {
                return CalcInsideDisplay(repeatDataCollector);
            }

            var refDataCollector = chartLayer.FirstOrDefault<RefDataCollector>();
            if(refDataCollector != null)
            {
                return CalcInsideDisplay(refDataCollector);
            }

            return false;
        }

        /// <summary>
        /// diff is the anchor's distance from the window start. If the anchor lies left of the
        /// window, the layer shows only while its extent reaches past the window start. E.g. anchor
        /// 800, position 1000 gives diff −200; EndTime 1500 with collector anchor 1400 gives 100,
        /// and 100 is not greater than 200, so false.
        /// </summary>
        protected virtual bool CalcInsideDisplay(RepeatDataCollector repeatDataCollector)
        {
            long diff = AnchorTimestamp - CurrentChartPosition;
            if (diff < 0)
            {
                return EndTime - repeatDataCollector.AnchorTimestamp > Math.Abs(diff);
            }
            else
            {
                long currentPositionEnd = CurrentChartPosition + DisplayWidth;
                long anchorTimestamp = AnchorTimestamp;
                // An anchor past the window's right edge is moved left by the collector's offset
                // from StartTime when the full graph is shown. E.g. window 1000–1500, anchor 1700,
                // collector anchor 400, StartTime 0: 1700 − 400 = 1300 < 1500, so true.
                if (AnchorTimestamp > currentPositionEnd && repeatDataCollector.ShowFullGraph)
                {
                    var offset = repeatDataCollector.AnchorTimestamp - StartTime;
                    anchorTimestamp = AnchorTimestamp - offset;
                }

                return anchorTimestamp < currentPositionEnd;
            }
        }
        /// <summary>
        /// For reference layers, an anchor left of the window counts as inside only while the
        /// Sequence's length, BaseSampleTime × SampleCount, exceeds the distance. E.g. 10 × 50 =
        /// 500 &gt; 300 is true. Any other acquisition type, or no interpreter, gives false.
        /// </summary>
        protected virtual bool CalcInsideDisplay(RefDataCollector refDataCollector)
        {
            long diff = AnchorTimestamp - CurrentChartPosition;
            if (diff < 0)
            {
                var intepreter = refDataCollector.FirstOrDefault<AcquisitionInterpreter>();
                if (intepreter != null)
                {
                    if (intepreter.Acquisition is Sequence sequence)
                    {
                        return (sequence.BaseSampleTime * sequence.SampleCount) > Math.Abs(diff);
                    }
                }
            }
            else
            {
                // An anchor at or right of the window start counts as inside if it lies before the
                // window's right edge.
                if(AnchorTimestamp < CurrentChartPosition + DisplayWidth)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Undoes AddedChartLayer: it detaches the same handlers, then removes this layer's
        /// ChannelLayer from each channel and takes the layer out of the markers.
        /// </summary>
        protected virtual void RemovedChartLayer(ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                chartLayer.OpacityValueChanged -= ChartLayer_OpacityValueChanged;
                chartLayer.StyleModeChanged -= ChartLayer_StyleModeChanged;
                chartLayer.DisplayColorChanged -= ChartLayer_DisplayColorChanged;
                chartLayer.MoveLayer -= ChartLayer_MoveLayer;
                chartLayer.HighlightLayer -= ChartLayer_Highlight;
                chartLayer.MemberContentChanged -= ChartLayer_MemberContentChanged;
                chartLayer.SubMemberContentChanged -= ChartLayer_SubMemberContentChanged;
                
                removeChannelLayer(chartLayer);
                RemoveMemberFromMarker(chartLayer);
            }
        }

        protected virtual void AddedRefDataCollector(RefDataCollector refDataCollector)
        {
            refDataCollector.GetLayerLength += RefDataCollector_GetLayerLength;
        }

        protected virtual void RemovedRefDataCollector(RefDataCollector refDataCollector)
        {
            refDataCollector.GetLayerLength -= RefDataCollector_GetLayerLength;
        }

        /// <summary>
        /// The length is always filled in as LayerEndTimestamp − AnchorTimestamp (e.g. 1400 − 1200
        /// = 200), while UseLayerLength is false in NoTime mode.
        /// </summary>
        private void RefDataCollector_GetLayerLength(object sender, LayerLengthArgs e)
        {
            e.UseLayerLength = LayerEndTimeRefreshMode != TimeRefreshMode.NoTime;
            e.LayerLength = LayerEndTimestamp - AnchorTimestamp;
        }

        /// <summary>
        /// Attaches the seven handlers, then aligns the collector's anchor with the chart.
        /// </summary>
        protected virtual void AddedRepeatDataCollector(RepeatDataCollector dataCollector)
        {
            if (dataCollector != null)
            {
                dataCollector.DataEvent += RepeatDataCollector_DataEvent;
                dataCollector.TimeOffsetChanged += RepeatDataCollector_TimeOffsetChanged;
                dataCollector.TimeRefreshModeChanged += RepeatDataCollector_TimeRefreshModeChanged;
                dataCollector.ShowFullGraphChanged += RepeatDataCollector_ShowFullGraphChanged;
                dataCollector.DurationLengthChanged += DataCollector_DurationLengthChanged;
                dataCollector.AnchorTimestampChanged += DataCollector_AnchorTimestampChanged;
                dataCollector.CanShowLiveData += RepeatDataCollector_CanShowLiveData;
                updateAnchorTimestamp(dataCollector);
            }
        }

        /// <summary>
        /// Detaches exactly the seven handlers attached in AddedRepeatDataCollector. The anchor is
        /// not touched.
        /// </summary>
        protected virtual void RemovedRepeatDataCollector(RepeatDataCollector dataCollector)
        {
            if (dataCollector != null)
            {
                dataCollector.DataEvent -= RepeatDataCollector_DataEvent;
                dataCollector.TimeOffsetChanged -= RepeatDataCollector_TimeOffsetChanged;
                dataCollector.TimeRefreshModeChanged -= RepeatDataCollector_TimeRefreshModeChanged;
                dataCollector.ShowFullGraphChanged -= RepeatDataCollector_ShowFullGraphChanged;
                dataCollector.DurationLengthChanged -= DataCollector_DurationLengthChanged;
                dataCollector.AnchorTimestampChanged -= DataCollector_AnchorTimestampChanged;
                dataCollector.CanShowLiveData -= RepeatDataCollector_CanShowLiveData;
            }
        }

        /// <summary>
        /// Unlike chart layers, an echo collection gets its initial sort priority on every add, and
        /// its visibility is refreshed at once.
        /// </summary>
        protected virtual void AddedEchoChartLayer(EchoChartLayerCollection echoChartLayer)
        {
            if(echoChartLayer != null)
            {
                echoChartLayer.CollectDurationInformation += EchoChartLayer_CollectDurationInformation;
                echoChartLayer.VisibilityChanged += EchoChartLayer_VisibilityChanged;

                SetInitialLayerSortPrio(echoChartLayer);
                RefreshLayerVisibility(echoChartLayer);
            }
        }

        protected virtual void RemovedEchoChartLayer(EchoChartLayerCollection echoChartLayer)
        {
            if (echoChartLayer != null)
            {
                echoChartLayer.CollectDurationInformation -= EchoChartLayer_CollectDurationInformation;
                echoChartLayer.VisibilityChanged -= EchoChartLayer_VisibilityChanged;
            }
        }

        /// <summary>
        /// Acts only for a series style that lies anywhere inside a chart layer (recursive
        /// Contains). Its LineWidth is copied to the series styles of that layer's channels.
        /// </summary>
        protected virtual void addedSeriesStyle(SeriesStyle seriesStyle)
        {
            foreach (ChartLayer chartLayer in GetChartLayers())
            {
                if (chartLayer.Contains(seriesStyle, true))
                {
                    seriesStyle.PropertyChanged += SeriesStyle_PropertyChanged;
                    foreach (SeriesStyle relSeriesStyle in getChannelRelatedSeriesStyle(chartLayer))
                    {
                        relSeriesStyle.LineWidth = seriesStyle.LineWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Only the Opacity and Color modes are applied to the channels; any other mode leaves them
        /// unchanged.
        /// </summary>
        private void updateLayerStyle(ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                switch (chartLayer.StyleMode)
                {
                    case StyleType.Opacity:
                        updateLayerOpacity(chartLayer);
                        break;
                    case StyleType.Color:
                        updateLayerColor(chartLayer);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike AddedChannelLayer, this pushes the layer's opacity to every channel of the chart,
        /// not only to the one owning a channel layer.
        /// </summary>
        private void updateLayerOpacity(ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                foreach (Channel channel in this.Channels)
                {
                    channel.RefreshLayerOpacity(chartLayer.Guid, chartLayer.OpacityValue);
                }
            }
        }

        private void updateLayerColor(ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                foreach (Channel channel in this.Channels)
                {
                    channel.RefreshLayerColor(chartLayer.Guid, chartLayer.DisplayColor);
                }
            }
        }

        /// <summary>
        /// For each source chart, its dropped channels are added as ghost channels into a fresh
        /// list. A chart that yields no ghost channel gets no layer. Otherwise a new layer named
        /// after that chart is created, holding a RepeatDataCollector tied to that chart's Guid.
        /// The returned map from layer to ghost channels is what CreateChart_RefreshVisibility
        /// consumes.
        /// </summary>
        private Dictionary<ChartLayer, List<Channel>> CreateChartRefLayer_CreateMember(Dictionary<Chart, List<Channel>> droppedMember)
        {
            Dictionary<ChartLayer, List<Channel>> createdMember = new Dictionary<ChartLayer, List<Channel>>();

            foreach (Chart chart in droppedMember.Keys)
            {
                List<Channel> channels = new List<Channel>();
                foreach (Channel containerChannel in droppedMember[chart])
                {
                    AddChannelAsGhost(chart, containerChannel, channels);
                }

                if (channels.Count > 0)
                {
                    ChartLayer newLayer = new ChartLayer();
                    newLayer.Name = "Dropped Layer (" + chart.Name + ")";

                    RepeatDataCollector rptDC = new RepeatDataCollector();
                    rptDC.ConnectedTimeMemberGuid = chart.Guid;
                    newLayer.AddMember(rptDC);
                    this.AddMember(newLayer);
                    createdMember.Add(newLayer, channels);
                }
            }

            return createdMember;
        }

        /// <summary>
        /// For each new layer, a channel's layer style is made visible only if the channel is one
        /// of that layer's ghost channels. E.g. layer L1 with {A} and L2 with {B}: A shows under L1
        /// and is hidden under L2. Channel layers without a style are skipped.
        /// </summary>
        private void CreateChart_RefreshVisibility(Dictionary<ChartLayer, List<Channel>> createdMember)
        {
            foreach (KeyValuePair<ChartLayer, List<Channel>> item in createdMember)
            {
                foreach (Channel channel in this.GetSubMember<AxisGroup, Channel>())
                {
                    ChannelLayer chanellayer = channel.FirstOrDefault<ChannelLayer>(x => x.RelatedChartLayer == item.Key.Guid);
                    if (chanellayer != null)
                    {
                        ChannelStyle cs = chanellayer.Style;
                        if (cs != null)
                        {
                            cs.Visible = item.Value.Contains(channel); 
                        }

                    }
                }
            }
        }

        /// <summary>
        ///     Determines whether the specified AcquisitionInterpreter is allowed.
        /// </summary>
        /// <param name="acquisitionInterpreter">The AcquisitionInterpreter.</param>
        /// <returns>
        ///     <c>true</c> if [is ghost channel allowed]; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool _CanAddGhostChannel(AcquisitionInterpreter acquisitionInterpreter)
        {
            // Requires both the interpreter and its Acquisition to be non-null. An array
            // acquisition is allowed only when ForceOversampling is set; non-array acquisitions
            // always pass.
            return acquisitionInterpreter != null && acquisitionInterpreter.Acquisition != null && (!acquisitionInterpreter.Acquisition.IsArray || acquisitionInterpreter.Acquisition.ForceOversampling);
        }
    }
}
