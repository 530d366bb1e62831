/*
 * Draws chart series with GDI+: a stepped line series (with a variant whose steps run the other
 * way) and a markers-only point series. Callers change the data under a lock on the point list's
 * SyncRoot, raise needResetGraph and call Redraw. Paint then rebuilds the cached GraphicsPath
 * objects through ResetGPath when the flag is set, and fills or strokes them under a second lock.
 * Resize rebuilds the scale matrix that maps a 0..10000 logical range to the canvas rectangle.
 * ResetGPath copies the points out under the list lock, so geometry is built without blocking
 * writers. In select mode the index range SelectedRange splits the data into normal and
 * highlighted paths.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using TwinCAT.Scope2.Charting.ChartingBase;

	/// <summary>
	/// Series drawn as a staircase: between each pair of data points a corner point is inserted, so
	/// the line runs horizontally to the new X and then vertically to the new Y. The gp1 lock
	/// guards all cached paths; ResetGPath fills them and Paint reads them.
	/// </summary>
	internal class StairLineSeries : SeriesBase
    {
        /// <summary>
        /// Outline of the unselected line; in select mode it holds two figures, the part before the
        /// selection and the part after it. Its lock guards every path in this class.
        /// </summary>
        private GraphicsPath gp1 = new GraphicsPath();
        /// <summary>
        /// Mark squares for unselected points; the Winding fill makes overlapping squares fill as
        /// one area.
        /// </summary>
        private GraphicsPath gp2 = new GraphicsPath();
        /// <summary>
        /// Outline of the selected part of the line, drawn with PenInvers.
        /// </summary>
        private GraphicsPath gp3 = new GraphicsPath();
        /// <summary>
        /// Mark squares for selected points, filled with MarkInversBrush.
        /// </summary>
        private GraphicsPath gp4 = new GraphicsPath();
        /// <summary>
        /// Closed fill area under the unselected line, built from the line plus the two baseline
        /// points from FillModePoints.
        /// </summary>
        private GraphicsPath gp5 = new GraphicsPath();
        /// <summary>
        /// Closed fill area under the selected part of the line, drawn with FillBrushInvers.
        /// </summary>
        private GraphicsPath gp6 = new GraphicsPath();
        /// <summary>
        /// Start and end cap shapes: a triangle at the last line point and a circle at the first.
        /// </summary>
        private GraphicsPath arrowPath = new GraphicsPath();

        internal StairLineSeries(ChartCanvasBase parent)
			: base(parent)
		{
            // gp2 and gp4 only ever hold mark rectangles, so they are set to Winding here and
            // again after each Reset in ResetGPath.
            gp2.FillMode = FillMode.Winding;
            gp4.FillMode = FillMode.Winding;
        }

        /// <summary>
        /// Empties the data and the cached geometry right away instead of waiting for the next
        /// Paint. With noInvalidate true the caller must trigger a repaint itself.
        /// </summary>
        public override void ClearValues(bool noInvalidate = false)
        {
            // Takes the same SyncRoot lock as every other writer and ResetGPath, so a snapshot is
            // never taken while the list changes.
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.Clear();
            }
            // The paths are cleared under the gp1 lock, which Paint also holds while drawing them.
            lock (gp1)
            {
                gp1.Reset();
                gp2.Reset();
                gp3.Reset();
                gp4.Reset();
                gp5.Reset();
                gp6.Reset();
            }

            if (!noInvalidate)
            {
                Redraw();
            }
        }

        /// <summary>
        /// Appends one point. The geometry is not rebuilt here; setting needResetGraph makes the
        /// next Paint rebuild every path from all the points.
        /// </summary>
        public override void AddValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.Add(new PointF(xItem, yItem));
            }
            needResetGraph = true;

            Redraw();
        }

        public override void AddValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.AddRange(points);
            }
            needResetGraph = true;

            Redraw();
        }

        /// <summary>
        /// Puts the point at index 0, ahead of all existing points, so the staircase is extended at
        /// its start.
        /// </summary>
        public override void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.Insert(0, new PointF(xItem, yItem));
            }
            needResetGraph = true;

            Redraw();
        }

        public override void InsertValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.InsertRange(0, points);
            }
            needResetGraph = true;

            Redraw();
        }

        /// <summary>
        /// begin is the number of points to drop from the front and end the number to drop from the
        /// back. Each removal happens only if it fits the count at that moment: with 10 points,
        /// begin 3 and end 2, points 0..2 go first, then the last 2 of the remaining 7, leaving 5.
        /// </summary>
        public override void RemoveValues(int begin, int end)
        {
            lock (((ICollection)points).SyncRoot)
            {
                if (begin <= points.Count)
                {
                    points.RemoveRange(0, begin);
                }
                if (end <= points.Count)
                {
                    points.RemoveRange(points.Count - end, end);
                }
                // Removing points shifts every index, so a stored selection would point at the
                // wrong points. It is reset to an empty range.
                if (SelectMode)
                {
                    SelectedRange = new Range<int>();
                }
            }
            needResetGraph = true;

            Redraw();
        }

        /// <summary>
        /// Corner point inserted before newPoint: the new X with the previous Y, so every step is
        /// horizontal first. For (0,1) followed by (2,3) the corner is (2,1).
        /// </summary>
        protected virtual PointF createDoubledPoint(PointF newPoint, PointF prevPoint)
        {
            return new PointF(newPoint.X, prevPoint.Y);
        }

        /// <summary>
        /// Rebuilds all cached paths from a snapshot of the points in pixel space and clears
        /// needResetGraph. Paint calls it while the flag is set. The paths built here depend on
        /// SelectMode, SelectedRange, Marks, MarkSize, LineFillMode and the caps.
        /// </summary>
        protected override void ResetGPath()
        {
            PointF[] ps = null;
            lock (((ICollection)points).SyncRoot)
            {
                // Copying the points lets the geometry build run outside the list lock. Values
                // added during the build only mark the graph dirty again.
                ps = points.ToArray();
            }

            lock (gp1)
            {
                gp1.Reset();
                gp2.Reset();
                gp2.FillMode = FillMode.Winding;
                gp3.Reset();

                gp4.Reset();
                gp4.FillMode = FillMode.Winding;
                gp5.Reset();
                gp6.Reset();
                arrowPath.Reset();

                // With no points every path stays empty after the resets above, and Paint then
                // draws nothing visible.
                if (ps != null && ps.Length > 0)
                {
                    using (Matrix matrix = scaleMatrix.Clone())
                    {
                        // GDI+ prepends the translation, so transX and transY shift the logical
                        // coordinates before the scale matrix maps them to pixels.
                        matrix.Translate(transX, transY);

                        // n points give 2n-1 staircase points: the original point i is at
                        // doubledPs[2i] and its corner at 2i-1. For (0,1),(2,3),(4,2) this is
                        // (0,1),(2,1),(2,3),(4,3),(4,2).
                        PointF[] doubledPs = new PointF[2 * ps.Length - 1];

                        doubledPs[0] = ps[0];
                        for (int i = 1; i < ps.Length; i++)
                        {
                            doubledPs[2 * i - 1] = createDoubledPoint(ps[i], ps[i - 1]);
                            doubledPs[2 * i] = ps[i];
                        }
                        // Both arrays are transformed in place, so the marks in ps and the line in
                        // doubledPs land on the same pixels.
                        matrix.TransformPoints(ps);
                        matrix.TransformPoints(doubledPs);

                        // A single rectangle is reused for every mark; only its Location changes,
                        // centred on each point by subtracting half of MarkSize.
                        RectangleF singleMarkRect = new RectangleF(new PointF(0, 0), new SizeF(MarkSize, MarkSize));

                        if (!this.SelectMode)
                        {
                            // Without a selection the whole staircase becomes one figure in gp1.
                            gp1.AddLines(doubledPs);

                            if (Marks)
                            {
                                float sizeHalf = MarkSize / 2;
                                foreach (PointF point in ps)
                                {
                                    singleMarkRect.Location = new PointF(point.X - sizeHalf, point.Y - sizeHalf);
                                    gp2.AddRectangle(singleMarkRect);
                                }
                            }

                            // The fill is built from gp1's stored points, which are already in
                            // pixel space, and AddPath with connect true joins the line to the
                            // first baseline point.
                            if (this.LineFillMode != GraphFillMode.None && gp1.PathPoints.Length > 1)
                            {
                                gp5.StartFigure();
                                // Leider ist es erforderlich hier die Methode NOCHMAL aufzurufen, da nur beim initialen Paint
                                // diese Punkte stimmen! Im Nachhinein verändert sich diese Fläche bzw. dessen Basis durch
                                // das Scrollen. Wir müssen also bei jedem Scroll-Aktion diese Baisis neu errechnen und damit
                                // auch das gesamte Flächen-Pfad.
                                var tuple = FillModePoints(gp1.PathPoints);
                                if (tuple.Item1 != null)
                                    gp5.AddLines(tuple.Item1);
                                gp5.AddPath(gp1, true);
                                if (tuple.Item2 != null)
                                    gp5.AddLines(tuple.Item2);
                                gp5.CloseFigure();
                            }
                        }
                        else
                        {
                            // The part before the selection runs from doubled index 0 to 2*Min,
                            // which is data point Min. The unselected line therefore ends exactly
                            // where the selected one starts.
                            if (SelectedRange.Min > 0)
                            {
                                PointF[] effectiveMinPoint = new PointF[SelectedRange.Min + 1];
                                Array.Copy(ps, 0, effectiveMinPoint, 0, effectiveMinPoint.Length);
                                // Min*2+1 doubled points cover data points 0..Min. For Min = 1
                                // these are doubled indices 0, 1 and 2.
                                PointF[] effectiveMinLinePoint = new PointF[SelectedRange.Min * 2 + 1];
                                Array.Copy(doubledPs, 0, effectiveMinLinePoint, 0, effectiveMinLinePoint.Length);
                                gp1.StartFigure();
                                gp1.AddLines(effectiveMinLinePoint);

                                if (LineFillMode != GraphFillMode.None && effectiveMinLinePoint.Length > 1)
                                {
                                    gp5.StartFigure();
                                    var tuple = FillModePoints(effectiveMinLinePoint);
                                    if(tuple.Item1 != null)
                                        gp5.AddLines(tuple.Item1);
                                    gp5.AddLines(effectiveMinLinePoint);
                                    if (tuple.Item2 != null)
                                        gp5.AddLines(tuple.Item2);
                                    gp5.CloseFigure();
                                }
                                if (Marks)
                                {
                                    float sizeHalf = MarkSize / 2;
                                    for (int i = 0; i < SelectedRange.Min; i++)
                                    {
                                        singleMarkRect.Location = new PointF(ps[i].X - sizeHalf, ps[i].Y - sizeHalf);
                                        gp2.AddRectangle(singleMarkRect);
                                    }
                                }
                            }

                            // The selected span starts at doubled index 2*Min and has
                            // 2*(Max-Min)+1 points, ending at 2*Max. With 5 points, Min 1 and Max
                            // 3 it takes doubled indices 2..6.
                            int effectiveSelectedCount = SelectedRange.Max - SelectedRange.Min;
                            if (effectiveSelectedCount > 0)
                            {
                                PointF[] effectiveSelectedPs = new PointF[effectiveSelectedCount + 1];
                                Array.Copy(ps, SelectedRange.Min, effectiveSelectedPs, 0, effectiveSelectedPs.Length);
                                PointF[] effectiveSelectedDoubledPs = new PointF[effectiveSelectedCount * 2 + 1];
                                Array.Copy(doubledPs, SelectedRange.Min * 2, effectiveSelectedDoubledPs, 0, effectiveSelectedDoubledPs.Length);
                                gp3.AddLines(effectiveSelectedDoubledPs);

                                if (LineFillMode != GraphFillMode.None && effectiveSelectedDoubledPs.Length > 1)
                                {
                                    gp6.StartFigure();
                                    var tuple = FillModePoints(effectiveSelectedDoubledPs);
                                    if (tuple.Item1 != null)
                                        gp6.AddLines(tuple.Item1);
                                    gp6.AddLines(effectiveSelectedDoubledPs);
                                    if (tuple.Item2 != null)
                                        gp6.AddLines(tuple.Item2);
                                    gp6.CloseFigure();
                                }
                            }
                            if (Marks)
                            {
                                float sizeHalf = MarkSize / 2;
                                // Both selection ends are included here, so the points Min and Max
                                // get inverse marks.
                                for (int i = SelectedRange.Min; i <= SelectedRange.Max; i++)
                                {
                                    singleMarkRect.Location = new PointF(ps[i].X - sizeHalf, ps[i].Y - sizeHalf);
                                    gp4.AddRectangle(singleMarkRect);
                                }
                            }

                            // The part after the selection starts at data point Max. It is drawn
                            // only if at least two points remain, since one point gives no
                            // segment.
                            int effectiveRemainingCount = ps.Length - SelectedRange.Max;
                            if (effectiveRemainingCount > 1)
                            {
                                PointF[] effectiveMaxPoint = new PointF[effectiveRemainingCount];
                                Array.Copy(ps, SelectedRange.Max, effectiveMaxPoint, 0, effectiveMaxPoint.Length);
                                // r remaining points give 2r-1 doubled points starting at 2*Max.
                                // In the 5-point example r is 2, so doubled indices 6..8 are used.
                                PointF[] effectMaxLinePoint = new PointF[effectiveRemainingCount * 2 - 1];
                                Array.Copy(doubledPs, SelectedRange.Max * 2, effectMaxLinePoint, 0, effectMaxLinePoint.Length);
                                gp1.StartFigure();
                                gp1.AddLines(effectMaxLinePoint);

                                if (LineFillMode != GraphFillMode.None && effectMaxLinePoint.Length > 1)
                                {
                                    gp5.StartFigure();
                                    var tuple = FillModePoints(effectMaxLinePoint);
                                    if (tuple.Item1 != null)
                                        gp5.AddLines(tuple.Item1);
                                    gp5.AddLines(effectMaxLinePoint);
                                    if (tuple.Item2 != null)
                                        gp5.AddLines(tuple.Item2);
                                    gp5.CloseFigure();
                                }
                            }
                            if (Marks)
                            {
                                float sizeHalf = MarkSize / 2;
                                for (int i = SelectedRange.Max; i < ps.Length; i++)
                                {
                                    singleMarkRect.Location = new PointF(ps[i].X - sizeHalf, ps[i].Y - sizeHalf);
                                    gp2.AddRectangle(singleMarkRect);
                                }
                            }
                        }

                        // Caps are placed on gp1 as finally built, which in select mode is the
                        // unselected part that was added last.
                        if (StartCap || EndCap)
                        {
                            arrowPath.FillMode = FillMode.Alternate;
                            if (StartCap && gp1.PointCount >= 2)
                            {
                                arrowPath.StartFigure();

                                // The last two path points give the direction of the final
                                // segment, so the triangle points along the line at its end.
                                PointF lastSecond = gp1.PathPoints[gp1.PointCount - 2];
                                PointF lastFirst = gp1.PathPoints[gp1.PointCount - 1];

                                float ddx = lastFirst.X - lastSecond.X;
                                // Atan2 gives radians, and Matrix.Rotate expects degrees. A
                                // segment running straight right gives 0, so the tip points in +X.
                                float angle = (float)(Math.Atan2(lastFirst.Y - lastSecond.Y, ddx) * 180 / Math.PI);
                                // The triangle is built at the origin with its base on the Y axis
                                // (±CapSize) and its tip at 2*CapSize on X. The rotation and the
                                // move to lastFirst then place it.
                                arrowPath.AddPolygon(new PointF[] {
                                new PointF(0, CapSize),
                                new PointF(0,-CapSize),
                                new PointF(CapSize*2, 0),
                            });
                                Matrix m = new Matrix();
                                m.Translate(lastFirst.X, lastFirst.Y);
                                m.Rotate(angle);

                                arrowPath.Transform(m);

                                arrowPath.CloseFigure();
                            }
                            // The circle has radius CapSize and is centred on the first point of
                            // gp1.
                            if (EndCap && gp1.PointCount > 0)
                            {
                                PointF first = gp1.PathPoints[0];
                                arrowPath.StartFigure();
                                arrowPath.AddEllipse(first.X - CapSize, first.Y - CapSize, CapSize * 2, CapSize * 2);
                                arrowPath.CloseFigure();
                            }
                        }
                    }
                }
            }
            // Cleared only after the rebuild, so Paint does not rebuild again until a change sets
            // the flag.
            needResetGraph = false;
        }

        ///<summary>Erzeugt aus den Start- und Endpunkten, LineFillMode sowie XZeroPixel und YZeroPixel eine Rückgabe von 2 PointF Arrays</summary>
        private Tuple<PointF[], PointF[]> FillModePoints(PointF[] points)
        {
            // Returns the baseline point to put before the line and the one to put after it, so
            // the closed figure runs baseline, line, baseline and back. A mode with no case here,
            // such as None, leaves both null, and every caller skips null arrays.
            PointF[] filLineColorPointsStart = null;
            PointF[] filLineColorPointsEnd = null;
            PointF start = points[0];
            PointF end = points[points.Length - 1];
            // Only the first and last points are used. The bounds are the limits of the line's
            // ends, not of all its points.
            float xMin = end.X < start.X ? end.X : start.X;
            float xMax =  end.X > start.X ? end.X : start.X;
            float yMax = end.Y > start.Y ? end.Y : start.Y;
            float yMin = end.Y < start.Y ? end.Y : start.Y;
            // With an inverted X axis the two X values are swapped, so the start baseline point
            // takes the larger X.
            if(this.XInvert)
            {
                float tmp = xMin;
                xMin = xMax;
                xMax = tmp;
            }
            switch (this.LineFillMode)
            {
                case GraphFillMode.FromHorizontalZero:
                    {
                        filLineColorPointsStart = new PointF[]
                        {new PointF(XZeroPixel, yMax),};
                        filLineColorPointsEnd = new PointF[]
                        {new PointF(XZeroPixel, yMin),};
                        break;
                    }
                case GraphFillMode.FromVerticalZero:
                    {
                        // Vertical drop to the zero-value row: for a line from x 10 to 50 the area
                        // is closed by (10, YZeroPixel) and (50, YZeroPixel).
                        filLineColorPointsStart = new PointF[] {new PointF(xMin, this.YZeroPixel)};
                        filLineColorPointsEnd = new PointF[] {new PointF(xMax, this.YZeroPixel)};
                        break;
                    }
                case GraphFillMode.FromCenter:
                    {
                        // Both ends meet at the zero-value point, so the area fans from that
                        // single point to the line.
                        filLineColorPointsStart = new PointF[]
                        {new PointF(this.XZeroPixel, this.YZeroPixel)};
                        filLineColorPointsEnd = new PointF[]
                        {new PointF(this.XZeroPixel, this.YZeroPixel)};
                        break;
                    }
                case GraphFillMode.FromLeft:
                    {
                        filLineColorPointsStart = new PointF[]
                        {new PointF(this.Parent.CanvasRect.Left, yMax)};
                        filLineColorPointsEnd = new PointF[]
                        {new PointF(this.Parent.CanvasRect.Left, yMin)};
                        break;
                    }
                case GraphFillMode.FromRight:
                    {
                        filLineColorPointsStart = new PointF[]
                        {new PointF(this.Parent.CanvasRect.Right, yMax)};
                        filLineColorPointsEnd = new PointF[]
                        {new PointF(this.Parent.CanvasRect.Right, yMin)};
                        break;
                    }
                case GraphFillMode.FromTop:
                    {
                        filLineColorPointsStart = new PointF[]
                        {new PointF(xMin, this.Parent.CanvasRect.Top)};
                        filLineColorPointsEnd = new PointF[]
                        {new PointF(xMax, this.Parent.CanvasRect.Top)};
                        break;
                    }
                case GraphFillMode.FromBottom:
                    {
                        filLineColorPointsStart = new PointF[]
                        {new PointF(xMin, this.Parent.CanvasRect.Bottom)};
                        filLineColorPointsEnd = new PointF[]
                        {new PointF(xMax, this.Parent.CanvasRect.Bottom)};
                        break;
                    }
            }
            return new Tuple<PointF[], PointF[]>(filLineColorPointsStart, filLineColorPointsEnd);
        }

        /// <summary>
        /// Maps logical 0..10000 on both axes to rect, with Y flipped. For a 500×300 rect at the
        /// origin, (0,0) lands at (0,300), (10000,10000) at (500,0) and (5000,5000) at (250,150).
        /// </summary>
        internal override void Resize(Rectangle rect)
        {
            scaleMatrix.Reset();
            scaleMatrix.Translate(rect.Left, rect.Top);
            // The negative Y scale, together with the -10000 translate that GDI+ applies first,
            // turns logical y into rect.Top + (10000 - y) * Height / 10000.
            scaleMatrix.Scale(rect.Width / 10000f, -rect.Height / 10000f);
            scaleMatrix.Translate(0, -10000);

            needResetGraph = true;

            Redraw();
        }

        /// <summary>
        /// Draws nothing while hidden, rebuilds stale geometry, then draws under the gp1 lock. The
        /// fill goes first, then the line, then the marks, with the selection overlays drawn on
        /// top.
        /// </summary>
        internal override void Paint(Graphics g)
        {
            if (!Visible)
                return;
            if (needResetGraph)
            {
                ResetGPath();
            }

            g.SmoothingMode = Antialias ? SmoothingMode.HighQuality : SmoothingMode.None;
            try
            {
                lock (gp1)
                {
                    // The fill is drawn before the line, so the line stays visible over the area.
                    if (LineFillMode != GraphFillMode.None)
                        g.FillPath(FillBrush, gp5);
                    g.DrawPath(Pen, gp1);

                    if (Marks)
                    {
                        // A Region built from the mark path fills all mark squares in one call.
                        using (Region r = new Region(gp2))
                        {
                            g.FillRegion(MarkPen.Brush, r);
                        }
                    }

                    // The inverse path, fill and marks go last so the selection covers the normal
                    // drawing.
                    if (SelectMode)
                    {
                        if (LineFillMode != GraphFillMode.None)
                            g.FillPath(FillBrushInvers, gp6);
                        g.DrawPath(PenInvers, gp3);
                        if (Marks)
                        {
                            using (Region r = new Region(gp4))
                            {
                                g.FillRegion(MarkInversBrush, r);
                            }
                        }
                    }
                    // Caps are painted only if gp1 has more than two points, although ResetGPath
                    // builds the triangle from two points up.
                    if (StartCap || EndCap)
                    {
                        if (gp1.PointCount > 2)
                        {
                            g.FillPath(CapPen.Brush, arrowPath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On overflow or out-of-memory the data is dropped and the paths rebuilt empty, so
                // later paints draw nothing. Other exceptions end this paint with no action.
                if (e is OverflowException || e is OutOfMemoryException)
                {
                    points.Clear();
                    ResetGPath();
                }
            }
        }

        /// <summary>
        /// Marks are only added while paths are built, so turning them on or off needs a rebuild.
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

        /// <summary>
        /// Releases the path objects and the scale matrix once. Later calls return at the disposed
        /// check.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                // Manually cleaning up managed resources.
                if (points != null) points.Clear();
                if (gp1 != null) gp1.Dispose();
                if (gp2 != null) gp2.Dispose();
                if (scaleMatrix != null) scaleMatrix.Dispose();

                if (gp3 != null) gp3.Dispose();
                if (gp4 != null) gp4.Dispose();

                if (gp6 != null) gp6.Dispose();
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }
    }        

    /// <summary>
    /// Staircase variant whose steps run vertically first and then horizontally.
    /// </summary>
    internal class StairLineSeries_YBased: StairLineSeries
    {
        internal StairLineSeries_YBased(ChartCanvasBase parent): base(parent)
        {

        }

        /// <summary>
        /// The corner keeps the previous X and takes the new Y: (0,1) followed by (2,3) gives the
        /// corner (0,3).
        /// </summary>
        protected override PointF createDoubledPoint(PointF newPoint, PointF prevPoint)
        {
            return new PointF(prevPoint.X, newPoint.Y);
                            
        }
    }

    /// <summary>
    /// Series with no connecting line: it draws a square mark at each point, uses the inverse brush
    /// for points in the selection, and draws the same end caps as the stepped line. The marksPath
    /// lock guards all three paths.
    /// </summary>
    internal class PointSeries : SeriesBase
	{
        /// <summary>
        /// Number of points in the last snapshot, kept while the list is locked. Paint uses it to
        /// skip drawing when there were no points.
        /// </summary>
        protected int drawPointCount;
        GraphicsPath marksPath = new GraphicsPath();
        GraphicsPath marksSelectPath = new GraphicsPath();
        GraphicsPath arrowPath = new GraphicsPath();

        internal PointSeries(ChartCanvasBase parent)
			: base(parent)
		{
            marksPath.FillMode = FillMode.Winding;
            marksSelectPath.FillMode = FillMode.Winding;
		}

		/// <summary>
		/// Clears the points and paths and always requests a redraw.
		/// </summary>
		public override void ClearValues(bool invalidate = true)
		{
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.Clear();
            }

            lock (marksPath)
            {
                marksPath.Reset();
                marksSelectPath.Reset();
                arrowPath.Reset();
            }

            Redraw();
		}

        public override void AddValue(float xItem, float yItem, LinestateIndexPair state = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.Add(new PointF(xItem, yItem));
            }

            this.needResetGraph = true;

            Redraw();
        }

        public override void AddValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.AddRange(points);

            }
            this.needResetGraph = true;

            Redraw();
        }

        public override void InsertValue(float xItem, float yItem, LinestateIndexPair state = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.Insert(0, new PointF(xItem, yItem));
            }
            this.needResetGraph = true;

            Redraw();
        }

        public override void InsertValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {                
                this.points.InsertRange(0, points);
                
            }
            this.needResetGraph = true;

            Redraw();
        }

        /// <summary>
        /// begin counts points removed from the front and end counts points removed from the back,
        /// each only when it does not exceed the current count. In select mode the range is reset
        /// because the indices have shifted.
        /// </summary>
        public override void RemoveValues(int begin, int end)
        {
            lock (((ICollection)points).SyncRoot)
            {
                if (begin <= points.Count)
                {
                    points.RemoveRange(0, begin);
                }
                if (end <= points.Count)
                {
                    points.RemoveRange(points.Count - end, end);
                }
                if (SelectMode)
                {
                    SelectedRange = new Range<int>();
                }
            }
            needResetGraph = true;

            Redraw();
        }

        /// <summary>
        /// Rebuilds the mark and cap paths from a snapshot of the points in pixel space, using the
        /// same matrix steps as the stepped line.
        /// </summary>
        protected override void ResetGPath()
		{
            PointF[] ps = null;
            lock (((ICollection)this.points).SyncRoot)
            {
                ps = this.points.ToArray();
                // Taken with the same lock as the copy, so the count matches the points that were
                // drawn.
                this.drawPointCount = ps.Length;
            }

			lock (marksPath)
			{
				marksPath.Reset();	
                marksPath.FillMode = FillMode.Winding;
                marksSelectPath.Reset();
                marksSelectPath.FillMode = FillMode.Winding;
                arrowPath.Reset();

                if (ps != null && ps.Length > 0)
				{
					using (Matrix m = this.scaleMatrix.Clone())
					{
                        m.Translate(this.transX, this.transY);

                        m.TransformPoints(ps);

                        RectangleF rect = new RectangleF(new PointF(0,0), new SizeF(MarkSize, MarkSize));
                        float sizeHalf = MarkSize / 2;
                        // Points before Min use the normal marks and Min..Max inclusive use the
                        // selection marks. From Max on the normal marks are used again, so point
                        // Max is in both paths.
                        if (this.SelectMode)
                        {
                            for (int i = 0; i < SelectedRange.Min; i++)
                            {
                                rect.Location = new PointF(ps[i].X - sizeHalf, ps[i].Y - sizeHalf);
                                marksPath.AddRectangle(rect);
                            }
                            for (int i = SelectedRange.Min; i <= SelectedRange.Max; i++)
                            {
                                rect.Location = new PointF(ps[i].X - sizeHalf, ps[i].Y - sizeHalf);
                                marksSelectPath.AddRectangle(rect);
                            }
                            for (int i = SelectedRange.Max; i < ps.Length; i++)
                            {
                                rect.Location = new PointF(ps[i].X - sizeHalf, ps[i].Y - sizeHalf);
                                marksPath.AddRectangle(rect);
                            }
                        }
                        else
                        {
                            foreach (PointF point in ps)
                            {
                                rect.Location = new PointF(point.X - sizeHalf, point.Y - sizeHalf);
                                marksPath.AddRectangle(rect);
                            }
                        }
                        if (StartCap || EndCap)
                        {
                            arrowPath.FillMode = FillMode.Alternate;
                            // The triangle points along the direction from the second-to-last data
                            // point to the last one; with fewer than two points there is no
                            // direction.
                            if (StartCap && ps.Length >= 2)
                            {
                                arrowPath.StartFigure();

                                PointF lastSecond = ps[ps.Length - 2];
                                PointF lastFirst = ps[ps.Length - 1];

                                float ddx = lastFirst.X - lastSecond.X;
                                float angle = (float)(Math.Atan2(lastFirst.Y - lastSecond.Y, ddx) * 180 / Math.PI);
                                arrowPath.AddPolygon(new PointF[] { 
                                    new PointF(0, CapSize), 
                                    new PointF(0,-CapSize), 
                                    new PointF(CapSize*2, 0), 
                                });
                                Matrix matrix = new Matrix();
                                matrix.Translate(lastFirst.X, lastFirst.Y);
                                matrix.Rotate(angle);

                                arrowPath.Transform(matrix);

                                arrowPath.CloseFigure();
                            }
                            // No count check is needed here: the outer check guarantees at least
                            // one point.
                            if (EndCap)
                            {
                                PointF first = ps[0];
                                arrowPath.StartFigure();
                                arrowPath.AddEllipse(first.X - CapSize, first.Y - CapSize, CapSize * 2, CapSize * 2);
                                arrowPath.CloseFigure();
                            }
                        }
					}
				}
 			}
			// Cleared after the rebuild so Paint does not rebuild until the next change.
			needResetGraph = false;
		}

		/// <summary>
		/// Same 0..10000 mapping with flipped Y as the stepped line: for a 500×300 rect at the
		/// origin, logical (5000,5000) maps to (250,150).
		/// </summary>
		internal override void Resize(System.Drawing.Rectangle rect)
		{
			scaleMatrix.Reset();
			scaleMatrix.Translate(rect.Left, rect.Top);
			scaleMatrix.Scale(rect.Width / 10000f, -rect.Height / 10000f);
			scaleMatrix.Translate(0, -10000);

			needResetGraph = true;

            Redraw();
		}

		/// <summary>
		/// Fills the normal marks, then the selection marks over them, then the caps, all under the
		/// marksPath lock.
		/// </summary>
		internal override void Paint(System.Drawing.Graphics g)
		{
            if (!Visible)
                return;
            if (needResetGraph)
			{
				ResetGPath();
			}

            g.SmoothingMode = Antialias ? SmoothingMode.HighQuality : SmoothingMode.None;
            try
            {
                lock (marksPath)
                {
                    // With no points the whole drawing is skipped, which avoids building regions
                    // from empty paths.
                    if (drawPointCount > 0)
                    {
                        using (Region r = new Region(marksPath))
                        {
                            g.FillRegion(MarkPen.Brush, r);
                        }
                        if (SelectMode)
                        {
                            using (Region r = new Region(marksSelectPath))
                            {
                                g.FillRegion(MarkInversBrush, r);
                            }
                        }
                        if (StartCap || EndCap)
                        {
                            // The cap path holds a triangle only from two points up, so caps are
                            // skipped for a single point.
                            if (drawPointCount >= 2)
                            {
                                g.FillPath(CapPen.Brush, arrowPath);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On overflow or out-of-memory the data is dropped and the paths rebuilt empty.
                // Any other exception only ends this paint.
                if (e is OverflowException || e is OutOfMemoryException)
                {
                    points.Clear();
                    ResetGPath();
                }
            }
		}

		/// <summary>
		/// Mark size is built into the cached rectangles, so a size change must mark the geometry
		/// stale.
		/// </summary>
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

		/// <summary>
		/// Disposes the three paths and the scale matrix once; after that the disposed check makes
		/// further calls return at once.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (disposed) return;
            if (disposing)
            {
                // Manually cleaning up managed resources.
                points.Clear();
                marksPath.Dispose();
                scaleMatrix.Dispose();
                marksSelectPath.Dispose();
                arrowPath.Dispose();
            }

			// Call base class implementation.
			base.Dispose(disposing);
		}
	}
}
