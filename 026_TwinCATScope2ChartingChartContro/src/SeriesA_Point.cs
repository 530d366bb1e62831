/*
 * Draws a series as separate marker points on a Direct3D device, without connecting lines, plus
 * optional shapes at the first and last points. Render takes the lock on graphPoints and chooses
 * between plain marker drawing and selection drawing. Marker drawing uses initRenderMark to set
 * the marker vertex stream and shift the view, and the caller must restore the view that it
 * returns. Resize rebuilds the Scale matrix, whose translation terms M41 and M42 are reused to
 * convert the series offset and point positions into view shifts, and then refreshes the cap
 * vertices. PointSeries is the variant whose Marks is always on.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
	using System.Drawing;

	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;

	using TwinCAT.Scope2.Charting.ChartingBase;

	/// <summary>
	/// Point-only base series; it shares graphPoints, MarkerPoints, CapPoints and Scale with
	/// SeriesBase and overrides only rendering and resizing.
	/// </summary>
	internal class PointSeriesBase : SeriesBase
	{
		internal PointSeriesBase(DxChartCanvas parentChart)
			: base(parentChart)
		{
		}

		internal override void Render()
		{
			if (!Visible) return;

			// Holds the list's SyncRoot so points cannot be added or removed while the marker and
			// cap buffers are drawn from them.
			lock (((System.Collections.ICollection)graphPoints).SyncRoot)
			{
				if (graphPoints.Count > 0)
				{
					if (!SelectMode)
					{
						if (graphPoints.Count > 0 && !MarkerPoints.Disposed)
							RenderMarks();
						if ((StartCap || EndCap) && !CapPoints.Disposed)
							RenderStartEndCap();
					}
					else
					{
						RenderSelectMode();
					}
				}
			}
		}

		/// <summary>
		/// Draws a shape at graphPoints[0] when EndCap is set, and a second shape rotated along the
		/// last segment at the final point when StartCap is set and there are more than two points.
		/// </summary>
		protected virtual void RenderStartEndCap()
		{
			Matrix transformStartAxdend;

			// These factors squash the cap by the canvas size so that it keeps a steady on-screen
			// size; the X factor divides by height and the Y factor by width.
			float spaceX = 1000f / parentControl.CanvasRect.Height;
			float spaceY = 1000f / parentControl.CanvasRect.Width;
			float ratio = ((float)parentControl.CanvasRect.Width) / ((float)parentControl.CanvasRect.Height);
			// Scale.M41 and M42 equal -xChange and -yChange after Resize, so this center is 5000
			// scaled units in each axis, the middle of the 0..10000 coordinate range.
			Vector3 rotCenter = new Vector3(5000 * -Scale.M41, 5000 * -Scale.M42, 1);

			parentControl.Device.Material = capMaterial;

			parentControl.Device.SetStreamSource(0, CapPoints, 0);

			// The view is saved so each cap can set its own view matrix without disturbing later
			// drawing.
			Matrix origView = parentControl.Device.Transform.View;
			if (EndCap)
			{
				// Scales the cap around rotCenter, then moves it to the first point by subtracting
				// that point's coordinates and the series offset, multiplied by M41 and M42.
				transformStartAxdend = Matrix.Translation(rotCenter);
				transformStartAxdend = Matrix.Multiply(transformStartAxdend, Matrix.Scaling(spaceX, spaceX, 1));
				transformStartAxdend = Matrix.Multiply(transformStartAxdend, Matrix.Translation(-rotCenter));
				transformStartAxdend = Matrix.Multiply(transformStartAxdend, Matrix.Translation((-transformation.X - graphPoints[0].X) * Scale.M41,
				(-transformation.Y - graphPoints[0].Y) * Scale.M42, 0.0f));
				parentControl.Device.Transform.View = transformStartAxdend;
				// Draws a fan of 30 triangles from vertex 0 of CapPoints.
				parentControl.Device.DrawPrimitives(PrimitiveType.TriangleFan, 0, 30);
				parentControl.Device.Transform.View = origView;
			}

			if (graphPoints.Count > 2 && StartCap)
			{
				float transX2 = graphPoints[graphPoints.Count - 1].X;
				float transX1 = graphPoints[graphPoints.Count - 2].X;

				float transY2 = graphPoints[graphPoints.Count - 1].Y;
				float transY1 = graphPoints[graphPoints.Count - 2].Y;

				bool signX = transX2 > transX1;
				bool signY = transY2 > transY1;

				// Measures the angle of the last segment against the X axis, with X widened by the
				// aspect ratio; when both differences are zero, 0/0 gives NaN, which is replaced
				// by 0.
				double angle = System.Math.Atan(System.Math.Abs(transY1 - transY2) / System.Math.Abs(transX1 * ratio - transX2 * ratio));
				if (double.IsNaN(angle)) angle = 0;

				double xyAngle = angle * (180.0 / System.Math.PI);

				// Maps the first-quadrant angle to a full-circle direction from the signs of the
				// step; for example (0,0) to (1,1) with ratio 1 gives 45, then 270+45=315, and the
				// next line adds 90.
				if (signX == false && signY == true)
					xyAngle = 90.0 - xyAngle;
				else if (signX == false && signY == false)
					xyAngle = 90.0 + xyAngle;
				else if (signX == true && signY == false)
					xyAngle = 270.0 - xyAngle;
				else if (signX == true && signY == true)
					xyAngle = 270.0 + xyAngle;

				angle = (xyAngle + 90) * (System.Math.PI / 180.0);

				transformStartAxdend = Matrix.Translation(rotCenter);
				transformStartAxdend = Matrix.Multiply(transformStartAxdend, Matrix.RotationZ((float)angle));
				// Rotating before the anisotropic scaling lets the shape turn first and then be
				// stretched like the end shape.
				transformStartAxdend = Matrix.Multiply(transformStartAxdend, Matrix.Scaling(spaceY, spaceX, 1));
				transformStartAxdend = Matrix.Multiply(transformStartAxdend, Matrix.Translation(-rotCenter));
				transformStartAxdend = Matrix.Multiply(transformStartAxdend, Matrix.Translation((-transformation.X - graphPoints[graphPoints.Count - 1].X) * Scale.M41,
				(-transformation.Y - graphPoints[graphPoints.Count - 1].Y) * Scale.M42, 0.0f));
				parentControl.Device.Transform.View = transformStartAxdend;
				// The rotated shape is one triangle starting at vertex 32 of CapPoints.
				parentControl.Device.DrawPrimitives(PrimitiveType.TriangleFan, 32, 1);
			}
			// Runs in every case, so the view is restored even when only the end shape or neither
			// shape was drawn.
			parentControl.Device.Transform.View = origView;
		}

		protected virtual void RenderMarks()
		{
			Matrix origView = this.initRenderMark();

			this.RenderMarks(this.markerMaterial, 0, graphPoints.Count);

			parentControl.Device.Transform.View = origView;
		}

		/// <summary>
		/// Splits markers into three ranges by SelectedRange: with 10 points, Min 3 and Max 5,
		/// indices 0-2 are normal, 3-5 use the inverse material and 6-9 are normal.
		/// </summary>
		protected virtual void RenderSelectMode()
		{
			if (Marks)
			{
				Matrix origView = this.initRenderMark();

				RenderMarks(this.markerMaterial, 0, SelectedRange.Min);
				RenderMarks(this.markerInversMaterial, SelectedRange.Min, SelectedRange.Max - SelectedRange.Min + 1);
				RenderMarks(this.markerMaterial, SelectedRange.Max + 1, graphPoints.Count - 1 - SelectedRange.Max);

				parentControl.Device.Transform.View = origView;
			}
		}

		/// <summary>
		/// Sets the point size and the marker stream, then appends a shift by the negated series
		/// offset to the current view; it returns the prior view for the caller to restore.
		/// </summary>
		protected Matrix initRenderMark()
		{
			Matrix origView = parentControl.Device.Transform.View;

			Microsoft.DirectX.Matrix transformMarks = Microsoft.DirectX.Matrix.Translation(
				-transformation.X * Scale.M41,
				-transformation.Y * Scale.M42,
				0.0f);

			parentControl.Device.RenderState.PointSize = MarkSize;
			parentControl.Device.SetStreamSource(0, MarkerPoints, 0);
			parentControl.Device.Transform.View = Microsoft.DirectX.Matrix.Multiply(parentControl.Device.Transform.View, transformMarks);

			return origView;
		}

		/// <summary>
		/// Draws count markers from startIndex in one material, and skips the draw when the range
		/// is empty or negative.
		/// </summary>
		private void RenderMarks(Microsoft.DirectX.Direct3D.Material material, int startIndex, int count)
		{
			if (count > 0)
			{
				parentControl.Device.Material = material;
				parentControl.Device.DrawPrimitives(PrimitiveType.PointList, startIndex, count);
			}
		}

		/// <summary>
		/// Rebuilds Scale so that a coordinate is scaled by 0.0002, shifted by -1, and scaled by
		/// the rect-to-client ratio; for example x=5000 becomes 1-1=0, and 10000 becomes +1 before
		/// the ratio.
		/// </summary>
		internal override void Resize(System.Drawing.Rectangle rect)
		{
			sizeRect = new RectangleF(rect.Location, rect.Size);


			float xChange = (float)rect.Width / parentControl.ClientRectangle.Width;
			float yChange = (float)rect.Height / parentControl.ClientRectangle.Height;

			Scale = Microsoft.DirectX.Matrix.Scaling(xChange, yChange, 1.0f);

			Scale = Microsoft.DirectX.Matrix.Multiply(
				Microsoft.DirectX.Matrix.Translation(-1.0f, -1.0f, 0), Scale);
			Scale = Microsoft.DirectX.Matrix.Multiply(
				Microsoft.DirectX.Matrix.Scaling(0.0002f, 0.0002f, 1.0f), Scale);

			// Cap vertices depend on the new scale, so they are regenerated after Scale changes.
			ResetCapPointValues();
		}

		protected override void Dispose(bool disposing)
		{
			// Makes repeated Dispose calls reach the base only while not yet disposed.
			if (disposed) return;
			base.Dispose(disposing);
		}
	}

	internal class PointSeries : PointSeriesBase
	{
		internal PointSeries(DxChartCanvas parentChart) :
			base(parentChart)
		{
		}

		/// <summary>
		/// Marks always reads true, and the setter ignores the value given and writes true to the
		/// base.
		/// </summary>
		public override bool Marks
		{
			get
			{
				return true;
			}
			set
			{
				base.Marks = true;
			}
		}
	}
}
