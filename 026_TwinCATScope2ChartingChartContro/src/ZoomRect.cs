/*
 * Draws a translucent filled rectangle over the chart canvas to mark a zoom selection. Setting
 * ZoomRectangle converts the pixel rectangle into a 0 to 10000 space measured from the canvas
 * margin, with y flipped so that 0 is the bottom, and then disposes the vertex buffer. Render sees
 * the disposed buffer, recreates it, fills its four corners through FillPane and draws it as a
 * two-triangle strip with alpha blending. Color changes and Reset take the same
 * dispose-and-rebuild path.
 */
using System;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using TwinCAT.Scope2.Charting;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
	public class ZoomRect : IDisposable
	{
		private VertexBuffer pane;
		private DxChartCanvas parentCanvas;

		private bool visible;

		private float left;
		private float right;
		private float bottom;
		private float top;
		private System.Drawing.Rectangle zoomRect;
		private Color color; 
		
		internal ZoomRect(DxChartCanvas parentCanvas)
		{
			this.parentCanvas = parentCanvas;

			// An alpha of 100 out of 255 lets the chart show through the rectangle.
			color = Color.FromArgb(100, Color.Blue);
			visible = true;

			pane = new VertexBuffer(typeof(CustomVertex.PositionColored), 4, parentCanvas.Device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Managed);
		}

		public DxChartCanvas ParentCanvas
		{
			get 
			{
				return parentCanvas;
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
                // Only the area of the current rectangle is repainted.
                parentCanvas.Invalidate(zoomRect);
			}
		}

		public Rectangle ZoomRectangle 
		{
			get 
			{
                return zoomRect;
			}
			set 
			{
				if (zoomRect != value)
				{
					zoomRect = value;

					// For example, with a canvas 500 wide, a left margin of 20 and zoomRect.Left
					// 70, left is (70 - 20) * 10000 / 500 = 1000.
					left = ((float)zoomRect.Left - parentCanvas.Margin.Left) * 10000 / parentCanvas.CanvasRect.Width;
					right = (zoomRect.Right - parentCanvas.Margin.Left) * 10000f / parentCanvas.CanvasRect.Width;
					// Measured from the canvas bottom; with height 400, top margin 10 and Bottom
					// 210, bottom is (400 - 210 + 10) * 10000 / 400 = 5000.
					bottom = (parentCanvas.CanvasRect.Height - zoomRect.Bottom + parentCanvas.Margin.Top) * (float)10000 / parentCanvas.CanvasRect.Height;
					top = (parentCanvas.CanvasRect.Height - (float)zoomRect.Top + parentCanvas.Margin.Top) * (float)10000 / parentCanvas.CanvasRect.Height;
					
					// Disposing the buffer marks it stale, and the next Render recreates and
					// refills it from these values.
					this.pane.Dispose();                    

					parentCanvas.Invalidate();
				}
			}
		}

		public Color Color
		{
			get { return color; }
			set 
			{
				color = value;							
				this.pane.Dispose();
				this.parentCanvas.Invalidate();
			}
		}

		private void FillPane()
		{
            if (parentCanvas.Device == null)
            {
                return;
            }

			int argbColor = this.color.ToArgb();

			// Only negative values are clamped to 0; there is no upper clamp.
			CheckBounds();

            CustomVertex.PositionColored[] verts = new CustomVertex.PositionColored[4];

            // Corner order bottom-left, top-left, bottom-right, top-right lets a triangle strip of
            // two triangles cover the rectangle.
            verts[0] = new CustomVertex.PositionColored(left, bottom, 0, argbColor);
            verts[1] = new CustomVertex.PositionColored(left, top, 0, argbColor);
            verts[2] = new CustomVertex.PositionColored(right, bottom, 0, argbColor);
            verts[3] = new CustomVertex.PositionColored(right, top, 0, argbColor);
            
            pane.SetData(verts, 0, LockFlags.None);
		}

        public void Render()
        {
            if (parentCanvas.Device == null || parentCanvas.Device.Disposed)
            {
                return;
            }

            lock (this.pane)
            {
                // Inside the lock, a disposed buffer is recreated and refilled before drawing.
                if (!disposed && visible)
                {
                    // Any exception while drawing is ignored, so that frame simply lacks the
                    // rectangle.
                    try
                    {
                        if (pane.Disposed)
                        {
                            this.pane = new VertexBuffer(typeof(CustomVertex.PositionColored), 4, parentCanvas.Device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Managed);
                            this.FillPane();
                        }

                        Device d = parentCanvas.Device;

                        // Blending is switched on and lighting off for the draw, then set back to
                        // lighting on and blending off, not to their earlier values.
                        d.RenderState.AlphaBlendEnable = true;
                        d.RenderState.Lighting = false;
                        d.VertexFormat = CustomVertex.PositionColored.Format;
                        d.SetStreamSource(0, pane, 0);
                        d.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                        d.RenderState.Lighting = true;
                        d.RenderState.AlphaBlendEnable = false;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
			
		private void CheckBounds()
		{						
			if (left < 0)
			{
				left = 0;
			}

			if (right < 0)
			{									
				right = 0;
			}

			if (bottom < 0)
			{				
				bottom = 0;
			}

			if (top < 0)
			{		
				top = 0;
			}
		}

		/// <summary>
		/// The buffer is rebuilt on the next Render on the canvas's current device.
		/// </summary>
		internal void Reset()
		{
			this.pane.Dispose();
		}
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
					// Asks the canvas to repaint on an explicit Dispose, while the buffer is
					// released on both the Dispose and finalizer paths.
					if (parentCanvas != null)
					{
						parentCanvas.Invalidate();
					}
				}

				if (pane != null)
				{
					pane.Dispose();
				}
			}
			disposed = true;
		}

		~ZoomRect()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
