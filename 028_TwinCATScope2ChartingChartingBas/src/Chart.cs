/*
 * Runs one chart: a canvas made by a factory, X and Y axis collections, graphs bound to one X and
 * one Y axis, cursors, and the marker headers that label those cursors around the canvas. Mouse
 * gestures on the canvas (drag zoom, wheel zoom, panning, modify selection) become new axis
 * ranges. With AutoZoom or AutoPanning set, those ranges are written straight to the axes;
 * otherwise they are packed into a ZoomEventArgs and passed out through ZoomEnds. Cursor and
 * cursor-element changes made off the parent control's UI thread are queued under locks, and
 * Validate replays them once it runs on that thread. SetPreferredSize measures the space this
 * chart needs around its canvas, SetMaxCanvasMargin lines that space up with other charts, and
 * SetLayout then places the canvas, axes, title and marker headers. RefreshMarker shrinks or
 * groups overlapping headers, and a minimal-header group of more than four can be browsed in a
 * popup list.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using TwinCAT.Scope2.Charting.ChartingBase.Properties;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public class Chart : ChartElement
    {
        /// <summary>
        /// Smallest span in pixels of a grouped marker header. Narrower groups are widened to about
        /// this size, and outbound vertical groups use it as their column width.
        /// </summary>
        private const int MIN_GROUP_SIZE = 15;

        /// <summary>
        /// Two entries: index 0 is the row and index 1 the column. SetContainerPosition replaces
        /// the whole array, and ContainerPosition wraps it read-only.
        /// </summary>
        private int[] containerPosition;
        /// <summary>
        /// Height reserved between the title and the canvas for marker headers of the X axes.
        /// SetLayout recomputes it on each layout pass from MeasureXAxes plus offsetMargin.Top.
        /// </summary>
        private int markerXHeaderPlaceholder;
        /// <summary>
        /// Lower bound applied by MeasureXAxes, so the band above the canvas never gets smaller
        /// than this, even when no marker header is shown.
        /// </summary>
        private int minXHeaderPlaceholder;
        /// <summary>
        /// Width reserved right of the canvas for marker headers of the Y axes. SetLayout
        /// recomputes it on each pass from MeasureYAxes plus offsetMargin.Right.
        /// </summary>
        private int markerYHeaderPlaceholder;
        private int minYHeaderPlaceholder;
        private ChartCanvasBase canvas;
        private ChartElementCollection<Axis> xAxes;
        private ChartElementCollection<Axis> yAxes;
        private GraphCollection graphs;
        private bool autoZoom;
        private bool autoPanning;
        /// <summary>
        /// When false, markers whose cursor lies outside the chart area are dropped from header
        /// layout, and the offside blocking flags stay false.
        /// </summary>
        private bool _ShowOutsideCanvasMarker = false;
        private CursorCollection cursors;
        /// <summary>
        /// Public observable cursor list. Its CollectionChanged handler creates and removes the
        /// cursor lines on the canvas and keeps the legacy CursorCollection in step. Writes go
        /// through CursorCollectionLock.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ICursor> _CursorCollection;
        /// <summary>
        /// A zero width or height means that dimension falls back to the canvas's own preferred
        /// size in SetPreferredSize.
        /// </summary>
        private Size _MinCanvasSize = new Size(0, 0);
        private bool scaleAfterZoom;
        private TextLabel titleLabel;
        private WeightFactor widthSizeWeight;
        private WeightFactor heightSizeWeight;
        /// <summary>
        /// Copy of each X axis DisplayRange, taken when a wheel gesture starts. Index i belongs to
        /// xAxes[i]. Used to restore the ranges on cancel, or after reporting when AutoZoom is off.
        /// </summary>
        private ValueRange[] resetXScaleRanges;
        private ValueRange[] resetYScaleRanges;
        public System.Action<Exception> DXMemoryExp = null;
        /// <summary>
        /// This flag and the three below are set by RefreshMarker. The header-size checks read them
        /// to decide whether header packing must stop at the canvas edge instead of the chart edge.
        /// </summary>
        private bool TopLeft_BlockedFromOffsideMarker = false;
        private bool TopRight_BlockedFromOffsideMarker = false;
        private bool TopRight_BlockedFromVerticalMarker = false;
        private bool TopRight_BlockedFromHorizontalMarker = false;
        /// <summary>
        /// Space this chart alone needs around its canvas: title, axes, marker header bands and
        /// margin. GetPreferredCanvasMargin fills it, and GetMaximumCanvasMargin folds it into a
        /// maximum over several charts.
        /// </summary>
        private Padding fullCanvasMargin;
        /// <summary>
        /// Extra space added so this chart's canvas lines up with neighbouring charts.
        /// SetPreferredSize and SetMaxCanvasMargin reset it to zero, and SetLayout consumes it.
        /// </summary>
        private Padding offsetMargin;

        private object CursorCollectionLock = new object();
        private object waitingLock = new object();
        private object waitingRemLock = new object();
        /// <summary>
        /// Cursor elements handed to AddCursorElement off the UI thread. RemovedCursorElement takes
        /// an element out of here if it was never added, and Validate drains the rest.
        /// </summary>
        private List<CursorElement> waitingElements = new List<CursorElement>();
        /// <summary>
        /// Pending removals with their dispose flag. Dictionary.Add throws on a key that is already
        /// present, so an element can be queued for removal only once between two Validate passes.
        /// </summary>
        private Dictionary<CursorElement, bool> waitingRemoveElements = new Dictionary<CursorElement, bool>();

        private object singleCursorLock = new object();
        /// <summary>
        /// Cursors added off the UI thread. Guarded by singleCursorLock and replayed by Validate.
        /// </summary>
        private List<ICursor> addedCursor = new List<ICursor>();

        private object singleRemoveCursorLock = new object();
        /// <summary>
        /// Cursors removed off the UI thread. Guarded by singleRemoveCursorLock and replayed by
        /// Validate.
        /// </summary>
        private List<ICursor> removedCursor = new List<ICursor>();

        public bool DefaultMouseWheelZoom { get; set; }=true;
        /// <summary>
        /// Lower bound for the left and right margins that _UpdateMargin_CalcWidthMargin derives
        /// from X axis label widths.
        /// </summary>
        public int RightMarging_WithXAxes = 25;
        public int LeftMarging_WithXAxes = 25;
        /// <summary>
        /// When true, a zoom is applied only if the new span is larger than one ten-thousandth of
        /// the axis ConnectedRange. For a connected range of 0..1000 the threshold is 0.1.
        /// </summary>
        private bool isZoomLimited = true;
        /// <summary>
        /// Header groups found in the last horizontal marker pass. IsIncludedInLargeHeaderGroup
        /// reads them between layout passes.
        /// </summary>
        private List<List<Marker>> horizontalHeaderGroups = new List<List<Marker>>();
        private List<List<Marker>> verticalHeaderGroups = new List<List<Marker>>();

        /// <summary>
        /// The canvas is created first because the axis-added handlers register grids on it.
        /// InitLocals then adds the title label as a sub-element.
        /// </summary>
        public Chart(ChartElement parent, ChartFactoryBase factory) : base(parent)
        {
            InitCanvas(factory);
            InitAxes();
            InitLocals();
            InitCursor();
        }

        /// <summary>
        /// Same setup as the other constructor, but anchored to a control and keeping the optional
        /// error callback in DXMemoryExp.
        /// </summary>
        public Chart(ChartControl parentControl, ChartFactoryBase factory, Action<Exception> ErrorHandler = null) : base(parentControl)
        {
            this.DXMemoryExp = ErrorHandler;
            InitCanvas(factory);
            InitAxes();
            InitLocals();
            InitCursor();
        }

        /// <summary>
        /// The title starts disabled. Toggling it sets LayoutChanged and reruns SetLayout at once,
        /// because the title height moves the canvas and every axis.
        /// </summary>
        private void InitLocals()
        {
            this.Name = string.Format("Chart ({0})", base.elementNumber);
            this.titleLabel = new TextLabel(this)
            {
                Enabled = false
            };
            this.titleLabel.EnabledChanged += delegate (object sender, EventArgs args) { this.LayoutChanged = true; this.SetLayout(); };
            this.Margin = new Padding(20, 10, 20, 5);
            this.graphs = new GraphCollection();
            this.widthSizeWeight = new WeightFactor(1.0f);
            this.heightSizeWeight = new WeightFactor(1.0f);
            this.SubElements.Add(titleLabel);
            // The chart starts at row 0, column 0 until SetContainerPosition is called.
            this.containerPosition = new int[] { 0, 0 };
        }

        /// <summary>
        /// The factory builds the canvas for this chart. The canvas's zoom, panning, wheel and
        /// modify-selection events feed the handlers below, and its minimum size is 100 by 20
        /// pixels.
        /// </summary>
        private void InitCanvas(ChartFactoryBase factory)
        {
            this.canvas = factory.CreateChart(this);
            this.canvas.ZoomEnds += new EventHandler<MouseCancelEventArgs>(this.canvas_ZoomEnds);
            this.canvas.PanningEnds += new EventHandler<MouseCancelEventArgs>(this.canvas_PanningEnds);
            this.canvas.ScaleWheelStarts += new EventHandler<ScaleEventArgs>(this.canvas_ScaleWheelStarts);
            this.canvas.ScaleWheelScaling += new EventHandler<ScaleEventArgs>(this.canvas_ScaleWheelScaling);
            this.canvas.ScaleWheelEnds += new EventHandler<ScaleEventArgs>(this.canvas_ScaleWheelEnds);
            this.canvas.ModifySelectionEnds += new EventHandler<MouseCancelEventArgs>(this.canvas_ModifySelectionEnds);
            // The canvas is parented to the hosting control, not to this element, so it is
            // positioned in that control's client coordinates.
            this.canvas.Parent = this.ParentControl;
            this.canvas.BackColor = SystemColors.Control;
            this.canvas.MinimumSize = new Size(100, 20);
        }

        /// <summary>
        /// True whenever DefaultMouseWheelZoom is set. Otherwise the canvas reports whether the
        /// zoom modifier key is held, with true when there is no canvas. All three wheel handlers
        /// return early when this is false.
        /// </summary>
        public bool ZoomWithMouseWheel
        {
            get
            {
                if (false == DefaultMouseWheelZoom)
                    return canvas?.ZoomModeKeyPressed ?? true;

                return true;
            }
        }
        /// <summary>
        /// DragEventArgs carries screen coordinates, so the point is converted to the host
        /// control's client space before the hit test. The canvas gets the drop first; the base
        /// class handles it only if the canvas does not.
        /// </summary>
        internal override bool RaiseDragDrop(DragEventArgs e)
        {
            Point locationOnControl = ParentControl.PointToClient(new Point(e.X, e.Y));
            if (Canvas.Bounds.Contains(locationOnControl))
            {
                if (RaiseDragDrop(Canvas, e))
                {
                    return true;
                }
            }

            return base.RaiseDragDrop(e);
        }

        /// <summary>
        /// Same routing as RaiseDragDrop: canvas first when the pointer is over it, then the base
        /// class.
        /// </summary>
        internal override bool RaiseDragOver(DragEventArgs e)
        {
            Point locationOnControl = ParentControl.PointToClient(new Point(e.X, e.Y));
            if (Canvas.Bounds.Contains(locationOnControl))
            {
                if (RaiseDragOver(Canvas, e))
                {
                    return true;
                }
            }

            return base.RaiseDragOver(e);
        }

        /// <summary>
        /// Two cursor collections are cross-wired. Legacy add and remove events call AddCursor and
        /// RemoveCursor on the observable list, and observable adds put Cursor objects into the
        /// legacy list only when missing. Those Contains checks keep the two updates from bouncing
        /// back and forth.
        /// </summary>
        private void InitCursor()
        {
            this.cursors = new CursorCollection();
            this.cursors.CursorCollectionCleared += cursors_CursorCollectionCleared;
            this.cursors.CursorRemoved += Cursors_CursorRemoved;
            this.cursors.CursorAdded += Cursors_CursorAdded;


            _CursorCollection = new System.Collections.ObjectModel.ObservableCollection<ICursor>();
            _CursorCollection.CollectionChanged += CursorCollection_CollectionChanged;
        }

        public ReadOnlyCollection<int> ContainerPosition
        {
            get { return new ReadOnlyCollection<int>(containerPosition); }
        }

        /// <summary>
        /// Replaces both coordinates at once and invalidates the layout so the container can
        /// re-place this chart.
        /// </summary>
        public void SetContainerPosition(int rowPosition, int columnPosition)
        {
            containerPosition = new int[] { rowPosition, columnPosition };
            InvalidateLayout();
        }

        public int GetRowPosition()
        {
            // Index 0 of containerPosition is the row.
            return containerPosition[0];
        }

        public int GetColumnPosition()
        {
            return containerPosition[1];
        }

        /// <summary>
        /// Raises the event and invalidates only when the value really changes. SetLayout writes
        /// this property on every pass, and an unchanged value must not trigger another layout.
        /// </summary>
        public int MarkerXHeaderPlaceholder
        {
            get { return this.markerXHeaderPlaceholder; }
            set
            {
                if (this.markerXHeaderPlaceholder != value)
                {
                    this.markerXHeaderPlaceholder = value;
                    if (this.MarkerXHeaderPlaceholderChanged != null)
                    {
                        this.MarkerXHeaderPlaceholderChanged(this, EventArgs.Empty);
                    }
                    this.InvalidateLayout();
                }
            }
        }

        public event EventHandler MarkerXHeaderPlaceholderChanged;

        public int MinXHeaderPlaceholder
        {
            get { return minXHeaderPlaceholder; }
            set
            {
                if (minXHeaderPlaceholder != value)
                {
                    minXHeaderPlaceholder = value;
                    if (MinXHeaderPlaceholderChanged != null)
                    {
                        MinXHeaderPlaceholderChanged(this, EventArgs.Empty);
                    }
                    InvalidateLayout();
                }
            }
        }

        public event EventHandler MinXHeaderPlaceholderChanged;

        /// <summary>
        /// The setter is internal because only SetLayout derives this width.
        /// </summary>
        public int MarkerYHeaderPlaceholder
        {
            get { return this.markerYHeaderPlaceholder; }
            internal set
            {
                if (this.markerYHeaderPlaceholder != value)
                {
                    this.markerYHeaderPlaceholder = value;
                    if (this.MarkerYHeaderPlaceholderChanged != null)
                    {
                        this.MarkerYHeaderPlaceholderChanged(this, EventArgs.Empty);
                    }
                    this.InvalidateLayout();
                }
            }
        }

        public event EventHandler MarkerYHeaderPlaceholderChanged;

        public int MinYHeaderPlaceholder
        {
            get { return minYHeaderPlaceholder; }
            set
            {
                if (minYHeaderPlaceholder != value)
                {
                    minYHeaderPlaceholder = value;
                    if (MinYHeaderPlaceholderChanged != null)
                    {
                        MinYHeaderPlaceholderChanged(this, EventArgs.Empty);
                    }
                    InvalidateLayout();
                }
            }
        }

        public event EventHandler MinYHeaderPlaceholderChanged;

        public ChartCanvasBase Canvas
        {
            get { return canvas; }
        }

        public ChartElementCollection<Axis> XAxes
        {
            get { return xAxes; }
        }

        public ChartElementCollection<Axis> YAxes
        {
            get { return yAxes; }
        }

        /// <summary>
        /// Lazily yields every X axis, then every Y axis, reading the live collections on each
        /// enumeration. GetToolTipText relies on this X-before-Y order.
        /// </summary>
        public IEnumerable<Axis> Axes
        {
            get
            {
                foreach (Axis xAxis in this.XAxes)
                {
                    yield return xAxis;
                }
                foreach (Axis yAxis in this.YAxes)
                {
                    yield return yAxis;
                }
            }
        }

        public GraphCollection Graphs
        {
            get
            {
                return graphs;
            }
            internal set
            {
                graphs = value;
            }
        }

        /// <summary>
        /// Chooses, in canvas_ZoomEnds and canvas_ScaleWheelEnds, whether new ranges are written to
        /// the axes directly (true) or only reported through ZoomEnds (false).
        /// </summary>
        [System.ComponentModel.Category("Charting")]
        public bool AutoZoom
        {
            get { return autoZoom; }
            set
            {
                if (autoZoom != value)
                {
                    autoZoom = value;
                    OnAutoZoomChanged();
                }
            }
        }

        public event EventHandler AutoZoomChanged;

        protected virtual void OnAutoZoomChanged()
        {
            if (AutoZoomChanged != null)
            {
                AutoZoomChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When true, canvas_PanningEnds shifts the axis ranges itself. When false, it only
        /// re-snaps Y ranges, and only if ScaleAfterZoom is set.
        /// </summary>
        [System.ComponentModel.Category("Charting")]
        public bool AutoPanning
        {
            get { return autoPanning; }
            set
            {
                if (autoPanning != value)
                {
                    autoPanning = value;
                    OnAutoPanningChanged();
                }
            }
        }

        public event EventHandler AutoPanningChanged;

        protected virtual void OnAutoPanningChanged()
        {
            if (AutoPanningChanged != null)
            {
                AutoPanningChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A change re-runs the marker header pass at once, because hidden outside markers free
        /// header space and change the blocking flags.
        /// </summary>
        public bool ShowOutsideCanvasMarker
        {
            get
            {
                return _ShowOutsideCanvasMarker;
            }

            set
            {
                if (_ShowOutsideCanvasMarker != value)
                {
                    _ShowOutsideCanvasMarker = value;
                    OnShowOutsideCanvasMarkerChanged();
                }
            }
        }

        private void OnShowOutsideCanvasMarkerChanged()
        {
            RefreshMarker();
        }


        /// <summary>
        /// Legacy view of the cursors, kept in step with CursorCollection through the handlers
        /// wired in InitCursor.
        /// </summary>
        [Obsolete]
        public CursorCollection Cursors
        {
            get
            {
                return cursors;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ICursor> CursorCollection
        {
            get
            {
                return _CursorCollection;
            }
        }

        /// <summary>
        /// A change invalidates the layout so SetPreferredSize can recompute the chart size around
        /// the new canvas minimum.
        /// </summary>
        public Size MinCanvasSize
        {
            get
            {
                return _MinCanvasSize;
            }

            set
            {
                if (_MinCanvasSize != value)
                {
                    _MinCanvasSize = value;
                    OnMinCanvasSizeChanged();
                }
            }
        }

        private void OnMinCanvasSizeChanged()
        {
            this.InvalidateLayout();
        }

        /// <summary>
        /// Off the UI thread the element is only queued, and the parent is asked to redetermine;
        /// Validate later adds it on the UI thread. On the UI thread the cursor is registered
        /// first, then the element becomes a sub-element.
        /// </summary>
        public void AddCursorElement(CursorElement addedCursorElement)
        {
            if (ParentControl != null && ParentControl.InvokeRequired)
            {
                lock (waitingLock)
                {
                    waitingElements.Add(addedCursorElement);

                    ParentControl.InvokeDetermin();
                }
            }
            else
            {
                AddCursor(addedCursorElement.Cursor);
                AddSubelement(addedCursorElement);
            }
        }

        /// <summary>
        /// An element still waiting to be added is simply dropped (and disposed if asked), since it
        /// never reached the chart. Otherwise the removal is queued off-thread, or done directly in
        /// reverse order of AddCursorElement.
        /// </summary>
        public void RemovedCursorElement(CursorElement removedCursorElement, bool dispose)
        {
            if (_ClearWaitingElement(removedCursorElement, dispose))
                return;

            if (ParentControl != null && ParentControl.InvokeRequired)
            {
                lock (waitingRemLock)
                {
                    waitingRemoveElements.Add(removedCursorElement, dispose);

                    ParentControl.InvokeDetermin();
                }
            }
            else
            {
                RemoveSubelement(removedCursorElement);
                if (removedCursorElement.Cursor != null)
                {
                    RemoveCursor(removedCursorElement.Cursor);
                }
                if (dispose)
                {
                    removedCursorElement.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true when the element was still in the pending-add queue and has now been taken
        /// out. Its cursor was never registered, so disposing is the only cleanup needed.
        /// </summary>
        private bool _ClearWaitingElement(CursorElement removeElement, bool dispose)
        {
            lock (waitingLock)
            {
                if (waitingElements.Contains(removeElement))
                {
                    waitingElements.Remove(removeElement);

                    if (dispose)
                        removeElement.Dispose();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Off the UI thread the cursor waits in addedCursor for Validate. On the UI thread it is
        /// added under the collection lock, and a cursor already present is ignored.
        /// </summary>
        public void AddCursor(ICursor cursor)
        {
            if (ParentControl != null && ParentControl.InvokeRequired)
            {
                lock (singleCursorLock)
                {
                    addedCursor.Add(cursor);
                }
            }
            else
            {
                lock (CursorCollectionLock)
                {
                    if (CursorCollection != null && !CursorCollection.Contains(cursor))
                        CursorCollection.Add(cursor);
                }
            }
        }

        /// <summary>
        /// A cursor still in addedCursor has never reached the collection, so taking it out of that
        /// queue undoes the pending add, and nothing more is done.
        /// </summary>
        public void RemoveCursor(ICursor cursor)
        {
            lock (singleCursorLock)
            {
                if (addedCursor.Contains(cursor)) // add+remove ist in einem Call ...
                {
                    addedCursor.Remove(cursor);

                    return;
                }
            }

            if (ParentControl != null && ParentControl.InvokeRequired)
            {
                lock (singleRemoveCursorLock)
                {
                    removedCursor.Add(cursor);
                }
            }
            else
            {
                lock (CursorCollectionLock)
                {
                    if (CursorCollection != null && CursorCollection.Contains(cursor))
                        CursorCollection.Remove(cursor);
                }
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while other threads add
        /// or remove cursors. Returns null only when there is no collection.
        /// </summary>
        public List<ICursor> GetCursorCollection()
        {
            List<ICursor> res = null;

            lock (CursorCollectionLock)
            {
                if (CursorCollection != null)
                    res = new List<ICursor>(CursorCollection);
            }

            return res;
        }

        /// <summary>
        /// When true, zoom and pan results are rounded to tick-friendly bounds: linear axes through
        /// ScaleAutomat, logarithmic axes through their own Scale call.
        /// </summary>
        [System.ComponentModel.Category("Charting")]
        public bool ScaleAfterZoom
        {
            get { return scaleAfterZoom; }
            set
            {
                if (scaleAfterZoom != value)
                {
                    scaleAfterZoom = value;
                    OnScaleAfterZoomChanged();
                }
            }
        }

        public event EventHandler ScaleAfterZoomChanged;

        protected virtual void OnScaleAfterZoomChanged()
        {
            if (ScaleAfterZoomChanged != null)
            {
                ScaleAfterZoomChanged(this, EventArgs.Empty);
            }
        }

        [System.ComponentModel.Category("Charting")]
        public TextLabel TitelLabel
        {
            get { return titleLabel; }
            set
            {
                if (titleLabel != value)
                {
                    titleLabel = value;
                    OnTitelLabelChanged();
                }
            }
        }

        public event EventHandler TitelLabelChanged;

        protected internal virtual void OnTitelLabelChanged()
        {
            if (TitelLabelChanged != null)
            {
                TitelLabelChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Alias for WidthSizeWeight. A real change raises WidthSizeWeightChanged through that
        /// property, then SizeWeightChanged here.
        /// </summary>
        [Obsolete]
        public WeightFactor SizeWeight
        {
            get { return WidthSizeWeight; }
            set
            {
                if (widthSizeWeight.Auto != value.Auto || widthSizeWeight.Factor != value.Factor)
                {
                    WidthSizeWeight = value;
                    OnSizeWeightChanged();
                }
            }
        }

        public event EventHandler SizeWeightChanged;

        protected internal virtual void OnSizeWeightChanged()
        {
            if (SizeWeightChanged != null)
            {
                SizeWeightChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Equality is judged on Auto and Factor, so assigning a different object with equal values
        /// raises nothing.
        /// </summary>
        public WeightFactor WidthSizeWeight
        {
            get { return widthSizeWeight; }
            set
            {
                if (widthSizeWeight.Auto != value.Auto || widthSizeWeight.Factor != value.Factor)
                {
                    widthSizeWeight = value;
                    OnWidthSizeWeightChanged();
                }
            }
        }

        public event EventHandler WidthSizeWeightChanged;

        protected internal virtual void OnWidthSizeWeightChanged()
        {
            if (WidthSizeWeightChanged != null)
            {
                WidthSizeWeightChanged(this, EventArgs.Empty);
            }
        }

        public WeightFactor HeightSizeWeight
        {
            get { return heightSizeWeight; }
            set
            {
                if (heightSizeWeight.Auto != value.Auto || heightSizeWeight.Factor != value.Factor)
                {
                    heightSizeWeight = value;
                    OnHeightSizeWeightChanged();
                }
            }
        }

        public event EventHandler HeightSizeWeightChanged;

        protected internal virtual void OnHeightSizeWeightChanged()
        {
            if (HeightSizeWeightChanged != null)
            {
                HeightSizeWeightChanged(this, EventArgs.Empty);
            }
        }

        public bool IsZoomLimited
        {
            get { return isZoomLimited; }
            set
            {
                if (isZoomLimited != value)
                {
                    isZoomLimited = value;
                    OnIsZoomLimitedChanged();
                }
            }
        }

        public event EventHandler IsZoomLimitedChanged;

        protected internal virtual void OnIsZoomLimitedChanged()
        {
            if (IsZoomLimitedChanged != null)
            {
                IsZoomLimitedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The six collection handlers below forward to virtual On* methods so that derived charts
        /// can change how axes are attached and detached.
        /// </summary>
        private void xAxes_ElementRemoved(object sender, ChartCollectionEventArgs e)
        {
            this.OnXaxisRemoved(e);
        }

        private void xAxes_ElementAdded(object sender, ChartCollectionEventArgs e)
        {
            this.OnXAxisAdded(e);
        }

        private void xAxes_CollectionCleared(object sender, ChartCollectionEventArgs e)
        {
            this.OnXAxesCleared();
        }

        private void yAxes_ElementRemoved(object sender, ChartCollectionEventArgs e)
        {
            this.OnYaxisRemoved(e);
        }

        private void yAxes_ElementAdded(object sender, ChartCollectionEventArgs e)
        {
            this.OnYAxisAdded(e);
        }

        private void yAxes_CollectionCleared(object sender, ChartCollectionEventArgs e)
        {
            this.OnYAxesCleared();
        }

        /// <summary>
        /// Turns a drag in either direction into a positive width and a left edge in canvas
        /// coordinates. For a leftward drag the end point is the left edge. Example: start x 200,
        /// end x 150, MoveX -50, canvas Margin.Left 10 gives Width 50 and Left 140.
        /// </summary>
        private void CalcWidthAndLeft(MouseCancelEventArgs e, out int Width, out int Left)
        {
            if (e.MoveX >= 0)
            {
                Width = e.MoveX;
                Left = e.StartLocation.X - this.canvas.Margin.Left;
            }
            else
            {
                Width = -e.MoveX;
                Left = e.EndLocation.X - this.canvas.Margin.Left;
            }

        }

        /// <summary>
        /// Vertical counterpart of CalcWidthAndLeft. A positive MoveY keeps the start point as top;
        /// otherwise the end point is top, and Top is shifted by the canvas top margin.
        /// </summary>
        private void CalcHeightAndTop(MouseCancelEventArgs e, out int Heigth, out int Top)
        {
            if (e.MoveY >= 0)
            {
                Heigth = e.MoveY;
                Top = e.StartLocation.Y - this.canvas.Margin.Top;
            }
            else
            {
                Heigth = -e.MoveY;
                Top = e.EndLocation.Y - this.canvas.Margin.Top;
            }

        }

        /// <summary>
        /// Acts only in Modify mouse mode. Graphs whose shape meets the dragged rectangle are
        /// marked as modifying. The others are cleared unless Ctrl is held, so Ctrl extends an
        /// existing selection. The ToList copy makes the loop independent of changes to the graph
        /// collection.
        /// </summary>
        private void canvas_ModifySelectionEnds(object sender, MouseCancelEventArgs e)
        {
            if (canvas != null && canvas.MouseMode == MouseMode.Modify)
            {
                Rectangle modifySelectionArea = new Rectangle();
                modifySelectionArea.X = Math.Min(e.StartLocation.X, e.EndLocation.X);
                modifySelectionArea.Y = Math.Max(e.StartLocation.Y, e.EndLocation.Y);
                modifySelectionArea.Width = Math.Abs(e.StartLocation.X - e.EndLocation.X);
                modifySelectionArea.Height = Math.Abs(e.StartLocation.Y - e.EndLocation.Y);

                foreach (IGraph g in graphs.ToList())
                {
                    if (g.Intersect(modifySelectionArea))
                    {
                        g.Modifying = true;
                    }
                    else if ((Control.ModifierKeys & Keys.Control) != Keys.Control)
                    {
                        g.Modifying = false;
                    }
                }
            }
        }

        /// <summary>
        /// Drags shorter than 10 pixels on either axis are ignored as clicks. Otherwise the drag
        /// becomes a rectangle in canvas coordinates that is mapped to new ranges for every axis.
        /// </summary>
        private void canvas_ZoomEnds(object sender, MouseCancelEventArgs e)
        {
            if (Math.Abs(e.MoveX) < 10 || Math.Abs(e.MoveY) < 10)
            {
                return;
            }
            int Width;
            int Left;
            CalcWidthAndLeft(e, out Width, out Left);
            int Height;
            int Top;
            CalcHeightAndTop(e, out Height, out Top);
            Rectangle rect = new Rectangle(Left, Top, Width, Height);
            if (this.autoZoom)
            {
                foreach (Axis yAxis in this.yAxes)
                {
                    if (!yAxis.Logarithmic)
                    {
                        double difference = yAxis.DisplayRange.Difference.ExplicitDouble;
                        double yMin;
                        double yMax;
                        if (!yAxis.Invert)
                        {
                            // Pixel y grows downward, so the rectangle bottom gives the minimum.
                            // Example: canvas height 400, range 0..100, rect top 100 and bottom
                            // 300 give yMin 0+(400-300)*100/400 = 25 and yMax 75.
                            yMin = yAxis.DisplayRange.Min.ExplicitDouble + (this.canvas.CanvasRect.Height - rect.Bottom) * difference / this.canvas.CanvasRect.Height;
                            yMax = yAxis.DisplayRange.Min.ExplicitDouble + (this.canvas.CanvasRect.Height - rect.Top) * difference / this.canvas.CanvasRect.Height;
                        }
                        else
                        {
                            yMax = yAxis.DisplayRange.Max.ExplicitDouble - (this.canvas.CanvasRect.Height - rect.Bottom) * difference / this.canvas.CanvasRect.Height;
                            yMin = yAxis.DisplayRange.Max.ExplicitDouble - (this.canvas.CanvasRect.Height - rect.Top) * difference / this.canvas.CanvasRect.Height;
                        }
                        // The zoom limit rule from isZoomLimited. Too small a span leaves this
                        // axis unchanged.
                        if (!isZoomLimited || yMax - yMin > yAxis.ConnectedRange.Difference / 10000.0)
                        {
                            // Autoscale is turned off so the axis keeps the manual range instead
                            // of fitting to the data again.
                            yAxis.Autoscale = false;
                            yAxis.FixLabels = false;
                            if (this.scaleAfterZoom)
                            {
                                yAxis.ManualRange = ScaleAutomat.Scale(new ValueRange(yMin, yMax), yAxis.VisibleBaseTicks, yAxis.AutoScalePrecission, 1f);
                            }
                            else
                            {
                                yAxis.ManualRange = new ValueRange(yMin, yMax);
                            }
                        }
                    }
                    else
                    {
                        double factor;
                        double exponent;
                        double lPoint;
                        double hPoint;
                        if (!yAxis.Invert)
                        {
                            // On a logarithmic axis DisplayRange holds base-10 exponents, so pixel
                            // fractions are turned into exponents and raised with Math.Pow.
                            // Example: range 0..3 and a bottom fraction of 0.25 give exponent
                            // 2.25, which is about 177.8.
                            factor = ((double)(rect.Bottom - this.canvas.CanvasRect.Top)) / ((double)this.canvas.CanvasRect.Height);
                            exponent = yAxis.DisplayRange.Max.ExplicitDouble - yAxis.DisplayRange.Difference * factor;
                            lPoint = Math.Pow(10, exponent);
                            factor = ((double)(rect.Top - this.canvas.CanvasRect.Top)) / ((double)this.canvas.CanvasRect.Height);
                            exponent = yAxis.DisplayRange.Max.ExplicitDouble - yAxis.DisplayRange.Difference * factor;
                            hPoint = Math.Pow(10, exponent);
                        }
                        else
                        {
                            factor = ((double)(rect.Bottom - this.canvas.CanvasRect.Top)) / ((double)this.canvas.CanvasRect.Height);
                            exponent = yAxis.DisplayRange.Min.ExplicitDouble + yAxis.DisplayRange.Difference * factor;
                            hPoint = Math.Pow(10, exponent);
                            factor = ((double)(rect.Top - this.canvas.CanvasRect.Top)) / ((double)this.canvas.CanvasRect.Height);
                            exponent = yAxis.DisplayRange.Min.ExplicitDouble + yAxis.DisplayRange.Difference * factor;
                            lPoint = Math.Pow(10, exponent);
                        }
                        if (!isZoomLimited || hPoint - lPoint > yAxis.ConnectedRange.Difference / 10000.0)
                        {
                            yAxis.Autoscale = false;
                            yAxis.FixLabels = false;
                            if (this.scaleAfterZoom)
                            {
                                // Logarithmic ranges are not passed to ScaleAutomat. The axis
                                // rescales itself after the manual range is set.
                                yAxis.ManualRange = new ValueRange(lPoint, hPoint);
                                yAxis.Scale();
                            }
                            else
                            {
                                yAxis.ManualRange = new ValueRange(lPoint, hPoint);
                            }
                        }
                    }
                }

                foreach (Axis xAxis in this.xAxes)
                {
                    if (!xAxis.Logarithmic)
                    {
                        double difference = xAxis.DisplayRange.Difference.ExplicitDouble;
                        double xMin;
                        double xMax;
                        if (!xAxis.Invert)
                        {
                            // Linear X mapping from canvas pixels. Example: width 500, range
                            // 0..10, rect from 100 to 250 gives 2..5. When inverted, the same
                            // offsets are taken from Max instead.
                            xMin = xAxis.DisplayRange.Min.ExplicitDouble + rect.Left * difference / this.canvas.CanvasRect.Width;
                            xMax = xAxis.DisplayRange.Min.ExplicitDouble + rect.Right * difference / this.canvas.CanvasRect.Width;
                        }
                        else
                        {
                            xMax = xAxis.DisplayRange.Max.ExplicitDouble - rect.Left * difference / this.canvas.CanvasRect.Width;
                            xMin = xAxis.DisplayRange.Max.ExplicitDouble - rect.Right * difference / this.canvas.CanvasRect.Width;
                        }
                        if (!isZoomLimited || xMax - xMin > xAxis.ConnectedRange.Difference / 10000.0)
                        {
                            xAxis.Autoscale = false;
                            xAxis.FixLabels = false;
                            if (this.scaleAfterZoom)
                            {
                                xAxis.ManualRange = ScaleAutomat.Scale(new ValueRange(xMin, xMax), xAxis.VisibleBaseTicks, xAxis.AutoScalePrecission, 1f);
                            }
                            else
                            {
                                xAxis.ManualRange = new ValueRange(xMin, xMax);
                            }
                        }
                    }
                    else
                    {

                        double lPoint;
                        double hPoint;

                        if (!xAxis.Invert)
                        {
                            // Logarithmic X mapping: a pixel fraction of the width times the
                            // exponent span, added to the exponent minimum, then raised to a power
                            // of ten.
                            lPoint = Math.Pow(10, xAxis.DisplayRange.Min.ExplicitDouble + ((rect.Left - this.canvas.CanvasRect.Left) * xAxis.DisplayRange.Difference.ExplicitDouble) / ((double)this.canvas.CanvasRect.Width));
                            hPoint = Math.Pow(10, xAxis.DisplayRange.Min.ExplicitDouble + ((rect.Right - this.canvas.CanvasRect.Left) * xAxis.DisplayRange.Difference.ExplicitDouble) / ((double)this.canvas.CanvasRect.Width));
                        }
                        else
                        {
                            hPoint = Math.Pow(10, xAxis.DisplayRange.Max.ExplicitDouble - ((rect.Left - this.canvas.CanvasRect.Left) * xAxis.DisplayRange.Difference.ExplicitDouble) / ((double)this.canvas.CanvasRect.Width));
                            lPoint = Math.Pow(10, xAxis.DisplayRange.Max.ExplicitDouble - ((rect.Right - this.canvas.CanvasRect.Left) * xAxis.DisplayRange.Difference.ExplicitDouble) / ((double)this.canvas.CanvasRect.Width));
                        }
                        if (!isZoomLimited || (hPoint - lPoint) > xAxis.ConnectedRange.Difference / 10000.0)
                        {
                            xAxis.Autoscale = false;
                            xAxis.FixLabels = false;
                            if (this.scaleAfterZoom)
                            {
                                xAxis.ManualRange = new ValueRange(lPoint, hPoint);
                                xAxis.Scale();
                            }
                            else
                            {
                                xAxis.ManualRange = new ValueRange(lPoint, hPoint);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without AutoZoom the axes are left untouched. Each computed range goes into
                // zoomArgs, and ZoomEnds listeners decide what to apply.
                ZoomEventArgs zoomArgs = new ZoomEventArgs();
                foreach (Axis xAxis in this.xAxes)
                {
                    if (!xAxis.Logarithmic)
                    {
                        double difference = xAxis.DisplayRange.Difference.ExplicitDouble;
                        double xMin;
                        double xMax;
                        if (!xAxis.Invert)
                        {
                            xMin = xAxis.DisplayRange.Min.ExplicitDouble + rect.Left * difference / this.canvas.CanvasRect.Width;
                            xMax = xAxis.DisplayRange.Min.ExplicitDouble + rect.Right * difference / this.canvas.CanvasRect.Width;
                        }
                        else
                        {
                            xMax = xAxis.DisplayRange.Max.ExplicitDouble - rect.Left * difference / this.canvas.CanvasRect.Width;
                            xMin = xAxis.DisplayRange.Max.ExplicitDouble - rect.Right * difference / this.canvas.CanvasRect.Width;
                        }
                        // Swapping guarantees Min <= Max in the reported range, whatever the drag
                        // direction or inversion.
                        if (xMax < xMin)
                        {
                            double temp = xMin;
                            xMin = xMax;
                            xMax = temp;
                        }

                        // Axes with time-based labels are not held by the zoom limit, so time
                        // spans can be zoomed down to any size.
                        if (!isZoomLimited || xMax - xMin > xAxis.ConnectedRange.Difference / 10000.0 ||
                        xAxis.LabelFormatType == LabelFormatType.TimeSpan
                        || xAxis.LabelFormatType == LabelFormatType.DateTime
                        || xAxis.LabelFormatType == LabelFormatType.DateTimeCustomFormat)
                        {
                            if (this.scaleAfterZoom)
                            {
                                // Only the span is rounded (0..span) and then shifted back to
                                // xMin, so the left edge stays where the drag began. If Scale
                                // widened 0..2.8 to 0..3, a drag of 2.3..5.1 would report
                                // 2.3..5.3.
                                ValueRange baseRange = ScaleAutomat.Scale(new ValueRange(0, xMax - xMin), xAxis.VisibleBaseTicks, xAxis.AutoScalePrecission, 1f);
                                baseRange = new ValueRange(xMin + baseRange.Min.ExplicitDouble, xMin + baseRange.Max.ExplicitDouble);
                                zoomArgs.AxisRanges.Add(xAxis, baseRange);
                            }
                            else
                            {
                                ValueRange baseRange = new ValueRange(xMin, xMax);
                                zoomArgs.AxisRanges.Add(xAxis, baseRange);
                            }
                        }
                        else
                        {
                            // A zoom below the limit still reports the current range, so every
                            // linear X axis appears in AxisRanges. Logarithmic axes below the
                            // limit are left out entirely.
                            ValueRange baseRange = xAxis.DisplayRange;
                            zoomArgs.AxisRanges.Add(xAxis, baseRange);
                        }
                    }
                    else
                    {
                        double lPoint;
                        double hPoint;
                        if (!xAxis.Invert)
                        {
                            lPoint = Math.Pow(10, xAxis.DisplayRange.Min.ExplicitDouble + ((rect.Left - this.canvas.CanvasRect.Left) * xAxis.DisplayRange.Difference.ExplicitDouble) / ((double)this.canvas.CanvasRect.Width));
                            hPoint = Math.Pow(10, xAxis.DisplayRange.Min.ExplicitDouble + ((rect.Right - this.canvas.CanvasRect.Left) * xAxis.DisplayRange.Difference.ExplicitDouble) / ((double)this.canvas.CanvasRect.Width));
                        }
                        else
                        {
                            hPoint = Math.Pow(10, xAxis.DisplayRange.Max.ExplicitDouble - ((rect.Left - this.canvas.CanvasRect.Left) * xAxis.DisplayRange.Difference.ExplicitDouble) / ((double)this.canvas.CanvasRect.Width));
                            lPoint = Math.Pow(10, xAxis.DisplayRange.Max.ExplicitDouble - ((rect.Right - this.canvas.CanvasRect.Left) * xAxis.DisplayRange.Difference.ExplicitDouble) / ((double)this.canvas.CanvasRect.Width));
                        }
                        if (!isZoomLimited || (hPoint - lPoint) > xAxis.ConnectedRange.Difference / 10000.0)
                        {
                            zoomArgs.AxisRanges.Add(xAxis, new ValueRange(lPoint, hPoint));
                        }
                    }
                }

                foreach (Axis yAxis in this.yAxes)
                {
                    if (!yAxis.Logarithmic)
                    {
                        double difference = yAxis.DisplayRange.Difference.ExplicitDouble;
                        double yMin;
                        double yMax;
                        if (!yAxis.Invert)
                        {
                            yMin = yAxis.DisplayRange.Min.ExplicitDouble + (this.canvas.CanvasRect.Height - rect.Bottom) * difference / this.canvas.CanvasRect.Height;
                            yMax = yAxis.DisplayRange.Min.ExplicitDouble + (this.canvas.CanvasRect.Height - rect.Top) * difference / this.canvas.CanvasRect.Height;
                        }
                        else
                        {
                            yMax = yAxis.DisplayRange.Max.ExplicitDouble - (this.canvas.CanvasRect.Height - rect.Bottom) * difference / this.canvas.CanvasRect.Height;
                            yMin = yAxis.DisplayRange.Max.ExplicitDouble - (this.canvas.CanvasRect.Height - rect.Top) * difference / this.canvas.CanvasRect.Height;
                        }
                        // Same ordering guarantee as for X axes.
                        if (yMax < yMin)
                        {
                            double temp = yMin;
                            yMin = yMax;
                            yMax = temp;
                        }
                        if (!isZoomLimited || yMax - yMin > yAxis.ConnectedRange.Difference / 10000.0)
                        {
                            if (this.scaleAfterZoom)
                            {
                                // Unlike X axes, the whole Y range is rounded, so both of its ends
                                // may move.
                                ValueRange baseRange = ScaleAutomat.Scale(new ValueRange(yMin, yMax), yAxis.VisibleBaseTicks, yAxis.AutoScalePrecission, 1f);
                                zoomArgs.AxisRanges.Add(yAxis, baseRange);
                            }
                            else
                            {
                                ValueRange baseRange = new ValueRange(yMin, yMax);
                                zoomArgs.AxisRanges.Add(yAxis, baseRange);
                            }
                        }
                        else
                        {
                            // As for X, too small a zoom reports the unchanged display range.
                            ValueRange baseRange = yAxis.DisplayRange;
                            zoomArgs.AxisRanges.Add(yAxis, baseRange);
                        }
                    }
                    else
                    {
                        double lPoint;
                        double hPoint;
                        double factor;
                        double exponent;
                        if (!yAxis.Invert)
                        {
                            factor = ((double)(rect.Bottom - this.canvas.CanvasRect.Top)) / ((double)this.canvas.CanvasRect.Height);
                            exponent = yAxis.DisplayRange.Max.ExplicitDouble - yAxis.DisplayRange.Difference * factor;
                            lPoint = Math.Pow(10, exponent);
                            factor = ((double)(rect.Top - this.canvas.CanvasRect.Top)) / ((double)this.canvas.CanvasRect.Height);
                            exponent = yAxis.DisplayRange.Max.ExplicitDouble - yAxis.DisplayRange.Difference * factor;
                            hPoint = Math.Pow(10, exponent);
                        }
                        else
                        {
                            factor = ((double)(rect.Bottom - this.canvas.CanvasRect.Top)) / ((double)this.canvas.CanvasRect.Height);
                            exponent = yAxis.DisplayRange.Min.ExplicitDouble + yAxis.DisplayRange.Difference * factor;
                            hPoint = Math.Pow(10, exponent);
                            factor = ((double)(rect.Top - this.canvas.CanvasRect.Top)) / ((double)this.canvas.CanvasRect.Height);
                            exponent = yAxis.DisplayRange.Min.ExplicitDouble + yAxis.DisplayRange.Difference * factor;
                            lPoint = Math.Pow(10, exponent);
                        }
                        // Logarithmic Y axes below the limit are not reported at all.
                        if (!isZoomLimited || hPoint - lPoint > yAxis.ConnectedRange.Difference / 10000.0)
                        {
                            zoomArgs.AxisRanges.Add(yAxis, new ValueRange(lPoint, hPoint));
                        }
                    }
                }
                // Listeners get one ZoomEventArgs holding the result for every linear axis and for
                // each logarithmic axis that passed the limit.
                if (ZoomEnds != null)
                {
                    ZoomEnds(this, zoomArgs);
                }
            }

            // Both branches end by forcing the parent control to redetermine.
            ParentControl.ForceDetermin(false);
        }

        /// <summary>
        /// A change in an axis's preferred size changes the room left for the canvas, so the layout
        /// is invalidated.
        /// </summary>
        private void axis_PreferredSizeChanged(object sender, EventArgs e)
        {
            this.InvalidateLayout();
        }

        /// <summary>
        /// Records every axis range before wheel zooming begins. Indices follow the axis
        /// collections, so axes must not be added or removed between the start and the end of a
        /// wheel gesture.
        /// </summary>
        private void canvas_ScaleWheelStarts(object sender, ScaleEventArgs e)
        {
            if (!ZoomWithMouseWheel)
                return;

            this.resetXScaleRanges = new ValueRange[this.xAxes.Count];
            for (int i = 0; i < this.xAxes.Count; i++)
            {
                this.resetXScaleRanges[i] = this.xAxes[i].DisplayRange;
            }
            this.resetYScaleRanges = new ValueRange[this.yAxes.Count];
            for (int i = 0; i < this.yAxes.Count; i++)
            {
                this.resetYScaleRanges[i] = this.yAxes[i].DisplayRange;
            }
        }

        /// <summary>
        /// Each wheel notification re-zooms every axis around the pointer position given as a
        /// fraction of the canvas. Y axes are skipped in horizontal-only modes, and X axes in
        /// vertical-only modes.
        /// </summary>
        private void canvas_ScaleWheelScaling(object sender, ScaleEventArgs e)
        {
            if (!ZoomWithMouseWheel)
                return;

            double factor;
            double userScale;
            // Each positive step shrinks a numeric span to 90%. Two steps give 0.81, so a span of
            // 100 becomes 81; negative steps widen it.
            double faculty = 0.9;
            if (canvas.DefaultMouseMode != MouseMode.PanningHorizontalOnly
                && canvas.DefaultMouseMode != MouseMode.ZoomHorizontalOnly)
            {
                foreach (Axis yAxis in this.yAxes)
                {
                    if (!yAxis.Logarithmic)
                    {
                        double max;
                        double min;
                        // Other label formats, such as time-based ones, change the span linearly
                        // by two units of the order of magnitude below the span per step. Example:
                        // span 5000 gives exp 3, a step of 200, and one step makes it 4800.
                        if (yAxis.LabelFormatType == LabelFormatType.NumericLarge || yAxis.LabelFormatType == LabelFormatType.NumericShort)
                        {
                            factor = Math.Pow(faculty, e.ScaleSteps);
                            userScale = yAxis.DisplayRange.Difference * factor;
                        }
                        else
                        {
                            int exp = (int)Math.Log10(yAxis.DisplayRange.Difference.ExplicitDouble);
                            userScale = yAxis.DisplayRange.Difference.ExplicitDouble - ((double)e.ScaleSteps) * (long)Math.Pow(10, exp - 1) * 2;

                            factor = userScale / yAxis.DisplayRange.Difference.ExplicitDouble;
                        }
                        // Keeps the value under the pointer fixed, with ScalePosition_Y measured
                        // from the top. Example: Max 100, span 100 to 80 at p 0.25 gives max 95
                        // and min 15; the pointer value stays at 75 before and after.
                        if (!yAxis.Invert)
                        {
                            max = yAxis.DisplayRange.Max.ExplicitDouble - yAxis.DisplayRange.Difference * e.ScalePosition_Y + e.ScalePosition_Y * userScale;
                            min = max - userScale;
                        }
                        else
                        {
                            min = yAxis.DisplayRange.Min.ExplicitDouble + yAxis.DisplayRange.Difference * e.ScalePosition_Y - e.ScalePosition_Y * userScale;
                            max = min + userScale;
                        }

                        // The zoom limit applies here as well; below it the axis keeps its range.
                        if (!isZoomLimited || max - min > yAxis.ConnectedRange.Difference / 10000.0)
                        {
                            yAxis.Autoscale = false;
                            if (yAxis.LabelFormatType == LabelFormatType.NumericLarge || yAxis.LabelFormatType == LabelFormatType.NumericShort)
                            {
                                // Numeric axes that are zoom-limited, not scale-dependent and not
                                // synchronized with X are clamped to their ConnectedRange, so
                                // wheel zoom never shows beyond the connected data.
                                if (yAxis.ZoomLimited && !yAxis.ScaleDependent && yAxis.ScaleMode != ScaleModes.SynchronizeXY)
                                {
                                    if (min < yAxis.ConnectedRange.Min.ExplicitDouble)
                                    {
                                        min = yAxis.ConnectedRange.Min.ExplicitDouble;
                                    }
                                    if (max > yAxis.ConnectedRange.Max.ExplicitDouble)
                                    {
                                        max = yAxis.ConnectedRange.Max.ExplicitDouble;
                                    }
                                }
                            }
                            yAxis.ManualRange = new ValueRange(min, max);
                        }
                    }
                    else
                    {
                        // Logarithmic zoom factor of 1 minus one tenth per step: 2 steps out give
                        // 1.2, and 1 step in gives 0.9.
                        double zoomFactor = 1f - e.ScaleSteps / 10f;
                        double min = 0.0;
                        double max = 0.0;
                        // Zooming out divides the lower bound and multiplies the upper bound by
                        // the factor, widening the range on both ends.
                        if (e.ScaleSteps < 0)
                        {
                            min = Math.Pow(10, yAxis.LabelRange.Min.ExplicitDouble) / zoomFactor;
                            max = Math.Pow(10, yAxis.LabelRange.Max.ExplicitDouble) * zoomFactor;
                            yAxis.Autoscale = false;
                            yAxis.FixLabels = false;
                            yAxis.ManualRange = new ValueRange(min, max);
                        }
                        else if (yAxis.VisibleBaseTicks > 2)
                        {
                            // Zooming in first drops one tick interval at each end, then applies
                            // the factor. Example: label exponents 0..4 with 4 ticks, one step in,
                            // give 10/0.9 ≈ 11.1 up to 1000*0.9 = 900.
                            min = Math.Pow(10, (yAxis.LabelRange.Min.ExplicitDouble + (yAxis.LabelRange.Difference / (long)yAxis.VisibleBaseTicks))) / zoomFactor;
                            max = Math.Pow(10, (yAxis.LabelRange.Min.ExplicitDouble + (yAxis.VisibleBaseTicks - 1) * (yAxis.LabelRange.Difference / (long)yAxis.VisibleBaseTicks))) * zoomFactor;
                            yAxis.Autoscale = false;
                            yAxis.FixLabels = false;
                            yAxis.ManualRange = new ValueRange(min, max);
                        }
                    }
                }
            }

            // X axes are zoomed unless the canvas is in a vertical-only mode.
            if (this.canvas.DefaultMouseMode != MouseMode.PanningVerticalOnly
                && this.canvas.DefaultMouseMode != MouseMode.ZoomVerticalOnly)
            {
                foreach (Axis xAxis in this.xAxes)
                {
                    if (!xAxis.Logarithmic)
                    {
                        double max;
                        double min;

                        if (xAxis.LabelFormatType == LabelFormatType.NumericLarge || xAxis.LabelFormatType == LabelFormatType.NumericShort)
                        {
                            factor = Math.Pow(faculty, e.ScaleSteps);
                            userScale = xAxis.DisplayRange.Difference * factor;
                        }
                        else
                        {
                            int exp = (int)Math.Log10(xAxis.DisplayRange.Difference.ExplicitDouble);
                            userScale = xAxis.DisplayRange.Difference.ExplicitDouble - ((double)e.ScaleSteps) * (long)Math.Pow(10, exp - 1) * 2;

                            factor = userScale / xAxis.DisplayRange.Difference.ExplicitDouble;
                        }

                        // Same fixed-point rule as for Y, with ScalePosition_X measured from the
                        // left. Example: range 0..10, new span 8 at p 0.5 gives 1..9.
                        if (!xAxis.Invert)
                        {
                            min = xAxis.DisplayRange.Min.ExplicitDouble + xAxis.DisplayRange.Difference * e.ScalePosition_X - e.ScalePosition_X * userScale;
                            max = min + userScale;
                        }
                        else
                        {
                            max = xAxis.DisplayRange.Max.ExplicitDouble - xAxis.DisplayRange.Difference * e.ScalePosition_X + e.ScalePosition_X * userScale;
                            min = max - userScale;
                        }

                        // An empty ConnectedRange gives no limit to test against, so the zoom is
                        // applied.
                        if (!isZoomLimited || xAxis.ConnectedRange.Empty || max - min > xAxis.ConnectedRange.Difference / 10000.0)
                        {
                            xAxis.Autoscale = false;
                            if (xAxis.LabelFormatType == LabelFormatType.NumericLarge || xAxis.LabelFormatType == LabelFormatType.NumericShort)
                            {
                                if (xAxis.ZoomLimited && !xAxis.ScaleDependent && xAxis.ScaleMode != ScaleModes.SynchronizeXY)
                                {
                                    if (min < xAxis.ConnectedRange.Min.ExplicitDouble)
                                    {
                                        min = xAxis.ConnectedRange.Min.ExplicitDouble;
                                    }
                                    if (max > xAxis.ConnectedRange.Max.ExplicitDouble)
                                    {
                                        max = xAxis.ConnectedRange.Max.ExplicitDouble;
                                    }
                                }
                            }
                            xAxis.ManualRange = new ValueRange(min, max);
                        }
                    }
                    else
                    {
                        // Same logarithmic stepping as for Y. Zooming in needs more than one
                        // visible tick here, where Y axes need more than two.
                        double zoomFactor = 1f - e.ScaleSteps / 10f;
                        double min = 0.0;
                        double max = 0.0;
                        if (e.ScaleSteps < 0)
                        {
                            min = Math.Pow(10, xAxis.LabelRange.Min.ExplicitDouble) / zoomFactor;
                            max = Math.Pow(10, xAxis.LabelRange.Max.ExplicitDouble) * zoomFactor;
                            xAxis.Autoscale = false;
                            xAxis.FixLabels = false;
                            xAxis.ManualRange = new ValueRange(min, max);
                        }
                        else if (xAxis.VisibleBaseTicks > 1)
                        {
                            min = Math.Pow(10, (xAxis.LabelRange.Min.ExplicitDouble + (xAxis.LabelRange.Difference / (long)xAxis.VisibleBaseTicks))) / zoomFactor;
                            max = Math.Pow(10, (xAxis.LabelRange.Min.ExplicitDouble + (xAxis.VisibleBaseTicks - 1) * (xAxis.LabelRange.Difference / (long)xAxis.VisibleBaseTicks))) * zoomFactor;
                            xAxis.Autoscale = false;
                            xAxis.FixLabels = false;
                            xAxis.ManualRange = new ValueRange(min, max);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Ends a wheel gesture. With AutoZoom the ranges set while scrolling are kept, and only
        /// rounded if ScaleAfterZoom is on. Without AutoZoom the reached ranges are reported and
        /// the axes go back to their start ranges. A cancel restores every snapshot.
        /// </summary>
        private void canvas_ScaleWheelEnds(object sender, ScaleEventArgs e)
        {
            if (!ZoomWithMouseWheel)
                return;

            if (!e.Cancel)
            {
                if (this.autoZoom)
                {
                    // Only linear axes are rounded; logarithmic ones keep the range reached by
                    // scrolling.
                    if (this.scaleAfterZoom)
                    {
                        foreach (Axis yAxis in this.yAxes)
                        {
                            if (!yAxis.Logarithmic)
                            {
                                yAxis.ManualRange = ScaleAutomat.Scale(yAxis.ManualRange, yAxis.VisibleBaseTicks, yAxis.AutoScalePrecission, 1f);
                            }
                        }
                        foreach (Axis xAxis in this.xAxes)
                        {
                            if (!xAxis.Logarithmic)
                            {
                                xAxis.ManualRange = ScaleAutomat.Scale(xAxis.ManualRange, xAxis.VisibleBaseTicks, xAxis.AutoScalePrecission, 1f);
                            }
                        }
                        Validate(false);
                    }
                }
                else
                {
                    // The reached ranges go into zoomArgs, then each axis is put back to its
                    // pre-wheel range, leaving ZoomEnds listeners to apply the result.
                    ZoomEventArgs zoomArgs = new ZoomEventArgs();
                    for (int i = 0; i < this.xAxes.Count; i++)
                    {
                        Axis axis = this.xAxes[i];
                        // Time-based X axes are reported without rounding, so tick snapping does
                        // not move the time window.
                        if (this.scaleAfterZoom && !axis.LabelFormatType.IsTimeBased())
                        {
                            ValueRange baseRange = ScaleAutomat.Scale(axis.DisplayRange, axis.VisibleBaseTicks, axis.AutoScalePrecission, 1f);
                            zoomArgs.AxisRanges.Add(axis, baseRange);
                            axis.ManualRange = this.resetXScaleRanges[i];
                        }
                        else
                        {
                            zoomArgs.AxisRanges.Add(axis, axis.DisplayRange);
                            axis.ManualRange = this.resetXScaleRanges[i];
                        }
                    }
                    for (int i = 0; i < this.yAxes.Count; i++)
                    {
                        Axis axis = this.yAxes[i];
                        // Logarithmic Y axes are neither reported nor restored in this branch.
                        if (!axis.Logarithmic)
                        {
                            if (this.scaleAfterZoom)
                            {
                                ValueRange baseRange = ScaleAutomat.Scale(axis.DisplayRange, axis.VisibleBaseTicks, axis.AutoScalePrecission, 1f);
                                zoomArgs.AxisRanges.Add(axis, baseRange);
                                axis.ManualRange = this.resetYScaleRanges[i];
                            }
                            else
                            {
                                zoomArgs.AxisRanges.Add(axis, axis.DisplayRange);
                                axis.ManualRange = this.resetYScaleRanges[i];
                            }
                        }
                    }
                    if (this.ZoomEnds != null)
                    {
                        this.ZoomEnds(this, zoomArgs);
                    }
                }
            }
            else
            {
                // Cancelled gesture: every axis goes back to the range it had when the gesture
                // started.
                for (int i = 0; i < this.resetXScaleRanges.Length; i++)
                {
                    this.xAxes[i].ManualRange = this.resetXScaleRanges[i];
                }
                for (int j = 0; j < this.resetYScaleRanges.Length; j++)
                {
                    this.yAxes[j].ManualRange = this.resetYScaleRanges[j];
                }
            }
            // Runs for every outcome, so axes rescale and graphs refresh before the host redraws.
            Validate(false);
            ParentControl.InvokeDetermin();
        }

        /// <summary>
        /// With AutoPanning, each linear axis is shifted by the dragged pixels turned into axis
        /// units; logarithmic axes are not panned. Without it, Y axes are only re-snapped when
        /// ScaleAfterZoom is set.
        /// </summary>
        private void canvas_PanningEnds(object sender, MouseCancelEventArgs e)
        {
            if (autoPanning)
            {
                foreach (Axis yAxis in this.yAxes)
                {
                    if (!yAxis.Logarithmic)
                    {
                        double difference = yAxis.DisplayRange.Difference.ExplicitDouble;
                        double min;
                        double max;
                        if (!yAxis.Invert)
                        {
                            difference = yAxis.DisplayRange.Difference.ExplicitDouble;
                            // Example: range 0..100, canvas height 400, MoveY 40 adds 10, giving
                            // 10..110. Inverted axes move the other way.
                            min = yAxis.DisplayRange.Min.ExplicitDouble + e.MoveY * difference / this.canvas.CanvasRect.Height;
                            max = yAxis.DisplayRange.Max.ExplicitDouble + e.MoveY * difference / this.canvas.CanvasRect.Height;
                        }
                        else
                        {
                            difference = yAxis.DisplayRange.Difference.ExplicitDouble;
                            max = yAxis.DisplayRange.Max.ExplicitDouble - e.MoveY * difference / this.canvas.CanvasRect.Height;
                            min = yAxis.DisplayRange.Min.ExplicitDouble - e.MoveY * difference / this.canvas.CanvasRect.Height;
                        }
                        // Autoscale is switched off so the shifted manual range stays in place.
                        yAxis.Autoscale = false;
                        ValueRange baseRange = new ValueRange(min, max);
                        if (this.scaleAfterZoom)
                        {
                            // Panning rounds with one more digit of precision than zooming and
                            // with the final argument 0 instead of 1.
                            ValueRange resultRange = ScaleAutomat.Scale(baseRange, yAxis.VisibleBaseTicks, yAxis.AutoScalePrecission + 1, 0f);
                            yAxis.ManualRange = resultRange;
                        }
                        else
                        {
                            yAxis.ManualRange = baseRange;
                        }
                    }
                }
                foreach (Axis xAxis in this.xAxes)
                {
                    if (!xAxis.Logarithmic)
                    {
                        double difference = xAxis.DisplayRange.Difference.ExplicitDouble;
                        double min;
                        double max;
                        if (!xAxis.Invert)
                        {
                            difference = xAxis.DisplayRange.Difference.ExplicitDouble;
                            // Dragging right shows earlier values. Example: range 0..10, width
                            // 500, MoveX 50 is 1 unit, giving -1..9.
                            min = xAxis.DisplayRange.Min.ExplicitDouble - e.MoveX * difference / this.canvas.CanvasRect.Width;
                            max = xAxis.DisplayRange.Max.ExplicitDouble - e.MoveX * difference / this.canvas.CanvasRect.Width;
                            xAxis.Autoscale = false;
                        }
                        else
                        {
                            difference = xAxis.DisplayRange.Difference.ExplicitDouble;
                            min = xAxis.DisplayRange.Min.ExplicitDouble + e.MoveX * difference / this.canvas.CanvasRect.Width;
                            max = xAxis.DisplayRange.Max.ExplicitDouble + e.MoveX * difference / this.canvas.CanvasRect.Width;
                            xAxis.Autoscale = false;
                        }
                        ValueRange baseRange = new ValueRange(min, max);
                        if (this.scaleAfterZoom)
                        {
                            ValueRange resultRange = ScaleAutomat.Scale(baseRange, xAxis.VisibleBaseTicks, xAxis.AutoScalePrecission + 1, 0f);
                            xAxis.ManualRange = resultRange;
                        }
                        else
                        {
                            xAxis.ManualRange = baseRange;
                        }
                    }
                }
                Validate(false);
                ParentControl.InvokeDetermin();
            }
            else
            {
                // Without AutoPanning only Y axes are changed here, through ScaleMove with the
                // drag converted to axis units; X axes stay as they are.
                if (scaleAfterZoom)
                {
                    foreach (Axis yAxis in this.yAxes)
                    {
                        if (!yAxis.Logarithmic)
                        {
                            double difference = yAxis.DisplayRange.Difference.ExplicitDouble;
                            double movey = 0;
                            if (!yAxis.Invert)
                            {
                                movey = (e.MoveY) * difference / this.canvas.CanvasRect.Height;
                            }
                            else
                            {
                                movey = (-e.MoveY) * difference / this.canvas.CanvasRect.Height;
                            }
                            // The sign of the move follows the axis direction, so inverted axes
                            // move the other way for the same drag.
                            ValueRange baseRange = ScaleAutomat.ScaleMove(movey, yAxis.DisplayRange, 2, true);
                            yAxis.ManualRange = baseRange;
                        }
                    }
                    ParentControl.InvokeDetermin();
                }
            }
        }

        /// <summary>
        /// Each collection event is routed to a handler that attaches or detaches the axis's grids,
        /// its size notifications and its sub-element entry.
        /// </summary>
        private void InitAxes()
        {
            // X - Axes
            this.xAxes = new ChartElementCollection<Axis>();
            this.xAxes.CollectionCleared += new EventHandler<ChartCollectionEventArgs>(this.xAxes_CollectionCleared);
            this.xAxes.ElementAdded += new EventHandler<ChartCollectionEventArgs>(this.xAxes_ElementAdded);
            this.xAxes.ElementRemoved += new EventHandler<ChartCollectionEventArgs>(this.xAxes_ElementRemoved);

            // Y - Axes
            this.yAxes = new ChartElementCollection<Axis>();
            this.yAxes.CollectionCleared += new EventHandler<ChartCollectionEventArgs>(this.yAxes_CollectionCleared);
            this.yAxes.ElementAdded += new EventHandler<ChartCollectionEventArgs>(this.yAxes_ElementAdded);
            this.yAxes.ElementRemoved += new EventHandler<ChartCollectionEventArgs>(this.yAxes_ElementRemoved);
        }

        /// <summary>
        /// Traces the error, then shows a modal message box titled with the application product
        /// name, which blocks the calling thread until it is dismissed.
        /// </summary>
        private void Errorhandler(Exception err, string location)
        {
            ErrorhandlerTrace(location, err);

            MessageBox.Show(err.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Any exception thrown while tracing is swallowed, so error reporting from Validate's
        /// catch block cannot throw again.
        /// </summary>
        private void ErrorhandlerTrace(string location, Exception err)
        {
            try
            {
                const string className = "Chart";


                ChartingBase.ChartingBaseModule.ChartingBaseTrace.TraceError(string.Format("Error in {0}.{1}!", className, location), err);
            }
            catch (Exception)
            {

            }
        }


        public event EventHandler<ChartElementEventArgs> XAxisAdded;

        public event EventHandler<ChartElementEventArgs> XAxisRemoved;

        public event EventHandler XAxesCleared;

        public event EventHandler<ChartElementEventArgs> YAxisAdded;

        public event EventHandler<ChartElementEventArgs> YAxisRemoved;

        public event EventHandler YAxesCleared;

        /// <summary>
        /// Raised with the proposed ranges when AutoZoom is off, after a drag zoom or a wheel
        /// gesture.
        /// </summary>
        public event EventHandler<ZoomEventArgs> ZoomEnds;

        /// <summary>
        /// Undoes OnXAxisAdded. The grids are taken off the canvas before they are disposed, and
        /// the axis is left with null grids and no header-group callback.
        /// </summary>
        protected virtual void OnXaxisRemoved(ChartCollectionEventArgs e)
        {
            Axis axis = e.Item as Axis;

            this.SubElements.Remove(e.Item);
            this.canvas.RemoveGrid(axis.Grid);
            this.canvas.RemoveSubGrid(axis.SubGrid);
            axis.PreferredSizeChanged -= new EventHandler(this.axis_PreferredSizeChanged);
            axis.IsIncludedInLargeHeaderGroup = null;

            axis.Grid.Dispose();
            axis.Grid = null;
            axis.SubGrid.Dispose();
            axis.SubGrid = null;

            if (this.XAxisRemoved != null)
            {
                this.XAxisRemoved(this, new ChartElementEventArgs(e.Item));
            }
        }

        /// <summary>
        /// Creates the axis's grid and sub-grid on the canvas and gives the axis the header-group
        /// test, which marker popups need, before it joins the sub-elements and listeners are told.
        /// </summary>
        protected virtual void OnXAxisAdded(ChartCollectionEventArgs e)
        {
            Axis axis = e.Item as Axis;
            axis.Grid = this.canvas.AddGrid(axis);
            axis.SubGrid = this.canvas.AddSubGrid(axis);
            axis.PreferredSizeChanged += new EventHandler(this.axis_PreferredSizeChanged);
            axis.IsIncludedInLargeHeaderGroup = IsIncludedInLargeHeaderGroup;

            this.SubElements.Add(e.Item);
            if (this.XAxisAdded != null)
            {
                this.XAxisAdded(this, new ChartElementEventArgs(e.Item));
            }
        }

        protected virtual void OnXAxesCleared()
        {
            // Only the horizontal axes among the sub-elements are released and removed here; the
            // Y axes and the other sub-elements stay.
            foreach (Axis axis in this.SubElements.OfType<Axis>().Where(a => a.Direction == Orientation.Horizontal).ToList())
            {
                // Each grid is taken off the canvas before it is disposed.
                this.canvas.RemoveGrid(axis.Grid);
                this.canvas.RemoveSubGrid(axis.SubGrid);
                axis.PreferredSizeChanged -= new EventHandler(this.axis_PreferredSizeChanged);
                axis.IsIncludedInLargeHeaderGroup = null;

                axis.Grid.Dispose();
                axis.Grid = null;
                axis.SubGrid.Dispose();
                axis.SubGrid = null;
                this.SubElements.Remove(axis);
            }
            if (this.XAxesCleared != null)
            {
                this.XAxesCleared(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same teardown as OnXaxisRemoved, for a Y axis.
        /// </summary>
        protected virtual void OnYaxisRemoved(ChartCollectionEventArgs e)
        {
            Axis axis = e.Item as Axis;

            {
                this.SubElements.Remove(e.Item);
                this.canvas.RemoveGrid(axis.Grid);
                this.canvas.RemoveSubGrid(axis.SubGrid);
                axis.PreferredSizeChanged -= new EventHandler(this.axis_PreferredSizeChanged);
                axis.IsIncludedInLargeHeaderGroup = null;

                axis.Grid.Dispose();
                axis.Grid = null;
                axis.SubGrid.Dispose();
                axis.SubGrid = null;
            }

            if (this.YAxisRemoved != null)
            {
                this.YAxisRemoved(this, new ChartElementEventArgs(e.Item));
            }
        }

        /// <summary>
        /// Same attachment as OnXAxisAdded, for a Y axis.
        /// </summary>
        protected virtual void OnYAxisAdded(ChartCollectionEventArgs e)
        {
            Axis axis = e.Item as Axis;
            axis.PreferredSizeChanged += new EventHandler(this.axis_PreferredSizeChanged);
            axis.IsIncludedInLargeHeaderGroup = IsIncludedInLargeHeaderGroup;
            axis.Grid = this.canvas.AddGrid(axis);
            axis.SubGrid = this.canvas.AddSubGrid(axis);
            this.SubElements.Add(e.Item);
            if (this.YAxisAdded != null)
            {
                this.YAxisAdded(this, new ChartElementEventArgs(e.Item));
            }
        }

        /// <summary>
        /// Repeatedly takes the first vertical axis among the sub-elements and tears it down. It
        /// does not raise YAxesCleared; RaiseYAxesCleared does that separately.
        /// </summary>
        protected virtual void OnYAxesCleared()
        {
            while (true)
            {
                Axis axis = this.SubElements.First(new Predicate<ChartElement>(elm => elm is Axis && (elm as Axis).Direction == Orientation.Vertical)) as Axis;
                if (axis != null)
                {
                    axis.PreferredSizeChanged -= new EventHandler(this.axis_PreferredSizeChanged);
                    axis.IsIncludedInLargeHeaderGroup = null;
                    this.canvas.RemoveGrid(axis.Grid);
                    this.canvas.RemoveSubGrid(axis.SubGrid);

                    axis.Grid.Dispose();
                    axis.Grid = null;
                    axis.SubGrid.Dispose();
                    axis.SubGrid = null;

                    this.SubElements.Remove(axis);
                }
                else
                    break;
            }
        }

        protected void RaiseYAxesCleared()
        {
            if (this.YAxesCleared != null)
            {
                this.YAxesCleared(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mirrors changes of the observable cursor list onto the canvas and the legacy collection,
        /// and switches cursor label text on or off around a threshold of 50 items.
        /// </summary>
        private void CursorCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ObservableCollection<ICursor> cursorCollection = sender as ObservableCollection<ICursor>;
                    if (cursorCollection != null)
                    {
                        foreach (ICursor obj in e.NewItems)
                        {
                            Cursor cursor = obj as Cursor;
                            if (cursor != null)
                            {
                                // The Contains check keeps the legacy list from getting a
                                // duplicate and from firing its own added event back into this
                                // collection.
                                if (!this.cursors.Contains(cursor))
                                {
                                    this.cursors.Add(cursor);
                                }
                                    cursor.ParentChart = this;

                                // A newly added cursor shows its text only while the whole
                                // collection holds fewer than 50 items.
                                if (cursorCollection.Count < 50)
                                {
                                    cursor.VisibleText = true;
                                }
                                else
                                {
                                    cursor.VisibleText = false;
                                }
                                // The canvas creates the drawn line for the cursor, and the cursor
                                // keeps it.
                                cursor.AddCursorLine(this.canvas.AddCursor(cursor));
                            }
                            else
                            {
                                CursorPoint cursorPoint = obj as CursorPoint;
                                if (cursorPoint != null)
                                {
                                    // Cursor points get a canvas element bound to the same host
                                    // control.
                                    this.canvas.AddCursorPoint(cursorPoint).ParentControl = this.ParentControl;
                                }
                            }
                        }
                        // Once the list held at least 50 items before this change and now holds
                        // more than 50, every cursor's text is hidden. Example: 50 items plus 1
                        // gives 51, so all texts go off.
                        if ((cursorCollection.Count > 50) && ((cursorCollection.Count - e.NewItems.Count) >= 50))
                        {
                            foreach (Cursor cursor in cursorCollection.OfType<Cursor>())
                            {
                                cursor.VisibleText = false;
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    ObservableCollection<ICursor> removecursorCollection = sender as ObservableCollection<ICursor>;
                    // Events without OldItems are skipped.
                    if (removecursorCollection != null && e.OldItems != null)
                    {
                        foreach (ICursor obj in e.OldItems)
                        {
                            Cursor cursor = obj as Cursor;
                            if (cursor != null)
                            {
                                if (this.cursors != null && this.cursors.Contains(cursor))
                                    this.cursors.Remove(cursor);
                                this.canvas.RemoveCursor(cursor);
                                cursor.ParentChart = null;
                            }
                            else
                            {
                                CursorPoint cursorPoint = obj as CursorPoint;
                                if (cursorPoint != null)
                                {
                                    this.canvas.RemoveCursorPoint(cursorPoint);
                                }
                            }
                        }
                        // Falling from 50 or more to under 50 shows every cursor's text again.
                        // Example: 50 items minus 1 gives 49.
                        if ((removecursorCollection.Count < 50) && ((removecursorCollection.Count + e.OldItems.Count) >= 50))
                        {
                            foreach (Cursor cursor in removecursorCollection.OfType<Cursor>())
                            {
                                cursor.VisibleText = true;
                            }
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Legacy add goes through AddCursor, so its thread check and duplicate check apply.
        /// </summary>
        private void Cursors_CursorAdded(object sender, CursorCollectoinEventArgs e)
        {
            this.AddCursor(e.Item);
        }

        private void Cursors_CursorRemoved(object sender, CursorCollectoinEventArgs e)
        {
            this.RemoveCursor(e.Item);
        }

        /// <summary>
        /// Each removal fires CollectionChanged, which takes the cursor off the canvas.
        /// </summary>
        private void cursors_CursorCollectionCleared(object sender, CursorCollectoinMultiEventArgs e)
        {
            lock (CursorCollectionLock)
            {
                foreach (Cursor c in e.Items)
                {
                    CursorCollection.Remove(c);
                }
            }
        }

        public void AddSubelement(ChartElement element)
        {
            this.SubElements.Add(element);
        }

        public void RemoveSubelement(ChartElement element)
        {
            this.SubElements.Remove(element);
        }

        /// <summary>
        /// Both axes must already belong to this chart; otherwise an exception with the resource
        /// message is thrown. The new graph is registered with both axes and with the chart, in
        /// that order.
        /// </summary>
        public IGraph AddGraph<X, Y>(Axis xAxis, Axis yAxis) where X : IComparable, IConvertible where Y : IComparable, IConvertible
        {
            if (!this.xAxes.Contains(xAxis) | !this.yAxes.Contains(yAxis))
            {
                throw new Exception(Resource1.Chart_AddGraph_Axis_not_found_in_local_Chart_);
            }
            IGraph graph = new Graph<X, Y>(this.ParentControl, xAxis, yAxis, this.canvas);
            xAxis.Graphs.Add(graph);
            yAxis.Graphs.Add(graph);
            this.graphs.Add(graph);
            return graph;
        }

        /// <summary>
        /// Same as the other overload, but passes explicit type codes for the X and Y values to the
        /// graph.
        /// </summary>
        public IGraph AddGraph<X, Y>(TypeCode xTypeCode, TypeCode yTypeCode, Axis xAxis, Axis yAxis)
            where X : IComparable, IConvertible
            where Y : IComparable, IConvertible
        {
            if (!this.xAxes.Contains(xAxis) | !this.yAxes.Contains(yAxis))
            {
                throw new Exception(Resource1.Chart_AddGraph_Axis_not_found_in_local_Chart_);
            }
            IGraph graph = new Graph<X, Y>(xTypeCode, yTypeCode, this.ParentControl, xAxis, yAxis, this.canvas);
            xAxis.Graphs.Add(graph);
            yAxis.Graphs.Add(graph);
            this.graphs.Add(graph);
            return graph;
        }

        /// <summary>
        /// Moves an existing graph onto this chart's canvas and axes. The Contains checks make
        /// repeated inserts of the same graph harmless.
        /// </summary>
        public void InsertGraph(IGraph graph, Axis xAxis, Axis yAxis)
        {
            if (!this.xAxes.Contains(xAxis) | !this.yAxes.Contains(yAxis))
            {
                throw new Exception(Resource1.Chart_AddGraph_Axis_not_found_in_local_Chart_);
            }
            graph.Move(this.ParentControl, xAxis, yAxis, this.canvas);
            if (!xAxis.Graphs.Contains(graph))
            {
                xAxis.Graphs.Add(graph);
            }
            if (!yAxis.Graphs.Contains(graph))
            {
                yAxis.Graphs.Add(graph);
            }
            if (!this.graphs.Contains(graph))
            {
                this.graphs.Add(graph);
            }
        }

        /// <summary>
        /// Returns false for a graph that is not in this chart. Otherwise it takes the graph off
        /// the canvas first, then out of both axes and the chart.
        /// </summary>
        public bool RemoveGraph(IGraph graph)
        {
            if (!this.graphs.Contains(graph))
            {
                return false;
            }
            graph.RemoveFromCanvas();
            graph.XAxis.Graphs.Remove(graph);
            graph.YAxis.Graphs.Remove(graph);
            this.graphs.Remove(graph);
            return true;
        }

        /// <summary>
        /// Adding to XAxes or YAxes raises ElementAdded, whose handler creates the grids and
        /// registers the axis. The caller gets an axis that is already attached.
        /// </summary>
        public Axis AddAxis(Orientation orientation)
        {
            if (orientation != Orientation.Vertical && orientation != Orientation.Horizontal)
            {
                throw new ArgumentException(string.Format("Orientation of axis could not be '{0}'", orientation));
            }

            Axis axis = new Axis(orientation);

            switch (orientation)
            {
                case Orientation.Horizontal:
                    this.XAxes.Add(axis);
                    break;
                case Orientation.Vertical:
                    this.YAxes.Add(axis);
                    break;
            }

            return axis;
        }

        /// <summary>
        /// Removal raises ElementRemoved, which detaches and disposes the axis grids.
        /// </summary>
        public void RemoveAxis(Axis axis)
        {
            switch (axis.Direction)
            {
                case Orientation.Horizontal:
                    this.XAxes.Remove(axis);
                    break;
                case Orientation.Vertical:
                    this.YAxes.Remove(axis);
                    break;
            }
        }

        /// <summary>
        /// Does nothing while disabled, and recomputes positions only when LayoutChanged is set;
        /// the base layout still runs.
        /// </summary>
        internal override void SetLayout()
        {
            if (!this.Enabled)
            {
                return;
            }
            if (this.LayoutChanged)
            {
                // Top positioning
                int titleHeight = 0;
                if (this.titleLabel.Enabled)
                {
                    // title
                    titleHeight = this.titleLabel.Size.Height;
                }

                int xAxesHeight;
                int markerXHeaderPlaceholder;

                // Measures the X axes for the space below the canvas and for the marker band above
                // it; the Y axes give the space to the left and the marker band to the right.
                this.MeasureXAxes(out xAxesHeight, out markerXHeaderPlaceholder);

                int yAxesWidth;
                int markerYHeaderPlaceholder;
                MeasureYAxes(out yAxesWidth, out markerYHeaderPlaceholder);

                // Writing these placeholders raises their change events only when the values
                // differ.
                this.MarkerXHeaderPlaceholder = markerXHeaderPlaceholder + offsetMargin.Top;

                this.MarkerYHeaderPlaceholder = markerYHeaderPlaceholder + offsetMargin.Right;

                int top = titleHeight + this.ClientRectangle.Top;

                int left = yAxesWidth + ClientRectangle.Left + offsetMargin.Left;

                // Example: client height 300, title 20, header band 15, X axes 40 and no bottom
                // offset give a canvas height of 225.
                int height = this.ClientRectangle.Height - titleHeight - this.MarkerXHeaderPlaceholder -
                    xAxesHeight -
                    offsetMargin.Bottom;

                // Part of the right header band is already covered by margin.Right. With a band of
                // 30 and margin 20, only 10 is taken from the canvas width; with a band of 15,
                // none is.
                int yPlaceHolder = MarkerYHeaderPlaceholder;
                if (yPlaceHolder > margin.Right)
                {
                    yPlaceHolder -= margin.Right;
                } else  if (yPlaceHolder > 0)
                {
                    yPlaceHolder = 0;
                }
                // set canvas size first ...
                this.canvas.Size = new Size(this.ClientRectangle.Width - yAxesWidth - yPlaceHolder - offsetMargin.Left, height);
                // The canvas sits below the title and the X marker band, right of the Y axes.
                this.canvas.Location = new Point(left, this.ClientRectangle.Top + titleHeight + this.MarkerXHeaderPlaceholder);
                // Marker positions are derived from the canvas bounds, so they are refreshed right
                // after the canvas is placed.
                RefreshMarker();
                int x = left;
                int y = top + this.MarkerXHeaderPlaceholder + height;
                int currentWidth = this.canvas.Size.Width;
                int currentHeight;
                // X axes are stacked below the canvas in reverse order, so the last axis in the
                // collection is nearest the canvas. Disabled axes are skipped, and hidden enabled
                // axes get zero height.
                for (int i = this.XAxes.Count - 1; i >= 0; i--)
                {
                    Axis axis = this.XAxes[i];
                    if (axis.Enabled)
                    {
                        // ... then the axis with respect to the canvas
                        if (axis.Visible)
                        {
                            axis.SetRegion(new Point(x, y), new Size(currentWidth, axis.PreferredSize.Height));
                            y += axis.PreferredSize.Height;
                        }
                        else
                        {
                            axis.Size = new Size(currentWidth, 0);
                        }
                    }
                }
                x = this.ClientRectangle.Left;
                y = this.ClientRectangle.Top + titleHeight + this.MarkerXHeaderPlaceholder;
                currentHeight = height;
                // Y axes run from the client's left edge in collection order, so the first axis is
                // outermost.
                foreach (Axis axis in this.YAxes)
                {
                    if (axis.Enabled)
                    {
                        if (axis.Visible)
                        {
                            axis.SetRegion(new Point(x, y), new Size(axis.PreferredSize.Width, currentHeight));
                            x += axis.PreferredSize.Width;
                        }
                        else
                        {
                            axis.Size = new Size(0, currentHeight);
                        }
                    }
                }
                // The title is aligned to the canvas's left edge and width, not to the whole
                // chart.
                if (this.titleLabel.Enabled)
                {
                    this.titleLabel.Location = new Point(left, this.ClientRectangle.Top);
                    this.titleLabel.Size = new Size(this.canvas.Size.Width, this.titleLabel.PreferredSize.Height);
                }
            }
            base.SetLayout();
        }

        internal void RefreshMarker()
        {
            // Gathers visible markers held by the chart and by its axes, then works out which
            // corners of the header bands are taken.
            List<Marker> allMarker = new List<Marker>(SubElements.OfType<Marker>().Where(x => x.Visible));
            allMarker.AddRange(SubElements.OfType<Axis>().SelectMany(x => x.SubElements.OfType<Marker>()).Where(x => x.Visible));
            // The top-left is blocked when outside markers are shown and an always-shown vertical
            // marker sits left of the canvas; the top-right in the same way for one right of it.
            TopLeft_BlockedFromOffsideMarker = ShowOutsideCanvasMarker && allMarker.Any(x => x.Orientation == CursorDirection.Vertical && x.ShowAlways && x.Position < 0);
            TopRight_BlockedFromOffsideMarker = ShowOutsideCanvasMarker && allMarker.Any(x => x.Orientation == CursorDirection.Vertical && x.ShowAlways && x.Position > 1);
            // The top-right is also blocked when a vertical header extends past the canvas's right
            // edge, or when a horizontal header rises above the canvas top.
            TopRight_BlockedFromVerticalMarker = allMarker.Any(x => x.Orientation == CursorDirection.Vertical && x.PreferredSize.Width + x.Location.X > Canvas.Location.X + canvas.Size.Width);
            TopRight_BlockedFromHorizontalMarker = allMarker.Any(x => x.Orientation == CursorDirection.Horizontal && x.CenterPoint - x.PreferredSize.Height / 2 < Canvas.Location.Y);
            RefreshHorizontalMarker();
            RefreshVerticalMarker();
        }



        /// <summary>
        /// Places the horizontal cursor headers at the chart's right edge, groups overlapping ones,
        /// then shrinks the rest so that neighbours do not overlap.
        /// </summary>
        private void RefreshHorizontalMarker()
        {
            // Markers held directly by the chart and markers held by its axes are treated alike.
            List<CursorElement> horizontalMarker = new List<CursorElement>(SubElements.OfType<CursorElement>().Where(x => (x.Orientation == CursorDirection.Horizontal) && x.Visible));
            horizontalMarker.AddRange(SubElements.OfType<Axis>().SelectMany(x => x.SubElements.OfType<CursorElement>()).Where(x => (x.Orientation == CursorDirection.Horizontal) && x.Visible));
            foreach (var m in horizontalMarker)
            {
                m.UseMinimalHeaderMode = false;
                m.Size = m.PreferredSize;
                // Position 0 is the canvas bottom and 1 the top. Example: canvas height 200,
                // bounds Y 30, position 0.25 give 150+30+6 = 186.
                m.CenterPoint = (int)(Canvas.CanvasRect.Height * (1 - m.Cursor.Position)) + Canvas.Bounds.Y + 6;
                m.Location = new Point(Size.Width - m.PreferredSize.Width - 3, m.Location.Y);
            }

            // Headerless markers never take space. Outside cursors are dropped unless they are to
            // be shown.
            horizontalMarker.RemoveAll(x => !x.hasVisibleHeader);
            if (!ShowOutsideCanvasMarker)
                horizontalMarker.RemoveAll(x => !x.Cursor.IsInsideCharting);
            // Sorting by centre makes list neighbours screen neighbours, which the size check
            // relies on.
            horizontalMarker.Sort((x, y) => x.CenterPoint.CompareTo(y.CenterPoint));
            List<CursorElement_BO> listSortedCursore = new List<CursorElement_BO>();
            foreach (var cursore in horizontalMarker)
            {
                listSortedCursore.Add(new CursorElement_BO(cursore));

            }
            // Grouping runs first; grouped markers switch to minimal header mode and are skipped
            // by the size check.
            _CreateHorizontalGroupHeader(horizontalMarker);
            for (int currentIndex = 0; currentIndex < horizontalMarker.Count; ++currentIndex)
            {
                if (listSortedCursore[currentIndex].CursorElement.UseMinimalHeaderMode == true)
                    continue;
                CheckMarkerHeaderSize_Horizontal(listSortedCursore, currentIndex);
            }
        }


        /// <summary>
        /// Neighbours are the previous and next entries in the sorted list, or null at either end.
        /// </summary>
        private void GetNeighborCursor(List<CursorElement_BO> cursorElements, int currentMarkerIdx, out CursorElement leftNeighbor, out CursorElement currentMarker, out CursorElement rightNeighbor)
        {
            leftNeighbor = null;
            if (0 < currentMarkerIdx)
            {
                leftNeighbor = cursorElements[currentMarkerIdx - 1].CursorElement;
            }
            currentMarker = cursorElements[currentMarkerIdx].CursorElement;
            rightNeighbor = null;
            if (currentMarkerIdx < cursorElements.Count - 1)
            {
                rightNeighbor = cursorElements[currentMarkerIdx + 1].CursorElement;
            }
        }

        /// <summary>
        /// Fits a header between its neighbours. Negative space above or below means overlap. The
        /// header shrinks on the side with less room, and a shrink toward the next header makes the
        /// previous header be checked again.
        /// </summary>
        private void CheckMarkerHeaderSize_Horizontal(List<CursorElement_BO> cursorElements, int currentMarkerIdx)
        {
            CursorElement leftNeighbor;
            CursorElement currentMarker;
            CursorElement rightNeighbor;
            GetNeighborCursor(cursorElements, currentMarkerIdx, out leftNeighbor, out currentMarker, out rightNeighbor);
            if (currentMarker.UseMinimalHeaderMode == true)
                return;

            // Without a previous header the upper bound is the chart top, or the canvas top when
            // the top-right is blocked.
            int topPosition = TopRight_BlockedFromOffsideMarker || TopRight_BlockedFromVerticalMarker ? canvas.Location.Y : Location.Y;
            if (leftNeighbor != null)
            {
                topPosition = leftNeighbor.CenterPoint + leftNeighbor.Size.Height / 2;
            }
            int currentTopPosiiton = currentMarker.CenterPoint - currentMarker.PreferredSize.Height / 2;
            int currentBottomPosition = currentMarker.CenterPoint + currentMarker.PreferredSize.Height / 2;
            int bottomPosition = Location.Y + Size.Height;
            if (rightNeighbor != null)
            {
                bottomPosition = rightNeighbor.CenterPoint - rightNeighbor.Size.Height / 2; ;
            }
            int upSpace = currentTopPosiiton - topPosition;
            int downSpace = bottomPosition - currentBottomPosition;
            bool leftNeighborUseMinimalHeaderMode = leftNeighbor == null || leftNeighbor.UseMinimalHeaderMode;
            bool rightNeighborUseMinimalHeaderMode = rightNeighbor == null || rightNeighbor.UseMinimalHeaderMode;

            // Space is fine on both sides, so the header keeps its preferred size.
            if (upSpace < 0 || downSpace < 0)
            {
                int weight = 2;
                if (rightNeighborUseMinimalHeaderMode)
                {
                    weight = 1;
                }
                // Overlap counts double toward a full-size next header. When the room above is the
                // worse side, the header shrinks symmetrically by twice that overlap.
                if (upSpace * weight < downSpace)
                {
                    cursorElements[currentMarkerIdx].bindedForwardsPosition = false;
                    // Example: preferred height 20 and upSpace -4 give 12.
                    int newHeight = currentMarker.PreferredSize.Height - upSpace * -1 * 2;
                    currentMarker.Size = new Size(currentMarker.PreferredSize.Width, newHeight);
                    // When shrinking would go below zero, the shortfall against the height
                    // actually taken is removed from the previous full-size header, and checking
                    // stops here.
                    if (currentMarker.PreferredSize.Height - upSpace * -1 * 2 < 0 && leftNeighbor != null && !leftNeighborUseMinimalHeaderMode)
                    {
                        int missingHeight = newHeight - currentMarker.Size.Height;
                        leftNeighbor.Size = new Size(leftNeighbor.Size.Width, leftNeighbor.Size.Height - missingHeight * -1);
                        return;
                    }
                }
                else
                {
                    // Marks this header as shrunk toward the next one, which changes the weight
                    // the previous header uses when it is checked again.
                    cursorElements[currentMarkerIdx].bindedForwardsPosition = true;
                    weight = 1;
                    if (rightNeighborUseMinimalHeaderMode || rightNeighbor == null || (currentMarkerIdx + 1 < cursorElements.Count() && cursorElements[currentMarkerIdx + 1].bindedForwardsPosition))
                    {
                        weight = 2;
                    }
                    // Example: preferred height 20, downSpace -3 and weight 2 give 14.
                    currentMarker.Size = new Size(currentMarker.PreferredSize.Width, currentMarker.PreferredSize.Height - downSpace * -1 * weight);
                    if (0 < currentMarkerIdx)
                    {
                        // Shrinking here may free or use space next to the previous header, so
                        // that header is checked again.
                        CheckMarkerHeaderSize_Horizontal(cursorElements, currentMarkerIdx - 1);
                    }
                }
            }
            else
            {
                currentMarker.Size = currentMarker.PreferredSize;
            }
        }

        /// <summary>
        /// Groups of two or more overlapping horizontal markers share one header slot, split into
        /// equal-width columns just right of the chart.
        /// </summary>
        private void _CreateHorizontalGroupHeader(List<CursorElement> cursorElements)
        {
            List<Marker> leftOutboundMarker;
            List<Marker> rightOutboundMarker;
            horizontalHeaderGroups = _GetMarkerHeaderGroups(cursorElements, out leftOutboundMarker, out rightOutboundMarker);
            foreach (List<Marker> group in horizontalHeaderGroups)
            {
                if (group.Count > 1)
                {
                    // The group spans its outermost cursor centres, widened by half the widest
                    // line. A span under 15 pixels gets 7 more on each side.
                    int startPosition = group.Min(x => x.CenterPoint);
                    int endPosition = group.Max(x => x.CenterPoint);
                    int maxWidth = (int)group.Max(x => x.Cursor.LineWidth);

                    startPosition -= maxWidth / 2;
                    endPosition += maxWidth / 2;

                    if (endPosition - startPosition < MIN_GROUP_SIZE)
                    {
                        startPosition -= 7;
                        endPosition += 7;
                    }
                    // Each member gets an equal share of the first member's preferred width.
                    // Example: three markers and width 60 give columns of 20 at offsets 0, 20 and
                    // 40.
                    int fullWidth = group.FirstOrDefault().PreferredSize.Width;

                    foreach (var marker in group)
                    {
                        marker.UseMinimalHeaderMode = true;
                        marker.Size = new Size(fullWidth / group.Count, endPosition - startPosition);
                        marker.Location = new Point(ClientRectangle.Right + 3 + group.IndexOf(marker) * (fullWidth / group.Count()), startPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Vertical counterpart of RefreshHorizontalMarker, with headers in the band above the
        /// canvas, centred on their cursor lines.
        /// </summary>
        private void RefreshVerticalMarker()
        {
            List<CursorElement> verticalMarker = new List<CursorElement>(SubElements.OfType<CursorElement>().Where(x => x.Orientation == CursorDirection.Vertical && x.Visible));
            verticalMarker.AddRange(SubElements.OfType<Axis>().SelectMany(x => x.SubElements.OfType<CursorElement>()).Where(x => x.Orientation == CursorDirection.Vertical && x.Visible));
            foreach (var m in verticalMarker.Where(X => X.Cursor != null))
            {
                m.UseMinimalHeaderMode = false;
                m.Size = m.PreferredSize;
                // Position 0 is the canvas left edge. Example: width 500, bounds X 40, position
                // 0.5 give 250+40+6 = 296.
                m.CenterPoint = (int)(Canvas.CanvasRect.Width * m.Cursor.Position) + Canvas.Bounds.X + 6;
                int titleheight = 0;
                if (titleLabel.Enabled)
                {
                    titleheight = titleLabel.Size.Height;
                }
                // Headers sit right under the title, or at the client top when the title is
                // disabled.
                m.Location = new Point(m.CenterPoint - m.PreferredSize.Width / 2, ClientRectangle.Top + titleheight);
            }

            // Same filtering and ordering as in the horizontal pass.
            verticalMarker.RemoveAll(x => !x.hasVisibleHeader);
            if (!ShowOutsideCanvasMarker)
                verticalMarker.RemoveAll(x => !x.Cursor.IsInsideCharting);
            verticalMarker.Sort((x, y) => x.CenterPoint.CompareTo(y.CenterPoint));

            List<CursorElement_BO> listSortedCursore = new List<CursorElement_BO>();
            foreach (var cursore in verticalMarker)
            {
                listSortedCursore.Add(new CursorElement_BO(cursore));

            }

            // Grouping first, then the size fitting for markers that are not grouped.
            _CreateVerticalGroupHeader(verticalMarker);
            for (int currentIndex = 0; currentIndex < verticalMarker.Count; ++currentIndex)
            {
                if (listSortedCursore[currentIndex].CursorElement.UseMinimalHeaderMode == true)
                    continue;
                CheckMarkerHeaderSize_Vertical(listSortedCursore, currentIndex);
            }
        }

        /// <summary>
        /// Builds header groups from sorted markers. Inside cursors join every group they overlap,
        /// and several matches are merged into one. Outside cursors that are still visible are
        /// gathered into a left group and a right group, which are appended last.
        /// </summary>
        List<List<Marker>> _GetMarkerHeaderGroups(List<CursorElement> cursorElements, out List<Marker> leftOutboundMarker, out List<Marker> rightOutboundMarker)
        {
            leftOutboundMarker = new List<Marker>();
            rightOutboundMarker = new List<Marker>();

            List<List<Marker>> normalHeaderGroups = new List<List<Marker>>();
            for (int markerIndex = 0; markerIndex < cursorElements.Count; ++markerIndex)
            {
                // Elements that are not markers, or markers without a cursor, are ignored.
                Marker currentMarker = cursorElements[markerIndex] as Marker;
                if (currentMarker == null || currentMarker.Cursor == null)
                    continue;
                if (currentMarker.Cursor.IsInsideCharting)
                {
                    List<List<Marker>> newCombinedGroups = new List<List<Marker>>();
                    foreach (var existingHeaderGroup in normalHeaderGroups)
                    {
                        if (hasSamePosition(currentMarker, existingHeaderGroup))
                        {
                            newCombinedGroups.Add(existingHeaderGroup);
                        }
                    }

                    // Example: groups at 100 and 120 and a new marker at 110 close to both merge
                    // into one group of the new marker and both old members.
                    if (newCombinedGroups.Count == 0)
                    {
                        normalHeaderGroups.Add(new List<Marker> { currentMarker });
                    }
                    else if (newCombinedGroups.Count == 1)
                    {
                        newCombinedGroups.First().Add(currentMarker);
                    }
                    else
                    {
                        List<Marker> combinedGroup = new List<Marker>() { currentMarker };
                        foreach (var header in newCombinedGroups)
                        {
                            combinedGroup.AddRange(header);
                        }

                        normalHeaderGroups.RemoveAll(x => newCombinedGroups.Contains(x));
                        normalHeaderGroups.Add(combinedGroup);
                    }
                }
                else if (currentMarker.InsideVisibleArea)
                {
                    // Outside markers that are not in the visible area belong to no group at all.
                    if (currentMarker.Position < 0)
                    {
                        leftOutboundMarker.Add(currentMarker);
                    }
                    else if (currentMarker.Position > 1)
                    {
                        rightOutboundMarker.Add(currentMarker);
                    }
                }
            }

            // Outbound groups are added only when non-empty, and callers recognise them by
            // reference.
            if (leftOutboundMarker.Count > 0)
                normalHeaderGroups.Add(leftOutboundMarker);
            if (rightOutboundMarker.Count > 0)
                normalHeaderGroups.Add(rightOutboundMarker);

            return normalHeaderGroups;
        }

        /// <summary>
        /// A marker belongs with a group when its line overlaps any member's line, or its centre
        /// lies in the group's span, widened to at least 14 pixels around the middle.
        /// </summary>
        private bool hasSamePosition(Marker currentMarker, List<Marker> existingHeaderGroup)
        {
            if (existingHeaderGroup.Any(x => _IntersectWith(x.Cursor, currentMarker.Cursor)))
            {
                return true;
            }

            // Example: centres 100 and 104 give span 4, middle 102 and window 95..109, so a marker
            // at 108 joins. A one-member group uses its own centre ±7.
            int startPosition = existingHeaderGroup.Min(x => x.CenterPoint);
            int endPosition = existingHeaderGroup.Max(x => x.CenterPoint);

            int groupSizeX = endPosition - startPosition;
            int center = endPosition;
            if (groupSizeX > 0)
            {
                center = (startPosition + endPosition) / 2;
            }

            if (groupSizeX < MIN_GROUP_SIZE)
            {
                startPosition = center - 7;
                endPosition = center + 7;
            }

            if (startPosition <= currentMarker.CenterPoint && currentMarker.CenterPoint <= endPosition)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Two cursor lines of the same direction intersect when their pixel extents (position
        /// times canvas size, ± half the line width) overlap or touch.
        /// </summary>
        private bool _IntersectWith(Cursor fCursor, Cursor sCursor)
        {
            if (fCursor.Direction != sCursor.Direction)
            {
                return false;
            }

            switch (fCursor.Direction)
            {
                case CursorDirection.Vertical:
                    // Example: width 500, positions 0.5 and 0.502, line width 2 give 249..251 and
                    // 250..252, which overlap.
                    int fLeft = (int)(fCursor.Position * canvas.Width - (fCursor.LineWidth / 2f));
                    int fRight = (int)(fCursor.Position * canvas.Width + (fCursor.LineWidth / 2f));
                    int sLeft = (int)(sCursor.Position * canvas.Width - (sCursor.LineWidth / 2f));
                    int sRight = (int)(sCursor.Position * canvas.Width + (sCursor.LineWidth / 2f));

                    if (fLeft >= sLeft && fLeft <= sRight) //first is right of second
                    {
                        return true;
                    }
                    else if (sLeft >= fLeft && sLeft <= fRight) //second is right of first
                    {
                        return true;
                    }
                    else if (fRight >= sLeft && fRight <= sRight) //first is left of second
                    {
                        return true;
                    }
                    else if (sRight >= fLeft && sRight <= fRight) //second is left of first
                    {
                        return true;
                    }
                    return false;
                case CursorDirection.Horizontal:
                    int fUp = (int)(fCursor.Position * canvas.Height - (fCursor.LineWidth / 2f));
                    int fDown = (int)(fCursor.Position * canvas.Height + (fCursor.LineWidth / 2f));
                    int sUp = (int)(sCursor.Position * canvas.Height - (sCursor.LineWidth / 2f));
                    int sDown = (int)(sCursor.Position * canvas.Height + (sCursor.LineWidth / 2f));

                    if (fUp >= sUp && fUp <= sDown) //first is right of second
                    {
                        return true;
                    }
                    else if (sUp >= fUp && sUp <= fDown) //second is right of first
                    {
                        return true;
                    }
                    else if (fDown >= sUp && fDown <= sDown) //first is left of second
                    {
                        return true;
                    }
                    else if (sDown >= fUp && sDown <= fDown) //second is left of first
                    {
                        return true;
                    }
                    return false;
            }

            // Reached only for a direction other than vertical or horizontal, which counts as
            // intersecting.
            return true;
        }

        /// <summary>
        /// Horizontal fitting of vertical-cursor headers. Only neighbours inside the chart bound
        /// the space. Here upSpace is the room to the right and downSpace the room to the left.
        /// </summary>
        private void CheckMarkerHeaderSize_Vertical(List<CursorElement_BO> cursorElements, int currentMarkerIdx)
        {
            CursorElement leftNeighbor;
            CursorElement currentMarker;
            CursorElement rightNeighbor;
            GetNeighborCursor(cursorElements, currentMarkerIdx, out leftNeighbor, out currentMarker, out rightNeighbor);
            if (currentMarker.UseMinimalHeaderMode == true)
                return;

            // The left bound is the canvas left when an outside marker blocks the top-left,
            // otherwise the chart left.
            int leftPosition = TopLeft_BlockedFromOffsideMarker ? canvas.Location.X : Location.X;
            if (leftNeighbor != null && leftNeighbor.Cursor.IsInsideCharting == true)
            {
                leftPosition = leftNeighbor.CenterPoint + leftNeighbor.Size.Width / 2;
            }
            int currentLeftPosiiton = currentMarker.CenterPoint - currentMarker.PreferredSize.Width / 2;
            int currentRightPosition = currentMarker.CenterPoint + currentMarker.PreferredSize.Width / 2;
            // The right bound is the canvas right edge when the top-right is blocked, otherwise
            // the chart's right edge.
            int rightPosition = TopRight_BlockedFromOffsideMarker || TopRight_BlockedFromHorizontalMarker? canvas.Location.X + canvas.Size.Width : Location.X + Size.Width;
            if (rightNeighbor != null && rightNeighbor.Cursor.IsInsideCharting == true)
            {
                rightPosition = rightNeighbor.CenterPoint - rightNeighbor.Size.Width / 2; ;
            }
            int upSpace = rightPosition - currentRightPosition;
            int downSpace = currentLeftPosiiton - leftPosition;
            bool leftNeighborUseMinimalHeaderMode = leftNeighbor == null || leftNeighbor.UseMinimalHeaderMode;
            bool rightNeighborUseMinimalHeaderMode = rightNeighbor == null || rightNeighbor.UseMinimalHeaderMode;

            // Same weighting and back-propagation as the horizontal check, with widths instead of
            // heights.
            if (downSpace < 0 || upSpace < 0)
            {
                int weight = 2;
                if (rightNeighborUseMinimalHeaderMode)
                {
                    weight = 1;
                }
                if (downSpace * weight < upSpace)
                {
                    cursorElements[currentMarkerIdx].bindedForwardsPosition = false;
                    int newWidth = currentMarker.PreferredSize.Width - downSpace * -1 * 2;
                    currentMarker.Size = new Size(newWidth, currentMarker.PreferredSize.Height);
                    // A width below zero passes the shortfall on to a full-size previous header
                    // and stops.
                    if (newWidth < 0 && leftNeighbor != null && !leftNeighborUseMinimalHeaderMode)
                    {
                        int missingWidth = newWidth - currentMarker.Size.Width;
                        leftNeighbor.Size = new Size(leftNeighbor.Size.Width - missingWidth * -1, leftNeighbor.Size.Height);
                        return;
                    }
                }
                else
                {
                    cursorElements[currentMarkerIdx].bindedForwardsPosition = true;
                    weight = 1;
                    if (rightNeighborUseMinimalHeaderMode || (currentMarkerIdx + 1 < cursorElements.Count() && cursorElements[currentMarkerIdx + 1].bindedForwardsPosition))
                    {
                        weight = 2;
                    }
                    currentMarker.Size = new Size(currentMarker.PreferredSize.Width - upSpace * -1 * weight, currentMarker.PreferredSize.Height);
                    if (0 < currentMarkerIdx)
                    {
                        CheckMarkerHeaderSize_Vertical(cursorElements, currentMarkerIdx - 1);
                    }
                }
            }
            else
            {
                currentMarker.Size = currentMarker.PreferredSize;
            }
        }

        /// <summary>
        /// Outbound groups are stacked in a 15-pixel column just left or right of the canvas; the
        /// other groups are laid out over their span.
        /// </summary>
        private void _CreateVerticalGroupHeader(List<CursorElement> cursorElements)
        {
            List<Marker> leftOutboundMarker;
            List<Marker> rightOutboundMarker;
            verticalHeaderGroups = _GetMarkerHeaderGroups(cursorElements, out leftOutboundMarker, out rightOutboundMarker);
            foreach (List<Marker> group in verticalHeaderGroups)
            {
                // Reference comparison picks out the outbound lists that _GetMarkerHeaderGroups
                // appended.
                if (group == leftOutboundMarker)
                {
                    _SetHorizontalMinimalHeaderModeSizes(group, this.canvas.Location.X - MIN_GROUP_SIZE, MIN_GROUP_SIZE);
                }
                else if (group == rightOutboundMarker)
                {
                    _SetHorizontalMinimalHeaderModeSizes(group, this.canvas.Location.X + this.canvas.Size.Width, MIN_GROUP_SIZE);
                }
                else
                {
                    _CreateVerticalGroupHeader(group);
                }
            }
        }

        /// <summary>
        /// Single markers keep their own header. Larger groups span their cursor centres plus half
        /// the widest line.
        /// </summary>
        private void _CreateVerticalGroupHeader(List<Marker> group)
        {
            if (group.Count > 1)
            {
                int startPosition = group.Min(x => x.CenterPoint);
                int endPosition = group.Max(x => x.CenterPoint);
                int maxWidth = (int)group.Max(x => x.Cursor.LineWidth);

                startPosition -= maxWidth / 2;
                endPosition += maxWidth / 2;

                // A short span is padded by half the missing pixels on each side. Example: span 5
                // misses 10 and gets 5 each side, giving 15; span 6 misses 9 and gets 4 each side,
                // giving 14.
                int goupSize = endPosition - startPosition;
                if (goupSize < MIN_GROUP_SIZE)
                {
                    int missingGroupPixel = MIN_GROUP_SIZE - goupSize;
                    startPosition -= missingGroupPixel / 2;
                    endPosition += missingGroupPixel / 2;
                }

                _SetHorizontalMinimalHeaderModeSizes(group, startPosition, endPosition - startPosition);
            }
        }

        /// <summary>
        /// Title height as counted by the header layout, or 0 while the title is disabled.
        /// </summary>
        private int chartTitleHeight
        {
            get
            {
                if (!titleLabel.Enabled)
                {
                    return 0;
                }
                else
                {
                    return titleLabel.Size.Height;
                }
            }
        }

        /// <summary>
        /// Stacks the group's headers from the top of the header band down, each one a share of the
        /// first header's preferred height.
        /// </summary>
        private void _SetHorizontalMinimalHeaderModeSizes(List<Marker> group, int xStartPosition, int width)
        {
            if (group.Count > 0)
            {
                // Example: preferred height 30 and three markers give rows of 10 at top, top+10
                // and top+20.
                int individualHeight = group.FirstOrDefault().PreferredSize.Height / group.Count;
                int top = ClientRectangle.Top + chartTitleHeight;

                foreach (var marker in group)
                {
                    marker.UseMinimalHeaderMode = true;
                    marker.Size = new Size(width, individualHeight);
                    marker.Location = new Point(xStartPosition, top + group.IndexOf(marker) * individualHeight);
                }
            }
        }

        public void Refresh()
        {
            ParentControl.InvokeDetermin();
        }

        private MarkerSelector markerPopupWindow { get; set; }

        /// <summary>
        /// Callback handed to every axis in the axis-added handlers.
        /// </summary>
        private bool IsIncludedInLargeHeaderGroup(Marker marker)
        {
            List<Marker> headerGroup;
            return IsIncludedInLargeHeaderGroup(marker, out headerGroup);
        }

        /// <summary>
        /// Tests the element returned by BaseMoveTarget.
        /// </summary>
        private bool IsIncludedInLargeHeaderGroup(out List<Marker> headerGroup)
        {
            return IsIncludedInLargeHeaderGroup(BaseMoveTarget() as Marker, out headerGroup);
        }

        /// <summary>
        /// Only markers in minimal header mode can be in a shared header. Horizontal groups are
        /// searched before vertical ones.
        /// </summary>
        private bool IsIncludedInLargeHeaderGroup(Marker marker, out List<Marker> headerGroup)
        {
            if(marker != null && marker.UseMinimalHeaderMode == true)
            {
                if(IsIncludedInLargeHeaderGroup(horizontalHeaderGroups, marker, out headerGroup))
                {
                    // Markers without a header type are left out of the list the popup shows.
                    headerGroup = headerGroup.Where(x => x.HeaderType != HeaderType.None).ToList();
                    return true;
                }
                if (IsIncludedInLargeHeaderGroup(verticalHeaderGroups, marker, out headerGroup))
                {
                    headerGroup = headerGroup.Where(x => x.HeaderType != HeaderType.None).ToList();
                    return true;
                }
            }
            headerGroup = null;

            return false;
        }

        private bool IsIncludedInLargeHeaderGroup(List<List<Marker>> headerGroups, Marker marker, out List<Marker> headerGroup)
        {
            headerGroup = headerGroups.FirstOrDefault(x => x.Contains(marker));
            // A group counts as large only with more than four members, counted before headerless
            // markers are filtered out.
            return headerGroup != null && headerGroup.Count > 4;
        }

        /// <summary>
        /// Called on every mouse move. The popup opens over a large group only while no button is
        /// pressed and it is not already shown, and it closes as soon as the pointer is off such a
        /// group.
        /// </summary>
        private void refreshMarkerPopupWindow(MouseEventArgs e)
        {
            List<Marker> headerGroup;
            if (IsIncludedInLargeHeaderGroup(out headerGroup))
            {
                if ((markerPopupWindow == null || markerPopupWindow.Visible == false) && e.Button == MouseButtons.None)
                {
                    showMarkerPopupWindow(headerGroup);
                }
            }
            else
            {
                closeMarkerPopupWindow();
            }
        }

        /// <summary>
        /// Handlers are detached before the form is closed and disposed, so none of them runs
        /// against the disposed popup.
        /// </summary>
        private void closeMarkerPopupWindow()
        {
            if (markerPopupWindow != null)
            {
                markerPopupWindow.MouseLeave -= MarkerCollector_MouseLeave;
                markerPopupWindow.markerCollector.MouseMove -= MarkerCollector_MouseMove;
                markerPopupWindow.markerCollector.MouseClick -= MarkerCollector_MouseClick;
                markerPopupWindow.markerCollector.MouseDoubleClick -= MarkerCollector_MouseDoubleClick;
                this.markerPopupWindow.renameBox.TextChanged -= RenameBox_TextChanged;
                this.markerPopupWindow.renameBox.VisibleChanged -= RenameBox_VisibleChanged;
                markerPopupWindow.Close();
                markerPopupWindow.Dispose();
                markerPopupWindow = null;
            }
        }

        /// <summary>
        /// Creates a fresh popup listing the group's markers, then sizes, positions and shows it.
        /// </summary>
        private void showMarkerPopupWindow(List<Marker> headerGroup)
        {
            markerPopupWindow = new MarkerSelector() { StartPosition = FormStartPosition.Manual };
            markerPopupWindow.MouseLeave += MarkerCollector_MouseLeave;
            markerPopupWindow.markerCollector.MouseMove += MarkerCollector_MouseMove;
            markerPopupWindow.markerCollector.MouseClick += MarkerCollector_MouseClick;
            markerPopupWindow.markerCollector.MouseDoubleClick += MarkerCollector_MouseDoubleClick;
            this.markerPopupWindow.renameBox.TextChanged += this.RenameBox_TextChanged;
            this.markerPopupWindow.renameBox.VisibleChanged += RenameBox_VisibleChanged;
            foreach (var marker in headerGroup)
            {
                markerPopupWindow.markerCollector.Items.Add(new CursorElementListBoxItem(marker));
            }
            UpdatePopupSize();
        }

        private void UpdatePopupSize()
        {
            // 96 DPI is the unscaled baseline, so both factors are 1 at standard DPI.
            double yDPIfactor = 1;
            double xDPIfactor = 1;
            using (Graphics g = markerPopupWindow.CreateGraphics())
            {
                yDPIfactor = g.DpiX / 96d;
                xDPIfactor = g.DpiY / 96d;
            }
            // Example: at 144 DPI the factor is 1.5, giving rows of 28 pixels.
            markerPopupWindow.markerCollector.ItemHeight = (int)(19d * yDPIfactor);

            IEnumerable<Marker> allMarker = markerPopupWindow.markerCollector.Items.OfType<CursorElementListBoxItem>().Select(x => x.CursorElement).OfType<Marker>();
            int popupWidth = 1;
            // Width follows the largest header extent: height for horizontal markers, width for
            // vertical ones.
            foreach (var marker in allMarker)
            {
                var sizeType = marker.Orientation == CursorDirection.Horizontal ? marker.PreferredSize.Height : marker.PreferredSize.Width;
                if (popupWidth < sizeType)
                    popupWidth = sizeType;
            }

            // A list taller than the chart is cut to the chart height, and the width grows by 20
            // DPI-scaled pixels.
            int popupHeight = markerPopupWindow.markerCollector.PreferredHeight;
            if (popupHeight > Size.Height)
            {
                popupHeight = Size.Height;
                popupWidth += (int)(20d * xDPIfactor);
            }
            // Width is capped at 200 pixels times the DPI factor, 300 at 144 DPI.
            popupWidth = Math.Min(popupWidth, (int)(200d * xDPIfactor));
            refreshMarkerPopupPosition(allMarker.FirstOrDefault(), popupWidth);
            // The position is set before Show so the form does not appear at a default place
            // first.
            if (markerPopupWindow.Visible == false)
                markerPopupWindow.Show(this.ParentControl);

            // Four pixels more than the content width.
            markerPopupWindow.Width = popupWidth + 4; //because of borderlines
            markerPopupWindow.Height = popupHeight;
        }

        /// <summary>
        /// The popup opens left of the first marker's header for horizontal markers and for cursors
        /// in the right half; otherwise it opens to the right. Chart coordinates are then turned
        /// into screen coordinates.
        /// </summary>
        private void refreshMarkerPopupPosition(CursorElement positionGetter, int popupWidth)
        {
            int xPosition = positionGetter.Location.X;
            if (positionGetter.Orientation == CursorDirection.Horizontal || positionGetter.Cursor.Position > 0.5)
                xPosition -= popupWidth;
            else
                xPosition += positionGetter.Size.Width;


            int yPosition = positionGetter.Location.Y;
            Point targetPosition = new Point(xPosition, yPosition);
            Point screenPosition = ParentControl.PointToScreen(targetPosition);
            markerPopupWindow.Left = screenPosition.X;
            markerPopupWindow.Top = screenPosition.Y;
        }

        /// <summary>
        /// Lets a selected, unlocked marker be dragged out of the popup. Once the pointer leaves
        /// the list with the left button down, the marker gets a synthetic mouse-down and move in
        /// chart coordinates, and the host captures the mouse for the rest of the drag.
        /// </summary>
        private void MarkerCollector_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                MeasListBox markerCollector = sender as MeasListBox;
                if (markerCollector != null)
                {
                    Marker marker = ((CursorElementListBoxItem)(markerCollector.SelectedItem)).CursorElement as Marker;
                    if (marker != null && !marker.Locked)
                    {
                        if (e.X < 0 || e.X > markerCollector.Width || e.Y < 0 || e.Y > markerCollector.Height)
                        {
                            // The point goes from list coordinates to screen, then to host client
                            // coordinates, which the marker's mouse handling expects.
                            Point adjustedPosition = ParentControl.PointToClient(markerCollector.PointToScreen(e.Location));
                            marker.RaiseMouseDown();
                            MouseEventArgs args = new MouseEventArgs(e.Button, e.Clicks, adjustedPosition.X, adjustedPosition.Y, 0);
                            marker.RaiseMouseMove(args, Keys.None);
                            MouseCaptureHelper.SetCapture(ParentControl.Handle);
                        }
                    }
                }
            }
        }

        private void MarkerCollector_MouseLeave(object sender, EventArgs e)
        {
            closeMarkerPopupWindow();
        }

        /// <summary>
        /// A left click on a list row is forwarded to the selected marker as a click.
        /// </summary>
        private void MarkerCollector_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                MeasListBox markerCollector = sender as MeasListBox;
                if (markerCollector != null)
                {
                    Marker marker = ((CursorElementListBoxItem)(markerCollector.SelectedItem)).CursorElement as Marker;

                    if (marker != null)
                    {
                        marker.RaiseMouseClick();
                    }
                }
            }
        }

        /// <summary>
        /// When the rename box hides, header sizes may have changed with the new name, so the popup
        /// is resized.
        /// </summary>
        private void RenameBox_VisibleChanged(object sender, EventArgs e)
        {
            TextBox renameBox = sender as TextBox;
            if (renameBox != null && renameBox.Visible == false)
            {
                this.UpdatePopupSize();
            }
        }

        /// <summary>
        /// A double-click overlays a rename box on the selected row, coloured like the marker and
        /// prefilled with its name.
        /// </summary>
        private void MarkerCollector_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                MeasListBox markerCollector = sender as MeasListBox;
                if (markerCollector != null)
                {
                    Marker marker = ((CursorElementListBoxItem)(markerCollector.SelectedItem)).CursorElement as Marker;

                    if (marker != null)
                    {
                        MarkerSelector markerSelector = markerCollector.Parent as MarkerSelector;
                        if (markerSelector != null)
                        {
                            markerSelector.renameBox.BackColor = (marker.Color as SolidBrush).Color;
                            markerSelector.renameBox.ForeColor = marker.TextColor;
                            markerSelector.renameBox.AutoSize = false;
                            markerSelector.renameBox.Width = markerCollector.Width - 10;
                            markerSelector.renameBox.Font = CursorElement.DefaultTitleLabelFont;
                            markerSelector.renameBox.Height = markerCollector.ItemHeight - 1;
                            // Example: rows of 19 pixels and selected index 2 put the box at y 41.
                            markerSelector.renameBox.Location = new Point(6, (markerCollector.ItemHeight * markerCollector.SelectedIndex) + 3);
                            markerSelector.renameBox.Visible = true;
                            markerSelector.renameBox.Text = marker.Name;
                            markerSelector.renameBox.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Typing renames the marker live while the box is visible, and the popup is redrawn.
        /// </summary>
        private void RenameBox_TextChanged(object sender, EventArgs e)
        {
            TextBox renameBox = sender as TextBox;
            if (renameBox != null && renameBox.Visible == true)
            {
                MarkerSelector markerSelector = renameBox.Parent as MarkerSelector;
                if (markerSelector != null)
                {
                    Marker marker = ((CursorElementListBoxItem)(markerSelector.markerCollector.SelectedItem)).CursorElement as Marker;
                    if (marker != null)
                    {
                        marker.Name = renameBox.Text;
                        markerSelector.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Rescales all axes, recalculates graph values, then, on the UI thread only, replays
        /// queued work in this order: element removals, element adds, cursor removals, cursor adds.
        /// Exceptions are traced and not rethrown.
        /// </summary>
        public void Validate(bool noInvalidate = false)
        {
            try
            {
                if (!Enabled)
                    return;

                foreach (Axis axis in xAxes)
                {
                    axis.Scale();
                }
                foreach (Axis axis in yAxes)
                {
                    axis.Scale();
                }
                foreach (IGraph graph in graphs)
                {
                    graph.SetValues(noInvalidate);
                }

                // Off the UI thread the queues stay as they are for a later Validate on the UI
                // thread.
                if (ParentControl != null && !ParentControl.InvokeRequired)
                {
                    // Replayed calls see no invoke requirement, so they take the direct path and
                    // do not queue again. The locks here are re-entrant.
                    lock (waitingRemLock)
                    {
                        foreach (var pair in waitingRemoveElements)
                        {
                            this.RemovedCursorElement(pair.Key, pair.Value);
                        }
                        waitingRemoveElements.Clear();
                    }

                    lock (waitingLock)
                    {
                        foreach (var cursor in waitingElements)
                            AddCursorElement(cursor);
                        waitingElements.Clear();
                    }

                    lock (singleRemoveCursorLock)
                    {
                        foreach (var cursor in removedCursor)
                            RemoveCursor(cursor);
                        removedCursor.Clear();
                    }

                    lock (singleCursorLock)
                    {
                        foreach (var cursor in addedCursor)
                            AddCursor(cursor);
                        addedCursor.Clear();
                    }
                }

                // Buffer and cursor checks run on every call, whichever thread makes it.
                this.Canvas.CheckBuffer();

                // Cursor value checks run under the cursor-removal lock, so the queued removals
                // cannot be replayed at the same time.
                lock (singleRemoveCursorLock)
                {
                    foreach (Cursor cursor in this.cursors)
                    {
                        cursor.CheckValues();
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorhandlerTrace("Validate", exc);
            }
        }

        protected override void OnPainting(PaintEventArgs e)
        {
            base.OnPainting(e);
        }

        protected override void OnEnabledChanged()
        {
            base.OnEnabledChanged();
            // The canvas is a separate control, so it must follow this element's enabled and
            // visible state itself. It is visible only while the chart is both enabled and
            // visible.
            this.canvas.Enabled = this.Enabled;
            this.canvas.Visible = this.Enabled & this.Visible;
        }

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            this.canvas.Visible = this.Enabled & this.Visible;
        }

        /// <summary>
        /// Folds this chart's own margin into a running per-side maximum. Example: (40,10,20,30)
        /// into (35,12,20,25) gives (40,12,20,30).
        /// </summary>
        internal void GetMaximumCanvasMargin(ref Padding maxCanvasMargin)
        {
            maxCanvasMargin.Left = Math.Max(maxCanvasMargin.Left, fullCanvasMargin.Left);
            maxCanvasMargin.Top = Math.Max(maxCanvasMargin.Top, fullCanvasMargin.Top);
            maxCanvasMargin.Right = Math.Max(maxCanvasMargin.Right, fullCanvasMargin.Right);
            maxCanvasMargin.Bottom = Math.Max(maxCanvasMargin.Bottom, fullCanvasMargin.Bottom);
        }

        /// <summary>
        /// For each aligned side, the gap between the shared maximum and this chart's own margin is
        /// added. Left and bottom gaps widen the first visible enabled axis when there is one, else
        /// they go into offsetMargin; top and right always go into offsetMargin.
        /// </summary>
        internal void SetMaxCanvasMargin(Padding maxCanvasMargin, CanvasAlignment useAlignment)
        {
            offsetMargin = new Padding(0);
            int preferredWidth = 0;
            int preferredHeight = 0;
            if ((useAlignment & CanvasAlignment.Left) == CanvasAlignment.Left)
            {
                // Example: own left margin 40 and shared maximum 55 make the first Y axis 15
                // pixels wider.
                int margin = maxCanvasMargin.Left - fullCanvasMargin.Left;
                Axis firstYAxis = yAxes.FirstOrDefault(x => x.Visible && x.Enabled);
                if (firstYAxis == null)
                {
                    offsetMargin.Left = margin;
                }
                else
                {
                    firstYAxis.PreferredSize = new Size(
                      firstYAxis.PreferredSize.Width + margin,
                      firstYAxis.PreferredSize.Height);
                }
                preferredWidth += margin;
            }
            if ((useAlignment & CanvasAlignment.Top) == CanvasAlignment.Top)
            {
                offsetMargin.Top = maxCanvasMargin.Top - fullCanvasMargin.Top;
                preferredHeight += offsetMargin.Top;
            }
            if ((useAlignment & CanvasAlignment.Right) == CanvasAlignment.Right)
            {
                offsetMargin.Right = maxCanvasMargin.Right - fullCanvasMargin.Right;
                preferredWidth += offsetMargin.Right;
            }
            if ((useAlignment & CanvasAlignment.Bottom) == CanvasAlignment.Bottom)
            {
                int margin = maxCanvasMargin.Bottom - fullCanvasMargin.Bottom;
                Axis firstXAxis = xAxes.FirstOrDefault(x => x.Visible && x.Enabled);
                if (firstXAxis == null)
                {
                    offsetMargin.Bottom = margin;
                }
                else
                {
                    firstXAxis.PreferredSize = new Size(firstXAxis.PreferredSize.Width,
                      firstXAxis.PreferredSize.Height + margin);
                }
                preferredHeight += margin;
            }
            // The chart's preferred size grows by the total added, so the container gives it the
            // extra room.
            this.PreferredSize = new Size(
              this.PreferredSize.Width + preferredWidth,
              this.PreferredSize.Height + preferredHeight);
        }

        /// <summary>
        /// Returns the tallest header among the axis's markers that currently show one: the picture
        /// size, the lock image for locked headerless markers, or font height plus 6 for text.
        /// </summary>
        private int CalcMaxMarkerSize(Axis axis)
        {
            int tempMarkerSize = 0;

            ReadOnlyCollection<Marker> currentMarker = axis.AxesMarker;
            if (currentMarker.Count > 0)
            {
                foreach (Marker marker in currentMarker.Where(x => x != null && x.IsHeaderCurrentlyVisible(ShowOutsideCanvasMarker)))
                {
                    if (marker.HeaderType == HeaderType.Picture
                        && marker.Image != null
                        && tempMarkerSize < marker.Image.PictureSize)
                    {
                        tempMarkerSize = marker.Image.PictureSize;
                    }
                    if (marker.HeaderType == HeaderType.None
                        && marker.Locked
                        && marker.ShowLockedInHeader
                        && marker.lockImage != null
                        && tempMarkerSize < marker.lockImage.PictureSize)
                    {
                        tempMarkerSize = marker.lockImage.PictureSize;
                    }
                    if (marker.TextLabel != null && tempMarkerSize < marker.TextLabel.Font.Height + 6)
                    {
                        tempMarkerSize = marker.TextLabel.Font.Height + 6;
                    }
                }
            }
            return tempMarkerSize;
        }

        /// <summary>
        /// Sums the heights of visible X axes and takes the largest marker header over all X axes,
        /// never less than MinXHeaderPlaceholder.
        /// </summary>
        private void MeasureXAxes(out int axesHeight, out int markerHeader)
        {
            axesHeight = 0;
            markerHeader = 0;
            foreach (Axis axis in this.xAxes)
            {
                if (axis.Visible)
                {
                    axesHeight += axis.PreferredSize.Height;
                }
                markerHeader = Math.Max(CalcMaxMarkerSize(axis), markerHeader);
            }
            markerHeader = Math.Max(MinXHeaderPlaceholder, markerHeader);
        }

        /// <summary>
        /// Sums the widths of Y axes that are both visible and enabled, and takes the largest
        /// marker header, never less than MinYHeaderPlaceholder.
        /// </summary>
        private void MeasureYAxes(out int axesHeight, out int markerHeader)
        {
            axesHeight = 0;
            markerHeader = 0;
            foreach (Axis axis in this.yAxes)
            {
                if (axis.Visible & axis.Enabled)
                {
                    axesHeight += axis.PreferredSize.Width;
                }
                markerHeader = Math.Max(CalcMaxMarkerSize(axis), markerHeader);
            }
            markerHeader = Math.Max(MinYHeaderPlaceholder, markerHeader);
        }

        /// <summary>
        /// Top takes the title and the X marker band, left the Y axes, right the Y marker band, and
        /// bottom the X axes. The margin is recalculated and then added on every side.
        /// </summary>
        internal void GetPreferredCanvasMargin()
        {
            fullCanvasMargin = new Padding(0, 0, 0, 0);

            if (titleLabel.Enabled)
            {
                fullCanvasMargin.Top += titleLabel.Size.Height;
            }
            MeasureXAxes(out int xAxesHeight, out int xMarkerHeaderPlaceholder);
            MeasureYAxes(out int yAxesWidth, out int yMarkerHeaderPlaceholder);

            fullCanvasMargin.Left += yAxesWidth;
            fullCanvasMargin.Top += xMarkerHeaderPlaceholder;
            fullCanvasMargin.Right += yMarkerHeaderPlaceholder;
            fullCanvasMargin.Bottom += xAxesHeight;

            _UpdateMargin();

            fullCanvasMargin += margin;
        }

        /// <summary>
        /// Recalculates margin from DPI and the axes that exist. Left and right depend on whether
        /// any X axis exists, top on any Y axis, and bottom on visible X axes and any Y axis.
        /// </summary>
        private void _UpdateMargin()
        {
            double xFactor;
            double yFactor;
            GetDPIScaleFactors(out xFactor, out yFactor);

            bool containsXAxes = xAxes.Any();
            bool containsYAxes = yAxes.Any();
            bool containsEnabledXAxes = xAxes.Any(x => x.Visible);
            bool containsEnabledYAxes = yAxes.Any(y => y.Visible);

            int left = CalculateLeftMargin(xFactor, containsXAxes, containsEnabledYAxes);
            int top = CalculateTopMargin(yFactor, containsYAxes);
            int right = CalculateRightMargin(xFactor, containsXAxes);
            int bottom = CalculateBottomMargin(yFactor, containsEnabledXAxes, containsYAxes);
            this.margin = new Padding(left, top, right, bottom);
        }

        /// <summary>
        /// Scale factors against 96 DPI, or 1 when there is no host control to measure.
        /// </summary>
        private void GetDPIScaleFactors(out double xFactor, out double yFactor)
        {
            xFactor = 1;
            yFactor = 1;
            if (ParentControl == null)
                return;

            using (Graphics g = ParentControl.CreateGraphics())
            {
                xFactor = g.DpiX / 96d;
                yFactor = g.DpiY / 96d;
            }
        }

        /// <summary>
        /// 3 pixels beside a visible Y axis. Without one, X axis labels set the margin when X axes
        /// exist; otherwise it is 10.
        /// </summary>
        private int CalculateLeftMargin(double xFactor, bool containsEnabledXAxes, bool containsEnabledYAxes)
        {
            if (containsEnabledYAxes)
            {
                return 3;
            }
            else if (containsEnabledXAxes)
            {
                return _UpdateMargin_CalcWidthMargin(canvas?.Margin.Left ?? 0, xFactor);
            }
            else return 10;
        }

        /// <summary>
        /// Starts at 10, or at half the tallest Y label when Y axes exist. An enabled title counts
        /// toward it. Example: margin 12 and title 8 give 4; a title taller than the margin gives
        /// 0.
        /// </summary>
        private int CalculateTopMargin(double yFactor, bool containsEnabledYAxes)
        {
            int margin = 10;
            if (containsEnabledYAxes)
            {
                margin = _UpdateMargin_CalcHeightMargin(canvas?.Margin.Top ?? 0, yFactor);
            }

            if (!titleLabel.Enabled)
                return margin;

            if (titleLabel.PreferredSize.Height > margin)
                return 0;
            
            return margin - titleLabel.PreferredSize.Height;
        }

        private int CalculateRightMargin(double xFactor, bool containsEnabledXAxes)
        {
            if (containsEnabledXAxes)
            {
                return _UpdateMargin_CalcWidthMargin(canvas?.Margin.Right ?? 0, xFactor);
            }
            else return 10;
        }

        /// <summary>
        /// No bottom margin when a visible X axis fills the bottom. Otherwise half the tallest Y
        /// label (at least 10) when Y axes exist, else 7.
        /// </summary>
        private int CalculateBottomMargin(double yFactor, bool containsEnabledXAxes, bool containsEnabledYAxes)
        {
            if (containsEnabledXAxes)
            {
                return 0;
            }
            else if (containsEnabledYAxes)
            {
                return _UpdateMargin_CalcHeightMargin(canvas?.Margin.Bottom ?? 0, yFactor);
            }
            else return 7;
        }

        private static int Ceiling(double value)
        {
            return (int)Math.Ceiling(value);
        }

        /// <summary>
        /// Half the widest X axis label sticks out past the canvas edge, less the canvas's own
        /// margin, and never under RightMarging_WithXAxes. Example: label 60 at 1.25 scale gives
        /// 75, half is 37, minus 5 gives 32.
        /// </summary>
        private int _UpdateMargin_CalcWidthMargin(int canvasMargin, double factor)
        {
            List<int> widths = xAxes.SelectMany(x => x.SubElements.OfType<ValueLabel>())
                .Select(x => x.PreferredSize.Width).ToList();
            int maxWidth = 0;
            if (widths.Any())
                maxWidth = widths.Max();
            maxWidth = Ceiling(maxWidth * factor);
            return Math.Max(maxWidth / 2 - canvasMargin, RightMarging_WithXAxes);
        }

        /// <summary>
        /// Half the tallest Y label, DPI-scaled, less the canvas margin, never under 10.
        /// </summary>
        private int _UpdateMargin_CalcHeightMargin(int canvasMargin, double factor)
        {
            List<int> heights = yAxes.SelectMany(x => x.SubElements.OfType<ValueLabel>())
                .Select(x => x.PreferredSize.Height).ToList();
            int maxHeight = 0;
            if (heights.Any())
                maxHeight = heights.Max();
            maxHeight = Ceiling(maxHeight * factor);
            return Math.Max(maxHeight / 2 - canvasMargin, 10);
        }

        /// <summary>
        /// Skipped while disabled or detached. An invisible chart asks for 0 by 0. Otherwise its
        /// size is the full canvas margin plus the minimum canvas size, clamped to MinSize and
        /// MaxSize when these are set.
        /// </summary>
        internal override void SetPreferredSize()
        {
            if (!this.Enabled)
            {
                return;
            }
            if (this.ParentControl == null)
            {
                return;
            }
            // The alignment offset is cleared so that a later SetMaxCanvasMargin starts from this
            // chart's own needs.
            offsetMargin = new Padding(0);
            base.SetPreferredSize();
            int preferredWidth = 0;
            int preferredHeight = 0;
            if (this.Visible == true)
            {
                GetPreferredCanvasMargin();

                // Example: margins of 60 horizontally, MinCanvasSize width 0 and canvas preferred
                // width 200 give 260.
                preferredWidth = fullCanvasMargin.Horizontal + MinCanvasSize.Width;
                preferredHeight = fullCanvasMargin.Vertical + MinCanvasSize.Height;

                if (MinCanvasSize.Width == 0)
                {
                    preferredWidth += canvas.PreferredSize.Width;
                }
                if (MinCanvasSize.Height == 0)
                {
                    preferredHeight += canvas.PreferredSize.Height;
                }
                if (!this.MinSize.IsEmpty)
                {
                    if (preferredWidth < this.MinSize.Width)
                    {
                        preferredWidth = this.MinSize.Width;
                    }
                    if (preferredHeight < this.MinSize.Height)
                    {
                        preferredHeight = this.MinSize.Height;
                    }
                }
                if (!this.MaxSize.IsEmpty)
                {
                    if (preferredWidth > this.MaxSize.Width)
                    {
                        preferredWidth = this.MaxSize.Width;
                    }
                    if (preferredHeight > this.MaxSize.Height)
                    {
                        preferredHeight = this.MaxSize.Height;
                    }
                }
            }
            this.PreferredSize = new Size(preferredWidth, preferredHeight);
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once. Managed parts are disposed only when disposing is
            // true.
            if (disposed) return;

            if (disposing)
            {


                if (canvas != null)
                    this.canvas.Dispose();
                if (cursors != null)
                    if (cursors != null)
                    {
                        this.cursors.Dispose();
                        this.cursors = null;
                    }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Turns a chart point into canvas coordinates. Derived charts may change this mapping.
        /// </summary>
        protected virtual Point GetToolTipText_CalcInnerPoint(Point location)
        {
            return new Point(location.X - canvas.Location.X, location.Y - canvas.Location.Y);
        }

        /// <summary>
        /// Graphs are tested first, and the first hit gives a value string. Axes are asked next, X
        /// before Y, with the untranslated point. The result is null when nothing matches.
        /// </summary>
        public override TooltipInformation GetToolTipText(Point location)
        {
            Point locationInChart = GetToolTipText_CalcInnerPoint(location);

            foreach (IGraph g in Graphs)
            {
                // HitPoint takes the point by reference, so each graph sees any change an earlier
                // graph made.
                int pos = g.HitPoint(ref locationInChart, true);
                if (pos >= 0)
                {
                    return new TooltipInformation(g.PositionToValueString(pos), location);
                }
            }

            foreach (Axis a in Axes)
            {
                TooltipInformation ttInfo = a.GetToolTipText(location);
                if (ttInfo != null)
                    return ttInfo;
            }
            return null;
        }

        /// <summary>
        /// Any press on the chart closes the marker popup before normal handling.
        /// </summary>
        internal override bool RaiseMouseDown(MouseEventArgs e)
        {
            closeMarkerPopupWindow();
            return base.RaiseMouseDown(e);
        }

        /// <summary>
        /// The base class handles the move first. Then the popup is opened or closed for whatever
        /// the pointer is now over.
        /// </summary>
        internal override bool RaiseMouseMove(MouseEventArgs e, Keys modifierKeys)
        {
            bool argsHandled = base.RaiseMouseMove(e, modifierKeys);
            refreshMarkerPopupWindow(e);
            return argsHandled;
        }

        /// <summary>
        /// Wraps a cursor element for one header-fitting pass. The flag records that the header was
        /// shrunk toward the next marker, and the previous marker's check reads it to choose its
        /// weight.
        /// </summary>
        private class CursorElement_BO
        {
            public CursorElement_BO(CursorElement cursorElement)
            {
                this.CursorElement = cursorElement;
                bindedForwardsPosition = false;
            }

            internal CursorElement CursorElement { get; }
            internal bool bindedForwardsPosition { get; set; }
        }
    }
}
