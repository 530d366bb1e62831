/*
 * Drives the editing of fusion-channel signals on a scope chart: canvas mouse events for
 * modifying, selecting, panning and transforming arrive here and become changes to the channels'
 * sequences, index spacing, start offsets and selections. Canvas_ModifyGraphs is the hub. During a
 * drag it applies live events in one of three ways: at once under a one-slot semaphore, through a
 * 250 ms restartable timer, or by waiting its turn for the lock. HandleInteraction does the
 * arithmetic and uses UpdateEndIndex so each call applies only the movement since the previous
 * applied one. The first event of a drag snapshots selected ranges, blocks display-width changes
 * and opens an undo multi-command; the final, non-live event applies the last step, resets that
 * state and closes the command. Mode, interaction and transformation are pushed down to the
 * YIFusion axis-group presenters and their sequence channels, whose CanTransform and IsModifying
 * flow back up through events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using Timer = System.Windows.Forms.Timer;
using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;
using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class ChartPresenter_YIFusion : ChartPresenter
    {
        int TimerUpdateDelay = 250;          //250ms Update Timer Delay

        Timer UpdateTimer;                   //Timer, which triggers the update on interactions (move, resize...)

        /// <summary>
        /// Created with one slot and a maximum of one, so at most one HandleInteraction pass runs
        /// at a time across the strong, timer and final paths.
        /// </summary>
        SemaphoreSlim InteractionLock;                           //Max One Interaction Lock
        /// <summary>
        /// Recreated for each strong live update; the final, non-live event cancels it so a pending
        /// 100 ms pause ends early and no stashed update is chained afterwards.
        /// </summary>
        System.Threading.CancellationTokenSource InteractionCancel; //Cancetoken
        CancellationToken InteractionToken;                          //Cance Token

        /// <summary>
        /// End index of the last successfully applied update in the current drag, or null before
        /// the first one; HandleInteraction starts from it instead of the event's StartIndex so
        /// movements are applied incrementally, and it is cleared when the drag ends.
        /// </summary>
        double? UpdateEndIndex;                                           //Last IndexData End
        Dictionary<ChannelPresenter, Range<int>> ModifySelectedRanges;  //If we move graphwindows, we want to move selected areas too
        ModifyEventArgs NextUpdate;                                   //The Update, which should have been done while interaction was blocked



        //The cunrrent Modify Undo Command
        MeasurementMultiCommand ModifyCommand;
        public ChartPresenter_YIFusion(GraphicLibrary lib, Action<Exception> DXMemoryError) : base(lib, DXMemoryError)
        {
            // Both counts are 1, so the first WaitAsync succeeds at once and every later caller
            // waits until Release.
            InteractionLock = new SemaphoreSlim(1, 1);
            UpdateTimer = new Timer();
            // The timer is used one-shot: each light update stops and restarts it, so it only
            // fires once 250 ms pass without a new event.
            UpdateTimer.Interval = TimerUpdateDelay;
            UpdateTimer.Tick += UpdateTimer_Tick;
        }


        //Reflesh Active Interaction to AxisGroup and Channels
        Interactions _interaction;
        public Interactions Interaction
        {
            get { return _interaction; }
            set
            {
                // Hooks run only on a real change; setting the same interaction again does
                // nothing.
                if (_interaction != value)
                {
                    OnBeforeInteractionChanged();

                    _interaction = value;

                    OnInteractionChanged();
                }
            }
        }

        void OnBeforeInteractionChanged()
        {

        }

        void OnInteractionChanged()
        {

        }

        //Reflesh Active Tranformation to AxisGroup and Channels
        Transformations _transformation;
        public Transformations Transformation
        {
            get { return _transformation; }

            set
            {
                // Like Interaction, the before and after hooks only run when the value actually
                // changes.
                if (_transformation != value)
                {
                    OnBeforeTransformationChanged();

                    _transformation = value;

                    OnTransformationChanged();
                }
            }
        }

        void OnBeforeTransformationChanged()
        {

        }

        void OnTransformationChanged()
        {

        }



        //Signalize if we are in modification/interaction state by moving, resizing...
        bool _isModifying;
        public bool IsModifying
        {
            get { return _isModifying; }
            set
            {
                // Only a real change raises the event and pushes the flag to the channels, so
                // repeated sets of the same value are free.
                if (_isModifying != value)
                {
                    _isModifying = value;
                    OnIsModifyingChanged();
                }
            }
        }

        public event EventHandler IsModifyingChanged;
        protected internal virtual void OnIsModifyingChanged()
        {
            // Raises the event first, then copies the chart-level flag onto every sequence channel
            // presenter of the YIFusion axis groups, keeping all channels in the same modifying
            // state.
            IsModifyingChanged?.Invoke(this, EventArgs.Empty);
            foreach (var a in axisGroups.OfType<AxisGroupPresenter_YIFusion>())
                foreach (var c in a.ChannelPresenters.OfType<ChannelPresenter_Sequence>())
                    c.IsModifying = IsModifying;
        }

        void UpdateCanTransform()
        {
            // True as soon as any YIFusion axis group reports CanTransform; with no such groups it
            // becomes false.
            CanTransform = axisGroups.OfType<AxisGroupPresenter_YIFusion>().Any(x => x.CanTransform);
        }

        void UpdateIsModifying()
        {
            // Chart-level IsModifying is the OR over all YIFusion axis groups; when it flips,
            // OnIsModifyingChanged pushes the result back down to every channel.
            IsModifying = axisGroups.OfType<AxisGroupPresenter_YIFusion>().Any(x => x.IsModifying);
        }

        /// <summary>
        /// Helper to detect from the Current Active Interaction which UpdateMode should be used
        /// Some interactions have storng updates while resizing the window, othres not (but only some of them)
        /// </summary>
        /// <param name="interaction"></param>
        /// <returns></returns>
        UpdateModes InteractionToUpdateMode(Interactions interaction)
        {
            // The two shift interactions are Light and get applied through the restartable timer;
            // phase, pulse, selection, add-offset and fill-amplitude are Strong and applied live;
            // any other interaction falls through to the enum's default value.
            switch (interaction)
            {
                case Interactions.ModifyShiftPhase: return UpdateModes.Light;
                case Interactions.ModifyShiftSelection: return UpdateModes.Light;

                case Interactions.ModifyPhase: return UpdateModes.Strong;
                case Interactions.ModifyPulse: return UpdateModes.Strong;
                case Interactions.ModifySelection: return UpdateModes.Strong;
                case Interactions.ModifyAddOffset: return UpdateModes.Strong;
                case Interactions.ModifyFillAmplitude: return UpdateModes.Strong;
            }

            return default(UpdateModes);
        }

        //Start Modify Command if this was not yet done
        void StartModifyCommand(Interactions modify)
        {
            //Only batch the modify commands, while moving/resizing and also only if fusion is selected

            //Skip ModifyAddOffset and ModifySelection because this does not affect the signal itself
            if (modify != Interactions.ModifySelection && modify != Interactions.ModifyAddOffset && ModifyCommand == null)
            {
                // The description embeds the interaction name, and the command is filed under
                // Chart.Namespace + "Data", the same key EndMultiCommand uses when the drag
                // finishes; both must match for the batch to close.
                MeasurementCommand command = new MeasurementCommand("Modify Graphs - " + modify.ToString(), Chart.Namespace + "Data");
                // ModifyCommand stays non-null until the final modify event ends the batch, so
                // every signal change in one drag lands in a single undo step.
                ModifyCommand = UndoRedoManager.Instance[Chart.Namespace + "Data"].StartMultiCommand(command);
            }
        }


        protected override void Chart_ZoomEnds(object sender, ZoomEventArgs e)
        {
            // The zoom result is applied inside Invoke, and any exception is passed to
            // Errorhandler rather than leaving the handler.
            Invoke(new MethodInvoker(() =>
            {
                try
                {
                    foreach (Axis a in e.AxisRanges.Keys)
                    {
                        if (a.Direction == Orientation.Horizontal)
                        {
                            long oldDisplayWidth = Chart.DisplayWidth;
                            // The horizontal axis drives the chart itself: the zoomed range width
                            // becomes the display width, e.g. a range from 2000 to 2500 sets
                            // DisplayWidth to 500.
                            Chart.DisplayWidth = e.AxisRanges[a].Difference.ExplicitLong;
                            // Only a width that actually changed moves the chart start to the zoom
                            // range's minimum; otherwise the axis range is rebuilt from the
                            // chart's current position and width.
                            if (Chart.DisplayWidth != oldDisplayWidth)
                            {
                                Chart.PositionAbsolute = e.AxisRanges[a].Min.ExplicitLong; ;
                            }
                            else
                            {
                                //only poss. if a fusion channel is in focus
                                a.ManualRange = new ValueRange(Chart.PositionAbsolute, Chart.PositionAbsolute + Chart.DisplayWidth);
                            }

                        }
                        else if (ZoomStyle?.YZoom ?? true)
                        {
                            // Vertical axes are zoomed only when ZoomStyle is null or YZoom is
                            // enabled; autoscale is switched off so the manual range is not
                            // overwritten.
                            zoomActive = true;

                            a.Autoscale = false;
                            a.ManualRange = e.AxisRanges[a];
                        }
                    }
                }
                catch (Exception ex)
                {
                    Errorhandler(ex);
                }
            }));
        }

        internal override void ReScale()
        {
            Invoke(new MethodInvoker(() =>
            {
                // Rescales the axes first and then resets every axis presenter of all axis groups
                // to its default scaling.
                RescaleAxis();

                foreach (var axis in axisGroups.SelectMany(x => x.AxisPresenter))
                {
                    axis.SetDefaultScaling();
                }
            }));
        }

        protected override void Chart_PositionAbsoluteChanged(object sender, EventArgs e)
        {
            base.Chart_PositionAbsoluteChanged(sender, e);

            // After the base handling, the new chart start is copied to every YIFusion axis group
            // so their presenters stay aligned with the chart.
            foreach (var agp in axisGroups.OfType<AxisGroupPresenter_YIFusion>())
            {
                agp.PositionAbsolute = Chart.PositionAbsolute;
            }
        }



        internal override void SetChartParams(Chart CChart)
        {
            base.SetChartParams(CChart);

            // Hooks the canvas events this presenter handles; RemoveChart detaches exactly the
            // same seven handlers.
            CChart.Canvas.ModifyGraphs += Canvas_ModifyGraphs;
            CChart.Canvas.BeginSelect += Canvas_BeginSelect;
            CChart.Canvas.MoveXAxisRange += Canvas_MoveXAxisRange;

            CChart.Canvas.StartTransform += Canvas_StartTransform;
            CChart.Canvas.MoveTransform += Canvas_MoveTransform;
            CChart.Canvas.StopTransform += Canvas_StopTransform;
            CChart.Canvas.ApplyTransform += Canvas_ApplyTransform;
        }

        internal override void RemoveChart(Chart remChart)
        {
            // The handlers are detached inside Invoke before the base class removes the chart.
            Invoke(new MethodInvoker(() =>
            {
                remChart.Canvas.ModifyGraphs -= Canvas_ModifyGraphs;
                remChart.Canvas.BeginSelect -= Canvas_BeginSelect;
                remChart.Canvas.MoveXAxisRange -= Canvas_MoveXAxisRange;

                remChart.Canvas.StartTransform -= Canvas_StartTransform;
                remChart.Canvas.MoveTransform -= Canvas_MoveTransform;
                remChart.Canvas.StopTransform -= Canvas_StopTransform;
                remChart.Canvas.ApplyTransform -= Canvas_ApplyTransform;

            }));

            base.RemoveChart(remChart);
        }


        protected override AxisGroupPresenter CreateAxisGroupPresenter(AxisGroup ag, long displayWidth, uint resolution, bool v, Chart chart, int idx)
        {
            // The new group presenter starts at the chart's current absolute position, so it is
            // aligned with already present groups.
            return new AxisGroupPresenter_YIFusion(ag, chart, displayWidth, resolution, v, Chart.PositionAbsolute, idx);
        }

        protected override void AddAxisGroup(AxisGroup ag)
        {
            // The base adds the presenter first; only then can it be found in axisGroups and wired
            // up.
            base.AddAxisGroup(ag);

            AxisGroupPresenter_YIFusion axisgroup = axisGroups.OfType<AxisGroupPresenter_YIFusion>().FirstOrDefault(x => x.AxisGroup == ag);
            if (axisgroup != null)
            {
                // A group added later takes over the chart's current transformation and
                // interaction.
                axisgroup.Transformation = Transformation;
                axisgroup.Interaction = Interaction;

                axisgroup.CanTransformChanged += AxisPresenter_CanTransformChanged;
                axisgroup.IsModifyingChanged += AxisPresenter_IsModifyingChanged;

                axisgroup.ChannelAdded += AxisPresenter_ChannelAdded;

                axisgroup.FindLockPositions += AxisPresenter_FindLockPositions;

                axisgroup.ChannelShapeAdded += AxisPresenter_ChannelShapeAdded;

                // Channel presenters can open the undo batch themselves through this event, which
                // ends up in StartModifyCommand.
                axisgroup.StartModifyUndoCommand += AxisPresenter_StartModifyUndoCommand;

                //The Channels of this AxisGroup are added by default IsModifying = false
                UpdateCanTransform();
                UpdateIsModifying();
                // Set explicitly because, if the chart was already modifying, UpdateIsModifying
                // changes nothing and no change event would reach the new channels.
                foreach (var c in axisgroup.ChannelPresenters.OfType<ChannelPresenter_Sequence>())
                    c.IsModifying = IsModifying;

            }
        }

        protected override bool OnlyFirstMarkerHeaderVisible()
        {
            // Returns true unconditionally for this presenter.
            return true;
        }

        protected override void RemoveAxisGroup(AxisGroup axisGroup)
        {
            // The lookup has to happen before base.RemoveAxisGroup, while the presenter is still
            // in axisGroups, otherwise its handlers could not be detached.
            AxisGroupPresenter_YIFusion axisgroup = axisGroups.OfType<AxisGroupPresenter_YIFusion>().FirstOrDefault(x => x.AxisGroup == axisGroup);
            if (axisgroup != null)
            {
                axisgroup.CanTransformChanged -= AxisPresenter_CanTransformChanged;
                axisgroup.IsModifyingChanged -= AxisPresenter_IsModifyingChanged;

                axisgroup.ChannelAdded -= AxisPresenter_ChannelAdded;
                axisgroup.FindLockPositions -= AxisPresenter_FindLockPositions;
                axisgroup.ChannelShapeAdded -= AxisPresenter_ChannelShapeAdded;
                axisgroup.StartModifyUndoCommand -= AxisPresenter_StartModifyUndoCommand;
            }

            base.RemoveAxisGroup(axisGroup);
        }

        #region Charting_Canvas_Events

        protected override void RefreshXAchesAfterPanning(ChartCanvasBase canvas, float relativeMoveX)
        {
            // Panning shifts the chart start by the drag fraction times the display width, e.g. a
            // width of 1000 and relativeMoveX of -0.25 move the start forward by 250; zero leaves
            // it unchanged.
            if (relativeMoveX < 0)
            {
                Chart.PositionAbsolute += (long)(Chart.DisplayWidth * Math.Abs(relativeMoveX));
            }
            else if (relativeMoveX > 0)
            {
                Chart.PositionAbsolute -= (long)(Chart.DisplayWidth * Math.Abs(relativeMoveX));
            }
        }


        #endregion

        internal override void ActivateModifyMode(Interactions interaction)
        {
            // The interaction is stored before the base call and then handed to every YIFusion
            // axis group.
            Interaction = interaction;

            base.ActivateModifyMode(interaction);

            foreach (var ag in axisGroups.OfType<AxisGroupPresenter_YIFusion>())
            {
                ag.SetInteraction(interaction);
            }

            foreach (ChannelPresenter_Sequence cp in axisGroups.SelectMany(x => x.ChannelPresenters.OfType<ChannelPresenter_Sequence>()))
            {

                // Only channels that exist, are enabled and have a visible style are set to
                // modifying; all others are explicitly set to not modifying, so hidden channels
                // are never edited.
                var vis = cp.Channel != null && cp.Channel.Enabled && cp.Channel.Style != null && cp.Channel.Style.Visible;
                cp.SetModifying(vis);
            }

            if (Chart != null)
            {
                // Modify and transform modes both switch the chart to the MODIFY mouse mode;
                // select mode switches it to SELECT.
                Chart.ActiveMouseMode = MouseModes.MODIFY;
            }
        }

        internal override void ActivateSelectMode()
        {
            base.ActivateSelectMode();

            if (Chart != null)
            {
                Chart.ActiveMouseMode = MouseModes.SELECT;
            }
        }

        internal override void ActivateTransformMode(Transformations transformation)
        {
            // The transformation is stored first, then every YIFusion axis group receives it.
            Transformation = transformation;

            base.ActivateTransformMode(transformation);

            foreach (var ag in axisGroups.OfType<AxisGroupPresenter_YIFusion>())
            {
                ag.SetTransformation(transformation);
            }

            if (Chart != null)
            {
                Chart.ActiveMouseMode = MouseModes.MODIFY;
            }
        }

        internal override void ApplyTransform()
        {
            base.ApplyTransform();

            // Calls ApplyTransform on every sequence channel that can transform; DiscardTransform
            // does the same with the argument constructed from true instead of false.
            foreach (var g in axisGroups)
                foreach (var c in g.ChannelPresenters.OfType<ChannelPresenter_Sequence>().Where(x => x.CanTransform))
                {
                    TransformMouseEventArgs e = new TransformMouseEventArgs(false);
                    c.ApplyTransform(e);
                }
        }

        internal override void DiscardTransform()
        {
            base.DiscardTransform();

            foreach (var g in axisGroups)
                foreach (var c in g.ChannelPresenters.OfType<ChannelPresenter_Sequence>().Where(x => x.CanTransform))
                {
                    TransformMouseEventArgs e = new TransformMouseEventArgs(true);
                    c.ApplyTransform(e);
                }
        }


        /// <summary>
        /// An empty override, so this presenter adds no items to the canvas context menu.
        /// </summary>
        protected override void Canvas_AddItemsToContextMenu(object sender, EventArgs e)
        {
        }

        #region OBJECT LIFECYCLE MANAGEMENT
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // When disposing, the tick handler is detached and the timer released before the
                // base class disposes.
                UpdateTimer.Tick -= UpdateTimer_Tick;
                UpdateTimer.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion



        private void Canvas_BeginSelect(object sender, BeginSelectionEventArgs e)
        {
            // Runs only when the DataTrackEditor feature validates and a graph was hit.
            if (ScopeProjectBase.TryValidateFeature(Features.DataTrackEditor) && e.SelectedGraph != null)
            {
                // The LINQ query is lazy and is evaluated again by both the FirstOrDefault and the
                // foreach below.
                var AllChannels = axisGroups.SelectMany(x => x.ChannelPresenters.OfType<ChannelPresenter_Sequence>());

                var selectedChannel = AllChannels
                                        .FirstOrDefault(x => x.GetGraphs().Contains(e.SelectedGraph));
                if (selectedChannel != null)
                {
                    foreach (ChannelPresenter_Sequence cp in AllChannels)
                    {
                        // Clears the selection on every graph of every sequence channel, including
                        // the one hit, treating (-1, -1) as the unselected state.
                        foreach (IGraph g in cp.GetGraphs())
                        {
                            //We want only one selection at time: Deselect the other channels if one is selected
                            if (g.SelectedRange.Min != -1 || g.SelectedRange.Max != -1)
                                g.SelectRange(-1, -1);
                        }
                    }

                    // The selected channel computes the modify point from the hit point and hands
                    // it back through the event args to the canvas.
                    e.ModifyPoint = selectedChannel.StartSelectionModify(e.HitPoint);
                }
            }
        }


        private async void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the timer fires only once per pause in the light updates.
            UpdateTimer.Stop();

            // Waits for the lock so a timer update never overlaps a strong or final update.
            await InteractionLock.WaitAsync();

            //Handle Interaction if the last Update was done a while ago
            if (NextUpdate != null && HandleInteraction(NextUpdate, UpdateEndIndex))
            {
                // UpdateEndIndex advances only when HandleInteraction succeeded, so a failed step
                // is retried from the same start next time.
                UpdateEndIndex = NextUpdate.EndIndex;
            }

            InteractionLock.Release();
        }


        private async void Canvas_ModifyGraphs(object sender, ModifyEventArgs e)
        {
            //Collect selected range on channel while starting interaction
            //When moving the graph we want to also move the selected range
            if (ModifySelectedRanges == null)
            {
                // A null dictionary marks the first event of a drag: the current selected range of
                // every channel presenter is snapshotted here and used by HandleInteraction as the
                // fixed origin for selection moves.
                ModifySelectedRanges = new Dictionary<ChannelPresenter, Range<int>>();
                foreach (var cp in axisGroups.SelectMany(x => x.ChannelPresenters))
                {
                    ModifySelectedRanges.Add(cp, cp.GetGraphSelectedRange());
                }

                //Block positon change while modify
                Chart.DisplayWidthValidating += Chart_DisplayWidthValidatingWhileModify;
            }

            //Start Undo/Redo batch command if modify has modified signal itself (is not only selection or addoffset)
            StartModifyCommand(e.ModifyPoint?.Interaction ?? Interactions.None);

            // Live events arrive while the mouse is still moving; the non-live event is the final
            // one at the end of the drag.
            if (e.IsLiveUpdate)
            {
                switch (InteractionToUpdateMode(e.ModifyPoint?.Interaction ?? Interactions.None))
                {
                    case UpdateModes.Strong:
                        {
                            // CurrentCount is checked without blocking: if an update is running,
                            // this event is stashed instead of queued, so only the latest pending
                            // position is kept.
                            if (InteractionLock.CurrentCount > 0)
                            { //Strong Updates, but limit to max 1 modify update at a time
                                await InteractionLock.WaitAsync();

                                // A fresh cancellation source per strong update; the final event
                                // cancels it to cut the pause short.
                                InteractionCancel = new CancellationTokenSource();
                                InteractionToken = InteractionCancel.Token;

                                // The work runs on a pool thread; the lock is released inside that
                                // task only after the pause, so events arriving during the work or
                                // the 100 ms pause get stashed.
                                await Task.Run(
                                () =>
                                {
                                    // Applies the step from UpdateEndIndex (or the drag start) to
                                    // e.EndIndex, then records e.EndIndex as the new start.
                                    if (HandleInteraction(e, UpdateEndIndex))
                                    {
                                        UpdateEndIndex = e.EndIndex;
                                    }
                                    //Short Delay to avoid too strong modifications
                                    Task.Delay(100, InteractionToken).ContinueWith(x => { }).Wait();

                                    // ContinueWith with an empty body turns a cancelled delay into
                                    // a normal completion, so Wait does not throw when the final
                                    // event cancels the token, and this Release still runs.
                                    InteractionLock.Release();
                                });

                                //When We have a NextUpdate, which is the same as the current one, then delete it
                                if (NextUpdate == e) NextUpdate = null;

                                //Handle next modify event if we have one stashed and we are not going to cancel
                                if (NextUpdate != null && !InteractionToken.IsCancellationRequested)
                                    Canvas_ModifyGraphs(sender, NextUpdate);  //When everything is done, handle next Interaction
                            }
                            else
                            { //Interaction Not Allowed, do only update when mouse stops by triggering Timer
                                // Later stashed events overwrite earlier ones, so only the latest
                                // position waits to be applied.
                                NextUpdate = e;
                            }

                            break;
                        }

                    //Light Updates: Trigger Update Timer which is reset on next update, so that we have somehow fluent updates
                    case UpdateModes.Light:
                        {
                            // Each light event stashes itself and restarts the timer, so the
                            // change is applied once 250 ms pass without a new event.
                            NextUpdate = e;
                            UpdateTimer.Stop();
                            UpdateTimer.Start();
                            break;
                        }

                    //Some modifications are only allowed when the operation is completed (mouse button released)
                    case UpdateModes.OnFinish:
                        {
                            // This path waits for the lock instead of skipping, so every such
                            // event is applied in turn.
                            await InteractionLock.WaitAsync();
                            if (HandleInteraction(e, UpdateEndIndex))
                            {
                                UpdateEndIndex = e.EndIndex;
                            }
                            InteractionLock.Release();
                            break;
                        }
                }

            }
            else
            {
                // Cancels a pending pause so the running strong update releases the lock sooner
                // and does not chain a stashed update.
                if (InteractionCancel != null) InteractionCancel.Cancel();

                //Wait for  current interaction
                await InteractionLock.WaitAsync();
                // The final event is applied regardless of its result, and the drag state is reset
                // even if it failed.
                HandleInteraction(e, UpdateEndIndex);

                // Clearing the snapshot marks the drag as finished, so the next modify event
                // starts a new drag and takes a new snapshot.
                ModifySelectedRanges = null;
                // Removes the width guard added at drag start; the handler is added once per drag
                // and removed once here.
                Chart.DisplayWidthValidating -= Chart_DisplayWidthValidatingWhileModify;

                UpdateEndIndex = null;
                NextUpdate = null;

                //The changes are done, push modify command to undoredostack
                if (ModifyCommand != null)
                {
                    // Closes the batch on the same Chart.Namespace + "Data" key used to open it;
                    // no command is ended when the drag only changed selection or offset.
                    UndoRedoManager.Instance[Chart.Namespace + "Data"].EndMultiCommand(ModifyCommand, false);
                    ModifyCommand = null;
                }

                // Released only after all resets, so a timer tick waiting for the lock sees
                // NextUpdate already cleared.
                InteractionLock.Release();
            }
        }


        private void Chart_DisplayWidthValidatingWhileModify(object sender, ValidatingEventArgs e)
        {
            // While any group is modifying, every attempt to change the display width is
            // cancelled.
            e.Cancel = IsModifying;
        }

        internal bool HandleInteraction(ModifyEventArgs e, double? LastUpdateStart)
        {
            try
            {
                // Without a modify point nothing is applied and false is returned; exceptions are
                // also reported and turned into false, and any other path returns true even if no
                // channel matched.
                if (e.ModifyPoint == null) return false;
                // Starts from the previous applied end index when one exists, so each call applies
                // only the delta since the last successful update.
                double start = e.StartIndex;
                if (LastUpdateStart.HasValue)
                {
                    start = LastUpdateStart.Value;
                }

                // Edited channels are those flagged as modifying; the transformable set is used
                // only for the selection and add-offset cases.
                var modifyChannels = axisGroups.SelectMany(x => x.ChannelPresenters.OfType<ChannelPresenter_Sequence>())
                                    .Where(x => x.Modifying);

                //The channels which may be scaled offset or rotated
                var canTransformChannels = axisGroups.SelectMany(x => x.ChannelPresenters.OfType<ChannelPresenter_Sequence>())
                                    .Where(x => x.CanTransform);

                if (e.ModifyPoint.Interaction == Interactions.ModifyShiftPhase)
                {
                    foreach (ChannelPresenter_Sequence cp in modifyChannels)
                    {
                        if (cp.Channel is FusionChannel fc)
                        {
                            foreach (Sequence seq in cp.Channel.ContainedAcquisitions.OfType<Sequence>())
                            {
                                //Shift Phase means here that we extend or cut of the seqence before or finally extend the fusion channel acquisition start time and index

                                double len = start - e.EndIndex;
                                // The index distance is converted to whole samples and truncated,
                                // e.g. start 10.0, end 8.5 and spacing 0.5 give len 1.5 and exlen
                                // 3; a positive len extends the sequence start by 3 samples and
                                // moves StartOffset back by 3.
                                long exlen = (long)Math.Abs(len / fc.IndexSpacing);
                                if (len > 0)
                                {
                                    seq.ExtendDataStart(exlen);
                                    fc.StartOffset -= exlen;
                                }
                                else
                                {
                                    // Dragging the other way trims the same number of samples from
                                    // the start and moves StartOffset forward to match.
                                    seq.TrimDataStart(exlen);
                                    fc.StartOffset += exlen;
                                }
                            }
                        }
                    }
                }
                else if (e.ModifyPoint.Interaction == Interactions.ModifyShiftSelection)
                {
                    foreach (ChannelPresenter_Sequence cp in modifyChannels)
                    {
                        if (cp.Channel is FusionChannel fc)
                        {
                            foreach (Sequence seq in cp.Channel.ContainedAcquisitions.OfType<Sequence>())
                            {
                                // Sign is reversed from the shift-phase case: dragging forward
                                // (positive len) extends the data end, dragging back trims it,
                                // e.g. len -1.0 at spacing 0.25 trims 4 samples.
                                double len = e.EndIndex - start;
                                long exlen = (long)Math.Abs(len / fc.IndexSpacing);
                                if (len > 0)
                                {
                                    seq.ExtendDataEnd(exlen);
                                }
                                else
                                {
                                    seq.TrimDataEnd(exlen);
                                }
                            }
                        }
                    }
                }
                else if (e.ModifyPoint.Interaction == Interactions.ModifyPhase)
                {
                    foreach (ChannelPresenter_Sequence cp in modifyChannels)
                    {
                        if (cp.Channel is FusionChannel fc)
                        {
                            double len = e.EndIndex - start;

                            // Stretches the index spacing so the last index lands at LastIndex +
                            // len, e.g. LastIndex 100 and len 20 scale spacing by 1.2; the guard
                            // skips any step that would make the factor zero or negative.
                            if (fc.LastIndex + len > 0)
                                fc.IndexSpacing *= (fc.LastIndex + len) / fc.LastIndex;
                        }
                    }
                }
                else if (e.ModifyPoint.Interaction == Interactions.ModifyPulse)
                {
                    foreach (ChannelPresenter_Sequence cp in modifyChannels)
                    {
                        if (cp.Channel is FusionChannel fc)
                        {
                            double len = e.EndIndex - start;
                            // Moves the start offset by the drag distance in samples, e.g. len 2.0
                            // at spacing 0.5 adds 4; no rounding is applied here.
                            fc.StartOffset += len / fc.IndexSpacing;
                        }
                    }
                }
                else if (e.ModifyPoint.Interaction == Interactions.ModifySelection)
                {
                    foreach (ChannelPresenter_Sequence cp in canTransformChannels)
                    {
                        // ContainsKey skips channels that were not present when the snapshot was
                        // taken at drag start.
                        if (cp.Channel is FusionChannel fc && ModifySelectedRanges.ContainsKey(cp))
                        {
                            Range<int> range = ModifySelectedRanges[cp];
                            if (range != null)
                            {
                                // Measured from the event's own StartIndex against the snapshot,
                                // not incrementally, so each call recomputes the full move, e.g.
                                // start 5, end 7, spacing 0.5 and range.Min 40 give a new minimum
                                // of 44 while the maximum stays put.
                                double shift = (e.EndIndex - e.StartIndex) / fc.IndexSpacing;
                                cp.MoveSelection((int)(range.Min + shift), range.Max);
                            }
                        }
                    }
                }
                else if (e.ModifyPoint.Interaction == Interactions.ModifyAddOffset)
                {
                    foreach (ChannelPresenter_Sequence cp in canTransformChannels)
                    {
                        if (cp.Channel is FusionChannel fc && ModifySelectedRanges.ContainsKey(cp))
                        {
                            Range<int> range = ModifySelectedRanges[cp];
                            if (range != null)
                            {
                                double shift = (e.EndIndex - e.StartIndex) / fc.IndexSpacing;
                                // Same shift computation as the selection case, but here only the
                                // range maximum moves and the minimum stays at its snapshot value.
                                cp.MoveSelection(range.Min, (int)(range.Max + shift));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported through Errorhandler and the update counts as failed, so
                // callers do not advance UpdateEndIndex.
                Errorhandler(ex);
                return false;
            }
            return true;
        }

        private void Canvas_MoveXAxisRange(object sender, MoveAxisRangeEventArgs e)
        {
            if (Chart != null)
            {
                // The move is a fraction of the display width truncated to long; Backward adds it
                // to the chart start, Forward subtracts it, and any other direction changes
                // nothing.
                long newPos = (long)(Chart.DisplayWidth * e.MoveStart);
                if (e.Direction == MoveAxisRangeEventArgs.MoveDirection.Backward)
                {
                    Chart.PositionAbsolute += newPos;
                }
                else if (e.Direction == MoveAxisRangeEventArgs.MoveDirection.Forward)
                {
                    Chart.PositionAbsolute -= newPos;
                }
            }
        }


        private void Canvas_MoveTransform(object sender, TransformMouseEventArgs e)
        {
            // The four transform handlers share one routing: in each axis group the first sequence
            // channel owning the event's graph receives the call.
            foreach (AxisGroupPresenter axisgroup in axisGroups)
            {
                var selectedChannel = axisgroup.ChannelPresenters.OfType<ChannelPresenter_Sequence>()
                                    .FirstOrDefault(x => x.GetGraphs().Contains(e.Graph));
                if (selectedChannel != null)
                {
                    selectedChannel.MoveTransform(e);
                }
            }
        }

        private void Canvas_StartTransform(object sender, TransformMouseEventArgs e)
        {
            foreach (AxisGroupPresenter axisgroup in axisGroups)
            {
                var selectedChannel = axisgroup.ChannelPresenters.OfType<ChannelPresenter_Sequence>()
                                    .FirstOrDefault(x => x.GetGraphs().Contains(e.Graph));
                if (selectedChannel != null)
                {
                    selectedChannel.StartTransform(e);
                }
            }
        }


        private void Canvas_StopTransform(object sender, TransformMouseEventArgs e)
        {
            foreach (AxisGroupPresenter axisgroup in axisGroups)
            {
                var selectedChannel = axisgroup.ChannelPresenters.OfType<ChannelPresenter_Sequence>()
                                    .FirstOrDefault(x => x.GetGraphs().Contains(e.Graph));
                if (selectedChannel != null)
                {
                    selectedChannel.StopTransform(e);
                }
            }
        }


        private void Canvas_ApplyTransform(object sender, TransformMouseEventArgs e)
        {
            foreach (AxisGroupPresenter axisgroup in axisGroups)
            {
                var selectedChannel = axisgroup.ChannelPresenters.OfType<ChannelPresenter_Sequence>()
                                    .FirstOrDefault(x => x.GetGraphs().Contains(e.Graph));
                if (selectedChannel != null)
                {
                    selectedChannel.ApplyTransform(e);
                }
            }
        }

        //Reflesh CanTransform of Chart
        private void AxisPresenter_CanTransformChanged(object sender, EventArgs e)
        {
            // Raised by an axis group; recomputes the chart-wide flag from all groups.
            UpdateCanTransform();
        }

        //Reflesh IsModifying of Chart
        private void AxisPresenter_IsModifyingChanged(object sender, EventArgs e)
        {
            // Recomputes the chart-wide flag, which in turn pushes the result to every channel
            // when it changes.
            UpdateIsModifying();
        }

        //Update new added Channel to current modifying mode
        private void AxisPresenter_ChannelAdded(object sender, ChannelPresenter_Sequence e)
        {
            // A channel added later starts in the chart's current modifying state.
            e.IsModifying = IsModifying;
        }

        //Set Fusion Channel Start and End Position as lock positions for ModifyOffset, ModifySelection, ...
        private void AxisPresenter_FindLockPositions(object sender, ModifyBoundsEventArgs e)
        {
            // Only channels not being edited provide lock positions, so the dragged graph never
            // snaps to itself.
            foreach (var cp in axisGroups.SelectMany(x => x.ChannelPresenters).OfType<ChannelPresenter_Sequence>()
                       .Where(x => !x.Modifying))
            {
                // The != false comparisons treat a missing channel, style or enabled value as
                // visible and enabled.
                if (cp.Channel?.Style?.Visible != false && cp.Channel?.Enabled != false)
                {
                    if (cp.Channel is FusionChannel fusionChannel)
                    {
                        switch (e.Interaction)
                        { //Lock Position
                            // Shift-selection and phase drags lock to a channel's last index;
                            // shift-phase and pulse drags lock to its first index and to 0; other
                            // interactions add no positions.
                            case Interactions.ModifyShiftSelection:
                            case Interactions.ModifyPhase:
                                e.LockPositions.Add(fusionChannel.LastIndex);
                                break;
                            case Interactions.ModifyShiftPhase:
                            case Interactions.ModifyPulse:
                                e.LockPositions.Add(fusionChannel.FirstIndex);
                                e.LockPositions.Add(0);
                                break;
                        }
                    }
                }
            }
        }

        private void AxisPresenter_ChannelShapeAdded(object sender, EventArgs e)
        {
            // After any shape is added, every sequence channel brings its shapes to the front
            // again, not only the channel that raised the event.
            foreach (var cp in axisGroups.SelectMany(x => x.ChannelPresenters).OfType<ChannelPresenter_Sequence>())
            {
                cp.BringShapesToFront();
            }
        }

        //Start undo command for modify operation
        private void AxisPresenter_StartModifyUndoCommand(object sender, Interactions e)
        {
            // Uses the same guard as Canvas_ModifyGraphs, so a batch already opened for this drag
            // is reused rather than started twice.
            StartModifyCommand(e);
        }
    }

}
