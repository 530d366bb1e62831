/*
 * Supplies the GDI+ chart canvas and the objects drawn on it. ChartFactory creates a
 * GdiChartCanvas. ChartingCursorPoint paints a point marker with optional crosshair lines, circle
 * and cross. CursorLine paints a horizontal or vertical cursor line with an optional shaded band
 * and label. Both cursor classes turn positions given as fractions of CanvasRect into pixels, with
 * y counted up from the bottom, and invalidate the canvas control when a relevant property
 * changes. When released through SetAsFree they are handed to the canvas buffer for reuse, and are
 * disposed only if the canvas is missing or refuses them.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
  using TwinCAT.Scope2.Charting.ChartingBase;
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;

  /// <summary>
  /// To create an instance of Chart.
  /// </summary>
  public class ChartFactory : ChartFactoryBase
  {
    /// <summary>
    /// Win32 call that sets the DPI awareness of the calling thread; CreateChart calls it only when
    /// SUPPORT_DPIAWARENESSCONTEXT is set.
    /// </summary>
    [DllImport("User32.dll")]
    public static extern int SetThreadDpiAwarenessContext(IntPtr dpiContext);

    /// <summary>
    /// Use the instance only to create chart.
    /// </summary>
    public static readonly ChartFactoryBase Instance = new ChartFactory();
    /// <summary>
    /// The shared Instance field holds one ready-made factory, but the constructor stays public.
    /// </summary>
    public ChartFactory() { }
    /// <summary>
    /// Creates the chart
    /// </summary>
    /// <returns></returns>
    public override ChartCanvasBase CreateChart(Chart parent)
    {
      if(SUPPORT_DPIAWARENESSCONTEXT)
      {
        // -2 is the documented DPI_AWARENESS_CONTEXT_SYSTEM_AWARE handle. It affects only the
        // calling thread, so the chart must be created on the thread that will own its window.
        SetThreadDpiAwarenessContext(new IntPtr(-2));
      }
      // Each call builds a new GdiChartCanvas for parent.
      return new GdiChartCanvas(parent);
    }

  }

  /// <summary>
  /// To create your own cursor type.
  /// </summary>
  public class ChartingCursorPoint : ChartingBase.ChartingCursorPoint
  {
    /// <summary>
    /// Canvas whose CanvasRect positions the marker and which is invalidated on changes; set to
    /// null by Dispose.
    /// </summary>
    private GdiChartCanvas canvas;
    /// <summary>
    /// pen draws the circle and cross, linePen the crosshair lines; the On...Changed overrides keep
    /// both in step with the properties.
    /// </summary>
    private Pen pen;
    private Pen linePen;

    /// <summary>
    /// Creates a cursor and bind it to the given canvas.
    /// </summary>
    /// <param name="canvas"></param>
    public ChartingCursorPoint(GdiChartCanvas canvas) : base()
    {
      this.canvas = canvas;
      this.pen = new Pen(this.Color, (float)this.LineWidth);
      this.linePen = new Pen(this.MarkerLineColor, (float)this.MarkerLineWidth);
      this.InvalidateLayout();
    }

    protected override ChartCanvasBase _ParentCanvas
    {
      get
      {
        return this.canvas;
      }
    }

    /// <summary>
    /// Readies a pooled instance: base Init runs first, then the canvas is rebound, so
    /// InvalidateLayout reaches the new canvas.
    /// </summary>
    internal void Init(GdiChartCanvas canvas)
    {
      this.Init();
      this.canvas = canvas;
      this.InvalidateLayout();
    }

    /// <summary>
    /// Use this method instead of Dispose().
    /// </summary>
    public override void SetAsFree()
    {
      base.SetAsFree();

      // With no canvas, or when AddToBuffer returns false, nothing will reuse this object, so it
      // is disposed to free its pens.
      if (this.canvas == null || !this.canvas.AddToBuffer(this))
      {
        // could not be put into the buffer -> dispose
        this.Dispose();
      }
    }

    /// <summary>
    /// Cleans up.
    /// </summary>
    /// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The canvas reference is dropped and both pens are released on every call, whatever
			// disposing is.
			base.Dispose(disposing);
			this.canvas = null;
			this.pen.Dispose();
			this.linePen.Dispose();
		}

    /// <summary>
    /// Invalidates the bound canvas.
    /// </summary>
		protected override void InvalidateLayout()
		{
			// The null check covers calls made while no canvas is bound.
			base.InvalidateLayout();
			if (this.canvas != null)
			{
				((Control)this.canvas).Invalidate();
			}
		}

		#region protected methods

    protected override void OnColorChanged()
    {
      base.OnColorChanged();
      // The pens stay null until the constructor body runs, so calls before that, for example from
      // the base constructor, skip the update.
      if (this.pen != null)
      {
        this.pen.Color = this.Color;
      }
      if (this.linePen != null)
      {
        // linePen follows MarkerLineColor, so one colour change refreshes both pens.
        this.linePen.Color = this.MarkerLineColor;
      }
    }

    protected override void OnLineWidthChanged()
    {
      base.OnLineWidthChanged();
      if (this.pen != null)
      {
        this.pen.Width = (float)this.LineWidth;
      }
      if (this.linePen != null)
      {
        this.linePen.Width = (float)this.MarkerLineWidth;
      }
    }

    protected override void OnDashStyleChanged()
    {
      base.OnDashStyleChanged();
      if (this.linePen != null)
      {
        // Only the crosshair lines take the dash style; pen's dash style is never changed here.
        this.linePen.DashStyle = this.DashStyle;
      }
    }

		#endregion
		#region painting

    private void _PaintMarker(Graphics graphics)
    {
      // Turns the fractional position into pixels inside CanvasRect, y counted up from the bottom
      // and rounded up. Example: top 10, height 200, YPosition 0.25 gives 10 + 200 - 50 = 160.
      int myPosY = (int) Math.Ceiling(this.canvas.CanvasRect.Top + this.canvas.CanvasRect.Height - this.canvas.CanvasRect.Height * this.YPosition);
      int myPosX = (int)Math.Ceiling(this.canvas.CanvasRect.Left + this.canvas.CanvasRect.Width * this.XPosition);
      // With an odd marker line width the centre moves one pixel left and up.
      if(this.linePen.Width % 2 == 1)
      {
        myPosY--;
        myPosX--;
      }
      // The crosshair spans the whole control, not just CanvasRect: x from 0 to Width, y from the
      // bottom (Height) to the top (0).
      int minX = 0;
      int maxX = ((Control)this.canvas).Width;
      int minY = ((Control)this.canvas).Height;
      int maxY = 0;
      if (((int)this.MarkerType & (int)MarkerType.Cross) == (int)MarkerType.Cross)
      {
        int leftEnd = myPosX;
        int rightBegin = myPosX;
        int topBegin = myPosY;
        int topEnd = myPosY;
        // A gap is left around the centre: half of Size when a circle is drawn too, otherwise half
        // of LineWidth. Example: Size 10 at x 100 ends the left line at 95 and starts the right
        // one at 105.
        if(((int)this.MarkerType & (int)MarkerType.Circle) == (int)MarkerType.Circle)
        {
          leftEnd -= this.Size/2;
          rightBegin += this.Size/2;
          topEnd += this.Size / 2;
          topBegin -= this.Size / 2;
        }
        else
        {
          leftEnd -= this.LineWidth / 2;
          rightBegin += this.LineWidth / 2;
          topEnd += this.LineWidth / 2;
          topBegin -= this.LineWidth / 2;
        }
        graphics.DrawLine(this.linePen, new Point(minX, myPosY), new Point(leftEnd, myPosY));
        graphics.DrawLine(this.linePen, new Point(rightBegin, myPosY), new Point(maxX, myPosY));
        graphics.DrawLine(this.linePen, new Point(myPosX, minY), new Point(myPosX, topEnd));
        graphics.DrawLine(this.linePen, new Point(myPosX, topBegin), new Point(myPosX, maxY));
      }
      else if (((int)this.MarkerType & (int)MarkerType.Circle) == (int)MarkerType.Circle)
      {
        // only circle
        int leftEnd = this.canvas.CanvasRect.Left;
        // With only a circle, short lines are drawn in the margins: horizontally from the
        // control's left edge to CanvasRect.Left, and vertically from the bottom edge up to Height
        // minus CanvasRect.Top.
        int topEnd = ((Control)this.canvas).Height - this.canvas.CanvasRect.Top;
        graphics.DrawLine(this.linePen, new Point(minX, myPosY), new Point(leftEnd, myPosY));
        graphics.DrawLine(this.linePen, new Point(myPosX, minY), new Point(myPosX, topEnd));
      }
    }

    private void _PaintCircle(Graphics graphics)
    {
      if(((int)this.MarkerType & (int)MarkerType.Circle) == (int)MarkerType.Circle)
      {
        // The circle is filled with the pen's brush only when Fill is set and Marker is not. Its
        // outline is drawn in every circle case, centred on the position with diameter Size.
        if (((int)this.MarkerType & (int)MarkerType.Fill) == (int)MarkerType.Fill && ((int)this.MarkerType & (int)MarkerType.Marker) != (int)MarkerType.Marker)
        {
          graphics.FillEllipse(this.pen.Brush, new RectangleF(this.canvas.CanvasRect.Left + this.canvas.CanvasRect.Width * this.XPosition - this.Size/2, this.canvas.CanvasRect.Top + this.canvas.CanvasRect.Height - this.canvas.CanvasRect.Height * this.YPosition - this.Size / 2, this.Size, this.Size));
        }
        graphics.DrawEllipse(this.pen, new RectangleF(this.canvas.CanvasRect.Left + this.canvas.CanvasRect.Width * this.XPosition - this.Size / 2, this.canvas.CanvasRect.Top + this.canvas.CanvasRect.Height - this.canvas.CanvasRect.Height * this.YPosition - this.Size / 2, this.Size, this.Size));
      }
    }

    private void _PaintCross(Graphics graphics)
    {
      if (((int)this.MarkerType & (int)MarkerType.Marker) == (int)MarkerType.Marker)
      {
        // The arms use a pen half as wide as pen, rounded up, then one wider when its parity
        // differs from LineWidth * 5. Example: pen width 3 and LineWidth 3 give ceil(1.5) = 2, and
        // 15 is odd, so 3.
        int lineWidth = (int)Math.Ceiling(this.pen.Width * 0.5f);
        if (this.LineWidth * 5 % 2 != lineWidth % 2)
        {
          lineWidth++;
        }
        // A clone keeps the shared pen's width unchanged; it is disposed at the end of the method.
        Pen innerPen = (Pen)this.pen.Clone();
        innerPen.Width = lineWidth;
        // Positions here are rounded to the nearest pixel, while _PaintMarker rounds up.
        int myPosX = (int)Math.Round(this.canvas.CanvasRect.Left + this.canvas.CanvasRect.Width * this.XPosition);
        int myPosY = (int)Math.Round(this.canvas.CanvasRect.Top + this.canvas.CanvasRect.Height - this.canvas.CanvasRect.Height * this.YPosition);
        int topLine = myPosX;
        int botLine = myPosX;
        // Four arms of length Size go out from the centre: up, down, left, then right. Without
        // Fill each arm stops lineWidth short of the centre, leaving the middle open; with Fill
        // the arms meet.
        int rightLine = myPosY + 1;
        int leftLine = rightLine - this.Size;
        if (((int)this.MarkerType & (int)MarkerType.Fill) != (int)MarkerType.Fill)
        {
          rightLine -= lineWidth;
        }
        graphics.DrawLine(innerPen, topLine, leftLine, botLine, rightLine);
        leftLine = myPosY;
        rightLine = leftLine + this.Size;
        if (((int)this.MarkerType & (int)MarkerType.Fill) != (int)MarkerType.Fill)
        {
          leftLine += lineWidth;
        }
        graphics.DrawLine(innerPen, topLine, leftLine, botLine, rightLine);
        leftLine = myPosY;
        rightLine = leftLine;
        botLine = myPosX + 1;
        topLine = botLine - this.Size;
        if (((int)this.MarkerType & (int)MarkerType.Fill) != (int)MarkerType.Fill)
        {
          botLine -= lineWidth;
        }
        graphics.DrawLine(innerPen, topLine, leftLine, botLine, rightLine);
        topLine = myPosX;
        botLine = topLine + this.Size;
        if (((int)this.MarkerType & (int)MarkerType.Fill) != (int)MarkerType.Fill)
        {
          topLine += lineWidth;
        }
        graphics.DrawLine(innerPen, topLine, leftLine, botLine, rightLine);
        innerPen.Dispose();
      }
    }

    internal void Paint(Graphics graphics)
    {
      // The crosshair lines are painted first, so the circle and cross lie over them.
      if (this.Visible)
      {
        this._PaintMarker(graphics);
        this._PaintCircle(graphics);
        this._PaintCross(graphics);
      }
    }
    #endregion
	}

	/// <summary>
	/// Internal class for cursor-drawing.
	/// </summary>
	internal class CursorLine : ChartingBase.CursorLine
	{
		/// <summary>
		/// Line end points in pixels, recomputed by SetPoints when position, direction, pen, border
		/// width or the canvas rectangle changes.
		/// </summary>
		private PointF point1;
		private PointF point2;
		private PointF pText; // text position
		/// <summary>
		/// Label format, vertical for vertical cursors and default otherwise; SetPoints replaces it
		/// on each call.
		/// </summary>
		private StringFormat sf;

		internal CursorLine(GdiChartCanvas parentCanvas, ChartingBase.Cursor cursor) :
			base(cursor)
    {
      // MeasureText must run before SetPoints, because the vertical label position uses the
      // measured textSize.
      this.ParentCanvas = parentCanvas;
      this.MeasureText();
      this.SetPoints();
    }

    /// <summary>
    /// Rebinds a pooled instance to a new cursor and canvas and recomputes text size and points, as
    /// the constructor does.
    /// </summary>
    public void InitClass(GdiChartCanvas parentCanvas, ChartingBase.Cursor cursor)
    {
      this.Cursor = cursor;
      this.ParentCanvas = parentCanvas;
      this.MeasureText();
      this.SetPoints();
    }

    /// <summary>
    /// free the object.
    /// </summary>
    public override void SetAsFree()
		{
      if (this.parentCanvas == null || !this.parentCanvas.AddToBuffer(this))
      {
        // could not be put into the buffer -> dispose
        this.Dispose();
      }
    }

    protected override void OnBeforeCursorChanged()
    {
      // Handlers are removed from the outgoing cursor here and added to the new one in
      // OnCursorChanged, so only the current cursor invalidates the canvas. The AbsCursor cast
      // throws if the cursor is of another type.
      base.OnBeforeCursorChanged();
      if (this.Cursor != null)
      {
        this.Cursor.VisibleChanged -= this.cursor_VisibleChanged;
        this.Cursor.LineWidthChanged -= this.cursor_LineWidthChanged;
        ((AbsCursor)this.Cursor).DashStyleChanged -= this.cursor_DashStyleChanged;
        this.Cursor.ColorChanged -= this.cursor_ColorChanged;
      }
    }

    protected override void OnCursorChanged()
    {
      base.OnCursorChanged();
      // binding...
      if (this.Cursor != null)
      {
        this.Cursor.VisibleChanged += this.cursor_VisibleChanged;
        this.Cursor.LineWidthChanged += this.cursor_LineWidthChanged;
        ((AbsCursor)this.Cursor).DashStyleChanged += this.cursor_DashStyleChanged;
        this.Cursor.ColorChanged += this.cursor_ColorChanged;
      }
    }

    private void cursor_ColorChanged(object sender, EventArgs e)
    {
      ((Control)this.parentCanvas).Invalidate();
    }

    private void cursor_DashStyleChanged(object sender, EventArgs e)
    {
      ((Control)this.parentCanvas).Invalidate();
    }

    /// <summary>
    /// A direction change moves the line to the other axis, so the points are recalculated too.
    /// </summary>
    protected override void Cursor_DirectionChanged(object sender, EventArgs e)
    {
      ((Control)this.parentCanvas).Invalidate();
      this.SetPoints();
    }


    private void cursor_LineWidthChanged(object sender, EventArgs e)
    {
      ((Control)this.parentCanvas).Invalidate();
    }

    protected override void Cursor_LineVisibilityChanged(object sender, EventArgs e)
    {
      ((Control)this.parentCanvas).Invalidate();
    }

    private void cursor_VisibleChanged(object sender, EventArgs e)
    {
      ((Control)this.parentCanvas).Invalidate();
    }

    /// <summary>
    /// Text visibility changes the label size used by SetPoints; no invalidation is requested here.
    /// </summary>
    protected override void Cursor_VisibleTextChanged(object sender, EventArgs e)
		{
			this.MeasureText();
			this.SetPoints();
		}

		protected override void Cursor_TextChanged(object sender, EventArgs e)
		{
			this.MeasureText();
			this.SetPoints();
			((Control)this.parentCanvas).Invalidate();
		}

		protected override void Cursor_PositionChanged(object sender, EventArgs e)
		{
			this.SetPoints();
			((Control)this.parentCanvas).Invalidate();
		}

		protected override void Cursor_PenChanged(object sender, EventArgs e)
		{
			this.SetPoints();
			((Control)this.parentCanvas).Invalidate();
		}

		protected override void Cursor_BorderWidthChanged(object sender, EventArgs e)
		{
			this.SetPoints();
			((Control)this.parentCanvas).Invalidate();
		}

		#region internal methods

		/// <summary>
		/// Returns parentCanvas as a GdiChartCanvas, or null when it is another type.
		/// </summary>
		internal GdiChartCanvas ParentCanvas
		{
			get
			{
				return this.parentCanvas as GdiChartCanvas;
			}
			set
			{
				this.parentCanvas = value;
			}
		}
		#endregion

		#region protected methods

		/// <summary>
		/// Keeps the cached pixel points in line with a resized canvas area.
		/// </summary>
		protected override void parentCanvas_CanvasRectChanged(object sender, EventArgs e)
		{
			base.parentCanvas_CanvasRectChanged(sender, e);
			this.SetPoints();
		}

		#endregion

		#region paint

		internal void Paint(Graphics graphics)
		{
			// SetPoints takes the same lock, so painting never sees half-updated points.
			lock (this.CursorChangeLock)
			{
				if (this.Cursor == null || this.Cursor.Disposed == true)
				{
					return;
				}
				if (this.Cursor.Visible == true && this.Cursor.IsInsideCharting == true)
				{
					// The band spans Position ± BorderWidth, clamped to 0..1, and is filled with
					// the pen colour at alpha 50. Example: top 0, height 100, Position 0.9,
					// BorderWidth 0.2 clamps the upper edge to 1, so y1 = 0, and puts the lower
					// edge at 0.7, so y2 = 30.
					if (this.Cursor.BorderWidth > 0)
					{
						if (this.Cursor.Direction == CursorDirection.Horizontal)
						{
							int y1 = (int)(this.parentCanvas.CanvasRect.Top + this.parentCanvas.CanvasRect.Height - this.parentCanvas.CanvasRect.Height * ((this.Cursor.Position + this.Cursor.BorderWidth) <= 1 ? this.Cursor.Position + this.Cursor.BorderWidth : 1));
							int y2 = (int)(this.parentCanvas.CanvasRect.Top + this.parentCanvas.CanvasRect.Height - this.parentCanvas.CanvasRect.Height * ((this.Cursor.Position - this.Cursor.BorderWidth) >= 0 ? this.Cursor.Position - this.Cursor.BorderWidth : 0));
							graphics.FillRectangle(new SolidBrush(Color.FromArgb(50, this.Cursor.Pen.Color)), new Rectangle((int)this.point1.X, y1, (int)this.point2.X - (int)this.point1.X, y2 - y1));
						}
						else
						{
							int x1 = (int)(this.parentCanvas.CanvasRect.Left + this.parentCanvas.CanvasRect.Width * ((this.Cursor.Position - this.Cursor.BorderWidth) >= 0 ? this.Cursor.Position - this.Cursor.BorderWidth : 0));
							int x2 = (int)(this.parentCanvas.CanvasRect.Left + this.parentCanvas.CanvasRect.Width * ((this.Cursor.Position + this.Cursor.BorderWidth) <= 1 ? this.Cursor.Position + this.Cursor.BorderWidth : 1));
							graphics.FillRectangle(new SolidBrush(Color.FromArgb(50, this.Cursor.Pen.Color)), new Rectangle(x1, (int)this.point1.Y, x2 - x1, (int)this.point2.Y - (int)this.point1.Y));
						}
					}
					if (this.Cursor.LineVisibility == true)
					{
						graphics.DrawLine(this.Cursor.Pen, this.point1, this.point2);
					}
					if (this.Cursor.VisibleText == true)
					{
						// Vertical labels are drawn at the origin after moving it to pText and
						// turning it 180°. ResetTransform then returns the Graphics to identity,
						// which also drops any transform the caller had set.
						if (this.Cursor.Direction == CursorDirection.Vertical)
						{
							graphics.TranslateTransform(this.pText.X, this.pText.Y);
							graphics.RotateTransform(180); //180° is default for cursors!
							graphics.DrawString(this.Cursor.Text, ((Control)this.parentCanvas).Font, this.Cursor.Pen.Brush, 0, 0, this.sf);
							graphics.ResetTransform();
						}
						else
						{
							graphics.DrawString(this.Cursor.Text, ((Control)this.parentCanvas).Font, this.Cursor.Pen.Brush, this.pText, this.sf);
						}
					}
				}
			}//end lock

		}
		#endregion

		#region private methods
		private void SetPoints()
		{
			lock (this.CursorChangeLock)
			{
				if (this.Cursor != null && this.Cursor.Disposed == false)
				{
					// Position is a fraction of CanvasRect: horizontal lines measure it up from
					// the bottom edge, vertical lines right from the left edge.
					float p; //calculate the absolute position of cursor-line
					if (this.Cursor.Direction == CursorDirection.Horizontal)
					{
						p = this.parentCanvas.CanvasRect.Top + this.parentCanvas.CanvasRect.Height - this.parentCanvas.CanvasRect.Height * (float)this.Cursor.Position;
						this.point1 = new PointF(this.parentCanvas.CanvasRect.Left, p);
						this.point2 = new PointF(this.parentCanvas.CanvasRect.Right, p);
						//text position
						if (this.Cursor.Position <= 0.5)
						{
							// At or below the middle the label is raised one font height above the
							// line; higher up it starts at the line itself.
							this.pText = new PointF(this.point1.X, this.point1.Y - this.ParentCanvas.fontHeight);
						}
						else
						{
							this.pText = this.point1;
						}
						this.sf = new StringFormat();
					}
					else
					{
						p = this.parentCanvas.CanvasRect.Left + this.parentCanvas.CanvasRect.Width * (float)this.Cursor.Position;
						this.point1 = new PointF(p, this.parentCanvas.CanvasRect.Top);
						this.point2 = new PointF(p, this.parentCanvas.CanvasRect.Bottom);
						//text position
						float textPosX = this.point1.X + this.Cursor.Pen.Width + 2 + this.textSize.Height;
						float textPosY = this.point1.Y + this.textSize.Width * 1.05f - 5;
						// Past the middle the label moves up against the line, and when the canvas
						// is taller than the text its anchor moves to the bottom edge.
						if (this.Cursor.Position > 0.5)
						{
							textPosX = this.point1.X + 2;
							if (this.parentCanvas.CanvasRect.Height > this.textSize.Width)
							{
								textPosY = this.point2.Y;
							}
						}
						this.pText = new PointF(textPosX, textPosY);
						this.sf = new StringFormat(StringFormatFlags.DirectionVertical);
					}
				}
			}//end lock
		}

		#endregion

		#region dispose

    protected override void Dispose(bool disposing)
    {
      // disposed is set after the base cleanup; Paint and SetPoints check Cursor.Disposed, not
      // this flag.
      base.Dispose(disposing);

      this.disposed = true;
    }

		#endregion

	}
}
