/*
 * Shows an axis group as a 3D chart: axes, channel graphs, time markers and trigger cursors are
 * mirrored onto an I3DCanvas as the group's members change. The canvas and the group feed one
 * another: canvas events drive clicks, drag and drop and the context menu, while group and
 * marker-container content events add or remove sub-presenters. A channel's graph goes onto the
 * canvas only once an X, a Y and a Z axis presenter all exist. Until then the channel presenter
 * just waits in the list, and AddAllChannels places it when the last axis arrives. Swapping any
 * one axis removes every graph first and then re-adds them all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using TwinCAT.Scope2.Charting.ChartingBase;
using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;
using Axis = TwinCAT.Measurement.Scope.API.Model.Axis;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    /// <summary>
    /// This presenter contains a 3d graph
    /// </summary>
    internal class AxisGroupPresenter_XYZ : AxisGroupBasePresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisGroupPresenter_XYZ"/> class.
        /// </summary>
        /// <param name="Canvas"></param>
        /// <param name="Group"></param>
        public AxisGroupPresenter_XYZ(I3DCanvas Canvas, AxisGroup Group)
        {
            // The canvas is set before the group so that AddAxis and AddMarker, which do nothing
            // while Canvas is null, can build views when the group's members are added.
            this.Canvas = Canvas;
            AxisGroup = Group;
        }

        /// <summary>
        /// Delegate to collect project markers
        /// </summary>
        /// <param name="timestamp">The time to add the marker</param>
        /// <param name="axisGroup">The target axis (space)</param>
        internal delegate ContextMenuItem DelCollectProjectMarker(long timestamp, AxisGroup axisGroup);
        /// <summary>
        /// Optional callback that builds the "update marker position" context menu item for the
        /// clicked time. A null callback or a null result adds nothing.
        /// </summary>
        internal DelCollectProjectMarker PrepairUpdateMarkerPositionItem;

        /// <summary>
        /// Delegate function to prepair goto project marker context menu items
        /// </summary>
        /// <param name="axisGroup">The target axis group</param>
        internal delegate ContextMenuItem DelCollectGotoProjectMarker(AxisGroup axisGroup);
        /// <summary>
        /// Optional callback that builds the "go to marker" context menu item. A null callback or a
        /// null result adds nothing.
        /// </summary>
        internal DelCollectGotoProjectMarker PrepairGotoMarkerPositionItem;

        /// <summary>
        /// Delegate to collect context menu items
        /// </summary>
        /// <param name="axisGroup">The axis group, that will be added the marker</param>
        /// <param name="timestamp">The timestamp, to be added the marker</param>
        /// <returns>The collected context menu items</returns>
        internal delegate List<ContextMenuItem> DelPrepairAddMarkerItems(AxisGroup axisGroup, long timestamp);
        /// <summary>
        /// Optional callback that builds the list of "add marker" context menu items for the
        /// clicked time. A null list is skipped.
        /// </summary>
        internal DelPrepairAddMarkerItems PrepairAddMarkerItems;

        private I3DCanvas _Canvas;
        /// <summary>
        /// Only the first axis of each orientation gets a presenter. These three must all be set
        /// before any channel graph is placed.
        /// </summary>
        private AxisPresenter_3D _XAxis;
        private AxisPresenter_3D _YAxis;
        private AxisPresenter_3D _ZAxis;
        /// <summary>
        /// Holds a presenter for every channel added, including those whose graphs could not yet be
        /// placed because an axis or the canvas was missing.
        /// </summary>
        private List<ChannelPresenter_3D> ChannelPresenter = new List<ChannelPresenter_3D>();
        /// <summary>
        /// Reference markers made by CreateTriggerCursor. RemoveTriggerCursor removes only cursors
        /// found in this list.
        /// </summary>
        private List<BaseRefMarker> CreatedTriggerMarker = new List<BaseRefMarker>();


        /// <summary>
        /// Gets or sets the canvas
        /// </summary>
        public I3DCanvas Canvas
        {
            get
            {
                return _Canvas;
            }
            set
            {
                // Reassigning the same canvas does nothing, so its handlers are never attached
                // twice.
                if (value != _Canvas)
                {
                    if (_Canvas != null)
                    {
                        // This runs before _Canvas is overwritten, so the handlers are detached
                        // from the old canvas.
                        OnBeforeCanvasChanged();
                    }
                    _Canvas = value;
                    // This runs on a change to null as well. It then attaches nothing, and
                    // SetGroupProperties skips its work.
                    OnCanvasChanged();
                }
            }
        }
        private void OnBeforeCanvasChanged()
        {
            // The Canvas getter still returns the outgoing canvas here, because the setter calls
            // this method before assigning the new value.
            Canvas.MouseClicked -= ChartElement_Clicked;
            Canvas.DragDropCanvas -= Canvas_DragDrop;
            Canvas.DragOverCanvas -= Canvas_DragOver;
            Canvas.AddItemsToContextMenu -= AxisGroupPresenter_XYZ_AddItemsToContextMenu;
        }
        private void OnCanvasChanged()
        {
            if (Canvas != null)
            {
                Canvas.MouseClicked += ChartElement_Clicked;
                Canvas.DragDropCanvas += Canvas_DragDrop;
                Canvas.DragOverCanvas += Canvas_DragOver;
                Canvas.AddItemsToContextMenu += AxisGroupPresenter_XYZ_AddItemsToContextMenu;
            }
            // Copies the group colour onto the newly assigned canvas. Inside the constructor the
            // group is not yet set, so nothing happens at that point.
            SetGroupProperties();
        }

        /// <summary>
        /// Actions before the axis group is changed
        /// </summary>
        protected override void OnBeforeAxisGroupChanged()
        {
            base.OnBeforeAxisGroupChanged();
            // Detaches the colour handler and tears down every member of the outgoing group, so
            // its axes, channels and markers leave the canvas.
            AxisGroup.PropertyChanged -= Group_PropertyChanged;
            RemoveMember(AxisGroup.SubMember);
        }

        /// <summary>
        /// Actions after the axis group is changed
        /// </summary>
        protected override void OnAxisGroupChanged()
        {
            base.OnAxisGroupChanged();
            if (AxisGroup != null)
            {
                AxisGroup.PropertyChanged += Group_PropertyChanged;
                // Builds presenters for the group's current members. After that,
                // AxisGroup_MemberContentChanged keeps them in sync.
                AddMember(AxisGroup.SubMember);
                SetGroupProperties();
            }
        }

        private void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to any property change of the group, whichever property changed, by
            // reapplying the background colour.
            SetGroupProperties();
        }

        private void SetGroupProperties()
        {
            if (AxisGroup != null && Canvas != null)
            {
                // The canvas background takes the group's DisplayColor. This is the only group
                // property pushed to the canvas here.
                Canvas.BackgroundColor = AxisGroup.DisplayColor;
            }
        }

        /// <summary>
        /// Gets the X Axis
        /// </summary>
        protected AxisPresenter_3D XAxis
        {
            get { return _XAxis; }
            set
            {
                // The graphs are removed while the old axis is still in place, because
                // RemoveAllChannels acts only when all three axes are non-null.
                if (value != _XAxis)
                {
                    OnBeforeXAxisChanged();
                }
                _XAxis = value;
                // AddAllChannels runs even when the value did not change. For example, setting
                // XAxis to null removes every graph, and the re-add then does nothing because
                // XAxis is now null.
                OnXAxisChanged();
            }
        }
        private void OnBeforeXAxisChanged()
        {
            // Graphs are bound to the three axis views, so all of them must leave the canvas
            // before any one axis is swapped.
            RemoveAllChannels();
        }
        private void OnXAxisChanged()
        {
            AddAllChannels();
        }

        /// <summary>
        /// Gets the Y Axis
        /// </summary>
        protected AxisPresenter_3D YAxis
        {
            get { return _YAxis; }
            set
            {
                // Same pattern as XAxis: graphs are taken off while the old Y axis still counts as
                // present.
                if (value != _YAxis)
                {
                    OnBeforeYAxisChanged();
                }
                _YAxis = value;
                OnYAxisChanged();
            }
        }

        private void OnBeforeYAxisChanged()
        {
            RemoveAllChannels();
        }
        private void OnYAxisChanged()
        {
            AddAllChannels();
        }

        /// <summary>
        /// Gets the Z Axis
        /// </summary>
        protected AxisPresenter_3D ZAxis
        {
            get { return _ZAxis; }
            set
            {
                // Same pattern as XAxis: graphs are taken off while the old Z axis still counts as
                // present.
                if (value != _ZAxis)
                {
                    OnBeforeZAxisChanged();
                }
                _ZAxis = value;
                OnZAxisChanged();
            }
        }
        private void OnBeforeZAxisChanged()
        {
            RemoveAllChannels();
        }
        private void OnZAxisChanged()
        {
            AddAllChannels();
        }

        /// <summary>
        /// Adds the specified sub members the graph
        /// </summary>
        /// <param name="Added"></param>
        protected virtual void AddMember(IEnumerable<MeasurementMemberBase> Added)
        {
            // Added must not be null, because foreach over null throws. Members that are not an
            // Axis, a Channel or a MarkerContainer are ignored.
            foreach (var member in Added)
            {
                if (member is Axis axis)
                {
                    // Axis has been added
                    AddAxis(axis);
                    continue;
                }
                if (member is Channel channel)
                {
                    // Channel has been added
                    AddChannel(channel);
                    continue;
                }
                if (member is MarkerContainer markerContainer)
                {
                    // Marker has been added
                    AddMarkerContainer(markerContainer);
                    continue;
                }
            }
        }

        /// <summary>
        /// Add the specific axis to the graph
        /// </summary>
        /// <param name="axis">The axis instance</param>
        private void AddAxis(Axis axis)
        {
            // Without a canvas the axis is dropped entirely. It is not picked up later when a
            // canvas is assigned.
            if (Canvas != null) // init axis?
            {
                switch (axis.Orientation)
                {
                    case Scope.API.AxisOrientation.X:
                        // A second X axis in the same group is ignored while the first presenter
                        // exists. Canvas axis index 1 is used for X, 2 for Y and 3 for Z.
                        if (XAxis == null)
                            XAxis = new AxisPresenter_3D(Canvas.CreateAxis(1), axis);
                        break;

                    case Scope.API.AxisOrientation.Y:
                        if (YAxis == null)
                            YAxis = new AxisPresenter_3D(Canvas.CreateAxis(2), axis);
                        break;

                    case Scope.API.AxisOrientation.Z:
                        if (ZAxis == null)
                            ZAxis = new AxisPresenter_3D(Canvas.CreateAxis(3), axis);
                        break;

                    // Orientations other than X, Y and Z are not shown in the 3D view.
                    default: return;
                }
            }
        }

        /// <summary>
        /// Add the specific channel
        /// </summary>
        /// <param name="channel">The channel to add</param>
        protected virtual void AddChannel(Channel channel)
        {
            ChannelPresenter_3D channelPresenter = new ChannelPresenter_3D(channel);
            // The graph is placed right away only when the view, the canvas and all three axes
            // exist. Otherwise it is placed later by AddAllChannels when the last axis arrives.
            if (channelPresenter.ChannelView != null && Canvas != null)
            {
                if (XAxis != null && YAxis != null && ZAxis != null)
                {
                    Canvas.AddGraph(channelPresenter.ChannelView, XAxis.AxisView, YAxis.AxisView, ZAxis.AxisView);
                }
            }
            // These handlers let the channel presenter report clicks and swap its graph on the
            // canvas after it has been added.
            channelPresenter.Member_Clicked += SubPresenter_Clicked;
            channelPresenter.AddGraph += ChannelPresenter_AddGraph;
            channelPresenter.RemoveGraph += ChannelPresenter_RemoveGraph;
            ChannelPresenter.Add(channelPresenter);
        }
        private void ChannelPresenter_RemoveGraph(object sender, I3DGraph e)
        {
            // Called when a channel presenter withdraws its graph. This is skipped unless all axes
            // exist, since only then could the graph have been placed.
            if (Canvas != null && XAxis != null && YAxis != null && ZAxis != null)
            {
                // Remove Graph
                Canvas.RemoveGraph(e);
            }
        }
        /// <summary>
        /// Called when a channel presenter supplies a new graph. The graph is placed only if the
        /// canvas and all three axes exist.
        /// </summary>
        private void ChannelPresenter_AddGraph(object sender, I3DGraph e)
        {
            if (Canvas != null)
            {
                if (XAxis != null && YAxis != null && ZAxis != null)
                {
                    // Add Graph
                    Canvas.AddGraph(e, XAxis.AxisView, YAxis.AxisView, ZAxis.AxisView);
                }
            }
            // The channel's data is refreshed even when the graph could not be placed.
            if (sender is ChannelPresenter_3D channel)
            {
                // Reset triggered data
                RaiseRefreshChannelData(channel.ChannelModel);
            }
        }

        /// <summary>
        /// Remove specific sub memebers from the displayed graph
        /// </summary>
        /// <param name="Removed"></param>
        protected virtual void RemoveMember(IEnumerable<MeasurementMemberBase> Removed)
        {
            // Removed must not be null, because foreach over null throws. This dispatches by type
            // in the same way as AddMember.
            foreach (var member in Removed)
            {
                if (member is Axis axis)
                {
                    // Axis has been removed
                    RemoveAxis(axis);
                    continue;
                }
                if (member is Channel channel)
                {
                    // Channel has been removed
                    RemoveChannel(channel);
                    continue;
                }
                if (member is MarkerContainer markerContainer)
                {
                    // Marker has been removed
                    RemoveMarkerContainer(markerContainer);
                    continue;
                }
            }
        }

        /// <summary>
        /// Remove the specified channel
        /// </summary>
        /// <param name="channel">The channel to remove</param>
        protected virtual void RemoveChannel(Channel channel)
        {
            // Matches by model reference. Only the first matching presenter is removed, and an
            // unknown channel does nothing.
            var chPresenter = ChannelPresenter.FirstOrDefault(x => x.ChannelModel == channel);
            if (chPresenter != null)
            {
                if (chPresenter.ChannelView != null)
                {
                    // Remove graph Model
                    Canvas.RemoveGraph(chPresenter.ChannelView);
                }
                // The handlers are detached before disposal so the disposed presenter no longer
                // calls back into this presenter.
                chPresenter.AddGraph -= ChannelPresenter_AddGraph;
                chPresenter.RemoveGraph -= ChannelPresenter_RemoveGraph;
                chPresenter.Member_Clicked -= SubPresenter_Clicked;
                chPresenter.Dispose();
                ChannelPresenter.Remove(chPresenter);
            }
        }

        /// <summary>
        /// Remove the specified axis
        /// </summary>
        /// <param name="axis">The axis to remove</param>
        protected virtual void RemoveAxis(Axis axis)
        {
            switch (axis.Orientation)
            {
                case Scope.API.AxisOrientation.X:
                    // The presenter is cleared only when it wraps this exact axis. An axis of the
                    // same orientation that AddAxis skipped leaves the current one untouched.
                    if (XAxis != null && XAxis.AxisModel == axis)
                    {
                        // Through the XAxis setter, this removes every channel graph. They stay
                        // off the canvas until another X axis is added.
                        XAxis = null;
                    }
                    break;

                case Scope.API.AxisOrientation.Y:
                    if (YAxis != null && YAxis.AxisModel == axis)
                    {
                        YAxis = null;
                    }
                    break;

                case Scope.API.AxisOrientation.Z:
                    if (ZAxis != null && ZAxis.AxisModel == axis)
                    {
                        ZAxis = null;
                    }
                    break;

                default: return;
            }
        }

        private void AddAllChannels()
        {
            // Does nothing unless the canvas and all three axes exist. Channels without a view are
            // skipped.
            if (Canvas != null && XAxis != null && YAxis != null && ZAxis != null)
            {
                foreach (var ch in ChannelPresenter)
                {
                    if (ch.ChannelView != null)
                    {
                        Canvas.AddGraph(ch.ChannelView, XAxis.AxisView, YAxis.AxisView, ZAxis.AxisView);
                    }
                }
            }
        }
        private void RemoveAllChannels()
        {
            // Needs the same four objects as AddAllChannels, because graphs are placed on the
            // canvas only when all of them are present.
            if (Canvas != null && XAxis != null && YAxis != null && ZAxis != null)
            {
                foreach (var channel in ChannelPresenter)
                {
                    if (channel.ChannelView != null)
                    {
                        Canvas.RemoveGraph(channel.ChannelView);
                    }
                }
            }
        }

        private void AddMarkerContainer(MarkerContainer markerContainer)
        {
            if (markerContainer != null) // init marker container?
            {
                // The container is subscribed before its current markers are added, so later
                // additions and removals are tracked too.
                markerContainer.MemberContentChanged += MarkerContainer_MemberContentChanged;
                // Only TimeMarker members are taken from the initial content. The change handler,
                // by contrast, accepts any Marker.
                foreach (var marker in markerContainer.SubMember.OfType<TimeMarker>())
                {
                    AddMarker(marker);
                }
            }
        }

        private void RemoveMarkerContainer(MarkerContainer markerContainer)
        {
            if (markerContainer != null)
            {
                // Markers are removed before the handler is detached, and only TimeMarker members
                // are handled here.
                foreach (var marker in markerContainer.SubMember.OfType<TimeMarker>())
                {
                    RemoveMarker(marker);
                }
                markerContainer.MemberContentChanged -= MarkerContainer_MemberContentChanged;
            }
        }

        private void MarkerContainer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Added and Removed may each be null, and are checked here before looping.
            if (e.Added != null)
            {
                foreach (var added in e.Added)
                {
                    if (added is Marker marker)
                    {
                        AddMarker(marker);
                    }
                }
            }
            if (e.Removed != null)
            {
                foreach (var removed in e.Removed)
                {
                    if (removed is Marker marker)
                    {
                        RemoveMarker(marker);
                    }
                }
            }
        }

        /// <summary>
        /// Add a marker to the graph
        /// </summary>
        /// <param name="marker">The marker to add</param>
        internal void AddMarker(Marker marker)
        {
            // Without a canvas the marker is not shown and is not recorded, so a later canvas will
            // not show it.
            if (Canvas != null)
            {
                // The base Markers collection prevents a second presenter for a marker that is
                // already shown.
                if (Markers.Any(x => x.Marker == marker))
                {
                    // Marker already exist
                    return;
                }
                // Create marker presenter
                var markerPresenter = new MarkerPresenter_XYZAxis(marker);
                markerPresenter.Member_Clicked += SubPresenter_Clicked;
                // A presenter without a charting marker is still registered, so clicks and later
                // removal stay consistent.
                if (markerPresenter.ChartingMarker != null && Canvas != null)
                {
                    // Add the charting marker to the canvas
                    Canvas.AddMarker(markerPresenter.ChartingMarker);
                }
                AddMarkerPresenter(markerPresenter);
            }
        }

        /// <summary>
        /// Remove the specified marker from the graph
        /// </summary>
        /// <param name="marker">The marker to remove</param>
        internal void RemoveMarker(Marker marker)
        {
            // ToArray snapshots the matches, because RemoveMarkerPresenter changes Markers while
            // the loop runs. Every presenter for this marker is removed.
            foreach (MarkerPresenter_XYZAxis markerPresenter in Markers.Where(x => x.Marker == marker).ToArray())
            {
                if (markerPresenter.ChartingMarker != null && Canvas != null)
                {
                    // Remove marker from canvas
                    Canvas.RemoveMarker(markerPresenter.ChartingMarker);
                }
                markerPresenter.Member_Clicked -= SubPresenter_Clicked;
                RemoveMarkerPresenter(markerPresenter);
                // The click handler is detached and the presenter is taken out of Markers before
                // it is disposed.
                markerPresenter.Dispose();
            }
        }

        /// <summary>
        /// Create a trigger cursor
        /// </summary>
        /// <param name="triggerMarkerPresenter">Target trigger marker presenter</param>
        internal IReferenceMarker CreateTriggerCursor(TriggerMarkerPresenter triggerMarkerPresenter)
        {
            // ReferencedIndex is set to the trigger's release time, so the cursor is placed by
            // that value rather than by a stored point.
            BaseRefMarker RefMarker = new BaseRefMarker()
            {
                // Non time carried by information
                MarkerColor = triggerMarkerPresenter.TriggerReleaseInfo.DisplayColor,
                LineWidth = 2,
                PointSize = 5,
                ReferencedIndex = triggerMarkerPresenter.TriggerReleaseInfo.ReleaseTime,
                Visible = true,
                VisibleMarkerParts = MarkerParts.Symbol, // Add this marker as invisible main marker part
                LineStyle = System.Drawing.Drawing2D.DashStyle.Dash
            };

            // Highlight as last marker part
            RefMarker.VisibleMarkerParts = triggerMarkerPresenter.TriggerReleaseInfo.Highlight ? (MarkerParts.Line | MarkerParts.Highlight) : MarkerParts.Symbol;
            // Keep track of created marker
            CreatedTriggerMarker.Add(RefMarker);
            // Add the marker to the canvas
            Canvas.AddMarker(RefMarker);
            // Add the cursor to the cursor list of the trigger marker
            triggerMarkerPresenter.AddCursor(RefMarker);
            return RefMarker;
        }

        /// <summary>
        /// Remove the specified trigger cursor
        /// </summary>
        /// <param name="triggerMarkerPresenter">Target trigger marker presenter</param>
        internal void RemoveTriggerCursor(TriggerMarkerPresenter triggerMarkerPresenter)
        {
            // Cursors are first gathered in this list, because removing them from Cursors3D during
            // the first loop would change the collection being enumerated.
            List<IReferenceMarker> Remove = new List<IReferenceMarker>();
            // Only BaseRefMarker cursors made by this presenter are removed. For example, with
            // three cursors of which two came from CreateTriggerCursor, those two leave the canvas
            // and the list, and the third stays.
            foreach (var cur in triggerMarkerPresenter.Cursors3D.OfType<BaseRefMarker>())
            {
                if (CreatedTriggerMarker.Contains(cur))
                {
                    // Marker was created by framework
                    Canvas.RemoveMarker(cur);
                    CreatedTriggerMarker.Remove(cur);
                    Remove.Add(cur);
                }
            }
            foreach (var rm in Remove)
            {
                // Remove cursor from marker cursor list
                triggerMarkerPresenter.RemoveCursors(rm);
            }
        }

        /// <summary>
        /// Remove all records from the graph
        /// </summary>
        public virtual void ClearDisplay()
        {
            // Clears each channel's recorded data. Axes and markers stay as they are.
            foreach (var channel in ChannelPresenter)
            {
                channel.ClearDisplay();
            }
        }

        /// <summary>
        /// Rescale all contained axis based on recorded raw data of recorded channel
        /// </summary>
        public virtual void Rescale()
        {
            // Missing axes are skipped. Each axis presenter computes its own new range.
            XAxis?.Rescale();
            YAxis?.Rescale();
            ZAxis?.Rescale();
        }

        /// <summary>
        /// If the axis group's member changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Information about the members that are added or removed.</param>
        protected override void AxisGroup_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // New members are added before removed ones are torn down. Neither list is checked for
            // null here.
            base.AxisGroup_MemberContentChanged(sender, e);
            AddMember(e.Added);
            RemoveMember(e.Removed);
        }
        #region NotifyEvents

        private void Canvas_DragOver(object sender, Scope2.Charting.ChartingBase.HandledDragDropEventArgs e)
        {
            DragOver(e);
        }

        private void Canvas_DragDrop(object sender, Scope2.Charting.ChartingBase.HandledDragDropEventArgs e)
        {
            DragDrop(e);
        }

        private void AxisGroupPresenter_XYZ_AddItemsToContextMenu(object sender, EventArgs e)
        {
            // Other event argument types add nothing to the menu.
            if (e is ContextMenuEventArgs contextMenuEventArgs)
            {
                if (PrepairAddMarkerItems != null)
                {
                    // The menu order is fixed: the add-marker items first, then the
                    // update-position item, then the go-to item. Note that the update-position
                    // callback takes the time first and the group second.
                    var items = PrepairAddMarkerItems.Invoke(this.AxisGroup, contextMenuEventArgs.Time);
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            contextMenuEventArgs.MenuContextItems.Add(item);
                        }
                    }
                }
                if (PrepairUpdateMarkerPositionItem != null)
                {
                    var item = PrepairUpdateMarkerPositionItem.Invoke(contextMenuEventArgs.Time, this.AxisGroup);
                    if (item != null)
                    {
                        contextMenuEventArgs.MenuContextItems.Add(item);
                    }
                }
                if (PrepairGotoMarkerPositionItem != null)
                {
                    var item = PrepairGotoMarkerPositionItem.Invoke(this.AxisGroup);
                    if (item != null)
                    {
                        contextMenuEventArgs.MenuContextItems.Add(item);
                    }
                }
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // A second call returns at once.
            if (disposed)
                return;
            if (disposing)
            {
                // Clearing these through their setters detaches the group handlers and members,
                // and the canvas handlers. Clearing the canvas calls OnBeforeCanvasChanged on the
                // old canvas.
                AxisGroup = null;
                Canvas = null;
            }
            // When called from the finalizer, nothing else is touched. Only the flag is set.
            disposed = true;
        }
        ~AxisGroupPresenter_XYZ()
        {
            // The finalizer passes false, so managed objects such as the canvas and group are left
            // alone.
            Dispose(false);
        }
    }
}
