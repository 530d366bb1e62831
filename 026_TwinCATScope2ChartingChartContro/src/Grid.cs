/*
 * Draws the grid lines of one chart axis on a Direct3D chart canvas. The constructor takes the
 * colour and pen from the axis's existing grid or creates its own. It then builds a Direct3D line
 * object, computes the scaling matrix with Resize and fills the point list with SetGrid, then
 * subscribes to axis events so that tick, visibility and enable changes rebuild or repaint the
 * grid. SetGrid lays the lines out in a fixed 1000-by-1000 unit space, Resize maps that space onto
 * the canvas area, and Render draws each stored point pair with that matrix. Property setters
 * raise their own events and ask the canvas to repaint, Reset recreates the Direct3D line and
 * points, and Dispose releases them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase;

using Microsoft.DirectX.Direct3D;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
	public class Grid : IGrid, IDisposable
    {
        #region Private
        private bool visible = true;
        private bool enabled = true;
        private System.Drawing.Drawing2D.DashStyle dashStyle;
        private Color color;
        private int lineWidth = 1;

        private Microsoft.DirectX.Direct3D.Line gridLine;
        /// <summary>
        /// Flat list of segment endpoints, where each even index i and i + 1 form one line; it
        /// stays null until InitGridLine runs with a device present.
        /// </summary>
        private List<Microsoft.DirectX.Vector3> linePoints;
        /// <summary>
        /// Maps the 1000-unit grid space onto the canvas; it is rebuilt by Resize only while the
        /// grid is enabled.
        /// </summary>
        private Microsoft.DirectX.Matrix Scale;
        private DxChartCanvas parentCanvas;
        private Axis parentAxis;

        private Pen pen;
        /// <summary>
        /// True only when the constructor created the pen itself, and Dispose releases the pen only
        /// in that case.
        /// </summary>
        private bool ownsPen;
        #endregion


        internal Grid(Axis axis, DxChartCanvas canvas)
        {
            parentAxis = axis;
            ParentCanvas = canvas;

            // With no existing grid on the axis, a DarkGray pen of the current line width is
            // created and owned here; otherwise the axis grid's pen object is shared, so colour
            // and width changes made later through this instance alter that same pen.
            if (axis.Grid == null)
            {
                color = Color.DarkGray;
                pen = new Pen(color, lineWidth);
                ownsPen = true;
            }
            else
            {
                color = axis.Grid.Color;
                pen = axis.Grid.Pen;
            }

            Scale = new Microsoft.DirectX.Matrix();

            InitGridLine();

            Resize();
            SetGrid();

            // These handlers are detached only by the ParentCanvas setter, and only when the axis
            // has left the chart's axis lists.
            parentAxis.VisibleBaseTicksChanged += new EventHandler(parentAxis_BaseTicksChanged);
            ParentAxis.VisibleChangedEvent += new EventHandler(ParentAxis_VisibleChangedEvent);
            ParentAxis.EnabledChanged += new EventHandler(ParentAxis_EnabledChanged);
        }

        private void InitGridLine()
        {
            if (parentCanvas.Device == null)
            {
                return;
            }

            linePoints = new List<Microsoft.DirectX.Vector3>();

            if (gridLine != null)
            {
                // Reset calls this again, so the previous line is disposed before a new one is
                // bound to the current device.
                gridLine.Dispose();
            }
            gridLine = new Microsoft.DirectX.Direct3D.Line(parentCanvas.Device);
            // Stipple pattern for the Direct3D line; PatternScale starts at 1 and later follows
            // LineWidth.
            gridLine.Pattern = 0x55555555;
            gridLine.PatternScale = 1;          
        }

        internal DxChartCanvas ParentCanvas 
        { 
            get 
            { 
                return parentCanvas; 
            }           
            set
            {
                // If the grid moves to a new canvas while its axis is no longer listed among the
                // chart's X or Y axes, the handlers are detached and the axis is dropped, so
                // Render and Invalidate then do nothing. Removal works because delegates built
                // from the same instance method compare equal. In the constructor parentCanvas is
                // still null, so only the assignment runs.
                if (parentCanvas != null && parentAxis != null && !parentCanvas.ParentChart.XAxes.Contains(parentAxis) &&
                    !parentCanvas.ParentChart.YAxes.Contains(parentAxis))
                {
                    parentAxis.VisibleBaseTicksChanged -= new EventHandler(parentAxis_BaseTicksChanged);
                    ParentAxis.VisibleChangedEvent -= new EventHandler(ParentAxis_VisibleChangedEvent);
                    ParentAxis.EnabledChanged -= new EventHandler(ParentAxis_EnabledChanged);
                    parentAxis = null;
                }
                    parentCanvas = value;             
            }
        }

        /// <summary>
        /// Returns the ChartLib.Axis to which this object belongs to. Returns null, if this object is outside of a ChartLib.Axis object.
        /// </summary>
        public Axis ParentAxis 
        { 
            get 
            { 
                return parentAxis; 
            } 
        }

        /// <summary>
        /// gets or sets a value indicating whether the grid is displayed.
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

        protected virtual void OnVisibleChanged()
        {
            if (VisibleChanged != null)
            {
                VisibleChanged(this, EventArgs.Empty);
            }

            // Repaints the canvas directly rather than through Invalidate, because Invalidate
            // skips the repaint when Visible is false and hidden lines would then stay on screen.
            if (parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid is enabled.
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
                    // Turning the grid back on rebuilds the points, because SetGrid clears them
                    // and stops while the grid is disabled.
                    if (enabled && parentAxis != null)
                    {
                        SetGrid();
                    }
                    OnEnabledChanged();
                }

                // Runs on every assignment, changed or not, so setting Enabled to true also
                // refreshes the scale after the canvas has been resized.
                if (enabled)
                {
                    Resize();    
                }

                if (parentCanvas != null)
                {
                    parentCanvas.Invalidate();
                }
            }
        }

        public event EventHandler EnabledChanged;

        protected internal virtual void OnEnabledChanged()
        {
            if (EnabledChanged != null)
            {
                EnabledChanged(this, EventArgs.Empty);
            }

            if (enabled)
            {
                // recalculate scale parameters here; call Resize()
                Resize();
            }

            if (parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the DashStyle used for gridLines.
        /// </summary>	
        public System.Drawing.Drawing2D.DashStyle DashStyle 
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
                    OnDashStyleChanged();
                }
            }
        }

        public event EventHandler DashStyleChanged;

        protected virtual void OnDashStyleChanged()
        {
            if (DashStyleChanged != null)
            {
                DashStyleChanged(this, EventArgs.Empty);
            }
            Invalidate();
        }

        /// <summary>
        /// Gets or sets the color of the grid.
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
                    OnColorChanged();
                }
            }
        }

        public event EventHandler ColorChanged;

        protected virtual void OnColorChanged()
        {
            // Render draws with color, not with pen; updating pen keeps the Pen property in step
            // with it.
            pen.Color = color;

            if (ColorChanged != null)
            {
                ColorChanged(this, EventArgs.Empty);
            }
            Invalidate();
        }

        /// <summary>
        /// Gets or sets the width of gridlines in pixels.
        /// </summary>
        public int LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                // Widths below 1 are clamped, so 0 or -3 both become 1.
                if(value < 1)
                    value = 1;

                if (lineWidth != value)
                {
                    lineWidth = value;
                    pen.Width = lineWidth;
                    OnLineWidthChanged();
                }
            }
        }

        public event EventHandler LineWidthChanged;

        protected virtual void OnLineWidthChanged()
        {
            if (gridLine != null)
            {
                gridLine.Width = lineWidth;
                // The pattern scale tracks the width so the stipple stretches with thicker lines;
                // for example, width 3 gives pattern scale 3.
                gridLine.PatternScale = lineWidth;
            }

            if (LineWidthChanged != null)
            {
                LineWidthChanged(this, EventArgs.Empty);
            }
            Invalidate();
        }

        /// <summary>
        /// Gets the Gdi+ pen that is used to draw this grid.
        /// </summary>	
        public Pen Pen
        {
            get
            {
                return pen;
            }
        }

        /// <summary>
        /// Called when base ticks changed.
        /// </summary>
        private void parentAxis_BaseTicksChanged(object sender, EventArgs e)
        {
            // The tick count sets how many lines there are, so the whole point list is rebuilt.
            SetGrid();
        }

        private void ParentAxis_EnabledChanged(object sender, EventArgs e)
        {
            // Calls the canvas directly instead of Invalidate, which would skip the repaint when
            // the axis has just become disabled or hidden.
            if (parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        private void ParentAxis_VisibleChangedEvent(object sender, EventArgs e)
        {
            if (parentCanvas != null)
            {
                parentCanvas.Invalidate();
            }
        }

        #region Disposal

        /// <summary>
        /// True, if the object has been disposed.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Gets whether this object has been disposed.
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">true, if the object is being disposed, false, if the object is being finalized.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The managed pen is touched only on an explicit Dispose and only when it was
                // created here; a pen shared from the axis grid is left to its owner. The Direct3D
                // line is released on both the dispose and finalize paths.
                if (disposing)
                {
                    if (pen != null && ownsPen)
                    {
                        pen.Dispose();    
                    }
                }
                if (gridLine != null)
                {
                    gridLine.Dispose(); 
                }
            }
            // The flag is set again on repeated calls, which is harmless because the release work
            // above is guarded.
            disposed = true;
        }

        /// <summary>
        /// Called by the GC when the object is finalized.
        /// </summary>
        ~Grid()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Set the points between which gridlines are to be plotted based upon parent axis parameters.
        /// </summary>
        private void SetGrid()
        {
            // Without a device, InitGridLine never created linePoints, so this check keeps SetGrid
            // from touching a null list.
            if (parentCanvas.Device == null)
            {
                return;
            }

            linePoints.Clear();

            // A disabled grid keeps an empty list, which Render treats as nothing to draw.
            if (!enabled)
            {
                return;
            }

            int ticks = parentAxis.VisibleBaseTicks;

            // Lines are laid out in a fixed 1000-unit square that Resize's matrix maps onto the
            // canvas. With 4 visible ticks the spacing is 250, which gives 5 lines at 0, 250, 500,
            // 750 and 1000, stored as 10 points.
            float x = 1000;
            float y = x / ticks;
            float z = 1000;

            // A horizontal axis gets vertical lines spanning the full height at each tick
            // position; any other direction gets horizontal lines spanning the full width.
            if (parentAxis.Direction == System.Windows.Forms.Orientation.Horizontal)
            {
                for (int i = 0; i <= ticks; i++)
                {
                    float val = i * y;
                    linePoints.Add(new Microsoft.DirectX.Vector3(val, 0, 0));
                    linePoints.Add(new Microsoft.DirectX.Vector3(val, x, 0));
                }
            }
            else
            {
                for (int i = 0; i <= ticks; i++)
                {
                    float val = i * y;
                    linePoints.Add(new Microsoft.DirectX.Vector3(0, val, 0));
                    linePoints.Add(new Microsoft.DirectX.Vector3(z, val, 0));
                }
            }

            Invalidate();
        }

        /// <summary>
        /// Draw grid on direct3d scene.
        /// </summary>
        internal void Render()
        {
            // Fewer than two points means there is no complete segment to draw.
            if (linePoints.Count <= 1)
            {
                return;
            }

            if (!visible || !enabled)
            {
                return;
            }

            // A grid detached from its axis by the ParentCanvas setter, or one whose axis is
            // disabled, draws nothing.
            if (parentAxis == null || !parentAxis.Enabled)
            {
                return;
            }            

            // Each pair is drawn as its own call, so consecutive lines are never joined into one
            // polyline.
            for (int i = 0; i < linePoints.Count; i+= 2)
            {
                // Draws line between two points
                gridLine.DrawTransform(new Microsoft.DirectX.Vector3[] { linePoints[i], linePoints[i + 1] },
                    Scale, color);
            }
        }      

        /// <summary>
        /// Needed whenever parentCanvas.Device changes, because gridLine is bound to the device it
        /// was created with and the points must be refilled afterwards.
        /// </summary>
        internal void Reset()
        {
            InitGridLine();
            SetGrid();
        }

        private void Invalidate()
        {
            if (parentCanvas != null && parentAxis != null)
            {
                // Skips repaints that would not change the picture, since a hidden grid or a
                // hidden or disabled axis draws nothing.
                if (parentAxis.Enabled && parentAxis.Visible && Visible)
                {
                    parentCanvas.Invalidate();
                }
            }
        }

        internal void Resize()
        {
            if (enabled)
            {
                // Ratios of the drawable canvas area to the whole client area; for example, an
                // 800-pixel-wide canvas in a 1000-pixel client gives an xMult of 0.8.
                float xMult = (float)parentCanvas.CanvasRect.Width / parentCanvas.ClientRectangle.Width;
                float yMult = (float)parentCanvas.CanvasRect.Height / parentCanvas.ClientRectangle.Height;

                // Direct3D matrices apply to row vectors from left to right, so the final product
                // scales by 0.002, shifts by -1, then scales by the ratios. Grid x values 0, 500
                // and 1000 map to -1, 0 and 1, and with an xMult of 0.8 these become -0.8, 0 and
                // 0.8.
                Scale = Microsoft.DirectX.Matrix.Scaling(xMult, yMult, 1);
                Scale = Microsoft.DirectX.Matrix.Multiply(Microsoft.DirectX.Matrix.Translation(-1, -1, 0), Scale);
                Scale = Microsoft.DirectX.Matrix.Multiply(Microsoft.DirectX.Matrix.Scaling(0.002f, 0.002f, 1), Scale);
            }
        }    
    }
}
