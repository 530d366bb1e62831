/*
 * Builds and maintains the Scope2 chart view for a measurement chart model: it mirrors the model's
 * axis groups, markers, chart layers and style onto a ChartControl hosted in a ChartScrollControl.
 * OnChartChanged subscribes to the model's events and creates one presenter per enabled axis group
 * through AddAxisGroup. In stacked mode each group gets its own chart; otherwise all groups share
 * the first chart. Markers from the chart's and the project's marker containers are handed to each
 * eligible axis group presenter, and chart layers that hold RefDataCollector members become
 * sequence layers on every AxisGroupPresenter_C. Zoom, pan and mouse-mode changes flow between the
 * charting canvases and the model, and most chart-control changes run on the UI thread through
 * Invoke or BeginInvoke. Derived classes supply the axis group presenter and the x-axis refresh
 * after panning.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    #region Using Directives

    using global::System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Scope2.Communications;
    using Marker = TwinCAT.Measurement.Scope.API.Model.Marker;

    #endregion Using Directives

    abstract class ChartPresenter : ChartControlBase
    {
        /// <summary>
        /// The list of axis group presenters
        /// </summary>
        protected internal List<AxisGroupPresenter> axisGroups = new List<AxisGroupPresenter>();
        /// <summary>
        /// Error callback kept only so CreateChart can hand it to CreateChartHelper.CreateChart,
        /// together with DxErrorHandler, for every chart this presenter creates.
        /// </summary>
        private Action<Exception> DXMemoryError;

        /// <summary>
        /// Creates the scroll control first, then configures its ChartControl: both canvas edges
        /// aligned, drag, click and fore-color events hooked, charts laid out in columns and the
        /// title centered. It also prepares the 400 ms timer whose tick commits a pending wheel
        /// width.
        /// </summary>
        public ChartPresenter(GraphicLibrary GraphicLib, Action<Exception> DXMemoryError)
        {
            this.DXMemoryError = DXMemoryError;

            this.GraphicLib = GraphicLib;
            // This assignment must come before any use of chartingChartControl, because that
            // property reads the ChartControl from chartScrollControl and yields null while it is
            // unset.
            this.chartScrollControl = new ChartScrollControl();
            this.chartingChartControl.AlignChartCanvas = CanvasAlignment.Left | CanvasAlignment.Right;
            this.chartingChartControl.DragOver += this.ChartingChartControl_DragOver;
            this.chartingChartControl.DragDrop += this.ChartingChartControl_DragDrop;
            this.chartingChartControl.MouseClick += this.ChartingChartControl_MouseClick;
            this.chartingChartControl.ForeColorChanged += this.ChartingChartControl_ForeColorChanged;

            chartingChartControl.LayoutCharts = TwinCAT.Scope2.Charting.ChartingBase.ChartControl.ChartLayout.Columns;
            chartingChartControl.TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            // Rebuilds the title font from the current family and size only, which gives the label
            // its own Font instance in the regular style.
            chartingChartControl.TitleLabel.Font = new Font(chartingChartControl.TitleLabel.Font.FontFamily, chartingChartControl.TitleLabel.Font.Size);
            // A WinForms timer, so its Tick runs on the UI thread; WheelEndTimer_Tick writes
            // newWheelDWidth into Chart.DisplayWidth and stops it.
            this.wheelEndTimer = new Timer()
            {
                Interval = 400
            };
            this.wheelEndTimer.Tick += this.WheelEndTimer_Tick;
        }

        /// <summary>
        /// Raised only from DxErrorHandler, and only when the chart reports an
        /// OutOfMemoryException; the event args passed are null.
        /// </summary>
        public event EventHandler ResetEvent;

        /// <summary>
        /// Creates the presenter for an axis group.
        /// </summary>
        protected abstract AxisGroupPresenter CreateAxisGroupPresenter(AxisGroup ag, long displayWidth, uint resolution, bool v, TwinCAT.Scope2.Charting.ChartingBase.Chart chart, int idx);

        /// <summary>
        /// Refreshes the x axes after a panning action.
        /// </summary>
        protected abstract void RefreshXAchesAfterPanning(ChartCanvasBase canvas, float relativeMoveX);

        /// <summary>
        /// Gets the parent <see cref="ChartControl"/>.
        /// </summary>
        /// <value>The Chart Control.</value>
        protected ChartControl chartingChartControl
        {
            get
            {
                // The null-conditional makes this property null while no scroll control exists, so
                // callers that guard with ?. stay quiet during setup and teardown.
                return this.chartScrollControl?.ChartControl;
            }
        }

        /// <summary>
        /// Gets or sets the minimum canvas size of the charts.
        /// </summary>
        public Size MinCanvasSize
        {
            get { return _MinCanvasSize; }
            set
            {
                // Assigning an equal size does nothing; only a real change is pushed down to the
                // charts.
                if (_MinCanvasSize != value)
                {
                    _MinCanvasSize = value;

                    OnMinCanvasSizeChanged();
                }
            }
        }
        private Size _MinCanvasSize;
        /// <summary>
        /// Passes the minimum canvas size to all charts.
        /// </summary>
        private void OnMinCanvasSizeChanged()
        {
            // Before any chart exists the new size is only stored; CreateChart applies it to
            // charts created later.
            if (this.chartingChartControl?.Charts != null)
            {
                foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in this.chartingChartControl.Charts)
                {
                    chart.MinCanvasSize = this.MinCanvasSize;
                }
            }
        }

        /// <summary>
        /// The graphic library used for the charts.
        /// </summary>
        protected GraphicLibrary GraphicLib;

        /// <summary>
        /// The scroll control that holds the <see cref="ChartControl"/>.
        /// </summary>
        protected ChartScrollControl chartScrollControl;

        /// <summary>
        /// Signals, if the XAxis is allowed to change the current view port.
        /// </summary>
        protected bool ignorePTChanges;

        /// <summary>
        /// Signals, if the display is freezed by the user (mouse mode Y pan/zoom).
        /// </summary>
        protected bool zoomActive;

        /// <summary>
        /// Pending display width from a mouse-wheel action. Zero means nothing is pending:
        /// SetChartsScreen only uses it when it is non-zero, and WheelEndTimer_Tick commits it to
        /// the chart and resets it to 0.
        /// </summary>
        protected long newWheelDWidth;

        protected Timer wheelEndTimer;

        /// <summary>
        /// Command opened by Canvas_ZoomStarted and closed by Canvas_ZoomActionEnds, so the
        /// position changes of one zoom or wheel action are grouped into one command on the chart
        /// model.
        /// </summary>
        private MeasurementMultiCommand canvasZoomMultiCommand { get; set; }

        protected ChartZoomStyle ZoomStyle
        {
            get { return _zoomStyle; }
            set
            {
                // Reference comparison: re-assigning the same style object is ignored, so its
                // PropertyChanged handler is never attached twice.
                if (_zoomStyle != value)
                {
                    // On the first assignment there is no old style; OnBeforeZoomStyleChanged
                    // dereferences ZoomStyle, so it runs only when an old one exists.
                    if(_zoomStyle != null)
                    {
                        OnBeforeZoomStyleChanged();
                    }

                    _zoomStyle = value;

                    OnZoomStyleChanged();
                }
            }
        }
        private ChartZoomStyle _zoomStyle;
        /// <summary>
        /// Runs while ZoomStyle still returns the old style, which is what lets the handler be
        /// detached from the right object.
        /// </summary>
        protected virtual void OnBeforeZoomStyleChanged()
        {
            ZoomStyle.PropertyChanged -= ZoomStyle_PropertyChanged;
        }

        /// <summary>
        /// When the style becomes null nothing is pushed, so the charts keep their last
        /// ScaleAfterZoom value; SetChartParams falls back to true for charts created afterwards.
        /// </summary>
        protected virtual void OnZoomStyleChanged()
        {
            if (ZoomStyle != null)
            {
                ZoomStyle.PropertyChanged += ZoomStyle_PropertyChanged;
                foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in chartingChartControl.Charts)
                {
                    chart.ScaleAfterZoom = ZoomStyle.ScaleOnZoom;
                }
            }
        }

        /// <summary>
        /// Only ScaleOnZoom is mirrored into the charts; YZoom is not cached and is read at the
        /// moment a zoom ends in Chart_ZoomEnds.
        /// </summary>
        private void ZoomStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChartZoomStyle.ScaleOnZoom))
            {
                foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in chartingChartControl.Charts)
                {
                    chart.ScaleAfterZoom = ZoomStyle.ScaleOnZoom;
                }
            }
        }

        /// <summary>
        /// Passes the changed <see cref="ChartControlBase.OpenCommentWindow"/> to all axis groups.
        /// </summary>
        protected override void OnOpenCommentWindowChanged()
        {
            // Every presenter, whatever its type, gets the new setting so comment windows behave
            // the same across groups.
            foreach (var ag in this.axisGroups)
            {
                ag.OpenCommentWindow = this.OpenCommentWindow;
            }
        }

        /// <summary>
        /// Updates the shown times of all axis groups from the current position of the chart.
        /// </summary>
        protected void RefreshAGShownTimes()
        {
            // The offset is the chart position relative to its anchor; for example
            // PositionAbsolute 5000 with AnchorTimestamp 2000 gives a start offset of 3000.
            this.RefreshAGShownTimes(this.Chart.PositionAbsolute - this.Chart.AnchorTimestamp);
        }

        /// <summary>
        /// Updates the shown times of all axis groups.
        /// </summary>
        /// <param name="startOffset">The start offset.</param>
        protected void RefreshAGShownTimes(long startOffset)
        {
            // Only AxisGroupPresenter_C instances take part; presenters of other types keep their
            // shown times. The display width is read from the chart at call time.
            foreach (AxisGroupPresenter_C axispresenter in this.axisGroups.OfType<AxisGroupPresenter_C>())
            {
                axispresenter.UpdateShownTimes(startOffset, this.Chart.DisplayWidth);
            }
        }
        /// <summary>
        /// Updates the sequences of all axis groups.
        /// </summary>
        protected void UpdateSequences()
        {
            foreach (AxisGroupPresenter_C axispresenter in this.axisGroups.OfType<AxisGroupPresenter_C>())
            {
                axispresenter.UpdateSequences();
            }
        }
        /// <summary>
        /// Adds the chart and project markers to the given axis group.
        /// </summary>
        protected virtual void RefreshMarkerOnAxisGroup(AxisGroupPresenter axisGroupPresenter)
        {
            // In collapsed mode only the first group may receive the chart-wide and project
            // markers; other groups get nothing here.
            if (CanUseGlobalMarker(axisGroupPresenter))
            {
                // Only the first MarkerContainer of the chart is read; its Marker members are
                // added one at a time.
                MarkerContainer markerContainer = this.Chart.SubMember.OfType<MarkerContainer>().FirstOrDefault();
                if (markerContainer != null)
                {
                    foreach (var member in markerContainer.SubMember.OfType<Marker>())
                    {
                        axisGroupPresenter.AddMarker(member);
                        // Visibility is recomputed after each single marker, and each
                        // recomputation walks all markers of all groups, so cost grows with the
                        // square of the marker count.
                        this.RefreshMarkerVisibility();
                    }
                }
                // Project markers are only added after the chart's own markers and under the same
                // gate; AddAxisGroup relies on this call to give a new group both sets.
                this.RefreshProjectMarkerOnAxisGroup(axisGroupPresenter);
            }
        }
        protected virtual void RefreshProjectMarkerOnAxisGroup(AxisGroupPresenter axisGroupPresenter)
        {
            if (CanUseGlobalMarker(axisGroupPresenter))
            {
                // A missing delegate yields a null container and the group simply gets no project
                // markers.
                MarkerContainer markerContainer = this.Chart.GetMarkerContainerFromProject?.Invoke(false);
                if (markerContainer != null)
                {
                    // ToList takes a snapshot, so the container may change while AddMarker and the
                    // visibility refresh run.
                    foreach (var member in markerContainer.SubMember.OfType<Marker>().ToList())
                    {
                        axisGroupPresenter.AddMarker(member);
                        this.RefreshMarkerVisibility();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the marker Presenter list for the given marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <returns>The Marker Presenter List.</returns>
        protected virtual IEnumerable<MarkerPresenter> GetMarker(Marker marker)
        {
            // Deferred LINQ query: it is evaluated when enumerated, so it reflects the groups and
            // marker presenters at that moment, and one marker yields one presenter per group that
            // shows it.
            return this.axisGroups.SelectMany(x => x.Markers).Where(x => x.Marker == marker);
        }

        /// <summary>
        /// Adds a marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        protected virtual void AddMarker(Marker marker)
        {
            // Each group that passes CanUseGlobalMarker gets the marker; the visibility refresh
            // runs once per group, even for groups that were skipped.
            foreach (AxisGroupPresenter axisGroupPresenter in this.axisGroups)
            {
                if (CanUseGlobalMarker(axisGroupPresenter))
                {
                    axisGroupPresenter.AddMarker(marker);
                }
                this.RefreshMarkerVisibility();
            }
        }

        protected virtual bool MarkerOnlyOnCollapsedFirstAxis
        {
            get { return false; }
        }

        /// <summary>
        /// True unless a derived class enables MarkerOnlyOnCollapsedFirstAxis and the chart style
        /// is present and not stacked; then only index 0 qualifies. Example: groups [A, B, C]
        /// unstacked, B gives index 1 and false, A gives true. A presenter not in the list gives
        /// index -1 and false.
        /// </summary>
        protected virtual bool CanUseGlobalMarker(AxisGroupPresenter axisGroupPresenter)
        {
            return !this.MarkerOnlyOnCollapsedFirstAxis || this.Chart == null || this.Chart.Style == null || this.Chart.Style.StackedAxes || this.axisGroups.IndexOf(axisGroupPresenter) == 0;
        }

        /// <summary>
        /// Removes a marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        protected virtual void RemoveMarker(Marker marker)
        {
            // Removed presenters are collected first and disposed only after every group has
            // dropped them, so no group still holds a disposed presenter while the loop runs.
            var removedMarkerPresenters = new List<MarkerPresenter>();

            foreach (AxisGroupPresenter axisGroupPresenter in this.axisGroups)
            {
                removedMarkerPresenters.AddRange(axisGroupPresenter.RemoveMarker(marker));
            }

            foreach (var presenter in removedMarkerPresenters)
            {
                presenter.Dispose();
            }

            removedMarkerPresenters.Clear();
        }

        /// <summary>
        /// Returns the index for the insert.
        /// </summary>
        /// <param name="ag">The AG.</param>
        /// <returns>The index.</returns>
        protected int GetInsertIdx(AxisGroup ag)
        {
            // Walks the existing presenters in list order; for each one it scans the chart's
            // ordered groups until it meets that presenter's group or the new one. If the new
            // group comes first, it belongs before this presenter. Example: order A, B, C with
            // presenters [A, C]; for B the scan on A stops at A, the scan on C reaches B first, so
            // 1 is returned. If no earlier position is found the count is returned, which appends.
            int i = 0;
            foreach (AxisGroupPresenter tg in this.axisGroups)
            {
                foreach (AxisGroup ag2 in this.Chart.GetOrderedSubMember<AxisGroup>())
                {
                    if (ag2 == tg.AxisGroup)
                    {
                        break;
                    }
                    else if (ag2 == ag)
                    {
                        return i;
                    }
                }
                i++;
            }

            return i;
        }

        /// <summary>
        /// Gets existing time axis.
        /// </summary>
        /// <param name="orientation">The orientation.</param>
        /// <returns>The Timeaxis/Yaxis, or Empty if not found.</returns>
        private TwinCAT.Scope2.Charting.ChartingBase.Axis GetTimeAxis(TwinCAT.Measurement.Scope.API.AxisOrientation orientation)
        {
            TwinCAT.Scope2.Charting.ChartingBase.Axis newXAxis = null;
            // Index of the last chart; the method needs at least one chart in the control, since
            // with none the index would be -1.
            int ChartCount = this.chartingChartControl.Charts.Count - 1;

            // Add an axis to the new chart.
            switch (orientation)
            {
                case TwinCAT.Measurement.Scope.API.AxisOrientation.X:

                    if (this.chartingChartControl.Charts[ChartCount].XAxes.Count > 0)
                    {
                        newXAxis = this.chartingChartControl.Charts[ChartCount].XAxes[0];
                    }
                    else
                    {
                        newXAxis = new TwinCAT.Scope2.Charting.ChartingBase.Axis(Orientation.Horizontal);
                        this.chartingChartControl.Charts[ChartCount].XAxes.Add(newXAxis);
                    }
                    break;
                case TwinCAT.Measurement.Scope.API.AxisOrientation.Y:
                    if (this.chartingChartControl.Charts[ChartCount].YAxes.Count > 0)
                    {
                        newXAxis = this.chartingChartControl.Charts[ChartCount].YAxes[0];
                    }
                    else
                    {
                        newXAxis = new TwinCAT.Scope2.Charting.ChartingBase.Axis(Orientation.Horizontal);
                        this.chartingChartControl.Charts[ChartCount].YAxes.Add(newXAxis);
                    }
                    break;
            }
            return newXAxis;
        }

        /// <summary>
        /// The model asks for a rescale; ReScale marshals the work onto the UI thread.
        /// </summary>
        private void Chart_DoRescale(object sender, EventArgs e)
        {
            this.ReScale();
        }

        protected virtual void RemoveAxisGroup(AxisGroup axisGroup)
        {
            // The previous suspension state is restored in finally, so a caller that had already
            // suspended layout keeps it suspended.
            bool Suspended = this.chartingChartControl.LayoutSuspended;
            bool area = false;
            try
            {
                this.chartingChartControl.LayoutSuspended = true;

                // An unknown group returns at once; the finally block still restores layout, and
                // with area still false no marker refresh happens.
                if (!this.axisGroups.Any(x => x.AxisGroup == axisGroup))
                {
                    return;
                }

                AxisGroupPresenter tgcRemove = this.axisGroups.First(x => x.AxisGroup == axisGroup);

                // Records whether the group being removed showed the global markers, so finally
                // can give them to the group that becomes eligible.
                area = CanUseGlobalMarker(tgcRemove);

                // Each handler and delegate hooked in AddedAxisGroupPres is detached here before
                // disposal, so the disposed presenter no longer calls into this presenter.
                tgcRemove.Member_Clicked -= this.SubPresenter_Clicked;
                tgcRemove.RefreshChannelData -= this.Agc_RefreshChannelData;
                // Delegate.Remove with a fresh delegate works because delegates compare equal by
                // target and method; a cast back to the delegate type is needed since Remove
                // returns Delegate.
                tgcRemove.IsLiveCharting = (AxisGroupPresenter.DelIsLiveCharting)Delegate.Remove(tgcRemove.IsLiveCharting, new AxisGroupPresenter.DelIsLiveCharting(this.GetIsLiveCharting));
                tgcRemove.GetCurrentLayerLicense = (AxisGroupPresenter.DelGetCurrentLayerLicense)Delegate.Remove(tgcRemove.GetCurrentLayerLicense, new AxisGroupPresenter.DelGetCurrentLayerLicense(this.GetCurrentLayerLicense));
                tgcRemove.GetStartTime -= this.Agp_GetStartTime;
                tgcRemove.InvokeEvent -= this.SubConnector_InvokeEvent;

                this.axisGroups.Remove(tgcRemove);
                tgcRemove.Dispose();
                // A chart is removed and disposed only when no remaining AxisGroupPresenter_C uses
                // it; in shared mode the chart stays and the first remaining presenter on it, in
                // list order, takes over the first-axis-group role.
                if (tgcRemove is AxisGroupPresenter_C agp)
                {
                    if (!this.axisGroups.OfType<AxisGroupPresenter_C>().Any(x => x.Chart == agp.Chart))
                    {
                        this.chartingChartControl.Charts.Remove(agp.Chart);
                        agp.Chart.Dispose();
                    }
                    else
                    {
                        foreach (AxisGroupPresenter_C item in this.axisGroups.OfType<AxisGroupPresenter_C>().Where(x => x.Chart == agp.Chart))
                        {
                            item.IsFirstAxisGroup = false;
                        }
                        this.axisGroups.OfType<AxisGroupPresenter_C>().Where(x => x.Chart == agp.Chart).First().IsFirstAxisGroup = true;
                    }
                }

                // Only the last presenter shows the time axis, so if the removed one did, the flag
                // moves to the new last presenter.
                if (tgcRemove.TimeAxisVisible && this.axisGroups.Count > 0)
                {
                    this.axisGroups.Last().TimeAxisVisible = true;
                }

                AxisGroupPresenter_C firstAxisGroup = this.axisGroups.OfType<AxisGroupPresenter_C>().FirstOrDefault();

                if (firstAxisGroup != null)
                {
                    firstAxisGroup.MarkerHeaderVisible = true;

                    // The title is shown on the first group only when a single group remains.
                    if (this.axisGroups.Count == 1)
                        firstAxisGroup.CanShowTitle = true;
                }
            }
            finally

            {
                this.chartingChartControl.LayoutSuspended = Suspended;
                // Example in collapsed mode: groups [A, B], A removed while it held the markers; B
                // is now index 0, passes CanUseGlobalMarker and gets the chart and project markers
                // through RefreshMarkerOnAxisGroup.
                if (area && this.MarkerOnlyOnCollapsedFirstAxis && this.Chart != null && this.Chart.Style != null && !this.Chart.Style.StackedAxes)
                {
                    AxisGroupPresenter ag = this.axisGroups.FirstOrDefault(x => this.CanUseGlobalMarker(x));
                    if (ag != null)
                    {
                        this.RefreshMarkerOnAxisGroup(ag);
                    }
                }
            }
        }

        /// <summary>
        /// Sets chart mouse mode.
        /// </summary>
        /// <param name="Mode">The chart mouse mode.</param>
        private void SetMouseMode(MouseModes Mode)
        {
            // Invoke runs the switch synchronously on the UI thread; disposed charts are skipped,
            // and a mode without a case leaves every chart's mouse mode unchanged.
            this.Invoke(new MethodInvoker(delegate
            {
                switch (Mode)
                {
                    case MouseModes.ZOOM_X:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.ZoomHorizontalOnly;
                            }
                            break;
                        }

                    case MouseModes.ZOOM_Y:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {

                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.ZoomVerticalOnly;

                            }

                            break;
                        }

                    case MouseModes.ZOOM_XY:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {

                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.Zoom;
                            }
                            break;
                        }

                    case MouseModes.PANNING_X:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.PanningHorizontalOnly;
                            }
                            break;
                        }

                    case MouseModes.PANNING_Y:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.PanningVerticalOnly;
                            }
                            break;
                        }

                    case MouseModes.PANNING_XY:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.Panning;
                            }
                            break;
                        }
                    case MouseModes.CURSOR:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.Cursor;
                            }

                            break;
                        }
                    case MouseModes.SELECT:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.Select;
                            }
                            break;
                        }
                    case MouseModes.MODIFY:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.Modify;
                            }

                            break;
                        }
                    case MouseModes.TRANSFORM:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.Transform;
                            }
                            break;
                        }
                    case MouseModes.NONE:
                        {
                            foreach (var chart in this.chartingChartControl.Charts.Where(chart => !chart.Disposed))
                            {
                                chart.Canvas.DefaultMouseMode = TwinCAT.Scope2.Charting.ChartingBase.MouseMode.None;
                            }
                            break;
                        }
                }
            }));
        }

        /// <summary>
        /// Charts are enumerated according to the Display Symbol Table, setted time values are converted.
        /// The global object time limits are respected.
        /// </summary>
        /// <param name="tStart">The original time left.</param>
        /// <param name="tend">The original time right.</param>
        /// <param name="tposAbs">The time position.</param>
        protected virtual Tuple<long,long> SetChartsScreen(long tStart, long tend, long tposAbs)
        {
            // Default window is one display width from the requested position; for example tposAbs
            // 1000 and DisplayWidth 500 give (1000, 1500).
            long start = tposAbs;
            long end = start + this.Chart.DisplayWidth;

            // A pending wheel width overrides the window. Live with at least one display width of
            // data: anchored at the right, e.g. tend 9000 and width 800 give (8200, 9000).
            // Otherwise the start stays and only the end moves, e.g. (1000, 1800).
            if (this.newWheelDWidth != 0)
            {
                if (this.Chart.Live && (tend - tStart >= this.Chart.DisplayWidth))
                {
                    start = tend - this.newWheelDWidth;
                    end = tend;
                }
                else
                {
                    end = tposAbs + this.newWheelDWidth;
                }
            }

            // ParentTimeOffset shifts the groups by the negated chart offset, e.g. TimeOffset 250
            // gives -250. In Explicit and any other mode the refresh is skipped when the requested
            // position equals PositionAbsolute; otherwise the offset is relative to the anchor.
            switch (this.Chart.TimeRefreshMode)
            {
                case TimeRefreshMode.ParentTimeOffset:

                    this.RefreshAGShownTimes(this.Chart.TimeOffset * -1);
                    break;

                case TimeRefreshMode.Explicit:
                default:

                    if (tposAbs != this.Chart.PositionAbsolute)
                    {
                        this.RefreshAGShownTimes(tposAbs - this.Chart.AnchorTimestamp);
                    }

                    break;
            }
            return new Tuple<long, long>(start, end);
        }

        /// <summary>
        /// Removes the charting.
        /// </summary>
        private void RemoveCharting()
        {
            // Invoke on the update thread.
            this.Invoke(new MethodInvoker(delegate
            {
                // remove markers.
                MarkerContainer mc = this.Chart.SubMember.OfType<MarkerContainer>().FirstOrDefault();
                // Markers are removed first, from the chart's container and then from the project
                // container, while the axis group presenters still exist and can hand back their
                // marker presenters for disposal.
                if (mc != null)
                {
                    foreach (Marker marker in mc.SubMember.OfType<Marker>())
                    {
                        this.RemoveMarker(marker);
                    }
                }

                if (this.Chart.GetMarkerContainerFromProject != null)
                {
                    mc = this.Chart.GetMarkerContainerFromProject.Invoke(false);
                    if (mc != null)
                    {
                        foreach (Marker marker in mc.SubMember.OfType<Marker>())
                        {
                            this.RemoveMarker(marker);
                        }
                    }
                }

                // Trigger groups hold their own markers, so they are cleared separately from the
                // axis group presenters.
                foreach (TriggerGroupPresenter member in this.triggerGroups)
                {
                    member.RemoveAllMarker();
                }

                // remove all axisgroups
                foreach (AxisGroupPresenter axisGroupPresenter in this.axisGroups.ToArray())
                {
                    // ToArray is required because RemoveAxisGroup removes entries from axisGroups
                    // while this loop runs.
                    this.RemoveAxisGroup(axisGroupPresenter.AxisGroup);
                }

                // Clear leaves the list empty even if an entry could not be removed above.
                this.axisGroups.Clear();

                // remove all from Scope2 control
                while (this.chartingChartControl.Charts.Count > 0)
                {
                    // Always takes index 0 until the collection is empty; RemoveChart detaches the
                    // handlers from SetChartParams and disposes the chart.
                    TwinCAT.Scope2.Charting.ChartingBase.Chart chart = this.chartingChartControl.Charts[0];
                    chart.Enabled = false;
                    this.RemoveChart(chart);
                }
            }));
        }
        /// <summary>
        /// This handler will be called when there is an error between DirectX and the GraphicLibrary.
        /// <para>The OMF will use GDI instead of DirectX.</para>
        /// </summary>
        /// <param name="ex">The exception that occured.</param>
        private void DxErrorHandler(Exception ex)
        {
            // Every DirectX error is reported through Errorhandler as an ApplicationException
            // carrying the chart name; an OutOfMemoryException additionally raises ResetEvent
            // first.
            if (ex is OutOfMemoryException)
                ResetEvent?.Invoke(this, null);
            this.Errorhandler(new ApplicationException("DirectX driver could not be loaded. The chart '" + this.Chart.Name + "' will use GDI.", ex));
        }
        /// <summary>
        /// Adds an axis group to the <see cref="ChartControl"/>
        /// </summary>
        /// <param name="ag">The <see cref="AxisGroup"/></param>
        protected virtual void AddAxisGroup(AxisGroup ag)
        {
            // A disabled group or one that already has a presenter gets no new presenter, but the
            // marker header and title pass below still runs for all groups.
            bool Suspended = this.chartingChartControl.LayoutSuspended;

            try
            {
                if (ag.Enabled && !this.axisGroups.Any(x => x.AxisGroup == ag))
                {
                    this.chartingChartControl.LayoutSuspended = true;

                    TwinCAT.Scope2.Charting.ChartingBase.Chart ChartCanvas = null;

                    int insertIdx = this.GetInsertIdx(ag);
                    // Stacked mode gives every group its own chart, inserted at the presenter
                    // position so charts follow group order; otherwise all groups share the first
                    // chart, which is created on first use.
                    if (this.Style.StackedAxes)
                    {
                        ChartCanvas = this.InsertChart(insertIdx);
                    }
                    else if (this.chartingChartControl.Charts.Count > 0)
                    {
                        ChartCanvas = this.chartingChartControl.Charts[0];
                    }
                    else
                    {
                        ChartCanvas = this.AddChart();
                    }

                    // Without a zoom style the chart keeps the ScaleAfterZoom value that
                    // SetChartParams gave it.
                    if(ZoomStyle != null)
                    {
                        ChartCanvas.ScaleAfterZoom = ZoomStyle.ScaleOnZoom;
                    }

                    // Reset first display axis group.
                    foreach (AxisGroupPresenter_C ch in this.axisGroups.OfType<AxisGroupPresenter_C>().Where(x => x.Chart == ChartCanvas))
                    {
                        ch.IsFirstAxisGroup = false;
                    }

                    // The model's current display width and resolution seed the new presenter;
                    // later changes reach it through Chart_DisplayWidthChanged and
                    // Chart_ResolutionChanged.
                    AxisGroupPresenter tgc = this.CreateAxisGroupPresenter(ag, this.Chart.DisplayWidth, this.Chart.Resolution, false, ChartCanvas, insertIdx);
                    tgc.OpenCommentWindow = this.OpenCommentWindow;
                    // Handlers are hooked before the presenter is inserted, so it is wired up by
                    // the time any other code can reach it through axisGroups.
                    this.AddedAxisGroupPres(tgc);
                    this.axisGroups.Insert(insertIdx, tgc);

                    // All time axes are hidden and only the last presenter shows one, so exactly
                    // one time axis is visible, at the bottom of the order.
                    foreach (AxisGroupPresenter agPres in this.axisGroups)
                    {
                        agPres.TimeAxisVisible = false;
                    }

                    this.axisGroups.Last().TimeAxisVisible = true;

                    // Charts can only be resized against each other when each group has its own
                    // chart and there is more than one group.
                    this.chartingChartControl.ResizeableCharts = (this.Style?.StackedAxes ?? false) && this.axisGroups.Count > 1;
                    // Activate first display axis group.
                    this.axisGroups.OfType<AxisGroupPresenter_C>().First(x => x.Chart == ChartCanvas).IsFirstAxisGroup = true;

                    //Markers to the axis group.
                    this.RefreshMarkerOnAxisGroup(tgc);
                }

                // When only the first header is shown, as in stacked mode by default, every group
                // may show a title and the first shows the marker header. Otherwise all groups
                // show marker headers and the title appears only with a single group.
                if (this.OnlyFirstMarkerHeaderVisible())
                {
                    foreach (AxisGroupPresenter_C member in this.axisGroups.OfType<AxisGroupPresenter_C>())
                    {
                        member.MarkerHeaderVisible = false;
                        member.CanShowTitle = true;
                    }

                    AxisGroupPresenter_C firstAxisGroup = this.axisGroups.OfType<AxisGroupPresenter_C>().FirstOrDefault();

                    if (firstAxisGroup != null)
                        firstAxisGroup.MarkerHeaderVisible = true;
                }
                else
                {
                    foreach (AxisGroupPresenter_C member in this.axisGroups.OfType<AxisGroupPresenter_C>())
                    {
                        member.MarkerHeaderVisible = true;
                        member.CanShowTitle = this.axisGroups.Count == 1;

                    }
                }
            }
            finally
            {
                this.chartingChartControl.LayoutSuspended = Suspended;
            }
        }

        /// <summary>
        /// Derived classes can override this to change which groups show the marker header.
        /// </summary>
        protected virtual bool OnlyFirstMarkerHeaderVisible()
        {
            return this.Chart.Style.StackedAxes;
        }

        /// <summary>
        /// Called when a new AxisGroupPresenter is added.
        /// </summary>
        /// <param name="axisGroupPresenter">The new AxisGroupPresenter</param>
        protected virtual void AddedAxisGroupPres(AxisGroupPresenter axisGroupPresenter)
        {
            // IsLiveCharting is replaced outright, while GetCurrentLayerLicense is combined with
            // any existing delegate; RemoveAxisGroup undoes both through Delegate.Remove.
            axisGroupPresenter.AutoInvokeDisplayControl = this.AutoInvokeDisplayControl;
            axisGroupPresenter.GetStartTime += this.Agp_GetStartTime;
            axisGroupPresenter.InvokeEvent += this.SubConnector_InvokeEvent;
            axisGroupPresenter.Member_Clicked += this.SubPresenter_Clicked;
            axisGroupPresenter.RefreshChannelData += this.Agc_RefreshChannelData;
            axisGroupPresenter.IsLiveCharting = new AxisGroupPresenter.DelIsLiveCharting(this.GetIsLiveCharting);
            axisGroupPresenter.GetCurrentLayerLicense = (AxisGroupPresenter.DelGetCurrentLayerLicense)Delegate.Combine(axisGroupPresenter.GetCurrentLayerLicense, new AxisGroupPresenter.DelGetCurrentLayerLicense(this.GetCurrentLayerLicense));
        }

        /// <summary>
        /// Gets the display range for the marker.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <returns>The value range.</returns>
        protected virtual TwinCAT.Scope2.Charting.ChartingBase.ValueRange GetDisplayRange(Marker marker)
        {
            // The range covers one display width starting at the absolute position.
            return new TwinCAT.Scope2.Charting.ChartingBase.ValueRange(this.Chart.PositionAbsolute, this.Chart.PositionAbsolute + this.Chart.DisplayWidth);
        }

        /// <summary>
        /// Overridable hook; here the marker is ignored and the answer is always true.
        /// </summary>
        protected virtual bool GetTimeBaseInfo(Marker marker)
        {
            return true;
        }

        /// <summary>
        /// Returns the group of the first presenter that owns a channel with this name, or null
        /// when none does; the null is passed on to the base menu builder unchanged.
        /// </summary>
        private AxisGroup findParentAxisGroup(string channelName)
        {
            foreach (AxisGroupPresenter agp in this.axisGroups)
            {
                if (agp.ChannelPresenters.Any(x => x.Channel.Name == channelName))
                    return agp.AxisGroup;
            }
            return null;
        }

        /// <summary>
        /// Called when the available marker items should be added in the context menu.
        /// </summary>
        protected List<ContextMenuItem> PrepairAddMarkerItems(string channelName, long timestamp, float xValue, float yValue)
        {
            // The context menu reports a channel name, so the owning axis group is resolved before
            // the base class builds the marker items.
            var axisGroup = findParentAxisGroup(channelName);
            return base.PrepairAddMarkerItems(axisGroup, timestamp, xValue, yValue);
        }

        /// <summary>
        /// Every layer is watched for content changes, but only a layer that already holds a
        /// RefDataCollector is shown as a sequence layer now; later additions are handled in
        /// ChartLayer_MemberContentChanged.
        /// </summary>
        protected virtual void addedChartLayer(ChartLayer chartLayer)
        {
            chartLayer.MemberContentChanged += this.ChartLayer_MemberContentChanged;
            if (chartLayer.Any<RefDataCollector>())
            {
                this.addSequenceChartLayer(chartLayer);
            }
        }

        /// <summary>
        /// Mirror of addedChartLayer: the handler is detached, and sequence presenters are removed
        /// only when the layer still holds a RefDataCollector.
        /// </summary>
        protected virtual void removedChartLayer(ChartLayer chartLayer)
        {
            chartLayer.MemberContentChanged -= this.ChartLayer_MemberContentChanged;
            if (chartLayer.Any<RefDataCollector>())
            {
                this.removeSequenceChartLayer(chartLayer);
            }
        }

        /// <summary>
        /// Each AxisGroupPresenter_C gets its own presenter for the layer; groups of other
        /// presenter types do not show sequence layers.
        /// </summary>
        protected virtual void addSequenceChartLayer(ChartLayer chartLayer)
        {
            foreach (AxisGroupPresenter_C axisGroupPresenter in this.axisGroups.OfType<AxisGroupPresenter_C>())
            {
                this.addAxisGroupChartLayerPresenter(axisGroupPresenter, chartLayer);
            }
        }

        protected virtual void removeSequenceChartLayer(ChartLayer chartLayer)
        {
            foreach (AxisGroupPresenter_C axisGroupPresenter in this.axisGroups.OfType<AxisGroupPresenter_C>())
            {
                axisGroupPresenter.RemoveChartLayer(chartLayer);
            }
        }

        /// <summary>
        /// The new layer presenter receives the chart's current anchor-relative start offset and
        /// display width at once, so it lines up with the presenters that already exist.
        /// </summary>
        protected virtual SequenceChartLayerPresenter addAxisGroupChartLayerPresenter(AxisGroupPresenter_C axisGroupPresenter, ChartLayer chartLayer)
        {
            var chartLayerPresenter = axisGroupPresenter.AddChartLayer(chartLayer);
            axisGroupPresenter.UpdateShownTimes(chartLayerPresenter, this.Chart.PositionAbsolute - this.Chart.AnchorTimestamp, this.Chart.DisplayWidth);
            return chartLayerPresenter;
        }



        /// <summary>
        /// Rebuilds presenters and layers from the model, used after RemoveCharting; it calls
        /// AddAxisGroup rather than NewAxisGroup, so the per-group handlers from earlier
        /// NewAxisGroup calls stay as they were.
        /// </summary>
        protected virtual void SetLayout()
        {
            foreach (AxisGroup ag in this.Chart.GetOrderedSubMember<AxisGroup>())
            {
                this.AddAxisGroup(ag);
            }

            foreach (ChartLayer chartlayer in this.Chart.GetChartLayers())
            {
                this.addedChartLayer(chartlayer);
            }
        }
        /// <summary>
        /// A marker in the chart's container moves every group; a marker in an axis group's
        /// container moves only that group's presenter, and nothing happens if that group has no
        /// presenter.
        /// </summary>
        protected override void gotoMarkerPosition(MeasurementMemberContainerBase markerContainerContainer, Marker marker)
        {
            base.gotoMarkerPosition(markerContainerContainer, marker);
            if (markerContainerContainer is TwinCAT.Measurement.Scope.API.Model.Chart)
            {
                foreach (var area in this.axisGroups)
                {
                    area.GotoMarkerPosition(marker);
                }
            }
            else if (markerContainerContainer is AxisGroup axisGroup)
            {
                this.axisGroups.FirstOrDefault(x => x.AxisGroup == axisGroup)?.GotoMarkerPosition(marker);
            }
        }

        /// <summary>
        /// Clears the display.
        /// </summary>
        internal void ClearDisplay()
        {
            // Runs synchronously on the UI thread: first all group data are cleared, then every
            // axis rescales to the empty data, then the control recomputes its layout without a
            // forced redraw argument.
            this.Invoke(new MethodInvoker(delegate
            {
                foreach (AxisGroupPresenter ag in this.axisGroups)
                {
                    ag.ClearDisplay(true);
                }

                foreach(AxisPresenter axisPresenter in this.axisGroups.SelectMany(x => x.AxisPresenter))
                {
                    axisPresenter.Rescale();
                }

                this.chartingChartControl.ForceDetermin(false);
            }));
        }

        /// <summary>
        /// Creates a default Chart needed for one axis group.
        /// </summary>
        protected TwinCAT.Scope2.Charting.ChartingBase.Chart CreateChart()
        {
            // The chart is created but not added to the control; InsertChart and AddChart do that.
            // The current MinCanvasSize is applied here because OnMinCanvasSizeChanged only
            // reaches charts already in the control.
            TwinCAT.Scope2.Charting.ChartingBase.Chart chart = CreateChartHelper.CreateChart(chartingChartControl,
                GraphicLib, DxErrorHandler, DXMemoryError);
            chart.MinCanvasSize = MinCanvasSize;
            return chart;
        }
        /// <summary>
        /// Creates a new Chart and insert it at idx.
        /// </summary>
        /// <param name="idx">The index.</param>
        protected TwinCAT.Scope2.Charting.ChartingBase.Chart InsertChart(int idx)
        {
            TwinCAT.Scope2.Charting.ChartingBase.Chart chart = this.CreateChart();

            // Invoke on the update thread.
            this.Invoke(new MethodInvoker(delegate
            {
                // Any out-of-range index appends; for example idx equal to Count, or -1, both add
                // the chart at the end.
                if (idx < 0 || idx >= this.chartingChartControl.Charts.Count)
                {
                    this.chartingChartControl.Charts.Add(chart);
                }
                else
                {
                    this.chartingChartControl.Charts.Insert(idx, chart);
                }

                // Set the Charting Parameter
                this.SetChartParams(chart);
            }));

            return chart;
        }
        protected TwinCAT.Scope2.Charting.ChartingBase.Chart AddChart()
        {
            TwinCAT.Scope2.Charting.ChartingBase.Chart chart = this.CreateChart();

            // Invoke on the update thread.
            this.Invoke(new MethodInvoker(delegate
            {
                this.chartingChartControl.Charts.Add(chart);
                // Set the Charting Parameter
                this.SetChartParams(chart);
            }));

            return chart;
        }

        /// <summary>
        /// Sets the charting parameters and connects the event handlers of the chart.
        /// </summary>
        internal virtual void SetChartParams(TwinCAT.Scope2.Charting.ChartingBase.Chart CChart)
        {

            // Automatic panning and zooming are switched off so that position changes come from
            // the model; ScaleAfterZoom defaults to true while no zoom style exists.
            CChart.AutoPanning = false;
            CChart.AutoZoom = false;
            CChart.ScaleAfterZoom = ZoomStyle?.ScaleOnZoom ?? true;

            CChart.Canvas.DataPointToolTip = this.Style.ToolTipEnabled;
            CChart.Name = this.Chart.Title;

            CChart.ZoomEnds += this.Chart_ZoomEnds;
            CChart.Canvas.PanningEnds += this.Canvas_PanningEnds;
            CChart.Canvas.ZoomEnds += this.Canvas_ZoomActionEnds;
            CChart.Canvas.ScaleWheelEnds += this.Canvas_ZoomActionEnds;
            CChart.Canvas.ZoomStarted += this.Canvas_ZoomStarted;
            CChart.Canvas.ScaleWheelStarts += this.Canvas_ZoomStarted;
            CChart.Canvas.MouseClick += this.Canvas_MouseClick;
            CChart.Canvas.AddItemsToContextMenu += this.Canvas_AddItemsToContextMenu;
            // SetMouseMode applies the chart's active mode to all charts of the control, not only
            // to this one.
            this.SetMouseMode(this.Chart.ActiveMouseMode);
        }

        internal virtual void RemoveChart(TwinCAT.Scope2.Charting.ChartingBase.Chart remChart)
        {
            this.Invoke(new MethodInvoker(delegate
            {
                // A chart no longer in the collection is left untouched, so a second call for the
                // same chart does nothing.
                if (this.chartingChartControl.Charts.Contains(remChart))
                {
                    remChart.ZoomEnds -= this.Chart_ZoomEnds;
                    remChart.Canvas.PanningEnds -= this.Canvas_PanningEnds;
                    remChart.Canvas.MouseClick -= this.Canvas_MouseClick;
                    remChart.Canvas.ZoomEnds -= this.Canvas_ZoomActionEnds;
                    remChart.Canvas.ScaleWheelEnds -= this.Canvas_ZoomActionEnds;
                    remChart.Canvas.ZoomStarted -= this.Canvas_ZoomStarted;
                    remChart.Canvas.ScaleWheelStarts -= this.Canvas_ZoomStarted;
                    remChart.Canvas.AddItemsToContextMenu -= this.Canvas_AddItemsToContextMenu;
                    this.chartingChartControl.Charts.Remove(remChart);
                    remChart.Dispose();
                }
            }));
        }

        /// <summary>
        /// Rescales the chart.
        /// </summary>
        internal virtual void ReScale()
        {
            // Runs synchronously on the UI thread. Graphs and axes rescale first; only when
            // MasterChart equals Guid.Empty are the groups cleared and the display width reset to
            // DefaultDisplayWidth. Default scaling is then applied to every axis presenter.
            this.Invoke(new MethodInvoker(delegate
            {
                RescaleAxis();

                if (this.Chart.MasterChart == Guid.Empty)
                {
                    foreach (AxisGroupPresenter ag in this.axisGroups)
                    {
                        ag.ClearDisplay(false);
                    }

                    this.Chart.DisplayWidth = this.Chart.DefaultDisplayWidth;
                }

                foreach (AxisPresenter axisPresenter in this.axisGroups.SelectMany(x => x.AxisPresenter))
                {
                    axisPresenter.SetDefaultScaling();
                }
            }));
        }

        /// <summary>
        /// Rescales the graphs and the axes.
        /// </summary>
        protected virtual void RescaleAxis()
        {
            // ToList snapshots the groups; each graph of each channel rescales, then each
            // single-charting axis recomputes its range, and finally the control updates its
            // layout once.
            this.axisGroups.ToList().ForEach(axisGroup =>
            {
                foreach (var channel in axisGroup.ChannelPresenters)
                {
                    foreach (IGraph graph in channel.GetGraphs())
                    {
                        graph.Rescale();
                    }
                }
                foreach (AxisPresenter_SingleChartingAxis presenter in axisGroup.AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>())
                {
                    // Autoscale follows the scaling mode: MinMax turns it off so the axis keeps
                    // its configured range, any other mode turns it on.
                    presenter.ChartingAxis.Autoscale = !(presenter.Axis.ScalingMode == TwinCAT.Scope2.Communications.ScaleModes.MinMax);
                    presenter.ChartingAxis?.ReScale();
                }
            });
            this.chartingChartControl.ForceDetermin(false);
        }

        /// <summary>
        /// <see cref="Presenter.ChartControlBase.UserControl"/>
        /// Gets the user control.
        /// </summary>
        /// <value>The user control.</value>
        public override System.Windows.Forms.UserControl UserControl { get { return this.chartScrollControl; } }

        /// <summary>
        /// Runs while Chart still refers to the old model, so every handler that OnChartChanged
        /// attached can be detached from the right object.
        /// </summary>
        protected override void OnChartChanging()
        {
            base.OnChartChanging();

            this.Chart.DoRescale -= this.Chart_DoRescale;
            this.Chart.RefreshChartTimes -= this.SetChartsScreen;
            this.Chart.ActiveMouseModeChanged -= this.Chart_ActiveMouseModeChanged;
            this.Chart.PropertyChanged -= this.Chart_PropertyChanged;
            this.Chart.DisplayWidthChanged -= this.Chart_DisplayWidthChanged;
            this.Chart.ResolutionChanged -= this.Chart_ResolutionChanged;
            this.Chart.ClearDisplay -= this.Chart_ClearDisplay;

            this.Chart.MarkerContainerBindingsChanged -= this.Chart_MarkerContainerBindingsChanged;
            this.Chart.PositionAbsoluteChanged -= this.Chart_PositionAbsoluteChanged;
            this.Chart.AnchorTimestampChanged -= this.Chart_AnchorTimestampChanged;
            this.Chart.ForeColorChanged -= this.Chart_ForeColorChanged;
            this.Chart.SubMemberContentChanged -= this.Chart_SubMemberContentChanged;
            this.Chart.LayerEndTimestampChanged -= this.Chart_LayerEndTimestampChanged;
            this.Chart.LayerEndTimeRefreshModeChanged -= this.Chart_LayerEndTimeRefreshModeChanged;

            // Both the chart's own marker container and the project container were subscribed, so
            // both are unsubscribed here.
            MarkerContainer oldMc = this.Chart.SubMember.OfType<MarkerContainer>().FirstOrDefault();
            if (oldMc != null)
            {
                oldMc.MemberContentChanged -= this.Markercontainer_MemberContentChanged;
            }

            if (this.Chart.GetMarkerContainerFromProject != null)
            {
                oldMc = this.Chart.GetMarkerContainerFromProject.Invoke(false);
                if (oldMc != null)
                {
                    oldMc.MemberContentChanged -= this.Markercontainer_MemberContentChanged;
                }
            }

            // DeleteAxisGroup removes the presenter and detaches the sort-priority and enabled
            // handlers; layers lose their sequence presenters.
            foreach (var member in this.Chart.SubMember)
            {
                AxisGroup axisgroup = member as AxisGroup;
                if (axisgroup != null)
                {
                    this.DeleteAxisGroup(axisgroup);
                }

                ChartLayer chartLayer = member as ChartLayer;
                if (chartLayer != null)
                {
                    this.removedChartLayer(chartLayer);
                }
            }

            // Any presenter left over is detached from the click and invoke handlers and disposed,
            // one at a time from the front of the list.
            while (this.axisGroups.Count > 0)
            {
                this.axisGroups[0].Member_Clicked -= this.SubPresenter_Clicked;
                this.axisGroups[0].InvokeEvent -= this.SubConnector_InvokeEvent;
                this.axisGroups[0].Dispose();
                this.axisGroups.RemoveAt(0);
            }

            this.axisGroups.Clear();

        }

        /// <summary>
        /// Gets called, when the chart changed.
        /// </summary>
        protected override void OnChartChanged()
        {
            // Nothing is wired when the new chart is null; the presenter then stays empty until
            // another chart is assigned.
            base.OnChartChanged();

            if (this.Chart != null)
            {
                // Width changes of the control drive Chart.Resolution through
                // ChartControl_ClientSizeChanged.
                this.chartingChartControl.ClientSizeChanged += this.ChartControl_ClientSizeChanged;
                this.Chart.DoRescale += this.Chart_DoRescale;
                this.Chart.RefreshChartTimes += this.SetChartsScreen;
                this.Chart.ActiveMouseModeChanged += this.Chart_ActiveMouseModeChanged;
                this.Chart.PropertyChanged += this.Chart_PropertyChanged;
                this.Chart.ClearDisplay += this.Chart_ClearDisplay;
                this.Chart.DisplayWidthChanged += this.Chart_DisplayWidthChanged;
                this.Chart.ResolutionChanged += this.Chart_ResolutionChanged;
                this.Chart.MarkerContainerBindingsChanged += this.Chart_MarkerContainerBindingsChanged;
                this.Chart.PositionAbsoluteChanged += this.Chart_PositionAbsoluteChanged;
                this.Chart.ForeColorChanged += this.Chart_ForeColorChanged;
                this.Chart.AnchorTimestampChanged += this.Chart_AnchorTimestampChanged;
                this.Chart.SubMemberContentChanged += this.Chart_SubMemberContentChanged;
                this.Chart.LayerEndTimestampChanged += this.Chart_LayerEndTimestampChanged;
                this.Chart.LayerEndTimeRefreshModeChanged += this.Chart_LayerEndTimeRefreshModeChanged;

                this.chartingChartControl.TitleLabel.Text = this.Chart.Name;

                if(this.Style != null)
                {
                    this.chartingChartControl.GradientBackgroundValue = this.Style.GradientBackground;
                    // A gradient value of 1 switches the gradient off; any other value turns it on
                    // with that value.
                    this.chartingChartControl.GradientBackground = this.Style.GradientBackground != 1;
                }
                
                this.chartingChartControl.BackColor = this.Chart.DisplayColor;
                this.chartingChartControl.ForeColor = this.Chart.ForeColor;

                // NewAxisGroup creates the presenter and also watches the group for sort-priority
                // and enabled changes, in the model's order so GetInsertIdx can place each one.
                foreach (AxisGroup member in this.Chart.GetOrderedSubMember<AxisGroup>())
                {
                    this.NewAxisGroup(member);
                }

                // Chart-level markers are added to the groups; image markers are also watched, and
                // their current image is pushed to every group at once.
                MarkerContainer mc = this.Chart.SubMember.OfType<MarkerContainer>().FirstOrDefault();
                if (mc != null)
                {
                    mc.MemberContentChanged += this.Markercontainer_MemberContentChanged;
                    foreach (Marker marker in mc.SubMember.OfType<Marker>())
                    {
                        this.AddMarker(marker);
                    }

                    foreach (ImageMarker imgMarker in mc.SubMember.OfType<ImageMarker>())
                    {
                        imgMarker.UpdateImage += ImageMarker_UpdateImage;
                        // The using block disposes the bitmap after UpdateImageMarkerImage
                        // returns.
                        using (Bitmap img = imgMarker.GetCurrentImage())
                        {
                            if (img != null)
                                UpdateImageMarkerImage(img);
                        }
                    }
                }

                // Only the subscription is made here; project markers reach the groups through
                // RefreshMarkerOnAxisGroup during AddAxisGroup.
                if (this.Chart?.GetMarkerContainerFromProject != null)
                {
                    mc = this.Chart.GetMarkerContainerFromProject.Invoke(false);
                    if (mc != null)
                        mc.MemberContentChanged += this.Markercontainer_MemberContentChanged;
                }

                // Applies the model's mouse mode to the charts created above; the call posts the
                // work with BeginInvoke.
                this.Chart_ActiveMouseModeChanged(this.Chart, EventArgs.Empty);
                this.Chart.GetDisplay();
                this.Chart.Rescale();
                this.RefreshMarkerVisibility();

                // Layers are added after all groups exist, so sequence layers reach every
                // AxisGroupPresenter_C.
                foreach (ChartLayer chartlayer in this.Chart.GetChartLayers())
                {
                    this.addedChartLayer(chartlayer);
                }

                this.RefreshAGShownTimes();
                // Shown times are aligned to the current position before the position history is
                // cleared.
                this.Chart.ClearPositionStack();
            }
        }

        protected virtual void Chart_SubMemberContentChanged(object sender, SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase> e)
        {
            // Only changes inside the echo layer collection are handled; the same add and remove
            // logic as for direct chart members applies.
            if (e.Container is EchoChartLayerCollection)
            {
                if (e.Added != null)
                {
                    foreach (var member in e.Added)
                    {
                        ChartLayer chartLayer = member as ChartLayer;
                        if (chartLayer != null)
                        {
                            this.addedChartLayer((ChartLayer)member);
                        }
                    }
                }

                if (e.Removed != null)
                {
                    foreach (var member in e.Removed)
                    {
                        ChartLayer chartLayer = member as ChartLayer;
                        if (chartLayer != null)
                        {
                            this.removedChartLayer(chartLayer);
                        }
                    }
                }
            }
        }

        protected virtual void AddedMarkerContainer(MarkerContainer markerContainer)
        {
            // Only TimeMarker members are added here, whereas OnChartChanged adds every Marker.
            markerContainer.MemberContentChanged += this.Markercontainer_MemberContentChanged;
            foreach (TimeMarker marker in markerContainer.SubMember.OfType<TimeMarker>())
            {
                this.AddMarker(marker);
                this.RefreshMarkerVisibility();
            }

            foreach (ImageMarker imgMarker in markerContainer.SubMember.OfType<ImageMarker>())
            {
                imgMarker.UpdateImage += ImageMarker_UpdateImage;
                using (Bitmap img = imgMarker.GetCurrentImage())
                {
                    if (img != null)
                        UpdateImageMarkerImage(img);
                }

            }
        }

        /// <summary>
        /// Occurs, when a new member was added or removed to a chart.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The new MemberContentChanged event arguments.</param>
        protected override void Chart_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Added members are dispatched by type: axis groups get a presenter and handlers,
            // marker containers are subscribed with their markers added, chart layers are set up.
            // Removals are handled the same way in reverse, and the base handler runs last.
            foreach (var member in e.Added)
            {
                AxisGroup ag = member as AxisGroup;
                if (ag != null)
                {
                    this.NewAxisGroup(ag);
                }
                else
                {
                    MarkerContainer mc = member as MarkerContainer;
                    if (mc != null)
                    {
                        this.AddedMarkerContainer(mc);
                    }
                    else
                    {
                        ChartLayer cl = member as ChartLayer;
                        if (cl != null)
                        {
                            this.addedChartLayer(cl);
                        }
                    }
                }
            }

            foreach (var member in e.Removed)
            {
                AxisGroup ag = member as AxisGroup;
                if (ag != null)
                {
                    this.DeleteAxisGroup(ag);
                }
                else
                {
                    MarkerContainer mc = member as MarkerContainer;
                    if (mc != null)
                    {
                        // The container is unsubscribed first so no further content events arrive
                        // for it, then each of its markers is removed from all groups.
                        mc.MemberContentChanged -= this.Markercontainer_MemberContentChanged;
                        foreach (Marker marker in mc.SubMember.OfType<Marker>())
                        {
                            this.RemoveMarker(marker);
                        }
                    }
                    else
                    {
                        ChartLayer cl = member as ChartLayer;
                        if (cl != null)
                        {
                            this.removedChartLayer(cl);
                        }
                    }
                }
            }

            base.Chart_MemberContentChanged(sender, e);
        }

        /// <summary>
        /// Called when the Style is going
        /// to change.
        /// </summary>
        protected override void OnBeforeStyleChanged()
        {
            // Runs while Style still refers to the old style; setting ZoomStyle to null goes
            // through its setter, which detaches the old zoom style's handler.
            base.OnBeforeStyleChanged();
            this.Style.PropertyChanged -= this.ChartStyle_PropertyChanged;
            this.Style.StackedAxesChanged -= this.ChartStyle_StackedAxesChanged;
            this.Style.MemberContentChanged -= this.Style_MemberContentChanged;

            ZoomStyle = null;
        }

        /// <summary>
        /// Called when the Style changed.
        /// </summary>
        protected override void OnStyleChanged()
        {
            base.OnStyleChanged();

            if (this.Style != null)
            {
                this.Style.PropertyChanged += this.ChartStyle_PropertyChanged;
                this.Style.StackedAxesChanged += this.ChartStyle_StackedAxesChanged;
                this.Style.MemberContentChanged += this.Style_MemberContentChanged;

                // The first ChartZoomStyle of the new style is used, or null if it has none; the
                // setter then subscribes to it and pushes ScaleOnZoom into the charts.
                ZoomStyle = this.Style.SubMember.OfType<ChartZoomStyle>().FirstOrDefault();

                this.chartingChartControl.TitleLabel.Enabled = this.Style.ShowName;
            }
        }

        /// <summary>
        /// Occurs, when the Opening Method changed.
        /// </summary>
        protected override void OnAutoInvokeDisplayControlChanged()
        {
            foreach (AxisGroupPresenter ag in this.axisGroups)
            {
                ag.AutoInvokeDisplayControl = this.AutoInvokeDisplayControl;
            }
        }

        /// <summary>
        /// Called when a sub member was clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The target.</param>
        protected override void SubPresenter_Clicked(object sender, MeasurementMemberBase e)
        {
            // After the base handling, a click on a time marker moves the view to its position
            // with an offset of 0.2, passed to JumpToWithOffset as given.
            base.SubPresenter_Clicked(sender, e);

            TimeMarker marker = e as TimeMarker;

            if (marker != null && this.Chart != null)
            {
                this.Chart.JumpToWithOffset(marker.TimePosition, 0.2);
            }
        }

        /// <summary>
        /// Activates the Y Panning mode.
        /// <para>Indirect interface method for the Presenter.</para>
        /// </summary>
        internal override void ActivateYPanMode()
        {
            // Unlike the other activation methods this one does not need a zoom style; errors
            // raised by the model are reported instead of thrown.
            try
            {
                this.Chart.ActiveMouseMode = MouseModes.PANNING_Y;
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Activates the Y Zooming mode.
        /// <para>Indirect interface method for the Presenter.</para>
        /// </summary>
        internal override void ActivateYZoomMode()
        {
            try
            {
                // With no zoom style the mode is not changed at all. YZoom is set first because
                // Chart_ZoomEnds reads it to decide whether vertical ranges are applied.
                if (ZoomStyle != null)
                {
                    this.ZoomStyle.YZoom = true;

                    this.Chart.ActiveMouseMode = MouseModes.ZOOM_Y;
                }
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Activates the X Panning mode.
        /// <para>Indirect interface method for the Presenter.</para>
        /// </summary>
        internal override void ActivateXPanMode()
        {
            try
            {
                if (ZoomStyle != null)
                {
                    ZoomStyle.YZoom = false;
                    this.Chart.ActiveMouseMode = MouseModes.PANNING_X;
                    // After switching to an x-only mode, the axes are rescaled so each y axis
                    // returns to autoscale or its MinMax range and drops any earlier y zoom.
                    this.RescaleAxis();
                }
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Activates the X Zooming mode.
        /// <para>Indirect interface method for the Presenter.</para>
        /// </summary>
        internal override void ActivateXZoomMode()
        {
            try
            {
                if (ZoomStyle != null)
                {
                    ZoomStyle.YZoom = false;
                    this.Chart.ActiveMouseMode = MouseModes.ZOOM_X;
                    this.RescaleAxis();
                }
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Activates the X/Y Panning mode.
        /// <para>Indirect interface method for the Presenter</para>
        /// </summary>
        internal override void ActivateXYPanMode()
        {
            try
            {
                if (ZoomStyle != null)
                {
                    // XY modes keep y zooming enabled, so vertical ranges from a zoom rectangle
                    // are applied in Chart_ZoomEnds.
                    ZoomStyle.YZoom = true;
                    this.Chart.ActiveMouseMode = MouseModes.PANNING_XY;
                }
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Activates the X/Y Zooming mode.
        /// <para>Indirect interface method for the Presenter.</para>
        /// </summary>
        internal override void ActivateXYZoomMode()
        {
            try
            {
                if (ZoomStyle != null)
                {
                    ZoomStyle.YZoom = true;
                    this.Chart.ActiveMouseMode = MouseModes.ZOOM_XY;
                }
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Every child chartingControl is converted to a bitmap and drawn in one bitmap.
        /// </summary>
        /// <param name="xDpi">The horizontal resolution</param>
        /// <param name="yDpi">The vertical resolution</param>
        /// <returns>The <see cref="Bitmap"/>, with a width of the control.</returns>
        public override Bitmap DrawToBitmap(double xDpi = 96, double yDpi = 96)
        {
            // Any failure is reported through Errorhandler and gives null, so callers must handle
            // a null bitmap.
            try
            {
                return this.chartingChartControl.ToBitmap(xDpi, yDpi);
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
                return null;
            }
        }


        private void Chart_MarkerContainerBindingsChanged(object sender, MarkerContainerContentChangedEventArgs e)
        {
            // Only the content handler moves between containers here; markers already shown are
            // not added or removed by this method.
            if (e.Added != null)
            {
                e.Added.MemberContentChanged += this.Markercontainer_MemberContentChanged;
            }

            if (e.Removed != null)
            {
                e.Removed.MemberContentChanged -= this.Markercontainer_MemberContentChanged;
            }
        }

        /// <summary>
        /// A new anchor changes the anchor-relative offset, so the shown times are recomputed.
        /// </summary>
        private void Chart_AnchorTimestampChanged(object sender, EventArgs e)
        {
            this.RefreshAGShownTimes();
        }


        private void Chart_LayerEndTimeRefreshModeChanged(object sender, EventArgs e)
        {
            // Both layer end-time events lead to the same sequence update on every
            // AxisGroupPresenter_C.
            this.UpdateSequences();
        }


        private void Chart_LayerEndTimestampChanged(object sender, EventArgs e)
        {
            this.UpdateSequences();
        }

        /// <summary>
        /// A position change affects both which markers lie in view and the groups' shown times.
        /// </summary>
        protected virtual void Chart_PositionAbsoluteChanged(object sender, EventArgs e)
        {
            this.RefreshMarkerVisibility();
            this.RefreshAGShownTimes();
        }

        /// <summary>
        /// Visits each marker presenter of each group; the per-presenter overload below decides
        /// visibility.
        /// </summary>
        protected virtual void RefreshMarkerVisibility()
        {
            foreach (var marker in this.axisGroups.SelectMany(x => x.Markers))
            {
                this.RefreshMarkerVisibility(marker);
            }
        }

        /// <summary>
        /// Empty here; derived classes override it to show or hide a marker presenter.
        /// </summary>
        protected virtual void RefreshMarkerVisibility(MarkerPresenter markerPresenter)
        {
        }
        /// <summary>
        /// The event args must provide non-null Added and Removed collections, since both are
        /// enumerated without a check.
        /// </summary>
        protected virtual void Markercontainer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            foreach (Marker marker in e.Added.OfType<Marker>())
            {
                this.AddMarker(marker);
                this.RefreshMarkerVisibility();
            }

            // Image markers are only followed when the sending container belongs to this chart,
            // checked recursively; plain markers are added whatever the sender.
            if (this.Chart != null && this.Chart.Contains(sender as MarkerContainer, true))
            {
                foreach (ImageMarker imgMarker in e.Added.OfType<ImageMarker>())
                {
                    imgMarker.UpdateImage += ImageMarker_UpdateImage;

                    using (Bitmap img = imgMarker.GetCurrentImage())
                    {
                        if (img != null)
                        {
                            UpdateImageMarkerImage(img);
                        }
                    }
                }

            }
            foreach (Marker marker in e.Removed.OfType<Marker>())
            {
                this.RemoveMarker(marker);
            }

            // A removed image marker clears the image on every group, not only the one it came
            // from.
            foreach (ImageMarker imgMarker in e.Removed.OfType<ImageMarker>())
            {
                imgMarker.UpdateImage -= ImageMarker_UpdateImage;

                foreach (AxisGroupPresenter groupPresenter in this.axisGroups)
                {
                    groupPresenter.ClearImage();
                }
            }
        }

        /// <summary>
        /// Any conversion failure is caught and, like null args, ends in
        /// UpdateImageMarkerImage(null), which clears the image on all groups.
        /// </summary>
        protected void ImageMarker_UpdateImage(object sender, BitmapArgs e)
        {
            if (e != null)
            {
                try
                {
                    using (Bitmap image = ConvertHelper.ConvertToBitmap(e.ByteImage.ImageData))
                    {
                        UpdateImageMarkerImage(image);
                        // Returning here skips the null update below; the bitmap is disposed when
                        // the using block is left.
                        return;
                    }
                }
                catch (Exception)
                { }
            }
            UpdateImageMarkerImage(null);
        }

        protected void UpdateImageMarkerImage(Bitmap bitmap)
        {
            foreach (AxisGroupPresenter groupPresenter in this.axisGroups)
            {

                groupPresenter.UpdateImage(bitmap);
            }
        }

        /// <summary>
        /// Called when the Get Starttime event occurred.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The args.</param>
        protected void Agp_GetStartTime(object sender, GetStartTimeArgs e)
        {
            // Groups ask for the start time through this event; the value comes from the chart
            // model each time.
            e.StartTime = this.Chart.StartTime;
        }

        /// <summary>
        /// Called when the Values for Channels should be refreshed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="holder">The channel container.</param>
        protected void Agc_RefreshChannelData(object sender, Channel holder)
        {
            // The channel argument is not used; the whole chart is asked to fetch display data
            // again.
            this.Chart.GetDisplay();
        }

        /// <summary>
        /// Called to check whether the chart is live.
        /// </summary>
        /// <returns>True, if the chart is live.</returns>
        private bool GetIsLiveCharting()
        {
            // With no chart the groups are told the chart is live.
            return this.Chart == null || this.Chart.Live;
        }

        /// <summary>
        /// Gets the current license state.
        /// </summary>
        /// <returns>The LayerLicenseState.</returns>
        private LayerLicenseState GetCurrentLayerLicense()
        {
            // With no chart the groups get LayerLicenseState.Full.
            if (this.Chart != null)
            {
                return this.Chart.GetLayerLicenseState();
            }
            else
            {
                return LayerLicenseState.Full;
            }
        }

        /// <summary>
        /// Occurs, when the OMF ChartingControl was clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The MouseEventArgs.</param>
        private void ChartingChartControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clicks on the control outside any canvas are passed to the base handling as chart
            // element clicks.
            this.ChartElement_Clicked(sender, e);
        }

        /// <summary>
        /// Occurs, when the foreColor of the View was changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void ChartingChartControl_ForeColorChanged(object sender, EventArgs e)
        {
            // The control color is forced back to the model color; assigning an equal color does
            // not raise ForeColorChanged in WinForms, so this does not recurse.
            if (this.Chart != null)
            {
                this.chartingChartControl.ForeColor = this.Chart.ForeColor;
            }
        }

        /// <summary>
        /// Occurs, when the wheelEndTimer reaches its interval.
        /// <para>Stops the timer and updates the DisplayWidth.</para>
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void WheelEndTimer_Tick(object sender, EventArgs e)
        {
            // Commits the pending wheel width to the model, clears it so SetChartsScreen goes back
            // to the model width, and stops the timer; a model error is reported and the pending
            // width is then kept.
            try
            {
                this.Chart.DisplayWidth = this.newWheelDWidth;
                this.newWheelDWidth = 0;
                this.wheelEndTimer.Stop();
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Only TimeMarker members are added; a null container is ignored.
        /// </summary>
        protected virtual void RefreshMarker(MarkerContainer markerContainer)
        {
            if (markerContainer != null)
            {
                foreach (var member in markerContainer.SubMember.OfType<TimeMarker>())
                {
                    this.AddMarker(member);
                    this.RefreshMarkerVisibility();
                }
            }
        }

        /// <summary>
        /// Occurs, when the StackedAxis value changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ChartStyle_StackedAxesChanged(object sender, EventArgs e)
        {
            // Runs on the UI thread: live display is stopped, layout suspended, all charts and
            // presenters torn down and rebuilt in the new mode, then markers refilled.
            this.Invoke(new MethodInvoker(delegate
            {
                bool isLive = false;
                try
                {
                    if (this.chartingChartControl.Charts.Count > 0)
                    {
                        int markerXheader = this.chartingChartControl.Charts[0].MarkerXHeaderPlaceholder;
                        int markerYheader = this.chartingChartControl.Charts[0].MarkerYHeaderPlaceholder;
                    }

                    isLive = this.Chart.Live;
                    if (isLive)
                        this.Chart.StopDisplay();

                    // Suspension is set unconditionally and in finally reset to false, not to the
                    // earlier state.
                    this.chartingChartControl.LayoutSuspended = true;
                    // remove charting
                    this.RemoveCharting();

                    // set the layout new.
                    this.SetLayout();

                    //fill markers new in layout.
                    this.RefreshMarker(this.Chart.SubMember.OfType<MarkerContainer>().FirstOrDefault());

                    if (this.Chart.GetMarkerContainerFromProject != null)
                    {
                        this.RefreshMarker(this.Chart.GetMarkerContainerFromProject.Invoke(false));
                    }
                }
                finally
                {
                    this.chartingChartControl.LayoutSuspended = false;
                    // A live chart is restarted. In Reply, AutoStop and Reply_SVDX states the
                    // display is renewed and trigger markers are either refreshed, when they
                    // exist, or reloaded, when none remain after RemoveCharting cleared them.
                    if (isLive)
                    {
                        this.Chart.StartDisplay();
                    }
                    else if (this.Chart.ScopeState == ScopeViewState.Reply
                        || this.Chart.ScopeState == ScopeViewState.AutoStop
                        || this.Chart.ScopeState == ScopeViewState.Reply_SVDX)
                    {
                        this.Chart.RenewDisplay();
                        foreach (var trigger in this.triggerGroups)
                        {
                            if (trigger.MarkerCount > 0)
                            {
                                trigger.RefreshAllMarker();
                            }
                            else
                            {
                                trigger.ReloadAllMarker();
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Runs on the UI thread after a pan. Redraw is turned off and the x axes are handled by
        /// the derived class; the y axes are only moved in the PANNING_Y and PANNING_XY modes.
        /// </summary>
        private void Canvas_PanningEnds(object sender, MouseCancelEventArgs e)
        {
            this.Invoke(new MethodInvoker(delegate
            {
                try
                {
                    e.Redraw = false;
                    this.RefreshXAchesAfterPanning(sender as ChartCanvasBase, e.RelativeMoveX);

                    if (this.Chart.ActiveMouseMode == MouseModes.PANNING_Y ||
                        this.Chart.ActiveMouseMode == MouseModes.PANNING_XY)
                    {
                        // With ScaleOnZoom, or with no zoom style, a linear axis only stops
                        // autoscaling and rescales; no shift is applied by this code. A
                        // logarithmic axis is shifted as in the other branch.
                        if (ZoomStyle?.ScaleOnZoom ?? true)
                        {
                            foreach (TwinCAT.Scope2.Charting.ChartingBase.Axis axis in (sender as ChartCanvasBase).ParentChart.YAxes)
                            {
                                if (!axis.Logarithmic)
                                {
                                    axis.Autoscale = false;

                                    axis.ReScale();
                                }
                                else
                                {
                                    // The range is treated as base-10 exponents and the shift is
                                    // rounded to whole decades. Example: range 0..3, RelativeMoveY
                                    // 0.4, shift 1.2 rounds to 1, giving 1..4 and a manual range
                                    // of 10..10000.
                                    double diffD = axis.DisplayRange.Difference * e.RelativeMoveY;
                                    diffD = Math.Round(diffD);
                                    double min = axis.DisplayRange.Min.ExplicitDouble + diffD;
                                    double max = axis.DisplayRange.Max.ExplicitDouble + diffD;
                                    double pmin = Math.Pow(10, min);
                                    double pmax = Math.Pow(10, max);

                                    TwinCAT.Scope2.Charting.ChartingBase.ValueRange vr = new TwinCAT.Scope2.Charting.ChartingBase.ValueRange(pmin, pmax);
                                    axis.Autoscale = false;
                                    axis.ManualRange = vr;
                                }
                            }
                        }
                        else
                        {
                            foreach (TwinCAT.Scope2.Charting.ChartingBase.Axis axis in (sender as ChartCanvasBase).ParentChart.YAxes)
                            {

                                if (!axis.Logarithmic)
                                {
                                    // Linear shift by a fraction of the visible span; for example
                                    // range 0..100 with RelativeMoveY 0.25 becomes 25..125.
                                    var diff = axis.DisplayRange.Difference * e.RelativeMoveY;
                                    var min = axis.DisplayRange.Min.ExplicitDouble + diff;
                                    var max = axis.DisplayRange.Max.ExplicitDouble + diff;

                                    TwinCAT.Scope2.Charting.ChartingBase.ValueRange vr = new TwinCAT.Scope2.Charting.ChartingBase.ValueRange(min, max);
                                    axis.Autoscale = false;
                                    axis.ManualRange = vr;
                                }
                                else
                                {
                                    var diffD = axis.DisplayRange.Difference * e.RelativeMoveY;
                                    diffD = Math.Round(diffD);
                                    var min = axis.DisplayRange.Min.ExplicitDouble + diffD;
                                    var max = axis.DisplayRange.Max.ExplicitDouble + diffD;
                                    double pmin = Math.Pow(10, min);
                                    double pmax = Math.Pow(10, max);

                                    TwinCAT.Scope2.Charting.ChartingBase.ValueRange vr = new TwinCAT.Scope2.Charting.ChartingBase.ValueRange(pmin, pmax);
                                    axis.Autoscale = false;
                                    axis.ManualRange = vr;
                                }
                            }
                        }
                    }

                    // One layout update for the whole pan, after all axes have their new ranges.
                    this.chartingChartControl.ForceDetermin(false);
                }
                catch (Exception ex)
                {
                    this.Errorhandler(ex);
                }
            }));
        }
        /// <summary>
        /// Horizontal axes always take the zoomed range. Vertical axes take it only when the zoom
        /// style allows y zoom, or when there is no zoom style, and then zoomActive is set.
        /// </summary>
        protected virtual void Chart_ZoomEnds(object sender, ZoomEventArgs e)
        {
            this.Invoke(new MethodInvoker(delegate
            {
                try
                {
                    foreach (TwinCAT.Scope2.Charting.ChartingBase.Axis axis in e.AxisRanges.Keys)
                    {
                        if (axis.Direction == Orientation.Horizontal)
                        {
                            TwinCAT.Scope2.Charting.ChartingBase.ValueRange vr = e.AxisRanges[axis];

                            axis.Autoscale = false;
                            axis.ManualRange = vr;
                        }
                        else
                        {
                            if (ZoomStyle?.YZoom ?? true)
                            {
                                this.zoomActive = true;
                                axis.Autoscale = false;
                                axis.ManualRange = e.AxisRanges[axis];
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.Errorhandler(ex);
                }
            }));

            // Runs after the Invoke has finished, so the model reads the ranges just set on the
            // charting axes.
            this.UpdateAxisGroupDisplayValues();
        }

        /// <summary>
        /// Copies each charting axis display range into its MinMaxRangeAxis model, so the model
        /// values follow zooms made in the UI.
        /// </summary>
        protected virtual void UpdateAxisGroupDisplayValues()
        {
            foreach (var axisGroupPresenter in this.axisGroups)
            {
                foreach (var axisPresenter in axisGroupPresenter.AxisPresenter.OfType<AxisPresenter_SingleChartingAxis>())
                {
                    if (axisPresenter.Axis is MinMaxRangeAxis range)
                    {
                        range.DisplayMin = axisPresenter.ChartingAxis.DisplayRange.Min.ExplicitDouble;
                        range.DisplayMax = axisPresenter.ChartingAxis.DisplayRange.Max.ExplicitDouble;
                    }
                }
            }
        }

        private void Chart_ClearDisplay(object sender, EventArgs e)
        {
            this.ClearDisplay();
        }

        /// <summary>
        /// Called if ForeColor changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The eventargs.</param>
        private void Chart_ForeColorChanged(object sender, EventArgs e)
        {
            if (this.chartingChartControl != null)
            {
                this.chartingChartControl.ForeColor = this.Chart.ForeColor;
            }
        }

        /// <summary>
        /// Called if the size of the chart has changed.
        /// <para>Changes the Resolution of the Chart.</para>
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void ChartControl_ClientSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Resolution equals the client width in pixels, e.g. 800 px gives 800;
                // Chart_ResolutionChanged then passes it to every group.
                this.Chart.Resolution = (uint)this.chartingChartControl.ClientRectangle.Width;
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Called when the ChartStyle property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The name of the property.</param>
        private void ChartStyle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other properties are filtered out before anything is posted; BeginInvoke returns at
            // once and the control updates later on the UI thread.
            if (e.PropertyName == "ShowName" || e.PropertyName == nameof(Style.ToolTipEnabled) || e.PropertyName == nameof(Style.GradientBackground))
            {
                this.BeginInvoke(new MethodInvoker(delegate
                {
                    switch (e.PropertyName)
                    {
                        case "ShowName":
                            this.chartingChartControl.TitleLabel.Enabled = this.Style.ShowName;
                            break;
                        case "ToolTipEnabled":
                            foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in this.chartingChartControl.Charts)
                            {
                                chart.Canvas.DataPointToolTip = this.Style.ToolTipEnabled;
                            }
                            break;
                        // Same rule as in OnChartChanged: gradient value 1 turns the gradient off.
                        case nameof(Style.GradientBackground):
                            this.chartingChartControl.GradientBackgroundValue = this.Style.GradientBackground;
                            this.chartingChartControl.GradientBackground = this.Style.GradientBackground != 1;
                            break;
                    }
                }));
            }
        }

        private void Chart_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the name and display color change the control; the update is posted
            // asynchronously to the UI thread.
            if (e.PropertyName == "Name" || e.PropertyName == "DisplayColor")
            {
                this.BeginInvoke(new MethodInvoker(delegate
                {
                    switch (e.PropertyName)
                    {
                        case "Name":
                            this.chartingChartControl.TitleLabel.Text = this.Chart.Name;
                            break;
                        case "DisplayColor":
                            this.chartingChartControl.BackColor = this.Chart.DisplayColor;
                            break;
                    }
                }));
            }
        }

        /// <summary>
        /// The click selects the axis group whose chart owns the clicked canvas. When groups share
        /// one chart, the first matching presenter in list order is selected.
        /// </summary>
        private void Canvas_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Select the according AxisGroup
                foreach (AxisGroupPresenter_C tgc in this.axisGroups.OfType<AxisGroupPresenter_C>())
                {
                    if (tgc.Chart.Canvas == sender)
                    {
                        this.SubPresenter_Clicked(this, tgc.AxisGroup);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Errorhandler(ex);
            }
        }

        /// <summary>
        /// Display values are copied into the model only when the chart's AutoZoom is on; the
        /// command opened at zoom start is then ended with false.
        /// </summary>
        private void Canvas_ZoomActionEnds(object sender, EventArgs e)
        {
            ChartCanvasBase canvasSender = sender as ChartCanvasBase;
            if (canvasSender != null && canvasSender.ParentChart != null &&
                canvasSender.ParentChart.AutoZoom)
            {
                this.UpdateAxisGroupDisplayValues();
            }
            if (this.canvasZoomMultiCommand != null)
            {
                this.Chart.EndPositionMultiCommand(this.canvasZoomMultiCommand, false);
            }
        }

        /// <summary>
        /// A new command is opened for each zoom or wheel start and stored in
        /// canvasZoomMultiCommand for Canvas_ZoomActionEnds.
        /// </summary>
        private void Canvas_ZoomStarted(object sender, EventArgs e)
        {
            this.canvasZoomMultiCommand = this.Chart.StartPositionMultiCommand();
        }

        /// <summary>
        /// Only data context menus get items: add-marker items for the clicked channel and time,
        /// then an update-position and a go-to-position item when the base class offers them.
        /// </summary>
        protected virtual void Canvas_AddItemsToContextMenu(object sender, EventArgs e)
        {
            if (e is DataContextMenuEventArgs dce)
            {
                List<ContextMenuItem> items = PrepairAddMarkerItems(dce.SymbolName, dce.Time, dce.XValue, dce.YValue);
                if (items != null)
                {
                    foreach (ContextMenuItem item in items)
                    {
                        dce.MenuContextItems.Add(item);
                    }
                }
                ContextMenuItem updatePositionItem = PrepairUpdateMarkerPositionItem(dce.SymbolName, dce.Time, dce.XValue, dce.YValue);
                if (updatePositionItem != null)
                {
                    dce.MenuContextItems.Add(updatePositionItem);
                }

                ContextMenuItem gotoPositionItem = PrepairGotoMarkerPositionItem(dce.SymbolName);
                if (gotoPositionItem != null)
                {
                    dce.MenuContextItems.Add(gotoPositionItem);
                }
            }
        }

        /// <summary>
        /// Posted with BeginInvoke, which lets the event return before SetMouseMode applies the
        /// mode on the UI thread.
        /// </summary>
        private void Chart_ActiveMouseModeChanged(object sender, EventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(delegate
            {
                this.SetMouseMode(this.Chart.ActiveMouseMode);
            }));
        }

        private void Chart_ResolutionChanged(object sender, EventArgs e)
        {
            // Each group gets the model resolution directly; nothing else is refreshed.
            foreach (AxisGroupPresenter ag in this.axisGroups)
            {
                ag.Resolution = this.Chart.Resolution;
            }
        }

        /// <summary>
        /// Width first, then marker visibility and shown times, since both depend on the new width.
        /// </summary>
        protected virtual void Chart_DisplayWidthChanged(object sender, EventArgs e)
        {
            foreach (AxisGroupPresenter ag in this.axisGroups)
            {
                ag.DisplayWidth = this.Chart.DisplayWidth;
            }
            this.RefreshMarkerVisibility();
            this.RefreshAGShownTimes();
        }

        /// <summary>
        /// Re-Add the axis group if Enabled changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event</param>
        private void AxisGroup_EnabledChanged(object sender, EventArgs e)
        {
            // Re-Add the axis group if Enabled changed
            AxisGroup ag = sender as AxisGroup;
            if (ag != null)
            {
                // ChartPause is disposed when the using block ends, after the group is added or
                // removed.
                using (var pause = new ChartPause(this.Chart))
                {
                    if (ag.Enabled)
                    {
                        this.AddAxisGroup(ag);
                    }
                    else
                    {
                        this.RemoveAxisGroup(ag);
                    }
                }
            }
        }
        /// <summary>
        /// Re-Add the axis group if the priority is changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event</param>
        private void AxisGroup_SortPriorityChanged(object sender, EventArgs e)
        {
            // Re-Add the axis group if the priority is changed
            AxisGroup ag = sender as AxisGroup;
            // Disabled groups have no presenter, so a priority change only re-adds enabled ones.
            if (ag != null && ag.Enabled)
            {
                this.ReAddAxisGroup(ag);
            }
        }

        /// <summary>
        /// Removing first makes GetInsertIdx place the group again according to its new position in
        /// the chart's order.
        /// </summary>
        private void ReAddAxisGroup(AxisGroup ag)
        {
            using (var pause = new ChartPause(this.Chart))
            {
                this.RemoveAxisGroup(ag);
                this.AddAxisGroup(ag);
            }
        }

        /// <summary>
        /// Adds the axisgroup and connects necessary eventhandler.
        /// </summary>
        /// <param name="ag">The axisgroup</param>
        private void NewAxisGroup(AxisGroup ag)
        {
            // The handlers are attached after the presenter is added, so an enabled or priority
            // change re-adds the group.
            this.AddAxisGroup(ag);

            ag.SortPriorityChanged += this.AxisGroup_SortPriorityChanged;
            ag.EnabledChanged += this.AxisGroup_EnabledChanged;
        }

        /// <summary>
        /// Deletes the axisgroup and disconnects necessary eventhandler.
        /// </summary>
        /// <param name="ag">The axisgroup</param>
        private void DeleteAxisGroup(AxisGroup ag)
        {
            // Mirror of NewAxisGroup: presenter removed first, then the group's handlers detached.
            this.RemoveAxisGroup(ag);

            ag.SortPriorityChanged -= this.AxisGroup_SortPriorityChanged;
            ag.EnabledChanged -= this.AxisGroup_EnabledChanged;
        }

        private void Style_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // When several zoom styles are added at once the last one wins; any removed zoom style
            // sets ZoomStyle to null, even if it was not the active one.
            foreach (var member in e.Added.OfType<ChartZoomStyle>())
            {
                ZoomStyle = member;
            }

            foreach (var member in e.Removed.OfType<ChartZoomStyle>())
            {
                ZoomStyle = null;
            }
        }

        protected virtual void ChartLayer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            var chartLayer = sender as ChartLayer;

            if (chartLayer != null)
            {
                // A layer only becomes a sequence layer when the added RefDataCollectors are its
                // first.
                if (e.Added != null && e.Added.OfType<RefDataCollector>().Any() && chartLayer.GetSubMember<RefDataCollector>().Count() == e.Added.OfType<RefDataCollector>().Count())
                {
                    this.addSequenceChartLayer(chartLayer);
                }

                // Sequence presenters are removed only when the layer holds no RefDataCollector
                // after the removal. Example: a layer with 0 collectors gets 2 added, 2 equals 2,
                // so it is added; one with 1 that gets 1 more gives 2 against 1, so nothing is
                // added again.
                if (e.Removed != null && e.Removed.OfType<RefDataCollector>().Any() && !chartLayer.Any<RefDataCollector>())
                {
                    this.removeSequenceChartLayer(chartLayer);
                }
            }
        }

        #region IDisposable

        /// <summary>
        /// IDisposable implementation.
        /// <para>Disconnects eventhandler.</para>
        /// </summary>
        /// <param name="disposing">True if Dispose called, false in the Finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing; the base class is disposed first,
            // then, on explicit disposal only, the control and chart events are detached and the
            // chart control is disposed.
            if (!this.disposed)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    // Sever from chart
                    this.chartingChartControl.ClientSizeChanged -= this.ChartControl_ClientSizeChanged;
                    this.wheelEndTimer.Tick -= this.WheelEndTimer_Tick;

                    this.chartingChartControl.MouseClick -= this.ChartingChartControl_MouseClick;
                    this.chartingChartControl.ForeColorChanged -= this.ChartingChartControl_ForeColorChanged;

                    // Unhook child control events
                    foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in this.chartingChartControl.Charts)
                    {
                        chart.ZoomEnds -= this.Chart_ZoomEnds;

                        chart.Canvas.PanningEnds -= this.Canvas_PanningEnds;
                        chart.Canvas.MouseClick -= this.Canvas_MouseClick;
                        chart.Canvas.ZoomEnds -= this.Canvas_ZoomActionEnds;
                        chart.Canvas.ScaleWheelEnds -= this.Canvas_ZoomActionEnds;
                        chart.Canvas.AddItemsToContextMenu -= this.Canvas_AddItemsToContextMenu;
                    }
                    // Dispose of chart.
                    this.chartingChartControl.Dispose();
                }
            }
        }

        /// <summary>
        /// The finalizer passes false, so only the base disposal runs and no managed event handlers
        /// are touched.
        /// </summary>
        ~ChartPresenter()

        {
            this.Dispose(false);

            GC.SuppressFinalize(this);
        }

        #endregion IDisposable
    }
}
