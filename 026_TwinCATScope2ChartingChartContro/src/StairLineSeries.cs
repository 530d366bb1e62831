/*
 * Draws a step-shaped line series on a Direct3D device, with optional markers, an alpha-blended
 * fill and a highlighted selected range. Each value added after the first is stored as two graph
 * points, a corner point from createDoubledPoint followed by the value itself, so values sit at
 * even indices and corners at odd ones. The add, insert and remove methods keep that layout under
 * the list's SyncRoot lock, then resize and refill the marker and fill vertex buffers. Render
 * draws the polyline in chunks through graph.DrawTransform, and the markers and fill from those
 * buffers, saving and restoring the device view around each shifted draw. HitPoint and the marker
 * counts convert between graph indices and value indices by halving.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
	using System.Drawing;

	using Microsoft.DirectX.Direct3D;

	using Point = System.Drawing.Point;

	/// <summary>
	/// Stair series whose graphPoints holds 2n-1 entries for n values, for example A, corner, B,
	/// corner, C for three values.
	/// </summary>
	internal class StairLineSeries : SeriesBase
	{
		#region Members

		/// <summary>
		/// Set on each Render to the series offset followed by Scale, and used for all line chunks.
		/// </summary>
		private Microsoft.DirectX.Matrix	transformLine;
		/// <summary>
		/// Shift by the negated offset times Scale's translation terms, appended to the view before
		/// markers or fill are drawn.
		/// </summary>
		private Microsoft.DirectX.Matrix	transformMarks;

		#endregion

		internal StairLineSeries(DxChartCanvas parentChart) :
			base(parentChart)
		{
			transformLine	= new Microsoft.DirectX.Matrix();
			transformMarks	= new Microsoft.DirectX.Matrix();
		}

		/// <summary>
		/// Counts values rather than graph points: 5 entries (3 values plus 2 corners) give (5+1)/2
		/// = 3, and an empty list gives 0.
		/// </summary>
		public int MarkerPointCount
		{
			get { return graphPoints != null ? (graphPoints.Count + 1) / 2 : 0; }
		}

		/// <summary>
		/// Adds the corner that joins the previous point to the new one before the new point
		/// itself; the very first value gets no corner.
		/// </summary>
		private void _AddStairValue(float xItem, float yItem)
		{
			Microsoft.DirectX.Vector3 item = new Microsoft.DirectX.Vector3(xItem, yItem, (float)0);

			if (graphPoints.Count > 0)
				graphPoints.Add(createDoubledPoint(item, graphPoints[graphPoints.Count - 1]));

			graphPoints.Add(item);
		}

		/// <summary>
		/// With previous (x0,y0) and new (x1,y1) the corner is (x1,y0), so the line runs at the old
		/// level until the new X, then jumps vertically.
		/// </summary>
		protected virtual Microsoft.DirectX.Vector3 createDoubledPoint(Microsoft.DirectX.Vector3 newPoint, Microsoft.DirectX.Vector3 prevPoint)
		{
			return new Microsoft.DirectX.Vector3(newPoint.X, prevPoint.Y, (float)0);
		}

		public override void AddValue(float xItem, float yItem, TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair lst = null)
		{
			// Appends one value, grows the marker buffer and writes only the new marker, then
			// resizes and fully refills the fill buffer, and finally invalidates the control
			// outside the lock.
			lock (((System.Collections.ICollection)graphPoints).SyncRoot)
			{
				_AddStairValue(xItem, yItem);

				if (Marks)
				{
					// The buffer must hold MarkerPointCount entries before AddVBPoint writes the
					// new marker.
					CheckVBSize(MarkerPointCount);
					AddVBPoint(xItem, yItem);
				}

				if (LineFillMode != TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode.None)
				{
					// The fill buffer is sized to twice the graph point count plus one, then
					// refilled.
					CheckFillPointsSize(graphPoints.Count * 2 + 1);
					ResetFillPointsValues();

				}

			}
			parentControl.Invalidate();

		}

		/// <summary>
		/// Appends many values and then rewrites the whole marker buffer at once, rather than
		/// adding markers one by one.
		/// </summary>
		public override void AddValues(PointF[] points, TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair[] lsts = null)
		{
			if (points == null || points.Length == 0) return;

			lock (((System.Collections.ICollection)graphPoints).SyncRoot)
			{
				for (int i = 0; i < points.Length; ++i) _AddStairValue(points[i].X, points[i].Y);


				// Force Marks to be redrawn
				if (Marks)
				{
					CheckVBSize(MarkerPointCount);
					ResetVBValues();
				}
			}

			if (LineFillMode != TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode.None)
			{
				CheckFillPointsSize(graphPoints.Count * 2 + 1);
				ResetFillPointsValues();
			}

			parentControl.Invalidate();

		}


		/// <summary>
		/// Walks the input backwards and inserts each value at the front, so the final order
		/// matches the array; the corner (old first X, new Y) is inserted before each value except
		/// into an empty list.
		/// </summary>
		public override void InsertValues(PointF[] points, TwinCAT.Scope2.Charting.ChartingBase.LinestateIndexPair[] lsts = null)
		{
			if (points == null || points.Length == 0) return;

			lock (((System.Collections.ICollection)graphPoints).SyncRoot)
			{
				for (int i = points.Length - 1; i >= 0; --i)
				{
					if (graphPoints.Count > 0)
					{
						graphPoints.Insert(0, new Microsoft.DirectX.Vector3(graphPoints[0].X, points[i].Y, (float)0));
					}
					graphPoints.Insert(0, new Microsoft.DirectX.Vector3(points[i].X, points[i].Y, (float)0));
				}

				// Force Marks to be redraw
				if (Marks)
				{
					CheckVBSize(MarkerPointCount);
					ResetVBValues();
				}

				if (LineFillMode != TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode.None)
				{
					CheckFillPointsSize(graphPoints.Count * 2 + 1);
					ResetFillPointsValues();
				}
			}
			parentControl.Invalidate();
		}


		public override void RemoveValues(int begin, int end)
		{
			// Converts value counts to graph entries by doubling, first from the front and then
			// from the back; with A,c,B,c,C and begin=end=1 only B remains, and a count larger
			// than the list clears it.
			lock (((System.Collections.ICollection)graphPoints).SyncRoot)
			{
				// Remove from the begining
				if (begin * 2 > graphPoints.Count)
					graphPoints.Clear();
				else
					graphPoints.RemoveRange(0, begin * 2);
				// Remove from the end
				if (end * 2 > graphPoints.Count)
					graphPoints.Clear();
				else if (end > 0)
					graphPoints.RemoveRange(graphPoints.Count - end * 2, end * 2);

				// Force Marks to be redraw
				if (Marks)
				{
					ResetVBValues();
				}

				if (LineFillMode != TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode.None)
				{
					CheckFillPointsSize(graphPoints.Count * 2 + 1);
					ResetFillPointsValues();
				}
			}
		}

		/// <summary>
		/// Rebuilds the marker buffer from every even-indexed graph point, which are the values,
		/// skipping the corners.
		/// </summary>
		protected override void ResetVBValues()
		{
			lock (((System.Collections.ICollection)graphPoints).SyncRoot)
			{
				CheckVBSize(MarkerPointCount);
                // Locks the buffer from offset 0; it must be unlocked below before the device can
                // draw from it.
                Microsoft.DirectX.Direct3D.CustomVertex.PositionOnly[] marks = (Microsoft.DirectX.Direct3D.CustomVertex.PositionOnly[])MarkerPoints.Lock(0, 0);

				if (graphPoints.Count > 0)
					for (int i = 0; i < MarkerPointCount; ++i)
						marks[i] = new Microsoft.DirectX.Direct3D.CustomVertex.PositionOnly(graphPoints[i * 2]);
				MarkerPoints.Unlock();
			}
		}

		/// <summary>
		/// Draws under the list lock; outside selection mode it draws fill, then line, then
		/// markers, and in selection mode it draws three differently coloured line and marker
		/// ranges and then the fill.
		/// </summary>
		internal override void Render()
		{
			if (!Visible) return;
			lock (((System.Collections.ICollection)graphPoints).SyncRoot)
			{
				int start = 0;
				int rest = graphPoints.Count;

				// Offset first and then Scale, the same order as the marker shift but applied
				// directly to the line vertices.
				transformLine = Microsoft.DirectX.Matrix.Multiply(
					Microsoft.DirectX.Matrix.Translation(transformation.X, transformation.Y, 0.0f), Scale);

				if (!SelectMode)
				{
					// Blending uses source alpha so the fill shows what lies behind it; culling is
					// turned off so strips draw whatever their winding.
					if (LineFillMode != TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode.None)
					{
						Microsoft.DirectX.Matrix origView = parentControl.Device.Transform.View;

						transformMarks = Microsoft.DirectX.Matrix.Translation(-transformation.X * Scale.M41,
							-transformation.Y * Scale.M42,
							0.0f);

						parentControl.Device.Transform.View = Microsoft.DirectX.Matrix.Multiply(parentControl.Device.Transform.View, transformMarks);

						    parentControl.Device.Material = fillMaterial;
							parentControl.Device.RenderState.PointSize = MarkSize;
							parentControl.Device.RenderState.AlphaBlendEnable = true;
							parentControl.Device.RenderState.SourceBlend = Microsoft.DirectX.Direct3D.Blend.SourceAlpha;
							parentControl.Device.RenderState.DestinationBlend = Microsoft.DirectX.Direct3D.Blend.InvSourceAlpha;
							parentControl.Device.RenderState.Lighting = true;

							parentControl.Device.VertexFormat = VertexFormats.Position;
							parentControl.Device.RenderState.CullMode = Microsoft.DirectX.Direct3D.Cull.None;

							parentControl.Device.SetStreamSource(0, FillPoints, 0);
							// With two or more points the main strip starts at fill vertex 2 and
							// draws FillPointCount-4 triangles; the first two triangles are drawn
							// separately after it.
							if (graphPoints.Count > 1)
								parentControl.Device.DrawPrimitives(Microsoft.DirectX.Direct3D.PrimitiveType.TriangleStrip, 2, FillPointCount - 4);
							parentControl.Device.DrawPrimitives(Microsoft.DirectX.Direct3D.PrimitiveType.TriangleStrip, 0, 2);

							parentControl.Device.RenderState.Lighting = true;
							parentControl.Device.RenderState.AlphaBlendEnable = false;

							// Restore Values
							parentControl.Device.Transform.View = origView;
					}

					// Sends the line in chunks of at most 400 vertices, each starting on the
					// previous chunk's last vertex so there is no gap; 1000 points give chunks
					// 0-399, 399-798 and 798-999.
					while (rest > 1)
					{
						int end = (rest < 400 ? graphPoints.Count : start + 400);
						int count = end - start;
						Microsoft.DirectX.Vector3[] v = graphPoints.GetRange(start, count).ToArray();
						graph.DrawTransform(v, transformLine, Pen.Color);
						start = end - 1;
						rest = graphPoints.Count - end;
					}

					if (this.Marks && graphPoints.Count > 0)
					{
						Microsoft.DirectX.Matrix origView = parentControl.Device.Transform.View;

						transformMarks = Microsoft.DirectX.Matrix.Translation(
							-transformation.X * Scale.M41,
							-transformation.Y * Scale.M42,
							0.0f);

						parentControl.Device.Transform.View = Microsoft.DirectX.Matrix.Multiply(parentControl.Device.Transform.View, transformMarks);
							{
								parentControl.Device.Material = markerMaterial;
								parentControl.Device.RenderState.PointSize = MarkSize;
								parentControl.Device.SetStreamSource(0, MarkerPoints, 0);
								parentControl.Device.DrawPrimitives(Microsoft.DirectX.Direct3D.PrimitiveType.PointList, 0, MarkerPointCount);
							}

							// Restore Values
							parentControl.Device.Transform.View = origView;
					}
				}

				// Selection mode
				else
				{
					// In selection mode, SelectedRange is in value indices, so doubling gives the
					// graph index of each selected value.
					parentControl.Device.RenderState.PointSize = MarkSize;
					parentControl.Device.SetStreamSource(0, MarkerPoints, 0);
					int sRange1 = SelectedRange.Min * 2;
					int sRange2 = SelectedRange.Max * 2;

					if (SelectedRange.Min > 0)
					{
						// Draws graph points 0..sRange1 in the pen colour; the loop leaves start
						// on sRange1, so the selected part begins there.
						rest = sRange1 + 1;
						while (rest > 1)
						{
							int end = (rest < 400 ? sRange1 + 1 : start + 400);
							int count = end - start;
							Microsoft.DirectX.Vector3[] v = graphPoints.GetRange(start, count).ToArray();
							graph.DrawTransform(v, transformLine, Pen.Color);
							start = end - 1;
							rest = sRange1 + 1 - end;
						}

						// Marks value from 0 - min
						if (this.Marks)
						{
							Microsoft.DirectX.Matrix origView = parentControl.Device.Transform.View;

							transformMarks = Microsoft.DirectX.Matrix.Translation(
								-transformation.X * Scale.M41,
								-transformation.Y * Scale.M42,
								0.0f);

							parentControl.Device.Transform.View = Microsoft.DirectX.Matrix.Multiply(parentControl.Device.Transform.View, transformMarks);
								{
									parentControl.Device.Material = markerMaterial;
									parentControl.Device.DrawPrimitives(Microsoft.DirectX.Direct3D.PrimitiveType.PointList, 0, SelectedRange.Min);
								}

								// Restore Values
								parentControl.Device.Transform.View = origView;
						}
					}

					// Draws the selected part sRange1..sRange2 in ColorInvers, continuing from the
					// start left by the first part, or from 0 when Min is 0.
					int count2 = sRange2 - sRange1;
					if (count2 > 0)
					{
						rest = count2;
						while (rest > 0)
						{
							int end = (rest < 400 ? sRange2 + 1 : start + 400);
							int count = end - start;
							Microsoft.DirectX.Vector3[] v = graphPoints.GetRange(start, count).ToArray();
							graph.DrawTransform(v, transformLine, ColorInvers);
							start = end - 1;
							rest = sRange2 + 1 - end;
						}
					}

					// Marks value from min - max
					if (this.Marks)
					{
						Microsoft.DirectX.Matrix origView = parentControl.Device.Transform.View;

						transformMarks = Microsoft.DirectX.Matrix.Translation(
							-transformation.X * Scale.M41,
							-transformation.Y * Scale.M42,
							0.0f);

						parentControl.Device.Transform.View = Microsoft.DirectX.Matrix.Multiply(parentControl.Device.Transform.View, transformMarks);
						{
							parentControl.Device.Material = markerInversMaterial;
							parentControl.Device.DrawPrimitives(Microsoft.DirectX.Direct3D.PrimitiveType.PointList, SelectedRange.Min, SelectedRange.Max - SelectedRange.Min + 1);
						}

						// Restore Values
						parentControl.Device.Transform.View = origView;
					}

					// The part after the selection continues from sRange2 to the last graph point
					// in the pen colour, only when at least one point follows.
					int count3 = graphPoints.Count - 1 - sRange2;
					if (count3 > 0)
					{
						rest = count3;
						while (rest > 1)
						{
							int end = (rest < 400 ? graphPoints.Count : start + 400);
							int count = end - start;
							Microsoft.DirectX.Vector3[] v = graphPoints.GetRange(start, count).ToArray();
							graph.DrawTransform(v, transformLine, Pen.Color);
							start = end - 1;
							rest = graphPoints.Count - end;
						}

						// Marks value from max - end
						if (this.Marks)
						{
							Microsoft.DirectX.Matrix origView = parentControl.Device.Transform.View;

							transformMarks = Microsoft.DirectX.Matrix.Translation(
								-transformation.X * Scale.M41,
								-transformation.Y * Scale.M42,
								0.0f);

							parentControl.Device.Transform.View = Microsoft.DirectX.Matrix.Multiply(parentControl.Device.Transform.View, transformMarks);
								{
									parentControl.Device.Material = markerMaterial;
									parentControl.Device.DrawPrimitives(Microsoft.DirectX.Direct3D.PrimitiveType.PointList, SelectedRange.Max + 1, graphPoints.Count / 2 - SelectedRange.Max);
								}

								// Restore Values
								parentControl.Device.Transform.View = origView;
						}
					}

					if (LineFillMode != TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode.None)
					{
						Microsoft.DirectX.Matrix origView = parentControl.Device.Transform.View;

						transformMarks = Microsoft.DirectX.Matrix.Translation(-transformation.X * Scale.M41,
							-transformation.Y * Scale.M42,
							0.0f);

						parentControl.Device.Transform.View = Microsoft.DirectX.Matrix.Multiply(parentControl.Device.Transform.View, transformMarks);

                        parentControl.Device.Material = fillMaterial;
                        parentControl.Device.RenderState.PointSize = MarkSize;
                        parentControl.Device.RenderState.AlphaBlendEnable = true;
                        parentControl.Device.RenderState.SourceBlend = Microsoft.DirectX.Direct3D.Blend.SourceAlpha;
                        parentControl.Device.RenderState.DestinationBlend = Microsoft.DirectX.Direct3D.Blend.InvSourceAlpha;
                        parentControl.Device.RenderState.Lighting = true;

                        parentControl.Device.VertexFormat = VertexFormats.Position;
                        parentControl.Device.RenderState.CullMode = Microsoft.DirectX.Direct3D.Cull.None;


                        parentControl.Device.SetStreamSource(0, FillPoints, 0);
                        // FromFirst mode draws one fan over the whole fill buffer; other modes
                        // draw three strips, with the selected part in FillColorInvers and its end
                        // capped at Count-2.
                        if (LineFillMode == TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode.FromFirst)
                        {
                            if (graphPoints.Count > 1)
                                parentControl.Device.DrawPrimitives(Microsoft.DirectX.Direct3D.PrimitiveType.TriangleFan, 0, FillPointCount - 2);
                        }
                       else
                        {
                            if (graphPoints.Count > 1)
                            {
                                RenderFillColored(0, sRange1, FillColor);
                                RenderFillColored(sRange1, System.Math.Min(sRange2, graphPoints.Count - 2), FillColorInvers);
                                RenderFillColored(sRange2, graphPoints.Count - 2, FillColor);
                            }
                        }

						parentControl.Device.RenderState.Lighting = true;
						parentControl.Device.RenderState.AlphaBlendEnable = false;

						// Restore Values
						parentControl.Device.Transform.View = origView;
					}
				}
			}
		}

		/// <summary>
		/// Recolours the shared fill material, then draws 2*(end-start) triangles from vertex
		/// 2*start; for example start 2 and end 5 draw 6 triangles from vertex 4.
		/// </summary>
		protected virtual void RenderFillColored(int start, int end, System.Drawing.Color color)
		{
			int count = end - start;
			fillMaterial.Ambient = color;
			fillMaterial.Diffuse = fillMaterial.Ambient;
			parentControl.Device.Material = fillMaterial;
			if (count > 0)
				parentControl.Device.DrawPrimitives(PrimitiveType.TriangleStrip, start * 2, count * 2);
		}

		/// <summary>
		/// Builds the same scale as the point series: a coordinate times 0.0002, minus 1, times the
		/// rect-to-client ratio, so 0..10000 spans the target rect.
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

		}

		protected override void Dispose(bool disposing)
		{
			if (disposed) return;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Passes 2 to the shared hit test and halves the graph index it returns to get a value
		/// index; -1 is returned unchanged.
		/// </summary>
		public override int HitPoint(ref Point point, bool snapIn)
		{
			int mPoints = _HitPoint(ref point, snapIn, 2);
			if (mPoints == -1) return mPoints;
			return mPoints / 2;
		}

	}
}
