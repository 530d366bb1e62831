/*
 * Builds and draws bar charts with GDI+: each stored point becomes a line from a base point to the
 * point itself, with optional square marks. The horizontal or vertical subclass picks that base
 * point. The add, insert, remove and clear methods change the point list under its SyncRoot, then
 * set needResetGraph and request a redraw. Paint later calls ResetGPath, which rebuilds the four
 * graphics paths from a snapshot of the points. Resize fills scaleMatrix, which maps the logical
 * 0..10000 range onto the pixel rectangle. In select mode the points inside SelectedRange go into
 * separate paths, drawn with the inverse pen and brush.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
	using System;
	using System.Collections;
	using TwinCAT.Scope2.Charting.ChartingBase;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Collections.Generic;

	/// <summary>
	/// Practical class for bar series. The class will be extented by classes for vertical and horizontal series.
	/// </summary>
	internal abstract class BarSeries : SeriesBase
	{
		#region fields

		/// <summary>
		/// gp1 and gp3 hold bar lines in logical units until ResetGPath transforms them; gp2 and
		/// gp4 hold mark rectangles already in pixels. gp1 also serves as the lock object for all
		/// four paths.
		/// </summary>
		GraphicsPath gp1 = new GraphicsPath(); //normal lines
		GraphicsPath gp2 = new GraphicsPath();
		GraphicsPath gp3 = new GraphicsPath(); //inverted lines
		GraphicsPath gp4 = new GraphicsPath();

		#endregion

		internal BarSeries(ChartCanvasBase parent) : base(parent)
		{
		}

		/// <summary>
		/// Calculates the base point of the bar for the given value.
		/// </summary>
		public abstract PointF CreateBarPoint(PointF point);

		/// <summary>
		/// To clear the lines.
		/// </summary>
		public override void ClearValues(bool noInvalidate = false)
		{
			// Points and paths are cleared one after the other, each under its own lock, so the
			// next paint finds no stale bars.
			lock (((ICollection)this.points).SyncRoot)
			{
				this.points.Clear();
			}

			lock (this.gp1)
			{
				this.gp1.Reset();
				this.gp2.Reset();
				this.gp3.Reset();
				this.gp4.Reset();
			}
			// With noInvalidate true the series is emptied without requesting a redraw, so the old
			// bars stay on screen until something else repaints.
			if (!noInvalidate)
				this.Redraw();
		}

		/// <summary>
		/// Add point to line.
		/// </summary>
		/// <param name="xItem">Position on x-axis.</param>
		/// <param name="yItem">Position on y-axis.</param>
		/// <param name="lst">Index of the linestate that refers to the given value.</param>
		public override void AddValue(float xItem, float yItem, LinestateIndexPair lst = null)
		{
			lock (((ICollection)this.points).SyncRoot)
			{
				this.points.Add(new PointF(xItem, yItem));
			}
			// The path is not rebuilt here; needResetGraph defers the rebuild to the next Paint,
			// so many adds between two paints cost one rebuild.
			this.needResetGraph = true;
			this.Redraw();
		}

		public override void AddValues(PointF[] points, LinestateIndexPair[] lsts = null)
		{
			lock (((ICollection)this.points).SyncRoot)
			{
				this.points.AddRange(points);
			}
			this.needResetGraph = true;
			this.Redraw();
		}

		/// <summary>
		/// Inserts point to line.
		/// </summary>
		/// <param name="xItem">Position on x-axis.</param>
		/// <param name="yItem">Position on y-axis.</param>
		/// <param name="lst">Index of the linestate that refers to the given value.</param>
		public override void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null)
		{
			lock (((ICollection)this.points).SyncRoot)
			{
				// Index 0 places the new value before all existing points, so it becomes the first
				// bar in the path.
				this.points.Insert(0, new PointF(xItem, yItem));
			}
			this.needResetGraph = true;
			this.Redraw();
		}

		/// <summary>
		/// Inserts points to line.
		/// </summary>
		/// <param name="points">Points to be inserted.</param>
		public override void InsertValues(PointF[] points, LinestateIndexPair[] lsts = null)
		{
			lock (((ICollection)this.points).SyncRoot)
			{
				this.points.InsertRange(0, points);
			}
			this.needResetGraph = true;
			this.Redraw();
		}

		/// <summary>
		/// Removes values from line.
		/// </summary>
		/// <param name="begin">Points to be removed at the begin.</param>
		/// <param name="end">Points to be removed at the end.</param>
		public override void RemoveValues(int begin, int end)
		{
			lock (((ICollection)this.points).SyncRoot)
			{
				// begin counts points dropped from the front and end counts points dropped from
				// the back; each step is skipped when its count exceeds the points left at that
				// moment. Example: 10 points, begin 2, end 3 keeps original indices 2..6, five
				// points.
				if (begin <= this.points.Count)
					this.points.RemoveRange(0, begin);
				if (end <= this.points.Count)
					this.points.RemoveRange(this.points.Count - end, end);
				// Removal shifts the indices, so in select mode the selection is replaced by a new
				// default range.
				if (this.SelectMode == true)
					this.SelectedRange = new Range<int>();
			}
			this.needResetGraph = true;
			this.Redraw();
		}

		/// <summary>
		/// Resets the path.
		/// </summary>
		protected override void ResetGPath()
		{
			//maths:
			PointF[] pointBuffer = null; //original
			// Two copies are taken: pointBuffer stays in logical units for the bar lines,
			// pointBuffer2 is turned into pixels for the marks. Copying under the lock lets the
			// rest of the rebuild run without holding the point list.
			PointF[] pointBuffer2 = null; //to calculate

			lock (((ICollection)this.points).SyncRoot)
			{
				pointBuffer = this.points.ToArray();
				pointBuffer2 = this.points.ToArray();
			}

			lock (this.gp1)
			{
				this.gp1.Reset();
				this.gp2.Reset();
				this.gp3.Reset();
				this.gp4.Reset();

				this.gp4.FillMode = FillMode.Winding;

				if (pointBuffer != null && pointBuffer.Length > 0)
				{
					using (Matrix scaleMatrix = this.scaleMatrix.Clone())
					{
						// Translate prepends, so transX and transY shift points in logical units
						// before the scale built by Resize applies.
						scaleMatrix.Translate(this.transX, this.transY);

						scaleMatrix.TransformPoints(pointBuffer2);

						// Marks are placed from pixel coordinates, so a mark stays MarkSize pixels
						// at any scale; hMarkSize centres it. Example: MarkSize 6 at (100, 50)
						// gives a square from (97, 47) to (103, 53).
						RectangleF mark = new RectangleF(new PointF(0, 0), new SizeF(this.MarkSize, this.MarkSize));

						if (this.SelectMode == false) //normal operation
						{
							for (int i = 0; i < pointBuffer.Length; i++)
							{
								// StartFigure keeps each bar a separate open figure, so no line
								// joins consecutive bars.
								this.gp1.StartFigure();
								this.gp1.AddLine(this.CreateBarPoint(pointBuffer[i]), pointBuffer[i]);
							}
							if (this.Marks == true)
							{
								float hMarkSize = this.MarkSize / 2;
								foreach (PointF p in pointBuffer2)
								{
									mark.Location = new PointF(p.X - hMarkSize, p.Y - hMarkSize);
									this.gp2.AddRectangle(mark);
								}
							}
						}
						else
						{
							//normal
							if (this.SelectedRange.Min > 0)
							{
								// Points before SelectedRange.Min are drawn as ordinary bars.
								for (int k = 0; k < this.SelectedRange.Min; k++)
								{
									this.gp1.StartFigure();
									this.gp1.AddLine(this.CreateBarPoint(pointBuffer[k]), pointBuffer[k]);
								}
								if (this.Marks == true)
								{
									float hMarkSize = this.MarkSize / 2;
									for (int k = 0; k < this.SelectedRange.Min; k++)
									{
										mark.Location = new PointF(pointBuffer2[k].X - hMarkSize, pointBuffer2[k].Y - hMarkSize);
										this.gp2.AddRectangle(mark);
									}
								}
							}
							//selected
							int len = this.SelectedRange.Max - this.SelectedRange.Min;
							// Selected bars cover Min through Max inclusive, hence the increment;
							// they are built only when Max exceeds Min.
							if (len > 0)
							{
								len++;
								for (int k = this.SelectedRange.Min; k < (this.SelectedRange.Min + len); k++)
								{
									this.gp3.StartFigure();
									this.gp3.AddLine(this.CreateBarPoint(pointBuffer[k]), pointBuffer[k]);
								}
							}
							// Selected marks go to gp4 for Min through Max inclusive, including
							// the single mark when Min equals Max.
							if (this.Marks == true)
							{
								float hMarkSize = this.MarkSize / 2;
								for (int i = this.SelectedRange.Min; i <= this.SelectedRange.Max; i++)
								{
									mark.Location = new PointF(pointBuffer2[i].X - hMarkSize, pointBuffer2[i].Y - hMarkSize);
									this.gp4.AddRectangle(mark);
								}
							}
							//normal
							if (pointBuffer.Length - this.SelectedRange.Max > 0)
							{
								// The points from index Max to the end go back into the normal
								// paths.
								for (int i = this.SelectedRange.Max; i < pointBuffer.Length; i++)
								{
									this.gp1.StartFigure();
									this.gp1.AddLine(this.CreateBarPoint(pointBuffer[i]), pointBuffer[i]);
								}
								if (this.Marks == true)
								{
									float hMarkSize = this.MarkSize / 2;
									for (int i = this.SelectedRange.Max; i < pointBuffer.Length; i++)
									{
										mark.Location = new PointF(pointBuffer2[i].X - hMarkSize, pointBuffer2[i].Y - hMarkSize);
										this.gp2.AddRectangle(mark);
									}
								}
							}
							// Only the line paths are transformed; gp2 and gp4 were built from
							// pixel coordinates already.
							this.gp3.Transform(scaleMatrix);
						}
						this.gp1.Transform(scaleMatrix);
					}
				}
			}
			// Marks the paths as current, so Paint skips the rebuild until a change sets the flag
			// again.
			this.needResetGraph = false;
		}

		internal override void Resize(Rectangle rect)
		{
			// Maps logical 0..10000 on each axis onto rect with y flipped. The transforms prepend,
			// so a point is first shifted by -10000 in y, then scaled, then moved to the rect
			// corner. Example: rect at (10, 20) of size 200x100 maps (5000, 0) to (110, 120), the
			// bottom, and y 10000 to 20, the top.
			this.scaleMatrix.Reset();
			this.scaleMatrix.Translate(rect.Left, rect.Top);
			this.scaleMatrix.Scale((float)rect.Width / 10000, -(float)rect.Height / 10000);
			this.scaleMatrix.Translate(0, -10000);
			this.needResetGraph = true;
			this.ResetGPath();
		}

		internal override void Paint(Graphics g)
		{
			if (this.Visible == false)
				return;
			// The deferred rebuild requested by the value methods happens here, before drawing.
			if (this.needResetGraph == true)
				this.ResetGPath();
			try
			{
				// Locking gp1 keeps ResetGPath and ClearValues from resetting the paths while they
				// are drawn.
				lock (this.gp1)
				{
					if (this.Antialias == true)
						g.SmoothingMode = SmoothingMode.AntiAlias;
					else
						g.SmoothingMode = SmoothingMode.None;
					g.DrawPath(this.Pen, this.gp1);            //normal
					if (this.Marks == true)
					{
						using (Region r = new Region(this.gp2))
						{
							g.FillRegion(MarkPen.Brush, r);
						}
					}
					if (this.SelectMode == true)
					{
						g.DrawPath(this.PenInvers, this.gp3);
						if (this.Marks == true)
						{
							using (Region r = new Region(this.gp4))
							{
								g.FillRegion(this.MarkInversBrush, r);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// An OverflowException while drawing drops all points and rebuilds empty paths, so
				// later paints stop failing on the same data; any other exception just skips this
				// frame.
				if (ex is OverflowException)
				{
					this.points.Clear();
					this.ResetGPath();
				}
			}
		}

		protected override void OnMarksChanged()
		{
			this.needResetGraph = true;
			base.OnMarksChanged();
		}

		protected override void OnMarkSizeChanged()
		{
			this.needResetGraph = true;
			base.OnMarkSizeChanged();
		}

		protected internal override void OnSelectedRangeChanged()
		{
			base.OnSelectedRangeChanged();
			// Unlike the marks hooks, this rebuilds the paths at once instead of setting
			// needResetGraph.
			this.ResetGPath();
		}

		protected override void Dispose(bool disposing)
		{
			// A second Dispose does nothing; the paths and scaleMatrix are released only when
			// disposing is true.
			if (this.disposed == true)
				return;
			if (disposing == true)
			{
				if (this.points != null)
					this.points.Clear();
				if (this.gp1 != null)
					this.gp1.Dispose();
				if (this.gp2 != null)
					this.gp2.Dispose();
				if (this.scaleMatrix != null)
					this.scaleMatrix.Dispose();
				if (this.gp3 != null)
					this.gp3.Dispose();
				if (this.gp4 != null)
					this.gp4.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// This class is a class that implements a horizontal bar series.
	/// </summary>
	internal class BarSeries_Horizontal : BarSeries
	{
		#region constructor

		internal BarSeries_Horizontal(ChartCanvasBase parent) : base(parent)
		{
		}

		#endregion

		public override PointF CreateBarPoint(PointF point)
		{
			// The bar runs horizontally from XZero to the value, at the value's own y.
			return new PointF(this.XZero, point.Y);
		}
	}

	/// <summary>
	/// This class is a class that implements a vertical bar series.
	/// </summary>
	internal class BarSeries_Vertical : BarSeries
	{
		#region constructor

		internal BarSeries_Vertical(ChartCanvasBase parent) : base(parent)
		{
		}

		#endregion

		public override PointF CreateBarPoint(PointF point)
		{
			// The bar runs vertically from YZero to the value, at the value's own x.
			return new PointF(point.X, this.YZero);
		}
	}
}
