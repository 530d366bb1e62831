/*
 * Keeps an XY chart's trigger cursor points in step with the chart, its channels and its trigger
 * groups. Each trigger marker gets one cursor point per XY channel presenter, placed by sampling
 * that channel's X and Y acquisitions at the marker's release time. Chart, channel,
 * channel-presenter and acquisition-interpreter events all lead back to adding, removing or
 * re-placing these points. OnChartChanging detaches from the outgoing chart and OnChartChanged
 * attaches to the new one. The display window, from PositionAbsolute to PositionAbsolute +
 * DisplayWidth, is pushed to every trigger group presenter whenever the position or the width
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.Control.Presenter {
    /// <summary>
    /// Cursor bookkeeping lives in each trigger marker presenter's CursorPoints map, from cursor
    /// point to the channel presenter that owns it; the add, refresh and remove methods below all
    /// go through that map.
    /// </summary>
    internal class ChartPresenter_XY : ChartPresenter {
        public ChartPresenter_XY(GraphicLibrary GraphicLib, Action<Exception> DXMemoryError) : base(GraphicLib, DXMemoryError) {

        }
        /// <summary>
        /// Subscribes to the channel's content changes so that interpreters added later are hooked
        /// too, then hooks the interpreters already present; RemovedChannel must undo both or the
        /// channel keeps calling into this presenter.
        /// </summary>
        private void AddedChannel(Channel channel) {
            channel.MemberContentChanged += Channel_MemberContentChanged;
            foreach (var acq in channel.SubMember.OfType<AcquisitionInterpreter>()) {
                AddedAcquisitionInterpreter(acq);
            }
        }

        private void RemovedChannel(Channel channel) {
            channel.MemberContentChanged -= Channel_MemberContentChanged;
            foreach (var acq in channel.SubMember.OfType<AcquisitionInterpreter>()) {
                RemovedAcquisitionInterpreter(acq);
            }
        }

        /// <summary>
        /// Looks up the XY axis group that holds the new presenter and gives it one cursor for
        /// every marker of every trigger group; if no group holds it yet, no cursors are added.
        /// </summary>
        private void AddedChannelPresenter(ChannelPresenter_XY channelPresenter) {
            var agPresenter = axisGroups.OfType<AxisGroupPresenter_XY>().FirstOrDefault(x => x.ChannelPresenters.Contains(channelPresenter));
            if (agPresenter != null) {
                //add cursors                
                foreach (var triggerCursor in triggerGroups.SelectMany(x => x.Marker.Values)) {
                    AddTriggerCursor(triggerCursor, agPresenter, channelPresenter);
                }
            }
        }

        /// <summary>
        /// The owning group is passed in because the presenter has already left its group's
        /// collection, so it can't be found by containment as AddedChannelPresenter does.
        /// </summary>
        private void RemovedChannelPresenter(AxisGroupPresenter_XY parentAxisGroupPresenter, ChannelPresenter_XY channelPresenter) {

            if (parentAxisGroupPresenter != null) {
                //remove cursors                  
                foreach (var triggerCursor in triggerGroups.SelectMany(x => x.Marker.Values)) {
                    RemoveTriggerCursor(triggerCursor, parentAxisGroupPresenter, channelPresenter);
                }
            }
        }

        /// <summary>
        /// Re-places every cursor point whose owning channel presenter shows this channel, sampling
        /// at the release time of the marker that owns the point; only point properties change, so
        /// the maps being walked stay intact.
        /// </summary>
        private void RefreshedChannel(Channel channel) {
            foreach (var triggerGroup in triggerGroups) {
                foreach (var marker in triggerGroup.Marker.Values) {
                    foreach (var cursorPoint in marker.CursorPoints.Where(x => x.Value.Channel == channel).Select(x => x.Key)) {
                        RefreshChannelValues(marker.TriggerReleaseInfo.ReleaseTime, channel, cursorPoint);
                    }
                }
            }
        }

        /// <summary>
        /// All five interpreter changes go to one handler, because any of them can change the
        /// values a cursor point shows; RemovedAcquisitionInterpreter must detach the same five.
        /// </summary>
        private void AddedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter) {
            acquisitionInterpreter.AcquisitionChanged += AcquisitionInterpreter_PropertyChanged;
            acquisitionInterpreter.OffsetChanged += AcquisitionInterpreter_PropertyChanged;
            acquisitionInterpreter.ScaleFactorChanged += AcquisitionInterpreter_PropertyChanged;
            acquisitionInterpreter.ResultingUnitChanged += AcquisitionInterpreter_PropertyChanged;
            acquisitionInterpreter.BitMaskChanged += AcquisitionInterpreter_PropertyChanged;
        }

        private void RemovedAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter) {
            acquisitionInterpreter.AcquisitionChanged -= AcquisitionInterpreter_PropertyChanged;
            acquisitionInterpreter.OffsetChanged -= AcquisitionInterpreter_PropertyChanged;
            acquisitionInterpreter.ScaleFactorChanged -= AcquisitionInterpreter_PropertyChanged;
            acquisitionInterpreter.ResultingUnitChanged -= AcquisitionInterpreter_PropertyChanged;
            acquisitionInterpreter.BitMaskChanged -= AcquisitionInterpreter_PropertyChanged;
        }

        /// <summary>
        /// Uses the first interpreter with X usage and the first with Y usage; both need an
        /// acquisition. A missing sample at the timestamp falls back to a boxed 0 as the raw value.
        /// Positions are written only when both TryCalcValue calls succeed, so otherwise the point
        /// keeps its previous position.
        /// </summary>
        private void RefreshChannelValues(long timeStamp, Channel channel, CursorPoint cursorPoint) {

            var xAxis = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.X);
            var yAxis = channel.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.Y);
            if (xAxis != null && xAxis.Acquisition != null && yAxis != null && yAxis.Acquisition != null) {
                var xData = Chart.GetAcquisitionData(timeStamp, xAxis.Acquisition);
                object xPosition = xData != null ? xData.Item2 : (object)0;
                var yData = Chart.GetAcquisitionData(timeStamp, yAxis.Acquisition);
                object yPosition = yData != null ? yData.Item2 : (object)0;

                if (xAxis.TryCalcValue(xPosition, out var x) && yAxis.TryCalcValue(yPosition, out var y)) {
                    cursorPoint.XPosition = x;
                    cursorPoint.YPosition = y;
                }
            }
        }

        /// <summary>
        /// Walks a copy of axisGroups, so the set being enumerated stays fixed while cursors are
        /// added; each XY channel presenter of each group gets its own cursor for this marker.
        /// </summary>
        private void AddTriggerCursor(TriggerMarkerPresenter triggerMarkerPresenter) {
            var copy = axisGroups.ToArray();
            foreach (AxisGroupPresenter_XY axisGroupPresenter in copy) {
                foreach (var channelPresenter in axisGroupPresenter.ChannelPresenters.OfType<ChannelPresenter_XY>()) {
                    AddTriggerCursor(triggerMarkerPresenter, axisGroupPresenter, channelPresenter);
                }
            }
        }

        /// <summary>
        /// Builds the cursor on the group's X and Y single charting axes and does nothing if either
        /// axis or its charting axis is missing. The marker is filled when the release is
        /// highlighted and is only a circle otherwise. The point is placed before it is registered
        /// with the marker, which links it to the channel presenter for later refreshes and
        /// removal, and before it is added to the chart.
        /// </summary>
        private void AddTriggerCursor(TriggerMarkerPresenter triggerMarkerPresenter, AxisGroupPresenter_XY axisGroupPresenter, ChannelPresenter channelPresenter) {
            if (triggerMarkerPresenter != null && axisGroupPresenter != null && channelPresenter != null) {
                var xAxis = axisGroupPresenter.AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>().FirstOrDefault(x => x.Axis.Orientation == AxisOrientation.X);
                var yAxis = axisGroupPresenter.AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>().FirstOrDefault(x => x.Axis.Orientation == AxisOrientation.Y);
                if (xAxis != null && yAxis != null && xAxis.ChartingAxis != null && yAxis.ChartingAxis != null) {
                    var cursorPoint = new TwinCAT.Scope2.Charting.ChartingBase.CursorPoint(xAxis.ChartingAxis, yAxis.ChartingAxis) {
                        LineWidth = 2,
                        Color = triggerMarkerPresenter.TriggerReleaseInfo.DisplayColor,
                        MarkerType = triggerMarkerPresenter.TriggerReleaseInfo.Highlight ? TwinCAT.Scope2.Charting.ChartingBase.MarkerType.Circle | TwinCAT.Scope2.Charting.ChartingBase.MarkerType.Fill : TwinCAT.Scope2.Charting.ChartingBase.MarkerType.Circle,
                    };
                    RefreshChannelValues(triggerMarkerPresenter.TriggerReleaseInfo.ReleaseTime, channelPresenter.Channel, cursorPoint);
                    triggerMarkerPresenter.AddCursor(cursorPoint, channelPresenter);
                    axisGroupPresenter.Chart.AddCursor(cursorPoint);
                }
            }
        }

        /// <summary>
        /// For each group that has a chart, removes from that chart the marker's points it holds
        /// and collects them. The marker's map is changed only after its enumeration ends, since
        /// removing entries while walking CursorPoints would change the collection being
        /// enumerated.
        /// </summary>
        private void RemoveTriggerCursor(TriggerMarkerPresenter triggerMarkerPresenter) {
            foreach (AxisGroupPresenter_XY axisGroupPresenter in axisGroups) {
                if (axisGroupPresenter.Chart != null) {
                    List<CursorPoint> removedPoints = new List<CursorPoint>();                    
                    foreach (var cursorPoint in triggerMarkerPresenter.CursorPoints) {
                        if (axisGroupPresenter.Chart.GetCursorCollection().Contains(cursorPoint.Key)) {
                            axisGroupPresenter.Chart.RemoveCursor(cursorPoint.Key);
                            removedPoints.Add(cursorPoint.Key);
                        }
                    }
                    foreach (var item in removedPoints) {
                        triggerMarkerPresenter.RemoveCursors(item);                        
                    }
                    removedPoints.Clear();
                }
            }
        }

        /// <summary>
        /// Finds the first point mapped to this channel presenter; AddTriggerCursor makes one per
        /// marker and presenter. The point is removed from chart and marker only if the chart still
        /// holds it.
        /// </summary>
        private void RemoveTriggerCursor(TriggerMarkerPresenter triggerMarkerPresenter, AxisGroupPresenter_XY axisGroupPresenter, ChannelPresenter channelPresenter) {
            if (triggerMarkerPresenter != null && axisGroupPresenter != null && channelPresenter != null && axisGroupPresenter.Chart != null && triggerMarkerPresenter.CursorPoints.Values.Contains(channelPresenter)) {
                var cursorPoint = triggerMarkerPresenter.CursorPoints.FirstOrDefault(x => x.Value == channelPresenter).Key;
                if (cursorPoint != null && axisGroupPresenter.Chart.GetCursorCollection().Contains(cursorPoint)) {
                    axisGroupPresenter.Chart.RemoveCursor(cursorPoint);
                    triggerMarkerPresenter.RemoveCursors(cursorPoint);

                }
            }
        }

        /// <summary>
        /// Both ends are inclusive: with PositionAbsolute 1000 and DisplayWidth 500, timestamps
        /// 1000 and 1500 are inside, while 999 and 1501 are not. Each XY axis group presenter gets
        /// this as its IsInsideDisplay delegate.
        /// </summary>
        private bool IsInsideDisplay(long timestamp) {
            return timestamp >= Chart.PositionAbsolute & !(timestamp > Chart.PositionAbsolute + Chart.DisplayWidth);
        }

        #region Event Handler

        /// <summary>
        /// After the base handling, only members that are Channels themselves are hooked or
        /// unhooked here.
        /// </summary>
        protected override void Chart_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e) {
            base.Chart_SubMemberContentChanged(sender, e);
            //search for new Channels...
            if (e.Added != null) {
                foreach (var mm in e.Added.OfType<Channel>()) {
                    AddedChannel(mm);
                }
            }

            if (e.Removed != null) {
                foreach (var mm in e.Removed.OfType<Channel>()) {
                    RemovedChannel(mm);
                }
            }
        }

        /// <summary>
        /// Works on a copy of triggerGroups and passes on the start and end times that the event
        /// carries.
        /// </summary>
        private void Chart_ChartPositionChanged(object sender, ChartTimePosEventArgs e) {
            var copy = triggerGroups.ToArray();
            foreach (var t in copy) {
                t.SetPosition(e.ChartStartTime, e.ChartEndTime);
            }
        }

        /// <summary>
        /// The window is recomputed from the chart after the base handling, as PositionAbsolute to
        /// PositionAbsolute + DisplayWidth.
        /// </summary>
        protected override void Chart_PositionAbsoluteChanged(object sender, EventArgs e) {
            base.Chart_PositionAbsoluteChanged(sender, e);
            var copy = triggerGroups.ToArray();
            foreach (var t in copy) {
                t.SetPosition(Chart.PositionAbsolute, Chart.PositionAbsolute + Chart.DisplayWidth);
            }
        }

        /// <summary>
        /// Keeps the interpreter subscriptions matching the channel's contents, then refreshes all
        /// of the channel's cursors, because a changed set of interpreters can change which X and Y
        /// interpreters RefreshChannelValues picks.
        /// </summary>
        private void Channel_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e) {
            if (e.Added != null) {
                foreach (var acq in e.Added.OfType<AcquisitionInterpreter>()) {
                    AddedAcquisitionInterpreter(acq);
                }
            }

            if (e.Removed != null) {
                foreach (var mm in e.Removed.OfType<AcquisitionInterpreter>()) {
                    RemovedAcquisitionInterpreter(mm);
                }
            }

            if (sender is Channel channel) {
                RefreshedChannel(channel);
            }
        }


        /// <summary>
        /// Items are filtered to ChannelPresenter and then cast to ChannelPresenter_XY by the
        /// foreach. For removed items, the owning group is the one whose ChannelPresenters
        /// collection is the very object that raised the event.
        /// </summary>
        private void ChannelPresenters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.NewItems != null) {
                foreach (ChannelPresenter_XY item in e.NewItems.OfType<ChannelPresenter>()) {
                    AddedChannelPresenter(item);
                }
            }

            if (e.OldItems != null) {
                foreach (ChannelPresenter_XY item in e.OldItems.OfType<ChannelPresenter>()) {
                    var axisGroupPresenter = axisGroups.OfType<AxisGroupPresenter_XY>().FirstOrDefault(x => x.ChannelPresenters == sender);
                    RemovedChannelPresenter(axisGroupPresenter, item);
                }
            }
        }

        /// <summary>
        /// Refreshes every channel, in any axis group of the current chart, that contains the
        /// changed interpreter; nothing happens while no chart is set.
        /// </summary>
        private void AcquisitionInterpreter_PropertyChanged(object sender, EventArgs e) {
            if (sender is AcquisitionInterpreter acquisitionInterpreter && Chart != null) {
                var channel = Chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Channel>())
                    .Where(x => x.Contains(acquisitionInterpreter, false));

                foreach (var item in channel) {
                    RefreshedChannel(item);
                }
            }
        }

        /// <summary>
        /// An added trigger group gets a presenter only if none already wraps it, which avoids
        /// duplicate cursors; the new presenter gets the current window before it is stored.
        /// RemoveAllMarker runs while the handlers are still attached, so any marker-removal
        /// notification it raises still reaches TriggerMarkerContentChanged. Leaving the loop right
        /// after Remove keeps the enumeration from going on over the changed list.
        /// </summary>
        private void Chart_TriggerGroupBindingsChanged(object sender, TriggerGroupContentChangedEventArgs e) {
            if (e.Added != null) {
                var existing = triggerGroups.Find(tgc => tgc.TriggerGroup == e.Added);
                if (existing == null) {
                    TriggerGroupPresenter tg = new TriggerGroupPresenter(e.Added);
                    tg.MarkerContentChanged += TriggerMarkerContentChanged;
                    tg.InvokeEvent += SubConnector_InvokeEvent;
                    tg.Member_Clicked += SubPresenter_Clicked;
                    tg.SetPosition(Chart.PositionAbsolute, Chart.PositionAbsolute + Chart.DisplayWidth);
                    triggerGroups.Add(tg);
                }
            }
            if (e.Removed != null) {
                foreach (var item in triggerGroups) {
                    if (item.TriggerGroup == e.Removed) {
                        item.RemoveAllMarker();
                        item.MarkerContentChanged -= TriggerMarkerContentChanged;
                        item.InvokeEvent -= SubConnector_InvokeEvent;
                        item.Member_Clicked -= SubPresenter_Clicked;
                        item.Dispose();
                        triggerGroups.Remove(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each added marker gets cursors on all XY channel presenters, and each removed marker
        /// loses its cursors in every group.
        /// </summary>
        private void TriggerMarkerContentChanged(object sender, TriggerMarksConntentChangedEventArgs e) {
            foreach (var item in e.Added) {
                AddTriggerCursor(item);
            }
            foreach (var item in e.Removed) {
                RemoveTriggerCursor(item);
            }
        }

        #endregion

        /// <summary>
        /// A width change moves only the end of the window, so the start stays at PositionAbsolute.
        /// </summary>
        protected override void Chart_DisplayWidthChanged(object sender, EventArgs e) {
            base.Chart_DisplayWidthChanged(sender, e);
            var copy = triggerGroups.ToArray();
            foreach (var t in copy) {
                t.SetPosition(Chart.PositionAbsolute, Chart.PositionAbsolute + Chart.DisplayWidth);
            }
        }

        /// <summary>
        /// After the base call, hooks the group's channels. It then watches each matching XY
        /// presenter's channel-presenter collection and adds cursors for the presenters it already
        /// has, so existing trigger markers show on them.
        /// </summary>
        protected override void AddAxisGroup(AxisGroup ag) {
            base.AddAxisGroup(ag);

            foreach (var channel in ag.SubMember.OfType<Channel>()) {
                AddedChannel(channel);
            }

            var agp = axisGroups.OfType<AxisGroupPresenter_XY>().Where(x => x.AxisGroup == ag);
            foreach (var item in agp) {
                item.ChannelPresenters.CollectionChanged += ChannelPresenters_CollectionChanged;
                foreach (var channelPresenter in item.ChannelPresenters.OfType<ChannelPresenter_XY>()) {
                    AddedChannelPresenter(channelPresenter);
                }
            }

        }

        /// <summary>
        /// Creates a trigger group presenter for each trigger group already connected to the new
        /// chart and hands each the current window. It then listens for binding changes and hooks
        /// every channel in every axis group before the chart's position stack is cleared.
        /// </summary>
        protected override void OnChartChanged() {
            base.OnChartChanged();
            if (Chart != null) {
                foreach (var connectedTriggerGroup in Chart.GetConnectedTriggerGroups()) {
                    TriggerGroupPresenter tg = new TriggerGroupPresenter(connectedTriggerGroup);
                    tg.MarkerContentChanged += TriggerMarkerContentChanged;
                    tg.InvokeEvent += SubConnector_InvokeEvent;
                    tg.Member_Clicked += SubPresenter_Clicked;
                    triggerGroups.Add(tg);
                }

                Chart.ChartPositionChanged += Chart_ChartPositionChanged;

                foreach (var item in triggerGroups) {
                    item.SetPosition(Chart.PositionAbsolute, Chart.PositionAbsolute + Chart.DisplayWidth);
                }
                Chart.TriggerGroupBindingsChanged += Chart_TriggerGroupBindingsChanged;
                foreach (var channel in Chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Channel>())) {
                    AddedChannel(channel);
                }
                Chart.ClearPositionStack();
            }

        }

        /// <summary>
        /// Runs while Chart still refers to the outgoing chart, so its events and channels can be
        /// detached before it is replaced.
        /// </summary>
        protected override void OnChartChanging() {
            base.OnChartChanging();
            if (Chart != null) {
                Chart.TriggerGroupBindingsChanged -= Chart_TriggerGroupBindingsChanged;
                Chart.ChartPositionChanged -= Chart_ChartPositionChanged;

                foreach (var channel in Chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Channel>())) {
                    RemovedChannel(channel);
                }
            }
        }

        /// <summary>
        /// The XY presenter gets this class's display-window test and raises MoveMarker into this
        /// presenter; RemoveAxisGroup detaches both again.
        /// </summary>
        protected override AxisGroupPresenter CreateAxisGroupPresenter(AxisGroup ag, long displayWidth, uint resolution, bool v, TwinCAT.Scope2.Charting.ChartingBase.Chart chart, int idx) {
            var agp_XY = new AxisGroupPresenter_XY(ag, chart, displayWidth, resolution, v, idx) { IsInsideDisplay = IsInsideDisplay };
            agp_XY.MoveMarker += MoveMarker;
            return agp_XY;
        }

        /// <summary>
        /// Detaching happens before base.RemoveAxisGroup, while the group's presenter can still be
        /// found in axisGroups.
        /// </summary>
        protected override void RemoveAxisGroup(AxisGroup axisGroup) {
            var agp = axisGroups.OfType<AxisGroupPresenter_XY>().FirstOrDefault(x => x.AxisGroup == axisGroup);

            if (agp != null) {
                agp.IsInsideDisplay -= IsInsideDisplay;
                agp.MoveMarker -= MoveMarker;
                agp.ChannelPresenters.CollectionChanged -= ChannelPresenters_CollectionChanged;
            }
            base.RemoveAxisGroup(axisGroup);
        }

        protected override void RefreshXAchesAfterPanning(ChartCanvasBase canvas, float relativeMoveX) {

            // Each X value axis is shifted by its displayed span times the relative move, with the
            // sign flipped. For example, range 0..10 and relativeMoveX 0.1 give xMove -1, so the
            // range becomes -1..9, or 1..11 when the axis is inverted. Autoscale is switched off
            // so that the manual range is kept.
            var xAxes = axisGroups.SelectMany(x => x.AxisPresenter).OfType<AxisPresenter_ValueAxis>().Where(x => x.Axis.Orientation == AxisOrientation.X);
            foreach (var axis in xAxes) {
                double xMove = axis.ChartingAxis.DisplayRange.Difference * relativeMoveX * -1;

                ValueRange range;
                if (axis.ChartingAxis.Invert) {
                    range = new ValueRange(axis.ChartingAxis.DisplayRange.Min.ExplicitDouble - xMove, axis.ChartingAxis.DisplayRange.Max.ExplicitDouble - xMove);
                }
                else {
                    range = new ValueRange(axis.ChartingAxis.DisplayRange.Min.ExplicitDouble + xMove, axis.ChartingAxis.DisplayRange.Max.ExplicitDouble + xMove);
                }

                axis.ChartingAxis.Autoscale = false;
                axis.ChartingAxis.ManualRange = range;
            }
        }

        /// <summary>
        /// A time marker becomes an axis-pair marker on every XY axis group; all other markers go
        /// to the base handling.
        /// </summary>
        protected override void AddMarker(API.Model.Marker marker) {
            if (marker is API.Model.TimeMarker) {
                foreach (var axisGroup in axisGroups.OfType<AxisGroupPresenter_XY>()) {
                    axisGroup.AddAxisPairMarker(marker);
                }
            }
            else {
                base.AddMarker(marker);
            }
        }

        /// <summary>
        /// An XY-axis marker point is visible only when its time lies in the same inclusive window
        /// that IsInsideDisplay uses; other marker presenters are left unchanged.
        /// </summary>
        protected override void RefreshMarkerVisibility(MarkerPresenter markerPresenter) {
            if (markerPresenter is MarkerPresenter_XYAxis markerPresenter_XYAxis) {
                markerPresenter_XYAxis.VisiblePoint = markerPresenter_XYAxis.Marker.TimePosition >= Chart.PositionAbsolute && !(markerPresenter_XYAxis.Marker.TimePosition > Chart.PositionAbsolute + Chart.DisplayWidth);
            }

        }

        /// <summary>
        /// AutoZoom is switched on after the base parameters are applied, and only when a chart is
        /// passed in.
        /// </summary>
        internal override void SetChartParams(TwinCAT.Scope2.Charting.ChartingBase.Chart CChart) {
            base.SetChartParams(CChart);
            if (CChart != null) {
                CChart.AutoZoom = true;
            }
        }
    }
}
