namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Properties;
    using Scope2.Communications;
    using Scope2.ScopeClient;
    using TF6420DBSrv.ADSCommunication;
    using TF6420DBSrv.Configuration;
    using TwinCAT.Measurement.ProjectBase;
    using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

    /// <summary>
    /// Abstract class describes a chart -> recorder
    /// </summary>
    public abstract partial class Chart
    {
        #region event handler

        /// <summary>
        /// Re-centres the chart view on the marker that raised the event; a sender that is not a
        /// Marker is passed on as null.
        /// </summary>
        private void TimeMarker_CenterToScreen(object sender, EventArgs e)
        {
            UpdatePositionWithMarker(sender as Marker);
        }

        private void TimeMarker_RefreshClientTimePosition(object sender, ValidatingEventArgs e)
        {
            // The client time position may only be refreshed while the chart is stopped; a live
            // chart always rejects it.
            e.Cancel = this.Live;
        }

        private void TimeMarker_ShowFullArrayValidating(object sender, ValidatingEventArgs e)
        {
            // Turning the full-array view off is always rejected, and a value that is not a bool
            // is left uncancelled.
            if (e.Value is bool showFullArray)
            {
                e.Cancel = !showFullArray;
            }
        }

        private void Marker_AttachToAxisChanged(object sender, EventArgs e)
        {
            var timeMaker = sender as TimeMarker;
            if (timeMaker == null)
            {
                return;
            }

            // Attached markers keep their absolute time as position; detached markers store a
            // percentage of the visible window.
            if (timeMaker.AttachToAxis == true)
            {
                timeMaker.Position = timeMaker.TimePosition;
            }
            else
            {
                // Converts absolute time into a percentage of the display width, for example
                // TimePosition 1500, PositionAbsolute 1000 and DisplayWidth 2000 give 25.
                timeMaker.Position = (double)(timeMaker.TimePosition - this.PositionAbsolute) / this.DisplayWidth * 100.0;

                // A marker outside the visible window is pinned to the nearest edge so the
                // position stays within 0 to 100.
                if (timeMaker.Position < 0)
                {
                    timeMaker.Position = 0;
                }
                else if (timeMaker.Position > 100)
                {
                    timeMaker.Position = 100;
                }
            }
        }

        private bool ShowLiveMarkerOverview()
        {
            return this.Live && this.ShowImageChart;
        }

        private void ImageMarker_LockedValidating(object sender, ValidatingEventArgs e)
        {
            // While live the image marker must stay locked, so any request to unlock it is
            // cancelled.
            if (this.Live && e.Value is bool locked && !locked)
            {
                e.Cancel = true;
            }
        }

        private void ImageMarker_AttachToAxisValidating(object sender, ValidatingEventArgs e)
        {
            // While live the image marker cannot be attached to the axis; detaching it is still
            // allowed.
            if (this.Live && (e.Value is bool) && (bool)e.Value == true)
            {
                e.Cancel = true;
            }
        }

        private void ImageMarker_PositionValidating(object sender, ValidatingEventArgs e)
        {
            // While live, a marker sitting at 100 percent stays there; moving it away is
            // cancelled, but a marker elsewhere may move, including to 100.
            if (this.Live && e.Value is double
                && (double)e.Value != 100
                && sender is ImageMarker marker
                && marker.Position == 100)
            {
                e.Cancel = true;
            }
        }

        private void TimeMarker_PositionChanged(object sender, EventArgs e)
        {
            var timeMarker = sender as TimeMarker;
            if (timeMarker != null)
            {
                UpdateTimeMarkerPosition(timeMarker);
            }
        }

        /// <summary>
        /// Updates the time marker position.
        /// </summary>
        /// <param name="timeMarker">The time marker.</param>
        protected void UpdateTimeMarkerPosition(TimeMarker timeMarker)
        {
            // Only detached markers recompute their time from the percentage position; attached
            // markers already hold absolute time.
            if (timeMarker.AttachToAxis == false)
            {
                timeMarker.UpdateTimePosition(this.PositionAbsolute, this.DisplayWidth);
            }
        }

        /// <summary>
        /// Walks the member tree depth-first and registers every PropertyUpdater found, including
        /// the container itself, with the marker.
        /// </summary>
        private void AddUpdaterToMarker(MeasurementMemberContainerBase memberContainer, PropertyUpdaterMarker propertyUpdaterMarker)
        {
            var propUpdater = memberContainer as PropertyUpdater;
            if (propUpdater != null)
            {
                propertyUpdaterMarker.AddUpdater(propUpdater);
            }

            foreach (var member in memberContainer.SubMember.OfType<MeasurementMemberContainerBase>())
            {
                this.AddUpdaterToMarker(member, propertyUpdaterMarker);
            }
        }

        private void _cMasterChart_LiveChanged(object sender, EventArgs e)
        {
            // Nothing to do when this chart already follows the master's live state, which avoids
            // restarting or stopping the display twice.
            if (this.CMasterChart.Live == this.Live)
            {
                return;
            }

            // Master updates are serialised by one mutex; if it is not obtained within the timeout
            // the change is dropped silently without starting or stopping.
            if (this._MasterChartUpdatesMutex.WaitOne(20000000))
            {
                try
                {
                    // The follower reads the new state from the sender, so it starts or stops
                    // together with the master.
                    if (((Chart)sender).Live)
                    {
                        this.StartDisplay();
                    }
                    else
                    {
                        this.StopDisplay();
                    }
                }
                finally
                {
                    this._MasterChartUpdatesMutex.ReleaseMutex();
                }
            }
        }

        private void _cMasterChart_PositionAbsoluteChanged(object sender, EventArgs e)
        {
            if (this._MasterChartUpdatesMutex.WaitOne(20000000))
            {
                try
                {
                    // The position is only copied while both charts are stopped, because a live
                    // chart moves its own position.
                    if (!this.Live && !this.CMasterChart.Live)
                    {
                        this.PositionAbsolute = ((Chart)sender).PositionAbsolute;
                    }
                }
                finally
                {
                    this._MasterChartUpdatesMutex.ReleaseMutex();
                }
            }
        }

        private void _cMasterChart_DisplayWidthChanged(object sender, EventArgs e)
        {
            if (this._MasterChartUpdatesMutex.WaitOne(20000000))
            {
                try
                {
                    // The display width is copied whether or not either chart is live.
                    this.DisplayWidth = ((Chart)sender).DisplayWidth;
                }
                finally
                {
                    this._MasterChartUpdatesMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Check if acquisition allows oversampling when it contains arrays.
        /// </summary>
        /// <param name="sender">The affected <see cref="Acquisition"/>.</param>
        /// <param name="e">The ValidatingEventArgs.</param>
        protected virtual void Acquisition_ValidateForceOversampling(object sender, ValidatingEventArgs e)
        {
            // Charts with array acquisitions must keep forced oversampling, so switching it off is
            // cancelled; switching it on is always allowed.
            if (sender is Acquisition acq
                && e.Value is bool forcedOversampling
                && !forcedOversampling
                && acq.IsArray)
            {
                e.Cancel = true;
            }
        }

        private void ChartMenuStyle_EnabledButtonsValidating(object sender, ValidatingEventArgs e)
        {
            // The requested buttons are masked by those this chart supports. If any were dropped,
            // the reduced set is written directly and the original request is cancelled.
            ButtonsEnabled buttons = this._CreateEnabledButtons();
            var value = (ButtonsEnabled)e.Value;

            // For example, a request of 0b1011 against supported 0b0011 stores 0b0011 and cancels
            // the request.
            if ((value & buttons) != value)
            {
                ((ChartMenuStyle)sender).EnabledButtons = value & buttons;

                e.Cancel = true;
            }
        }

        private void RefreshDisplay(object sender, EventArgs e)
        {
            this.GetDisplay();
        }

        private void DynamicStyle_LinestateChanged(object sender, EventArgs e)
        {
            var ds = sender as DynamicStyle;
            // The warnings only apply to the GDI+ library, which ignores coloured and dashed line
            // states; other libraries stay silent.
            if (ds != null && this.GraphicLibrary == GraphicLibrary.GDI)
            {
                if ((ds.Linestate & Linestate.Colored) != 0)
                {
                    this.RaiseMessage(Resource.Chart_DynamicStyle_LinestateChanged_Colored_Linestate_is_ignored_if_GDI__Library_is_selected_, MessageEventArgs.MessageType.Warning);
                }

                if ((ds.Linestate & Linestate.Dashed) != 0)
                {
                    this.RaiseMessage(Resource.Chart_DynamicStyle_LinestateChanged_Dashed_Linestate_is_ignored_if_GDI__Library_is_selected_, MessageEventArgs.MessageType.Warning);
                }
            }
        }

        private void Channel_EnabledValidating(object sender, ValidatingEventArgs e)
        {
            // Enabling a channel is only checked once the scope has gone past Opened; disabling it
            // is never blocked here.
            if (this.ScopeState > ScopeViewState.Invalid
                && e.Value is bool enable
                && enable
                && sender is Channel ch)
            {
                e.Cancel = !this.TryValidate(ch);
            }
        }

        private void SStyle_FillModeValidatingInCopy(object sender, ValidatingEventArgs e)
        {
            // Fill mode cannot be changed on the copy; every attempt is cancelled.
            e.Cancel = true;
        }

        #region Acquisition

        /// <summary>
        /// Removes the interpreter before the acquisition will be changed.
        /// </summary>
        protected virtual void AcquisitionInterpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
        {
            // Handlers are removed from the old acquisition and layer data built from this
            // interpreter is cleared before the swap, so stale samples do not remain.
            var inter = sender as AcquisitionInterpreter;
            if (inter != null && inter.Acquisition != null)
            {
                inter.Acquisition.ForceOversamplingValidating -= this.Acquisition_ValidateForceOversampling;
                inter.Acquisition.BaseSampleTimeChanged -= this.Acquisition_BaseSampleTimeChanged;

                foreach (var layer in this.GetSubMember<ChartLayer>().Where(x => x.Any<RefDataCollector>(y => y.Contains(inter, false))))
                {
                    this.ClearLayerData(layer, inter);
                }
            }
        }

        /// <summary>
        /// Registers to the AcquisitionChanged event of the acquisition interpreter.
        /// </summary>
        protected virtual void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            // Mirrors the removal done before the change: the new acquisition is hooked and
            // affected layers are rebuilt from it.
            var inter = sender as AcquisitionInterpreter;
            if (inter != null && inter.Acquisition != null)
            {
                inter.Acquisition.ForceOversamplingValidating += this.Acquisition_ValidateForceOversampling;
                inter.Acquisition.BaseSampleTimeChanged += this.Acquisition_BaseSampleTimeChanged;

                foreach (var layer in this.GetSubMember<ChartLayer>().Where(x => x.Any<RefDataCollector>(y => y.Contains(inter, false))))
                {
                    this.UpdateLayerData(layer);
                }
            }

            // Runs even when the sender or acquisition is null, so curve creator availability is
            // always re-evaluated.
            this._UpdateCanUseCurveCreator();
        }

        private void Acquisition_BaseSampleTimeChanged(object sender, EventArgs e)
        {
            this._UpdateCanUseCurveCreator();
        }

        private void AcquisitionInterpreter_NameOrUsageChanged(object sender, EventArgs e)
        {
            var acqInter = sender as AcquisitionInterpreter;
            if (acqInter == null)
            {
                return;
            }

            // Only the first axis group whose channels use this interpreter has its titles
            // refreshed.
            this.RefreshAxisTitle(x => x.Channels.Any(y => y.Contains(acqInter, false)));
        }
        #endregion

        private void ValueAxis_CollectUndoStackInfo(object sender, CollectUndoStackInfoArgs e)
        {
            // An undo entry is recorded only for manual position changes on a stopped, initialised
            // chart with a non-zero position; changes driven by display frames are skipped.
            if (!this.SetPositionBYDisplayFrame
                && this.ScopeState >= ScopeViewState.Config
                && !this.Live
                && this._positionAbsolute != 0)
            {
                e.UndoRedoNamespace = this.UndoStackNamespace;

                // A new undo entry makes any earlier redo path invalid.
                this.UndoPossible = true;
                this.RedoPossible = false;
            }
        }

        private void AxisGroup_CollectAllMarker(object sender, MarkerCollectionEventArgs e)
        {
            e.Markers.AddRange(this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()));
        }

        private void AxStyle_ChannelRelatedGuidValidating(object sender, ValidatingEventArgs e)
        {
            if (!this.OnCloneOrReadXML && sender is AxisStyle axisStyle)
            {
                // An empty Guid clears the channel reference and is always allowed. Other Guids
                // must belong to a channel in an axis group using this style; this check is
                // skipped while cloning or reading XML.
                if (e.Value is Guid value
                    && value != Guid.Empty
                    && !this.ContainsAGWithStyleAndChannel(axisStyle, value))
                {
                    e.Cancel = true;
                }
            }
        }

        private bool ContainsAGWithStyleAndChannel(AxisStyle axisStyle, Guid guid)
{
    foreach (var ag in this.AffectedAxisGroups(axisStyle))
    {
        if (ag.Any<Channel>(x => x.Guid == guid))
        {
            return true;
        }
    }
    return false;
}

        private void AddedAxisGroup_RaiseHighlightChannelRange(object sender, HighlightChannelRangeEventArgs e)
        {
            this.HighlightChannelRange(e.HighlightChannelRange);
        }
        #endregion
    }
}
