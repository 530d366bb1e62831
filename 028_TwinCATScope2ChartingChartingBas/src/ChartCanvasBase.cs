/*
 * Abstract WinForms control that forms a chart's plotting surface. It keeps a canvas rectangle
 * inset by the margin and turns raw mouse, wheel and key input into interaction sessions: panning,
 * rubber-band zoom, cursor dragging, range selection, transformation, point modification, marker
 * placement and overview-rectangle dragging. Each stage of a session is reported through events,
 * and derived classes draw the result through abstract hooks such as SetZoom, SetPanning and
 * SetRectangleInternal. MouseMode decides which session a press starts; while idle, OnMouseMove
 * re-derives it from hit tests of cursors and graphs and falls back to DefaultMouseMode. Each
 * session sets a start flag that the move and release handlers test, so a move or release with no
 * matching start does nothing. Mouse positions become fractions of the canvas, with Y usually
 * measured upward from the bottom edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using Drawing2D = System.Drawing.Drawing2D;
using TwinCAT.Scope2.Charting.ChartingBase.Helper;
using System.ComponentModel;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    #region ChartCanvasBase

    /// <summary>
    /// This class ash a clear defintion of events and depenndencies
    /// </summary>
    public abstract class ChartCanvasBase : UserControl
    {
        #region Constructor
        /// <summary>
        /// Stores the owning chart, builds the drawing pen from the current ForeColor and applies a
        /// 5-pixel margin before the canvas rectangle is derived from it.
        /// </summary>
        protected ChartCanvasBase(Chart parent)
            : base()
        {
            this.parentChart = parent;
            this.pen = new Pen(this.ForeColor);

            this.Margin = new Padding(5);
            // Assigned to the field rather than through CanvasRect, so no change event or overview
            // rescale runs during construction. Width subtracts Margin.Vertical and height
            // Margin.Horizontal; with the uniform 5-pixel margin both are 10, so a 200x100 client
            // area gives a canvas of (5, 5, 190, 90).
            canvasRect = new Rectangle(this.ClientRectangle.Left + this.Margin.Left,
                                       this.ClientRectangle.Top + this.Margin.Top,
                                       this.ClientRectangle.Width - this.Margin.Vertical,
                                       this.ClientRectangle.Height - this.Margin.Horizontal);
            // ClearToolTip also creates the first tooltip instance, because it always builds a new
            // one. The wheel timer below is created with due time and period -1, so it stays idle
            // until ScalingScaleWheel arms it.
            ClearToolTip();
            //Scale by wheel
            scaleWheelTimer = new System.Threading.Timer(scaleWheelTimer_Tick, null, -1, -1);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "ChartCanvasBase";
            this.Padding = new Padding(3);
            this.ResumeLayout(false);
        }
        #endregion

        #region Fields
        /// <summary>
        /// Shows if chart canvas is performing an action. A loading state cursor will be shown.
        /// </summary>
        public bool _ShowLoadingState = false;

        /// <summary>
        /// Replaced by ClearToolTip on every call, and both ShowToolTip overloads call that first,
        /// so each tip appears on a fresh instance.
        /// </summary>
        private ToolTip toolTip1;
        /// <summary>
        /// One-shot System.Threading timer that ends a wheel scaling session 250 ms after the last
        /// notch. It fires on a thread-pool thread, so its callback marshals back to the UI thread.
        /// </summary>
        private System.Threading.Timer scaleWheelTimer;

        #endregion

        #region Public
        /// <summary>
        /// Reads the modifier keys at the moment of the call and leaves the test to a helper
        /// extension; nothing is cached.
        /// </summary>
        public bool ZoomModeKeyPressed
        {
            get { return Helper.ControlExtension.ZoomModeKeyPressed(ModifierKeys); }
        }

        /// <summary>
        /// Routed through OnMouseModeChanged so the mouse pointer is refreshed. While true, that
        /// method shows the wait cursor and returns early. Setting it back to false reapplies the
        /// mode's cursor and also runs the pan and wheel cleanup and the MouseModeChanged event.
        /// </summary>
        public bool ShowLoadingState
        {
            get { return _ShowLoadingState; }
            set
            {
                if (_ShowLoadingState != value)
                {
                    _ShowLoadingState = value;
                    OnMouseModeChanged();
                }
            }
        }
        #endregion

        #region Public virtual methods

        /// <summary>
        /// Add a new grid for the x-axis.
        /// </summary>
        /// <param name="axis">Axis belonging to the grid.</param>
        /// <returns>The added grid. </returns>
        public abstract IGrid AddGrid(Axis axis);

        /// <summary>
        /// Removes an existing grid.
        /// </summary>
        /// <param name="grid">Grid to be removed.</param>
        /// <returns>True if the grid was removed; False otherwise. </returns>
        public abstract bool RemoveGrid(IGrid grid);

        /// <summary>
        /// Add a new subgrid.
        /// </summary>
        /// <param name="axis">Axis belonging to the grid.</param>
        /// <returns>The added grid. </returns>
        public abstract ISubGrid AddSubGrid(Axis axis);

        /// <summary>
        /// Removes an existing subgrid.
        /// </summary>
        /// <param name="grid">Grid to be removed.</param>
        /// <returns>True if the grid was removed; False otherwise. </returns>
        public abstract bool RemoveSubGrid(ISubGrid grid);

        /// <summary>
        /// Add a cursor.
        /// </summary>
        /// <param name="cursor">The cursor to add.</param>
        /// <returns>The chart element of the cursor line.</returns>
        public abstract CursorLine AddCursor(Cursor cursor);

        /// <summary>
        /// Removes a cursor.
        /// </summary>
        /// <param name="cursor">The cursor to remove.</param>
        /// <returns>True if the cursor was removed; False otherwise.</returns>
        public abstract bool RemoveCursor(Cursor cursor);

        /// <summary>
        /// Add a cursor point.
        /// </summary>
        /// <param name="cursorPoint">The cursor point to add.</param>
        /// <returns>The chart element of the cursor point.</returns>
        public abstract ChartingCursorPoint AddCursorPoint(CursorPoint cursorPoint);

        /// <summary>
        /// Removes a cursor point.
        /// </summary>
        /// <param name="cursorPoint">The cursor point to remove.</param>
        public abstract void RemoveCursorPoint(CursorPoint cursorPoint);

        /// <summary>
        /// Bring a series to the top of the zorder.
        /// </summary>
        /// <param name="series">The series to bring to the top.</param>
        public abstract void BringSeriesToFront(ISeries series);

        /// <summary>
        /// Send series to the top of the zorder.
        /// </summary>
        /// <param name="series">The series to send to the top.</param>
        public abstract void SendSeriesToBack(ISeries series);

        /// <summary>
        /// Brings a cursor to front.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        protected abstract void BringCursorToFront(Cursor cursor);

        /// <summary>
        /// Brings a cursor to back.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        protected abstract void BringCursorToBack(Cursor cursor);

        /// <summary>
        /// Brings a cursor point to front.
        /// </summary>
        /// <param name="cursor">The cursor point.</param>
        public abstract void BringCursorToFront(ChartingCursorPoint chartingCursorPoint);

        /// <summary>
        /// Brings a cursor point to back.
        /// </summary>
        /// <param name="cursor">The cursor point.</param>
        public abstract void BringCursorToBack(ChartingCursorPoint chartingCursorPoint);

        /// <summary>
        /// Check if Min and Max Markers can be drawn.
        /// </summary>
        /// <param name="displayDifference">The difference within display range</param>
        /// <param name="valueDifference">The difference within the valueRange</param>
        /// <returns></returns>
        public abstract bool CanDrawMinAndMax(double displayDifference, double valueDifference);
        #endregion

        #region ChartElementBuffer
        /// <summary>
        /// Pools of cursor-line and cursor-point chart elements. ResetMemberBuffer replaces them
        /// and Dispose sets them to null, so AddToBuffer checks for null while CheckBuffer and the
        /// two getters do not.
        /// </summary>
        private ChartElementBuffer<CursorLine> _CursorLineBuffer = new ChartElementBuffer<CursorLine>();
        private ChartElementBuffer<ChartingCursorPoint> _CursorPointBuffer = new ChartElementBuffer<ChartingCursorPoint>();

        /// <summary>
        /// Disposes each pool and installs an empty one. A pool that Dispose has already set to
        /// null stays null, so calling this after disposal does not bring the pools back.
        /// </summary>
        protected void ResetMemberBuffer()
        {
            if (_CursorLineBuffer != null)
            {
                _CursorLineBuffer.Dispose();
                _CursorLineBuffer = new ChartElementBuffer<CursorLine>();
            }

            if (_CursorPointBuffer != null)
            {
                _CursorPointBuffer.Dispose();
                _CursorPointBuffer = new ChartElementBuffer<ChartingCursorPoint>();
            }
        }
        /// <summary>
        /// resets lastUsed flag
        /// </summary>
        internal void CheckBuffer()
        {
            // Clears the update marks in both pools. Both are dereferenced directly, so this must
            // not run after Dispose.
            _CursorLineBuffer.ClearUpdate();
            _CursorPointBuffer.ClearUpdate();
        }

        /// <summary>
        /// Returns false both when the pool has been discarded by Dispose and when
        /// AddMemberIfMissing reports false for this line.
        /// </summary>
        public bool AddToBuffer(CursorLine cursorLine)
        {
            return _CursorLineBuffer != null && _CursorLineBuffer.AddMemberIfMissing(cursorLine);
        }

        public bool AddToBuffer(ChartingCursorPoint cursorPoint)
        {
            return _CursorPointBuffer != null && _CursorPointBuffer.AddMemberIfMissing(cursorPoint);
        }

        /// <summary>
        /// Takes a member from the line pool. There is no null guard, unlike AddToBuffer, so this
        /// throws NullReferenceException once Dispose has cleared the pool.
        /// </summary>
        public CursorLine GetCursorLine()
        {
            return _CursorLineBuffer.GetMember();
        }

        /// <summary>
        /// Same as GetCursorLine, for the cursor-point pool.
        /// </summary>
        public ChartingCursorPoint GetCCPoint()
        {
            return _CursorPointBuffer.GetMember();
        }
        #endregion

        #region Protected

        /// <summary>
        /// Protected lock object for derived classes; nothing in this class takes it.
        /// </summary>
        protected object cursorsLock = new object();

        #endregion

        #region Dispose Methods
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// When disposing, releases the wheel and modify timers, the pen, the transform and
        /// selected graphs, the tooltip, the background bitmap and both element pools. Each field
        /// is set to null so that the null checks elsewhere treat the member as gone. base.Dispose
        /// runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (scaleWheelTimer != null)
                {
                    scaleWheelTimer.Dispose();
                    scaleWheelTimer = null;
                }

                if (moveTimer != null)
                {
                    moveTimer.Dispose();
                    moveTimer = null;
                }

                if (pen != null)
                {
                    pen.Dispose();
                    pen = null;
                }

                if (transformGraph != null)
                {
                    transformGraph.Dispose();
                    transformGraph = null;
                }
                if (toolTip1 != null)
                {
                    toolTip1.Dispose();
                    toolTip1 = null;

                }
                if (selectedGraph != null)
                {
                    selectedGraph.Dispose();
                    selectedGraph = null;
                }

                if (ChartBackgroundImage != null)
                {
                    ChartBackgroundImage.Dispose();
                    ChartBackgroundImage = null;
                }

                // The null-conditional calls let a second Dispose(true) pass without throwing,
                // since the pools are already null by then.
                _CursorLineBuffer?.Dispose();
                _CursorLineBuffer = null;

                _CursorPointBuffer?.Dispose();
                _CursorPointBuffer = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region BackgroundImage
        /// <summary>
        /// Public lock held by the ChartBackgroundImage setter while it disposes the old bitmap and
        /// installs the new copy. Code that reads the bitmap can take the same lock so it does not
        /// use an image while it is being swapped.
        /// </summary>
        public object ChangeBackgroundLock = new object();

        private Bitmap _chartBackgroundImage;

        /// <summary>
        /// The canvas keeps its own copy of the bitmap: the setter clones the incoming one, so the
        /// caller keeps the object it passed in. The getter returns the internal copy without
        /// taking the lock.
        /// </summary>
        public Bitmap ChartBackgroundImage
        {
            get
            {
                return _chartBackgroundImage;
            }
            set
            {
                lock (ChangeBackgroundLock)
                {
                    // The comparison is by reference, not by content. Assigning the instance the
                    // getter returned changes nothing, which keeps that image from being disposed
                    // before it could be cloned. A different bitmap with identical pixels still
                    // goes through dispose, clone and BackgroundPictureChanged.
                    if (!ReferenceEquals(_chartBackgroundImage, value))
                    {
                        //Dispose old background
                        if (_chartBackgroundImage != null) _chartBackgroundImage.Dispose();

                        if (value == null)
                        {
                            _chartBackgroundImage = null;
                        }
                        else
                        {
                            //Clone New Image
                            _chartBackgroundImage = (Bitmap)value.Clone();
                        }

                        // Raised while ChangeBackgroundLock is still held, so handlers run inside
                        // the lock on the setting thread.
                        this.OnChartBackgroundImageChanged();
                    }
                }
            }
        }

        public event EventHandler BackgroundPictureChanged;
        protected internal virtual void OnChartBackgroundImageChanged()
        {
            if (this.BackgroundPictureChanged != null)
            {
                this.BackgroundPictureChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region LayoutSuspendedState

        /// <summary>
        /// Only a real change calls OnLayoutSuspendedChanged. Going from true to false invalidates
        /// the control for one repaint; going from false to true causes no repaint.
        /// </summary>
        protected internal bool LayoutSuspended
        {
            get { return this.layoutSuspended; }
            set
            {
                if (this.layoutSuspended != value)
                {
                    this.layoutSuspended = value;
                    this.OnLayoutSuspendedChanged();
                }
            }
        }

        bool layoutSuspended;

        public event EventHandler LayoutSuspendedChanged;

        /// <summary>
        /// Invalidate runs before the event, so subscribers see the repaint already queued.
        /// </summary>
        protected internal virtual void OnLayoutSuspendedChanged()
        {
            if (!this.layoutSuspended)
            {
                this.Invalidate();
            }

            if (this.LayoutSuspendedChanged != null)
            {
                this.LayoutSuspendedChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region ParentChart
        /// <summary>
        /// Set once in the constructor and never replaced. Much of the code uses it without a null
        /// check, so the canvas relies on being built with a chart.
        /// </summary>
        Chart parentChart;

        public Chart ParentChart
        {
            get { return parentChart; }
        }
        #endregion

        #region Pen
        /// <summary>
        /// Replaced with a new instance whenever ForeColor changes, and PenChangedEvent is raised.
        /// Holders of the pen should read the property again after that event instead of keeping
        /// the old reference.
        /// </summary>
        public Pen Pen
        {
            get
            {
                return this.pen;
            }
            private set
            {
                if (pen != value)
                {
                    this.pen = value;
                    this.OnPenChanged();
                }
            }
        }

        Pen pen;

        public event EventHandler PenChangedEvent;

        protected virtual void OnPenChanged()
        {
            if (this.PenChangedEvent != null)
            {
                this.PenChangedEvent(this, EventArgs.Empty);
            }
        }
        #endregion

        #region CanvasRect

        /// <summary>
        /// The private setter is fed only by SetCanvasRect. A real change first raises the public
        /// CanvasRectChanged and then calls the overload that rebuilds the overview rectangle. The
        /// old rectangle is captured before the assignment and handed to that overload.
        /// </summary>
        public Rectangle CanvasRect
        {
            get
            {
                return this.canvasRect;
            }
            private set
            {
                if (canvasRect != value)
                {
                    Rectangle oldCanvas = canvasRect;
                    this.canvasRect = value;
                    this.OnCanvasRectChanged();
                    this.OnCanvasRectChanged(oldCanvas);
                }
            }
        }

        Rectangle canvasRect;

        public event EventHandler CanvasRectChanged;

        protected virtual void OnCanvasRectChanged()
        {
            if (this.CanvasRectChanged != null)
            {
                this.CanvasRectChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilds the overview rectangle after a resize from the fractions stored by
        /// SetRectangle. A -1 in any of them means no overview is set, and nothing happens.
        /// </summary>
        protected virtual void OnCanvasRectChanged(Rectangle OldCanvas)
        {
            if (OverViewRectangleXPercentage != -1 && OverViewRectangleYPercentage != -1 && OverViewRectangleHeightPercentage != -1 && OverviewRectangleWidthPercentage != -1)
            {
                // X and width are fractions of the canvas width, offset by its left edge; Y and
                // height are fractions of the full control height. Example: canvas left 5, width
                // 190, control height 100, X 0.25, width 0.5, Y 0, height 1 gives (52, 0, 95,
                // 100). Calling SetRectangleInternal instead of SetRectangle leaves the stored
                // fractions as they are, so the int truncation here does not feed back into them
                // on later resizes.
                Rectangle rect = new Rectangle((int)(CanvasRect.Left + (OverViewRectangleXPercentage * CanvasRect.Width)), (int)(OverViewRectangleYPercentage * Height),
                     (int)(OverviewRectangleWidthPercentage * CanvasRect.Width), (int)(OverViewRectangleHeightPercentage * Height));

                // Value in canvas changed -> do not trigger
                SetRectangleInternal(rect);

            }
        }
        #endregion

        #region DefaultMouseMode

        /// <summary>
        /// The mode the canvas falls back to when nothing under the mouse claims another, as
        /// FindMouseMode does at its end. Changing it first finishes a Modify default, then stores
        /// the value, then pushes it into the current MouseMode.
        /// </summary>
        [Category("Charting")]
        public MouseMode DefaultMouseMode
        {
            get
            {
                return defaultMouseMode;
            }
            set
            {
                if (defaultMouseMode != value)
                {
                    this.OnBeforeDefaultMouseModeChanged();
                    defaultMouseMode = value;
                    this.OnDefaultMouseModeChanged();
                }
            }
        }

        /// <summary>
        /// Runs while defaultMouseMode still holds the old value, which is why the setter calls it
        /// before assigning. Leaving Modify clears the Modifying flag of every graph in the parent
        /// chart.
        /// </summary>
        protected internal virtual void OnBeforeDefaultMouseModeChanged()
        {
            //Finish Modification
            if (defaultMouseMode == MouseMode.Modify)
            {
                foreach (IGraph graph in this.ParentChart.Graphs)
                {
                    graph.Modifying = false;
                }
            }
        }

        MouseMode defaultMouseMode;

        public event EventHandler DefaultMouseModeChanged;

        protected internal virtual void OnDefaultMouseModeChanged()
        {
            // Goes through the MouseMode setter, so the pointer shape is updated and any running
            // pan or wheel session ends before DefaultMouseModeChanged fires. If the current mode
            // already equals the new default, the setter does nothing.
            this.MouseMode = defaultMouseMode;

            if (this.DefaultMouseModeChanged != null)
            {
                DefaultMouseModeChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region MouseMode

        /// <summary>
        /// The mode that the next press acts on. While no session is running, OnMouseMove rewrites
        /// it from hit tests, so a value set from outside may last only until the mouse moves.
        /// OnMouseUp and OnMouseLeave write the backing field directly to avoid the side effects of
        /// OnMouseModeChanged.
        /// </summary>
        [Category("Charting")]
        public MouseMode MouseMode
        {
            get
            {
                return this.mouseMode;
            }
            set
            {
                if (mouseMode != value)
                {
                    mouseMode = value;
                    OnMouseModeChanged();
                }
            }
        }

        MouseMode mouseMode;

        public event EventHandler MouseModeChanged;

        /// <summary>
        /// With ShowLoadingState set, shows the wait cursor through Cursor.Current and returns,
        /// skipping the cleanup and the event. Otherwise the pointer shape is set per mode, but
        /// only on the UI thread; called from another thread, the shape is left as is while cleanup
        /// and the event still run. Changing the mode during a drag cancels a running pan and ends
        /// a wheel session as cancelled.
        /// </summary>
        protected virtual void OnMouseModeChanged()
        {
            if (this.ShowLoadingState)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                return;
            }
            else if (!this.InvokeRequired)
            {
                // Panning variants get move pointers; Zoom, its constrained variants and Modify
                // get a cross; Cursor gets a hand; Select and AddMarker get an arrow. Any other
                // mode, such as None, ToolTip or Transform, gets the default pointer.
                switch (mouseMode)
                {
                    case MouseMode.Panning:
                        this.Cursor = System.Windows.Forms.Cursors.NoMove2D;
                        break;
                    case MouseMode.PanningHorizontalOnly:
                        this.Cursor = System.Windows.Forms.Cursors.NoMoveHoriz;
                        break;
                    case MouseMode.PanningVerticalOnly:
                        this.Cursor = System.Windows.Forms.Cursors.NoMoveVert;
                        break;
                    case MouseMode.Zoom:
                    case MouseMode.Modify:
                        this.Cursor = System.Windows.Forms.Cursors.Cross;
                        break;
                    case MouseMode.ZoomHorizontalOnly:
                        this.Cursor = System.Windows.Forms.Cursors.Cross;
                        break;
                    case MouseMode.ZoomVerticalOnly:
                        this.Cursor = System.Windows.Forms.Cursors.Cross;
                        break;
                    case MouseMode.Cursor:
                        this.Cursor = System.Windows.Forms.Cursors.Hand;
                        break;
                    case MouseMode.Select:
                    case MouseMode.AddMarker:
                        this.Cursor = System.Windows.Forms.Cursors.Arrow;
                        break;
                    default:
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        break;
                }
            }

            // CancelPanning resets the visual offset to zero, and EndScaleWheel(true) reports the
            // session to ScaleWheelEnds as cancelled.
            if (this.panningStarted)
            {
                this.CancelPanning();
            }

            if (this.wheelMouseActive)
            {
                this.EndScaleWheel(true);
            }

            if (this.MouseModeChanged != null)
            {
                this.MouseModeChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region SelectedGraph

        /// <summary>
        /// Graph picked by hover, by a keyboard command or by a BeginSelect handler. FindMouseMode
        /// clears the backing field before hit testing, so a graph that is no longer under the
        /// mouse is dropped without SelectedGraphChanged. Re-selecting the same graph on a later
        /// move raises the event again.
        /// </summary>
        public IGraph SelectedGraph
        {
            get
            {
                return this.selectedGraph;
            }
            set
            {
                if (selectedGraph != value)
                {
                    this.selectedGraph = value;
                    this.OnSelectedGraphChanged();
                }
            }
        }

        IGraph selectedGraph;

        public event EventHandler SelectedGraphChanged;

        protected internal virtual void OnSelectedGraphChanged()
        {
            // Dropping keyboard control means arrow keys stop moving the previously selected
            // cursor, and OnKeyDown switches on the mouse mode instead.
            cursorKeyActive = false;
            if (this.SelectedGraphChanged != null)
            {
                this.SelectedGraphChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region OverviewRectangle & variables
        /// <summary>
        /// When true, OnMouseDown, OnMouseMove and OnMouseUp take their overview branch and return
        /// before the normal pan, zoom and selection code, and OnMouseLeave resets the mode. The
        /// setter only raises the event; it does not clear the stored overview fractions.
        /// </summary>
        public bool UseOverviewRectangle
        {
            get
            {
                return this.useOverviewRecangle;
            }
            set
            {
                if (this.useOverviewRecangle != value)
                {
                    this.useOverviewRecangle = value;
                    this.OnUseOverviewRectangleChanged();
                }
            }
        }

        bool useOverviewRecangle;

        public event EventHandler UseOverviewRectangleChanged;

        protected internal virtual void OnUseOverviewRectangleChanged()
        {
            if (this.UseOverviewRectangleChanged != null)
            {
                this.UseOverviewRectangleChanged(this, EventArgs.Empty);
            }
        }

        //OverviewRectanglePanning
        public bool PanningOverview
        {
            get
            {
                return panningOverview;
            }
        }

        /// <summary>
        /// True from a press in the overview branch, in any mode but None and Cursor, until release
        /// or mouse leave. While it is true, moves drag or resize the overview rectangle relative
        /// to startRect.
        /// </summary>
        bool panningOverview;

        /// <summary>
        /// Press X and the overview rectangle at press time. Moves are applied to this snapshot
        /// rather than added up, so moving +10 then +15 pixels ends 15 pixels right of the start,
        /// not 25.
        /// </summary>
        int startX;
        Rectangle startRect;
        /// <summary>
        /// Last position OnMouseMove handled; a move reported at the same point is dropped by
        /// comparing with it.
        /// </summary>
        Point lastPos;
        /// <summary>
        /// Edge grabbed for resizing: set on hover within 5 pixels of the left edge (true) or right
        /// edge (false). Read while dragging and to choose ShiftLeft or ShiftRight when the drag
        /// ends.
        /// </summary>
        bool overViewRectLeft;

        public event EventHandler<OverviewPanningArgs> OverviewPanningFinished;

        /// <summary>
        /// Overview rectangle stored as fractions of the canvas width (X, width) and of the control
        /// height (Y, height) so it can be rebuilt after a resize. All four at -1, as set by
        /// InitPercentage, means no overview rectangle.
        /// </summary>
        protected float OverViewRectangleXPercentage = -1;
        protected float OverviewRectangleWidthPercentage = -1;
        protected float OverViewRectangleYPercentage = -1;
        protected float OverViewRectangleHeightPercentage = -1;

        /// <summary>
        /// Packs the final rectangle, whether it was a move, and the panning mode into the event
        /// arguments.
        /// </summary>
        protected virtual void RaiseOverviewPanningFinished(Rectangle rec, bool Move, OverviewPanningArgs.PanningMode mode)
        {
            if (this.OverviewPanningFinished != null)
            {
                this.OverviewPanningFinished(this, new OverviewPanningArgs(rec, Move, mode));
            }
        }
        #endregion

        #region DataPointToolTip
        /// <summary>
        /// When true, a left press in Cursor mode on the selected graph shows that graph's nearest
        /// data value, even if the default mode is not ToolTip. This only happens when none of the
        /// earlier default-mode branches in OnMouseDown apply.
        /// </summary>
        public bool DataPointToolTip
        {
            get
            {
                return this.dataPointToolTip;
            }
            set
            {
                if (dataPointToolTip != value)
                {
                    dataPointToolTip = value;
                    this.OnDataPointToolTipChanged();
                }
            }
        }

        bool dataPointToolTip;

        public event EventHandler DataPointToolTipChanged;

        protected internal virtual void OnDataPointToolTipChanged()
        {

            if (this.DataPointToolTipChanged != null)
            {
                this.DataPointToolTipChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region UseRightMouse
        /// <summary>
        /// Enables a right-button zoom band while the mode is PanningHorizontalOnly and no pan is
        /// running. The move and release handlers follow that zoom only under the same conditions.
        /// </summary>
        public bool UseRightMouse
        {
            get
            {
                return this.useRightMouse;
            }
            set
            {
                if (useRightMouse != value)
                {
                    useRightMouse = value;
                    this.OnUseRightMouseChanged();
                }
            }
        }

        bool useRightMouse;

        public event EventHandler UseRightMouseChanged;

        protected internal virtual void OnUseRightMouseChanged()
        {
            if (this.UseRightMouseChanged != null)
            {
                this.UseRightMouseChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Control
        /// <summary>
        /// Keeps the drawing pen in step with the foreground color by building a new one, which
        /// raises PenChangedEvent.
        /// </summary>
        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            this.Pen = new Pen(this.ForeColor);
        }

        /// <summary>
        /// Recomputes the canvas from the new client size, which may rebuild the overview
        /// rectangle. base.OnResize, and so the Resize event, runs only when the canvas actually
        /// changed; the control is invalidated either way.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            RectangleF oldRect = new RectangleF(CanvasRect.Location, canvasRect.Size);
            this.SetCanvasRect();
            if (canvasRect != oldRect)
                base.OnResize(e);
            this.Invalidate();
        }

        /// <summary>
        /// Same inset as in the constructor, but through the CanvasRect setter, so the change
        /// events and the overview rescale run.
        /// </summary>
        private void SetCanvasRect()
        {
            this.CanvasRect = new Rectangle(this.ClientRectangle.Left + this.Margin.Left,
                this.ClientRectangle.Top + this.Margin.Top,
                this.ClientRectangle.Width - this.Margin.Vertical,
                this.ClientRectangle.Height - this.Margin.Horizontal);
        }

        /// <summary>
        /// A new margin moves the canvas edges, so the canvas is recomputed and a repaint queued.
        /// </summary>
        protected override void OnMarginChanged(EventArgs e)
        {
            base.OnMarginChanged(e);
            this.SetCanvasRect();
            this.Invalidate();
        }
        #endregion

        #region MouseEvents
        /// <summary>
        /// MouseDown event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Dispatches a button press. In Cursor or None mode, the cursors and cursor point
            // found by the last hover get MouseDown first. With the overview rectangle enabled,
            // the press starts cursor dragging or overview panning and returns. Otherwise the left
            // button starts the session chosen by mouseMode, and the right button cancels the
            // running one or does a mode-specific action. Exceptions are only traced, so a failure
            // ends just this event.
            try
            {
                base.OnMouseDown(e);
                //Raise MouseEvents in DrawingTools
                if ((MouseMode == MouseMode.Cursor) || (MouseMode == MouseMode.None))
                {
                    // These are the cursors found by FindCursor on the last hover. A press with no
                    // move over the control first uses whatever was found last.
                    if (activeXCursor != null)
                        activeXCursor.RaiseMouseDown(e);
                    if (activeYCursor != null)
                        activeYCursor.RaiseMouseDown(e);
                    if (activeCursorPoint != null)
                        activeCursorPoint.RaiseMouseDown(e);
                }
                //Overviewrectangle Panning
                if (UseOverviewRectangle)
                {
                    // The button is not checked in overview mode, so either button starts the
                    // overview drag. None ignores the press; Cursor raises click events on the
                    // hovered cursors and begins a cursor drag.
                    switch (MouseMode)
                    {
                        case MouseMode.None:
                            break;
                        case MouseMode.Cursor:
                            //Raise MouseClick event for CursorPoints & Cursors
                            if (activeXCursor != null)
                                activeXCursor.RaiseMouseClick(e);
                            if (activeYCursor != null)
                                activeYCursor.RaiseMouseClick(e);
                            if (activeCursorPoint != null)
                                activeCursorPoint.RaiseMouseClick(e);
                            //Start Cursor dragging
                            StartCursor(e.Location);
                            break;
                        default:
                            //Start OVerViewPanning
                            panningOverview = true;
                            // Snapshot of the press X and the current overview rectangle, which
                            // OnMouseMove offsets.
                            this.startX = e.X;
                            //Overview Percentage
                            Rectangle rect = GetOverviewRectangle();
                            startRect = new Rectangle(rect.Location, rect.Size);
                            break;
                    }
                    // Returning here keeps an overview press from also starting a pan, zoom or
                    // selection below.
                    return;
                }
                //Left Button
                if (e.Button == MouseButtons.Left)
                {
                    switch (mouseMode)
                    {
                        case MouseMode.None:
                            break;
                        case MouseMode.Panning:
                        case MouseMode.PanningHorizontalOnly:
                        case MouseMode.PanningVerticalOnly:
                            this.StartPanning(e.Location);
                            break;
                        case MouseMode.Zoom:
                        case MouseMode.ZoomHorizontalOnly:
                        case MouseMode.ZoomVerticalOnly:
                            this.StartZoom(e.Location);
                            break;
                        case MouseMode.Cursor:
                            // With a selected graph, the branches are tried in order: an
                            // interactive graph or a Modify default starts modification; then
                            // Select, Transform and AddMarker defaults; then a tooltip for the
                            // nearest point. Without a selected graph, the press starts dragging
                            // the hovered cursor.
                            if (selectedGraph != null)
                            {
                                // A graph whose Interaction is anything but None always goes to
                                // SetModifying, whatever the default mode is.
                                if ((selectedGraph != null && selectedGraph.Interaction != Interactions.None) || defaultMouseMode == MouseMode.Modify)
                                {
                                    SetModifying(e.Location);
                                }
                                else if (defaultMouseMode == MouseMode.Select)
                                {
                                    SelectGraphRangeBegin(e.Location);
                                }
                                else if (DefaultMouseMode == MouseMode.Transform)
                                {
                                    StartTransformation(e.Location);
                                }
                                else if (defaultMouseMode == MouseMode.AddMarker)
                                {
                                    AddMouseMarker(e.Location);
                                }
                                else if (defaultMouseMode == MouseMode.ToolTip || dataPointToolTip)
                                {
                                    Point pos = new Point(e.Location.X, e.Location.Y);
                                    // HitPoint receives a copy of the location by reference. The
                                    // tooltip is placed at pos as HitPoint leaves it, and a
                                    // negative index means no point was hit, so no tooltip is
                                    // shown.
                                    int idx = selectedGraph.HitPoint(ref pos, true);

                                    if (idx >= 0)
                                    {
                                        string valueString = selectedGraph.PositionToValueString(idx);
                                        this.ShowToolTip(pos, valueString);
                                    }
                                }
                            }
                            else
                            {
                                this.StartCursor(e.Location);
                            }
                            break;
                        case MouseMode.ToolTip:
                            // ToolTip mode shows axis values at the mouse rather than a data
                            // point's value.
                            this.ShowToolTip(e.Location);
                            break;
                        case MouseMode.Select:
                            this.SelectGraphRangeBegin(e.Location);
                            break;
                        case MouseMode.Transform:
                            this.StartTransformation(e.Location);
                            break;
                        case MouseMode.Modify:
                            // SetModifying returns false only when no graph is selected; then the
                            // press starts a rubber-band selection instead.
                            if (!SetModifying(e.Location))
                                StartModifySelection(e.Location);
                            break;
                        case MouseMode.AddMarker:
                            AddMouseMarker(e.Location);
                            break;
                    }
                }
                //Right Button
                if (e.Button == MouseButtons.Right)
                {
                    // Any right press first ends a running wheel session as cancelled.
                    if (wheelMouseActive)
                        EndScaleWheel(true);
                    switch (mouseMode)
                    {
                        case MouseMode.None:
                            break;
                        case MouseMode.Panning:
                            if (this.panningStarted)
                                this.CancelPanning();
                            break;
                        case MouseMode.PanningHorizontalOnly:
                            // PanningHorizontalOnly is the only mode where a right press can start
                            // something: a zoom, when UseRightMouse is set and no pan is running.
                            if (this.panningStarted)
                                this.CancelPanning();
                            else if (this.useRightMouse)
                                this.StartZoom(e.Location);
                            break;
                        case MouseMode.PanningVerticalOnly:
                            if (this.panningStarted)
                                this.CancelPanning();
                            break;
                        case MouseMode.Zoom:
                            if (this.zoomStarted)
                                this.CancelZoom();
                            break;
                        case MouseMode.ZoomHorizontalOnly:
                            if (this.zoomStarted)
                                this.CancelZoom();
                            break;
                        case MouseMode.ZoomVerticalOnly:
                            if (this.zoomStarted)
                                this.CancelZoom();
                            break;
                        case MouseMode.Cursor:
                            // Builds a context menu for the selected graph. When HitPoint finds a
                            // point, OnAddItemsToContextMenu lets subscribers add items for that
                            // point's symbol, time and scaled values. With no hit, the menu is
                            // still built and shown, from an empty item list.
                            if (selectedGraph != null)
                            {
                                // Context menu items
                                ContextMenuStrip cs = ContextMenuHelper.CreateMenuStrip();
                                List<IContextMenuItem> lmi = new List<IContextMenuItem>();
                                // PlotControl local x,y
                                Point pos = new Point(e.Location.X, e.Location.Y);
                                int idx = selectedGraph.HitPoint(ref pos, false);
                                // idx is automaticaly clipped to x.Range
                                if (idx >= 0)
                                {
                                    OnAddItemsToContextMenu(lmi,
                                         selectedGraph.GetSymbolName(idx),
                                         selectedGraph.GetTimeFromChannel(idx),
                                         selectedGraph.ScaledXValue(idx),
                                         selectedGraph.ScaledYValue(idx));
                                }
                                // Context menu datas
                                cs.Items.AddRange(ContextMenuHelper.BuildContextMenu(lmi, null).ToArray());

                                // Shown at pos as returned through HitPoint's ref parameter, not
                                // necessarily the raw mouse location.
                                cs.Show(this, pos);
                            }
                            break;
                        case MouseMode.ToolTip:
                            this.ClearToolTip();
                            break;
                        // Clearing SelectedGraph drops the selection and raises
                        // SelectedGraphChanged.
                        case MouseMode.Select:
                            //clear Selection
                            this.SelectedGraph = null;
                            break;
                        case MouseMode.Transform:
                            // Ends a transformation as cancelled, which also runs
                            // ApplyTransformation(true) and resets all transform state.
                            EndTransform(true);
                            break;
                        case MouseMode.Modify:
                            if (modifySelectionStarted)
                                CancelModify();
                            break;
                    }
                }
            }
            catch (Exception eX)
            {
                // Errors are traced and swallowed here, as in the other mouse handlers.
                ChartingBase.ChartingBaseModule.ChartingBaseTrace.TraceError(eX);
            }
        }

        /// <summary>
        /// MouseMove event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Order of precedence: a running modification follows the mouse first, then a
            // transformation, then the overview-rectangle logic. Otherwise the normal path
            // re-derives the mouse mode when idle and advances the left-button session of the
            // current mode.
            try
            {
                base.OnMouseMove(e);
                // A move to the same point as the last handled one is ignored, so hit testing and
                // session updates run only when the position really changes.
                if (lastPos.X == e.Location.X && lastPos.Y == e.Location.Y)
                    return;

                lastPos = e.Location;

                if (Modifying)
                {
                    UpdateModifying(e.Location);
                }
                else if (transforming)
                {
                    PerformTransformation(e.Location);
                }
                else if (UseOverviewRectangle)
                {
                    // Overview edges in client pixels, used by the hover tests below.
                    Rectangle overview = GetOverviewRectangle();
                    int overviewLeft = overview.Location.X;
                    int overviewRight = overview.Location.X + overview.Width;

                    if (panningOverview)
                    {
                        int move = e.X - startX;
                        // Panning and PanningVerticalOnly shift the whole rectangle by the
                        // horizontal offset; mouse Y is ignored in every overview mode.
                        // PanningHorizontalOnly resizes on the edge chosen at hover. With
                        // startRect (100, 0, 200, h) and a 30-pixel move right, the left edge
                        // gives (130, 0, 170, h) and the right edge gives (100, 0, 230, h).
                        if (MouseMode == MouseMode.Panning || MouseMode == MouseMode.PanningVerticalOnly)
                        {
                            SetRectangle(new Rectangle(startRect.X + move, startRect.Y, startRect.Width, startRect.Height), true);
                        }
                        else if (MouseMode == MouseMode.PanningHorizontalOnly)
                        {
                            //Resize on the grabbed edge
                            if (overViewRectLeft)
                                SetRectangle(new Rectangle(startRect.X + move, startRect.Y, startRect.Width - move, startRect.Height), true);
                            else
                                SetRectangle(new Rectangle(startRect.X, startRect.Y, startRect.Width + move, startRect.Height), true);
                        }
                    }
                    else if (e.Button == MouseButtons.Left)
                    {
                        // A left drag in overview mode only moves cursors; other modes ignore it
                        // here.
                        if (MouseMode == MouseMode.Cursor && cursorMouseActive)
                            MoveCursor(e.Location);
                    }
                    else
                    {
                        // Hover in overview mode: a selectable, enabled cursor wins first.
                        // Otherwise the X position relative to the overview rectangle decides.
                        // With edges at 100 and 300, X 103 resizes on the left, X 298 on the
                        // right, X 200 pans and X 50 gives None.
                        FindCursor(e.Location, out activeXCursor, out activeYCursor, out activeCursorPoint);

                        if ((activeXCursor != null && activeXCursor.Enabled && activeXCursor.Selectable) ||
                            (activeYCursor != null && activeYCursor.Enabled && activeYCursor.Selectable))
                        {
                            this.MouseMode = MouseMode.Cursor;
                        }
                        else if (e.X >= overviewLeft && e.X <= overviewRight)
                        {
                            if (e.X < overviewLeft + 5)
                            {
                                this.MouseMode = MouseMode.PanningHorizontalOnly;
                                overViewRectLeft = true;
                            }
                            else if (e.X > overviewRight - 5)
                            {
                                this.MouseMode = MouseMode.PanningHorizontalOnly;
                                overViewRectLeft = false;
                            }
                            else
                            {
                                this.MouseMode = MouseMode.Panning;
                            }
                        }
                        else
                        {
                            this.MouseMode = MouseMode.None;
                        }
                    }
                }
                else
                {
                    // The mode is re-derived only while no session is running, or when a cursor
                    // drag is flagged but no button is held. In that second case a stale drag is
                    // re-evaluated, and FindCursor clears its flag.
                    if ((!panningStarted && !zoomStarted && !modifySelectionStarted && !wheelMouseActive && !cursorMouseActive) ||
                        (cursorMouseActive && e.Button == MouseButtons.None))
                    {
                        FindMouseMode(e.Location);
                    }

                    //Left Button
                    if (e.Button == MouseButtons.Left)
                    {
                        // Each session step checks its own start flag, so a drag that began in
                        // another mode, or was vetoed or cancelled, does nothing.
                        switch (mouseMode)
                        {
                            case MouseMode.Panning:
                            case MouseMode.PanningHorizontalOnly:
                            case MouseMode.PanningVerticalOnly:
                                if (panningStarted)
                                    MovePanning(e.Location);
                                break;
                            case MouseMode.Zoom:
                            case MouseMode.ZoomHorizontalOnly:
                            case MouseMode.ZoomVerticalOnly:
                                if (zoomStarted)
                                    MoveZoom(e.Location);
                                break;
                            // In Cursor mode a cursor drag takes precedence over placing a marker.
                            case MouseMode.Cursor:
                                if (cursorMouseActive)
                                    MoveCursor(e.Location);
                                else if (_activeAddMarker)
                                    MoveMouseMarker(e.Location);
                                break;
                            // No flag is checked here; PerformTransformation itself returns while
                            // no graph is being transformed.
                            case MouseMode.Transform:
                                PerformTransformation(e.Location);
                                break;
                            case MouseMode.AddMarker:
                                MoveMouseMarker(e.Location);
                                break;
                            case MouseMode.Modify:
                                if (modifySelectionStarted)
                                    MoveModifySelection(e.Location);
                                break;
                        }
                    }

                    //Right Button
                    if (e.Button == MouseButtons.Right && UseRightMouse && mouseMode == MouseMode.PanningHorizontalOnly && zoomStarted)
                    {
                        // The right-button zoom is followed only when it was started by a right
                        // press in PanningHorizontalOnly with UseRightMouse.
                        MoveZoom(e.Location);
                    }
                }
            }
            catch (Exception eX)
            {
                ChartingBase.ChartingBaseModule.ChartingBaseTrace.TraceError(eX);
            }
        }

        /// <summary>
        /// Hit-tests every cursor of the parent chart at a client point. A Horizontal line is
        /// reported as the y cursor, any other line as the x cursor, and point cursors separately.
        /// When several of one kind are hit, the last in collection order wins. It also clears
        /// cursorMouseActive, which ends any cursor drag state.
        /// </summary>
        private void FindCursor(Point location, out Cursor xCursor, out Cursor yCursor, out CursorPoint cursorPoint)
        {
            xCursor = null;
            yCursor = null;
            cursorPoint = null;
            cursorMouseActive = false;

            // The point is passed both as a canvas fraction with Y growing upward and as canvas
            // pixels with Y flipped. Canvas (5, 5, 190, 90) and point (100, 50) give (0.5, 0.5)
            // and (95, 45). The tolerance is Constants.CursorHitDeltaF pixels as a fraction of the
            // canvas size; it is passed by reference, so a change made by one cursor carries on to
            // the next.
            PointF relativePosition = new PointF((float)(location.X - canvasRect.Left) / (float)canvasRect.Width,
                                                 1f - (float)(location.Y - canvasRect.Top) / (float)canvasRect.Height);
            Point canvasPosition = new Point(location.X - canvasRect.X, canvasRect.Height + canvasRect.Y - location.Y);
            SizeF tolerance = new SizeF(Constants.CursorHitDeltaF / canvasRect.Width, Constants.CursorHitDeltaF / canvasRect.Height);

            foreach (ICursor cursor in ParentChart.GetCursorCollection())
            {
                if (cursor.IsMouseOver(relativePosition, canvasPosition, canvasRect.Size, ref tolerance))
                {
                    Cursor line = cursor as Cursor;
                    if (line != null)
                    {
                        if (line.Direction == CursorDirection.Horizontal)
                            yCursor = line;
                        else
                            xCursor = line;
                    }
                    else
                    {
                        CursorPoint point = cursor as CursorPoint;
                        if (point != null)
                            cursorPoint = point;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the mode for the next press from what is under the pointer. A hit cursor point or
        /// a selectable cursor gives Cursor mode. Otherwise a graph found through SelectSeries, or
        /// failing that by HitPoint, becomes the selected graph and gives Cursor mode if it is
        /// selectable. With nothing claimable, the mode falls back to DefaultMouseMode.
        /// </summary>
        private void FindMouseMode(Point location)
        {
            FindCursor(location, out activeXCursor, out activeYCursor, out activeCursorPoint);

            if ((activeXCursor != null && activeXCursor.Selectable) ||
                (activeYCursor != null && activeYCursor.Selectable) ||
                activeCursorPoint != null)
            {
                this.MouseMode = MouseMode.Cursor;
                return;
            }

            // Clears the backing field directly, without raising SelectedGraphChanged, before
            // searching again.
            selectedGraph = null;
            // Returns null in this class, so by default the HitPoint loop below decides. The
            // location goes by reference and may be changed before HitPoint sees it.
            ISeries series = SelectSeries(ref location);
            if (series != null)
            {
                // Searches from the last graph down, so when several graphs share the series, the
                // one latest in the list wins.
                for (int idx = parentChart.Graphs.Count - 1; idx >= 0; idx--)
                {
                    if (ReferenceEquals(parentChart.Graphs[idx].Series, series))
                    {
                        SelectedGraph = parentChart.Graphs[idx];
                        break;
                    }
                }
            }
            else
            {
                // Scans forward, so among overlapping hits the first graph in the list is chosen;
                // this is the opposite order from the series loop above.
                foreach (IGraph graph in parentChart.Graphs)
                {
                    if (graph.HitPoint(ref location, false) >= 0)
                    {
                        SelectedGraph = graph;
                        break;
                    }
                }
            }

            // A non-selectable graph stays in selectedGraph while the mode falls back to the
            // default, so a left press in, for example, Modify mode can still act on it.
            if (selectedGraph != null && selectedGraph.Selectable)
            {
                this.MouseMode = MouseMode.Cursor;
                return;
            }

            this.MouseMode = defaultMouseMode;
        }

        /// <summary>
        /// Hook for derived canvases to pick a series at a point; the base finds none.
        /// </summary>
        protected virtual ISeries SelectSeries(ref Point pos)
        {
            return null;
        }

        /// <summary>
        /// MouseUp event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Ends sessions in priority order. A running modification is committed; a
            // transformation is ended and the method returns; then an overview drag is applied and
            // reported. Otherwise the left-button session of the current mode is finished and
            // click events go to the hovered cursors.
            try
            {
                base.OnMouseUp(e);

                // The modification is committed even when a transformation is also flagged;
                // StopModifying raises ModifyGraphs with the final position.
                if (Modifying)
                    StopModifying(e.Location);

                if (transforming)
                {
                    EndTransform(false);
                    return;
                }

                if (UseOverviewRectangle)
                {
                    // Releases in None or Cursor mode do nothing here, so a cursor drag in
                    // overview mode is not ended by this branch.
                    if (MouseMode != MouseMode.None && MouseMode != MouseMode.Cursor)
                    {
                        panningOverview = false;

                        //Apply the rectangle without a mouse mode
                        MouseMode currentMode = mouseMode;
                        // The backing field is set to None without OnMouseModeChanged, so the
                        // rectangle is applied while the mode reads None. The previous mode is
                        // then restored, again without events.
                        mouseMode = MouseMode.None;
                        // SetRectangle also recomputes the stored fractions from the final
                        // rectangle; force stays false here.
                        SetRectangle(GetOverviewRectangle());
                        mouseMode = currentMode;

                        OverviewPanningArgs.PanningMode panningMode;
                        // Panning maps to Move; any other mode maps to ShiftLeft or ShiftRight
                        // according to the edge grabbed at hover.
                        if (MouseMode == MouseMode.Panning)
                            panningMode = OverviewPanningArgs.PanningMode.Move;
                        else if (overViewRectLeft)
                            panningMode = OverviewPanningArgs.PanningMode.ShiftLeft;
                        else
                            panningMode = OverviewPanningArgs.PanningMode.ShiftRight;

                        RaiseOverviewPanningFinished(GetOverviewRectangle(), MouseMode == MouseMode.Panning, panningMode);
                    }
                    return;
                }

                //Left Button
                if (e.Button == MouseButtons.Left)
                {
                    switch (mouseMode)
                    {
                        case MouseMode.Panning:
                        case MouseMode.PanningHorizontalOnly:
                        case MouseMode.PanningVerticalOnly:
                            if (panningStarted)
                                EndPanning(e.Location);
                            break;
                        case MouseMode.Zoom:
                        case MouseMode.ZoomHorizontalOnly:
                        case MouseMode.ZoomVerticalOnly:
                            if (zoomStarted)
                                EndZoom(e.Location);
                            break;
                        case MouseMode.Cursor:
                            // Ends a cursor drag, leaving keyboard control active, or finishes
                            // placing a marker. Then the hovered cursors and cursor point get a
                            // click event.
                            if (cursorMouseActive)
                                EndMouseCursor();
                            else if (_activeAddMarker)
                                EndMouseMarker(e.Location);

                            if (activeXCursor != null)
                                activeXCursor.RaiseMouseClick(e);
                            if (activeYCursor != null)
                                activeYCursor.RaiseMouseClick(e);
                            if (activeCursorPoint != null)
                                activeCursorPoint.RaiseMouseClick(e);
                            break;
                        case MouseMode.Transform:
                            EndTransform(false);
                            break;
                        case MouseMode.Modify:
                            if (modifySelectionStarted)
                                EndModifySelection(e.Location);
                            break;
                        case MouseMode.AddMarker:
                            EndMouseMarker(e.Location);
                            break;
                    }
                }

                //Right Button
                if (e.Button == MouseButtons.Right && UseRightMouse && mouseMode == MouseMode.PanningHorizontalOnly && zoomStarted)
                {
                    EndZoom(e.Location);
                }
            }
            catch (Exception eX)
            {
                ChartingBase.ChartingBaseModule.ChartingBaseTrace.TraceError(eX);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                base.OnMouseLeave(e);
                // Writes the mode field directly, so neither the pointer shape nor
                // MouseModeChanged is updated. An overview drag in progress is dropped without
                // being applied or reported.
                if (UseOverviewRectangle)
                {
                    mouseMode = MouseMode.None;
                    panningOverview = false;
                }
            }
            catch (Exception eX)
            {
                ChartingBase.ChartingBaseModule.ChartingBaseTrace.TraceError(eX);
            }
        }

        /// <summary>
        /// Press position that each pan move is measured from, and the flag that lets moves and the
        /// release act.
        /// </summary>
        Point startPanningPosition = Point.Empty;
        bool panningStarted;

        public event EventHandler<MouseCancelEventArgs> PanningStarted;

        /// <summary>
        /// PanningStarted subscribers can veto through Cancel. Only if no one does is each graph's
        /// rolling state reset and the flag set, so a vetoed pan makes later moves and the release
        /// do nothing.
        /// </summary>
        protected virtual void StartPanning(Point location)
        {
            this.startPanningPosition = location;
            MouseCancelEventArgs args = new MouseCancelEventArgs(location);
            if (this.PanningStarted != null)
            {
                this.PanningStarted(this, args);
            }

            if (!args.Cancel)
            {
                //reset all rolling variables
                foreach (IGraph graph in parentChart.Graphs)
                {
                    graph.ResetRolling();
                }
                this.panningStarted = true;
            }
        }

        protected virtual void MovePanning(Point location)
        {
            // The arguments describe the drag from the press to the current point within the
            // canvas. The constrained modes zero the other axis before subscribers see it. A
            // cancel resets the offset and stops the pan; otherwise MoveX and MoveY, possibly
            // changed by subscribers, go to SetPanning with a redraw.
            MouseCancelEventArgs args = new MouseCancelEventArgs(this.startPanningPosition, location, this.canvasRect);
            if (mouseMode == MouseMode.PanningHorizontalOnly)
            {
                args.MoveY = 0;
            }

            if (mouseMode == MouseMode.PanningVerticalOnly)
            {
                args.MoveX = 0;
            }

            if (this.PanningMove != null)
            {
                this.PanningMove(this, args);
            }

            if (args.Cancel)
            {
                this.CancelPanning();
            }
            else
            {
                this.SetPanning(args.MoveX, args.MoveY, true);
            }
        }

        public event EventHandler<MouseCancelEventArgs> PanningMove;

        /// <summary>
        /// Clears the flag and resets the visual offset to zero with a redraw.
        /// </summary>
        protected virtual void CancelPanning()
        {
            this.panningStarted = false;
            this.SetPanning(0, 0, true);
        }

        /// <summary>
        /// In PanningHorizontalOnly the end point takes the start Y, so PanningEnds reports a
        /// purely horizontal move. The visual offset is reset before the event, with Redraw from
        /// the arguments deciding whether that repaints, and the flag is cleared last.
        /// </summary>
        protected virtual void EndPanning(Point location)
        {
            if (mouseMode == MouseMode.PanningHorizontalOnly)
            {
                location = new Point(location.X, startPanningPosition.Y);
            }

            MouseCancelEventArgs args = new MouseCancelEventArgs(this.startPanningPosition, location, this.canvasRect);
            if (args.Cancel)
            {
                this.SetPanning(0, 0, true);
            }
            else
            {
                this.SetPanning(0, 0, args.Redraw);
            }

            if (this.PanningEnds != null)
            {
                this.PanningEnds(this, args);
            }

            this.panningStarted = false;
        }
        public event EventHandler<MouseCancelEventArgs> PanningEnds;


        /// <summary>
        /// Anchor of the zoom band; StartModifySelection reuses this field for the modify selection
        /// band.
        /// </summary>
        Point startZoomPosition = Point.Empty;
        bool zoomStarted;

        public event EventHandler<MouseCancelEventArgs> ZoomStarted;

        /// <summary>
        /// Horizontal-only zoom pins the start to the canvas top and vertical-only pins it to the
        /// canvas left. MoveZoom and EndZoom pin the end to the bottom or right, so the band spans
        /// the full height or width. ZoomStarted subscribers can veto.
        /// </summary>
        protected virtual void StartZoom(Point location)
        {
            if (mouseMode == MouseMode.ZoomHorizontalOnly)
            {
                location = new Point(location.X, this.canvasRect.Top);
            }

            if (mouseMode == MouseMode.ZoomVerticalOnly)
            {
                location = new Point(this.canvasRect.Left, location.Y);
            }

            this.startZoomPosition = location;
            MouseCancelEventArgs args = new MouseCancelEventArgs(location);

            if (this.ZoomStarted != null)
            {
                this.ZoomStarted(this, args);
            }

            if (!args.Cancel)
            {
                this.zoomStarted = true;
            }

        }

        /// <summary>
        /// After ZoomMove subscribers run, where a cancel calls CancelZoom, the drag becomes a
        /// rectangle of positive size, with its corner at the start where the move is positive and
        /// at the end otherwise. If MoveX and MoveY hold end minus start, start (200, 150) and end
        /// (120, 180) give (120, 150, 80, 30).
        /// </summary>
        protected virtual void MoveZoom(Point location)
        {
            if (mouseMode == MouseMode.ZoomHorizontalOnly)
            {
                location = new Point(location.X, this.canvasRect.Bottom);
            }

            if (mouseMode == MouseMode.ZoomVerticalOnly)
            {
                location = new Point(this.canvasRect.Right, location.Y);
            }

            MouseCancelEventArgs args = new MouseCancelEventArgs(this.startZoomPosition, location, this.canvasRect);

            if (this.ZoomMove != null)
            {
                this.ZoomMove(this, args);
            }

            if (args.Cancel)
            {
                this.CancelZoom();
            }
            else
            {
                int x, y;
                x = args.MoveX > 0 ? args.StartLocation.X : args.EndLocation.X;
                y = args.MoveY > 0 ? args.StartLocation.Y : args.EndLocation.Y;
                SetZoom(new Rectangle(new Point(x, y), new Size(Math.Abs(args.MoveX), Math.Abs(args.MoveY))));
            }
        }

        public event EventHandler<MouseCancelEventArgs> ZoomMove;

        /// <summary>
        /// Clears the flag and passes an empty rectangle to SetZoom.
        /// </summary>
        protected virtual void CancelZoom()
        {
            this.zoomStarted = false;
            this.SetZoom(new Rectangle(0, 0, 0, 0));
        }

        /// <summary>
        /// Applies the same pinning as MoveZoom, reports the whole drag to ZoomEnds, then clears
        /// the flag and passes an empty rectangle to SetZoom; this method does not apply a zoom
        /// itself.
        /// </summary>
        protected virtual void EndZoom(Point location)
        {
            if (mouseMode == MouseMode.ZoomHorizontalOnly)
            {
                location = new Point(location.X, this.canvasRect.Bottom);
            }

            if (mouseMode == MouseMode.ZoomVerticalOnly)
            {
                location = new Point(this.canvasRect.Right, location.Y);
            }

            if (this.ZoomEnds != null)
            {
                this.ZoomEnds(this, new MouseCancelEventArgs(this.startZoomPosition, location, this.canvasRect));
            }

            this.zoomStarted = false;
            this.SetZoom(new Rectangle(0, 0, 0, 0));
        }

        public event EventHandler<MouseCancelEventArgs> ZoomEnds;

        /// <summary>
        /// Set while a rubber-band selection in Modify mode is running.
        /// </summary>
        bool modifySelectionStarted;

        /// <summary>
        /// Stores the anchor in startZoomPosition, the same field zoom uses.
        /// </summary>
        protected virtual void StartModifySelection(Point location)
        {
            this.startZoomPosition = location;
            this.modifySelectionStarted = true;
        }

        /// <summary>
        /// Same normalisation as MoveZoom, passed to SetSelectionRectangle; there is no event or
        /// veto on moves.
        /// </summary>
        protected virtual void MoveModifySelection(Point location)
        {
            MouseCancelEventArgs args = new MouseCancelEventArgs(this.startZoomPosition, location, this.canvasRect);

            int x, y;
            x = args.MoveX > 0 ? args.StartLocation.X : args.EndLocation.X;
            y = args.MoveY > 0 ? args.StartLocation.Y : args.EndLocation.Y;
            SetSelectionRectangle(new Rectangle(new Point(x, y), new Size(Math.Abs(args.MoveX), Math.Abs(args.MoveY))));
        }

        public event EventHandler<MouseCancelEventArgs> ModifySelectionEnds;

        /// <summary>
        /// Reports the whole drag to ModifySelectionEnds, then CancelModify clears the flag and the
        /// band.
        /// </summary>
        protected virtual void EndModifySelection(Point location)
        {
            if (this.ModifySelectionEnds != null)
            {
                this.ModifySelectionEnds(this, new MouseCancelEventArgs(this.startZoomPosition, location, this.canvasRect));
            }

            this.CancelModify();
        }

        protected virtual void CancelModify()
        {
            this.modifySelectionStarted = false;
            this.SetSelectionRectangle(new Rectangle(0, 0, 0, 0));
        }

        /// <summary>
        /// Applies an overview rectangle given in client pixels and stores it as fractions so
        /// OnCanvasRectChanged can rebuild it. Canvas left 5, width 190, control height 100 and
        /// rect (52, 0, 95, 100) store X 47/190 ≈ 0.247, width 0.5, Y 0 and height 1.
        /// </summary>
        public void SetRectangle(Rectangle rect, bool force = false)
        {
            if (rect.Width == 0 && rect.Height == 0)
            {
                InitPercentage();
                SetRectangleInternal(rect);
            }
            //OVR Percentage for ResizeHandling
            OverViewRectangleHeightPercentage = rect.Height / (float)Height;
            OverviewRectangleWidthPercentage = rect.Width / (float)CanvasRect.Width;
            OverViewRectangleXPercentage = (rect.X - CanvasRect.Left) / (float)CanvasRect.Width;
            OverViewRectangleYPercentage = rect.Y / (float)Height;
            SetRectangleInternal(rect, force);
        }

        /// <summary>
        /// Marks the overview rectangle as unset with -1 in all four fractions.
        /// </summary>
        protected void InitPercentage()
        {
            OverViewRectangleXPercentage = -1;
            OverviewRectangleWidthPercentage = -1;
            OverViewRectangleYPercentage = -1;
            OverViewRectangleHeightPercentage = -1;
        }

        /// <summary>
        /// Sets the overview from fractions of the canvas width, spanning the full control height.
        /// A width of 0 or a start above 10 clears it. Otherwise a start outside 0..1 becomes 0,
        /// and a negative width or one running past the right edge becomes 1 - start. Canvas left
        /// 5, width 190, start 0.5, width 0.7 gives width 0.5 and the rectangle (100, 0, 95,
        /// Height).
        /// </summary>
        public void SetRectangle(float StartPercentage, float WidthPercentage, bool force = false)
        {
            if (WidthPercentage == 0 || StartPercentage > 10)
            {
                InitPercentage();
                SetRectangleInternal(new Rectangle(0, 0, 0, 0));
                return;
            }
            //Overview Values
            if (StartPercentage < 0 || StartPercentage > 1) StartPercentage = 0;
            if (WidthPercentage < 0 || WidthPercentage > (1 - StartPercentage)) WidthPercentage = 1 - StartPercentage;
            OverViewRectangleYPercentage = 0;
            OverViewRectangleHeightPercentage = 1;
            OverViewRectangleXPercentage = StartPercentage;
            OverviewRectangleWidthPercentage = WidthPercentage;
            // Value in canvas changed -> do not trigger
            SetRectangleInternal(new Rectangle((int)(CanvasRect.Left + CanvasRect.Width * StartPercentage), 0, (int)(CanvasRect.Width * WidthPercentage), Height));
        }

        #region Cursor 
        /// <summary>
        /// Cursors and cursor point under the pointer from the last hover test; the cursors arrow
        /// keys act on, which persist after a drag ends; and flags for a running mouse drag and for
        /// keyboard control.
        /// </summary>
        Cursor activeXCursor;
        Cursor activeYCursor;
        CursorPoint activeCursorPoint;
        Cursor selectedXCursor;
        Cursor selectedYCursor;
        bool cursorMouseActive;
        bool cursorKeyActive;

        //Cursor movement
        protected virtual void StartCursor(Point location)
        {
            // Converts the press to canvas fractions with Y upward: canvas (5, 5, 190, 90) and
            // press (100, 20) give x 0.5 and y ≈ 0.833. A hovered cursor that is enabled, with Alt
            // not held, jumps to the press. Any hovered cursor or point arms mouse dragging and
            // keyboard control; with nothing hovered, all cursor state is cleared.
            float xPercentage = 0,
                yPercentage = 0;

            xPercentage = (float)(location.X - this.canvasRect.Left) / (float)this.canvasRect.Width;
            yPercentage = 1.0f - (float)(location.Y - this.canvasRect.Top) / (float)this.canvasRect.Height;

            if (activeXCursor != null)
            {
                if (changeCursorPos(activeXCursor)) this.activeXCursor.Position = xPercentage;
                //Change to start-drag-drop
                cursorMouseActive = true;
                selectedXCursor = activeXCursor;
                cursorKeyActive = true;
            }

            if (activeYCursor != null)
            {
                if (changeCursorPos(activeYCursor)) this.activeYCursor.Position = yPercentage;
                //Change to start-drag-drop
                cursorMouseActive = true;
                selectedYCursor = activeYCursor;

                cursorKeyActive = true;
            }

            if (activeCursorPoint != null)
            {
                cursorMouseActive = true;
                cursorKeyActive = true;
            }

            if (!cursorMouseActive)
            {
                this.CancelCursor();
            }
        }

        /// <summary>
        /// Acts only when the parent is a ChartControl. Enabled cursors follow the mouse when Alt
        /// is not held; otherwise the cursor is handed to ChartControl.StartDrag, as is a hovered
        /// cursor point.
        /// </summary>
        protected virtual void MoveCursor(Point location)
        {
            if (cursorMouseActive)
            {
                ChartControl chartControl = this.Parent as ChartControl;
                if (chartControl != null)
                {
                    float xPercentage = 0,
                        yPercentage = 0;

                    xPercentage = (float)(location.X - this.canvasRect.Left) / (float)this.canvasRect.Width;
                    yPercentage = 1.0f - (float)(location.Y - this.canvasRect.Top) / (float)this.canvasRect.Height;

                    if (activeXCursor != null)
                    {
                        if (changeCursorPos(activeXCursor))
                        {
                            this.activeXCursor.Position = xPercentage;
                        }
                        else
                        {
                            //Start Drag Drop Helper
                            chartControl.StartDrag(activeXCursor);
                        }
                    }

                    if (activeYCursor != null)
                    {
                        if (changeCursorPos(activeYCursor))
                        {
                            this.activeYCursor.Position = yPercentage;
                        }
                        else
                        {
                            //Start Drag Drop Helper
                            chartControl.StartDrag(activeYCursor);
                        }
                    }

                    if (activeCursorPoint != null)
                    {
                        //Start Drag Drop Helper
                        chartControl.StartDrag(activeCursorPoint);
                    }
                }
            }
        }

        /// <summary>
        /// True for an enabled cursor while Alt is not held, so Alt turns a cursor drag into a
        /// StartDrag hand-off.
        /// </summary>
        protected virtual bool changeCursorPos(Cursor cursor)
        {
            return (cursor.Enabled & (!((Control.ModifierKeys & Keys.Alt) == Keys.Alt)));
        }

        /// <summary>
        /// Forgets every hovered and selected cursor and ends both mouse dragging and keyboard
        /// control.
        /// </summary>
        protected virtual void CancelCursor()
        {
            activeXCursor = null;
            activeYCursor = null;
            activeCursorPoint = null;
            selectedXCursor = null;
            selectedYCursor = null;
            this.cursorMouseActive = false;
            this.cursorKeyActive = false;
        }

        /// <summary>
        /// Disables cursor moving with mouse, enables with key
        /// </summary>
        protected virtual void EndMouseCursor()
        {
            //Activate next drag
            cursorMouseActive = false;
        }

        /// <summary>
        /// With keyboard control active, Left/Right step the selected x cursor (Right +1) and
        /// Up/Down the selected y cursor (Up +1); IsKeyDown is true only during Move. Left/Right go
        /// to the hovered cursor point only when no x cursor is selected. Escape clears all cursor
        /// state; other keys are ignored.
        /// </summary>
        private void MoveCursorbyKey(KeyEventArgs e)
        {
            if (cursorKeyActive)
            {
                //Cursor point keymove
                if (selectedXCursor != null && (e.KeyCode == Keys.Left | e.KeyCode == Keys.Right))
                {
                    selectedXCursor.IsKeyDown = true;
                    selectedXCursor.Move((e.KeyCode == Keys.Right ? 1 : -1));
                    selectedXCursor.IsKeyDown = false;
                }
                else if (selectedYCursor != null && ((e.KeyCode == Keys.Up | e.KeyCode == Keys.Down)))
                {
                    selectedYCursor.IsKeyDown = true;
                    selectedYCursor.Move((e.KeyCode == Keys.Up ? 1 : -1));
                    selectedYCursor.IsKeyDown = false;
                }
                else if (activeCursorPoint != null && (e.KeyCode == Keys.Left | e.KeyCode == Keys.Right))
                {
                    activeCursorPoint.InvokeMove(e);
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    this.CancelCursor();
                }
            }
        }
        #endregion

        #region ToolTip
        /// <summary>
        /// Display time in milliseconds for the axis-value tooltip; the data-point tooltip uses a
        /// fixed 5000.
        /// </summary>
        public int ToolTipDuration
        {
            get
            {
                return _toolTipDuration;
            }
            set
            {
                _toolTipDuration = value;
            }
        }

        private int _toolTipDuration = 5000;

        //ChartMouse
        private void ShowToolTip(Point location)
        {
            // Moves the tip 16 pixels left and up by one status-font line per text line plus 18
            // pixels, so it sits above the pointer. With one x axis and one y axis, lines is 6, so
            // with a 15-pixel font the tip goes up by 108.
            ClearToolTip();
            int lines = 0;
            string text = PrepareToolTip(location, out lines);

            // Calculating the Margin of the location, because toolTip adds it on point.
            int width = 16;
            int height = (System.Drawing.SystemFonts.StatusFont.Height * lines) + 18;

            toolTip1.Show(text, this, location.X - width, location.Y - height, this.ToolTipDuration);
        }

        /// <summary>
        /// Axis values at a client point, formatted G4. Linear X is LabelRange.Min + Difference *
        /// (x - left) / width: range 0..10, left 5, width 190, x 100 gives 5. Y is measured from
        /// the top, Max minus the fraction. Logarithmic axes raise 10 to the value interpolated in
        /// DisplayRange. lines starts at 1, so one x and one y axis give 6 for 5 text lines.
        /// </summary>
        protected string PrepareToolTip(Point location, out int lines)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            lines = 1; // 1 for message

            sb.AppendLine(Properties.Resource1.ChartCanvasBase_PrepareToolTip_X_Axes_);
            lines++;
            foreach (Axis cx in parentChart.XAxes)
            {
                if (!cx.Logarithmic)
                {
                    double val = cx.LabelRange.Min.ExplicitDouble + (cx.LabelRange.Difference * (((long)location.X - this.canvasRect.Left)) / this.canvasRect.Width);
                    sb.AppendLine(val.ToString("G4"));
                }
                else
                {
                    double val = Math.Pow(10, cx.DisplayRange.Min.ExplicitDouble + (cx.DisplayRange.Difference * (((long)location.X - this.canvasRect.Left)) / this.canvasRect.Width));
                    sb.AppendLine(val.ToString("G4"));
                }
                lines++;
            }

            sb.AppendLine("");
            lines++;
            sb.AppendLine(Properties.Resource1.ChartCanvasBase_PrepareToolTip_Y_Axes_);
            lines++;
            foreach (Axis cy in parentChart.YAxes)
            {
                if (!cy.Logarithmic)
                {
                    double val = cy.LabelRange.Max.ExplicitDouble - (cy.LabelRange.Difference * (((long)location.Y - this.canvasRect.Top)) / this.canvasRect.Height);
                    sb.AppendLine(val.ToString("G4"));
                }
                else
                {

                    double position = ((double)location.Y - (double)this.canvasRect.Top) / (double)this.canvasRect.Height;
                    double tempVal = (cy.DisplayRange.Max.ExplicitDouble) - (cy.DisplayRange.Difference * position);

                    double val = Math.Pow(10, tempVal);

                    sb.AppendLine(val.ToString("G4"));
                }
                lines++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Hides and disposes the current tip and builds a new balloon tip in system info colors,
        /// with animation and fading off. Any tip still showing disappears because its instance is
        /// gone.
        /// </summary>
        public void ClearToolTip()
        {
            if (toolTip1 != null)
            {
                toolTip1.Hide(this);
                toolTip1.Dispose();
            }
            toolTip1 = new ToolTip();
            toolTip1.BackColor = SystemColors.Info;
            toolTip1.ForeColor = SystemColors.InfoText;
            toolTip1.UseAnimation = false;
            toolTip1.IsBalloon = true;
            toolTip1.UseFading = false;
        }

        /// <summary>
        /// Shows the GraphMouse position as text in a Tooltip.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="displayText"></param>
        private void ShowToolTip(Point location, string displayText)
        {
            ClearToolTip();
            // Splitting on CRLF or LF counts lines, so "a\nb" gives 2; the same upward offset as
            // the other overload is then applied, with a fixed 5000 ms timeout.
            int lines = displayText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None).Length;

            // Calculating the Margin of the location, because toolTip adds it on point.
            int width = 16;
            int height = (System.Drawing.SystemFonts.StatusFont.Height * lines) + 18;

            int x = location.X - width;
            int y = location.Y - height;
            ShowToolTipBubble(displayText, x, y, 5000);
        }

        /// <summary>
        /// Uses the current tooltip instance directly, without the ClearToolTip reset the private
        /// overloads perform.
        /// </summary>
        protected void ShowToolTipBubble(string displayText, int x, int y, int timeoutMs)
        {
            toolTip1.Show(displayText, this, x, y, timeoutMs);
        }
        #endregion

        #region Graph Selection
        /// <summary>
        /// Keyboard selection indices for Select mode; a negative end index means only a start
        /// point is set.
        /// </summary>
        int selectionStartIdx;
        int selectionEndIdx;

        public event EventHandler<BeginSelectionEventArgs> BeginSelect;
        /// <summary>
        /// Finds the first selectable graph with a point under the mouse and raises BeginSelect for
        /// it. If a subscriber sets ModifyPoint, that single point is selected, ModifyPoint becomes
        /// the selected graph and modification starts at the press. With no hit anywhere, every
        /// graph's selection is cleared to (-1, -1). The point goes by reference, so a change made
        /// by one graph's HitPoint is seen by the next.
        /// </summary>
        private void SelectGraphRangeBegin(Point point)
        {
            int selectedPosition = -1;

            foreach (var graph in parentChart.Graphs)
            {
                if (graph.Selectable)
                {
                    selectedPosition = graph.HitPoint(ref point, false);
                    if (selectedPosition >= 0)
                    {
                        BeginSelectionEventArgs e = new BeginSelectionEventArgs(graph, selectedPosition);
                        if (BeginSelect != null) BeginSelect(this, e);

                        //Switch to Modify
                        if (e.ModifyPoint != null)
                        {
                            graph.SelectRange(selectedPosition, selectedPosition);
                            this.SelectedGraph = e.ModifyPoint;
                            SetModifying(point);
                        }

                        break;
                    }
                }
            }

            if (selectedPosition < 0)
            {
                foreach (var graph in parentChart.Graphs)
                {
                    graph.SelectRange(-1, -1);
                }
            }
        }

        /// <summary>
        /// Keyboard editing in Select mode. Escape drops the selected graph. Return selects all of
        /// the first graph when none is selected, or fixes or swaps the ends. PageUp and PageDown
        /// cycle through the graphs, selecting each one's full range. Left/Right move the end
        /// index, or the start index when no end is set, by one point; other keys do nothing.
        /// </summary>
        private void MoveSelectionRange(KeyEventArgs e)
        {
            bool rightTemp = false;

            if (e.KeyCode == Keys.Escape)
            {
                this.SelectedGraph = null;
                return;
            }
            else if (e.KeyCode == Keys.Return)
            {
                if (selectedGraph != null)
                {
                    if (selectionStartIdx >= 0)
                    {
                        if (selectionEndIdx < 0)
                        {
                            selectionEndIdx = selectionStartIdx;
                            selectedGraph.SelectRange(selectionStartIdx, selectionEndIdx);
                        }
                        else
                        {
                            // With both ends set, Return swaps them, so later arrow keys move the
                            // other end. Start 3 and end 8 become start 8 and end 3; the graph is
                            // not updated until the next arrow key.
                            int temp = selectionEndIdx;
                            selectionEndIdx = selectionStartIdx;
                            selectionStartIdx = temp;
                        }
                    }
                }
                else if (parentChart.Graphs.Count > 0)
                {
                    // A graph of 50 points selects 0..49; an empty graph gives an end of -1, which
                    // the arrow keys treat as no end set.
                    SelectedGraph = parentChart.Graphs[0];
                    selectionStartIdx = 0;
                    selectionEndIdx = selectedGraph.Count - 1;
                    selectedGraph.SelectRange(selectionStartIdx, selectionEndIdx);
                }
                return;
            }
            else if (e.KeyCode == Keys.PageUp)
            {
                if (parentChart.Graphs.Count > 0)
                {
                    if (selectedGraph == null)
                    {
                        SelectedGraph = parentChart.Graphs[0];
                    }
                    else
                    {
                        selectedGraph.SelectRange(-1, -1);
                        // PageUp goes forward and wraps from the last graph to the first: with
                        // three graphs, 2 goes to 0 and 0 goes to 1.
                        if (selectedGraph == parentChart.Graphs[parentChart.Graphs.Count - 1])
                        {
                            SelectedGraph = parentChart.Graphs[0];
                        }
                        else
                        {
                            // Stops before the last graph, which the wrap above already handles.
                            for (int count = 0; count < parentChart.Graphs.Count - 1; ++count)
                            {
                                if (selectedGraph == parentChart.Graphs[count])
                                {
                                    SelectedGraph = parentChart.Graphs[count + 1];
                                    break;
                                }
                            }
                        }
                    }
                    selectionStartIdx = 0;
                    selectionEndIdx = selectedGraph.Count - 1;
                    selectedGraph.SelectRange(selectionStartIdx, selectionEndIdx);
                }
            }
            else if (e.KeyCode == Keys.PageDown)
            {
                if (parentChart.Graphs.Count > 0)
                {
                    if (selectedGraph == null)
                    {
                        SelectedGraph = parentChart.Graphs[0];
                    }
                    else
                    {
                        selectedGraph.SelectRange(-1, -1);
                        if (selectedGraph == parentChart.Graphs[0])
                        {
                            SelectedGraph = parentChart.Graphs[parentChart.Graphs.Count - 1];
                        }
                        else
                        {
                            for (int count = 1; count < parentChart.Graphs.Count; ++count)
                            {
                                if (selectedGraph == parentChart.Graphs[count])
                                {
                                    SelectedGraph = parentChart.Graphs[count - 1];
                                    break;
                                }
                            }
                        }
                    }
                    selectionStartIdx = 0;
                    selectionEndIdx = selectedGraph.Count - 1;
                    selectedGraph.SelectRange(selectionStartIdx, selectionEndIdx);
                }
                return;
            }

            if (e.KeyCode == Keys.Right)
                rightTemp = true;
            else if (e.KeyCode != Keys.Left)
                return;

            if (selectedGraph != null)
            {
                if (selectionEndIdx >= 0)
                {
                    // Clamped to the graph's points: with Count 10, Right from 9 stays at 9 and
                    // Left from 0 stays at 0.
                    selectionEndIdx = selectionEndIdx + (rightTemp ? 1 : -1);
                    if (selectionEndIdx < 0)
                        selectionEndIdx = 0;
                    if (selectionEndIdx >= selectedGraph.Count)
                        selectionEndIdx = selectedGraph.Count - 1;
                    selectedGraph.SelectRange(selectionStartIdx, selectionEndIdx);
                }
                else if (selectionStartIdx >= 0)
                {
                    selectionStartIdx = selectionStartIdx + (rightTemp ? 1 : -1);
                    if (selectionStartIdx < 0)
                        selectionStartIdx = 0;
                    if (selectionStartIdx >= selectedGraph.Count)
                        selectionStartIdx = selectedGraph.Count - 1;
                    selectedGraph.SelectRange(selectionStartIdx, selectionStartIdx);
                }
            }
        }
        #endregion

        #region Transformation
        /// <summary>
        /// Press and latest positions in client pixels, the index of the point hit, the graph being
        /// transformed, the axis values at the press, and whether a transformation is running.
        /// </summary>
        Point startTransformationPosition;
        Point lastTransformationPosition;
        int transformationSelectionIdx;
        IGraph transformGraph;
        double transformationStartX;
        double transformationStartY;
        bool transforming;

        public event EventHandler<TransformMouseEventArgs> StartTransform;

        public event EventHandler<TransformMouseEventArgs> MoveTransform;

        public event EventHandler<TransformMouseEventArgs> StopTransform;

        public event EventHandler<TransformMouseEventArgs> ApplyTransform;

        /// <summary>
        /// Hit-tests graphs from last to first, accepting a hit only on a graph with a selection
        /// starting at index 0 or above. If another graph is already being transformed, that
        /// transformation is applied and the press is consumed. With no hit, any pending
        /// transformation is applied and all selections cleared. On a hit, the start is recorded
        /// and StartTransform raised; a veto resets the state.
        /// </summary>
        private void StartTransformation(Point location)
        {
            int selectedPosition = -1;

            for (int idx = parentChart.Graphs.Count - 1; idx >= 0; idx--)
            {
                IGraph graph = parentChart.Graphs[idx];
                selectedPosition = graph.HitPoint(ref location, false);


                if (selectedPosition >= 0)
                {
                    // A point hit on a graph without a selection is skipped by resetting the index
                    // and trying the next graph.
                    if (graph.SelectedRange == null || graph.SelectedRange.Min < 0)
                    {
                        selectedPosition = -1;
                        continue;
                    }
                    else
                    {
                        if (this.transformGraph != null && this.transformGraph != graph)
                        {
                            //Open changes of Transaction?, should not happen
                            ApplyTransformation(false);
                            return;
                        }
                        this.transformationSelectionIdx = selectedPosition;
                        this.transformGraph = graph;

                        break;
                    }
                }
            }

            if (selectedPosition < 0)
            {
                this.ApplyTransformation(false);
                foreach (var graph in parentChart.Graphs)
                {
                    graph.SelectRange(-1, -1);
                }
            }
            else
            {
                #region Save old startGrid/Range
                this.startTransformationPosition = location;
                this.lastTransformationPosition = location;

                #region Calculate Start Values
                Axis xAxis = transformGraph.XAxis;
                Axis yAxis = transformGraph.YAxis;

                // Start values use the client rectangle, not the canvas: X = DisplayRange.Min +
                // Difference * x / width and Y = Max - Difference * y / height. Range 0..100 over
                // 200 pixels with x 50 gives 25.
                transformationStartX = xAxis.DisplayRange.Min.ExplicitDouble + (xAxis.DisplayRange.Difference * (((long)location.X - this.ClientRectangle.Left)) / this.ClientRectangle.Width);
                transformationStartY = yAxis.DisplayRange.Max.ExplicitDouble - (yAxis.DisplayRange.Difference * (((long)location.Y - this.ClientRectangle.Top)) / this.ClientRectangle.Height);
                #endregion

                if (StartTransform != null)
                {
                    // The flag is set only when StartTransform has subscribers, so without any,
                    // moves and releases never see a running transformation, though transformGraph
                    // stays set.
                    transforming = true;
                    TransformMouseEventArgs cmea = new TransformMouseEventArgs(transformGraph, this.transformationSelectionIdx, location, transformationStartX, transformationStartY);
                    StartTransform(this, cmea);
                    if (cmea.Cancel)
                    {
                        ApplyTransformation(true);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Offsets are measured from the press, not from the last move, and converted to axis units
        /// over the client size. Y is negated because screen Y grows downward: a range of 10 over
        /// 200 pixels moved 20 pixels down gives -1. A MoveTransform cancel ends the transformation
        /// as cancelled.
        /// </summary>
        private void PerformTransformation(Point location)
        {
            if (transformGraph == null) return;
            if (location == startTransformationPosition) return;

            #region Calculate position

            int moveX = location.X - startTransformationPosition.X;
            int moveY = location.Y - startTransformationPosition.Y;

            lastTransformationPosition = location;

            //Calculate new Display Values
            Axis xAxis = transformGraph.XAxis;
            Axis yAxis = transformGraph.YAxis;

            double moveValueX = xAxis.DisplayRange.Difference * (long)(moveX) / this.ClientRectangle.Width;
            double moveValueY = -(yAxis.DisplayRange.Difference * (long)(moveY)) / this.ClientRectangle.Height;

            #endregion

            if (this.MoveTransform != null)
            {
                TransformMouseEventArgs cmea = new TransformMouseEventArgs(transformGraph, this.transformationSelectionIdx, startTransformationPosition, transformationStartX, transformationStartY, location, moveValueX, moveValueY);
                this.MoveTransform(this, cmea);
                if (cmea.Cancel)
                {
                    EndTransform(true);
                }
            }
        }

        /// <summary>
        /// Reports to StopTransform with the cancel flag and clears the running flag. Only a cancel
        /// resets the graph and start values; after a normal release they remain for a
        /// ContinueTransform or for the next StartTransformation to apply.
        /// </summary>
        private void EndTransform(bool canceled)
        {
            //General Section
            if (StopTransform != null)
            {
                TransformMouseEventArgs cmea = new TransformMouseEventArgs(transformGraph, this.transformationSelectionIdx, startTransformationPosition, transformationStartX, transformationStartY);
                cmea.Cancel = canceled;
                StopTransform(this, cmea);
            }
            transforming = false;

            if (canceled)
            {
                this.ApplyTransformation(true);
            }
        }

        /// <summary>
        /// Raises ApplyTransform, where Cancel true means discard, then resets every transform
        /// field, with the point index at -1.
        /// </summary>
        private void ApplyTransformation(bool canceled)
        {
            if (ApplyTransform != null)
            {
                //ValueChnaged is true
                TransformMouseEventArgs cmea = new TransformMouseEventArgs(transformGraph, this.transformationSelectionIdx, startTransformationPosition, transformationStartX, transformationStartY);
                cmea.Cancel = canceled;
                ApplyTransform(this, cmea);
            }

            this.startTransformationPosition = Point.Empty;
            this.lastTransformationPosition = Point.Empty;
            this.transformationSelectionIdx = -1;
            transformGraph = null;
            transformationStartX = transformationStartY = 0;
            transforming = false;
        }
        #endregion

        #region AddItemsToContextMenu
        public event EventHandler AddItemsToContextMenu;

        /// <summary>
        /// Subscribers receive the same list that OnMouseDown then turns into menu entries,
        /// together with the hit point's symbol, time and scaled values.
        /// </summary>
        protected virtual void OnAddItemsToContextMenu(List<IContextMenuItem> list, string symbolName, long time, float xValue, float yValue)
        {
            ContextMenuEventArgs contextMenuEvt = new DataContextMenuEventArgs(list, symbolName, time, xValue, yValue);
            if (AddItemsToContextMenu != null) AddItemsToContextMenu(this, contextMenuEvt);
        }
        #endregion

        #region ScaleWheel
        /// <summary>
        /// Open wheel scaling session: from the first notch until the 250 ms timer expires, a
        /// subscriber cancels, a right press arrives or the mode changes.
        /// </summary>
        bool wheelMouseActive;

        public event EventHandler<ScaleEventArgs> ScaleWheelStarts;

        public event EventHandler<ScaleEventArgs> ScaleWheelScaling;

        public event EventHandler<ScaleEventArgs> ScaleWheelEnds;

        /// <summary>
        /// Protected raisers for derived canvases; the wheel code in this class raises these events
        /// directly.
        /// </summary>
        protected void RaiseScaleWheelStarts()
        {
            if (ScaleWheelStarts != null)
                ScaleWheelStarts(this, ScaleEventArgs.Empty);
        }

        protected void RaiseScaleWheelScaling(ScaleEventArgs args)
        {
            if (ScaleWheelScaling != null)
                ScaleWheelScaling(this, args);
        }
        protected void RaiseScaleWheelEnds(ScaleEventArgs args)
        {
            if (ScaleWheelEnds != null)
                ScaleWheelEnds(this, args);
        }

        /// <summary>
        /// A session opens only if the default or the current mode is a zoom or panning variant;
        /// otherwise wheelMouseActive stays false and ScalingScaleWheel ignores the notch. So with
        /// a Cursor or ToolTip default, the wheel scales only while the current mode is a zoom or
        /// pan mode.
        /// </summary>
        void StartScaleWheel(System.Windows.Forms.MouseEventArgs e)
        {
            if (DefaultMouseMode == MouseMode.Zoom ||
                DefaultMouseMode == MouseMode.ZoomVerticalOnly ||
                DefaultMouseMode == MouseMode.Panning ||
                DefaultMouseMode == MouseMode.PanningVerticalOnly ||
                DefaultMouseMode == MouseMode.ZoomHorizontalOnly ||
                DefaultMouseMode == MouseMode.PanningHorizontalOnly)
            {
                wheelMouseActive = true;
                if (ScaleWheelStarts != null)
                {
                    ScaleWheelStarts(this, ScaleEventArgs.Empty);
                }
            }
            else if (mouseMode == MouseMode.Zoom ||
                     mouseMode == MouseMode.ZoomVerticalOnly ||
                     mouseMode == MouseMode.Panning ||
                     mouseMode == MouseMode.PanningVerticalOnly ||
                     mouseMode == MouseMode.ZoomHorizontalOnly ||
                     mouseMode == MouseMode.PanningHorizontalOnly)
            {
                wheelMouseActive = true;
                if (ScaleWheelStarts != null)
                {
                    ScaleWheelStarts(this, ScaleEventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Stops the timer, then converts the pointer into fractions measured from the margin, with
        /// Y from the top: margin 5, canvas width 190 and X 100 give 0.5. Direction is +1 for a
        /// positive delta and -1 otherwise. After subscribers scale, the parent control is
        /// refreshed and the one-shot timer re-armed, so the session ends 250 ms after the last
        /// notch.
        /// </summary>
        void ScalingScaleWheel(int delta, Point point)
        {
            if (this.wheelMouseActive)
            {
                scaleWheelTimer.Change(-1, -1);

                double xOffPer = (double)(point.X - this.Margin.Left) / (double)this.canvasRect.Width;
                double yOffPer = (double)(point.Y - this.Margin.Top) / (double)this.canvasRect.Height;
                int deltaDir = (delta > 0) ? 1 : -1;
                if (ScaleWheelScaling != null)
                {
                    ScaleEventArgs args = new ScaleEventArgs(xOffPer, yOffPer, deltaDir);
                    ScaleWheelScaling(this, args);
                    if (args.Cancel)
                    {
                        this.EndScaleWheel(true);
                        return;
                    }
                }

                this.parentChart.ParentControl.Refresh();
                scaleWheelTimer.Change(250, -1);
            }
        }

        /// <summary>
        /// Does nothing if no session is open; otherwise disarms the timer and reports whether the
        /// session was cancelled.
        /// </summary>
        void EndScaleWheel(bool cancel)
        {
            if (wheelMouseActive)
            {
                scaleWheelTimer.Change(-1, -1);
                this.wheelMouseActive = false;
                if (ScaleWheelEnds != null)
                {
                    ScaleWheelEnds(this, new ScaleEventArgs(cancel));
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; Invoke blocks until EndScaleWheel has run on the UI
        /// thread. A tick arriving after the session already ended finds the flag cleared and does
        /// nothing.
        /// </summary>
        void scaleWheelTimer_Tick(object obj)
        {
            this.Invoke(new MethodInvoker(() => { this.EndScaleWheel(false); }));
        }
        #endregion
        #endregion

        #region MouseWheel

        /// <summary>
        /// When false, wheel input is ignored entirely, including base handling and the MouseWheel
        /// event.
        /// </summary>
        public bool EnableMouseWheel = true;

        /// <summary>
        /// MouseWheel event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!EnableMouseWheel) return;
            try
            {
                base.OnMouseWheel(e);
                // Positions outside the client area are ignored.
                if (e.X < 0 || e.X > this.ClientRectangle.Width || e.Y < 0 || e.Y > this.ClientRectangle.Height) return;

                // The wheel is ignored while a pan, zoom, modify selection or cursor drag is
                // running; the switch tests the default mode, not the current one.
                if (!panningStarted && !zoomStarted && !modifySelectionStarted && !this.cursorMouseActive)
                {
                    switch (this.defaultMouseMode)
                    {
                        case MouseMode.Panning:
                        case MouseMode.PanningHorizontalOnly:
                        case MouseMode.PanningVerticalOnly:
                        case MouseMode.Zoom:
                        case MouseMode.ZoomHorizontalOnly:
                        case MouseMode.ZoomVerticalOnly:
                        case MouseMode.Cursor:
                            if (!wheelMouseActive) StartScaleWheel(e);
                            ScalingScaleWheel(e.Delta, e.Location);
                            break;
                        case MouseMode.ToolTip:
                            if (!wheelMouseActive) StartScaleWheel(e);
                            ScalingScaleWheel(e.Delta, e.Location);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception eX)
            {
                ChartingBase.ChartingBaseModule.ChartingBaseTrace.TraceError(eX);
            }
        }
        #endregion

        /// <summary>
        /// In Cursor or None mode, the click goes to the hovered cursors with coordinates shifted
        /// by Bounds, into the parent's space, and to the selected graph. base.OnMouseClick runs
        /// only when the click is not handled. A selected graph always counts as handling it; for
        /// cursors the y cursor's result replaces the x cursor's, and the cursor point's result is
        /// not used.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            bool mouseClickHandled = false;
            if (MouseMode == MouseMode.Cursor || (MouseMode == MouseMode.None))
            {
                MouseEventArgs cMouseEvent = new MouseEventArgs(e.Button, e.Clicks, e.X + Bounds.X, e.Y + Bounds.Y, e.Delta);

                //Cursors and CursorPoints
                if (activeXCursor != null)
                    mouseClickHandled = activeXCursor.RaiseMouseClick(cMouseEvent);
                if (activeYCursor != null)
                    mouseClickHandled = activeYCursor.RaiseMouseClick(cMouseEvent);
                if (activeCursorPoint != null)
                    activeCursorPoint.RaiseMouseClick(cMouseEvent);

                //Graphs
                if (this.selectedGraph != null)
                {
                    this.selectedGraph.RaiseMouseClick();
                    mouseClickHandled = true;
                }
            }

            if (!mouseClickHandled) base.OnMouseClick(e);
        }

        /// <summary>
        /// Allows to intercept the keyboard events.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns>true</returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys are declared input keys so they reach OnKeyDown instead of moving focus.
            // Combinations such as Shift+Left do not equal these values and go to the base test.
            if (keyData == Keys.Up)
            {
                return true;
            }

            if (keyData == Keys.Down)
            {
                return true;
            }

            if (keyData == Keys.Left)
            {
                return true;
            }

            if (keyData == Keys.Right)
            {
                return true;
            }

            return base.IsInputKey(keyData);
        }
        /// <summary>
        /// KeyDown event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Keyboard cursor control takes priority over the mode. Otherwise Cursor mode
                // moves cursors, Select mode edits the selection and other modes ignore keys.
                // base.OnKeyDown runs afterwards, so KeyDown subscribers see the key after the
                // canvas has reacted.
                if (cursorKeyActive)
                {
                    MoveCursorbyKey(e);
                }
                else
                {
                    switch (mouseMode)
                    {
                        case MouseMode.None:
                        case MouseMode.Panning:
                        case MouseMode.PanningHorizontalOnly:
                        case MouseMode.PanningVerticalOnly:
                        case MouseMode.Zoom:
                        case MouseMode.ZoomHorizontalOnly:
                        case MouseMode.ZoomVerticalOnly:
                            break;
                        case MouseMode.Cursor:
                            MoveCursorbyKey(e);
                            break;
                        case MouseMode.Select:
                            MoveSelectionRange(e);
                            break;
                        case MouseMode.Transform:
                            break;
                        case MouseMode.Modify:
                            break;
                        default:
                            break;
                    }
                }
                base.OnKeyDown(e);
            }
            catch (Exception eX)
            {
                ChartingBase.ChartingBaseModule.ChartingBaseTrace.TraceError(eX);
            }
        }

        /// <summary>
        /// Set the Zoom of chart.
        /// </summary>
        /// <param name="rect">Rectangle to display.</param>
        protected abstract void SetZoom(Rectangle rect);

        /// <summary>
        /// Shows the current pan offset in pixels; called with (0, 0) when a pan is cancelled or
        /// ends.
        /// </summary>
        protected abstract void SetPanning(int x, int y, bool redraw);

        /// <summary>
        /// Receives the modify selection band, or an empty rectangle when that selection ends or is
        /// cancelled.
        /// </summary>
        protected abstract void SetSelectionRectangle(Rectangle rect);

        /// <summary>
        /// Applies an overview rectangle in client pixels without touching the stored fractions;
        /// the resize path and the fraction-based SetRectangle call it directly.
        /// </summary>
        protected abstract void SetRectangleInternal(Rectangle rect, bool force = false);
        /// <summary>
        /// Current overview rectangle in client pixels, read at press, hover and release.
        /// </summary>
        protected abstract Rectangle GetOverviewRectangle();

        #region Add/Remove/Bring...

        /// <summary>
        /// Add a new series to the chart.
        /// </summary>
        /// <param name="type">Series type to be added.</param>
        /// <returns>The added series.</returns>
        public virtual ISeries AddSeries(SeriesTypes type)
        {
            // The base canvas creates no series; derived canvases override this.
            return null;
        }

        /// <summary>
        /// insert a new series to the chart.
        /// </summary>
        /// <param name="type">Series type to be added.</param>
        /// <returns>The added series.</returns>
        public virtual ISeries InsertSeries(SeriesTypes type)
        {
            return null;
        }

        public virtual void RemoveSeries(ISeries series)
        {

        }

        /// <summary>
        /// Brings a cursor to front.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        public void BringCursorToFront(ICursor cursor)
        {
            // Dispatches on the runtime type to the line overload or the point overload; any other
            // ICursor is ignored.
            Cursor c = cursor as Cursor;
            if (c != null)
            {
                this.BringCursorToFront(c);
                return;
            }
            CursorPoint cp = cursor as CursorPoint;
            if (cp != null)
            {
                this.BringCursorToFront(cp);
                return;
            }
        }

        /// <summary>
        /// Brings a cursor to back.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        public void BringCursorToBack(ICursor cursor)
        {
            Cursor c = cursor as Cursor;
            if (c != null)
            {
                this.BringCursorToBack(c);
                return;
            }

            CursorPoint cp = cursor as CursorPoint;
            if (cp != null)
            {
                this.BringCursorToBack(cp);
                return;
            }
        }

        /// <summary>
        /// Brings a cursor point to front.
        /// </summary>
        /// <param name="cursor">The cursor point.</param>
        protected void BringCursorToFront(CursorPoint cursorPoint)
        {
            // A cursor point is brought forward by bringing each of its chart elements forward
            // through the public abstract overload.
            foreach (var item in cursorPoint.CursorPoints)
            {
                this.BringCursorToFront(item);
            }
        }

        /// <summary>
        /// Brings a cursor point to back.
        /// </summary>
        /// <param name="cursor">The cursor point.</param>
        protected void BringCursorToBack(CursorPoint cursorPoint)
        {
            foreach (var item in cursorPoint.CursorPoints)
            {
                this.BringCursorToBack(item);
            }
        }
        #endregion

        #region ToBitmap
        /// <summary>
        /// returns a bitmap of the ChartCanvas with a given DPI
        /// </summary>
        /// <param name="xDpi"></param>
        /// <param name="yDpi"></param>
        /// <returns></returns>
        public virtual Bitmap ToBitmap(double xDpi = 96, double yDpi = 96)
        {
            // The bitmap has the control's pixel size and carries the given resolution. Only the
            // rectangle passed to DrawToBitmap scales by dpi/96: 96 dpi draws at client size, and
            // 144 dpi gives 1.5 times the client width.
            Bitmap bmp = new Bitmap(Width, Height);
            bmp.SetResolution((float)xDpi, (float)yDpi);
            //may multiple dpi with xDpi adn yDpi, scaling issue
            DrawToBitmap(bmp, new Rectangle(ClientRectangle.X,
                                            ClientRectangle.Y,
                                            (int)(ClientRectangle.Width * (xDpi / 96.0)),
                                            (int)(ClientRectangle.Height * (yDpi / 96.0))));

            return bmp;
        }
        #endregion

        #region private

        /// <summary>
        /// Set by FindModifyBounds only when every graph taking part allows moving the axis; it
        /// lets SetModifyDisplayPos scroll the x range when the modify cursor leaves the view.
        /// </summary>
        bool moveAxis = false;

        #region Modification

        /// <summary>
        /// Flag for a point modification drag. Turning it on creates the edge-scroll timer, adds a
        /// vertical cursor in the selected graph's color and computes the bounds. Turning it off
        /// removes that cursor and resets all modification state.
        /// </summary>
        private bool Modifying
        {
            get { return _modifying; }
            set
            {
                if (_modifying != value)
                {
                    _modifying = value;
                    OnModifyingChanged();
                }
            }
        }

        private bool _modifying = false;

        private void OnModifyingChanged()
        {
            if (_modifying)
            {
                if (moveTimer == null)
                {
                    // System.Windows.Forms timer, ticking on the UI thread every 30 ms while the
                    // pointer is past the left or right edge; created once, reused, and released
                    // in Dispose.
                    moveTimer = new Timer();
                    moveTimer.Tick += MoveTimer_Tick;
                    moveTimer.Interval = 30;
                }

                // Uses selectedGraph.Color, so a graph must be selected when Modifying turns on.
                modifyCursor = new Cursor(CursorDirection.Vertical, selectedGraph.Color, 3f, Drawing2D.DashStyle.Solid, "");
                ParentChart.AddCursor(modifyCursor);
                FindModifyBounds();
            }
            else
            {
                ParentChart.RemoveCursor(modifyCursor);
                modifyCursor = null;
                lockPositions = null;
                lockRange = 0;
                _actualPositionX = 0;
                _displayPositionX = 0;
                leftBound = 0;
                rightBound = 0;
                liveUpdate = false;
                moveAxis = false;
            }
        }

        /// <summary>
        /// Unsnapped x value of the modification in axis units. Writes are validated against the
        /// bounds; assigning 0 is always processed, even when unchanged, so a reset still moves the
        /// cursor.
        /// </summary>
        private double actualPositionX
        {
            get { return _actualPositionX; }
            set
            {
                if (_actualPositionX != value || value == 0)
                {
                    if (OnActualPositionXValidating(value))
                    {
                        OnBeforeActualPositionXChanged();
                        _actualPositionX = value;
                        OnActualPositionXChanged();
                    }
                }
            }
        }

        private double _actualPositionX = 0.0;

        /// <summary>
        /// If the value is out of the bounderies the modifyCursor will be moved to the boundery
        /// </summary>
        /// <param name="value">move value</param>
        /// <returns>true if the value is valid</returns>
        private bool OnActualPositionXValidating(double value)
        {
            // An out-of-bounds value is redirected by assigning the bound, which re-enters the
            // setter, and the original assignment is rejected. With bounds 10..50, 57.3 floors to
            // 57 and becomes 50; 50.6 floors to 50 and is kept; 9.5 rounds up to 10 and is kept.
            if (Math.Floor(value) > rightBound)
            {
                this.actualPositionX = rightBound;
                return false;
            }
            if (Math.Ceiling(value) < leftBound)
            {
                this.actualPositionX = leftBound;
                return false;
            }
            return true;
        }

        private void OnBeforeActualPositionXChanged()
        {
        }

        /// <summary>
        /// Snaps to the nearest lock position within lockRange and draws the cursor dashed; with
        /// none in reach, the raw value is used and the line is solid. Lock positions 20 and 23
        /// with range 2 and raw 21.8 give 23. lockPositions is set only by FindModifyBounds when at
        /// least one graph takes part.
        /// </summary>
        private void OnActualPositionXChanged()
        {
            //find the lockPos
            double lockValue = actualPositionX;
            double lastDiff = double.MaxValue;
            Drawing2D.DashStyle dashStyle = Drawing2D.DashStyle.Solid;

            foreach (double pos in lockPositions)
            {
                if (actualPositionX >= (pos - lockRange) && actualPositionX <= (pos + lockRange))
                {
                    double diff = Math.Abs(actualPositionX - pos);
                    if (diff < lastDiff)
                    {
                        lockValue = pos;
                        lastDiff = diff;
                    }
                    dashStyle = Drawing2D.DashStyle.Dash;

                }
            }
            this.displayPositionX = lockValue;

            this.modifyCursor.DashStyle = dashStyle;
        }

        /// <summary>
        /// Snapped value. A change moves the modify cursor and may scroll the x axis.
        /// </summary>
        private double displayPositionX
        {
            get { return _displayPositionX; }
            set
            {
                if (_displayPositionX != value || value == 0)
                {
                    OnBeforeDisplayPositionXChanged();
                    _displayPositionX = value;
                    OnDisplayPositionXChanged();
                }
            }
        }

        private double _displayPositionX = 0.0;

        private void OnBeforeDisplayPositionXChanged()
        {
        }

        private void OnDisplayPositionXChanged()
        {
            UpdateModifyCursorPosition(this.displayPositionX);
            SetModifyDisplayPos();

        }
        #endregion

        /// <summary>
        /// startIndex is where the modification begins, from FindModifyBounds, and ModifyGraphs
        /// reports it with the display position. mouseStart is the pixel that incremental moves are
        /// measured from.
        /// </summary>
        double startIndex;
        Point mouseStart;

        /// <summary>
        /// Returns whether a graph was selected; _SetModifying does the work.
        /// </summary>
        private bool SetModifying(Point location)
        {
            if ((selectedGraph != null))
            {
                _SetModifying(location);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Graphs with no interaction toggle their own Modifying flag. Without Ctrl, and when the
        /// parent control is set, every graph in that control's charts is cleared first, so a plain
        /// click turns the clicked graph on while Ctrl toggles it within the set.
        /// </summary>
        private void _SetModifying(Point location)
        {
            if (SelectedGraph.Interaction == Interactions.None)
            {
                if (!((Control.ModifierKeys & Keys.Control) == Keys.Control))
                {
                    if (this.ParentChart != null && this.ParentChart.ParentControl != null)
                    {
                        foreach (var graph in this.ParentChart.ParentControl.Charts.SelectMany(x => x.Graphs).Distinct())
                        {
                            graph.Modifying = false;
                        }
                    }
                }
                selectedGraph.Modifying = !selectedGraph.Modifying;
            }
            else
            {
                // ContinueTransform resumes the transformation at the last transform position.
                // Other interactions start a modify drag: Modifying must be set first, because it
                // runs FindModifyBounds, which computes startIndex and the bounds the next
                // assignment is validated against.
                if (this.selectedGraph.Interaction == Interactions.ContinueTransform)
                {
                    this.transforming = true;
                    PerformTransformation(this.lastTransformationPosition);
                }
                else
                {
                    this.Modifying = true;

                    mouseStart = location;

                    actualPositionX = startIndex;
                }
            }
        }

        //may be a graph can handle more then one bound?
        double leftBound = 0;
        /// <summary>
        /// Limits for actualPositionX in axis units; liveUpdate makes each move raise ModifyGraphs,
        /// not only the release.
        /// </summary>
        double rightBound = 0;

        bool liveUpdate = false;

        /// <summary>
        /// Snap targets, the snap distance, and the vertical cursor shown during modification.
        /// </summary>
        IEnumerable<double> lockPositions;
        double lockRange = 0;
        Cursor modifyCursor;

        /// <summary>
        /// Collects bounds from every graph that is modifying or has a selection. The start is the
        /// selected graph's own value when it is a number, else the smallest start. Each graph's
        /// bounds are shifted by the common start minus its own start and then intersected. Start
        /// 10 with A 10/0..40 and B 12/5..30 gives 3..28. Live update and axis moving need all
        /// graphs to agree.
        /// </summary>
        private void FindModifyBounds()
        {
            var list = new List<ModifyBoundsEventArgs>();

            foreach (IGraph graph in parentChart.Graphs.Where(x => x.Modifying || (x.SelectedRange != null && x.SelectedRange.Max > -1 && x.SelectedRange.Min > -1)))
            {
                ModifyBoundsEventArgs args = new ModifyBoundsEventArgs(SelectedGraph.Interaction);
                graph.RaiseFindModifyBounds(args);
                list.Add(args);
            }

            if (list.Any())
            {
                ModifyStartIndexEventArgs args = new ModifyStartIndexEventArgs();
                SelectedGraph.RaiseFindModifyStartIndex(args);

                //Keep StartIndex for key rolling 
                if(!Double.IsNaN(args.StartIndex))
                { 
                    this.startIndex = args.StartIndex;
                }
                else
                {
                    this.startIndex = list.Min(x => x.StartIndex);
                }

                this.liveUpdate = list.All(x => x.CanLiveUpdate);

                this.leftBound = list.Max(x => x.LeftBound + (this.startIndex - x.StartIndex));

                this.rightBound = list.Min(x => x.RightBound + (this.startIndex - x.StartIndex));

                this.moveAxis = list.All(x => x.CanMoveAxis);

                // Distinct is deferred, so the union is evaluated again each time
                // OnActualPositionXChanged enumerates it.
                this.lockPositions = list.SelectMany(x => x.LockPositions).Distinct();

                Axis xAxis = this.selectedGraph?.XAxis;
                // The snap distance is 1% of the x label range: 0..200 gives 2.
                if (xAxis != null)
                {
                    //right to left
                    this.lockRange = xAxis.LabelRange.Difference.ExplicitDouble / 100;
                }
            }
        }

        /// <summary>
        /// Converts an axis value to a fraction of the x label range: range 100..300 and value 250
        /// give 0.75. On a logarithmic axis the cursor is not moved.
        /// </summary>
        private void UpdateModifyCursorPosition(double position)
        {
            if (this.selectedGraph != null && modifyCursor != null)
            {
                Axis xAxis = this.selectedGraph.XAxis;
                if (!xAxis.Logarithmic)
                {
                    modifyCursor.Position = (float)((position - xAxis.LabelRange.Min.ExplicitDouble) / xAxis.LabelRange.Difference.ExplicitDouble);
                }
            }
        }

        /// <summary>
        /// may break due to the lock or zoom reset
        /// </summary>
        private void SetModifyDisplayPos()
        {
            // With axis moving allowed and the cursor outside 0..1, raises MoveXAxisRange with the
            // overshoot as a fraction of the view: 1.2 gives Forward 0.2 and -0.1 gives Backward
            // 0.1. The cursor fraction is then recomputed from the label range as it stands after
            // the handlers ran.
            if (moveAxis)
            {
                if (modifyCursor.Position > 1)
                {
                    MoveXAxisRange?.Invoke(this, new MoveAxisRangeEventArgs(modifyCursor.Position - 1, MoveAxisRangeEventArgs.MoveDirection.Forward));
                    UpdateModifyCursorPosition(this.displayPositionX);
                }
                else if (modifyCursor.Position < 0)
                {
                    MoveXAxisRange?.Invoke(this, new MoveAxisRangeEventArgs(Math.Abs(modifyCursor.Position), MoveAxisRangeEventArgs.MoveDirection.Backward));
                    UpdateModifyCursorPosition(this.displayPositionX);
                }
            }
        }

        Timer moveTimer;
        /// <summary>
        /// Steps the position while the pointer is past an edge, by one fifth of the pixel distance
        /// from the edge anchor and at least one pixel either way. With the anchor at 400, pointer
        /// 425 gives 5 pixels per tick and 402 gives 1; pixels convert to axis units through the
        /// label range over the control width.
        /// </summary>
        private void MoveTimer_Tick(object sender, EventArgs e)
        {
            Point mouseMove = this.PointToClient(Control.MousePosition);
            int pixelMove = 0;
            if (mouseMove.X > mouseStart.X)
                pixelMove = Math.Max(1, (mouseMove.X - mouseStart.X) / 5);
            else if (mouseMove.X < mouseStart.X)
                pixelMove = Math.Min(-1, (mouseMove.X - mouseStart.X) / 5);

            this.actualPositionX += (selectedGraph.XAxis.LabelRange.Difference / (long)this.Width * pixelMove);
        }

        public event EventHandler<ModifyEventArgs> ModifyGraphs;

        public event EventHandler<MoveAxisRangeEventArgs> MoveXAxisRange;

        /// <summary>
        /// Past the right or left client edge, the timer drives the movement with mouseStart at
        /// that edge. Inside, the timer stops and the position moves by the pixel delta since the
        /// last move: range 0..1000 over 500 pixels, 10 pixels right gives +20. With liveUpdate,
        /// ModifyGraphs receives the snapped position as an intermediate update.
        /// </summary>
        private void UpdateModifying(Point location)
        {
            if (this.ClientRectangle.Width < location.X)
            {
                moveTimer.Start();
                this.mouseStart = new Point(this.ClientRectangle.Width, this.ClientRectangle.Height);
            }
            else if (this.ClientRectangle.X > location.X)
            {
                moveTimer.Start();
                this.mouseStart = new Point(this.ClientRectangle.X, this.ClientRectangle.Y);
            }
            else
            {
                moveTimer.Stop();
                Point mouseMove = location;
                int pixelMove = mouseMove.X - mouseStart.X;
                this.actualPositionX += (selectedGraph.XAxis.LabelRange.Difference / (long)this.Width * pixelMove);
                this.mouseStart = location;
            }
            if (this.liveUpdate)
            {
                ModifyEventArgs mea = new ModifyEventArgs(startIndex, this.displayPositionX, this.SelectedGraph, true);
                ModifyGraphs(this, mea);
            }
        }

        /// <summary>
        /// Stops the timer, applies the last delta unless the pointer is beyond the right edge,
        /// reports the final position, then ends modification, which removes the cursor and resets
        /// state.
        /// </summary>
        private void StopModifying(Point location)
        {
            moveTimer.Stop();

            //update range if pointer is inside the window
            if (this.ClientRectangle.Width >= location.X)
            {
                Point mouseMove = location;
                int pixelMove = mouseMove.X - mouseStart.X;
                this.actualPositionX += (selectedGraph.XAxis.LabelRange.Difference / (long)this.Width * pixelMove);
            }
            ModifyEventArgs mea = new ModifyEventArgs(startIndex, this.displayPositionX, this.SelectedGraph, false);
            ModifyGraphs?.Invoke(this, mea);
            Modifying = false;
        }
        #endregion

        #region Marker
        /// <summary>
        /// True while a marker supplied by an AddMarker subscriber is being placed with the mouse.
        /// </summary>
        bool _activeAddMarker;
        Marker _mouseAddMarker;

        public event EventHandler<AddMarkerEventArgs> AddMarker;
        public event EventHandler<AddMarkerEventArgs> AddMarkerMoved;
        public event EventHandler<AddMarkerEventArgs> AddMakerEnded;

        /// <summary>
        /// Raises AddMarker with the press as canvas fractions, Y upward; a subscriber creates the
        /// marker by setting Marker, and with none set no placement begins. The new marker is then
        /// put on its axis at the press.
        /// </summary>
        public void AddMouseMarker(Point location)
        {
            double xPosition = (double)(location.X - canvasRect.Left) / (double)canvasRect.Width;
            double yPosition = 1 - (double)(location.Y - canvasRect.Top) / (double)canvasRect.Height;

            var ear = new AddMarkerEventArgs(xPosition, yPosition);
            this.AddMarker?.Invoke(this, ear);

            this._mouseAddMarker = ear.Marker;
            this._activeAddMarker = _mouseAddMarker != null;

            this.UpdateMouseMarkerPosition(location);
        }

        /// <summary>
        /// Does nothing without a marker; otherwise updates it and then raises AddMarkerMoved.
        /// </summary>
        public void MoveMouseMarker(Point location)
        {
            if (this._mouseAddMarker != null)
            {
                this.UpdateMouseMarkerPosition(location);

                AddMarkerEventArgs ear = new AddMarkerEventArgs(this._mouseAddMarker);
                this.AddMarkerMoved?.Invoke(this, ear);
            }
        }

        /// <summary>
        /// Raises AddMakerEnded even when no marker was created, with a null marker in the
        /// arguments, then clears the placement state.
        /// </summary>
        public void EndMouseMarker(Point location)
        {
            this.UpdateMouseMarkerPosition(location);

            AddMarkerEventArgs ear = new AddMarkerEventArgs(this._mouseAddMarker);
            this.AddMakerEnded?.Invoke(this, ear);

            this._mouseAddMarker = null;
            this._activeAddMarker = false;
        }


        /// <summary>
        /// A vertical marker takes the x fraction and a horizontal one the y fraction from the
        /// bottom: canvas (5, 5, 190, 90) at (100, 50) gives 0.5 either way.
        /// </summary>
        private void UpdateMouseMarkerPosition(Point location)
        {
            if (this._mouseAddMarker != null)
            {
                if (this._mouseAddMarker.Orientation == CursorDirection.Vertical)
                {
                    double xPosition = (double)(location.X - canvasRect.Left) / (double)canvasRect.Width;
                    this._mouseAddMarker.Position = xPosition;
                }
                else if (this._mouseAddMarker.Orientation == CursorDirection.Horizontal)
                {
                    double yPosition = 1 - (double)(location.Y - canvasRect.Top) / (double)canvasRect.Height;
                    this._mouseAddMarker.Position = yPosition;
                }
            }
        }

        #endregion

        #region MouseSimulation
        /// <summary>
        /// Replays a left-button drag given in the parent's coordinates. It converts to client
        /// coordinates and calls the handlers directly: a hover move so FindMouseMode picks the
        /// mode, a press, a move to the end and a release. Only the start point is checked against
        /// the bounds.
        /// </summary>
        public bool SimulateMouseMove(Point mouseDown, Point mouseUp)
        {
            if (this.isInside(mouseDown))
            {
                Point pDown = calcPosition(mouseDown);
                Point pUp = calcPosition(mouseUp);

                this.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, pDown.X, pDown.Y, 0));

                this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, pDown.X, pDown.Y, 0));

                this.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 1, pUp.X, pUp.Y, 0));

                this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, pUp.X, pUp.Y, 0));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs a hover move and OnMouseClick only; no press or release is replayed.
        /// </summary>
        public bool SimulateMouseClick(MouseButtons mouseButton, Point mousePosition)
        {
            if (this.isInside(mousePosition))
            {
                Point pMove = calcPosition(mousePosition);

                this.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, pMove.X, pMove.Y, 0));

                this.OnMouseClick(new MouseEventArgs(mouseButton, 1, pMove.X, pMove.Y, 0));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Bounds test in the parent's coordinates, inclusive on every edge: a control at (10, 10)
        /// of size 100x50 accepts (110, 60).
        /// </summary>
        private bool isInside(Point point)
        {
            if (this.Location.X <= point.X && this.Location.X + this.Size.Width >= point.X)
                if (this.Location.Y <= point.Y && this.Location.Y + this.Size.Height >= point.Y)
                    return true;
            return false;
        }


        /// <summary>
        /// Converts a point from the parent's coordinates to client coordinates by subtracting
        /// Location.
        /// </summary>
        private Point calcPosition(Point point)
        {
            return new Point(point.X - this.Location.X, point.Y - this.Location.Y);
        }
        #endregion
    }
    #endregion
}
