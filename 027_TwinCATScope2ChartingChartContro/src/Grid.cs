using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    /// <summary>
    /// Handles the rendering of the Grid.
    /// </summary>
    public class Grid : IGrid, IDisposable
    {
        GraphicsPath gPath;
        Rectangle DrawRectangle;
        Matrix scaleMatrix;
        private object penLock = new object();

        GdiChartCanvas parentCanvas;
        Axis parentAxis;
        #region Private Members
        bool visible = true;
        bool enabled = true;

        DashStyle dashStyle;
        Color color;
        int lineWidth = 1;
        Pen pen;
        bool ownsPen;

        #endregion

        #region "Constructors"

        /// <summary>
        /// Initializes a new instance of the Grid class.
        /// </summary>
        /// <param name="axis">The axis instance that drives this grid.</param>
        /// <param name="canvas">The canvas where this grid will render.</param>
        internal Grid(Axis axis, GdiChartCanvas canvas)
        {
            parentAxis = axis;
            ParentCanvas = canvas;
            if (axis.Grid == null)
            {
                color = Color.DarkGray;
                dashStyle = DashStyle.Dot;
                pen = new Pen(color, lineWidth);
                pen.DashStyle = dashStyle;
                ownsPen = true;
            }
            else
            {
                color = axis.Grid.Color;
                dashStyle = axis.Grid.DashStyle;
                // Reuses the axis's existing Pen instance, so dash, colour and width changes made
                // through either grid act on the same object.
                pen = axis.Grid.Pen;
            }
            gPath = new GraphicsPath();
            DrawRectangle = new Rectangle(0, 0, 100, 100);
            scaleMatrix = new Matrix();
            parentAxis.VisibleBaseTicksChanged += new EventHandler(parentAxis_BaseTicksChanged);
            parentAxis.VisibleChangedEvent += ParentAxis_VisibleChangedEvent;
            parentAxis.EnabledChanged += ParentAxis_EnabledChanged;
            // SetGrid must run before Resize, because Resize scales whatever path exists from
            // DrawRectangle.
            SetGrid();
            // set the rectangle (virtual) for the grid;
            Resize();
        }
        #endregion

        internal GdiChartCanvas ParentCanvas
        {
            get
            {
                return parentCanvas;
            }
            set
            {
                if (parentCanvas != null)
                {
                    // A new delegate instance still unsubscribes, because delegate equality
                    // compares target and method.
                    parentCanvas.Paint -= new PaintEventHandler(parentCanvas_Paint);
                    parentCanvas.Resize -= new EventHandler(parentCanvas_Resize);
                    // Axis handlers are removed only when the axis no longer belongs to the old
                    // canvas's chart. An axis still in XAxes or YAxes keeps its subscriptions.
                    if (parentAxis != null)
                        if (!parentCanvas.ParentChart.XAxes.Contains(parentAxis) &&
                            !parentCanvas.ParentChart.YAxes.Contains(parentAxis))
                        {
                            parentAxis.VisibleBaseTicksChanged -= new EventHandler(parentAxis_BaseTicksChanged);
                            parentAxis.VisibleChangedEvent -= ParentAxis_VisibleChangedEvent;
                            parentAxis.EnabledChanged -= ParentAxis_EnabledChanged;
                            // With no axis, Paint and Invalidate do nothing from here on.
                            parentAxis = null;
                        }
                }

                parentCanvas = value;

                if (parentCanvas != null)
                {
                    parentCanvas.Resize += new EventHandler(parentCanvas_Resize);
                    parentCanvas.Paint += new PaintEventHandler(parentCanvas_Paint);
                }
            }
        }

        public Axis ParentAxis
        {
            get { return parentAxis; }
        }

        #region "Properties"

        /// <summary>
        /// Gets of Sets if the grid is visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnVisibleChanged();
                }
            }
        }

        public event EventHandler VisibleChanged;

        /// <summary>
        /// Fires off the visible changed event on the grid and pre-paints the changes.
        /// </summary>
        protected virtual void OnVisibleChanged()
        {
            if (VisibleChanged != null)
                VisibleChanged(this, EventArgs.Empty);
            // Invalidates the canvas directly rather than through Invalidate. That helper skips
            // hidden grids, and hiding needs a repaint to erase the lines.
            if (parentCanvas != null)
                parentCanvas.Invalidate();
        }

        /// <summary>
        /// Gets or Sets the style of the dash lines.
        /// </summary>
        public DashStyle DashStyle
        {
            get
            {
                return dashStyle;
            }
            set
            {
                if (dashStyle != value)
                {
                    dashStyle = value;
                    // Pen changes take the same lock Paint holds around DrawPath, so a draw never
                    // overlaps a change.
                    lock (penLock)
                    {
                        pen.DashStyle = dashStyle;
                    }
                    OnDashStyleChanged();
                }
            }
        }

        public event EventHandler DashStyleChanged;

        /// <summary>
        /// Fires off the dash style changed event.
        /// </summary>
        protected virtual void OnDashStyleChanged()
        {
            if (DashStyleChanged != null)
                DashStyleChanged(this, EventArgs.Empty);

            Invalidate();
        }

        /// <summary>
        /// Gets or Sets if the grid is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    OnEnabledChanged();
                }
            }
        }

        public event EventHandler EnabledChanged;

        /// <summary>
        /// Fires off the enabled changed event.
        /// </summary>
        protected internal virtual void OnEnabledChanged()
        {
            if (EnabledChanged != null)
                EnabledChanged(this, EventArgs.Empty);

            // Re-enabling catches up on any canvas resizes that were skipped while disabled.
            if (enabled)
            {
                if (parentAxis != null)
                    SetGrid();
                Resize();
            }
            // Repaints in both directions, so disabling also clears the drawn lines.
            if(parentCanvas != null)
                parentCanvas.Invalidate();
        }

        /// <summary>
        /// Gets or Sets the color of the lines in the grid.
        /// </summary>
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    lock (penLock)
                    {
                        pen.Color = color;
                    }
                    OnColorChanged();
                }
            }
        }

        public event EventHandler ColorChanged;

        /// <summary>
        /// Fires off the color changed event.
        /// </summary>
        protected virtual void OnColorChanged()
        {
            if (ColorChanged != null)
                ColorChanged(this, EventArgs.Empty);

            Invalidate();
        }

        /// <summary>
        /// Gets or Sets line width.
        /// </summary>
        public int LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                // Widths below 1 are clamped to 1. For example, 0 or -3 both become 1.
                if (value < 1)
                    value = 1;
                if (lineWidth != value)
                {
                    lineWidth = value;
                    lock (penLock)
                    {
                        pen.Width = lineWidth;
                    }
                    OnLineWidthChanged();
                }
            }
        }

        public event EventHandler LineWidthChanged;

        /// <summary>
        /// Fires off the line width changed event.
        /// </summary>
        protected virtual void OnLineWidthChanged()
        {
            if (LineWidthChanged != null)
                LineWidthChanged(this, EventArgs.Empty);

            Invalidate();
        }

        /// <summary>
        /// Gets the pen used to render the grid.
        /// </summary>
        public Pen Pen
        {
            get { return pen; }
        }
        #endregion

        #region "Event Handling"

        /// <summary>
        /// Handles when the parent canvas gets drawn on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void parentCanvas_Paint(object sender, PaintEventArgs e)
        {
            Paint(e.Graphics);
        }

        /// <summary>
        /// Handles when the parent canvas gets resized.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void parentCanvas_Resize(object sender, EventArgs e)
        {
            Resize();
        }

        /// <summary>
        /// Handles when the parent axis has visible base ticks change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void parentAxis_BaseTicksChanged(object sender, EventArgs e)
        {
            // The order matters: SetGrid puts the path back into virtual space, and only the
            // following Resize brings it back to canvas size.
            SetGrid();
            Resize();
        }

        /// <summary>
        /// Handles the parent axis having the enabled state changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void ParentAxis_EnabledChanged(object sender, EventArgs e)
        {
            if (parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        /// <summary>
        /// Handles the parent axis visible state change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void ParentAxis_VisibleChangedEvent(object sender, EventArgs e)
        {
            if (parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Calculates the grid rendering points.
        /// </summary>
        private void SetGrid()
        {
            // Resetting first means that when the grid is detached or disabled, an empty path is
            // left behind and nothing is drawn.
            gPath.Reset();
            if (parentCanvas == null)
            {
                return;
            }
            if (!enabled)
            {
                return;
            }
            int primaryTicks = parentAxis.VisibleBaseTicks;
            // Zero ticks is treated as one interval to avoid dividing by zero. That case gives
            // just the two edge lines.
            if (primaryTicks == 0)
                primaryTicks = 1;
            // some constants that deal with coordinate systems in the GDI
            float DrawSpaceHeight = 100;
            float DrawSpaceWidth = 100;



            // Builds the path in a fixed 100 x 100 virtual space that Resize later maps onto the
            // canvas. With 4 ticks the spacing is 100 / 4 = 25.
            float primaryTickLen = (DrawSpaceWidth / primaryTicks);
            // draw the primary ticks
            if (parentAxis.Direction == Orientation.Horizontal)
            {
                // The loop bound is inclusive, so primaryTicks + 1 lines are drawn and both edges
                // are included. With 4 ticks the lines sit at 0, 25, 50, 75 and 100.
                for (int i = 0; i <= primaryTicks; i++)
                {
                    float tickPosition = i * primaryTickLen;
                    gPath.StartFigure();
                    gPath.AddLine(new PointF(tickPosition, 0.0f), new PointF(tickPosition, DrawSpaceHeight));
                    gPath.CloseFigure();
                }
            }
            else // Y axis
            {
                for (int i = 0; i <= primaryTicks; i++)
                {
                    float tickPosition = i * primaryTickLen;
                    gPath.StartFigure();
                    gPath.AddLine(new PointF(0, tickPosition), new PointF(DrawSpaceWidth, tickPosition));
                    gPath.CloseFigure();
                }
            }
            // Pairs the freshly built path with its virtual source rectangle, so the next Resize
            // scales from 100 x 100 rather than from the last canvas size.
            DrawRectangle = new Rectangle(0, 0, (int)DrawSpaceWidth, (int)DrawSpaceHeight);
            Invalidate();
        }

        /// <summary>
        /// Resizes the grid to match the canvas space, so that Rendering will be faster.
        /// </summary>
        private void Resize()
        {
            // Skipping while disabled leaves DrawRectangle matched to the path's current
            // coordinates. Re-enabling then maps correctly from that older size.
            if (!enabled)
                return;
            if (parentCanvas != null)
            {
                // use a chart coordinate system
                scaleMatrix = new Matrix(DrawRectangle, new Point[] { // source
                    parentCanvas.CanvasRect.Location, // destination upper left
                    new Point (parentCanvas.CanvasRect.Right, parentCanvas.CanvasRect.Top), // destination upper right
                    new Point (parentCanvas.CanvasRect.Left, parentCanvas.CanvasRect.Bottom)});  // destination lower left 
                // The path is now in canvas coordinates, so the canvas rectangle becomes the
                // source for the next resize. For example, going from a 400 wide canvas to an 800
                // wide one then doubles x.
                DrawRectangle = parentCanvas.CanvasRect;
            }
            // Transforms the existing path in place. Each call therefore has to map from the
            // rectangle the path currently occupies.
            gPath.Transform(scaleMatrix);
            Invalidate();
        }

        /// <summary>
        /// Pre-Paints the changes in the grid to the canvas.
        /// </summary>
        private void Invalidate()
        {
            if (parentCanvas != null)
                if (parentAxis != null && Visible)
                    parentCanvas.Invalidate();
        }

        /// <summary>
        /// Renders the grid.
        /// </summary>
        /// <param name="g">The graphics reference where the grid will be drawn.</param>
        private void Paint(Graphics g)
        {
            try
            {
                // The axis Enabled state is read at draw time. This is why the axis enabled and
                // visible handlers only need to repaint.
                if (parentAxis == null || parentAxis.Enabled == false)
                    return;

                if (visible && enabled)
                {
                    // Grid lines are drawn without antialiasing.
                    g.SmoothingMode = SmoothingMode.None;
                    lock (penLock)
                    {
                        g.DrawPath(pen, gPath);
                    }
                }
            }
            catch (Exception)
            { }
        }
        #endregion

        #region "Dispose Code From Microsoft"

        /// <summary>
        /// Indicates if the object is already disposed.
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Set to true when the object is disposed.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Handles the disposing of the object.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called. 
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources. 
                if (disposing)
                {
                    if (parentCanvas != null)
                    {
                        parentCanvas.Paint -= new PaintEventHandler(parentCanvas_Paint);
                        parentCanvas.Resize -= new EventHandler(parentCanvas_Resize);
                    }
                    if (parentAxis != null)
                    {
                        parentAxis.VisibleBaseTicksChanged -= new EventHandler(parentAxis_BaseTicksChanged);
                        parentAxis.VisibleChangedEvent -= ParentAxis_VisibleChangedEvent;
                        parentAxis.EnabledChanged -= ParentAxis_EnabledChanged;
                    }
                    // Only a pen created in the constructor is disposed here; one taken from
                    // axis.Grid is left to its owner.
                    if (pen != null && ownsPen)
                        pen.Dispose();
                    if (gPath != null)
                        gPath.Dispose();
                    if (scaleMatrix != null)
                        scaleMatrix.Dispose();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Finalizes the grid.
        /// </summary>
        ~Grid()
        {
            // Called with false, so the pen, path and matrix are not touched during finalization.
            Dispose(false);
        }

        /// <summary>
        /// Disposes the grid.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
