/*
 * Handles the time window of a scope chart, its undo and redo history and drag-and-drop decisions.
 * Scrolling, jumping and zooming all work by changing PositionAbsolute (the left edge of the
 * visible window) and DisplayWidth (its length), which are then checked against StartTime, EndTime
 * and RecordTime. Position changes can be grouped into one undoable step on the UndoRedoManager
 * stack named by UndoStackNamespace, and the UndoPossible and RedoPossible flags are updated after
 * each change. Member-change overrides keep overview charts and axis-group event handlers in step
 * with the chart's children. _PrepaireInteraction maps a dragged element and key state to an
 * InteractionType.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.ProjectBase;
using BaseTypes = TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Ads;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;

using TwinCAT.Scope2.Tools; 

namespace TwinCAT.Measurement.Scope.API.Model
{
    using Properties;

	public abstract partial class Chart : AnchorTimeBase, IRptCloneInformation
	{
	#region -- Public Properties --


        #region Chart Layers

        /// <summary>
        /// Recomputes LayerEndTimestamp as AnchorTimestamp plus LayerLength, but only in Duration
        /// refresh mode; in other modes the value stays as it is. Returns true only when the stored
        /// value actually changed, so callers can skip a refresh when nothing moved.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        private bool _UpdateLayerEndTimestamp()
        {
            long oldvalue = LayerEndTimestamp;
            if (LayerEndTimeRefreshMode == TimeRefreshMode.Duration) LayerEndTimestamp = AnchorTimestamp + LayerLength;
            return oldvalue != LayerEndTimestamp;
        }
        #endregion


		#endregion


		#region -- Public Methods --

		/// <summary>
		/// Starts the display through the StartDisplay(true) overload and handles the expected
		/// server errors here, so callers get no exception.
		/// </summary>
		public void StartDisplay()
        {
			try
			{
				this.StartDisplay(true);
			}
			catch (ScopeClientException stoppedCmd) when (stoppedCmd.ErrorCode == ScopeClientErrorCode.GroupDisplayStopt)
			{
				// The server reports that the group display is stopped, so the current data is
				// fetched once with GetDisplay instead of running live.
				GetDisplay();
			}
			catch (ScopeClientException notConected) when (notConected.ErrorCode == ScopeClientErrorCode.ServerStateInvalid)
            {
            }
            catch (Exception exception)
            {
				// Any error other than the two filtered ScopeClientException codes goes to
				// Errorhandler; a ServerStateInvalid error is dropped with no action.
				Errorhandler(exception);
			}
        }

        public void StartDisplay_Async()
        {
            try
            {
                // Same error handling as StartDisplay, but the start goes through
                // AutoStartDisplay_Async with argument 1.
                this.AutoStartDisplay_Async(1);
            }
            catch (ScopeClientException stoppedCmd) when (stoppedCmd.ErrorCode == ScopeClientErrorCode.GroupDisplayStopt)
            {
                GetDisplay();
            }
            catch (ScopeClientException notConected) when (notConected.ErrorCode == ScopeClientErrorCode.ServerStateInvalid)
            {
            }
            catch (Exception exception)
            {
                Errorhandler(exception);
            }
        }

        public void StopDisplay()
        {
			StopDisplayInternal();
		}

        /// <summary>
        /// The big step is one full DisplayWidth; Scroll uses one tenth of it. Example: width 1000
        /// gives a big step of 1000 and a small step of 100.
        /// </summary>
        public void ScrollBig(Direction direction)
        {
            long shiftTime = CalculateShiftTime(scrollBig: true);
            Scroll(direction, shiftTime);
        }

        public void Scroll(Direction direction)
        {
            long shiftTime = CalculateShiftTime();
            Scroll(direction, shiftTime);
        }

        public void ScrollBigAbsolute(Direction direction)
        {
            long shiftTime = CalculateShiftTime(scrollBig: true);
            ScrollAbsolute(direction, shiftTime);
        }

        public void ScrollAbsolute(Direction direction)
        {
            long shiftTime = CalculateShiftTime();
            ScrollAbsolute(direction, shiftTime);
        }


        /// <summary>
        /// Moves the window left edge by shifttime; a Direction other than Forward or Reverse
        /// leaves PositionAbsolute as it is. No bounds check is made here.
        /// </summary>
        protected virtual void ScrollAbsolute(Direction direction, long shifttime)
        {
            if (direction == Direction.Forward)
            {
                PositionAbsolute += shifttime;
            }
            else if (direction == Direction.Reverse)
            {
                PositionAbsolute -= shifttime;
            }
        }

        private long CalculateShiftTime(bool scrollBig = false)
        {
            if (scrollBig) return DisplayWidth;
            // Integer division, so a DisplayWidth below 10 gives a small step of 0 and the scroll
            // does not move.
            return DisplayWidth / 10;
        }


        /// <summary>
        /// Keeps the center of the visible window fixed while the width is recomputed, then clamps
        /// the window to StartTime..EndTime and reloads the display.
        /// </summary>
        public void Rescale()
        {
            // Handle centered scaling
            long centerTime = PositionAbsolute + (DisplayWidth / 2);

            // Subscribers to DoRescale run before the width is recomputed, so they see the old
            // DisplayWidth.
            if (DoRescale != null) DoRescale(this, new EventArgs());
            bool recordDimChangeable = false;
            // Only enabled channels count, and only interpreters that already have an Acquisition.
            var allAcquisitionInterpretersWithAcqInstance = Channels.Where(x => x.Enabled).SelectMany(x=>x.SubMember.OfType<AcquisitionInterpreter>()).Where(x=>x.Acquisition!=null);
            foreach (AcquisitionInterpreter interpreter in allAcquisitionInterpretersWithAcqInstance)
            {
                // One historical acquisition is enough to let the width be set freshly through
                // SetDisplayWidth; otherwise the current width is only refreshed.
                if (interpreter.Acquisition != null && interpreter.Acquisition.DataAccess.TimeContext == Scope2.Communications.DataAccessMode.TimeContextType.Historical)
                {
                    recordDimChangeable = true;
                }
            }

            if (recordDimChangeable)
            {
                SetDisplayWidth();
            }
            else
            {
                RefreshDisplayWidth();  // Force value
            }
            
            // The overview chart is rescaled before re-centering, so its new scale is in place
            // when PositionAbsolute changes below.
            if (this.OverviewChart != null)
            {
                this.OverviewChart.Rescale();
            }
            // Reset centered position
            centerTime -= DisplayWidth / 2;
            //If more data than possibly available is displayed reset the chart view position
            if (centerTime + DisplayWidth > EndTime)
            {
                // Shifts the window back so it ends at EndTime. Example: old position 1000 and
                // width 400 give center 1200; a new width 600 gives a left edge 900; with EndTime
                // 1400, 900 + 600 > 1400, so the edge becomes 800.
                centerTime = EndTime - DisplayWidth;
            }
            // The StartTime check runs after the EndTime shift, so when the data span is shorter
            // than DisplayWidth the window is aligned to StartTime.
            if (centerTime < StartTime) centerTime = StartTime;
            else if (centerTime > EndTime) centerTime = EndTime - DisplayWidth;
            PositionAbsolute = centerTime;
            this.GetDisplay();
        }

        /// <summary>
        /// Zooms the chart entirely out.
        /// </summary>
        public virtual void ZoomOutMax()
        {
            // Each axis in each axis group goes back to its default scale before the time axis is
            // widened.
            foreach (AxisGroup group in this.SubMember.OfType<AxisGroup>())
            {
                foreach (Axis axis in group.SubMember.OfType<Axis>())
                {
                    axis.RescaleToDefault();
                }
            }

            // The full data span is rounded up to a whole multiple of a step size chosen from the
            // span's magnitude, so the zoomed-out width is a round value.
            long displayWidth = EndTime - StartTime;

            long multiplyValue = 1;
            // Example: a span of 25,000,000 is below 600,000,000, so the step is 10,000,000.
            if (displayWidth < (long)60 * 1000 * 1000 * 10)
            {
                multiplyValue = (long)1000 * 1000 * 10;
            }
            else if (displayWidth < (long)10 * 60 * 1000 * 1000 * 10)
            {
                multiplyValue = (long)10 * 1000 * 1000 * 10;
            }
            else if (displayWidth < (long)60 * 60 * 1000 * 1000 * 10)
            {
                multiplyValue = (long)60 * 1000 * 1000 * 10;
            }
            else if (displayWidth < (long)10 * 60 * 60 * 1000 * 1000 * 10)
            {
                multiplyValue = (long)10 * 60 * 1000 * 1000 * 10;
            }
            else if (displayWidth < (long)10 * 24 * 60 * 60 * 1000 * 1000 * 10)
            {
                multiplyValue = (long)60 * 60 * 1000 * 1000 * 10;
            }
            else
            {
                multiplyValue = (long)24 * 60 * 60 * 1000 * 1000 * 10;
            }
            // Continuing the example: 25,000,000 / 10,000,000 gives 2, the remainder 5,000,000
            // raises it to 3, and the width becomes 30,000,000.
            var scaleFactor = displayWidth / multiplyValue;
            if (displayWidth % multiplyValue > 0)
                scaleFactor += 1;
            displayWidth = scaleFactor * multiplyValue;

            // Rounding up can go past RecordTime, so the width is capped there.
            if (displayWidth > RecordTime)
                displayWidth = RecordTime;

            // The width is set before the position, so the left edge is placed against the new
            // width.
            this.DisplayWidth = displayWidth;
            this.PositionAbsolute = this.StartTime;
        }

		public virtual void Validate()
		{
			// Adds a default ChartStyle only when none is present; an existing style is kept.
			if (Style == null) AddMember(new ChartStyle());
		}

		/// <summary>
		/// Undoes one step on this chart's stack. Afterward redo is always possible, and undo stays
		/// possible only while steps remain. Without a stack name nothing happens.
		/// </summary>
		public virtual void UndoPosition()
		{
			if (UndoStackNamespace != null)
			{
				UndoRedoManager.Instance[UndoStackNamespace].Undo(1);
				RedoPossible = true;
				UndoPossible = UndoRedoManager.Instance[UndoStackNamespace].UndoCount > 0;
			}
		}

		/// <summary>
		/// Redoes one step and updates the flags in the same way as UndoPosition, with the roles
		/// swapped.
		/// </summary>
		public virtual void RedoPosition()
		{
			if (UndoStackNamespace != null)
			{
				UndoRedoManager.Instance[UndoStackNamespace].Redo(1);
				UndoPossible = true;
				RedoPossible = UndoRedoManager.Instance[UndoStackNamespace].RedoCount > 0;
			}
		}

        public void RaiseCopyToClipboard(CopyToClipboardArgs resolution)
        {
            // Raises the copy request only when a handler is attached.
            if (this._copyToClipboard != null) this._copyToClipboard(this, resolution);
        }

		/// <summary>
		/// Drops the whole undo stack for this chart. The flags are cleared even when no stack name
		/// is set.
		/// </summary>
		public void ClearPositionStack()
		{
			if (UndoStackNamespace != null)
			{
				UndoRedoManager.Instance.RemoveStack(UndoStackNamespace);
			}
			UndoPossible = false;
			RedoPossible = false;
		}

        /// <summary>
        /// Opens a grouped command on this chart's stack, named from the chart name and a resource
        /// text. Returns null when no stack name is set; the result is meant to be handed to
        /// EndPositionMultiCommand.
        /// </summary>
        public MeasurementMultiCommand StartPositionMultiCommand()
        {
            if (UndoStackNamespace != null)
            {
                var command = new MeasurementCommand(Name + Resource.Chart_StartPositionMultiCommand____Set_Display_Position, UndoStackNamespace);
                return UndoRedoManager.Instance.StartMultiCommand(command);
            }
            return null;
        }

        public void EndPositionMultiCommand(MeasurementMultiCommand MultiCommand, bool Skipped)
        {
            // The flags are set after the group closes whatever Skipped is: a new step means undo
            // is possible and the redo branch is gone.
            UndoRedoManager.Instance.EndMultiCommand(MultiCommand, Skipped);
            UndoPossible = true;
            RedoPossible = false;
        }

        /// <summary>
        /// Records the change from the given old values to the current PositionAbsolute and
        /// DisplayWidth as one undoable step. Nothing is recorded when neither value changed.
        /// </summary>
        public void AppandDisplayWidthAndPositionCommand(long BeforePosition, long BeforeDisplayWidth)
        {
            if (BeforePosition != PositionAbsolute ||
                BeforeDisplayWidth != DisplayWidth)
            {
                var command = StartPositionMultiCommand();
                try
                {
                    // Each changed value adds its own command, which is closed at once inside the
                    // outer group. The width command always comes before the position command.
                    if (BeforeDisplayWidth != DisplayWidth)
                    {
                        UndoRedoManager.Instance.EndMultiCommand(
                            AppendDisplayWidthCommand(
                                BeforeDisplayWidth, DisplayWidth), false);
                    }
                    if (BeforePosition != PositionAbsolute)
                    {
                        UndoRedoManager.Instance.EndMultiCommand(
                            AppendPositionCommand(
                                BeforePosition, PositionAbsolute), false);
                    }
                }
                finally
                {
                    // In finally, so the outer group is closed and the flags updated even if
                    // building a sub-command throws.
                    EndPositionMultiCommand(command, false);
                }
            }
        }

        /// <summary>
        /// Gives layers without a RepeatDataCollector priorities 100, 200 and so on, then places
        /// the repeat layers after them. Example: two plain layers get 100 and 200, and the
        /// earliest repeat layer gets 300.
        /// </summary>
        public virtual void ReorderLayers()
        {
            long sortPriority = 100;
            // reorder only non repeat submembers
            foreach (ChartLayer nonRepeatSubMember in this.GetSubMember<ChartLayer>(x => !x.Any<RepeatDataCollector>()))
            {
                nonRepeatSubMember.SortPriority = (int)sortPriority;
                sortPriority += 100;
            }
            // reorder the repeat layers by their first repeat timestamp
            ChartLayer[] repeatLayerWithOutFirstTime = this.GetSubMember<ChartLayer>(x => x.Any<RepeatDataCollector>()).OrderBy(x => x.FirstOrDefault<RepeatDataCollector>().AnchorTimestamp).ToArray();
            foreach (ChartLayer layer in repeatLayerWithOutFirstTime)
            {
                layer.SortPriority = (int)sortPriority;
                sortPriority += 100;
            }
        }
        /// <summary>
        /// Yields layers lazily, flattening each EchoChartLayerCollection one level into its
        /// ChartLayer children. ChartLayerBase items of any other type are skipped.
        /// </summary>
        public IEnumerable<ChartLayer> GetChartLayers()
        {
            foreach (var item in GetSubMember<ChartLayerBase>())
            {
                ChartLayer layer = item as ChartLayer;
                EchoChartLayerCollection collection;
                if (layer != null)
                {
                    yield return layer;
                }
                else if ((collection = item as EchoChartLayerCollection) != null)
                {
                    foreach (var echoItem in collection.GetSubMember<ChartLayer>())
                    {
                        yield return echoItem;
                    }
                }
            }
        }
        public void CreateChartRefLayer(Dictionary<Chart, List<Channel>> droppedMember)
        {
            // Layers are created only when this chart can hold chart layers; the visibility
            // refresh uses the channels created for each new layer.
            if (CanContainsChartLayer)
            {
                Dictionary<ChartLayer, List<Channel>> createdChannels = CreateChartRefLayer_CreateMember(droppedMember);
                CreateChart_RefreshVisibility(createdChannels);
            }
        }

        [DebuggerHidden]
        public LayerLicenseState GetLayerLicenseState()
        {
            return LoadedLayerLicenseState;
        }

        /// <summary>
        /// Lazy sequence of the project's trigger groups whose ConnectedCharts contain this chart.
        /// It is empty when no project lookup delegate is set.
        /// </summary>
        public IEnumerable<TriggerGroup> GetConnectedTriggerGroups()
        {
            if (GetTriggerGroupsFromProject != null)
            {
                var triggerGroups = GetTriggerGroupsFromProject();
                foreach (var item in triggerGroups)
                {
                    var con = item.ConnectedCharts.Contains(this);
                    if (con)
                    {
                        yield return item;
                    }
                }
            }
        }
        /// <summary>
        /// Brings timestamp into view. A live display is stopped first, since a jump is a fixed
        /// position.
        /// </summary>
        public void JumpToWithOffset(long timestamp, double percentageOffset = 0.2)
        {
            if(Live)
            {
                StopDisplay();
            }
            // Moves only when timestamp is outside the visible window, including its edges; a
            // visible timestamp leaves the view unchanged.
            if (timestamp < PositionAbsolute || PositionAbsolute + DisplayWidth < timestamp)
            {
                // percantage range: 0 - 1
                var percantageOffset = Math.Max(0.0, percentageOffset);
                // The offset is clamped to 0..1. Example: width 1000, offset 0.2 and timestamp
                // 5000 give a left edge of 4800, so the timestamp sits a fifth of the way in.
                percantageOffset = Math.Min(percantageOffset, 1.0);
                PositionAbsolute = timestamp - (long)(DisplayWidth * percantageOffset);
            }
        }
        #endregion


        #region -- Protected Methods --

        protected override void OnNamespaceChanged()
		{
            base.OnNamespaceChanged();
			// A namespace change moves the undo history to the fixed stack name "NEW".
			UndoStackNamespace = "NEW";
		}

        protected override void OnMemberContentChanged(MeasurementMemberBase[] @add, MeasurementMemberBase[] @remove)
        {
            base.OnMemberContentChanged(add, remove);
            // Each newly added overview chart gets the markers of the chart's first
            // MarkerContainer and of the first MarkerContainer of each axis group.
            foreach (var newOverview in @add.OfType<OverviewChart>())
            {
                MarkerContainer markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                AddAllMarkerFromMarkerContainer(markerContainer, newOverview);
                foreach (var axisGroup in SubMember.OfType<AxisGroup>())
                {
                    markerContainer = axisGroup.SubMember.OfType<MarkerContainer>().FirstOrDefault();
                    AddAllMarkerFromMarkerContainer(markerContainer, newOverview);
                }
            }
        }

        protected override void OnMemberAdded(MeasurementMemberBase Added)
        {
			base.OnMemberAdded(Added);
            AxisGroup axisGroup = Added as AxisGroup;
            if (axisGroup != null)
            {
                // The handler is attached here and detached in OnMemberRemoved, so a removed axis
                // group no longer raises highlight requests on this chart.
                axisGroup.RaiseHighlightChannelRange += AddedAxisGroup_RaiseHighlightChannelRange;
            }
        }

        protected override void OnMemberRemoved(MeasurementMemberBase Removed)
        {
			base.OnMemberRemoved(Removed);
            AxisGroup axisGroup = Removed as AxisGroup;
            if (axisGroup != null)
            {
                axisGroup.RaiseHighlightChannelRange -= AddedAxisGroup_RaiseHighlightChannelRange;
            }
        }

        /// <summary>
        /// Chooses how a dragged element is handled: NewPointer adds it, MeasurementJump moves it,
        /// and NoInteraction rejects it. Every case not matched below ends in NoInteraction.
        /// </summary>
        protected override BaseTypes.InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            if (Element is string)
            {
                BaseTypes.MeasurementMemberBase member;
                switch (InteractionHelper.GetStringType((string)Element, out member))
                {
                    case StringType.TargetBrowserXML:
                        // A target-browser entry is accepted only in a disconnectable state, and a
                        // vision-type entry is accepted only while the chart has no ImageMarker.
                        if (ScopeState.IsDisconnectable())
                        {
                            if (!InteractionHelper.ContainsTBStringVisionType((string)Element) || !this.GetSubMember<MarkerContainer, ImageMarker>().Any())
                                return InteractionType.NewPointer;
                        }
                        return InteractionType.NoInteraction;

                    case StringType.MemberBaseXML:
                        if (member is Channel t_channel)
                        {
                            // A channel is accepted only if none of its acquisition interpreters
                            // refers to a disallowed acquisition.
                            if (!t_channel.Any<AcquisitionInterpreter>(acqInterp => !IsAllowedAcquisition(acqInterp.AcquisitionGUID)))
                                return InteractionType.NewPointer;
                        }
                        if (member is Marker)
                            return InteractionType.NewPointer;
                        return InteractionType.NoInteraction;
                }
            }
            else if (Element is AxisGroup axisGroup)
            {
                // Axis groups and channels must have the same chart type as this chart. From
                // another namespace they can only be added, and only in a disconnectable state
                // with no AnalyticsOutAcquisition. From the same namespace, Ctrl adds a copy and
                // otherwise they are moved.
                if (InteractionHelper.GetChartType(axisGroup) != InteractionHelper.GetChartType(this))
                    return InteractionType.NoInteraction;
                if (axisGroup.Namespace != Namespace)
                {
                    if (InteractionHelper.IsDisconnectableState(this) && !axisGroup.SubMember.OfType<Channel>().Any(x => x.ContainedAcquisitions.OfType<AnalyticsOutAcquisition>().Any()))
                        return InteractionType.NewPointer;
                    return InteractionType.NoInteraction;
                }
                if (InteractionHelper.CtrlPressed(KeyState))
                    return InteractionType.NewPointer;
                return InteractionType.MeasurementJump;
            }
            else if (Element is Channel channel)
            {
                if (InteractionHelper.GetChartType(channel) != InteractionHelper.GetChartType(this))
                    return InteractionType.NoInteraction;
                if (channel.Namespace != Namespace)
                {
                    if (InteractionHelper.IsDisconnectableState(this) && !channel.ContainedAcquisitions.OfType<AnalyticsOutAcquisition>().Any())
                        return InteractionType.NewPointer;
                    return InteractionType.NoInteraction;
                }
                if (InteractionHelper.CtrlPressed(KeyState))
                    return InteractionType.NewPointer;
                return InteractionType.MeasurementJump;
            }
            else if (Element is Sequence)
            {
                return InteractionType.NoInteraction;
            }
            else if (Element is Acquisition acquisition)
            {
                // An image acquisition is rejected once the first MarkerContainer already holds an
                // ImageMarker.
                if (Scope2.Communications.DataTypeConverter.IsImage(acquisition.DataType))
                {
                    MarkerContainer markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
                    if (markerContainer != null && markerContainer.SubMember.Any(x => x is ImageMarker))
                        return InteractionType.NoInteraction;
                    return InteractionType.NewPointer;
                }
                // Since && binds tighter than ||, this rejects AnalyticsOut acquisitions from
                // another namespace and all string acquisitions.
                if (acquisition is AnalyticsOutAcquisition && acquisition.Namespace != Namespace || Scope2.Communications.DataTypeConverter.IsString(acquisition.DataType))
                    return InteractionType.NoInteraction;
                // Array-bar charts take only array acquisitions that are not forced to oversample,
                // and other charts take only the rest. Foreign acquisitions also need a
                // disconnectable state.
                if ((InteractionHelper.GetChartType(this) == ChartType.ArrayBar) != (acquisition.IsArray && !acquisition.ForceOversampling)
                    || acquisition.Namespace != Namespace && !InteractionHelper.IsDisconnectableState(this))
                    return InteractionType.NoInteraction;
                return InteractionType.NewPointer;
            }
            else if (Element is AcquisitionInterpreter interpreter)
            {
                // Interpreters follow the same array-bar matching, and a foreign interpreter with
                // an acquisition needs a disconnectable state.
                if ((InteractionHelper.GetChartType(this) == ChartType.ArrayBar) != (InteractionHelper.GetChartType(interpreter) == ChartType.ArrayBar)
                    || interpreter.Acquisition != null && interpreter.Namespace != Namespace && !InteractionHelper.IsDisconnectableState(this))
                    return InteractionType.NoInteraction;
                return InteractionType.NewPointer;
            }
            else if (Element is ImageMarker imageMarker)
            {
                if (!CanContainsImageMarker)
                    return InteractionType.NoInteraction;
                // Image and time markers from another namespace, or dragged with Ctrl held, are
                // added; otherwise they are moved.
                if (imageMarker.Namespace != Namespace || InteractionHelper.CtrlPressed(KeyState))
                    return InteractionType.NewPointer;
                return InteractionType.MeasurementJump;
            }
            else if (Element is TimeMarker timeMarker)
            {
                if (timeMarker.Namespace != Namespace || (InteractionHelper.GetKeyBoardKeyState(KeyState) & KeyStates.CtrlButton) == KeyStates.CtrlButton)
                    return InteractionType.NewPointer;
                return InteractionType.MeasurementJump;
            }
            else if (Element is TriggerGroup triggerGroup)
            {
                // A trigger group is accepted only from the same namespace; any other one falls
                // through to NoInteraction.
                if (triggerGroup.Namespace.Equals(Namespace))
                    return InteractionType.NewPointer;
            }

            return InteractionType.NoInteraction;
        }

        #endregion
    }
}
