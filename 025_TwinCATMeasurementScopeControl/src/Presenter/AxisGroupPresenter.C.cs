/*
 * Connects an axis-group model to a charting Chart. It creates chart axes and axis presenters for
 * the group's axes, and puts each channel's and sequence chart layer's graphs into the chart once
 * both an X and a Y charting axis exist. It also keeps the chart's title label, canvas background
 * colour and marker headers in step with the group's settings. Assigning Chart unhooks the old
 * chart's handlers and hooks the new one's, while IsFirstAxisGroup decides whether this presenter
 * handles drag-and-drop and sets the canvas background colour. Handlers attached when channels,
 * markers and layers are added are detached on their removal paths.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using Axis = TwinCAT.Scope2.Charting.ChartingBase.Axis;
    using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;
    using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;

    /// <summary>
    /// Abstract base for chart-backed axis-group presenters; subclasses enable sequence chart
    /// layers by overriding CanUseSequenceChartLayer and fill a layer's graphs by overriding
    /// AddChartLayerGraphs.
    /// </summary>
    internal abstract class AxisGroupPresenter_C : AxisGroupPresenter
    {
        #region Internal

        /// <summary>
        /// Filled by AddChartLayer, with each entry subscribed to its graph events; entries leave
        /// through RemoveChartLayer, or are disposed and cleared in Dispose.
        /// </summary>
        internal ObservableCollection<SequenceChartLayerPresenter> SequenceChartLayers;

        #endregion Internal

        #region Fields

        /// <summary>
        /// Backs CanAddComment, which gates the add-comment item in the chart's context menu.
        /// </summary>
        private bool _CanAddComment;

        private Chart _Chart;

        /// <summary>
        /// When true, this presenter handles the chart's drag-and-drop and sets the canvas
        /// background to the group's display colour.
        /// </summary>
        private bool _IsFirstAxisGroup;

        private bool _MarkerHeaderVisible;

        private bool _CanShowTitle;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Chart is assigned last, so OnChartChanged sees the defaults set above; IsFirstAxisGroup
        /// is still false then, so drag handlers are attached only when it later becomes true.
        /// Setting MarkerHeaderVisible and CanShowTitle to false matches the field defaults and
        /// raises no change handling.
        /// </summary>
        internal AxisGroupPresenter_C(AxisGroup axisGroup, Chart chart, long DisplayWidth, long Resolution, bool TimeAxisVisible, int idx)
            : base(axisGroup, DisplayWidth, Resolution, TimeAxisVisible, idx)
        {
            SequenceChartLayers = new ObservableCollection<SequenceChartLayerPresenter>();
            MarkerHeaderVisible = false;
            CanShowTitle = false;
            Chart = chart;
            CanAddComment = true;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Finds the first single-charting axis presenter whose model is horizontal; null when none
        /// exists, which blocks graph insertion everywhere in this class.
        /// </summary>
        protected Axis XAxis
        {
            get
            {
                return this.AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>().FirstOrDefault(x => x.Axis.Orientation == AxisOrientation.X)?.ChartingAxis;
            }
        }

        /// <summary>
        /// Same lookup as XAxis for the Y orientation; both must be non-null before graphs are
        /// inserted.
        /// </summary>
        protected Axis YAxis
        {
            get
            {
                return this.AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>().FirstOrDefault(x => x.Axis.Orientation == AxisOrientation.Y)?.ChartingAxis;
            }
        }

        /// <summary>
        /// Requires both the subclass opt-in and a Full license; when GetCurrentLayerLicense is
        /// null the comparison is with null, so the result is false.
        /// </summary>
        protected internal virtual bool CanShowSequenceChartLayer
        {
            get
            {
                return CanUseSequenceChartLayer && this.GetCurrentLayerLicense?.Invoke() == LayerLicenseState.Full;
            }
        }

        protected virtual bool CanUseSequenceChartLayer => false;

        /// <summary>
        /// Only stores the flag; it is read each time the context menu is built, so a change
        /// applies to the next menu.
        /// </summary>
        public bool CanAddComment
        {
            get
            {
                return _CanAddComment;
            }
            set
            {
                if (_CanAddComment != value)
                {
                    _CanAddComment = value;
                }
            }
        }

        /// <summary>
        /// On a real change the old chart is unhooked (only if there was one) before the field is
        /// replaced, then OnChartChanged runs even when the new value is null.
        /// </summary>
        public Chart Chart
        {
            get
            {
                return _Chart;
            }
            set
            {
                if (_Chart != value)
                {
                    if (_Chart != null)
                        OnBeforeChartChanged();

                    _Chart = value;

                    OnChartChanged();
                }
            }
        }

        public bool IsFirstAxisGroup
        {
            get
            {
                return _IsFirstAxisGroup;
            }
            set
            {
                if (value != _IsFirstAxisGroup)
                {
                    _IsFirstAxisGroup = value;

                    OnIsFirstAxisGroupChanged();
                }
            }
        }

        /// <summary>
        /// A change re-applies the header type to every single-axis marker presenter.
        /// </summary>
        public bool MarkerHeaderVisible
        {
            get
            {
                return _MarkerHeaderVisible;
            }
            set
            {
                if (_MarkerHeaderVisible != value)
                {
                    _MarkerHeaderVisible = value;
                    OnMarkerHeaderVisibleChanged();
                }
            }
        }

        /// <summary>
        /// A change re-runs the whole title update, since visibility depends on this flag.
        /// </summary>
        public bool CanShowTitle
        {
            get
            {
                return _CanShowTitle;
            }
            set
            {
                if (_CanShowTitle != value)
                {
                    _CanShowTitle = value;
                    OnCanShowTitleChanged();
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs before the field is replaced, so Chart still refers to the old chart; the drag
        /// handlers are removed whether or not this was the first group.
        /// </summary>
        private void OnBeforeChartChanged()
        {
            Chart.DragDrop -= Chart_DragDrop;
            Chart.DragOver -= Chart_DragOver;
            Chart.Canvas.AddItemsToContextMenu -= AddItemsToContextMenu;
        }

        /// <summary>
        /// With a new chart, the outside-canvas marker option is copied from user settings, drag
        /// handlers are attached only for the first group, and the title is refreshed; charting is
        /// refreshed in every case.
        /// </summary>
        private void OnChartChanged()
        {
            if (Chart != null)
            {
                Chart.ShowOutsideCanvasMarker = ScopeUserSettings.Instance.GeneralOptions.ShowOutsideTimeMarker;

                if (IsFirstAxisGroup)
                {
                    Chart.DragDrop += Chart_DragDrop;
                    Chart.DragOver += Chart_DragOver;
                }

                Chart.Canvas.AddItemsToContextMenu += AddItemsToContextMenu;

                UpdateAxisGroupTitle();
            }

            RefreshCharting();
        }

        /// <summary>
        /// Adds items for every channel whose name equals the clicked symbol name, so several
        /// channels with the same name each contribute. The add-comment item needs the richer
        /// DataContextMenuEventArgs, which supplies the clicked time and Y value.
        /// </summary>
        private void AddItemsToContextMenu(object sender, EventArgs e)
        {
            SymbolRelatedContextMenuEventArgs e2 = e as SymbolRelatedContextMenuEventArgs;
            if (e2 != null)
            {
                foreach (var channel in ChannelPresenters)
                {
                    if (channel.Channel.Name == e2.SymbolName)
                    {
                        if (CanAddComment)
                        {
                            DataContextMenuEventArgs e3 = e as DataContextMenuEventArgs;
                            if (e3 != null)
                            {
                                e3.MenuContextItems.Add(new AddCommentContextMenuItem(channel.Channel, e3.Time, e3.YValue, OpenCommentWindow));
                            }
                        }

                        channel.Channel.GetInnerCommands(e2);
                    }
                }
            }
        }

        /// <summary>
        /// Called only on a real change of the flag, so each transition adds or removes the drag
        /// and colour handlers exactly once from here. Becoming first also applies the current
        /// display colour right away.
        /// </summary>
        private void OnIsFirstAxisGroupChanged()
        {
            if (Chart != null)
            {
                if (IsFirstAxisGroup)
                {
                    Chart.DragDrop += Chart_DragDrop;
                    Chart.DragOver += Chart_DragOver;
                }
                else
                {
                    Chart.DragDrop -= Chart_DragDrop;
                    Chart.DragOver -= Chart_DragOver;

                }
            }

            if (AxisGroup != null)
            {
                if (IsFirstAxisGroup)
                {
                    if (Chart != null)
                    {
                        Chart.Canvas.BackColor = AxisGroup.DisplayColor;
                    }
                    AxisGroup.DisplayColorChanged += AxisGroup_DisplayColorChanged;
                }
                else
                {
                    AxisGroup.DisplayColorChanged -= AxisGroup_DisplayColorChanged;
                }
            }
        }

        /// <summary>
        /// The header type is applied immediately; the validating handler then vets later header
        /// changes made on the presenter.
        /// </summary>
        protected internal override void AddSingleAxisMarkerPresenter(MarkerPresenter_SingleAxis presenter_SingleAxis)
        {
            base.AddSingleAxisMarkerPresenter(presenter_SingleAxis);
            RefreshMarkerVisibility(presenter_SingleAxis);
            presenter_SingleAxis.HeaderTypeValidating += Presenter_SingleAxis_HeaderTypeValidating;
        }

        /// <summary>
        /// Handlers are detached from the matching presenters before the base removal, while they
        /// can still be found in Markers.
        /// </summary>
        protected internal override System.Collections.Generic.List<MarkerPresenter> RemoveMarker(Marker marker)
        {
            foreach (var appr in Markers.OfType<MarkerPresenter_SingleAxis>().Where(x => x.Marker == marker))
            {
                appr.HeaderTypeValidating -= Presenter_SingleAxis_HeaderTypeValidating;
            }
            return base.RemoveMarker(marker);
        }

        private void OnMarkerHeaderVisibleChanged()
        {
            foreach (var appr in Markers.OfType<MarkerPresenter_SingleAxis>())
            {
                RefreshMarkerVisibility(appr);
            }
        }

        /// <summary>
        /// Image markers switch between Picture and None, all others between Titel and None;
        /// presenters rejected by ShouldUpdateHeaderType are left untouched.
        /// </summary>
        protected void RefreshMarkerVisibility(MarkerPresenter_SingleAxis markerPresenter)
        {
            if (ShouldUpdateHeaderType(markerPresenter))
            {
                if (markerPresenter.Marker is ImageMarker)
                    markerPresenter.ChartingMarker.HeaderType = IsMarkerTitleVisible(markerPresenter) ? HeaderType.Picture : HeaderType.None;
                else
                    markerPresenter.ChartingMarker.HeaderType = IsMarkerTitleVisible(markerPresenter) ? HeaderType.Titel : HeaderType.None;
            }

        }

        /// <summary>
        /// False when headers are off or the marker's ShowTitle is None; a presenter with no marker
        /// shows its header whenever headers are on.
        /// </summary>
        private bool IsMarkerTitleVisible(MarkerPresenter_SingleAxis markerPresenter)
        {
            if (!MarkerHeaderVisible)
                return false;

            if (markerPresenter?.Marker != null && markerPresenter.Marker.ShowTitle == ShowTitleFrom.None)
                return false;

            return true;
        }

        /// <summary>
        /// Limits updates to vertical markers that the axis group does not contain, checked with
        /// Contains(marker, true).
        /// </summary>
        protected virtual bool ShouldUpdateHeaderType(MarkerPresenter_SingleAxis markerPresenter)
        {
            return markerPresenter.Marker != null
                && !AxisGroup.Contains(markerPresenter.Marker, true)
                && markerPresenter.IndeedOrientation == CursorAlignment.Vertical;
        }

        /// <summary>
        /// For markers outside the group, a change is cancelled when headers are hidden and the new
        /// value is not None. Example: MarkerHeaderVisible false and value Titel gives Cancel true;
        /// value None gives false.
        /// </summary>
        private void Presenter_SingleAxis_HeaderTypeValidating(object sender, ValidatingEventArgs e)
        {
            MarkerPresenter_SingleAxis presenter = sender as MarkerPresenter_SingleAxis;
            if (presenter != null && !AxisGroup.Contains(presenter.Marker, true))
            {
                e.Cancel = MarkerHeaderVisible == false && (HeaderType)e.Value != HeaderType.None;
            }
        }
        private void OnCanShowTitleChanged()
        {
            UpdateAxisGroupTitle();
        }

        /// <summary>
        /// Name, visibility and colour are applied together; each step does nothing without a
        /// chart, a title label and an axis group.
        /// </summary>
        private void UpdateAxisGroupTitle()
        {
            UpdateAxisGroupTitleName();
            _UpdateAxisGroupTitleVisibility();
            UpdateAxisGroupTitleColor();
        }

        /// <summary>
        /// Both conditions must hold: a group ShowTitle other than False with CanShowTitle false
        /// still hides, disables and blanks the label. The label is centred on every call.
        /// </summary>
        private void _UpdateAxisGroupTitleVisibility()
        {
            if (Chart != null && Chart.TitelLabel != null && AxisGroup != null)
            {
                bool showTitle = AxisGroup.ShowTitle != UseTitleFrom.False && CanShowTitle;
                Chart.TitelLabel.ShowText = showTitle;
                Chart.TitelLabel.Visible = showTitle;
                Chart.TitelLabel.Enabled = showTitle;
                Chart.TitelLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            }
        }

        private void UpdateAxisGroupTitleName()
        {
            if (Chart != null && Chart.TitelLabel != null && AxisGroup != null)
            {
                Chart.TitelLabel.Text = AxisGroup.ActualTitle;
            }
        }

        private void UpdateAxisGroupTitleColor()
        {
            if (Chart != null && Chart.TitelLabel != null && AxisGroup != null)
            {
                Chart.TitelLabel.Color = AxisGroup.ForeColor;
            }
        }

        /// <summary>
        /// Removes a graph a channel presenter reports as gone from the chart.
        /// </summary>
        private void ChannelConnector_RemoveGraph(object sender, IGraph e)
        {
            Chart.RemoveGraph(e);
        }

        /// <summary>
        /// A graph reported before both axes exist is not inserted here.
        /// </summary>
        private void ChannelConnector_AddGraph(object sender, IGraph e)
        {
            if (XAxis != null && YAxis != null)
            {
                Chart.InsertGraph(e, XAxis, YAxis);
            }
        }

        #region Chart

        /// <summary>
        /// Returns null without creating anything when the layer may not be shown. Handlers are
        /// attached before ChartLayer is set and before the graphs are built, so graphs the
        /// presenter reports from then on reach the chart.
        /// </summary>
        internal virtual SequenceChartLayerPresenter AddChartLayer(ChartLayer chartLayer)
        {
            if (CanShowSequenceChartLayer)
            {
                var updatePresenter = GetOCLPresenterInstance();

                updatePresenter.AddGraph += SequenceChartLayerPresenter_AddGraph;
                updatePresenter.RemoveGraph += SequenceChartLayerPresenter_RemoveGraph;
                updatePresenter.UpdateGraphs += SequenceChartLayerPresenter_UpdateGraphs;

                updatePresenter.ChartLayer = chartLayer;

                AddChartLayerGraphs(updatePresenter);

                SequenceChartLayers.Add(updatePresenter);


                return updatePresenter;
            }
            return null;
        }

        /// <summary>
        /// Factory hook so subclasses can supply a derived layer presenter.
        /// </summary>
        protected internal virtual SequenceChartLayerPresenter GetOCLPresenterInstance()
        {
            return new SequenceChartLayerPresenter();
        }

        /// <summary>
        /// Empty here; subclasses put a layer's graphs into the chart. It also runs again whenever
        /// a layer raises UpdateGraphs.
        /// </summary>
        internal virtual void AddChartLayerGraphs(SequenceChartLayerPresenter updatePresenter)
        {

        }

        /// <summary>
        /// Matches the layer by ==; an unknown layer is ignored. The presenter is unsubscribed and
        /// taken out of the list before it is disposed.
        /// </summary>
        internal virtual void RemoveChartLayer(ChartLayer chartLayer)
        {
            SequenceChartLayerPresenter presenter = SequenceChartLayers.FirstOrDefault(x => x.ChartLayer== chartLayer);

            if (presenter != null)
            {
                presenter.AddGraph -= SequenceChartLayerPresenter_AddGraph;
                presenter.RemoveGraph -= SequenceChartLayerPresenter_RemoveGraph;
                presenter.UpdateGraphs -= SequenceChartLayerPresenter_UpdateGraphs;
                SequenceChartLayers.Remove(presenter);
                presenter.Dispose();
            }
        }

        /// <summary>
        /// Pushes the same start offset and width to every layer presenter.
        /// </summary>
        internal void UpdateShownTimes(long startOffset, long displayWidth)
        {
            foreach (SequenceChartLayerPresenter sequenceGroup in SequenceChartLayers)
            {
                UpdateShownTimes(sequenceGroup, startOffset, displayWidth);
            }
        }

        /// <summary>
        /// A null layer presenter is skipped.
        /// </summary>
        internal void UpdateShownTimes(SequenceChartLayerPresenter sequenceChartLayer, long startOffset, long displayWidth)
        {
            sequenceChartLayer?.updateTimes(startOffset, displayWidth);
        }

        /// <summary>
        /// Calls UpdateData(false) on every layer presenter.
        /// </summary>
        internal void UpdateSequences()
        {
            foreach (SequenceChartLayerPresenter updatePresenter in SequenceChartLayers)
            {
                updatePresenter.UpdateData(false);
            }
        }

        #endregion Chart

        /// <summary>
        /// Returns null without a chart, before any chart axis is created. The chart axis is
        /// created first, then the model type picks the presenter class, checked in this order:
        /// IndexAxis, TimeAxis, FusionAxis, ValueAxis. An index axis may autoscale only when the
        /// group holds at least one channel. All graphs are reset once both an X and a Y axis
        /// exist.
        /// </summary>
        protected override AxisPresenter AddAxis(TwinCAT.Measurement.Scope.API.Model.Axis axis)
        {
            if (Chart == null)
                return null;

            Axis chartAxis = CreateAxis(axis.Orientation);

            AxisPresenter presenter = null;

            if (axis is IndexAxis indexAxisModel)
            {
                presenter = new AxisPresenter_IndexAxis(indexAxisModel, chartAxis, TimeAxisVisible);

                if (AxisGroup.SubMember.OfType<Channel>().Count() > 0)
                {
                    (presenter as AxisPresenter_IndexAxis).CanAutoscale = true;
                }
            }
            else if (axis is TimeAxis timeAxisModel)
            {
                presenter = new AxisPresenter_TimeAxis(timeAxisModel, chartAxis, TimeAxisVisible);
            }
            else if (axis is FusionAxis fusionAxisModel)
            {
                presenter = new AxisPresenter_FusionAxis(fusionAxisModel, chartAxis, TimeAxisVisible);
            }
            else if (axis is ValueAxis axisModel)
            {
                presenter = new AxisPresenter_ValueAxis(axisModel, chartAxis, TimeAxisVisible);
            }

            presenter.InvokeEvent += SubConnector_InvokeEvent;
            presenter.Member_Clicked += SubPresenter_Clicked;

            this.AxisPresenter.Add(presenter);

            if (XAxis != null && YAxis != null)
            {
                ResetAllGraphs();
            }

            return presenter;
        }

        /// <summary>
        /// The channel must have a presenter, since First throws otherwise. Its graphs are removed
        /// from the chart before the handlers and the base presenter go.
        /// </summary>
        protected override void RemoveChannel(Channel channel)
        {
            var channelPresenter = ChannelPresenters.First(x => x.Channel == channel);
            channelPresenter.RemoveGraphs();

            channelPresenter.AddGraph -= ChannelConnector_AddGraph;
            channelPresenter.RemoveGraph -= ChannelConnector_RemoveGraph;
            base.RemoveChannel(channel);
        }

        /// <summary>
        /// Drops the canvas background image.
        /// </summary>
        internal override void ClearImage()
        {
            Chart.Canvas.ChartBackgroundImage = null;
        }

        /// <summary>
        /// The first image is set without locking and repainted at once. Later images are swapped
        /// under ChangeBackgroundLock and repainted here only when IsLiveCharting exists and
        /// returns false.
        /// </summary>
        internal override void UpdateImage(Bitmap e)
        {
            if (Chart.Canvas.ChartBackgroundImage == null)
            {
                Chart.Canvas.ChartBackgroundImage = e;
                Chart.Canvas.Invalidate();
            }
            else
            {
                lock (Chart.Canvas.ChangeBackgroundLock)
                {
                    Chart.Canvas.ChartBackgroundImage = e;
                    if (IsLiveCharting != null && !IsLiveCharting())
                        Chart.Canvas.Invalidate();
                }
            }
        }

        /// <summary>
        /// A channel that already has a presenter yields null and is not added twice. Existing
        /// graphs are inserted only when both axes exist; later graphs arrive through the
        /// subscribed handlers.
        /// </summary>
        protected override ChannelPresenter AddChannel(Channel channel)
        {
            if (ChannelPresenters.Count(x => x.Channel == channel) > 0)
                return null;

            ChannelPresenter presenter = base.AddChannel(channel);
            if (presenter != null)
            {
                if (XAxis != null && YAxis != null)
                {
                    foreach (IGraph graph in presenter.GetGraphs())
                    {
                        Chart.InsertGraph(graph, XAxis, YAxis);
                    }
                }

                presenter.AddGraph += ChannelConnector_AddGraph;
                presenter.RemoveGraph += ChannelConnector_RemoveGraph;
            }

            return presenter;
        }

        /// <summary>
        /// Inserts at AxisIndex when the list is long enough, else appends. Example: 2 axes and
        /// AxisIndex 1 inserts at position 1; 2 axes and AxisIndex 2 inserts at the end; 1 axis and
        /// AxisIndex 3 appends at position 1. Other orientations return null and add nothing.
        /// </summary>
        protected override Axis CreateAxis(AxisOrientation axisOrientation)
        {
            Axis chartAxis = null;
            switch (axisOrientation)
            {
                case AxisOrientation.X:
                    chartAxis = new Axis(Orientation.Horizontal);
                    if (Chart.XAxes.Count >= AxisIndex)
                        Chart.XAxes.Insert(AxisIndex, chartAxis);
                    else
                        Chart.XAxes.Add(chartAxis);
                    break;

                case AxisOrientation.Y:
                    chartAxis = new Axis(Orientation.Vertical);
                    if (Chart.YAxes.Count >= AxisIndex)
                        Chart.YAxes.Insert(AxisIndex, chartAxis);
                    else
                        Chart.YAxes.Add(chartAxis);
                    break;
            }

            return chartAxis;
        }

        /// <summary>
        /// Clearing IsFirstAxisGroup first detaches the drag and colour handlers through
        /// OnIsFirstAxisGroupChanged, but only if the flag was true. Markers are copied to a list
        /// first, because RemoveMarker changes Markers during the loop. The marker presenters
        /// returned are disposed unless already disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                IsFirstAxisGroup = false;

                if (Chart != null)
                    Chart.Canvas.AddItemsToContextMenu -= AddItemsToContextMenu;

                foreach (ChannelPresenter channelPresenter in ChannelPresenters)
                {
                    channelPresenter.AddGraph -= ChannelConnector_AddGraph;
                    channelPresenter.RemoveGraph -= ChannelConnector_RemoveGraph;
                }

                var markersToDelete = Markers.Select(x => x.Marker).ToList();

                var markersPesenterToDelete = new System.Collections.Generic.List<MarkerPresenter>();

                foreach (var marker in markersToDelete)
                {
                    markersPesenterToDelete.AddRange(RemoveMarker(marker));
                }
                foreach (var presenter in markersPesenterToDelete)
                {
                    if (!presenter.Disposed)
                        presenter.Dispose();
                }
                foreach (var updatePresenter in SequenceChartLayers)
                {
                    updatePresenter.Dispose();
                }
                SequenceChartLayers.Clear();

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// All four group handlers are removed, including DisplayColorChanged whether or not this
        /// group is first.
        /// </summary>
        protected override void OnBeforeAxisGroupChanged()
        {
            AxisGroup.ActualTitleChanged -= AxisGroup_ActualTitleChanged;
            AxisGroup.ShowTitleChanged -= AxisGroup_ShowTitleChanged;
            AxisGroup.DisplayColorChanged -= AxisGroup_DisplayColorChanged;
            AxisGroup.ForeColorChanged -= AxisGroup_ForeColorChanged;

            base.OnBeforeAxisGroupChanged();
        }

        /// <summary>
        /// Display colour tracking is added only for the first group; title, show-title and
        /// fore-colour tracking are added for every group, followed by a full title update.
        /// </summary>
        protected override void OnAxisGroupChanged()
        {
            if (AxisGroup != null)
            {
                if (IsFirstAxisGroup)
                {
                    if (Chart != null)
                    {
                        Chart.Canvas.BackColor = AxisGroup.DisplayColor;
                    }
                    AxisGroup.DisplayColorChanged += AxisGroup_DisplayColorChanged;
                }

                AxisGroup.ActualTitleChanged += AxisGroup_ActualTitleChanged;
                AxisGroup.ShowTitleChanged += AxisGroup_ShowTitleChanged;
                AxisGroup.ForeColorChanged += AxisGroup_ForeColorChanged;

                UpdateAxisGroupTitle();
            }

            base.OnAxisGroupChanged();
        }

        /// <summary>
        /// Follows the display colour of the current axis group onto the canvas background.
        /// </summary>
        private void AxisGroup_DisplayColorChanged(object sender, EventArgs e)
        {
            if (Chart != null)
            {
                Chart.Canvas.BackColor = AxisGroup.DisplayColor;
            }
        }

        /// <summary>
        /// Clears the base display, then every sequence chart layer with the same rescale flag.
        /// </summary>
        internal override void ClearDisplay(bool RescaleOnClear = true)
        {
            base.ClearDisplay(RescaleOnClear);

            foreach (var updatePresenter in SequenceChartLayers)
            {
                updatePresenter.ClearDisplay(RescaleOnClear);
            }
        }

        #endregion Methods

        #region Input

        /// <summary>
        /// Forwards only drag events raised by a chart canvas.
        /// </summary>
        private void Chart_DragOver(object sender, HandledDragDropEventArgs e)
        {
            if (sender is ChartCanvasBase)
                DragOver(e);
        }

        /// <summary>
        /// Forwards only drops raised by a chart canvas.
        /// </summary>
        private void Chart_DragDrop(object sender, HandledDragDropEventArgs e)
        {
            if (sender is ChartCanvasBase)
                DragDrop(e);
        }

        #endregion Input

        #region Chart

        /// <summary>
        /// Like the channel handler, a layer graph is inserted only when both axes exist.
        /// </summary>
        private void SequenceChartLayerPresenter_AddGraph(object sender, IGraph e)
        {
            if (XAxis != null && YAxis != null)
            {
                Chart.InsertGraph(e, XAxis, YAxis);
            }
        }

        /// <summary>
        /// Ignored when no chart is attached.
        /// </summary>
        private void SequenceChartLayerPresenter_RemoveGraph(object sender, IGraph e)
        {
            if (Chart != null)
            {
                Chart.RemoveGraph(e);
            }
        }

        /// <summary>
        /// Rebuilds the graphs of the sending layer presenter.
        /// </summary>
        private void SequenceChartLayerPresenter_UpdateGraphs(object sender, EventArgs e)
        {
            var updatePresenter = sender as SequenceChartLayerPresenter;
            if (updatePresenter != null)
            {
                AddChartLayerGraphs(updatePresenter);
            }
        }

        #endregion Chart

        #region AxisGroup

        /// <summary>
        /// A show-title change can affect name, visibility and colour, so the full update runs.
        /// </summary>
        private void AxisGroup_ShowTitleChanged(object sender, EventArgs e)
        {
            UpdateAxisGroupTitle();
        }

        /// <summary>
        /// Only the label text changes.
        /// </summary>
        private void AxisGroup_ActualTitleChanged(object sender, EventArgs e)
        {
            UpdateAxisGroupTitleName();
        }

        /// <summary>
        /// Only the label colour changes.
        /// </summary>
        private void AxisGroup_ForeColorChanged(object sender, EventArgs e)
        {
            UpdateAxisGroupTitleColor();
        }

        #endregion AxisGroup
    }
}
