/*
 * Builds and draws the minor grid lines that sit between an axis's visible base ticks on a
 * Direct3D chart canvas. SetGrid fills linePoints with segment endpoints in a fixed 1000 by 1000
 * space. Resize builds the Scale matrix that maps that space to device coordinates, and Render
 * draws each point pair as one segment through it. The lines are rebuilt when the axis reports
 * changed base ticks or logarithmic mode, and when SubDivisions or SubGridDivisions change.
 * Repaints go to the canvas through Invalidate. InitGridLine must run before SetGrid, because
 * SetGrid reuses the list InitGridLine creates.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Scope2.Charting.ChartingBase;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using TwinCAT.Scope2.Charting;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
	public class SubGrid : ISubGrid
	{
        /// <summary>
        /// Direct3D line object used for every segment, bound to the canvas device it was created
        /// with; InitGridLine disposes any previous one before creating a new one.
        /// </summary>
        private Line gridLine;
        /// <summary>
        /// Segment endpoints in the 1000 by 1000 grid space, where entries i and i+1 (i even) form
        /// one segment; stays null while the canvas has no device.
        /// </summary>
        private List<Microsoft.DirectX.Vector3> linePoints;
		
        /// <summary>
        /// Transform from grid space to device coordinates, rebuilt by Resize and applied by Render
        /// to every segment.
        /// </summary>
        private Microsoft.DirectX.Matrix Scale;
        private DxChartCanvas parentCanvas;

        private int subDivisions;

		private Axis parentAxis;
		
		private bool visible = true;
		private bool enabled = true;

		private System.Drawing.Drawing2D.DashStyle dashStyle;
		private int lineWidth = 1;
		private Color color;
		/// <summary>
		/// Either created here, with ownsPen true, or taken from the axis grid; Dispose releases it
		/// only in the first case.
		/// </summary>
		private Pen pen;
		private bool ownsPen;
		/// <summary>
		/// Number of evenly spaced lines per decade used by the logarithmic layout when it is
		/// greater than 1.
		/// </summary>
		private int subGridDivisions;

		#region Constructors
		internal SubGrid(Axis axis, DxChartCanvas canvas)
		{
			this.parentAxis = axis;
			// parentCanvas is still null here, so the setter's unsubscribe branch cannot run
			// during construction.
			this.ParentCanvas = canvas;

			// Without an existing axis sub grid, this one gets its own light gray pen and 5
			// subdivisions; otherwise it takes its settings from the axis.
			if (axis.SubGrid == null)
			{
				this.color = Color.LightGray;
				this.pen = new Pen(this.color, this.lineWidth);
				this.ownsPen = true;
				// This assignment raises OnSubDivisionsChanged, but that skips its rebuild because
				// linePoints is still null, which is why the calls below build the grid
				// explicitly.
				this.SubDivisions = 5;
			}
			else
			{
				this.color = axis.Grid.Color;
				this.pen = axis.Grid.Pen;
				this.SubDivisions = axis.SubGrid.SubDivisions;
			}

            Scale = new Microsoft.DirectX.Matrix();

            InitGridLine();
            Resize();
            SetGrid();
            // These four subscriptions are removed again only by the ParentCanvas setter.
            this.parentAxis.VisibleBaseTicksChanged += new EventHandler(parentAxis_BaseTicksChanged);
            this.parentAxis.VisibleChangedEvent += new EventHandler(ParentAxis_VisibleChangedEvent);
			this.parentAxis.EnabledChanged += new EventHandler(ParentAxis_EnabledChanged);
			this.ParentAxis.LogarithmicChanged += new EventHandler(ParentAxis_LogarithmicChanged);
        }

        private void InitGridLine()
        {
            // With no device nothing is created and linePoints stays null, so later rebuilds in
            // OnSubDivisionsChanged are skipped.
            if (parentCanvas.Device == null)
            {
                return;
            }
            linePoints = new List<Microsoft.DirectX.Vector3>();

            if (gridLine != null)
            {
                gridLine.Dispose();
            }
            gridLine = new Line(parentCanvas.Device);
            // OnLineWidthChanged later replaces this pattern scale with the line width.
            gridLine.Pattern = 0x55555555;
            gridLine.PatternScale = 3f;
        }

		#endregion

		#region Events
		public event EventHandler SubDivisionsChanged;
		public event EventHandler SubGridDivisionsChanged;
		public event EventHandler VisibleChanged;
		public event EventHandler DashStyleChanged;
		public event EventHandler LineWidthChanged;
		public event EventHandler ColorChanged;
		public event EventHandler EnabledChanged;

		protected virtual void OnSubDivisionsChanged()
		{
			if (SubDivisionsChanged != null)
			{
				SubDivisionsChanged(this, EventArgs.Empty);
			}

            // A null list means InitGridLine has not yet created the line, so there is nothing to
            // rebuild.
            if (this.linePoints != null)
            {
                SetGrid();
                Resize();
            }
		}

		protected virtual void OnVisibleChanged()
		{
			if (VisibleChanged != null)
			{
				VisibleChanged(this, EventArgs.Empty);
			}
            if (parentCanvas != null)
                parentCanvas.Invalidate();
		}

		protected virtual void OnDashStyleChanged()
		{
			if (DashStyleChanged != null)
			{
				DashStyleChanged(this, EventArgs.Empty);
			}

			this.Invalidate();
		}

		protected virtual void OnLineWidthChanged()
		{
			// Pattern scale follows the width, so the pattern's repeat length grows with thicker
			// lines.
			gridLine.Width = lineWidth;
			gridLine.PatternScale = lineWidth;

			if (LineWidthChanged != null)
			{
				LineWidthChanged(this, EventArgs.Empty);
			}

			this.Invalidate();
		}

		protected virtual void OnColorChanged()
		{
			// Changes the colour of whichever pen is held, which may be the axis grid's pen; the
			// segments themselves are drawn with the color field.
			pen.Color = color;

			if (ColorChanged != null)
			{
				ColorChanged(this, EventArgs.Empty);
			}

			this.Invalidate();
		}

		protected internal virtual void OnEnabledChanged()
		{
			if (EnabledChanged != null)
			{
				EnabledChanged(this, EventArgs.Empty);
			}

			// Resize is skipped when disabled because it only builds the matrix for an enabled
			// grid.
			if (enabled)
			{
				this.Resize();
			}

		    if (parentCanvas != null)
		        parentCanvas.Invalidate();
		}

		#endregion



		#region Properties
		internal DxChartCanvas ParentCanvas
		{
			get
			{
				return parentCanvas;
			}
			set
			{
				// When the canvas is replaced and the old canvas's chart no longer lists the axis
				// among its X or Y axes, the axis handlers are detached and the axis is dropped;
				// afterwards Invalidate and Render do nothing.
				if (parentCanvas != null && parentAxis != null)
				{
					if (!parentCanvas.ParentChart.XAxes.Contains(parentAxis) && !parentCanvas.ParentChart.YAxes.Contains(parentAxis))
					{
						parentAxis.VisibleBaseTicksChanged -= new EventHandler(parentAxis_BaseTicksChanged);
						parentAxis.VisibleChangedEvent -=new EventHandler(ParentAxis_VisibleChangedEvent);
						parentAxis.EnabledChanged -=new EventHandler(ParentAxis_EnabledChanged);
						parentAxis.LogarithmicChanged -= new EventHandler(ParentAxis_LogarithmicChanged);
						parentAxis = null;
					}
				}

				parentCanvas = value;
			}
		}		

		public int SubDivisions
		{
			get 
			{
				return subDivisions;
			}
			set
			{
				// Capped at 25 with no lower bound; 0 or 1 yields no lines in the subdivision
				// loops, which start at 1 and stop below SubDivisions.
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
		
		public Axis ParentAxis
		{
			get
			{
				return parentAxis;
			}
		}
		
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
					this.OnVisibleChanged();
				}
			}
		}
		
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
					this.OnEnabledChanged();
				}

				// Unlike the change check above, the resize and repaint run on every assignment,
				// even an unchanged one.
				if (enabled)
				{
					Resize();
				}
                if (parentCanvas != null)
				    parentCanvas.Invalidate();
			}
		}
		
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
					this.OnDashStyleChanged();
				}
			}
		}		
		
		public int LineWidth
		{
			get
			{
				return lineWidth;
			}
			set
			{
				// Clamped to at least 1; the GDI pen width is set here and the Direct3D line width
				// in OnLineWidthChanged.
				if (value < 1)
				{
					value = 1;
				}

				if (lineWidth != value)
				{
					lineWidth = value;
                    pen.Width = lineWidth;
					this.OnLineWidthChanged();
				}
			}
		}		
		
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
					this.OnColorChanged();
				}
			}
		}


		public Pen Pen
		{
			get 
			{
				return pen;
			}
		}

		public int SubGridDivisions
		{
			get 
			{
				return subGridDivisions;
			}
			set
			{
				if (subGridDivisions != value)
				{
					subGridDivisions = value;
					OnSubGridDivisionsChanged();
				}
			}
		}

		#endregion

		#region EventHandlers
		private void ParentAxis_LogarithmicChanged(object sender, EventArgs e)
		{
			this.SetGrid();
		}

        private void parentAxis_BaseTicksChanged(object sender, EventArgs e)
        {
            this.SetGrid();
        }

		private void ParentAxis_EnabledChanged(object sender, EventArgs e)
		{
		    if (parentCanvas != null)
		        parentCanvas.Invalidate();
		}

		private void ParentAxis_VisibleChangedEvent(object sender, EventArgs e)
		{
            if (parentCanvas != null)
                parentCanvas.Invalidate();
		}

		internal protected virtual void OnSubGridDivisionsChanged()
		{
			// The points are rebuilt before the matrix so both match the new layout before the
			// repaint.
			this.SetGrid();
            this.Resize();
			
			if (SubGridDivisionsChanged != null)
			{
				SubGridDivisionsChanged(this, EventArgs.Empty);
			}
			
            this.Invalidate();
		}
		#endregion

		#region Dispose
		protected bool disposed;
		public bool Disposed
		{
			get { return disposed; }
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					if (pen != null && ownsPen)
					{
						pen.Dispose();
					}
				}

                // The line is released from the finalizer path too, while the pen is only released
                // on an explicit Dispose.
                if (gridLine != null)
                {
                    gridLine.Dispose();
                }
			}
			disposed = true;
		}
		
		~SubGrid()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Methods
        private void SetGrid()
        {
            // Without a device linePoints has never been created, so the method leaves before
            // touching it.
            if (parentCanvas == null || parentCanvas.Device == null)
            {
                return;
            }
            // Clearing before the enabled check leaves a disabled grid with no points, which makes
            // Render return early.
            linePoints.Clear();
            
            if (!enabled)
            {
                return;
            }

            int baseTicks = parentAxis.VisibleBaseTicks;

            float w = 1000;
            float h = 1000;

            // Each base tick spans 1000 / VisibleBaseTicks units; for example 4 base ticks give
            // 250.
            float ticksize = h / baseTicks;

            if (!parentAxis.Logarithmic)
            {
                if (parentAxis.Direction == System.Windows.Forms.Orientation.Horizontal)
                {
                    // A horizontal axis gets vertical lines at fixed x spanning the full height;
                    // the vertical branch mirrors this with horizontal lines.
                    for (int baseTick = 0; baseTick <= baseTicks; baseTick++)
                    {
                        // Starting at 1 leaves out the base tick position itself; with ticksize
                        // 250 and SubDivisions 5, subticksize is 50 and lines fall 50, 100, 150
                        // and 200 past each base tick.
                        for (int sub = 1; sub < SubDivisions; sub++)
                        {
                            float subticksize = ticksize / SubDivisions;

                            float x = baseTick * ticksize + sub * subticksize;

                            linePoints.Add(new Microsoft.DirectX.Vector3(x, 0, 0));
                            linePoints.Add(new Microsoft.DirectX.Vector3(x, h, 0));
                        }
                    }
                }
                else
                {
                    for (int baseTick = 0; baseTick <= baseTicks; baseTick++)
                    {
                        for (int sub = 1; sub < SubDivisions; sub++)
                        {
                            float subticksize = ticksize / SubDivisions;

                            float y = baseTick * ticksize + sub * subticksize;

                            linePoints.Add(new Microsoft.DirectX.Vector3(0, y, 0));
                            linePoints.Add(new Microsoft.DirectX.Vector3(w, y, 0));
                        }
                    }
                }
            }
            else
            {
                if (parentAxis.Direction == System.Windows.Forms.Orientation.Horizontal)
                {
                    // With more than one sub grid division, a horizontal logarithmic axis gets a
                    // single line in the middle of each decade, 125 units in for ticksize 250.
                    if (this.SubGridDivisions > 1)
                    {
                        for (int baseTick = 0; baseTick <= baseTicks; baseTick++)
                        {
                            float x = baseTick * ticksize + ticksize / 2;

                            linePoints.Add(new Microsoft.DirectX.Vector3(x, 0, 0));
                            linePoints.Add(new Microsoft.DirectX.Vector3(x, h, 0));
                        }
                    }
                    else
                    {
                        for (int baseTick = 0; baseTick <= baseTicks; baseTick++)
                        {
                            for (int sub = 1; sub < SubDivisions; sub++)
                            {
                                // Places lines at the logarithm of evenly spaced values within the
                                // decade; for SubDivisions 5 these are log10 of 2, 4, 6 and 8,
                                // about 0.301, 0.602, 0.778 and 0.903, giving offsets of about
                                // 75.3, 150.5, 194.6 and 225.8 for ticksize 250.
                                float logvalue = (float)Math.Log10((float)10 / SubDivisions * sub);

                                float x = baseTick * ticksize + logvalue * ticksize;

                                linePoints.Add(new Microsoft.DirectX.Vector3(x, 0, 0));
                                linePoints.Add(new Microsoft.DirectX.Vector3(x, h, 0));
                            }
                        }
                    }
                }
                else
                {
                    if (this.SubGridDivisions > 1)
                    {
                        for (int baseTick = 0; baseTick <= baseTicks; baseTick++)
                        {
                            for (int subGrid = 1; subGrid < SubGridDivisions; subGrid++)
                            {
                                // Puts SubGridDivisions - 1 evenly spaced lines in each decade;
                                // for 4 divisions and ticksize 250 they fall 62.5, 125 and 187.5
                                // past the tick.
                                float y = baseTick * ticksize + subGrid * (float)ticksize / SubGridDivisions;

                                linePoints.Add(new Microsoft.DirectX.Vector3(0, y, 0));
                                linePoints.Add(new Microsoft.DirectX.Vector3(w, y, 0));
                            }
                        }
                    }
                    else
                    {
                        for (int baseTick = 0; baseTick <= baseTicks; baseTick++)
                        {
                            for (int sub = 1; sub < SubDivisions; sub++)
                            {
                                float logvalue = (float)Math.Log10((float)10 / SubDivisions * sub);

                                float y = baseTick * ticksize + logvalue * ticksize;

                                linePoints.Add(new Microsoft.DirectX.Vector3(0, y, 0));
                                linePoints.Add(new Microsoft.DirectX.Vector3(w, y, 0));
                            }
                        }
                    }
                }
            }


            Invalidate();

        }
		
        internal void Render()
        {         
				
			// Fewer than two points cannot form a segment.
			if (this.linePoints.Count <= 1)
			    return;

		    if (!this.visible | !this.enabled)
		        return;

		    if (this.parentAxis == null)
		        return;

		    if (!this.parentAxis.Enabled)
		        return;

            // Each pair is drawn as its own two-point strip, so the segments are not joined to
            // each other.
            for (int i = 0; i < linePoints.Count; i += 2)
            {                
                gridLine.DrawTransform(new Microsoft.DirectX.Vector3[2] { linePoints[i], linePoints[i + 1] }, Scale, color);
            }
        }
		#endregion

		/// <summary>
		/// Recreates the line on the canvas's current device before rebuilding the points.
		/// </summary>
		internal void Reset()
		{
            InitGridLine();
			this.SetGrid();
		}

        void Invalidate()
        {
            if (parentCanvas != null && parentAxis != null)
            {
                // Repaints only when the axis is enabled and visible and this grid is visible.
                if ((parentAxis.Enabled) && (parentAxis.Visible) & Visible)
                {
                    parentCanvas.Invalidate();
                }
            }
        }

        internal void Resize()
        {
            if (enabled)
            {
                // Ratio of the drawable canvas area to the whole client area, used as the final
                // scale.
                float scaleX = (float)parentCanvas.CanvasRect.Width / parentCanvas.ClientRectangle.Width;
                float scaleY = (float)parentCanvas.CanvasRect.Height / parentCanvas.ClientRectangle.Height;

                Scale = Microsoft.DirectX.Matrix.Scaling(scaleX, scaleY, 1);
                // With DirectX row vectors the leftmost matrix applies first, so a point is scaled
                // by 0.002, shifted by -1, and then scaled by the ratio; x = 0 maps to -scaleX, x
                // = 500 to 0 and x = 1000 to scaleX.
                Scale = Microsoft.DirectX.Matrix.Multiply(Microsoft.DirectX.Matrix.Translation(-1f, -1f, 0f), Scale);
                Scale = Microsoft.DirectX.Matrix.Multiply(Microsoft.DirectX.Matrix.Scaling(0.002f, 0.002f, 1), Scale);
            }
        }
    }
}
