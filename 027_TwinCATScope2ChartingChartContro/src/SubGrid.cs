/*
 * Draws the minor grid lines of one chart axis onto a GDI canvas. SetGrid rebuilds a GraphicsPath
 * in a fixed 100 by 100 unit space from the axis's visible base ticks, its linear or logarithmic
 * mode and the subdivision counts, and Resize then maps that path onto the canvas rectangle
 * through a matrix; every call of SetGrid is followed by Resize. Axis tick and logarithmic changes
 * trigger that pair, a canvas resize re-runs only the mapping, and the canvas Paint event draws
 * the path. A pen taken over from the axis's existing sub grid is shared, and a one-element
 * counter decides which Dispose releases it.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using TwinCAT.Scope2.Charting.ChartingBase;

    public class SubGrid : ISubGrid, IGrid, IDisposable
    {
        #region Fields

        /// <summary>
        /// Holds unit-space coordinates right after SetGrid and canvas coordinates after Resize.
        /// </summary>
        private GraphicsPath gPath;
        /// <summary>
        /// Rectangle that the path's current coordinates refer to, and so the source rectangle of
        /// the next mapping: 100 by 100 after SetGrid, the canvas rectangle after Resize.
        /// </summary>
        private Rectangle DrawRectangle;
        /// <summary>
        /// Mapping last built by Resize from DrawRectangle onto the canvas rectangle.
        /// </summary>
        private Matrix scaleMatrix;
        private GdiChartCanvas parentCanvas;
        private bool visible = true;
        private bool enabled = true;
        /// <summary>
        /// Each major interval gets SubDivisions - 1 lines in linear mode; the setter caps the
        /// value at 25.
        /// </summary>
        private int subDivisions;
        private int lineWidth = 1;
        private DashStyle dashStyle;
        private Axis parentAxis;
        private Color color;
        /// <summary>
        /// Read only by the logarithmic vertical layout.
        /// </summary>
        private int subGridDivisions;
        private Pen pen;
        /// <summary>
        /// One-element array passed by reference to every sub grid that takes over the same pen, so
        /// all of them update a single user count.
        /// </summary>
        private int[] penUsers;
        protected bool disposed;

        #endregion Fields

        #region Constructors

        internal SubGrid(Axis axis, GdiChartCanvas canvas)
        {
            this.parentAxis = axis;
            this.ParentCanvas = canvas;

            // With no sub grid on the axis yet, a new light-gray pen is created with a count of 1.
            // Otherwise the existing sub grid's Pen object and counter are reused and the count is
            // raised, so Color, DashStyle or LineWidth set through either object change the same
            // pen.
            if (axis.SubGrid == null)
            {
                this.color = Color.LightGray;
                this.pen = new Pen(color, lineWidth);
                this.pen.DashStyle = DashStyle.Custom;
                // Dash pattern entries scale with pen width: at width 1 this gives a 1-unit dash
                // followed by a 10-unit gap.
                this.pen.DashPattern = new float[4] { 1, 10, 1, 10 };
                this.dashStyle = DashStyle.Custom;
                this.penUsers = new int[] { 1 };
                this.SubDivisions = 5;
            }
            else
            {
                this.color = (axis.SubGrid as IGrid).Color;
                this.pen = (axis.SubGrid as IGrid).Pen;
                this.dashStyle = (axis.SubGrid as IGrid).DashStyle;
                SubGrid donor = axis.SubGrid as SubGrid;
                this.penUsers = (donor != null) ? donor.penUsers : new int[] { 1 };
                this.penUsers[0]++;
                this.SubDivisions = (donor != null) ? donor.SubDivisions : 5;
            }
            // SubDivisions was assigned while gPath was still null, so OnSubDivisionsChanged
            // skipped the build; the path is created here and built by the SetGrid and Resize
            // calls at the end.
            gPath = new GraphicsPath();
            DrawRectangle = new Rectangle(0, 0, 100, 100);
            scaleMatrix = new Matrix();

            // These axis subscriptions are removed again in the ParentCanvas setter or in Dispose.
            this.parentAxis.VisibleBaseTicksChanged += new EventHandler(parentAxis_BaseTicksChanged);
            this.ParentAxis.VisibleChangedEvent += new EventHandler(ParentAxis_VisibleChangedEvent);
            this.ParentAxis.EnabledChanged += new EventHandler(ParentAxis_EnabledChanged);
            this.parentAxis.LogarithmicChanged += new EventHandler(parentAxis_LogarithmicChanged);
            this.SetGrid();
            this.Resize();
        }

        #endregion Constructors

        #region Properties

        internal GdiChartCanvas ParentCanvas
        {
            get { return parentCanvas; }
            set
            {
                // Deregister the OnPaint and resize event handlers from the old canvas
                if (parentCanvas != null)
                {
                    parentCanvas.Paint -= new PaintEventHandler(parentCanvas_Paint);
                    parentCanvas.Resize -= new EventHandler(parentCanvas_Resize);
                    
                    // The axis handlers are removed and the axis forgotten only when the old
                    // canvas's chart no longer lists the axis among its X or Y axes; otherwise
                    // they stay attached.
                    if ((parentAxis != null) && (!parentCanvas.ParentChart.XAxes.Contains(parentAxis) && !parentCanvas.ParentChart.YAxes.Contains(parentAxis)))
                    {
                        this.parentAxis.VisibleBaseTicksChanged -= new EventHandler(parentAxis_BaseTicksChanged);
                        this.parentAxis.VisibleChangedEvent -= new EventHandler(ParentAxis_VisibleChangedEvent);
                        this.parentAxis.EnabledChanged -= new EventHandler(ParentAxis_EnabledChanged);
                        this.parentAxis.LogarithmicChanged -= new EventHandler(parentAxis_LogarithmicChanged);
                        this.parentAxis = null;
                    }
                }
                parentCanvas = value;

                // Register the OnPaint event handler to the new canvas 
                if (parentCanvas != null)
                {
                    parentCanvas.Resize += new EventHandler(parentCanvas_Resize);
                    parentCanvas.Paint += new PaintEventHandler(parentCanvas_Paint);
                }
            }
        }

        public int SubDivisions
        {
            get { return subDivisions; }
            set
            {
                // Values above 25 become 25. There is no lower bound, and with 1 or less the
                // linear loops add no lines because j starts at 1.
                if (value > 25)
                {
                    value = 25;
                }
                if (subDivisions != value)
                {
                    subDivisions = value;
                    this.OnSubDivisionsChanged();
                }
            }
        }

        public event EventHandler SubDivisionsChanged;

        protected virtual void OnSubDivisionsChanged()
        {
            if (this.SubDivisionsChanged != null)
            {
                this.SubDivisionsChanged(this, EventArgs.Empty);
            }
            // gPath is null while the constructor assigns SubDivisions, which skips the rebuild
            // there.
            if (this.gPath != null)
            {
                this.SetGrid();
                this.Resize();
            }
        }

        public DashStyle DashStyle
        {
            get { return dashStyle; }
            set
            {
                if (dashStyle != value)
                {
                    dashStyle = value;
                    // When the pen is shared, this also changes the other sub grid's lines.
                    pen.DashStyle = dashStyle;
                    this.OnDashStyleChanged();
                }
            }
        }

        public event EventHandler DashStyleChanged;

        protected virtual void OnDashStyleChanged()
        {
            if (this.DashStyleChanged != null)
            {
                this.DashStyleChanged(this, EventArgs.Empty);
            }
            this.Invalidate();
        }

        public Axis ParentAxis
        {
            get { return parentAxis; }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    this.OnVisibleChanged();
                }
            }
        }

        public event EventHandler VisibleChanged;

        protected virtual void OnVisibleChanged()
        {
            if (this.VisibleChanged != null)
            {
                this.VisibleChanged(this, EventArgs.Empty);
            }
            // Calls the canvas directly rather than Invalidate, because Invalidate does nothing
            // once Visible is false and hiding must still erase the lines.
            if (parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    this.OnEnabledChanged();
                }
            }
        }

        public event EventHandler EnabledChanged;

        protected internal virtual void OnEnabledChanged()
        {
            if (this.EnabledChanged != null)
            {
                this.EnabledChanged(this, EventArgs.Empty);
            }
            // SetGrid and Resize do nothing while disabled, so re-enabling re-maps the path; it is
            // not rebuilt here.
            if (enabled)
            {
                this.Resize();
            }
            if (parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    pen.Color = color;
                    this.OnColorChanged();
                }
            }
        }

        public event EventHandler ColorChanged;

        protected virtual void OnColorChanged()
        {
            if (this.ColorChanged != null)
            {
                this.ColorChanged(this, EventArgs.Empty);
            }
            this.Invalidate();
        }

        public int SubGridDivisions
        {
            get { return subGridDivisions; }
            set
            {
                if (subGridDivisions != value)
                {
                    subGridDivisions = value;
                    this.OnSubGridDivisionsChanged();
                }
            }
        }
        public event EventHandler SubGridDivisionsChanged;

        protected internal virtual void OnSubGridDivisionsChanged()
        {
            // Unlike the other change methods, this rebuilds the path before raising the event.
            this.SetGrid();
            this.Resize();
            if (this.SubGridDivisionsChanged != null)
            {
                this.SubGridDivisionsChanged(this, EventArgs.Empty);
            }
        }

        public int LineWidth
        {
            get { return lineWidth; }
            set
            {   
                // Widths below 1 become 1.
                if (value < 1)
                {
                    value = 1;
                }
                if (lineWidth != value)
                {
                    lineWidth = value;
                    pen.Width =  (float)lineWidth;
                    this.OnLineWidthChanged();
                }
            }
        }

        public event EventHandler LineWidthChanged;

        protected virtual void OnLineWidthChanged()
        {
            if (this.LineWidthChanged != null)
            {
                this.LineWidthChanged(this, EventArgs.Empty);
            }
            this.Invalidate();
        }

        public Pen Pen
        {
            get { return this.pen; }
        }

        #endregion Properties

        #region Methods

        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }

        /// <summary>
        /// Switching logarithmic mode changes where the lines go, so the path is rebuilt and then
        /// mapped again.
        /// </summary>
        private void parentAxis_LogarithmicChanged(object sender, EventArgs e)
        {
          this.SetGrid();
          this.Resize();
        }
 
        void parentCanvas_Paint(object sender, PaintEventArgs e)
        {
            this.Paint(e.Graphics);
        }

        /// <summary>
        /// A canvas resize keeps the layout and only maps the path onto the new rectangle.
        /// </summary>
        void parentCanvas_Resize(object sender, EventArgs e)
        {
            this.Resize();
        }

        void parentAxis_BaseTicksChanged(object sender, EventArgs e)
        {
            this.SetGrid();
            this.Resize();
        }

        /// <summary>
        /// Only a repaint is needed, since Paint itself checks parentAxis.Enabled.
        /// </summary>
        private void ParentAxis_EnabledChanged(object sender, EventArgs e)
        {
            if (this.parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        private void ParentAxis_VisibleChangedEvent(object sender, EventArgs e)
        {
            if (this.parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        void parentAxis_SubGridDivisionsChanged(object sender, EventArgs e)
        {
            this.SetGrid();
            this.Resize();
        }

        /// <summary>
        /// Rebuilds the path in 100 by 100 unit space and leaves it unmapped; Resize must follow to
        /// bring it onto the canvas. Does nothing without a canvas or while disabled, which leaves
        /// the previous path in place.
        /// </summary>
        private void SetGrid()
        {
            if (this.parentCanvas == null)
            {
                return;
            }
            if (!enabled)
            {
                return;
            }
            gPath.Reset();
            // conv is the unit-space size of one major interval: 4 visible base ticks give 100 / 4
            // = 25.
            int numCrossings = this.parentAxis.VisibleBaseTicks;

            float canvasWidth = 100f;
            float canvasHeight = 100f;

            //spacing between divisions
            float conv = canvasHeight / numCrossings;

            if (!parentAxis.Logarithmic)
            {
                switch (parentAxis.Direction)
                {
                    case Orientation.Horizontal:
                        // Each interval gets lines at i * conv + j * step. With 4 ticks and 5
                        // subdivisions, conv 25 and step 5 give lines at 5, 10, 15, 20, 30 and so
                        // on. The loop also runs for i == numCrossings, whose lines lie past the
                        // 100-unit edge.
                        for (int i = 0; i <= numCrossings; i++)
                        {
                            for (int j = 1; j < SubDivisions; j ++)
                            {
                                float step = conv / this.SubDivisions;
                                float xPos = (i * conv)+ (j * step);
                                gPath.StartFigure();
                                gPath.AddLine(new PointF(xPos, 0f), new PointF(xPos, canvasHeight));
                                gPath.CloseFigure();
                            }
                        }
                        break;
                    case Orientation.Vertical:
                    default:
                        for (int i = 0; i <= numCrossings; i++)
                        {
                            for (int j = 1; j < SubDivisions; j++)
                            {
                                float step = conv / this.SubDivisions;
                                float yPos = (i * conv) + (j * step);
                                gPath.StartFigure();
                                gPath.AddLine(new PointF(0f, yPos), new PointF(canvasWidth, yPos));
                                gPath.CloseFigure();
                            }
                        }
                        break;
                }
            }
            else //case of logarithmic axis
            {
                switch (parentAxis.Direction)
                {
                    case Orientation.Horizontal:
                        // When the display range per major interval is at most 1, logarithmically
                        // spaced lines are used. Otherwise one evenly spaced line is added per
                        // whole unit of that range.
                        if (!(this.parentAxis.DisplayRange.Difference / numCrossings > 1))
                        {
                            for (int i = 0; i <= numCrossings; i++)
                            {
                                for (int j = 1; j < SubDivisions; j++)
                                {
                                    // With 5 subdivisions, j = 1 to 4 gives log10 of 2, 4, 6 and
                                    // 8, that is about 0.301, 0.602, 0.778 and 0.903 of the
                                    // interval.
                                    float step = (float)Math.Log10(10f / this.SubDivisions * j);
                                    float xPos = (i * conv) + (step * conv);
                                    gPath.StartFigure();
                                    gPath.AddLine(new PointF(xPos, 0f), new PointF(xPos, canvasHeight));
                                    gPath.CloseFigure();
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i <= numCrossings; i++)
                            {
                                for (int j = 1; j < (this.parentAxis.DisplayRange.Difference / numCrossings ); j++)
                                {
                                    // For example, a range difference of 8 over 4 ticks gives a
                                    // ratio of 2, so one line is drawn at each interval's
                                    // midpoint.
                                    float xPos = (i * conv) + j * (float)(conv / (this.parentAxis.DisplayRange.Difference / numCrossings));
                                    gPath.StartFigure();
                                    gPath.AddLine(new PointF(xPos, 0f), new PointF(xPos, canvasHeight));
                                    gPath.CloseFigure();
                                }
                            }
                        }
                        break;
                    case Orientation.Vertical:
                    default:
                        // For vertical logarithmic axes, SubGridDivisions of 1 or less selects
                        // logarithmic spacing. Values from 2 to 9 give SubGridDivisions - 1 evenly
                        // spaced lines per interval, and 10 or more add no lines.
                        if (this.SubGridDivisions <= 1)
                        {
                            for (int i = 0; i <= numCrossings; i++)
                            {
                                for (int j = 1; j < SubDivisions; j++)
                                {
                                    float step = (float)Math.Log10(10f / this.SubDivisions * j);
                                    float yPos = (i * conv) + (step * conv);
                                    gPath.StartFigure();
                                    // Positions are measured from the bottom edge, so spacing
                                    // grows upward as values increase.
                                    gPath.AddLine(new PointF(0f, canvasHeight - yPos), new PointF(canvasWidth, canvasHeight - yPos));
                                    gPath.CloseFigure();
                                }
                            }
                        }
                        else
                        {
                            if (this.SubGridDivisions < 10)
                            {
                                for (int i = 0; i <= numCrossings; i++)
                                {
                                    for (int j = 1; j < this.SubGridDivisions; j++)
                                    {
                                        float yPos = (i * conv) + j *(float)(conv / SubGridDivisions);
                                        gPath.StartFigure();
                                        gPath.AddLine(new PointF(0f, canvasHeight - yPos), new PointF(canvasWidth, canvasHeight - yPos));
                                        gPath.CloseFigure();
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            // The path is back in unit space, so the next Resize must map from the 100 by 100
            // rectangle.
            DrawRectangle = new Rectangle(0, 0, 100, 100);
            this.Invalidate();
        }

        private void Resize()
        {
            if (!enabled)
            {
                return;
            }
            if (parentCanvas != null)
            {
                // The three points are the top-left, top-right and bottom-left corners of the
                // canvas rectangle. For a canvas of (50, 20, 400, 300), unit x = 25 maps to 50 +
                // 25 * 4 = 150. Because DrawRectangle then becomes the canvas rectangle, a later
                // resize scales relative to the current canvas coordinates.
                scaleMatrix = new Matrix(DrawRectangle,
                    new Point[] { parentCanvas.CanvasRect.Location,
                                                                                   new Point(parentCanvas.CanvasRect.Right, parentCanvas.CanvasRect.Top),
                                                                                   new Point(parentCanvas.CanvasRect.Left, parentCanvas.CanvasRect.Bottom)});

                DrawRectangle = parentCanvas.CanvasRect;
            }
            // With no canvas, the previously built matrix is applied again.
            gPath.Transform(scaleMatrix);
            this.Invalidate();
        }

        #endregion Methods

        #region Private Methods
 
        private void Invalidate()
        {
            // Repaints only when a canvas and an axis are attached and the grid is visible.
            if (parentCanvas != null && parentAxis != null && this.Visible)	
            {
                this.parentCanvas.Invalidate();
            }
        }

        private void Paint(Graphics g)
        {
            try
            {
                // The axis reference is null once the ParentCanvas setter has detached it.
                if (this.parentAxis == null || !this.parentAxis.Enabled)
                    return;

                if (visible & enabled)
                {
                    // Smoothing is turned off so the thin dashed lines stay sharp on the pixel
                    // grid.
                    g.SmoothingMode = SmoothingMode.None;
                    // Any exception thrown while drawing is swallowed, and the grid is then not
                    // drawn for that paint.
                    g.DrawPath(pen, gPath);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Private Methods

        #region IDisposable Implementation

        public void Dispose()
        {
            this.Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }
        // Destructor
        ~SubGrid()
        {
            // Perform cleanup 
            Dispose(false);
        }

        /// <summary>
        /// Pen (once no other sub grid shares it), path and matrix are released only on an
        /// explicit Dispose; the finalizer touches
        /// none of them. disposed is set on every call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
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
                        parentAxis.VisibleChangedEvent -= new EventHandler(ParentAxis_VisibleChangedEvent);
                        parentAxis.EnabledChanged -= new EventHandler(ParentAxis_EnabledChanged);
                        parentAxis.LogarithmicChanged -= new EventHandler(parentAxis_LogarithmicChanged);
                    }
                    // With a shared pen, the count goes from 1 to 2 in the second constructor, so
                    // the first Dispose lowers it to 1 and keeps the pen for the other sub grid.
                    if (pen != null && --penUsers[0] <= 0)
                    {
                        pen.Dispose();
                    }
                    if (gPath != null)
                    {
                        gPath.Dispose();
                    }
                    if (scaleMatrix != null)
                    {
                        scaleMatrix.Dispose();
                    }
                }
            }
            disposed = true;
        }

        #endregion
    }
}
