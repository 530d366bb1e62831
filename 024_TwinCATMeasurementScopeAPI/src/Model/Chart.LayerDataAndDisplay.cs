/*
 * Keeps a chart's reference and echo layers in step with its channels, markers and time base.
 * Layer visibility is worked out per layer and pushed to every channel by layer Guid; time-marker
 * values are read from each layer's first RefDataCollector at the marker time minus the chart's
 * AnchorTimestamp. Anchor timestamps are set on the chart first and then on each
 * RepeatDataCollector, which may take the chart's new anchor as its base. Start/End suppress calls
 * nest on a counter, and the deferred display-width and display updates run only when the
 * outermost End returns it to zero. Other members raise binding events, gather markers, and move
 * LayerEndTimestamp when its connected marker, chart or trigger moves.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;

    /// <summary>
    /// abstract class and parent class of main chart
    /// </summary>
    public abstract partial class Chart : AnchorTimeBase, IRptCloneInformation
    {


        /// <summary>
        /// Clones each interpreter of the channel that passes _CanAddGhostChannel into hidden
        /// channels under an axis group named after the chart. Each ghost channel is filled up to
        /// ChannelDimensions acquisitions before another is used. For example, with
        /// ChannelDimensions 1 and three qualifying interpreters, three ghost channels result. Only
        /// channels created here are appended to createdChannels; channels that already existed and
        /// are topped up are not.
        /// </summary>
        private void AddChannelAsGhost(Chart chart, Channel channel, List<Channel> createdChannels)
        {
            // search next free channel or create a new channel
            var ghostAxisName = "Dropped Ghosts (" + chart.Name + ")";
            // The group is looked up by exact name on this chart, so later drops from the same
            // source chart reuse it and fill its partly used channels first.
            var ghostAxis = this.FirstOrDefault<AxisGroup>(x => x.Name.Equals(ghostAxisName));
            Channel ghostChannel = null;
            foreach (var interpreter in channel.GetSubMember<AcquisitionInterpreter>().Where(x => _CanAddGhostChannel(x)))
            {
                // Only a newly created channel must still be attached to the axis group and
                // reported to the caller.
                var mustAddChannel = false;

                // Find Channel which is available to store the acquisition
                if (ghostChannel == null)
                    ghostChannel = ghostAxis?.FirstOrDefault<Channel>(x => x.AcquisitionCount < ChannelDimensions);

                // Create new Channel if one is not available
                if (ghostChannel == null)
                {
                    // The style is cloned rather than shared, so hiding the ghost below does not
                    // hide the source channel.
                    ghostChannel = new Channel() { DisplayColor = channel.DisplayColor };
                    ghostChannel.AddMember(channel.Style.CloneRecursive());
                    mustAddChannel = true;
                }
                // Add acquisition to the ghost channel
                ghostChannel.AddMember(interpreter.CloneRecursive());
                // Hide ghost channel
                if (ghostChannel.Style != null)
                    ghostChannel.Style.Visible = false;

                // Add the channels to the chart
                if (mustAddChannel)
                {
                    // The axis group is created only when the first new channel needs it, so no
                    // empty group is added when no interpreter qualifies.
                    if (ghostAxis == null)
                    {
                        ghostAxis = new AxisGroup() { Name = ghostAxisName };
                        AddMember(ghostAxis);
                    }
                    ghostAxis.AddMember(ghostChannel);
                    createdChannels.Add(ghostChannel);
                }

                // A full channel is dropped so the next interpreter searches again, either finding
                // another existing channel with room or creating a new one.
                if (ghostChannel.AcquisitionCount >= ChannelDimensions)
                {
                    ghostChannel = null;
                }
            }
        }

        /// <summary>
        /// Walks only the chart's direct layer members. A plain ChartLayer is refreshed with no
        /// parent, so CanShowLayer decides its visibility. An EchoChartLayerCollection refreshes
        /// each contained layer against the collection's own visibility. Any other ChartLayerBase
        /// is skipped.
        /// </summary>
        private void RefreshAllLayerVisibility()
        {
            var chartLayerAndCollections = GetSubMember<ChartLayerBase>();
            foreach (var chartLayerOrCollection in chartLayerAndCollections)
            {
                var chartLayer = chartLayerOrCollection as ChartLayer;
                if (chartLayer != null)
                {
                    RefreshLayerVisibility(null, chartLayer);
                    continue;
                }

                var layerCollection = chartLayerOrCollection as EchoChartLayerCollection;
                if (layerCollection != null)
                {
                    RefreshLayerVisibility(layerCollection);
                    continue;
                }
            }
        }

        /// <summary>
        /// Finds the echo collection that holds the layer. If there is none, the parent passed on
        /// is null and the layer is treated as standalone.
        /// </summary>
        private void RefreshLayerVisibility(ChartLayer chartLayer)
        {
            var echoLayerCollection = GetSubMember<EchoChartLayerCollection>().FirstOrDefault(x => x.Contains(chartLayer));
            RefreshLayerVisibility(echoLayerCollection, chartLayer);
        }

        private void RefreshLayerVisibility(RepeatDataCollector repeatDataCollector)
        {
            // If no layer contains the collector, a null layer is passed on and the final overload
            // does nothing.
            var chartLayer = GetChartLayers().FirstOrDefault(x => x.Contains(repeatDataCollector));
            RefreshLayerVisibility(chartLayer);
        }

        private void RefreshLayerVisibility(EchoChartLayerCollection parentEchoLayer)
        {
            foreach (var chartLayer in parentEchoLayer.GetSubMember<ChartLayer>())
            {
                RefreshLayerVisibility(parentEchoLayer, chartLayer);
            }
        }

        /// <summary>
        /// Every channel receives the same computed flag, keyed by the layer Guid, so it can show
        /// or hide its part of that layer.
        /// </summary>
        private void RefreshLayerVisibility(EchoChartLayerCollection parentEchoLayer, ChartLayer chartLayer)
        {
            if (chartLayer != null)
            {
                foreach (var channel in Channels)
                {
                    channel.RefreshLayerVisibility(chartLayer.Guid, IsLayerVisible(parentEchoLayer, chartLayer));
                }
            }
        }

        /// <summary>
        /// A layer without a style is never visible, and neither is one whose style is hidden. If
        /// the style is visible, a standalone layer defers to CanShowLayer. A layer inside an echo
        /// collection follows the collection's Visibility, but only under a Full layer license.
        /// Otherwise it is hidden.
        /// </summary>
        private bool IsLayerVisible(EchoChartLayerCollection parentEchoLayer, ChartLayer chartLayer)
        {
            var result = true;
            var chartStyle = chartLayer.Style;
            if (chartStyle != null)
            {
                if (chartStyle.Visible)
                {
                    if (parentEchoLayer == null)
                    {
                        result = CanShowLayer(chartLayer);
                    }
                    else
                    {
                        if (LoadedLayerLicenseState == LayerLicenseState.Full)
                            result = parentEchoLayer.Visibility;
                        else
                            result = false;
                    }
                }
                return result && chartLayer.Style.Visible;
            }
            return false;
        }

        /// <summary>
        /// Removes this layer's stored value from every Marker in chart-level and axis-group marker
        /// containers.
        /// </summary>
        protected virtual void RemoveMemberFromMarker(ChartLayer chartLayer)
        {
            foreach (var marker in this.GetAllSubMemberMarker<Marker>())
            {
                marker.RemoveValue(chartLayer);
            }
        }

        #region UpdateLayerData

        /// <summary>
        /// Recomputes every time marker against every chart layer.
        /// </summary>
        private void UpdateLayerData()
        {
            foreach (var timeMarker in this.GetAllSubMemberMarker<TimeMarker>())
            {
                UpdateLayerData(timeMarker);
            }
        }

        internal void UpdateLayerData(TimeMarker timeMarker)
        {
            if (timeMarker != null)
            {
                // A null marker is ignored; otherwise each layer gets the value at this marker's
                // time.
                foreach (var chartLayer in GetChartLayers())
                {
                    UpdateLayerData(timeMarker, chartLayer);
                }
            }
        }

        private void UpdateLayerData(ChartLayer chartLayer)
        {
            foreach (var timeMarker in this.GetAllSubMemberMarker<TimeMarker>())
            {
                UpdateLayerData(timeMarker, chartLayer);
            }
        }

        /// <summary>
        /// Converts a marker's absolute time into the time base of the layer data by subtracting
        /// the anchor. For example, a marker at 5000 with AnchorTimestamp 2000 reads the data at
        /// 3000. The method is virtual so derived charts can map time differently.
        /// </summary>
        protected virtual Int64 UpdateLayerData_CalcDataTimestamp(TimeMarker timeMarker)
        {
            return UpdateLayerData_CalcDataTimestamp(timeMarker.TimePosition);
        }

        internal virtual Int64 UpdateLayerData_CalcDataTimestamp(Int64 markerTimeStamp)
        {
            return markerTimeStamp - AnchorTimestamp;
        }

        /// <summary>
        /// Stores on the marker, keyed by layer, the layer's reference value at the marker time.
        /// Nothing is stored when the layer has no RefDataCollector or that collector holds no
        /// interpreters.
        /// </summary>
        internal void UpdateLayerData(TimeMarker timeMarker, ChartLayer chartLayer)
        {
            if (timeMarker != null && chartLayer != null)
            {
                var refDataCollector = chartLayer.FirstOrDefault<RefDataCollector>();
                if (refDataCollector != null)
                {
                    if (refDataCollector.Any<AcquisitionInterpreter>())
                    {
                        var dataTimestamp = UpdateLayerData_CalcDataTimestamp(timeMarker);
                        if (ChannelDimensions == 1)
                        {
                            // channel with one dimension
                            try
                            {
                                // FirstOrDefault cannot be null here because Any was checked
                                // above. Any exception while reading the value is swallowed, and
                                // no value is added.
                                var acq = refDataCollector.GetSubMember<AcquisitionInterpreter>().FirstOrDefault().Acquisition as Sequence;
                                if (acq != null)
                                {
                                    timeMarker.AddValue(chartLayer, acq.GetValue(dataTimestamp));
                                }
                            }
                            catch (Exception)
                            {
                                // ignore any exception
                            }
                        }
                        else
                        {
                            // channel with multi dimensions
                            var dictOfValues = new Dictionary<AcquisitionInterpreter, Object>();
                            // Interpreters without an acquisition are skipped, so the stored
                            // dictionary may hold fewer entries than the collector has
                            // interpreters, or none at all.
                            foreach (var interpreter in refDataCollector.GetSubMember<AcquisitionInterpreter>().Where(x => x.Acquisition != null))
                            {
                                var acq = interpreter.Acquisition as Sequence;
                                dictOfValues.Add(interpreter, acq.GetValue(dataTimestamp));
                            }
                            // In the multi-dimensional case the marker value is a dictionary from
                            // interpreter to value, which ClearLayerData can later trim one
                            // interpreter at a time.
                            timeMarker.AddValue(chartLayer, dictOfValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes marker values after changedInterpreter changes. With one dimension, or when no
        /// other interpreter with an acquisition remains, the whole layer entry is removed from
        /// every time marker. Otherwise only that interpreter's sub-entry is removed. For example,
        /// with two dimensions and a second interpreter still holding data, only the changed
        /// interpreter's value disappears.
        /// </summary>
        private void ClearLayerData(ChartLayer chartLayer, AcquisitionInterpreter changedInterpreter)
        {
            if (chartLayer != null && changedInterpreter != null)
            {
                var refDataCollector = chartLayer.FirstOrDefault<RefDataCollector>();
                if (refDataCollector != null)
                {
                    if (ChannelDimensions == 1 || refDataCollector.Any<AcquisitionInterpreter>(x => x != changedInterpreter && x.Acquisition != null) == false)
                    {
                        // remove entry
                        foreach (var timeMarker in this.GetAllMarker(true, false).OfType<TimeMarker>())
                        {
                            timeMarker.RemoveValue(chartLayer);
                        }
                    }
                    else
                    {
                        // remove subArray entry for recorderItem
                        foreach (var timeMarker in this.GetAllMarker(true, false).OfType<TimeMarker>())
                        {
                            timeMarker.RemoveSubValue(chartLayer, changedInterpreter);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// A null acquisition counts as allowed. An array is accepted only when ForceOversampling
        /// is set, and a string data type is never accepted.
        /// </summary>
        protected virtual Boolean IsAllowedAcquisition(Acquisition acq)
        {
            if (acq == null)
                return true;

            return (!acq.IsArray || acq.ForceOversampling) && IsAllowedAcquisitionDataType(acq);
        }

        protected virtual Boolean IsAllowedAcquisitionDataType(Acquisition acq)
        {
            return (acq == null || !DataTypeConverter.IsString(acq.DataType));
        }

        /// <summary>
        /// A Guid that is not empty but matches no acquisition is rejected. Guid.Empty resolves to
        /// null and is therefore allowed.
        /// </summary>
        protected virtual Boolean IsAllowedAcquisition(Guid guid)
        {
            var acq = AcquistionByGuid(guid);
            if (acq == null && guid != Guid.Empty)
               return false;

            return IsAllowedAcquisition(acq);
        }

        /// <summary>
        /// The member types this chart accepts as children; derived charts can widen or narrow the
        /// list.
        /// </summary>
        protected virtual Boolean IsAllowedMember(MeasurementMemberBase add)
        {
            return add is AxisGroup
                || add is ChartStyle
                || add is OverviewChart
                || add is MarkerContainer
                || add is ChartLayerBase
                || add is CommentGroup
                || add is Comment;
        }

        /// <summary>
        /// The base chart supports no fill modes; derived charts override this to return theirs.
        /// </summary>
        protected internal virtual IEnumerable<GraphFillMode> GetSupportedFillModes()
        {
            return new List<GraphFillMode>();
        }

        /// <summary>
        /// AutoGrowNShrink is turned into MinMax, MinMax stays as it is, and every other scaling
        /// mode is left unchanged.
        /// </summary>
        protected virtual void UpdateScalingMode(Axis axis)
        {
            if (axis.ScalingMode == ScaleModes.MinMax || axis.ScalingMode == ScaleModes.AutoGrowNShrink)
                axis.ScalingMode = ScaleModes.MinMax;
        }

        protected virtual void SetDisplayWidth()
        {
            SetLayerDisplayWidth();
        }

        /// <summary>
        /// Recomputes the display width of each chart layer through RefreshChartLayerDW.
        /// </summary>
        protected void SetLayerDisplayWidth()
        {
            // for every existing visible layer
            foreach (var chartLayer in GetChartLayers())
            {
                RefreshChartLayerDW(chartLayer);
            }
        }

        /// <summary>
        /// The chart's anchor must be updated first, because collectors in ParentTimeOffset mode
        /// take the chart's new AnchorTimestamp as their base.
        /// </summary>
        protected void updateAllAnchorTimestamps()
        {
            updateAnchorTimestamp();
            foreach (var repeatDataCollector in GetChartLayers().GetSubMember<RepeatDataCollector>())
            {
                updateAnchorTimestamp(repeatDataCollector);
            }
        }

        protected void updateAnchorTimestamp()
        {
            // In ParentTimeOffset mode the chart's PositionAbsolute is the offset base. Any mode
            // other than the two handled leaves the anchor unchanged.
            switch (this.TimeRefreshMode)
            {
                case TimeRefreshMode.ParentTimeOffset:
                    UpdateAnchorTimestamp_Offset(PositionAbsolute);
                    break;
                case TimeRefreshMode.Duration:
                    updateAnchorTimestamp_Duration(this);
                    break;
            }
        }

        protected void updateAnchorTimestamp(RepeatDataCollector anchorTimeBase)
        {
            switch (anchorTimeBase.TimeRefreshMode)
            {
                case TimeRefreshMode.ParentTimeOffset:
                    anchorTimeBase.UpdateAnchorTimestamp_Offset(AnchorTimestamp);
                    break;
                case TimeRefreshMode.Duration:
                    updateAnchorTimestamp_Duration(anchorTimeBase);
                    break;
            }
        }

        /// <summary>
        /// When the chart is in Duration mode, its DurationLength is imposed on every echo
        /// collection; otherwise each collection keeps its own length.
        /// </summary>
        protected void refreshEchoLayerDuration()
        {
            foreach (var echoLayerCollection in GetSubMember<EchoChartLayerCollection>())
            {
                echoLayerCollection.RefreshDurations(this.TimeRefreshMode == TimeRefreshMode.Duration ? DurationLength : echoLayerCollection.DurationLength);
            }
        }

        /// <summary>
        /// A SortPriority of -1 means unset. The layer gets 100 above the highest priority among
        /// the other layers, or 100 if it is the only one. For example, other layers at 100 and 300
        /// give 400.
        /// </summary>
        protected virtual void SetInitialLayerSortPrio(ChartLayerBase chartLayer)
        {
            if (chartLayer != null)
            {
                if (chartLayer.SortPriority == -1)
                {
                    var allLayers = GetChartLayers().Where(x => x != chartLayer);
                    if (allLayers.FirstOrDefault() != null)
                    {
                        chartLayer.SortPriority = allLayers.Max(x => x.SortPriority) + 100;
                    }
                    else
                    {
                            chartLayer.SortPriority = 100;
                    }
                }
            }
        }

        /// <summary>
        /// Each new dynamic layer is made 30 more transparent than the most transparent other
        /// dynamic layer, with a floor of 20. For example, a minimum of 80 gives 50, and a minimum
        /// of 40 gives 10, which is raised to 20. Layers that are not dynamic are left unchanged.
        /// </summary>
        protected virtual void SetOpacityValue(ChartLayer chartLayer)
        {
            if (chartLayer.StyleMode == StyleType.Dynamic)
            {
                var allLayers = GetChartLayers().Where(x => x.StyleMode == StyleType.Dynamic && x != chartLayer);
                if (allLayers.Any())
                {
                    var minLayerOpacity = allLayers.Min(x => x.OpacityValue) - 30;
                    if (minLayerOpacity < 20)
                        minLayerOpacity = 20;
                    chartLayer.OpacityValue = (byte)minLayerOpacity;
                }
                else
                {
                    chartLayer.OpacityValue = ChartLayer.StartOpacityValue;
                }
            }
        }

        /// <summary>
        /// The enabled buttons are written only when a ChartMenuStyle exists under the ChartStyle.
        /// </summary>
        protected virtual void _RefreshEnabledButtons()
        {
            var menuStyle = GetSubMember<ChartStyle, ChartMenuStyle>().FirstOrDefault();
            if (menuStyle != null)
            {
                // high-level function that takes care of different button types (Master/Slave)
                menuStyle.EnabledButtons = _CreateEnabledButtons();
            }
        }

        /// <summary>
        /// Starts from MasterButtons when the chart has no master (MasterChart is Guid.Empty) and
        /// from Buttons otherwise. The timeline button is then forced on or off to match whether
        /// any chart-level marker container holds an ImageMarker. For example, Buttons with
        /// TimelineButton set but no image marker loses that bit.
        /// </summary>
        protected virtual ButtonsEnabled _CreateEnabledButtons()
        {
            ButtonsEnabled tmpButtonsEnabled = ButtonsEnabled.None;
            if (MasterChart == Guid.Empty)
            {
                tmpButtonsEnabled = MasterButtons;
            }
            else
            {
                tmpButtonsEnabled = Buttons;
            }

            bool bFoundImageMarker = false;

            // enable timeline button
            foreach (var markerContainer in SubMember.OfType<MarkerContainer>())
            {
                if (markerContainer.SubMember.Any(x => x is ImageMarker))
                {
                    bFoundImageMarker = true;
                    break;
                }
            }

            if (((tmpButtonsEnabled & ButtonsEnabled.TimelineButton) == ButtonsEnabled.TimelineButton) && !bFoundImageMarker)
            {
                // Subtracting is the same as clearing here, because the bit was just checked to be
                // set.
                tmpButtonsEnabled -= (ButtonsEnabled.TimelineButton);
            }
            else if ((((tmpButtonsEnabled & ButtonsEnabled.TimelineButton) == ButtonsEnabled.TimelineButton) == false) && bFoundImageMarker)
            {
                tmpButtonsEnabled |= ButtonsEnabled.TimelineButton;
            }

            return tmpButtonsEnabled;
        }

        protected virtual void _UpdateCanUseCurveCreator()
        {
            CanUseCurveCreator = _OnlyMultipleSampleTimes();
        }

        /// <summary>
        /// Returns true only if the largest distinct non-zero sample time is a whole multiple of
        /// every other one. For example, 10, 5 and 2 give true, while 10 and 4 give false. Returns
        /// false when no channel acquisition has a non-zero sample time. Zeros are filtered out, so
        /// the modulo never divides by zero.
        /// </summary>
        protected bool _OnlyMultipleSampleTimes()
        {
            var sampleTimes = GetSubMember<AxisGroup, Channel>()
                .SelectMany(x => x.ContainedAcquisitions.Where(y => y.SampleTime != 0))
                .Select(x => x.SampleTime)
                .Distinct()
                .OrderByDescending(x => x)
                .ToArray();
            if (sampleTimes.Any())
            {
                // every sample time must be a divisor of the largest one
                for (int i = 1; i < sampleTimes.Length; i++)
                {
                    if (sampleTimes[0] % sampleTimes[i] != 0)
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls nest. Each Start must be matched by an EndSuppressRefreshLayer, and the counter is
        /// protected by RefreshLayerLock.
        /// </summary>
        protected void StartSuppressRefreshLayer()
        {
            lock (RefreshLayerLock)
            {
                SuppressRefreshCount++;
                SuppressRefreshLayer = true;
            }
        }

        /// <summary>
        /// Only the End call that brings the counter back to zero clears the flag and runs the
        /// deferred updates, and it does so while still holding the lock.
        /// </summary>
        protected void EndSuppressRefreshLayer()
        {
            lock (RefreshLayerLock)
            {
                SuppressRefreshCount--;
                if (SuppressRefreshCount == 0)
                {
                    SuppressRefreshLayer = false;
                    UpdateAfterSuppressRefreshLayer();
                }
            }
        }

        protected virtual void UpdateAfterSuppressRefreshLayer_Times()
        {
            // Only collectors flagged during suppression are refreshed, and each flag is cleared
            // so the same work is not repeated.
            foreach (var chartLayer in GetChartLayers().GetSubMember<RepeatDataCollector>(x => x.NeedDWUpdate))
            {
                RefreshChartLayerVisibleDW(chartLayer);
                chartLayer.NeedDWUpdate = false;
            }
        }

        /// <summary>
        /// Display widths are brought up to date before GetDisplay is called on the collectors that
        /// requested a display refresh.
        /// </summary>
        protected virtual void UpdateAfterSuppressRefreshLayer()
        {
            UpdateAfterSuppressRefreshLayer_Times();

            foreach (var changed in (from x in GetChartLayers().GetSubMember<RepeatDataCollector>() where x.NeedGetDisplay select x))
            {
                changed.GetDisplay();
                changed.NeedGetDisplay = false;
            }
        }

        /// <summary>
        /// Refresh for the specific chart type!
        /// If a historic refresh timestamp entry is longer than the DisplayWidth
        /// then it will be set and changes the size of the buffer
        /// </summary>
        internal virtual bool RefreshHistoricRefreshTimes(System.Int64 time)
        {
            // The width only grows. For example, a DisplayWidth of 1000 and a time of 1500 set
            // both widths to 1500 and return true; a time of 800 changes nothing and returns
            // false.
            if (DisplayWidth < time)
            {
                DefaultDisplayWidth = time;
                DisplayWidth = time;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Centres the view on a time marker. For example, a marker at 10000 with DisplayWidth 4000
        /// gives PositionAbsolute 8000. Other marker types are ignored.
        /// </summary>
        internal virtual void UpdatePositionWithMarker(Marker marker)
        {
            var timeMarker = marker as TimeMarker;
            if (timeMarker != null)
            {
                PositionAbsolute = (timeMarker.TimePosition - (DisplayWidth / 2));
            }
        }

        /// <summary>
        /// The overview, if requested and present, is stopped before the chart itself.
        /// </summary>
        internal void StopDisplay(Boolean StopOverview)
        {
            if (StopOverview)
            {
                var overview = SubMember.OfType<OverviewChart>().FirstOrDefault();
                overview?.StopDisplay();
            }
            this.StopDisplay();
        }

        /// <summary>
        /// The overview, if requested and present, fetches its display before the chart itself.
        /// </summary>
        internal void GetDisplay(Boolean GetOverview)
        {
            if (GetOverview)
            {
                var overview = SubMember.OfType<OverviewChart>().FirstOrDefault();
                overview?.GetDisplay();
            }
            GetDisplay();
        }

        protected internal void StartDisplay(Boolean StartOverview)
        {
            // Starting requires a sync object and entry within the timeout; otherwise nothing
            // starts. Exit is called in finally so the sync is released even if starting throws.
            if (_externalCmdSync != null && _externalCmdSync.Enter(_externalCmdSyncTimeout))
            {
                try
                {
                    _StartDisplay(StartOverview);
                }
                finally
                {
                    _externalCmdSync?.Exit();
                }
            }
        }

        /// <summary>
        /// The base only starts the overview; derived charts override this to start their own
        /// display as well.
        /// </summary>
        internal virtual void _StartDisplay(Boolean StartOverview)
        {
            if (StartOverview)
            {
                var overview = SubMember.OfType<OverviewChart>().FirstOrDefault();
                overview?.StartDisplay();
            }
        }

        internal void SetImageSpace(int Size)
        {
            MaxMarkerImageSizeChanged?.Invoke(this, Size);
        }

        protected internal void StopDisplayInternal()
        {
            // Unlike starting, stopping also proceeds when no sync object exists. It is skipped
            // only when entry times out.
            if (_externalCmdSync == null || _externalCmdSync.Enter(_externalCmdSyncTimeout))
            {
                try
                {
                    _StopDisplay();
                }
                finally
                {
                    _externalCmdSync?.Exit();
                }
            }
        }

        /// <summary>
        /// Stops live playback on every image marker in chart-level marker containers.
        /// </summary>
        internal virtual void _StopDisplay()
        {
            var imgMarkers = this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>());
            foreach (var img in imgMarkers)
            {
                if (img.Live)
                {
                    img.StopLivePlayback();
                }
            }
        }

        /// <summary>
        /// Clears the background image of each image marker that has an image acquisition, then
        /// raises ClearDisplay. If refreshRefCurves is set, it also asks every reference data
        /// collector in the layers to refresh its display data.
        /// </summary>
        internal void Clear(Boolean refreshRefCurves = false)
        {
            // clear container
            var imgMarkers = this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<ImageMarker>()).Where(x => x.ImageAcquisition != null);
            foreach (var img in imgMarkers)
            {
                img.ClearBackgroundImage();
            }
            // invoke clear event
            ClearDisplay?.Invoke(this, EventArgs.Empty);

            if (refreshRefCurves)
            {
                var reCol = GetChartLayers().GetSubMember<RefDataCollector>();
                foreach (var item in reCol)
                {
                    item.RefreshDisplayData();
                }
            }
        }

        /// <summary>
        /// SetPositionBYDisplayFrame stays true while the times are assigned and StatusTimesChanged
        /// is raised, so handlers can tell that this change came from a display frame. The finally
        /// block resets it even if an assignment or handler throws.
        /// </summary>
        internal void SetChartTimes(Int64 start, Int64 end, Int64 pos)
        {
            try
            {
                SetPositionBYDisplayFrame = true;
                StartTime = start;
                EndTime = end;
                PositionAbsolute = pos;
                StatusTimesChanged?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                SetPositionBYDisplayFrame = false;
            }

        }

        #region Trigger
        /// <summary>
        /// The event args carry the added group first and the removed group second, so binding
        /// passes null as the removed one.
        /// </summary>
        internal void BindTriggerGroup(TriggerGroup tg)
        {
            TriggerGroupBindingsChanged?.Invoke(this, new TriggerGroupContentChangedEventArgs(tg, null));
        }


        internal void UndbindTriggerGroup(TriggerGroup tg)
        {
            TriggerGroupBindingsChanged?.Invoke(this, new TriggerGroupContentChangedEventArgs(null, tg));
        }
        #endregion

        internal void AddMarkerContainer(MarkerContainer markerContainer)
        {
            MarkerContainerBindingsChanged?.Invoke(this, new MarkerContainerContentChangedEventArgs(markerContainer, null));
        }

        /// <summary>
        /// Mirrors AddMarkerContainer, with the container in the removed slot.
        /// </summary>
        internal void RemoveMarkerContainer(MarkerContainer markerContainer)
        {
            MarkerContainerBindingsChanged?.Invoke(this, new MarkerContainerContentChangedEventArgs(null, markerContainer));
        }

        /// <summary>
        /// The overview is refreshed before this chart's own layers.
        /// </summary>
        internal virtual void RefreshDisplayWidth()
        {
            // Part1: overview handling
            OverviewChart?.RefreshDisplayWidth();

            // Part2: normal child chart handling
            SetDisplayWidth();

        }

        /// <summary>
        /// Get all created markers from the chart and the markers of every childchart.
        /// Option FullProject...if true then the markers of the axis groups are added as well.
        /// </summary>
        /// <param name="FullProject"></param>
        /// <param name="excludeDisabledAxis">if true only those markers are returned, whos axis are enabled</param>
        /// <returns>marker container with all marker</returns>
        protected internal virtual List<Marker> GetAllMarker(Boolean FullProject, Boolean excludeDisabledAxis)
        {
            // Create result object with all markers (global marker)
            List<Marker> resultList = new List<Marker>();
            // Chart-level markers come first in the list, and they are always included, whatever
            // the flags.
            resultList.AddRange(this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()));

            // Create result object with all markers (channel marker)
            if (FullProject)
            {
                List<AxisGroup> groupList = new List<AxisGroup>();
                if (excludeDisabledAxis)
                    groupList.AddRange(this.SubMember.OfType<AxisGroup>().Where(x => x.Enabled));
                else
                    groupList.AddRange(this.SubMember.OfType<AxisGroup>());

                // Markers from the chosen axis groups' containers are appended after the
                // chart-level ones.
                resultList.AddRange(groupList.SelectMany(x => x.SubMember.OfType<MarkerContainer>()).SelectMany(x => x.SubMember.OfType<Marker>()));

                // CollectAllMarker subscribers receive the same list before it is returned. This
                // happens only for a full-project request.
                MarkerCollectionEventArgs e = new MarkerCollectionEventArgs(resultList);
                CollectAllMarker?.Invoke(this, e);
            }
            return resultList;
        }

        /// <summary>
        /// Yields lazily: members of type T in chart-level marker containers come first, then those
        /// in axis-group containers. Disabled axis groups are not filtered out.
        /// </summary>
        protected internal virtual IEnumerable<T> GetAllSubMemberMarker<T>()
        {
            foreach (var container in this.GetSubMember<MarkerContainer, T>())
            {
                yield return container;
            }
            var containers = this.GetSubMember<AxisGroup, MarkerContainer>();
            foreach (var subContainer in containers.GetSubMember<T>())
            {
                yield return subContainer;
            }
        }

        internal bool ContainedAsChannelInterpreter(AcquisitionInterpreter interpreter)
        {
            return GetSubMember<AxisGroup, Channel>().Any(x => x.Contains(interpreter));
        }

        internal bool ParentIsChannel(ChannelStyle style)
        {
            return GetSubMember<AxisGroup, Channel>().FirstOrDefault(x => x.Style == style) != null;
        }

        /// <summary>
        /// A CapStyle is added only if the style has none and belongs to a channel of this chart.
        /// </summary>
        internal void AddCapStyle(ChannelStyle style)
        {
            var layers = style.GetSubMember<CapStyle>();
            if (!layers.Any() && ParentIsChannel(style))
            {
                style.AddMember(new CapStyle());
            }
        }

        /// <summary>
        /// Returns true if the base matched, if the member is the layer-end connected member (whose
        /// stored reference is then replaced), or if any collector matched. Every collector is
        /// visited even after a match.
        /// </summary>
        internal override bool _RefreshMemberIfEqual(MeasurementMemberBase member)
        {
            var result = base._RefreshMemberIfEqual(member);
            if (LayerEndConnectedTimeMemberGuid == member.Guid)
            {
                LayerEndConnectedTimeMember = member;
                result = true;
            }
            foreach (var repeatDataCollector in GetChartLayers().GetSubMember<RepeatDataCollector>())
            {
                if (repeatDataCollector._RefreshMemberIfEqual(member))
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Clears the layer-end connection when that member is removed, and lets each collector
        /// drop its own references too.
        /// </summary>
        internal override void _RemovedMemberIfEqual(MeasurementMemberBase member)
        {
            base._RemovedMemberIfEqual(member);
            if (LayerEndConnectedTimeMember == member)
            {
                LayerEndConnectedTimeMember = null;
            }
            foreach (var repeatDataCollector in GetChartLayers().GetSubMember<RepeatDataCollector>())
            {
                repeatDataCollector._RemovedMemberIfEqual(member);
            }
        }

        /// <summary>
        /// Stops the display and frames the range with a border on both sides. For example, start
        /// 100, end 300 and border 10 give DisplayWidth 220 and PositionAbsolute 90. Guids that
        /// match no channel are skipped.
        /// </summary>
        internal void HighlightChannelRange(HighlightChannelRangeDD highlightChannelRange)
        {
            StopDisplay();
            // Update interesting chart properties
            DisplayWidth = highlightChannelRange.EndPosition - highlightChannelRange.StartPosition + 2 * highlightChannelRange.BorderWidth;
            PositionAbsolute = highlightChannelRange.StartPosition - highlightChannelRange.BorderWidth;

            foreach (var guid in highlightChannelRange.ChannelGuids)
            {
                Channel channel = FindChannelByGuid(guid);
                if (channel != null)
                {
                    channel.Highlight(highlightChannelRange.StartPosition, highlightChannelRange.EndPosition);
                }
            }
        }

        /// <summary>
        /// Linear search over the channels of all axis groups; returns null if nothing matches.
        /// </summary>
        internal Channel FindChannelByGuid(System.Guid guid)
        {
            foreach (var channel in GetSubMember<AxisGroup, Channel>())
            {
                if (channel.Guid == guid)
                    return channel;
            }
            return null;
        }

        /// <summary>
        /// LayerEndTimestamp follows the marker only in RelatedMember mode and only when this exact
        /// marker is the connected member.
        /// </summary>
        protected override void RefreshPositionWithMarker(TimeMarker marker)
        {
            base.RefreshPositionWithMarker(marker);
            if (marker != null)
            {
                // move chart layer relative to marker timestamp
                if (LayerEndTimeRefreshMode == TimeRefreshMode.RelatedMember && LayerEndConnectedTimeMember == marker)
                {
                    LayerEndTimestamp = marker.TimePosition;
                }
            }
        }

        /// <summary>
        /// LayerEndTimestamp follows the chart's position under the same RelatedMember rule.
        /// </summary>
        protected override void RefreshPositionWithChart(Chart chart)
        {
            base.RefreshPositionWithChart(chart);
            if (chart != null)
            {
                // move chart layer relative to chart position
                if (LayerEndTimeRefreshMode == TimeRefreshMode.RelatedMember && LayerEndConnectedTimeMember == chart)
                {
                    LayerEndTimestamp = chart.PositionAbsolute;
                }
            }
        }

        /// <summary>
        /// LayerEndTimestamp follows the trigger release time under the same RelatedMember rule.
        /// </summary>
        protected override void ConnectTriggerReleaseInfo(TriggerReleaseInfo triggerReleaseInfo)
        {
            base.ConnectTriggerReleaseInfo(triggerReleaseInfo);

            if (triggerReleaseInfo != null)
            {
                // move chart layer relative to trigger releaseTime
                if (LayerEndTimeRefreshMode == TimeRefreshMode.RelatedMember && LayerEndConnectedTimeMember == triggerReleaseInfo)
                {
                    LayerEndTimestamp = triggerReleaseInfo.ReleaseTime;
                }
            }
        }

        /// <summary>
        /// The timestamp is changed only when the connected member is a TriggerGroup and
        /// GetTriggerGroupRelatedPosition reports a position.
        /// </summary>
        protected override void RefreshTriggerGroupRelatedPosition()
        {
            base.RefreshTriggerGroupRelatedPosition();
            if (GetTriggerGroupRelatedPosition(LayerEndConnectedTimeMember as TriggerGroup, LayerEndTriggerGroupOffset, out long newLayerEndTimestamp))
            {
                LayerEndTimestamp = newLayerEndTimestamp;
            }
        }
    }
}
