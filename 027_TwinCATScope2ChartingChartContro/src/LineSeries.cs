/*
 * Turns the series' points, held in a 0..10000 value space, into GDI+ paths for a line chart with
 * optional square marks, an area fill toward a chosen baseline, an arrow cap at the last point and
 * a circle cap at the first. Mutators and property hooks only set needResetGraph and request a
 * redraw. Paint calls ResetGPath lazily, and ResetGPath converts a copy of the points to pixels
 * through scaleMatrix and the transX/transY shift. In select mode SelectedRange splits the line
 * into unselected parts (gp1, gp2, gp5) and a selected part (gp3, gp4, gp6) that is drawn with the
 * inverse pen and brushes. The point list is locked through its SyncRoot, and every path through
 * gp1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MSInternal", "CA904:DeclareTypesInNamespace")]
    internal class LineSeries : SeriesBase
    {
        #region privates
        /// <summary>
        /// gp1 and gp3 hold the line strokes, gp2 and gp4 the mark squares, and gp5 and gp6 the
        /// closed fill polygons for the unselected and selected parts; gp1 also serves as the lock
        /// object for all seven paths.
        /// </summary>
        private GraphicsPath gp1 = new GraphicsPath(); // unselected
        private GraphicsPath gp2 = new GraphicsPath(); // unselected marks
        private GraphicsPath gp3 = new GraphicsPath(); // selected
        private GraphicsPath gp4 = new GraphicsPath(); // selected marks
        private GraphicsPath gp5 = new GraphicsPath(); // for fillcolor above line
        private GraphicsPath gp6 = new GraphicsPath(); // for fillcolor above line
        private GraphicsPath arrowPath = new GraphicsPath(); // caps
        #endregion privates

        #region Constructor
        internal LineSeries(ChartCanvasBase parent)
            : base(parent)
        {
            // These fill modes last only until the first ResetGPath, which assigns them again
            // after each Reset.
            gp2.FillMode = FillMode.Winding; // to draw eg. Filled Squares
            gp4.FillMode = FillMode.Winding; // to draw eg. Filled Squares
            gp5.FillMode = FillMode.Winding;
        }
        #endregion Constructor

        #region public/protected methods
        /// <summary>
        /// Clears the points and every path under their locks; needResetGraph is not touched, so a
        /// pending rebuild still runs but finds no points.
        /// </summary>
        public override void ClearValues(bool invalidate = true)
        {
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                points.Clear();
            }
            lock (gp1)
            {
                gp1.Reset();
                gp2.Reset();
                gp3.Reset();
                gp4.Reset();
                gp5.Reset();
                gp6.Reset();
                arrowPath.Reset();
            }

            Redraw();
        }

        /// <summary>
        /// Appends one point; the next paint rebuilds the whole path rather than extending it.
        /// </summary>
        public override void AddValue(float xItem, float yItem, LinestateIndexPair state = null)
        {
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                points.Add(new PointF(xItem, yItem));
            }
            needResetGraph = true;
            Redraw();
        }

        public override void AddValues(System.Drawing.PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((System.Collections.ICollection)this.points).SyncRoot)
            {
                this.points.AddRange(points);

            }
            needResetGraph = true;
            Redraw();
        }

        public override void InsertValue(float xItem, float yItem, LinestateIndexPair state = null)
        {
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                this.points.Insert(0, new PointF(xItem, yItem));
            }
            needResetGraph = true;
            Redraw();
        }

        /// <summary>
        /// Prepends the whole array in order, so points[0] becomes the new first point.
        /// </summary>
        public override void InsertValues(System.Drawing.PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((System.Collections.ICollection)this.points).SyncRoot)
            {
                this.points.InsertRange(0, points);
            }
            needResetGraph = true;
            Redraw();
        }

        /// <summary>
        /// Removes begin points from the front and then end points from the back, each skipped if
        /// the list is shorter than that count at that step; 10 points with begin 2 and end 3 keep
        /// the original indices 2..6.
        /// </summary>
        public override void RemoveValues(int begin, int end)
        {
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                if (begin <= points.Count)
                {
                    points.RemoveRange(0, begin);
                }
                if (end <= points.Count)
                {
                    points.RemoveRange(points.Count - end, end);
                }

                // The selection is reset because its indices point at positions from before the
                // trim.
                if (SelectMode)
                    SelectedRange = new Range<int>();
            }
            needResetGraph = true;
            Redraw();
        }

        protected override void ResetGPath()
        {
            // convert the values to a place on the drawing bounds

            PointF[] pointsCache = null;
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                pointsCache = points.ToArray();
            }
            // GraphicsPath.Reset also sets FillMode back to Alternate, so the Winding modes for
            // the mark paths must be assigned again after each Reset; Winding makes overlapping
            // mark squares fill as one area instead of cancelling where they overlap.
            lock (gp1)
            {
                gp1.Reset();
                gp2.Reset();
                gp2.FillMode = System.Drawing.Drawing2D.FillMode.Winding; // for filled polygons
                gp3.Reset();
                gp4.Reset();
                gp4.FillMode = System.Drawing.Drawing2D.FillMode.Winding; // for filled polygons
                gp5.Reset();
                gp5.FillMode = System.Drawing.Drawing2D.FillMode.Alternate;
                gp6.Reset();
                gp6.FillMode = System.Drawing.Drawing2D.FillMode.Alternate;
                arrowPath.Reset();

                if (pointsCache != null && pointsCache.Length > 0)
                {
                    using (Matrix transformMatrix = scaleMatrix.Clone())
                    {
                        transformMatrix.Translate(transX, transY);
                        // TransformPoints overwrites only the copied array, so the live list keeps
                        // value-space coordinates; the prepended Translate applies transX and
                        // transY in value units before scaling.
                        transformMatrix.TransformPoints(pointsCache);

                        // One mark square of MarkSize, moved to center on each point before
                        // AddRectangle adds its corners to the path.
                        RectangleF rect = new RectangleF(new PointF(0, 0), new SizeF(MarkSize, MarkSize));
                        // draw complete path
                        if (!SelectMode)
                        {
                            gp1.AddLines(pointsCache);
                            // make marks
                            if (Marks)
                            {
                                float halfsizer = (MarkSize / 2);
                                for (int index = 0; index < pointsCache.Length; index++)
                                {
                                    rect.Location = new PointF((float)pointsCache[index].X - halfsizer, (float)pointsCache[index].Y - halfsizer);
                                    gp2.AddRectangle(rect);
                                }
                            }
                            // A fill needs at least two path points. The polygon runs from the
                            // first baseline point from FillModePoints along the line to the
                            // second baseline point, and CloseFigure joins it back to the start.
                            if (LineFillMode != GraphFillMode.None && gp1.PointCount > 0 && gp1.PathPoints.Length > 1)
                            {
                                gp5.StartFigure();
                                Tuple<PointF[], PointF[]> filledModePoints = FillModePoints(gp1.PathPoints);
                                if (filledModePoints.Item1 != null)
                                    gp5.AddLines(filledModePoints.Item1);
                                // Passing true for connect joins the line's first point to the
                                // baseline point added just before it.
                                gp5.AddPath(gp1, true);
                                if (filledModePoints.Item2 != null)
                                    gp5.AddLines(filledModePoints.Item2);
                                gp5.CloseFigure();
                            }
                        }
                        else
                        {
                            // make gp1 - NotSelected Values
                            if (SelectedRange.Min > 0)
                            {

                                // The unselected prefix takes indices 0..Min inclusive so it meets
                                // the selected part at point Min without a gap; with Min 3, Max 6
                                // and 10 points, the prefix is 0..3, the selection 3..6 and the
                                // suffix 6..9.
                                PointF[] unselectedpoints = new PointF[SelectedRange.Min + 1];
                                Array.Copy(pointsCache, 0, unselectedpoints, 0, unselectedpoints.Length);
                                // StartFigure keeps the prefix and the later suffix as separate
                                // figures in gp1, so no stroke is drawn across the selection.
                                gp1.StartFigure();
                                gp1.AddLines(unselectedpoints);

                                // make gp2 - NotSelected Marks
                                if (Marks)
                                {
                                    float halfsizer = (MarkSize / 2);
                                    // Prefix marks stop before Min; the mark for Min is added with
                                    // the selected marks.
                                    for (int idx = 0; idx < SelectedRange.Min; idx++)
                                    {
                                        rect.Location = new PointF((float)pointsCache[idx].X - halfsizer, (float)pointsCache[idx].Y - halfsizer);
                                        gp2.AddRectangle(rect);
                                    }
                                }
                                if (LineFillMode != GraphFillMode.None && unselectedpoints.Length > 1)
                                {
                                    gp5.StartFigure();
                                    Tuple<PointF[], PointF[]> filledModePoints = FillModePoints(unselectedpoints);
                                    if (filledModePoints.Item1 != null)
                                        gp5.AddLines(filledModePoints.Item1);
                                    gp5.AddLines(unselectedpoints);
                                    if (filledModePoints.Item2 != null)
                                        gp5.AddLines(filledModePoints.Item2);
                                    gp5.CloseFigure();
                                }

                            }

                            // make gp3 - Selected Values
                            int lenWithMarks = SelectedRange.Max - SelectedRange.Min;
                            // lenWithMarks is the number of segments in the selection; when Max
                            // equals Min it is 0, so no selected line or fill is built, though the
                            // mark at Min is still added below.
                            if (lenWithMarks > 0)
                            {
                                PointF[] selectedpoints = new PointF[lenWithMarks + 1];
                                // Copies lenWithMarks + 1 points starting at Min; Min 3 and Max 6
                                // copy indices 3..6.
                                Array.Copy(pointsCache, SelectedRange.Min, selectedpoints, 0, selectedpoints.Length);
                                gp3.AddLines(selectedpoints);
                                if (LineFillMode != GraphFillMode.None && selectedpoints.Length > 1)
                                {
                                    gp6.StartFigure();
                                    Tuple<PointF[], PointF[]> filledModePoints = FillModePoints(selectedpoints);
                                    if (filledModePoints.Item1 != null)
                                        gp6.AddLines(filledModePoints.Item1);
                                    gp6.AddLines(selectedpoints);
                                    if (filledModePoints.Item2 != null)
                                        gp6.AddLines(filledModePoints.Item2);
                                    gp6.CloseFigure();
                                }
                            }

                            // make gp4 - Selected Marks
                            if (Marks)
                            {
                                float halfsizer = (MarkSize / 2);
                                // Selected marks cover Min through Max inclusive.
                                for (int idx = SelectedRange.Min; idx <= SelectedRange.Max; idx++)
                                {
                                    rect.Location = new PointF((float)pointsCache[idx].X - halfsizer, (float)pointsCache[idx].Y - halfsizer);
                                    gp4.AddRectangle(rect);
                                }
                            }
                            // Uses the copied array length, so a concurrent change to the live
                            // list cannot make it differ from pointsCache.Length.
                            int count = pointsCache.Length - SelectedRange.Max;
                            // The suffix starts at Max and needs at least two points to form a
                            // segment; when Max is the last index, count is 1 and only that
                            // point's unselected mark is added below.
                            if (count > 1)
                            {

                                PointF[] unselectedpoints = new PointF[count];
                                Array.Copy(pointsCache, SelectedRange.Max, unselectedpoints, 0, unselectedpoints.Length);
                                gp1.StartFigure();
                                gp1.AddLines(unselectedpoints);
                                if (LineFillMode != GraphFillMode.None && unselectedpoints.Length > 1)
                                {
                                    gp5.StartFigure();
                                    Tuple<PointF[], PointF[]> FilledModePoints = FillModePoints(unselectedpoints);
                                    if (FilledModePoints.Item1 != null)
                                        gp5.AddLines(FilledModePoints.Item1);
                                    gp5.AddLines(unselectedpoints);
                                    if (FilledModePoints.Item2 != null)
                                        gp5.AddLines(FilledModePoints.Item2);
                                    gp5.CloseFigure();
                                }
                            }
                            // make gp2 - NotSelected Marks
                            if (Marks)
                            {
                                float halfsizer = (MarkSize / 2);
                                // Unselected suffix marks start at Max, so the point at Max gets a
                                // square in both gp4 and gp2.
                                for (int idx = SelectedRange.Max; idx < pointsCache.Length; idx++)
                                {
                                    rect.Location = new PointF((float)pointsCache[idx].X - halfsizer, (float)pointsCache[idx].Y - halfsizer);
                                    gp2.AddRectangle(rect);
                                }
                            }
                        }
                        // make the caps if any
                        if (StartCap || EndCap)
                        {
                            // Caps are built from gp1 alone, so in select mode they follow the
                            // unselected figures: the arrow uses gp1's last two points and the
                            // circle its first point.
                            arrowPath.FillMode = FillMode.Alternate;
                            if (StartCap && gp1.PointCount > 1)
                            {
                                arrowPath.StartFigure();
                                // Direction of the last segment in degrees; from (0,0) to (10,10)
                                // it is 45, measured in pixel space where Y grows downward.
                                PointF pt1 = gp1.PathPoints[gp1.PointCount - 2];
                                PointF pt2 = gp1.PathPoints[gp1.PointCount - 1];
                                float deltax = pt2.X - pt1.X;
                                float angle = (float)(Math.Atan2(pt2.Y - pt1.Y, deltax) * 180 / Math.PI);

                                // add a polygon arrow
                                arrowPath.AddPolygon(new PointF[] { new PointF(0, CapSize), new PointF(0, -CapSize), new PointF(2 * CapSize, 0) });

                                // Transform the path
                                Matrix matrix = new Matrix();
                                // Translate followed by the prepended Rotate turns each triangle
                                // point about the origin first and then moves it to pt2. The
                                // triangle's base therefore sits on the last point, and its tip
                                // lies 2*CapSize further along the segment's direction.
                                matrix.Translate(pt2.X, pt2.Y);
                                matrix.Rotate(angle);
                                arrowPath.Transform(matrix);

                                arrowPath.CloseFigure();
                            }
                            if (EndCap && gp1.PointCount > 0)
                            {
                                PointF pt1 = gp1.PathPoints[0];
                                arrowPath.StartFigure();
                                // Circle of radius CapSize centered on the first point of gp1.
                                arrowPath.AddEllipse(pt1.X - CapSize,
                                    pt1.Y - CapSize,
                                    CapSize * 2, CapSize * 2);
                                arrowPath.CloseFigure();
                            }
                        }
                    }
                }
            }
            needResetGraph = false;
        }

        /// <summary>
        /// Returns the baseline points placed before and after a line in its fill polygon, or two
        /// nulls for None and any unlisted mode. drawXstart and drawXStop are the smaller and
        /// larger end-point X; drawYstart is the larger end-point Y and drawYstop the smaller. For
        /// first (10,200), last (90,50) and FromVerticalZero, the polygon starts at (10,
        /// YZeroPixel), follows the line and ends at (90, YZeroPixel).
        /// </summary>
        private Tuple<PointF[], PointF[]> FillModePoints(PointF[] points)
        {
            PointF[] FilledModePoints1 = null;
            PointF[] FilledModePoints2 = null;
            PointF first = points[0];
            PointF last = points[points.Length - 1];
            float drawXstart = last.X > first.X ? first.X : last.X;
            float drawXStop = last.X > first.X ? last.X : first.X;
            float drawYstart = last.Y > first.Y ? last.Y : first.Y;
            float drawYstop = last.Y > first.Y ? first.Y : last.Y;
            // With XInvert the X bounds are swapped, so drawXstart becomes the larger X.
            if (XInvert)
            {
                float backup = drawXstart;
                drawXstart = drawXStop;
                drawXStop = backup;
            }
            switch (LineFillMode)
            {
                case GraphFillMode.FromHorizontalZero:
                    FilledModePoints1 = new PointF[] { new PointF(XZeroPixel, drawYstart) };
                    FilledModePoints2 = new PointF[] { new PointF(XZeroPixel, drawYstop) };
                    break;
                case GraphFillMode.FromVerticalZero:
                    FilledModePoints1 = new PointF[] { new PointF(drawXstart, YZeroPixel) };
                    FilledModePoints2 = new PointF[] { new PointF(drawXStop, YZeroPixel) };
                    break;
                case GraphFillMode.FromCenter:
                    // FromCenter closes the polygon through the single zero-pixel point at both
                    // ends.
                    FilledModePoints1 = new PointF[] { new PointF(XZeroPixel, YZeroPixel) };
                    FilledModePoints2 = new PointF[] { new PointF(XZeroPixel, YZeroPixel) };
                    break;
                case GraphFillMode.FromLeft:
                    // The edge modes use a border of the parent canvas as the baseline, taking the
                    // other coordinate from the line's end points.
                    FilledModePoints1 = new PointF[] { new PointF(Parent.CanvasRect.Left, drawYstart) };
                    FilledModePoints2 = new PointF[] { new PointF(Parent.CanvasRect.Left, drawYstop) };
                    break;
                case GraphFillMode.FromRight:
                    FilledModePoints1 = new PointF[] { new PointF(Parent.CanvasRect.Right, drawYstart) };
                    FilledModePoints2 = new PointF[] { new PointF(Parent.CanvasRect.Right, drawYstop) };
                    break;
                case GraphFillMode.FromTop:
                    FilledModePoints1 = new PointF[] { new PointF(drawXstart, Parent.CanvasRect.Top) };
                    FilledModePoints2 = new PointF[] { new PointF(drawXStop, Parent.CanvasRect.Top) };
                    break;
                case GraphFillMode.FromBottom:
                    FilledModePoints1 = new PointF[] { new PointF(drawXstart, Parent.CanvasRect.Bottom) };
                    FilledModePoints2 = new PointF[] { new PointF(drawXStop, Parent.CanvasRect.Bottom) };
                    break;
                case GraphFillMode.None:
                    break;
                default:
                    break;
            }

            return new Tuple<PointF[], PointF[]>(FilledModePoints1, FilledModePoints2);
        }

        /// <summary>
        /// Same value-to-pixel mapping with Y flipped: for rect (0,0,500,200), value (5000,5000)
        /// maps to (250,100), value (0,0) to the bottom-left corner and (10000,10000) to the
        /// top-right.
        /// </summary>
        internal override void Resize(Rectangle rect)
        {
            scaleMatrix.Reset();

            scaleMatrix.Translate(rect.Left, rect.Top);
            scaleMatrix.Scale((float)rect.Width / 10000f, -(float)rect.Height / 10000f);
            scaleMatrix.Translate(0, -10000);
            needResetGraph = true;
            Redraw();
        }

        /// <summary>
        /// Draws in layers: the unselected fill, line and marks first, then in select mode the
        /// selected fill, line and marks on top, and the caps last. Nothing is drawn unless gp1 or
        /// gp3 holds points.
        /// </summary>
        internal override void Paint(Graphics g)
        {
            if (!Visible)
                return;

            if (needResetGraph)
                ResetGPath();

            if (Antialias)
                g.SmoothingMode = SmoothingMode.HighQuality;
            else
                g.SmoothingMode = SmoothingMode.None;
            try
            {
                lock (gp1)
                {
                    if (gp1.PointCount > 0 || gp3.PointCount > 0)
                    {
                        if (LineFillMode != GraphFillMode.None)
                            g.FillPath(FillBrush, gp5);
                        g.DrawPath(Pen, gp1);

                        // The closed mark squares are turned into a Region and filled with the
                        // mark pen's brush; the Region is disposed right after.
                        if (Marks)
                            using (Region myRegion = new Region(gp2))
                                g.FillRegion(MarkPen.Brush, myRegion);

                        if (SelectMode)
                        {
                            if (LineFillMode != GraphFillMode.None)
                                g.FillPath(FillBrushInvers, gp6);
                            g.DrawPath(PenInvers, gp3);
                            if (Marks)
                            {
                                using (Region myRegion = new Region(gp4))
                                    g.FillRegion(MarkInversBrush, myRegion);
                            }
                        }
                        if (StartCap || EndCap)
                        {
                            // Caps are filled only when gp1 has more than two points, so a
                            // two-point unselected line shows no caps.
                            if (gp1.PointCount > 2)
                            {
                                g.FillPath(CapPen.Brush, arrowPath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On overflow or out-of-memory the points are dropped and the paths rebuilt empty;
                // any other exception is swallowed and the frame is skipped.
                if (ex is OverflowException || ex is OutOfMemoryException)
                {
                    points.Clear();
                    ResetGPath();
                }
            }
        }

        /// <summary>
        /// Marks, mark size and the selected range each change what the paths contain, so these
        /// hooks set the rebuild flag before the base handler runs.
        /// </summary>
        protected override void OnMarksChanged()
        {
            needResetGraph = true;
            base.OnMarksChanged();
        }

        protected override void OnMarkSizeChanged()
        {
            needResetGraph = true;
            base.OnMarkSizeChanged();
        }

        protected internal override void OnSelectedRangeChanged()
        {
            needResetGraph = true;
            base.OnSelectedRangeChanged();
        }
        #endregion public/protected methods

        #region dispose
        /// <summary>
        /// Skipped once disposed is set; the seven paths and the inherited scaleMatrix are released
        /// only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (points != null)
                    {
                        points.Clear();
                    }

                    if (gp1 != null)
                    {
                        gp1.Dispose();
                    }
                    if (gp2 != null)
                    {
                        gp2.Dispose();
                    }
                    if (scaleMatrix != null)
                    {
                        scaleMatrix.Dispose();
                    }
                    if (gp3 != null)
                    {
                        gp3.Dispose();
                    }
                    if (gp4 != null)
                    {
                        gp4.Dispose();
                    }
                    if (gp5 != null)
                    {
                        gp5.Dispose();
                    }
                    if (gp6 != null)
                    {
                        gp6.Dispose();
                    }
                    if (arrowPath != null)
                    {
                        arrowPath.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
        }
        #endregion dispose
    }// end class
}
