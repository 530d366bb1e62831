/*
 * Draws a chart cursor point with Direct3D on a DxChartCanvas: guide lines through the cursor, an
 * outlined or filled circle, and a four-arm cross, each switched on by flags in the base
 * MarkerType. Resize stores a matrix built from the chart rectangle. Render turns that matrix into
 * per-axis scaling factors and size ratios, which the three drawing helpers then read, so those
 * values are only valid once Render has set them. The Line objects are device resources: Reset
 * disposes and rebuilds them whenever the canvas or marker type changes, and each helper skips any
 * shape whose Line is null. SetAsFree either hands the instance back to the canvas or disposes it.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
	/// <summary>
	/// Direct3D drawing for the base cursor point, which supplies position, size, colors, widths,
	/// margins and marker flags.
	/// </summary>
	internal class ChartingCursorPoint
        : TwinCAT.Scope2.Charting.ChartingBase.ChartingCursorPoint
	{
		/// <summary>
		/// Triangle-fan vertices for the filled circle; rebuilt on every fill draw and released in
		/// Dispose.
		/// </summary>
		private VertexBuffer fillPointsBuffer;
		private CustomVertex.PositionOnly[] fillPointsVerts;
		/// <summary>
		/// Set by Render to Size*10000/(canvas dimension*diameter), so that the 0.0002 factor in
		/// the transforms maps local circle units onto clip space.
		/// </summary>
		private float heightRatio;
		private float widthRatio;
		/// <summary>
		/// Share of the canvas that the series area covers on each axis, derived in Render from
		/// Scale; for example about 0.8 when the chart rectangle is 800 of 1000 client pixels wide.
		/// </summary>
		private float seriesXScaling;
		private float seriesYScaling;
		/// <summary>
		/// Guide lines through the cursor in cross mode, or short ticks at the series-area edges in
		/// circle-only mode.
		/// </summary>
		private Line xPositionMarker;
		private Vector3[] xPosPoints;
		private Line yPositionMarker;
		private Vector3[] yPosPoints;
		private Line circle;
		/// <summary>
		/// Closed circle outline in local units; the last of its 31 points repeats the first.
		/// </summary>
		private Vector3[] points;
		private Line topCrossLine;
		private Vector3[] topCrossLine_Points;
		private Line bottomCrossLine;
		private Vector3[] bottomCrossLine_Points;
		private Line leftCrossLine;
		private Vector3[] leftCrossLine_Points;
		private Line rightCrossLine;
		private Vector3[] rightCrossLine_Points;
		/// <summary>
		/// Local units per marker Size: a coordinate of 200 lands Size pixels from the cursor
		/// center.
		/// </summary>
		private const int diameter = 200;
		private DxChartCanvas parentCanvas;
		/// <summary>
		/// Written by Resize; Render reads only its M11, M22, M41 and M42 entries.
		/// </summary>
		private Matrix Scale;

	/// <summary>
	/// Assigning a different canvas rebuilds the device Lines through Reset; assigning the same
	/// canvas does nothing.
	/// </summary>
	internal DxChartCanvas ParentCanvas
	{
		get
		{
			return this.parentCanvas;
		}
		set
		{
			if (this.parentCanvas != value)
			{
				this.parentCanvas = value;
				this.Reset();
			}
		}
	}

    protected override ChartingBase.ChartCanvasBase _ParentCanvas
    {
        get
        {
            return this.parentCanvas;
        }
    }

	public ChartingCursorPoint(DxChartCanvas parentCanvas)
	{
		// Goes through the setter, so Reset already creates Lines for the current MarkerType when
		// the canvas has a device.
		this.ParentCanvas = parentCanvas;
		// GetCirclePoints must return at most 31 points, or the copy overruns the array; slot 30
		// is then forced to the first point so the outline closes.
		Vector3[] circlePoints = ShapeBuilder.GetCirclePoints(10f, 30, 1f);
		this.points = new Vector3[31];
		for (int i = 0; i < circlePoints.Length; i++)
		{
			this.points[i] = circlePoints[i];
		}
		this.points[30] = circlePoints[0];
		if ((base.MarkerType & ChartingBase.MarkerType.Circle) == ChartingBase.MarkerType.Circle)
		{
			this.circle = new Line(parentCanvas.Device);
		}
		this.Resize(parentCanvas.CanvasRect);
		// Sized for a center vertex, the 31 outline points and one extra closing vertex.
		this.fillPointsBuffer = new VertexBuffer(typeof(CustomVertex.PositionOnly), this.points.Length + 2, parentCanvas.Device, Usage.None, CustomVertex.PositionOnly.Format, Pool.Managed);
		this.xPositionMarker = new Line(parentCanvas.Device);
		this.xPosPoints = new Vector3[2];
		this.xPositionMarker.Pattern = -1;
		// Default tick geometry, 100 units below the origin; _RenderMarkerLines rewrites both
		// arrays before each draw.
		this.xPosPoints[0] = new Vector3(0f, -100f, 0f);
		this.xPosPoints[1] = new Vector3(0f, 0f, 0f);
		this.yPositionMarker = new Line(parentCanvas.Device);
		this.yPosPoints = new Vector3[2];
		this.yPositionMarker.Pattern = -1;
		this.yPosPoints[0] = new Vector3(-100f, 0f, 0f);
		this.yPosPoints[1] = new Vector3(0f, 0f, 0f);
		if ((base.MarkerType & ChartingBase.MarkerType.Marker) == ChartingBase.MarkerType.Marker)
		{
			this.topCrossLine = new Line(parentCanvas.Device);
			this.topCrossLine.Pattern = -1;
			this.bottomCrossLine = new Line(parentCanvas.Device);
			this.bottomCrossLine.Pattern = -1;
			this.leftCrossLine = new Line(parentCanvas.Device);
			this.leftCrossLine.Pattern = -1;
			this.rightCrossLine = new Line(parentCanvas.Device);
			this.rightCrossLine.Pattern = -1;
		}
		// The point arrays are allocated for every marker type; _RenderCross only fills them when
		// the cross Lines exist.
		this.topCrossLine_Points = new Vector3[2];
		this.bottomCrossLine_Points = new Vector3[2];
		this.leftCrossLine_Points = new Vector3[2];
		this.rightCrossLine_Points = new Vector3[2];
	}

	internal void Resize(Rectangle rect)
	{
		// Without a canvas, the previous Scale is kept.
		if (this.parentCanvas != null)
		{
			// Builds a matrix that scales by 0.0002, then shifts by -1, then scales by the chart
			// rectangle's share of the client area; Multiply(A, B) applies A first, so M41 becomes
			// -scaleX and M11 becomes 0.0002*scaleX. A client size of zero gives an infinite or
			// NaN share instead of throwing.
			float scaleX = (float)rect.Width / (float)((Control)this.parentCanvas).ClientRectangle.Width;
			float scaleY = (float)rect.Height / (float)((Control)this.parentCanvas).ClientRectangle.Height;
			this.Scale = Matrix.Scaling(scaleX, scaleY, 1f);
			this.Scale = Matrix.Multiply(Matrix.Translation(-1f, -1f, 0f), this.Scale);
			this.Scale = Matrix.Multiply(Matrix.Scaling(0.0002f, 0.0002f, 1f), this.Scale);
		}
	}

	/// <summary>
	/// Applies DashStyle and LineWidth only to the two guide lines; the circle and cross Lines are
	/// not given the dash style here.
	/// </summary>
	private void SetPattern()
	{
		CursorLine.SetPattern(this.xPositionMarker, base.DashStyle, base.LineWidth);
		CursorLine.SetPattern(this.yPositionMarker, base.DashStyle, base.LineWidth);
	}

	/// <summary>
	/// In cross mode, draws a full-height and a full-width line through the cursor, each split into
	/// two segments that leave a gap of 2*pointGap pixels around it. In circle-only mode, draws
	/// short ticks at the bottom and left edges of the series area instead.
	/// </summary>
	private void _RenderMarkerLines()
	{
		bool flag = this.xPositionMarker == null || this.yPositionMarker == null;
		if (!flag)
		{
			bool flag2 = (base.MarkerType & ChartingBase.MarkerType.Cross) == ChartingBase.MarkerType.Cross;
			if (flag2)
			{
				// A one-pixel cursor keeps one-pixel guides; any other LineWidth uses
				// MarkerLineWidth.
				bool flag3 = base.LineWidth == 1;
				if (flag3)
				{
					this.xPositionMarker.Width = 1f;
					this.yPositionMarker.Width = 1f;
				}
				else
				{
					this.xPositionMarker.Width = (float)base.MarkerLineWidth;
					this.yPositionMarker.Width = (float)base.MarkerLineWidth;
				}
				float pointGap;
				bool flag4 = (base.MarkerType & ChartingBase.MarkerType.Circle) == ChartingBase.MarkerType.Circle;
				if (flag4)
				{
					// The gap clears the circle outline; for example, LineWidth 2 leaves 3.4
					// pixels on each side of the cursor.
					pointGap = (float)base.LineWidth * 1.7f;
				}
				else
				{
					pointGap = this.xPositionMarker.Width * 0.5f;
				}
				// Maps pixel y to clip space (2y/H - 1) and places x at the cursor, so XPosition 0
				// to 1 spans -seriesXScaling to +seriesXScaling; for example, 0.5 lands at 0.
				Matrix matrix = Matrix.Scaling(1f, 2f / (float)((Control)this.parentCanvas).ClientRectangle.Height, 1f);
				matrix = Matrix.Multiply(matrix, Matrix.Translation(-1f, -1f, 0f));
				matrix = Matrix.Multiply(matrix, Matrix.Translation(1f - this.seriesXScaling, 0f, 0f));
				matrix = Matrix.Multiply(matrix, Matrix.Translation(base.XPosition * 2f * this.seriesXScaling, 0f, 0f));
				this.xPosPoints[0] = new Vector3(0f, 0f, 0f);
				// The first segment runs from the bottom up to the cursor height in pixels,
				// counting both margins, minus the gap; the second starts the gap above that
				// height and runs to the top edge.
				this.xPosPoints[1] = new Vector3(0f, base.YPosition * (float)((Control)this.parentCanvas).ClientRectangle.Height * this.seriesYScaling + (float)base.margin.Bottom + (float)base.margin.Top - 1f - pointGap, 0f);
				this.xPositionMarker.DrawTransform(this.xPosPoints, matrix, base.MarkerLineColor);
				this.xPosPoints[0] = new Vector3(0f, base.YPosition * (float)((Control)this.ParentCanvas).ClientRectangle.Height * this.seriesYScaling + (float)base.margin.Bottom + (float)base.margin.Top - 1f + pointGap, 0f);
				this.xPosPoints[1] = new Vector3(0f, (float)((Control)this.parentCanvas).ClientRectangle.Height, 0f);
				this.xPositionMarker.DrawTransform(this.xPosPoints, matrix, base.MarkerLineColor);
				// Same scheme with the axes swapped: pixel x maps to clip space and y is placed at
				// the cursor.
				Matrix matrix2 = Matrix.Scaling(2f / (float)((Control)this.parentCanvas).ClientRectangle.Width, 1f, 1f);
				matrix2 = Matrix.Multiply(matrix2, Matrix.Translation(-1f, -1f, 0f));
				matrix2 = Matrix.Multiply(matrix2, Matrix.Translation(0f, 1f - this.seriesYScaling, 0f));
				matrix2 = Matrix.Multiply(matrix2, Matrix.Translation(0f, base.YPosition * 2f * this.seriesYScaling, 0f));
				this.yPosPoints[0] = new Vector3(0f, 0f, 0f);
				this.yPosPoints[1] = new Vector3(base.XPosition * (float)((Control)this.parentCanvas).ClientRectangle.Width * this.seriesXScaling + (float)base.margin.Left + (float)base.margin.Right - 1f - pointGap, 0f, 0f);
				this.yPositionMarker.DrawTransform(this.yPosPoints, matrix2, base.MarkerLineColor);
				this.yPosPoints[0] = new Vector3(base.XPosition * (float)((Control)this.parentCanvas).ClientRectangle.Width * this.seriesXScaling + (float)base.margin.Left + (float)base.margin.Right - 1f + pointGap, 0f, 0f);
				this.yPosPoints[1] = new Vector3((float)((Control)this.ParentCanvas).ClientRectangle.Width, 0f, 0f);
				this.yPositionMarker.DrawTransform(this.yPosPoints, matrix2, base.MarkerLineColor);
			}
			else
			{
				bool flag5 = (base.MarkerType & ChartingBase.MarkerType.Circle) == ChartingBase.MarkerType.Circle;
				if (flag5)
				{
					// Ticks of 100 local units (Size/2 pixels) hang below the bottom edge of the
					// series area at the cursor x, then extend left of the left edge at the cursor
					// y.
					Matrix world = Matrix.Scaling(0.0002f * this.widthRatio, 0.0002f * this.heightRatio, 1f);
					world = Matrix.Multiply(world, Matrix.Translation(-1f, -1f, 0f));
					world = Matrix.Multiply(world, Matrix.Translation(1f - this.seriesXScaling, 1f - this.seriesYScaling, 0f));
					world = Matrix.Multiply(world, Matrix.Translation(base.XPosition * 2f * this.seriesXScaling, 0f, 0f));
					this.xPosPoints[0] = new Vector3(0f, -100f, 0f);
					this.xPosPoints[1] = new Vector3(0f, 0f, 0f);
					this.xPositionMarker.DrawTransform(this.xPosPoints, world, base.Color);
					world = Matrix.Scaling(0.0002f * this.widthRatio, 0.0002f * this.heightRatio, 1f);
					world = Matrix.Multiply(world, Matrix.Translation(-1f, -1f, 0f));
					world = Matrix.Multiply(world, Matrix.Translation(1f - this.seriesXScaling, 1f - this.seriesYScaling, 0f));
					world = Matrix.Multiply(world, Matrix.Translation(0f, base.YPosition * 2f * this.seriesYScaling, 0f));
					this.yPosPoints[0] = new Vector3(-100f, 0f, 0f);
					this.yPosPoints[1] = new Vector3(0f, 0f, 0f);
					this.yPositionMarker.DrawTransform(this.yPosPoints, world, base.Color);
				}
			}
		}
	}

	private void _RenderCircle()
	{
		bool flag = this.circle == null;
		if (!flag)
		{
			bool flag2 = (base.MarkerType & ChartingBase.MarkerType.Circle) == ChartingBase.MarkerType.Circle;
			if (flag2)
			{
				// The fill is drawn before the outline so that the outline stays on top.
				this.circle.Width = (float)base.LineWidth;
				this._RenderCircleFill();
				this.circle.DrawTransform(this.points, this.GetCircleTransform(), base.Color);
			}
		}
	}

	/// <summary>
	/// Maps local circle units to clip space: scale by 0.0002*ratio, shift by -1, then by
	/// 1-seriesScaling, then by 2*position*seriesScaling. Net x is seriesXScaling*(2*XPosition-1)
	/// plus the scaled point; for example, scaling 0.8 with XPosition 1 gives 0.8.
	/// </summary>
	private Matrix GetCircleTransform()
	{
		return Matrix.Multiply(Matrix.Multiply(Matrix.Multiply(Matrix.Scaling(0.0002f * this.widthRatio, 0.0002f * this.heightRatio, 1f), Matrix.Translation(-1f, -1f, 0f)), Matrix.Translation(1f - this.seriesXScaling, 1f - this.seriesYScaling, 0f)), Matrix.Translation(base.XPosition * 2f * this.seriesXScaling, base.YPosition * 2f * this.seriesYScaling, 0f));
	}

	private void _RenderCircleFill()
	{
		// The fill is skipped whenever the cross is shown; with Fill set, the cross instead draws
		// its arms through the center.
		bool flag = (base.MarkerType & ChartingBase.MarkerType.Fill) == ChartingBase.MarkerType.Fill && (base.MarkerType & ChartingBase.MarkerType.Marker) != ChartingBase.MarkerType.Marker;
		if (flag)
		{
			// The world transform is saved here and restored after the draw, so later drawing on
			// the device is unaffected.
			Matrix world = this.parentCanvas.Device.Transform.World;
			// Each term equals the matching term of GetCircleTransform times 5000 (xScale equals
			// widthRatio), so the fill follows the outline in units 5000 times larger.
			float yScale = base.Size * 10000f / diameter / (float)this.parentCanvas.CanvasRect.Height;
			float xScale = base.Size * 10000f / diameter / (float)this.parentCanvas.CanvasRect.Width;
			this.parentCanvas.Device.Transform.World = Matrix.Scaling(xScale, yScale, 1f);
			this.parentCanvas.Device.Transform.World = Matrix.Multiply(this.parentCanvas.Device.Transform.World, Matrix.Translation(-5000f, -5000f, 0f));
			this.parentCanvas.Device.Transform.World = Matrix.Multiply(this.parentCanvas.Device.Transform.World, Matrix.Translation((1f - this.seriesXScaling) * 5000f, (1f - this.seriesYScaling) * 5000f, 0f));
			this.parentCanvas.Device.Transform.World = Matrix.Multiply(this.parentCanvas.Device.Transform.World, Matrix.Translation(base.XPosition * 10000f * this.seriesXScaling, base.YPosition * 10000f * this.seriesYScaling, 0f));
			// Both material colors take the cursor color because lighting is on and PositionOnly
			// vertices carry no color of their own.
			Material material = this.parentCanvas.Device.Material;
			material.Ambient = base.Color;
			material.Diffuse = base.Color;
			this.parentCanvas.Device.Material = material;
			this.parentCanvas.Device.RenderState.PointSize = 5f;
			this.parentCanvas.Device.RenderState.AlphaBlendEnable = true;
			this.parentCanvas.Device.RenderState.SourceBlend = Blend.SourceAlpha;
			this.parentCanvas.Device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			this.parentCanvas.Device.RenderState.Lighting = true;
			this.parentCanvas.Device.VertexFormat = CustomVertex.PositionOnly.Format;
			this.parentCanvas.Device.RenderState.CullMode = Cull.None;
			this.parentCanvas.Device.RenderState.Lighting = true;
			this.parentCanvas.Device.RenderState.AlphaBlendEnable = false;
			if (this.fillPointsBuffer != null)
			{
				this.fillPointsBuffer.Dispose();
			}
			// The buffer is rebuilt on every call with 33 vertices; slot 0 is the fan center at
			// the local origin.
			this.fillPointsBuffer = new VertexBuffer(typeof(CustomVertex.PositionOnly), this.points.Length + 2, this.parentCanvas.Device, Usage.None, CustomVertex.PositionOnly.Format, Pool.Managed);
			this.fillPointsVerts = (CustomVertex.PositionOnly[])this.fillPointsBuffer.Lock(0, LockFlags.None);
			this.fillPointsVerts[0] = new CustomVertex.PositionOnly(new Vector3(0f, 0f, 0f));
			for (int i = 0; i < this.points.Length; i++)
			{
				this.fillPointsVerts[i + 1] = new CustomVertex.PositionOnly(this.points[i]);
			}
			this.fillPointsVerts[32] = new CustomVertex.PositionOnly(this.points[0]);
			this.fillPointsBuffer.Unlock();
			this.parentCanvas.Device.SetStreamSource(0, this.fillPointsBuffer, 0);
			// Draws 30 triangles over vertices 0 to 31; because the last outline point repeats the
			// first, the fan closes.
			this.parentCanvas.Device.DrawPrimitives(PrimitiveType.TriangleFan, 0, this.points.Length - 1);
			this.parentCanvas.Device.Transform.World = world;
		}
	}

	private void _RenderCross()
	{
		bool flag = this.topCrossLine == null || this.bottomCrossLine == null || this.leftCrossLine == null || this.rightCrossLine == null;
		if (!flag)
		{
			bool flag2 = (base.MarkerType & ChartingBase.MarkerType.Marker) == ChartingBase.MarkerType.Marker;
			if (flag2)
			{
				// Arm width is ceil(LineWidth/2), raised by one when its parity differs from that
				// of LineWidth (LineWidth*5 has the same parity). This gives 1→1, 2→2, 3→3, 4→2
				// and 6→4.
				int armWidth = (int)Math.Ceiling((double)((float)base.LineWidth * 0.5f));
				bool flag3 = base.LineWidth * 5 % 2 != armWidth % 2;
				if (flag3)
				{
					armWidth++;
				}
				this.topCrossLine.Width = (float)armWidth;
				this.bottomCrossLine.Width = (float)armWidth;
				this.leftCrossLine.Width = (float)armWidth;
				this.rightCrossLine.Width = (float)armWidth;
				bool flag4 = (base.MarkerType & ChartingBase.MarkerType.Fill) == ChartingBase.MarkerType.Fill;
				// When filled, the arms meet at the center; otherwise they stop 35 units out,
				// leaving an open center of 0.175*Size pixels on each side.
				if (flag4)
				{
					this.topCrossLine_Points[0] = new Vector3(0f, 200f, 0f);
					this.topCrossLine_Points[1] = new Vector3(0f, 0f, 0f);
					this.bottomCrossLine_Points[0] = new Vector3(0f, 0f, 0f);
					this.bottomCrossLine_Points[1] = new Vector3(0f, -200f, 0f);
					this.leftCrossLine_Points[0] = new Vector3(-200f, 0f, 0f);
					this.leftCrossLine_Points[1] = new Vector3(0f, 0f, 0f);
					this.rightCrossLine_Points[0] = new Vector3(0f, 0f, 0f);
					this.rightCrossLine_Points[1] = new Vector3(200f, 0f, 0f);
				}
				else
				{
					this.topCrossLine_Points[0] = new Vector3(0f, 200f, 0f);
					this.topCrossLine_Points[1] = new Vector3(0f, 35f, 0f);
					this.bottomCrossLine_Points[0] = new Vector3(0f, -35f, 0f);
					this.bottomCrossLine_Points[1] = new Vector3(0f, -200f, 0f);
					this.leftCrossLine_Points[0] = new Vector3(-200f, 0f, 0f);
					this.leftCrossLine_Points[1] = new Vector3(-35f, 0f, 0f);
					this.rightCrossLine_Points[0] = new Vector3(35f, 0f, 0f);
					this.rightCrossLine_Points[1] = new Vector3(200f, 0f, 0f);
				}
				// The arms share the circle's transform, so their ends at 200 units sit Size
				// pixels from the cursor.
				Matrix circleTransform = this.GetCircleTransform();
				this.topCrossLine.DrawTransform(this.topCrossLine_Points, circleTransform, base.Color);
				this.bottomCrossLine.DrawTransform(this.bottomCrossLine_Points, circleTransform, base.Color);
				this.leftCrossLine.DrawTransform(this.leftCrossLine_Points, circleTransform, base.Color);
				this.rightCrossLine.DrawTransform(this.rightCrossLine_Points, circleTransform, base.Color);
			}
		}
	}

	protected override void OnMarkerTypeChanged()
	{
		// The Lines are rebuilt because which of them exist depends on MarkerType.
		base.OnMarkerTypeChanged();
		this.Reset();
	}

	internal void Render()
	{
		// Nothing is drawn while hidden or after disposal.
		if (base.Visible && !this.disposed)
		{
			// Recomputed every frame so that canvas resizes and Size changes take effect; for
			// example, width 500 and Size 10 give 500/10000 = 0.05, then 10/0.05/200 = 1.
			this.widthRatio = (float)this.parentCanvas.CanvasRect.Width / 10000f;
			this.heightRatio = (float)this.parentCanvas.CanvasRect.Height / 10000f;
			this.widthRatio = base.Size / this.widthRatio / diameter;
			this.heightRatio = base.Size / this.heightRatio / diameter;
			// -M41 is the area share s and 1+M11 is 1+0.0002*s, so a share of 0.8 yields 0.800128.
			this.seriesXScaling = -this.Scale.M41 * (1f + this.Scale.M11);
			this.seriesYScaling = -this.Scale.M42 * (1f + this.Scale.M22);
			// Drawing order sets the layering: guides first, then fill and circle, then the cross
			// on top.
			this._RenderMarkerLines();
			this._RenderCircle();
			this._RenderCross();
		}
	}

	/// <summary>
	/// Disposes every existing Line, then rebuilds only those the current MarkerType needs. Returns
	/// false and leaves every Line null when there is no canvas or device, so each render helper
	/// draws nothing. The fill vertex buffer is not touched here.
	/// </summary>
	internal bool Reset()
	{
		bool flag = this.circle != null;
		if (flag)
		{
			bool flag2 = !this.circle.Disposed;
			if (flag2)
			{
				this.circle.Dispose();
			}
			this.circle = null;
		}
		bool flag3 = this.xPositionMarker != null;
		if (flag3)
		{
			bool flag4 = !this.xPositionMarker.Disposed;
			if (flag4)
			{
				this.xPositionMarker.Dispose();
			}
			this.xPositionMarker = null;
		}
		bool flag5 = this.yPositionMarker != null;
		if (flag5)
		{
			bool flag6 = !this.yPositionMarker.Disposed;
			if (flag6)
			{
				this.yPositionMarker.Dispose();
			}
			this.yPositionMarker = null;
		}
		bool flag7 = this.topCrossLine != null;
		if (flag7)
		{
			bool flag8 = !this.topCrossLine.Disposed;
			if (flag8)
			{
				this.topCrossLine.Dispose();
			}
			this.topCrossLine = null;
		}
		bool flag9 = this.bottomCrossLine != null;
		if (flag9)
		{
			bool flag10 = !this.bottomCrossLine.Disposed;
			if (flag10)
			{
				this.bottomCrossLine.Dispose();
			}
			this.bottomCrossLine = null;
		}
		bool flag11 = this.leftCrossLine != null;
		if (flag11)
		{
			bool flag12 = !this.leftCrossLine.Disposed;
			if (flag12)
			{
				this.leftCrossLine.Dispose();
			}
			this.leftCrossLine = null;
		}
		bool flag13 = this.rightCrossLine != null;
		if (flag13)
		{
			bool flag14 = !this.rightCrossLine.Disposed;
			if (flag14)
			{
				this.rightCrossLine.Dispose();
			}
			this.rightCrossLine = null;
		}
		bool flag15 = this.ParentCanvas != null && this.parentCanvas.Device != null;
		bool result;
		if (flag15)
		{
			bool flag16 = (base.MarkerType & ChartingBase.MarkerType.Circle) == ChartingBase.MarkerType.Circle;
			if (flag16)
			{
				this.circle = new Line(this.ParentCanvas.Device)
				{
					Width = (float)base.LineWidth
				};
			}
			this.xPositionMarker = new Line(this.parentCanvas.Device)
			{
				Width = (float)base.LineWidth
			};
			this.yPositionMarker = new Line(this.parentCanvas.Device)
			{
				Width = (float)base.LineWidth
			};
			this.SetPattern();
			// Same parity-matched arm width as in _RenderCross.
			int armWidth = (int)Math.Ceiling((double)((float)base.LineWidth * 0.5f));
			bool flag17 = base.LineWidth * 5 % 2 != armWidth % 2;
			if (flag17)
			{
				armWidth++;
			}
			bool flag18 = (base.MarkerType & ChartingBase.MarkerType.Marker) == ChartingBase.MarkerType.Marker;
			if (flag18)
			{
				this.topCrossLine = new Line(this.parentCanvas.Device)
				{
					Width = (float)armWidth
				};
				this.bottomCrossLine = new Line(this.parentCanvas.Device)
				{
					Width = (float)armWidth
				};
				this.leftCrossLine = new Line(this.parentCanvas.Device)
				{
					Width = (float)armWidth
				};
				this.rightCrossLine = new Line(this.parentCanvas.Device)
				{
					Width = (float)armWidth
				};
			}
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	protected override void InvalidateLayout()
	{
		// Also invalidates the canvas control so the cursor is repainted.
		base.InvalidateLayout();
		bool flag = this.ParentCanvas != null;
		if (flag)
		{
			((Control)this.ParentCanvas).Invalidate();
		}
	}


	protected override void OnDashStyleChanged()
	{
		// Applies the new dash to the guide lines before the base notification runs.
		this.SetPattern();
		base.OnDashStyleChanged();
	}

	internal void Init(DxChartCanvas canvas)
	{
		// Base state is initialized before the canvas is attached, and the canvas is then
		// invalidated so the point is repainted.
		base.Init();
		this.ParentCanvas = canvas;
		this.InvalidateLayout();
	}

	public override void SetAsFree()
	{
		base.SetAsFree();
		// If the canvas accepts the instance into its buffer, it stays alive; without a canvas, or
		// when AddToBuffer returns false, it is disposed.
		bool flag = this.parentCanvas == null || !this.parentCanvas.AddToBuffer(this);
		if (flag)
		{
			base.Dispose();
		}
	}

	protected override void Dispose(bool disposing)
	{
		// Releases the vertex buffer and every Line, then detaches the canvas.
		bool flag = this.fillPointsBuffer != null;
		if (flag)
		{
			this.fillPointsBuffer.Dispose();
			this.fillPointsBuffer = null;
		}
		this.fillPointsVerts = null;
		bool flag2 = this.xPositionMarker != null;
		if (flag2)
		{
			this.xPositionMarker.Dispose();
			this.xPositionMarker = null;
		}
		bool flag3 = this.yPositionMarker != null;
		if (flag3)
		{
			this.yPositionMarker.Dispose();
			this.yPositionMarker = null;
		}
		bool flag4 = this.circle != null;
		if (flag4)
		{
			this.circle.Dispose();
			this.circle = null;
		}
		bool flag5 = this.topCrossLine != null;
		if (flag5)
		{
			this.topCrossLine.Dispose();
			this.topCrossLine = null;
		}
		bool flag6 = this.bottomCrossLine != null;
		if (flag6)
		{
			this.bottomCrossLine.Dispose();
			this.bottomCrossLine = null;
		}
		bool flag7 = this.leftCrossLine != null;
		if (flag7)
		{
			this.leftCrossLine.Dispose();
			this.leftCrossLine = null;
		}
		bool flag8 = this.rightCrossLine != null;
		if (flag8)
		{
			this.rightCrossLine.Dispose();
			this.rightCrossLine = null;
		}
		// Runs after the Lines are nulled; with the canvas now null, the setter's Reset returns
		// false and creates no new Lines.
		this.ParentCanvas = null;
		base.Dispose(disposing);
	}

	}
}
