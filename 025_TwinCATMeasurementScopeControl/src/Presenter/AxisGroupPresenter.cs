/*
 * Keeps a chart's axis, channel, marker, comment and shape presenters in step with one axis group
 * of the measurement model. When a group is assigned, RefreshCharting creates presenters for any
 * axes, channels, linked comments and markers that lack one. The model's change events then add or
 * remove presenters as members come and go, and before the group is replaced, everything built for
 * the old group is unhooked and removed. Display width, resolution, time-axis visibility and
 * auto-invoke settings are pushed down to the child presenters whenever they change. Subclasses
 * supply the concrete axis and channel presenters and the image handling.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Model;

using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartControlLib_DX;
using TwinCAT.Scope2.Charting.ChartControlLib_GDI;
using TwinCAT.Measurement.Scope.API;


namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal abstract class AxisGroupPresenter : AxisGroupBasePresenter
    {
        /// <summary>
        /// Index handed in by the constructor and kept for the lifetime of the presenter;
        /// subclasses can read it.
        /// </summary>
        protected readonly int AxisIndex;
        /// <summary>
        /// Child presenters, at most one per model channel or axis as RefreshCharting checks before
        /// adding. Dispose empties and nulls both lists, so nothing may use them after disposal.
        /// </summary>
        internal ObservableCollection<ChannelPresenter> ChannelPresenters;
        internal List<AxisPresenter> AxisPresenter;
        internal List<ShapePresenter> ShapePresenters;

        /// <summary>
        /// Factory hooks supplied by subclasses. AddAxis and CreateChannelPresenter may return
        /// null, and every caller here skips a null result without wiring events.
        /// </summary>
        protected abstract AxisPresenter AddAxis(TwinCAT.Measurement.Scope.API.Model.Axis axis);
        protected abstract ChannelPresenter CreateChannelPresenter(TwinCAT.Measurement.Scope.API.Model.Channel channel, long displayWidth, long resolution);
        protected abstract TwinCAT.Scope2.Charting.ChartingBase.Axis CreateAxis(TwinCAT.Measurement.Scope.API.AxisOrientation axisOrientation);

        internal abstract void ClearImage();
        internal abstract void UpdateImage(Bitmap e);

        /// <summary>
        /// The three settings go through their setters while the child lists are still empty, so
        /// their change handlers loop over nothing. AxisGroup is assigned last, once the lists
        /// exist and DisplayWidth and Resolution hold the values new channel presenters are created
        /// with.
        /// </summary>
        internal AxisGroupPresenter(API.Model.AxisGroup axisGroup, long DisplayWidth, long Resolution, bool TimeAxisVisible, int axisIdx)
        {
            AxisIndex = axisIdx;

            ChannelPresenters = new ObservableCollection<ChannelPresenter>();
            AxisPresenter = new List<AxisPresenter>();
            ShapePresenters = new List<ShapePresenter>();

            this.DisplayWidth = DisplayWidth;
            this.Resolution = Resolution;
            this.TimeAxisVisible = TimeAxisVisible;
            this.AxisGroup = axisGroup;
        }

        private bool _TimeAxisVisible;
        public bool TimeAxisVisible
        {
            get { return _TimeAxisVisible; }
            set
            {
                // Child axes are touched only on a real change; assigning the same value does
                // nothing.
                if (_TimeAxisVisible != value)
                {
                    _TimeAxisVisible = value;
                    OnTimeAxisVisibleChanged();
                }
            }
        }

        private void OnTimeAxisVisibleChanged()
        {
            // Copies the group's setting onto every current axis presenter.
            foreach (AxisPresenter cp in AxisPresenter)
            {
                cp.TimeAxisVisible = TimeAxisVisible;
            }
        }

        private long _DisplayWidth;

        internal long DisplayWidth
        {
            get { return _DisplayWidth; }
            set
            {
                if (_DisplayWidth != value)
                {
                    _DisplayWidth = value;
                    OnDisplayWidthChanged();
                }
            }
        }

        /// <summary>
        /// For a time axis, the label format is chosen from the new width. While the scope is
        /// offline, the visible range is also pinned to start at zero; for example, a width of
        /// 10000 gives a manual range of 0 to 10000. Channels then receive the same width.
        /// </summary>
        private void OnDisplayWidthChanged()
        {
            // foreach casts each presenter whose Axis is a TimeAxis to AxisPresenter_TimeAxis, so
            // such presenters must be of that type or the cast throws.
            foreach (AxisPresenter_TimeAxis axisConnector in AxisPresenter.Where(x => x.Axis is API.Model.TimeAxis))
            {
                axisConnector.UpdateLabelFormatType(DisplayWidth);

                if (this.AxisGroup.ScopeState == ScopeViewState.Offline)
                {
                    axisConnector.ChartingAxis.ManualRange = new ValueRange(0, DisplayWidth);
                }
            }

            foreach (ChannelPresenter cp in ChannelPresenters)
            {
                cp.DisplayWidth = DisplayWidth;
            }
        }

        private long _Resolution;
        internal long Resolution
        {
            get { return _Resolution; }
            set
            {
                if (_Resolution != value)
                {
                    _Resolution = value;
                    OnResolutionChanged();
                }
            }
        }

        /// <summary>
        /// Only channel presenters use the resolution; axis presenters are left untouched.
        /// </summary>
        private void OnResolutionChanged()
        {
            foreach (ChannelPresenter cp in ChannelPresenters)
            {
                cp.Resolution = Resolution;
            }
        }

        private Action _OpenCommentWindow;
        public Action OpenCommentWindow
        {
            get { return _OpenCommentWindow; }
            set
            {
                if (_OpenCommentWindow != value)
                {
                    _OpenCommentWindow = value;
                }
            }
        }

        internal event EventHandler<GetStartTimeArgs> GetStartTime;
        public DelIsLiveCharting IsLiveCharting { get; set; }
        internal DelGetCurrentLayerLicense GetCurrentLayerLicense { get; set; }

        internal delegate bool DelIsLiveCharting();
        internal delegate LayerLicenseState DelGetCurrentLayerLicense();

        /// <summary>
        /// Re-raises a channel presenter's start-time request to this group's listeners, passing
        /// the same args on with this group as the sender.
        /// </summary>
        private void Cp_GetStartTime(object sender, GetStartTimeArgs e)
        {
            GetStartTime?.Invoke(this, e);
        }


        /// <summary>
        /// Markers are created only once at least one axis presenter exists, because the charting
        /// marker has to be attached to an axis. RefreshCharting adds axes before markers for this
        /// reason. A marker that already has a single-axis presenter is not added twice.
        /// </summary>
        protected internal virtual void AddMarker(API.Model.Marker marker)
        {
            if (AxisPresenter.Count > 0)
            {
                MarkerPresenter_SingleAxis md = Markers.OfType<MarkerPresenter_SingleAxis>().FirstOrDefault(x => x.Marker == marker);
                if (md == null)
                {
                    md = new MarkerPresenter_SingleAxis(marker)
                    {
                        ShowBandwidth = true
                    };
                    AddSingleAxisMarkerPresenter(md);
                }
            }
        }

        /// <summary>
        /// The charting marker is attached to the matching axes first, and the range and time-base
        /// delegates are set before the position refresh, so both are in place when it runs.
        /// </summary>
        protected internal virtual void AddSingleAxisMarkerPresenter(MarkerPresenter_SingleAxis presenter_SingleAxis)
        {
            this.AddChartingMarker(presenter_SingleAxis);
            
            presenter_SingleAxis.GetDisplayedRange = GetDisplayRange;

            presenter_SingleAxis.IsTimeBasedPosition = GetTimeBaseInfo;

            presenter_SingleAxis.Member_Clicked += SubPresenter_Clicked;
            presenter_SingleAxis.RefreshChartingMarkerPosition();
            this.AddMarkerPresenter(presenter_SingleAxis);
        }

        /// <summary>
        /// Returns the range of the first axis that fits the marker's effective orientation: a Y
        /// axis for a horizontal marker, an X axis for a vertical one. The result is null when no
        /// axis fits.
        /// </summary>
        protected virtual ValueRange GetDisplayRange(MarkerPresenter_SingleAxis markerPresenter)
        {
            foreach (AxisPresenter axisPresenter in AxisPresenter)
            {
                if (axisPresenter.Axis.Orientation == AxisOrientation.Y && markerPresenter.IndeedOrientation == CursorAlignment.Horizontal)
                {
                    return axisPresenter.GetDisplayRange();
                }

                if (axisPresenter.Axis.Orientation == AxisOrientation.X && markerPresenter.IndeedOrientation == CursorAlignment.Vertical)
                {
                    return axisPresenter.GetDisplayRange();
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same axis matching as GetDisplayRange, but from the model marker's Orientation,
        /// and reports whether the matched axis is a time axis. The result is false when no axis
        /// fits.
        /// </summary>
        protected virtual bool GetTimeBaseInfo(API.Model.Marker marker)
        {
            foreach (AxisPresenter axisPresenter in AxisPresenter)
            {
                if (axisPresenter.Axis.Orientation == AxisOrientation.Y
                    && marker.Orientation == CursorAlignment.Horizontal)
                {
                    return axisPresenter.Axis is API.Model.TimeAxis;
                }

                if (axisPresenter.Axis.Orientation == AxisOrientation.X
                    && marker.Orientation == CursorAlignment.Vertical)
                {
                    return axisPresenter.Axis is API.Model.TimeAxis;
                }

            }
            return false;
        }

        /// <summary>
        /// The marker goes onto every axis that fits its orientation, not just the first one, so
        /// with two Y axes a horizontal marker is added to both.
        /// </summary>
        protected internal virtual void AddChartingMarker(MarkerPresenter_SingleAxis markerConnector)
        {
            foreach (AxisPresenter axisPresenter in this.AxisPresenter)
            {
                if (axisPresenter.Axis.Orientation == AxisOrientation.Y
                    && markerConnector.IndeedOrientation == CursorAlignment.Horizontal)
                {
                    axisPresenter.AddChartingMarker(markerConnector.ChartingMarker);
                }
                else if (axisPresenter.Axis.Orientation == AxisOrientation.X
                    && markerConnector.IndeedOrientation == CursorAlignment.Vertical)
                {
                    axisPresenter.AddChartingMarker(markerConnector.ChartingMarker);
                }
            }
        }

        /// <summary>
        /// Comment markers are placed on Y axes only, whatever their orientation.
        /// </summary>
        protected internal virtual void AddChartingMarker(CommentPresenterSingleAxis commentPresenter)
        {
            foreach (AxisPresenter axisPresenter in this.AxisPresenter)
            {
                if (axisPresenter.Axis.Orientation == AxisOrientation.Y)
                {
                    axisPresenter.AddChartingMarker(commentPresenter.ChartingMarker);
                }
            }
        }

        /// <summary>
        /// Does nothing when the shape has no presenter. The
        /// presenter is disposed here, unlike comments and markers.
        /// </summary>
        protected virtual void RemoveShape(ScopeShape scopeShape)
        {
            var shapeConnector = ShapePresenters.FirstOrDefault(x => x.ModelShape == scopeShape);
            if (shapeConnector == null)
            {
                return;
            }
            
            shapeConnector.Dispose();
            ShapePresenters.Remove(shapeConnector);
        }

        /// <summary>
        /// Collects presenters bound to this comment, and any already-disposed presenters as well,
        /// so stale entries are purged in the same call. The removal calls run only after the
        /// enumeration of Comments has finished. The removed presenters are returned and not
        /// disposed here; callers dispose them.
        /// </summary>
        internal virtual List<CommentPresenterBase> RemoveComment(TwinCAT.Measurement.ProjectBase.Comment commentM)
        {
            var connectors = new List<CommentPresenterBase>();

            foreach (CommentPresenterBase con in Comments)
            {
                if (con.Comment == commentM)
                {
                    // Only single-axis comment presenters own a charting marker on the axes that
                    // has to be detached.
                    var sm = con as CommentPresenterSingleAxis;
                    if (sm != null)
                    {
                        this.RemoveChartingMarker(sm);
                    }
                    connectors.Add(con);
                }
                else if (con.Disposed)
                {
                    connectors.Add(con);
                }
            }

            foreach (CommentPresenterBase con in connectors)
            {
                con.Member_Clicked -= SubPresenter_Clicked;
                RemoveCommentPresenter(con);
            }

            return connectors;
        }

        /// <summary>
        /// Works like RemoveComment: matching and already-disposed presenters are collected,
        /// removed after the loop and returned undisposed. Single-axis presenters detach from the
        /// axes, and XY presenters remove their own cursor.
        /// </summary>
        protected internal virtual List<MarkerPresenter> RemoveMarker(TwinCAT.Measurement.Scope.API.Model.Marker marker)
        {
            var connectors = new List<MarkerPresenter>();

            foreach (MarkerPresenter con in Markers)
            {
                if (con.Marker == marker)
                {
                    MarkerPresenter connector = con;
                    if (connector is MarkerPresenter_SingleAxis sp)
                    {
                        this.RemoveChartingMarker(sp);
                    }
                    else if (connector is MarkerPresenter_XYAxis xy)
                    {
                        this.RemoveChartingMarker(xy);
                    }

                    connectors.Add(connector);
                }
                else if (con.Disposed)
                {
                    connectors.Add(con);
                }
            }

            foreach (MarkerPresenter con in connectors)
            {
                con.Member_Clicked -= SubPresenter_Clicked;
                RemoveMarkerPresenter(con);
            }

            return connectors;
        }

        /// <summary>
        /// Detaches the marker from the same axes AddChartingMarker chose, then clears the
        /// delegates that AddSingleAxisMarkerPresenter set.
        /// </summary>
        internal virtual void RemoveChartingMarker(MarkerPresenter_SingleAxis markerConnector)
        {
            foreach (AxisPresenter axisPresenter in this.AxisPresenter)
            {
                if (axisPresenter.Axis.Orientation == AxisOrientation.Y
                    && markerConnector.IndeedOrientation == CursorAlignment.Horizontal)
                {
                    axisPresenter.RemoveChartingMarker(markerConnector.ChartingMarker);
                }
                else if (axisPresenter.Axis.Orientation == AxisOrientation.X
                    && markerConnector.IndeedOrientation == CursorAlignment.Vertical)
                {
                    axisPresenter.RemoveChartingMarker(markerConnector.ChartingMarker);
                }
            }


            markerConnector.GetDisplayedRange -= GetDisplayRange;

            markerConnector.IsTimeBasedPosition -= GetTimeBaseInfo;
        }

        internal virtual void RemoveChartingMarker(CommentPresenterSingleAxis commentPresenter)
        {
            foreach (AxisPresenter axisPresenter in this.AxisPresenter)
            {
                if (axisPresenter.Axis.Orientation == AxisOrientation.Y)
                {
                    axisPresenter.RemoveChartingMarker(commentPresenter.ChartingMarker);
                }
            }
        }

        internal virtual void RemoveChartingMarker(MarkerPresenter_XYAxis markerPresenter)
        {
            markerPresenter.RemoveChartingCursor();
        }

        /// <summary>
        /// Does nothing when the channel has no presenter.
        /// Handlers are unhooked before disposal so the disposed presenter raises nothing into this
        /// group.
        /// </summary>
        protected virtual void RemoveChannel(API.Model.Channel channel)
        {
            var channelConnector = ChannelPresenters.FirstOrDefault(x => x.Channel == channel);
            if (channelConnector == null)
            {
                return;
            }
            
            channelConnector.RefreshChannelData -= Cp_RefreshChannelData;
            channelConnector.InvokeEvent -= SubConnector_InvokeEvent;
            channelConnector.Member_Clicked -= SubPresenter_Clicked;
            channelConnector.GetStartTime -= Cp_GetStartTime;
            
            ChannelPresenters.Remove(channelConnector);
            channelConnector.Dispose();
        }

        /// <summary>
        /// All channel graphs are removed before the axis presenter goes, even when only one axis
        /// is being taken away. Nothing happens when the axis has no presenter.
        /// </summary>
        protected virtual void RemoveAxis(API.Model.Axis axis)
        {
            var axisConnector = AxisPresenter.FirstOrDefault(x => x.Axis == axis);
            
            if (axisConnector != null)
            {
                RemoveAllGraphs();

                axisConnector.Dispose();
                axisConnector.Member_Clicked -= SubPresenter_Clicked;
                axisConnector.DisplayRangeChanged -= NeoAxisConnector_DisplayRangeChanged;
                axisConnector.DragDrop -= Axis_DragDrop;
                axisConnector.DragOver -= Axis_DragOver;
                axisConnector.InvokeEvent -= SubConnector_InvokeEvent;
                AxisPresenter.Remove(axisConnector);
            }
        }

        protected virtual void AddShape(ScopeShape shape)
        {
        }

        /// <summary>
        /// The channel presenter is built with the group's current width and resolution. If the
        /// factory returns null, nothing is wired or stored and null is returned.
        /// </summary>
        protected virtual ChannelPresenter AddChannel(API.Model.Channel channel)
        {
            ChannelPresenter cp = CreateChannelPresenter(channel, DisplayWidth, Resolution);

            if (cp != null)
            {
                cp.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
                cp.InvokeEvent += SubConnector_InvokeEvent;
                cp.Member_Clicked += SubPresenter_Clicked;
                cp.RefreshChannelData += Cp_RefreshChannelData;
                cp.GetStartTime += Cp_GetStartTime;
                ChannelPresenters.Add(cp);
            }

            return cp;
        }

        /// <summary>
        /// Adds presenters only for members that have none, so calling this again after a partial
        /// update fills the gaps without duplicates. Axes come first, because channels, comments
        /// and markers attach to them.
        /// </summary>
        internal virtual void RefreshCharting()
        {
            if (AxisGroup != null)
            {
                foreach (API.Model.Axis axis in AxisGroup.SubMember.OfType<API.Model.Axis>())
                {
                    if (AxisPresenter.Where(x => x.Axis == axis).Count() == 0)
                    {
                        AxisPresenter axisConnector = AddAxis(axis);

                        if (axisConnector != null)
                        {
                            axisConnector.DragDrop += Axis_DragDrop;
                            axisConnector.DragOver += Axis_DragOver;
                            axisConnector.DisplayRangeChanged += NeoAxisConnector_DisplayRangeChanged;

                            // Comments already present when a Y axis appears are attached to it
                            // here, since AddChartingMarker only reached the axes that existed at
                            // the time the comment was added.
                            if (axisConnector.Axis.Orientation == AxisOrientation.Y)
                            {
                                foreach (CommentPresenterSingleAxis cpp in this.Comments.OfType<CommentPresenterSingleAxis>())
                                {
                                    axisConnector.AddChartingMarker(cpp.ChartingMarker);
                                }
                            }
                        }
                    }
                }
                
                foreach (TwinCAT.Measurement.Scope.API.Model.Channel Channel in AxisGroup.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.Channel>())
                {
                    if (ChannelPresenters.Any(x => x.Channel == Channel) == false)
                    {
                        AddChannel(Channel);
                    }
                    // Only linked comments of each channel become comment presenters.
                    foreach (TwinCAT.Measurement.ProjectBase.Comment commentM in Channel.GetSubMember<TwinCAT.Measurement.ProjectBase.Comment>(x => x.IsLinked))
                    {
                        if (this.Comments.Any(x => x.Comment == commentM) == false)
                        {
                            AddComment(commentM);
                        }
                    }
                }

                // Markers sit one level down, inside marker containers of the group.
                foreach (TwinCAT.Measurement.Scope.API.Model.MarkerContainer mc in AxisGroup.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.MarkerContainer>())
                {
                    foreach (TwinCAT.Measurement.Scope.API.Model.Marker marker in mc.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.Marker>())
                    {
                        if (Markers.Any(x => x.Marker == marker) == false)
                        {
                            AddMarker(marker);
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// Scrolls to the marker only when its related axis has a presenter with a single charting
        /// axis; in every other case the call does nothing.
        /// </summary>
        internal virtual void GotoMarkerPosition(TwinCAT.Measurement.Scope.API.Model.Marker marker)
        {
            TwinCAT.Measurement.Scope.API.Model.Axis axis = this.AxisGroup?.GetRelatedAxis(marker);
            var axisConnector = this.AxisPresenter?.FirstOrDefault(x => x.Axis == axis);
            if (axisConnector is AxisPresenter_SingleChartingAxis axisConnector_SingleAxis)
            {
                axisConnector_SingleAxis.GotoPosition(marker.Position);
            }
        }

        protected override void OnAutoInvokeDisplayControlChanged()
        {
            foreach (ChannelPresenter cp in ChannelPresenters)
            {
                cp.AutoInvokeDisplayControl = AutoInvokeDisplayControl;
            }
        }

        /// <summary>
        /// Runs while AxisGroup still refers to the outgoing group. Its events are unhooked first,
        /// so no add or remove arrives halfway through the teardown; then the presenters built for
        /// its axes, channels, markers, linked comments and shapes are removed.
        /// </summary>
        protected override void OnBeforeAxisGroupChanged()
        {
            base.OnBeforeAxisGroupChanged();

            AxisGroup.SubMemberContentChanged -= AxisGroup_SubMemberContentChanged;
            AxisGroup.ProjectStateChanged -= AxisGroup_ProjectStateChanged;

            foreach (API.Model.Axis axis in AxisGroup.SubMember.OfType<API.Model.Axis>())
            {
                RemoveAxis(axis);
            }

            foreach (API.Model.Channel channel in AxisGroup.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.Channel>())
            {
                RemoveChannel(channel);
            }

            List<MarkerPresenter> connectors = new List<MarkerPresenter>();

            // Marker presenters are collected across all containers and disposed together once
            // every one has been removed.
            foreach (API.Model.Marker marker in AxisGroup.GetSubMember<TwinCAT.Measurement.Scope.API.Model.MarkerContainer, TwinCAT.Measurement.Scope.API.Model.Marker>())
            {
                connectors.AddRange(RemoveMarker(marker));
            }
            connectors.DisposeAll();

            foreach (TwinCAT.Measurement.ProjectBase.Comment commentM in AxisGroup.GetSubMember<TwinCAT.Measurement.Scope.API.Model.Channel, TwinCAT.Measurement.ProjectBase.Comment>(x => x.IsLinked))
            {
                RemoveComment(commentM).DisposeAll();
            }

            foreach (ScopeShape shape in AxisGroup.SubMember.OfType<ScopeShape>())
            {
                RemoveShape(shape);
            }
        }

        /// <summary>
        /// Subscribes to the new group, if any, and builds its presenters. RefreshCharting also
        /// runs when AxisGroup is null, in which case it does nothing.
        /// </summary>
        protected override void OnAxisGroupChanged()
        {
            base.OnAxisGroupChanged();

            if (AxisGroup != null)
            {
                AxisGroup.SubMemberContentChanged += AxisGroup_SubMemberContentChanged;
                AxisGroup.ProjectStateChanged += AxisGroup_ProjectStateChanged;
            }
            RefreshCharting();
        }

        /// <summary>
        /// Applies additions and removals of the group's direct members. Unlike RefreshCharting,
        /// additions here do not check for an existing presenter. A new channel offers all its
        /// comments, and AddComment drops the unlinked ones.
        /// </summary>
        protected override void AxisGroup_MemberContentChanged(object sender, ContentChangedArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            base.AxisGroup_MemberContentChanged(sender, e);

            if (AxisGroup != null)
            {
                if (e.Added != null)
                {
                    foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase mi in e.Added)
                    {
                        if (mi is API.Model.Axis)
                        {
                            AxisPresenter connector = AddAxis(mi as API.Model.Axis);

                            if (connector != null)
                            {
                                connector.DragDrop += Axis_DragDrop;
                                connector.DragOver += Axis_DragOver;
                                connector.DisplayRangeChanged += NeoAxisConnector_DisplayRangeChanged;
                            }
                        }
                        else if (mi is TwinCAT.Measurement.Scope.API.Model.Channel channel)
                        {
                            AddChannel(mi as API.Model.Channel);
                            foreach (TwinCAT.Measurement.ProjectBase.Comment comment in channel.GetSubMember<TwinCAT.Measurement.ProjectBase.Comment>())
                            {
                                AddComment(comment);
                            }
                        }
                        else if (mi is TwinCAT.Measurement.Scope.API.Model.MarkerContainer mc)
                        {
                            foreach (TwinCAT.Measurement.Scope.API.Model.Marker marker in mc.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.Marker>())
                            {
                                AddMarker(marker);
                            }
                        }
                        else if (mi is ScopeShape shape)
                        {
                            AddShape(shape);
                        }
                    }
                }

                if (e.Removed != null)
                {
                    // Marker presenters from every removed container are gathered and disposed
                    // once, after the whole removed list has been handled.
                    List<MarkerPresenter> connectors = new List<MarkerPresenter>();

                    foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase mi in e.Removed)
                    {
                        if (mi is API.Model.Axis)
                        {
                            RemoveAxis(mi as API.Model.Axis);
                        }
                        else if (mi is API.Model.Channel channel)
                        {
                            RemoveChannel(mi as API.Model.Channel);
                            foreach (TwinCAT.Measurement.ProjectBase.Comment commentM in channel.GetSubMember<TwinCAT.Measurement.ProjectBase.Comment>(x => x.IsLinked))
                            {
                                RemoveComment(commentM).DisposeAll();
                            }
                        }
                        else if (mi is API.Model.MarkerContainer mc)
                        {
                            foreach (API.Model.Marker marker in mc.SubMember.OfType<API.Model.Marker>())
                            {
                                connectors.AddRange(RemoveMarker(marker));
                            }
                        }
                        else if (mi is API.Model.ScopeShape shape)
                        {
                            RemoveShape(shape);
                        }
                    }

                    connectors.DisposeAll();
                }
            }
        }

        internal void RemoveAllGraphs()
        {
            foreach (ChannelPresenter cp in ChannelPresenters)
            {
                cp.RemoveGraphs();
            }
        }

        internal void ResetAllGraphs()
        {
            foreach (ChannelPresenter cp in ChannelPresenters)
            {
                cp.ResetGraphs();
            }
        }

        /// <summary>
        /// Passes the rescale flag to each channel; axes and markers are left as they are.
        /// </summary>
        internal virtual void ClearDisplay(bool RescaleOnClear = true)
        {
            foreach (ChannelPresenter cp in ChannelPresenters)
            {
                cp.ClearDisplay(RescaleOnClear);
            }
        }

        /// <summary>
        /// Moves each single-axis marker that fits the axis whose range changed, using the same
        /// orientation pairing as GetDisplayRange. The loop runs over a copy, so Markers may change
        /// during the refresh.
        /// </summary>
        protected virtual void NeoAxisConnector_DisplayRangeChanged(object sender, ValueRange e)
        {
            if (sender is AxisPresenter axisConnector)
            {
                foreach (MarkerPresenter_SingleAxis commentConnector in this.Markers.OfType<MarkerPresenter_SingleAxis>().ToArray())
                {
                    if ((axisConnector.Axis.Orientation == AxisOrientation.Y && commentConnector.IndeedOrientation == CursorAlignment.Horizontal)
                        || (axisConnector.Axis.Orientation == AxisOrientation.X && commentConnector.IndeedOrientation == CursorAlignment.Vertical))
                    {
                        commentConnector.RefreshChartingMarkerPosition(e);
                    }
                }
            }
        }
        
        /// <summary>
        /// Handles changes below the group's direct members, such as markers inside a container or
        /// comments inside a channel. An added marker is taken only when the sending container
        /// reports that it holds it; otherwise it falls through to the comment check, which it
        /// fails, so it is ignored.
        /// </summary>
        private void AxisGroup_SubMemberContentChanged(object sender, SubContentChangedEventArgs<TwinCAT.Measurement.ProjectBase.MeasurementMemberContainerBase, TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase mi in e.Added)
                {
                    if (mi is API.Model.Marker marker)
                    {
                        if (sender is MeasurementMemberContainerBase mc && mc.Contains(marker, true))
                        {
                            AddMarker(marker);
                            continue;
                        }
                    }
                    if (mi is TwinCAT.Measurement.ProjectBase.Comment comment)
                    {
                        AddComment(comment);
                    }
                }
            }

            if (e.Removed != null)
            {
                var mPresenter = new List<MarkerPresenter>();
                foreach (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase mi in e.Removed)
                {
                    if (mi is API.Model.Marker marker)
                    {
                        mPresenter.AddRange(RemoveMarker(marker));
                    }
                    else if (mi is TwinCAT.Measurement.ProjectBase.Comment comment && comment.IsLinked)
                    {
                        RemoveComment(comment).DisposeAll();
                    }
                }
                // All marker presenters removed by this event are disposed together.
                mPresenter.DisposeAll();
            }
        }

        /// <summary>
        /// Unlinked comments are ignored, so callers may pass every comment of a channel.
        /// </summary>
        private void AddComment(TwinCAT.Measurement.ProjectBase.Comment comment)
        {
            if (comment.IsLinked == false)
            {
                return;
            }
            CommentPresenterSingleAxis commentPresenter = new CommentPresenterSingleAxis(comment);
            this.AddCommentPresenterSingleAxis(commentPresenter);
        }

        private void AddCommentPresenterSingleAxis(CommentPresenterSingleAxis presenter)
        {
            AddChartingMarker(presenter);
            presenter.Member_Clicked += SubPresenter_Clicked;
            AddCommentPresenter(presenter);
        }

        /// <summary>
        /// Forwards a channel presenter's refresh as a group-level refresh for its channel; the
        /// sender is cast with as, so a sender that is not a model Channel is forwarded as null.
        /// </summary>
        private void Cp_RefreshChannelData(object sender, EventArgs e)
        {
            this.RaiseRefreshChannelData(sender as TwinCAT.Measurement.Scope.API.Model.Channel);
        }

        protected void Axis_DragDrop(object sender, HandledDragDropEventArgs e)
        {
            DragDrop(e);
        }

        protected void Axis_DragOver(object sender, HandledDragDropEventArgs e)
        {
            DragOver(e);
        }

        /// <summary>
        /// Whenever the scope is offline or in configuration, each time axis is set back to 0 to
        /// DisplayWidth. Other states leave the current range alone.
        /// </summary>
        private void AxisGroup_ProjectStateChanged(object sender, EventArgs e)
        {
            if (AxisGroup.ScopeState == ScopeViewState.Offline || AxisGroup.ScopeState == ScopeViewState.Config)
            {
                foreach (AxisPresenter_TimeAxis ac in this.AxisPresenter.Where(x => x.Axis is API.Model.TimeAxis))
                {
                    ac.ChartingAxis.ManualRange = new ValueRange(0, DisplayWidth);
                }
            }
        }

        #region IDisposable Support

        /// <summary>
        /// The disposed flag makes repeated calls do nothing here. AxisGroup is cleared before the
        /// child presenters are disposed and the lists are emptied and nulled.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    AxisGroup = null;

                    foreach (ChannelPresenter cp in ChannelPresenters)
                    {
                        cp.Dispose();
                        cp.InvokeEvent -= SubConnector_InvokeEvent;
                        cp.RefreshChannelData -= Cp_RefreshChannelData;
                    }
                    ChannelPresenters.Clear();
                    ChannelPresenters = null;

                    foreach (AxisPresenter axisConnector in AxisPresenter)
                    {
                        axisConnector.InvokeEvent -= SubConnector_InvokeEvent;
                        axisConnector.Dispose();
                    }
                    AxisPresenter.Clear();
                    AxisPresenter = null;
                }
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }

        ~AxisGroupPresenter()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        #endregion
    }
}
