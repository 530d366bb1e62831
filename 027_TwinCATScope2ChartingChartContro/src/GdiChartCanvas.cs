/*
 * Draws a WinForms chart canvas with GDI+ into an off-screen buffer and keeps ordered lists of
 * series, grids, sub-grids, cursor lines and cursor points. OnPaint clears the invalidated area
 * and draws the background image. It then paints series, cursor lines and cursor points in list
 * order, so later entries cover earlier ones, and finally copies the buffer to the screen. The
 * buffer is allocated in the constructor and reallocated on every resize. The layering methods
 * only reorder the lists, and cursor lines are always touched under cursorsLock. Zoom, selection
 * and overview frames are ZoomRect objects created on demand and disposed when set to an empty
 * size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase;
using System.Runtime.CompilerServices;
using System.Linq;

namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    /// <summary>
    /// Canvas for the Winform Control
    /// </summary>
    public class GdiChartCanvas : ChartCanvasBase
    {
        //---------------------------------------------------
        // Constants
        //---------------------------------------------------
        #region  Constants
        const int MAXPIXELINCANVAS = 8388608;
        #endregion
        //-------------------------------
        // Variables
        //-------------------------------
        #region Variables
        List<SeriesBase> series = new List<SeriesBase>();
        /// <summary>
        /// Grids added through AddGrid, in creation order; Dispose disposes each of them.
        /// </summary>
        List<Grid> grids = new List<Grid>();
        /// <summary>
        /// Sub-grids added through AddSubGrid; RemoveSubGrid clears their ParentCanvas before
        /// taking them out of the list.
        /// </summary>
        List<SubGrid> subGrids = new List<SubGrid>();
        /// <summary>
        /// Brush that clears the clip area at the start of each paint; it is rebuilt from BackColor
        /// whenever the colour changes.
        /// </summary>
        Brush backBrush;
        /// <summary>
        /// Buffered-graphics context taken from BufferedGraphicsManager.Current; its MaximumBuffer
        /// is set to one pixel more than the control in each direction before every allocation.
        /// </summary>
        BufferedGraphicsContext context;
        /// <summary>
        /// Off-screen buffer that all painting goes into; OnPaint renders it to the window in one
        /// step, so the window receives a finished image.
        /// </summary>
        BufferedGraphics grafx;
        /// <summary>
        /// Zoom frame created by SetZoom for a non-empty rectangle, then disposed and set to null
        /// when an empty rectangle arrives.
        /// </summary>
        ZoomRect zoomRect;
        /// <summary>
        /// Red selection frame, handled like zoomRect but created with true as its second
        /// constructor argument, and the canvas is redrawn on every change.
        /// </summary>
        ZoomRect selectionRectangle;
        /// <summary>
        /// Overview rectangle exposed by the Rectangle property and returned by
        /// GetOverviewRectangle; it becomes null when SetRectangleInternal receives an empty
        /// rectangle.
        /// </summary>
        ZoomRect rectangle;
        /// <summary>
        /// Cursor lines in paint order, with the last one drawn on top; every access in this class
        /// takes cursorsLock.
        /// </summary>
        List<CursorLine> cursors;
        /// <summary>
        /// Cursor points in paint order, with the last one drawn on top; accessed without a lock.
        /// </summary>
        List<ChartingCursorPoint> cursorPoints;
        /// <summary>
        /// Font height in pixels cached by refreshFontHeight; it keeps its last value while Font is
        /// null.
        /// </summary>
        internal int fontHeight;
        #endregion
        //-------------------------------
        // Constructor + Destructor
        //-------------------------------
        #region Constructor + Destructor

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="parent">Parent chart</param>
        internal GdiChartCanvas(Chart parent) : base(parent)
        {
            // The brush must exist before the first paint, because OnPaint fills with it
            // unconditionally.
            this.backBrush = new SolidBrush(this.BackColor);
            this.cursors = new List<CursorLine>();
            this.cursorPoints = new List<ChartingCursorPoint>();
            // The overview rectangle object exists from the start, so Rectangle and
            // GetOverviewRectangle return it before any SetRectangleInternal call.
            this.rectangle = new ZoomRect(this, false);
            // Buffers are set up here because OnPaint uses grafx without a null check.
            this.InitGfx();
            this.refreshFontHeight();
        }

        /// <summary>
        /// Initialises the chart for GDI+ Drawing
        /// </summary>
        private void InitGfx()
        {
            // Any exception is swallowed, so context or grafx can stay null until a later
            // ResetGrafix succeeds.
            try
            {
                // All painting happens in WM_PAINT, and with Opaque set the framework does not
                // erase the background first; OnPaint clears the area itself with backBrush.
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                // The framework's own double buffering is off because this control paints through
                // its own BufferedGraphics.
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
                this.SetStyle(ControlStyles.Opaque, true);
                this.SetStyle(ControlStyles.CacheText, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                this.context = BufferedGraphicsManager.Current;
                // With the limit one pixel larger than the control, Allocate can keep a buffer of
                // the requested size in the context instead of creating a temporary one each time.
                this.context.MaximumBuffer = new Size(this.Width + 1, this.Height + 1);
                // The buffer covers the whole control at its current size, starting at the origin.
                this.grafx = this.context.Allocate(this.CreateGraphics(), new Rectangle(0, 0, this.Width, this.Height));
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// reset grafix context
        /// </summary>
        private void ResetGrafix()
        {
            // Runs on every resize; any exception is swallowed, and if Allocate fails grafx stays
            // null.
            try
            {
                // The limit follows the new control size before allocating, as in InitGfx.
                this.context.MaximumBuffer = new Size(this.Width + 1, this.Height + 1);
                if (this.grafx != null)
                {
                    // The old buffer matches the old size, so it is released before the new one is
                    // allocated.
                    this.grafx.Dispose();
                    this.grafx = null;
                }
                this.grafx = this.context.Allocate(this.CreateGraphics(), new Rectangle(0, 0, this.Width, this.Height));
                
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// Dispose Method
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only when disposing is true; the base dispose runs in
            // both cases.
            if (disposing)
            {
                // Clean up Gfx
                if (this.grafx != null) this.grafx.Dispose();
                if (this.context != null)
                    this.context.Invalidate();
                if (this.backBrush != null)
                    this.backBrush.Dispose();
                // Takes the same lock used by painting and by cursor add and remove, so no cursor
                // line is disposed while another of those operations holds the lock.
                lock (this.cursorsLock)
                {
                    if (this.cursors != null)
                    {
                        foreach (CursorLine line in this.cursors)
                        {
                            line.Dispose();
                        }
                    }
                }
                if (this.grids != null)
                    foreach (Grid grid in this.grids)
                    {
                        grid.Dispose();
                    }
                if (this.series != null)
                {
                    // Series are taken from the front one at a time and removed before they are
                    // disposed, which leaves the list empty.
                    while (this.series.Count > 0)
                    {
                        SeriesBase series = this.series[0];
                        this.series.Remove(series);
                        series.Dispose();
                    }
                }
                if (this.zoomRect != null) this.zoomRect.Dispose();
                if (this.selectionRectangle != null) this.selectionRectangle.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        //---------------------------------------------
        // High Level methods
        //---------------------------------------------
        #region High Level methods
       
       
    
        #endregion
        //--------------------------------
        // properties
        //--------------------------------
        #region Properties
        /// <summary>
        /// High Level Zoom Rectangle
        /// </summary>
        public ZoomRect Rectangle
        {
            get
            {
                return this.rectangle;
            }
            set
            {
                // Only a value that differs from the stored one is assigned, and only then is
                // RectangleChanged raised; assigning null is allowed.
                if (this.rectangle != value)
                {
                    this.rectangle = value;
                    this.OnRectangleChanged();
                }
            }
        }

        #endregion
        //---------------------------------
        // Events
        //---------------------------------
        #region Events
        /// <summary>
        /// Rectchanged event delegate
        /// </summary>
        public event EventHandler RectangleChanged;

        /// <summary>
        /// Rectchanged event hook
        /// </summary>
        protected internal virtual void OnRectangleChanged()
        {
            if (this.RectangleChanged != null)
            {
                this.RectangleChanged(this, EventArgs.Empty);
            }
        }
        #endregion
        //--------------------------------
        // Event handler override
        //--------------------------------
        #region Event handler override

        private void DrawBackgroundImage(Graphics g)
        {
            // Nothing is drawn when no background image is set.
            if (this.ChartBackgroundImage != null)
            {
                // ChangeBackgroundLock keeps the image from being swapped while it is measured and
                // drawn.
                lock (this.ChangeBackgroundLock)
                {
                    try
                    {
                        // The overshoot of image over area on each side picks the scaling side:
                        // the side with the larger overshoot is scaled to fit exactly. Example: an
                        // 800x600 image in a 400x400 area gives overshoots 200 and 400, so width
                        // is chosen, the factor is 0.5 and the size becomes 400x300.
                        int mydif = base.ChartBackgroundImage.Height - (int)g.VisibleClipBounds.Height;
                        int mydif2 = base.ChartBackgroundImage.Width - (int)g.VisibleClipBounds.Width;
                        double adjustFactor = 0;
                        if (mydif >= mydif2)
                        {
                            // VisibleClipBounds is float, so the division is floating-point and
                            // the factor may be below or above 1, shrinking or enlarging the
                            // image.
                            adjustFactor = g.VisibleClipBounds.Height / base.ChartBackgroundImage.Height;
                        }
                        else
                        {
                            adjustFactor = g.VisibleClipBounds.Width / base.ChartBackgroundImage.Width;
                        }
                        Size size = default(Size);
                        size.Height = (int)(base.ChartBackgroundImage.Height * adjustFactor);
                        size.Width = (int)(base.ChartBackgroundImage.Width * adjustFactor);

                        Point point = default(Point);
                        // Centres the scaled image; for the 400x300 example in a 400x400 area the
                        // offset is (0, 50). A scaled side larger than the area gives a negative
                        // offset.
                        point.X = (int)(g.VisibleClipBounds.Width / 2) - size.Width / 2;
                        point.Y = (int)(g.VisibleClipBounds.Height / 2) - size.Height / 2;

                        g.DrawImage(base.ChartBackgroundImage, new Rectangle(point, size));
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
        }

        /// <summary>
        /// Gets called when the canvase is supposed to be drawn
        /// </summary>
        /// <param name="e">be ware. Two graphics context are about to be used. This is just the first one</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // While layout is suspended, nothing is drawn into the buffer and nothing is rendered
            // in this call.
            if (this.LayoutSuspended)
            {
                return;
            }
            // Base painting receives the buffer's Graphics instead of the screen one, so whatever
            // the base draws also ends up in the buffer.
            PaintEventArgs pe = new PaintEventArgs(grafx.Graphics, e.ClipRectangle);
            
            // Only the invalidated clip area is cleared; the rest of the buffer keeps its earlier
            // content.
            grafx.Graphics.FillRectangle(this.backBrush, e.ClipRectangle);          // make the background clean
                       

            // Paint 
            this.DrawBackgroundImage(grafx.Graphics);
            // Paint order is background image, series, cursor lines, cursor points, then base
            // painting, so each layer covers the ones before it.
            try
            {
                foreach (SeriesBase series in this.series)
                {
                    // Each series is guarded separately, so a failing series is traced and the
                    // remaining ones still draw.
                    try
                    {
                        series.Paint(grafx.Graphics);
                    }
                    catch (Exception ex)
                    {
                        ChartingBaseModule.ChartingBaseTrace.TraceError(ex);
                    }
                }
                // Lines are painted under cursorsLock because AddCursor and RemoveCursor change
                // this list under the same lock.
                lock (this.cursorsLock)
                {
                    foreach (CursorLine line in this.cursors)
                    {
                        try
                        {
                            line.Paint(grafx.Graphics);
                        }
                        catch (Exception ex)
                        {
                            ChartingBaseModule.ChartingBaseTrace.TraceError(ex);
                        }
                    }
                }

                // The first point is drawn first, so points at the end of cursorPoints appear on
                // top.
                foreach (ChartingCursorPoint point in this.cursorPoints)
                {
                    try
                    {
                        point.Paint(grafx.Graphics);
                    }
                    catch (Exception ex)
                    {
                        ChartingBaseModule.ChartingBaseTrace.TraceError(ex);
                    }
                }
            }
            catch (Exception)
            {
                
            }
            
            // Call Base Paint
            base.OnPaint(pe);
            // Copies the whole buffer to the window's Graphics in one operation.
            grafx.Render(e.Graphics);          
         }
        /// <summary>
        /// Canvasrect changed
        /// </summary>
        protected override void OnCanvasRectChanged()
        {
            // After the base handler has run, every series is resized to the current CanvasRect.
            base.OnCanvasRectChanged();
            foreach (SeriesBase series in this.series)
            {
                series.Resize(this.CanvasRect);
            }
        }

        /// <summary>
        /// Resized
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // The buffer is reallocated before the base resize handling, so a paint triggered by
            // that handling draws into a buffer of the new size.
            this.ResetGrafix();
            base.OnResize(e);
        }

        /// <summary>
        /// Backcolor changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackColorChanged(EventArgs e)
        {
            // Rebuilt so the next clear uses the new colour.
            this.backBrush = new SolidBrush(this.BackColor);
            base.OnBackColorChanged(e);
        }
        #endregion
        //---------------------------------------------
        // ChartCanvasBase Implementation
        //---------------------------------------------
        #region ChartCanvasBase Implementation
        /// <summary>
        /// Adds a new series to the chart
        /// </summary>
        /// <param name="type"></param>
        /// <returns>The new series instance</returns>
        public override ISeries AddSeries(SeriesTypes type)
        {
            // The new series is appended, so it is painted last, on top of the others.
            SeriesBase line = this._CreateSeries(type);
            this.series.Add(line);
            this.Invalidate();
            return line;
        }

        /// <summary>
        /// Inserts a new series at the bottom layer of the chart
        /// </summary>
        /// <param name="type"></param>
        /// <returns>The new series instance</returns>
        public override ISeries InsertSeries(SeriesTypes type)
        {
            SeriesBase line = this._CreateSeries(type);
            // Inserted at index 0, so it is painted first and every other series draws over it.
            this.series.Insert(0, line);
            this.Invalidate();
            return line;
        }

        /// <summary>
        /// Maps each SeriesTypes value to its GDI series class; Gantt yields a GanttSeries, which
        /// draws like ExtendedLineSeries. Any other value yields null.
        /// </summary>
        private SeriesBase _CreateSeries(SeriesTypes type)
        {
            switch (type)
            {
                case SeriesTypes.Line:
                    return new LineSeries(this);
                case SeriesTypes.Bar:
                    return new BarSeries_Vertical(this);
                case SeriesTypes.Bar_Horizontal:
                    return new BarSeries_Horizontal(this);
                case SeriesTypes.Stair:
                    return new StairLineSeries(this);
                case SeriesTypes.Gantt:
                    return new GanttSeries(this);
                case SeriesTypes.ExtendedLine:
                    return new ExtendedLineSeries(this);
                case SeriesTypes.RoundShape:
                    return new RoundShapeSeries(this);
                case SeriesTypes.InteractionShape:
                    return new InteractionShapeSeries(this);
                case SeriesTypes.MarksOnly:
                    return new PointSeries(this);
                case SeriesTypes.Stair_YBased:
                    return new StairLineSeries_YBased(this);
                default:
                    return null;
            }
        }


        /// <summary>
        /// Removes a series from the chart
        /// </summary>
        /// <param name="series"></param>
        public override void RemoveSeries(ISeries series)
        {
            // Objects that are not SeriesBase, or are not in the list, are ignored, but the canvas
            // is still invalidated.
            SeriesBase gdiSeries = series as SeriesBase;
            if (gdiSeries != null)
            {
                if (this.series.Contains(gdiSeries))
                {
                    this.series.Remove(gdiSeries);
                }
            }
            this.Invalidate();
        }

        /// <summary>
        /// Adds a new grid for the specified axis
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public override IGrid AddGrid(Axis axis)
        {
            // The new grid is bound to this canvas and appended; the canvas is not invalidated
            // here.
            Grid grid = new Grid(axis, this);
            this.grids.Add(grid);
            return grid;
        }

        /// <summary>
        /// Removes a grid from the chart
        /// </summary>
        public override bool RemoveGrid(IGrid grid)
        {
            (grid as Grid).ParentCanvas = null;
            // The grid is detached before removal, so one not in the list also loses its parent
            // canvas; a null or non-Grid argument throws at the ParentCanvas assignment. Returns
            // whether the grid was listed.
            return this.grids.Remove(grid as Grid);
        }

        /// <summary>
        /// Adds a new grid for the specified axis
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public override ISubGrid AddSubGrid(Axis axis)
        {
            // The new sub-grid is bound to this canvas and appended; the canvas is not invalidated
            // here.
            SubGrid grid = new SubGrid(axis, this);
            this.subGrids.Add(grid);
            return grid;
        }

        /// <summary>
        /// Removes a grid from the chart
        /// </summary>
        public override bool RemoveSubGrid(ISubGrid grid)
        {
            (grid as SubGrid).ParentCanvas = null;
            // Same order and rule as RemoveGrid, applied to sub-grids.
            return this.subGrids.Remove(grid as SubGrid);
        }

        /// <summary>
        /// Sets the panning for the chart
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="redraw"></param>
        protected override void SetPanning(int x, int y, bool redraw)
        {
            // Pixel offsets become units of 10000 per canvas width or height, and the sign of Y is
            // flipped. Example: x = 50 on a 500-pixel-wide canvas gives 50 * 10000 / 500 = 1000. A
            // zero width or height gives infinite or NaN panning.
            float tmpX = x * 10000f / base.CanvasRect.Width;
            float tmpY = -y * 10000f / base.CanvasRect.Height;
            // Every series receives the same panning values.
            foreach (SeriesBase series in this.series)
            {
                series.XPanning = tmpX;
                series.YPanning = tmpY;
            }
            if (redraw) Invalidate();
        }

        /// <summary>
        /// High Level method for SetZoom
        /// </summary>
        /// <param name="rect"></param>
        protected override void SetZoom(Rectangle rect)
        {
            // Only a size of 0x0 removes the zoom frame; a rectangle with just one zero side still
            // creates or updates it.
            if (rect.Width == 0 && rect.Height == 0)
            {
                if (this.zoomRect != null)
                {
                    this.zoomRect.Dispose();
                    this.zoomRect = null;
                }
            }
            else
            {
                if (this.zoomRect == null)
                {
                    this.zoomRect = new ZoomRect(this, false);
                }
                // Unlike the selection frame, the zoom frame does not invalidate the canvas here.
                this.zoomRect.ZoomRectangle = rect;
            }
        }

        /// <summary>
        /// High Level method for Selectionrectangle
        /// </summary>
        /// <param name="rect"></param>
        protected override void SetSelectionRectangle(Rectangle rect)
        {
            // Same empty-size rule as SetZoom: only 0x0 removes the frame.
            if (rect.Width == 0 && rect.Height == 0)
            {
                if (this.selectionRectangle != null)
                {
                    this.selectionRectangle.Dispose();
                    this.selectionRectangle = null;
                }
            }
            else
            {
                if (this.selectionRectangle == null)
                {
                    this.selectionRectangle = new ZoomRect(this, true);
                }
                // The colour is reapplied on every call, so the frame is red whatever colour it
                // had before.
                this.selectionRectangle.Color = Color.Red;
                this.selectionRectangle.ZoomRectangle = rect;
            }
            this.Invalidate();

        }

        /// <summary>
        /// Internal setrectangle method
        /// </summary>
        /// <param name="rect"></param>
        protected override void SetRectangleInternal(Rectangle rect, bool force = false)
        {
            // Without force, the overview rectangle changes only in mouse mode None or one of the
            // three zoom modes; any other mode returns without redrawing.
            if (this.MouseMode != Charting.ChartingBase.MouseMode.None
                && this.MouseMode != Charting.ChartingBase.MouseMode.Zoom
                && this.MouseMode != Charting.ChartingBase.MouseMode.ZoomHorizontalOnly
                && this.MouseMode != Charting.ChartingBase.MouseMode.ZoomVerticalOnly
                && !force) return;
            if (rect.Width == 0 && rect.Height == 0)
            {
                if (this.rectangle != null)
                {
                    this.rectangle.Dispose();
                    this.rectangle = null;
                }
            }
            else
            {
                // Widths below 5 are widened to 5, including zero or negative widths with a
                // non-zero height. Example: (10, 0, 2, 80) becomes (10, 0, 5, 80).
                if (rect.Width < 5)
                {
                    rect = new Rectangle(rect.X, rect.Y, 5, rect.Height);
                }
                if (this.rectangle == null)
                {
                    this.rectangle = new ZoomRect(this, false);
                }
                this.rectangle.ZoomRectangle = rect;
                // Forced rectangles are drawn in orange and others in blue, both with alpha 100;
                // the colour is reset on each call.
                if (force) this.rectangle.Color = Color.FromArgb(100, Color.Orange);
                else this.rectangle.Color = Color.FromArgb(100, Color.Blue);
            }
            this.Invalidate();
        }

            /// <summary>
            /// Adds a new cursor for the chart
            /// </summary>
            /// <returns></returns>
        public override ChartingBase.CursorLine AddCursor(ChartingBase.Cursor cursor)
        {
            // Under cursorsLock, a line returned by GetCursorLine is reinitialised for this
            // cursor; if none is returned, a new line is built. Either way the line is appended,
            // so the newest cursor is painted on top.
            CursorLine line = null;
            lock (this.cursorsLock)
            {
                line = base.GetCursorLine() as CursorLine;
                if (line != null)
                {
                    line.InitClass(this, cursor);
                }
                else
                {
                    line = new CursorLine(this, cursor);
                }

                
                this.cursors.Add(line);
                this.Invalidate();
            }

            return line;
        }

        /// <summary>
        /// Fontchanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.refreshFontHeight();
        }

        /// <summary>
        /// Called from the constructor and after every font change.
        /// </summary>
        private void refreshFontHeight()
        {
            if(this.Font != null)
                this.fontHeight = this.Font.Height;
        }

        /// <summary>
        /// Removes a cursor from the chart
        /// </summary>
        public override bool RemoveCursor(ChartingBase.Cursor cursor)
        {
            lock (this.cursorsLock)
            {
                // Matches the cursor by reference, not by equality, and only the first matching
                // line is removed.
                CursorLine cursorLine = this.cursors.Find(delegate(CursorLine c) { return object.ReferenceEquals(c.Cursor, cursor); });
                if (cursorLine == null) return false;
                // The cursor itself is disposed here, so the caller must not use it after a
                // successful removal.
                if (cursorLine.Cursor != null)
                    cursorLine.Cursor.Dispose();

                cursorLine.Cursor = null;
                // The line is marked free rather than disposed, and then it leaves the list.
                cursorLine.SetAsFree();
                this.cursors.Remove(cursorLine);
                this.Invalidate();
            }
            return true;
        }

        /// <summary>
        /// Adds a new cursorpoint for the chart
        /// </summary>
        /// <returns></returns>
        public override ChartingBase.ChartingCursorPoint AddCursorPoint(CursorPoint cursor)
        {
            // Uses the point from GetCCPoint if one is returned, reinitialised for this canvas;
            // otherwise a new point is created.
            ChartingCursorPoint point = this.GetCCPoint() as ChartingCursorPoint;
            if (point != null)
            {
                point.Init(this);
            }
            else
            {
                point = new ChartingCursorPoint(this);
            }
            // The point is registered with the cursor and appended to cursorPoints, so it paints
            // on top; RemoveCursorPoint later finds it through the cursor's CursorPoints.
            cursor.AddChartingCursorPoint(point);
            this.cursorPoints.Add(point);
            this.Invalidate();
            return point;
        }

        /// <summary>
        /// Remove a cursorpoint from the chart
        /// </summary>
        public override void RemoveCursorPoint(CursorPoint cursorPoint)
        {
            // ToArray fixes the set of matching points before the loop, so removing elements
            // inside the loop cannot disturb the query. Only points held in this canvas's list are
            // freed and removed.
            foreach (var element in cursorPoint.CursorPoints.OfType<ChartingCursorPoint>().Where(x => this.cursorPoints.Contains(x)).ToArray())
            {
                element.SetAsFree();
                this.cursorPoints.Remove(element);
                cursorPoint.RemoveCursorPoint(element);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Gets the rectangle for points-recalculation
        /// </summary>
        /// <returns></returns>
        protected override Rectangle GetOverviewRectangle()
        {
            // Returns an all-zero rectangle once the overview rectangle has been removed.
            if (this.rectangle != null)
            {
                return this.rectangle.ZoomRectangle;
            }
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Moves a series to the background layer.
        /// </summary>
        public override void SendSeriesToBack(ISeries series)
        {
            // Moves the series to index 0 so it is painted first; unknown series are ignored, and
            // the canvas is not invalidated.
            SeriesBase gdiSeries = series as SeriesBase;
            if (gdiSeries != null)
            {
                if (this.series.Contains(gdiSeries))
                {
                    this.series.Remove(gdiSeries);
                    this.series.Insert(0, gdiSeries);
                }
            }
        }

        /// <summary>
        /// Moves a series to the foreground layer.
        /// </summary>
        public override void BringSeriesToFront(ISeries series)
        {
            SeriesBase gdiSeries = series as SeriesBase;
            if (gdiSeries != null)
            {
                if (this.series.Contains(gdiSeries))
                {
                    // The loop runs once per element. Each element at j that is not the target
                    // moves to the front, and j drops only when it reaches the target. Example:
                    // [A, B, C] with target A becomes [C, A, B], then [B, C, A], then j stops at
                    // A. A is left last, painted on top, and the others keep their order.
                    int j = this.series.Count - 1;
                    for (int i = this.series.Count - 1; i >= 0; --i)
                    {
                        if (!object.ReferenceEquals(this.series[j], gdiSeries))
                        {
                            SeriesBase seriesToRemove = this.series[j];
                            this.series.Remove(seriesToRemove);
                            this.series.Insert(0, seriesToRemove);
                        }
                        else
                        {
                            --j;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves a cursor to the foreground layer.
        /// </summary>
        protected override void BringCursorToFront(ChartingBase.Cursor cursor)
        {
            // Each listed line of the cursor is moved to the end, so it paints after the other
            // cursor lines and keeps its order relative to the cursor's other lines; lines not in
            // this canvas are skipped.
            lock (this.cursorsLock)
            {
                foreach (CursorLine line in cursor.CursorLines)
                {
                    if (this.cursors.Contains(line))
                    {
                        this.cursors.Remove(line);
                        this.cursors.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a cursor to the background layer.
        /// </summary>
        protected override void BringCursorToBack(ChartingBase.Cursor cursor)
        {
            // Each line is inserted at index 0 in turn, so the cursor's lines end up at the start
            // in reverse of their CursorLines order.
            lock (this.cursorsLock)
            {
                foreach (CursorLine line in cursor.CursorLines)
                {
                    if (this.cursors.Contains(line))
                    {
                        this.cursors.Remove(line);
                        this.cursors.Insert(0, line);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a cursor point to the background layer.
        /// </summary>
        public override void BringCursorToFront(ChartingBase.ChartingCursorPoint chartingCursorPoint)
        {
            // Inserting at index 0 makes this point paint before all other cursor points.
            ChartingCursorPoint cCPoint = chartingCursorPoint as ChartingCursorPoint;
            if (cCPoint != null)
            {
                if (this.cursorPoints.Contains(cCPoint))
                {
                    this.cursorPoints.Remove(cCPoint);
                    this.cursorPoints.Insert(0, cCPoint);
                }
            }
        }

        /// <summary>
        /// Moves a cursor point to the foreground layer.
        /// </summary>
        public override void BringCursorToBack(ChartingBase.ChartingCursorPoint chartingCursorPoint)
        {
            // Appending makes this point paint after all other cursor points, on top of them.
            ChartingCursorPoint cCPoint = chartingCursorPoint as ChartingCursorPoint;
            if (cCPoint != null)
            {
                if (this.cursorPoints.Contains(cCPoint))
                {
                    this.cursorPoints.Remove(cCPoint);
                    this.cursorPoints.Add(cCPoint);
                }
            }
        }



        #endregion
        //------------------------------------------
        // ChartCanvasBase-Implementation for 
        // Internal Controller
        //------------------------------------------
        #region ChartCanvasBase-Implementation for Internal Controller
        public override bool CanDrawMinAndMax(double displayDifference, double valueDifference)
        {
            // The check runs only with AutoSize off and a parent size that is non-zero in both
            // directions; in every other case drawing is allowed.
            if (!this.AutoSize)
            {
                if (this.ParentChart.Size.Height != 0)
                {
                    if (this.ParentChart.Size.Width != 0)
                    {
                        // The 10000 terms cancel, so factor equals -CanvasRect.Height /
                        // displayDifference pixels per value unit. Example: a height of 400,
                        // displayDifference 10 and valueDifference 1,000,000 give -40,000,000,
                        // whose magnitude exceeds MAXPIXELINCANVAS, so false is returned. With
                        // displayDifference 0 the factor is infinite, and any non-zero
                        // valueDifference returns false.
                        double factor = ((10000d / displayDifference) * ((-this.CanvasRect.Height) / 10000F));
                        if (Math.Abs(valueDifference * factor) > MAXPIXELINCANVAS)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        #endregion
        //-------------------------------------
        // ChartCanvasex
        //-------------------------------------
        #region ChartCanvasEx
        protected override ISeries SelectSeries(ref Point pos)
        {
            // Searches from the last-painted series downwards, so when series overlap the one
            // drawn on top wins; pos is passed by ref to HitPoint and then to the base.
            for (int i = series.Count - 1; i >= 0; --i)
            {
                SeriesBase handled = series[i];
                if (handled.HitPoint(ref pos, false) >= 0)
                {
                    return this.series[i];
                }
            }

            // Falls back to the base selection when no series reports a hit, which HitPoint
            // signals with a value below 0.
            return base.SelectSeries(ref pos);
        }
        #endregion

    }
}
