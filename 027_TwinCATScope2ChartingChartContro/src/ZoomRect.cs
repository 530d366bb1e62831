/*
 * Shows the zoom selection rectangle on a GDI canvas, either filled with a semi-transparent color
 * or drawn as a dashed blue outline, a mode fixed at construction. The constructor attaches to the
 * canvas Paint event. Each ZoomRectangle assignment invalidates the union of the old and new
 * areas, so the previous rectangle is erased as the new one is drawn. Dispose invalidates the last
 * rectangle and detaches from Paint.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class ZoomRect : IDisposable
    {
        #region Fields

        private SolidBrush brush;
        private Pen borderPen;
        private bool borderOnly;
        private GdiChartCanvas parentCanvas;
        private bool visible;
        private Rectangle zoomRect;
        private Color color;
        protected bool disposed;

        #endregion Fields

        #region Constructors

        internal ZoomRect(GdiChartCanvas parentCanvas, bool borderOnly = false)
        {
            this.parentCanvas = parentCanvas;
            this.parentCanvas.Paint += new PaintEventHandler(parentCanvas_Paint);
            this.visible = true;
            // Alpha 100 out of 255 lets the chart show through the fill.
            this.color = Color.FromArgb(100, Color.Blue);

            this.brush = new SolidBrush(this.color);
            this.borderPen = new Pen(Color.Blue, 2) { DashStyle = DashStyle.Dash };
            this.borderOnly = borderOnly; 
        }

        #endregion Constructors

        #region Properties

        public GdiChartCanvas ParentCanvas
        {
            get 
            {
                return this.parentCanvas;
            }
        }

        /// <summary>
        /// Draws only the current rectangle. Border mode uses the fixed blue dashed pen, so Color
        /// affects only the fill mode.
        /// </summary>
        private void parentCanvas_Paint(object sender, PaintEventArgs e)
        {
            if (this.visible)
            {
                if (this.borderOnly)
                {
                    e.Graphics.DrawRectangle(borderPen, this.zoomRect);
                }
                else
                {
                    e.Graphics.FillRectangle(this.brush, this.zoomRect);
                }
            }
        }

        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
                 // Invalidates just the current rectangle area, which is enough for the fill mode.
                 this.parentCanvas.Invalidate(this.zoomRect);
            }
        }

        public Rectangle ZoomRectangle
        {
            get
            {
                return this.zoomRect;
            }
            set
            {
                // Keeps the previous area so that it can be repainted as well.
                Rectangle bounds = this.zoomRect;
                this.zoomRect = value;
                
                // Fix for negative values
                if (zoomRect.X < 0)
                {
                    if (zoomRect.Width + zoomRect.X > 5)
                    {
                        zoomRect.Width += zoomRect.X;
                    }
                    else
                    {
                        zoomRect.Width = 5;
                    }
                    zoomRect.X = 0;
                }
                
                bounds = Rectangle.Union(this.zoomRect, bounds);

                if (this.borderOnly)
                {
                    // The 2-pixel pen draws partly outside the rectangle, so the area is grown to
                    // repaint the whole outline.
                    bounds.Inflate(2, 2);
                }
                this.parentCanvas.Invalidate(bounds);
            }
        }

        public Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                this.color = value;
                // Replaces only the fill brush. The border pen stays blue, and nothing is
                // repainted here.
                this.brush = new SolidBrush(this.color);
 
            }
        }

        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }

        #endregion Properties

        #region IDisposable Implementation

        public void Dispose()
        {
            this.Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }
        // Destructor
        ~ZoomRect()
        {
            // Perform cleanup 
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.brush != null)
                    {
                        this.brush.Dispose();
                    }
                    if (this.parentCanvas != null)
                    {
                        // Invalidates before detaching, so the next paint clears the rectangle
                        // instead of leaving it on screen.
                        this.parentCanvas.Invalidate(this.zoomRect);
                        this.parentCanvas.Paint -= new PaintEventHandler(parentCanvas_Paint);
                    }
                    if (borderPen != null)
                    {
                        borderPen.Dispose();
                    }
                }
            }
            disposed = true;
        }

        #endregion
    }
}
