/*
 * Draws one chart series as GDI+ paths. Points and per-index line states are kept together under
 * the points list's lock, and every data change sets needResetGraph and calls Redraw. On the next
 * Paint, ResetGPath copies the points, maps them to pixels through scaleMatrix plus the
 * transX/transY shift, and rebuilds all paths: normal, bold and middle lines, marks, fills and cap
 * shapes. Without selection, line states split the curve into styled segments; in select mode the
 * points in and around SelectedRange go to separate paths drawn with the inverse pen and brushes.
 * Paint then fills and strokes the paths while holding the gp1 lock, which guards all nine paths.
 */
namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using TwinCAT.Scope2.Charting.ChartingBase;

    /// <summary>
    /// Line series whose line states (bold, medium bold, highlight, up/down offset, invisible,
    /// fill-area and mark flags) are keyed by point index in LinestateCollection. gp1, boldPath and
    /// middlePath take line segments; gp2 and gp4 take mark shapes; gp5 and gp6 take fill figures;
    /// gp3 takes the selected line; arrowPath takes the cap shapes.
    /// </summary>
    internal class ExtendedLineSeries : SeriesBase
    {
        /// <summary>
        /// The bold pen
        /// </summary>
        private Pen boldPen;

        /// <summary>
        /// The middle pen
        /// </summary>
        private Pen middlePen;

        /// <summary>
        /// The linestate collection
        /// </summary>
        private LinestateIndexPairCollection LinestateCollection = new LinestateIndexPairCollection();

        /// <summary>
        /// The graph path
        /// </summary>
        private GraphicsPath gp1 = new GraphicsPath();   // Graph path

        /// <summary>
        /// The marking path
        /// </summary>
        private GraphicsPath gp2 = new GraphicsPath();   // Marking path

        /// <summary>
        /// The graph path2
        /// </summary>
        private GraphicsPath gp3 = new GraphicsPath();   // Graph path2

        /// <summary>
        /// The marking path2
        /// </summary>
        private GraphicsPath gp4 = new GraphicsPath();   // Marking path2

        /// <summary>
        /// The fill path
        /// </summary>
        private GraphicsPath gp5 = new GraphicsPath();   // Fill path

        /// <summary>
        /// The fill path2
        /// </summary>
        private GraphicsPath gp6 = new GraphicsPath();   // Fill path2

        /// <summary>
        /// The arrow path
        /// </summary>
        private GraphicsPath arrowPath = new GraphicsPath();  // Arrow-Pen uses this path

        /// <summary>
        /// The bold path
        /// </summary>
        private GraphicsPath boldPath = new GraphicsPath();  // Bold-Pen uses this path

        /// <summary>
        /// The middle path
        /// </summary>
        private GraphicsPath middlePath = new GraphicsPath();  // Middle-Pen uses this path

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedLineSeries"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        internal ExtendedLineSeries(ChartCanvasBase parent)
            : base(parent)
        {
            // gp2 starts with Alternate here, but ResetGPath switches gp2 and gp4 to Winding and
            // gp5 and gp6 to Alternate on every rebuild, so these initial modes only last until
            // the first rebuild.
            this.gp2.FillMode = FillMode.Alternate;
            this.gp4.FillMode = FillMode.Winding;
            this.gp5.FillMode = FillMode.Winding;
            this.gp6.FillMode = FillMode.Winding;
        }

        /// <summary>
        /// Called when [pen changed].
        /// </summary>
        protected override void OnPenChanged()
        {
            // Both derived pens share the base pen's brush and scale its width; for example, width
            // 2 with BoldFactor 3 gives a 6-pixel bold pen. The styled rebuild reads their widths,
            // so they have to exist before ResetGPath runs with line states.
            this.boldPen = new Pen(this.Pen.Brush, this.Pen.Width * this.BoldFactor);
            this.middlePen = new Pen(this.Pen.Brush, this.Pen.Width * this.MediumBoldFactor);
            base.OnPenChanged();
        }

        /// <summary>
        /// Called when [bold factor changed].
        /// </summary>
        protected internal override void OnBoldFactorChanged()
        {
            // Only the bold pen depends on BoldFactor, so the middle pen is left as it is.
            this.boldPen = new Pen(this.Pen.Brush, this.Pen.Width * this.BoldFactor);
            base.OnBoldFactorChanged();
        }

        /// <summary>
        /// Called when [medium bold factor changed].
        /// </summary>
        protected internal override void OnMediumBoldFactorChanged()
        {
            // Only the middle pen depends on MediumBoldFactor, so the bold pen is left as it is.
            this.middlePen = new Pen(this.Pen.Brush, this.Pen.Width * this.MediumBoldFactor);
            base.OnMediumBoldFactorChanged();
        }

        #region IIChartSeries
        /// <summary>
        /// Refreshes the line states.
        /// </summary>
        /// <param name="lsts">The LSTS.</param>
        public override void RefreshLineStates(LinestateIndexPair[] lsts)
        {
            // The base call runs first. The local collection is then rebuilt only for a non-null
            // array, inside the points lock, so ResetGPath never reads states out of step with the
            // points. The current point count is passed along with the states.
            base.RefreshLineStates(lsts);

            if (lsts != null)
            {
                lock (((ICollection)this.points).SyncRoot)
                {
                    this.LinestateCollection.Clear();
                    this.LinestateCollection.AddRange(lsts, this.points.Count);
                }
            }

            // Even when the array is null, the graph is marked stale and redrawn.
            this.needResetGraph = true;
            this.Redraw();
        }

        /// <summary>
        /// Clears the values.
        /// </summary>
        /// <param name="invalidate">if set to <c>true</c> [invalidate].</param>
        public override void ClearValues(bool invalidate = true)
        {
            // Points and states are cleared under the points lock, and then every path is reset
            // under the gp1 lock that Paint also holds while drawing, so a paint in progress
            // cannot see half-reset paths.
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.Clear();
                this.LinestateCollection.Clear();
            }

            lock (this.gp1)
            {
                this.gp1.Reset();
                this.gp2.Reset();
                this.gp3.Reset();
                this.gp4.Reset();
                this.gp5.Reset();
                this.gp6.Reset();
                this.arrowPath.Reset();
                this.boldPath.Reset();
                this.middlePath.Reset();
            }

            // needResetGraph is not set here. The paths are already empty, so until the next data
            // change this series draws nothing: every PointCount check in Paint fails.
            this.Redraw();
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="xItem">The x item.</param>
        /// <param name="yItem">The y item.</param>
        /// <param name="lst">The LST.</param>
        public override void AddValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            // The point is appended at the end. Its optional state goes into the collection under
            // the same lock, so points and states change together.
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.Add(new PointF(xItem, yItem));
                if (lst != null)
                {
                    this.LinestateCollection.Add(lst, 1);
                }
            }

            // The paths are not rebuilt here; the rebuild happens on the next Paint, so many quick
            // additions cost only one rebuild.
            this.needResetGraph = true;
            this.Redraw();
        }

        /// <summary>
        /// Adds the values.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <param name="lsts">The LSTS.</param>
        public override void AddValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            // The whole array is appended in one step. The states are added with points.Length as
            // their count.
            lock (((ICollection)this.points).SyncRoot)
            {
                this.points.AddRange(points);
                if (lsts != null)
                {
                    this.LinestateCollection.AddRange(lsts, points.Length);
                }
            }

            this.needResetGraph = true;
            this.Redraw();
        }

        /// <summary>
        /// Inserts the value.
        /// </summary>
        /// <param name="xItem">The x item.</param>
        /// <param name="yItem">The y item.</param>
        /// <param name="lst">The LST.</param>
        public override void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                // The point goes to the front (index 0), so every existing point index grows by
                // one. The state collection's Insert is given a count of 1 to match.
                this.points.Insert(0, new PointF(xItem, yItem));
                if (lst != null)
                {
                    this.LinestateCollection.Insert(lst, 1);
                }
            }

            this.needResetGraph = true;
            this.Redraw();
        }

        /// <summary>
        /// Inserts the values.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <param name="lsts">The LSTS.</param>
        public override void InsertValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((ICollection)this.points).SyncRoot)
            {
                // The block goes to the front, shifting existing indices by points.Length. The
                // state collection receives the same count.
                this.points.InsertRange(0, points);
                if (lsts != null)
                {
                    this.LinestateCollection.InsertRange(lsts, points.Length);
                }
            }

            this.needResetGraph = true;
            this.Redraw();
        }

        /// <summary>
        /// Removes the values.
        /// </summary>
        /// <param name="begin">The begin.</param>
        /// <param name="end">The end.</param>
        public override void RemoveValues(int begin, int end)
        {
            // Removes begin points from the front and then end points from the back, each step
            // only if the list still holds that many. For example, 10 points with begin 2 and end
            // 3 keep the original indices 2 to 6. The state collection is trimmed with begin and
            // the original count minus end (here 2 and 7). In select mode the selection becomes an
            // empty range, since its old indices would now refer to other samples.
            lock (((ICollection)points).SyncRoot)
            {
                var cnt = points.Count;
                if (begin <= points.Count)
                {
                    points.RemoveRange(0, begin);
                }
                if (end <= points.Count)
                {
                    points.RemoveRange(points.Count - end, end);
                }
                LinestateCollection.Trim(begin, cnt - end);
                if (SelectMode) SelectedRange = new Range<int>();
            }
            needResetGraph = true;
            this.Redraw();
        }

        /// <summary>
        /// Refills the pathes_ no select_ styled data.
        /// </summary>
        /// <param name="lstEnum">The LST enum.</param>
        /// <param name="drawPoints">The draw points.</param>
        /// <param name="markRect">The mark rect.</param>
        /// <param name="boldMarkRect">The bold mark rect.</param>
        /// <param name="smallmarkRect">The smallmark rect.</param>
        protected virtual void _RefillPathes_NoSelect_StyledData(IEnumerator<LinestateIndexPair> lstEnum,
          PointF[] drawPoints,
          RectangleF markRect,
          RectangleF boldMarkRect,
          RectangleF smallmarkRect)
        {
            Linestate curLst = Linestate.None;
            Linestate drawFillState = Linestate.None;
            Linestate prvFillState = Linestate.None;
            // halfPenWidth, boldAdditioalWidth and middleAdditioalWidth are half the widths of the
            // three pens. One of them becomes the vertical offset of an Up or Down segment, so
            // that the thick line's edge, rather than its centre, runs along the data points.
            float halfPenWidth = this.Pen.Width / 2.0f;
            PointF item;
            List<PointF> currentlinesegment = new List<PointF>();
            List<PointF> currentlinesegmentFillPoints = new List<PointF>();
            float boldAdditioalWidth = this.boldPen.Width / 2.0f;
            float middleAdditioalWidth = this.middlePen.Width / 2.0f;
            float additionalWidth = 0.0f;

            // The incoming enumerator is replaced by one over entries that carry an ApplyToLine
            // state. The loop below moves it to the first such entry, or leaves it without a
            // current entry when there is none.
            lstEnum = this.LinestateCollection.Where(lsp => lsp.LineState.Any(ls => (ls & Linestate.ApplyToLine) == Linestate.ApplyToLine)).GetEnumerator();
            while (lstEnum.MoveNext()
              && !lstEnum.Current.LineState.Any(ls => (ls & Linestate.ApplyToLine) == Linestate.ApplyToLine))
            {
                // check and empty
            }

            // Walks the pixel points once. Whenever the current entry's Index equals i, the
            // segment built so far is closed and a new one starts with that entry's style.
            for (int i = 0; i < drawPoints.Length; i++)
            {
                if (lstEnum.Current != null
                    && lstEnum.Current.Index == i)
                {
                    // finish old path
                    if (currentlinesegment.Count > 0)
                    {
                        // The boundary point is added with the old segment's offset, so the old
                        // and new segments both reach point i; without it a gap would open between
                        // them.
                        item = new PointF(drawPoints[i].X, drawPoints[i].Y + additionalWidth);
                        currentlinesegment.Add(item);
                        // Fill bookkeeping uses the fill state of the segment being closed and the
                        // state before it. It must run before AddPointsToPathes, because it may
                        // clear the gathered fill points, which would otherwise drop this
                        // segment's points.
                        this.RefreshFillPathState(drawFillState, prvFillState, currentlinesegmentFillPoints);
                        this.AddPointsToPathes(curLst, currentlinesegment, drawFillState, currentlinesegmentFillPoints);
                    }
                    currentlinesegment.Clear();

                    // start new path
                    curLst = lstEnum.Current.LineState.First(ls => (ls & Linestate.ApplyToLine) == Linestate.ApplyToLine);

                    // The offset starts as half the matching pen width: the bold pen, then the
                    // middle pen for medium bold or highlight, else the normal pen.
                    if ((curLst & Linestate.Bold) == Linestate.Bold)
                    {
                        additionalWidth = boldAdditioalWidth;
                    }
                    else if ((curLst & Linestate.MediumBold) == Linestate.MediumBold
                      || (curLst & Linestate.Highlight) == Linestate.Highlight)
                    {
                        additionalWidth = middleAdditioalWidth;
                    }
                    else
                    {
                        additionalWidth = halfPenWidth;
                    }

                    // Up negates the offset; screen y grows downwards, so the line moves up. Down
                    // keeps it, and a state with neither gets no offset at all. For example, a
                    // 6-pixel bold pen with Up adds -3 to each y.
                    if ((curLst & Linestate.Up) == Linestate.Up)
                    {
                        additionalWidth = -additionalWidth;
                    }
                    else if ((curLst & Linestate.Down) != Linestate.Down)
                    {
                        additionalWidth = 0.0f;
                    }

                    // The old fill state is kept so RefreshFillPathState can see the transition at
                    // the next boundary. FirstOrDefault yields the enum's default value when the
                    // entry has no fill-area state.
                    prvFillState = drawFillState;
                    drawFillState = lstEnum.Current.LineState.FirstOrDefault(ls => (ls & Linestate.ApplyToFillArea) == Linestate.ApplyToFillArea);

                    // move to next area
                    while (lstEnum.MoveNext())
                    {
                        if (lstEnum.Current.Index > i && lstEnum.Current.LineState.Any(ls => (ls & Linestate.ApplyToLine) == Linestate.ApplyToLine))
                        {
                            break;
                        }
                    }
                }
                // Every point is added with the current offset, including the point that opened
                // the segment.
                item = new PointF(drawPoints[i].X, drawPoints[i].Y + additionalWidth);
                currentlinesegment.Add(item);
            }

            // add last path and "closing" area for NoFill regions
            if (currentlinesegment.Count > 1)
            {
                this.RefreshFillPathState(drawFillState, prvFillState, currentlinesegmentFillPoints);
                this.AddPointsToPathes(curLst, currentlinesegment, drawFillState, currentlinesegmentFillPoints);
            }

            // Marks are placed in a second pass over the same points. Their own enumerator is
            // filtered on ApplyToMark, so mark styles change independently of line styles. curLst
            // is reset, so points before the first mark entry use Linestate.None.
            if (this.Marks)
            {
                var mrk2 = markRect.Width / 2;
                var mrkh2 = markRect.Height / 2;
                var bolMrk2 = boldMarkRect.Width / 2;
                var bolMrkh2 = boldMarkRect.Height / 2;
                var smallmrk2 = smallmarkRect.Width / 2;
                var smallmrkh2 = smallmarkRect.Height / 2;

                PointF location = new PointF();
                RectangleF usedRectangle = markRect;
                curLst = Linestate.None;

                lstEnum = LinestateCollection.Where(lsp => lsp.LineState.Any(ls => (ls & Linestate.ApplyToMark) == Linestate.ApplyToMark)).GetEnumerator();
                while (lstEnum.MoveNext()
                  && !lstEnum.Current.LineState.Any(ls => (ls & Linestate.ApplyToMark) == Linestate.ApplyToMark))
                {
                    // check and empty
                }

                for (int i = 0; i < drawPoints.Length; i++)
                {
                    if (lstEnum.Current != null
                      && lstEnum.Current.Index == i)
                    {
                        curLst = lstEnum.Current.LineState.First(ls => (ls & Linestate.ApplyToMark) == Linestate.ApplyToMark);
                        // move to next area
                        while (lstEnum.MoveNext())
                        {
                            if (lstEnum.Current.Index > i && lstEnum.Current.LineState.Any(ls => (ls & Linestate.ApplyToMark) == Linestate.ApplyToMark))
                            {
                                break;
                            }
                        }
                    }

                    Linestate lst = curLst;
                    // Invisible marks add nothing. Bold marks use boldMarkRect and medium bold
                    // ones use smallmarkRect; highlight is not checked here. h and v start at
                    // minus half the chosen rectangle's size, which centres it on the point.
                    if ((curLst & Linestate.Invisible) == 0)
                    {
                        float h;
                        float v;
                        if ((lst & Linestate.Bold) == Linestate.Bold)
                        {
                            h = -bolMrk2;
                            v = -bolMrkh2;
                            usedRectangle = boldMarkRect;
                        }
                        else if ((lst & Linestate.MediumBold) == Linestate.MediumBold)
                        {
                            h = -smallmrk2;
                            v = -smallmrkh2;
                            usedRectangle = smallmarkRect;
                        }
                        else
                        {
                            h = -mrk2;
                            v = -mrkh2;
                            usedRectangle = markRect;
                        }
                        // Up doubles the negative v, so the rectangle sits fully above the point;
                        // Down sets v to zero, so its top edge starts at the point. A 4-pixel-high
                        // mark at y 100 spans 96 to 100 with Up and 100 to 104 with Down.
                        if ((lst & Linestate.Up) == Linestate.Up)
                        {
                            v += v;
                        }
                        else if ((lst & Linestate.Down) == Linestate.Down)
                        {
                            v -= v;
                        }

                        // usedRectangle is a struct copy, so moving it does not change the
                        // rectangles passed in for the next point.
                        location = new PointF(drawPoints[i].X + h, drawPoints[i].Y + v);

                        // Add location to usedRectangle
                        usedRectangle.Location = location;

                        // Add marker shape to gp2
                        this.gp2.AddRectangle(usedRectangle);

                        // Add 'fancy frame' if needed
                        if ((curLst & Linestate.MarkerArrowRight) == Linestate.MarkerArrowRight)
                        {
                            // Frame to the right
                            PointF[] framePoints = new PointF[]
                            {
                  new PointF(location.X, location.Y - 3f - MarkSize),
                  new PointF(location.X, location.Y),
                  new PointF(location.X + usedRectangle.Width + 3f + MarkSize, location.Y),
                  new PointF(location.X + usedRectangle.Width + 3f + MarkSize, location.Y - 3f),
                  new PointF(location.X + 3f, location.Y - 3f - MarkSize)
                            };
                            // Adds a five-corner polygon above the rectangle's top edge. It starts
                            // at the rectangle's left edge, reaches width + 3 + MarkSize to the
                            // right and rises 3 + MarkSize, and it is filled with the same mark
                            // brush because it lives in gp2.
                            this.gp2.AddPolygon(framePoints);
                        }
                        else if ((curLst & Linestate.MarkerArrowLeft) == Linestate.MarkerArrowLeft)
                        {
                            PointF[] frame2Points = new[]
                            {
                  new PointF(location.X + usedRectangle.Width, location.Y - 3f - MarkSize),
                  new PointF(location.X + usedRectangle.Width, location.Y),
                  new PointF(location.X - MarkSize - 3f, location.Y),
                  new PointF(location.X - MarkSize - 3f, location.Y - 3f),
                  new PointF(location.X + usedRectangle.Width - 3f, location.Y - 3f - MarkSize)
                            };
                            // Mirror of the right frame: it is anchored at the rectangle's right
                            // edge and reaches MarkSize + 3 past its left edge.
                            this.gp2.AddPolygon(frame2Points);
                        }
                    }
                }
            }

            // Fill points still gathered after the last segment are closed into one fill figure,
            // unless the last fill state was invisible.
            if (this.LineFillMode != GraphFillMode.None
              && ((drawFillState & Linestate.Invisible) != Linestate.Invisible))
            {
                this.addPointsToFill(currentlinesegmentFillPoints);
            }
        }

        /// <summary>
        /// Refills the pathes_ no select_ un styled data.
        /// </summary>
        /// <param name="drawPoints">The draw points.</param>
        /// <param name="markRect">The mark rect.</param>
        protected virtual void _RefillPathes_NoSelect_UnStyledData(
          PointF[] drawPoints,
          RectangleF markRect)
        {
            // Without line states, the whole curve is one polyline in gp1 with equal square marks
            // centred on each point, and the fill uses every point.
            this.gp1.AddLines(drawPoints);

            if (this.Marks)
            {
                var mrk2 = this.MarkSize / 2f;
                for (int i = 0; i < drawPoints.Length; i++)
                {
                    markRect.Location = new PointF(drawPoints[i].X - mrk2, drawPoints[i].Y - mrk2);
                    this.gp2.AddRectangle(markRect);
                }
            }

            if (this.LineFillMode != GraphFillMode.None)
            {
                this.addPointsToFill(drawPoints);
            }
        }

        /// <summary>
        /// Refills the pathes_ no select.
        /// </summary>
        /// <param name="lstEnum">The LST enum.</param>
        /// <param name="drawPoints">The draw points.</param>
        /// <param name="markRect">The mark rect.</param>
        /// <param name="boldMarkRect">The bold mark rect.</param>
        /// <param name="smallmarkRect">The smallmark rect.</param>
        protected virtual void _RefillPathes_NoSelect(
          IEnumerator<LinestateIndexPair> lstEnum,
          PointF[] drawPoints,
          RectangleF markRect,
          RectangleF boldMarkRect,
          RectangleF smallmarkRect)
        {
            // ResetGPath has already called MoveNext once on the full collection. When that leaves
            // no current entry, the series has no line states and the plain path is used.
            if (lstEnum.Current == null)
            {
                this._RefillPathes_NoSelect_UnStyledData(drawPoints, markRect);
                return;
            }

            this._RefillPathes_NoSelect_StyledData(lstEnum, drawPoints, markRect, boldMarkRect, smallmarkRect);
        }

        /// <summary>
        /// Refreshes the state of the fill path.
        /// </summary>
        /// <param name="curFillState">State of the current fill.</param>
        /// <param name="prvFillState">State of the PRV fill.</param>
        /// <param name="fillPoints">The fill points.</param>
        private void RefreshFillPathState(Linestate curFillState, Linestate prvFillState, List<PointF> fillPoints)
        {
            // Runs only when fill is enabled. If the segment being closed has a visible fill state
            // and the one before was invisible or None, the gathered points are dropped so a new
            // fill starts fresh. If it is invisible and the one before was visible, the gathered
            // points are first closed into a fill figure.
            if (this.LineFillMode != GraphFillMode.None)
            {
                if ((curFillState & Linestate.Invisible) != Linestate.Invisible)
                {
                    if ((prvFillState & Linestate.Invisible) == Linestate.Invisible
                          || prvFillState == Linestate.None)
                    {
                        fillPoints.Clear();
                    }
                }
                else
                {
                    if ((prvFillState & Linestate.Invisible) != Linestate.Invisible
                      && prvFillState != Linestate.None
                      && (curFillState & Linestate.Invisible) == Linestate.Invisible)
                    {
                        this.addPointsToFill(fillPoints);
                    }
                }
            }
        }
        #endregion IIChartSeries

        #region private helper methods

        /// <summary>
        /// Adds the points to fill.
        /// </summary>
        /// <param name="fillPoints">The fill points.</param>
        private void addPointsToFill(List<PointF> fillPoints)
        {
            // An empty list adds nothing; otherwise the array overload builds the figure.
            if (fillPoints.Count > 0)
            {
                this.addPointsToFill(fillPoints.ToArray());
            }
        }

        /// <summary>
        /// Adds the points to fill.
        /// </summary>
        /// <param name="fillPoints">The fill points.</param>
        private void addPointsToFill(PointF[] fillPoints)
        {
            // Each call makes one closed figure in gp5: the begin anchor from FillModePoints, the
            // points, then the end anchor, and CloseFigure joins the end back to the start. With
            // FromBottom and points running from (10,50) to (90,20), the figure goes from
            // (10,bottom) along the curve to (90,bottom). Modes without anchors just close the
            // points on themselves.
            if (fillPoints.Length != 0)
            {
                this.gp5.StartFigure();
                var points = FillModePoints(fillPoints);
                if (points.Item1 != null)
                {
                    this.gp5.AddLines(points.Item1);
                }
                this.gp5.AddLines(fillPoints);
                if (points.Item2 != null)
                {
                    this.gp5.AddLines(points.Item2);
                }
                this.gp5.CloseFigure();
            }
        }

        /// <summary>
        /// Adds the points to pathes.
        /// </summary>
        /// <param name="curLst">The current LST.</param>
        /// <param name="currentlinesegment">The currentlinesegment.</param>
        /// <param name="fillState">State of the fill.</param>
        /// <param name="fillPoints">The fill points.</param>
        private void AddPointsToPathes(Linestate curLst, List<PointF> currentlinesegment, Linestate fillState, List<PointF> fillPoints)
        {
            // Invisible segments draw no line but can still feed the fill. Visible ones go to
            // boldPath, middlePath (medium bold or highlight) or gp1, each as a new figure, so
            // separate segments are not joined by an extra line.
            PointF[] newpnts = null;
            if ((curLst & Linestate.Invisible) == 0)
            {
                newpnts = currentlinesegment.ToArray();
                if ((curLst & Linestate.Bold) == Linestate.Bold)
                {
                    this.boldPath.StartFigure();
                    this.boldPath.AddLines(newpnts);
                }
                else if ((curLst & Linestate.MediumBold) == Linestate.MediumBold
                  || (curLst & Linestate.Highlight) == Linestate.Highlight)
                {
                    this.middlePath.StartFigure();
                    this.middlePath.AddLines(newpnts);
                }
                else
                {
                    this.gp1.StartFigure();
                    this.gp1.AddLines(newpnts);
                }
            }

            // Segment points feed the fill only when fill is on and the fill state has
            // ApplyToFillArea and is not invisible. Offset points are used as they are.
            if (this.LineFillMode != GraphFillMode.None
              && ((fillState & Linestate.ApplyToFillArea) == Linestate.ApplyToFillArea)
              && ((fillState & Linestate.Invisible) != Linestate.Invisible))
            {
                fillPoints.AddRange(currentlinesegment);
            }
        }

        /// <summary>
        /// Resets the g path.
        /// </summary>
        protected override void ResetGPath()
        {
            PointF[] newpnts = null;
            IEnumerator<LinestateIndexPair> lstEnum = null;
            // The points are copied and the state enumerator is started under the points lock. All
            // paths are then rebuilt under the nested gp1 lock, so the lock order is points first,
            // then gp1.
            lock (((ICollection)this.points).SyncRoot)
            {
                newpnts = this.points.ToArray();
                lstEnum = this.LinestateCollection.GetEnumerator();
                // This first MoveNext lets _RefillPathes_NoSelect tell whether any line state
                // exists.
                lstEnum.MoveNext();

                lock (this.gp1)
                {
                    this.gp1.Reset();
                    this.gp2.Reset();
                    // Fill modes are set on every rebuild: Winding for the mark paths and
                    // Alternate for the fill paths.
                    this.gp2.FillMode = FillMode.Winding;
                    this.gp3.Reset();
                    this.gp4.Reset();
                    this.gp4.FillMode = FillMode.Winding;
                    this.gp5.Reset();
                    this.gp5.FillMode = FillMode.Alternate;
                    this.gp6.Reset();
                    this.gp6.FillMode = FillMode.Alternate;
                    this.arrowPath.Reset();
                    this.boldPath.Reset();
                    this.middlePath.Reset();
                    if (newpnts != null && newpnts.Length != 0)
                    {
                        // The scale matrix is cloned so the transX/transY shift does not change
                        // the stored matrix. The shift is prepended, so it applies in data units
                        // before scaling. TransformPoints converts the copied array to pixels in
                        // place.
                        using (var tmpMatrix = this.scaleMatrix.Clone())
                        {
                            tmpMatrix.Translate(this.transX, this.transY);
                            //Apply the transformation to all points at once if possible
                            tmpMatrix.TransformPoints(newpnts);
                            // All three mark rectangles are MarkSize wide. The bold and small ones
                            // take their heights from LineWidth times BoldFactor or
                            // MediumBoldFactor; for example, MarkSize 6, LineWidth 2 and
                            // BoldFactor 3 give a 6×6 bold mark.
                            RectangleF markRect = new RectangleF(new PointF(0, 0), new SizeF(this.MarkSize, this.MarkSize));
                            RectangleF boldMarkRect = new RectangleF(new PointF(0, 0), new SizeF(this.MarkSize, this.LineWidth * this.BoldFactor));
                            RectangleF smallmarkRect = new RectangleF(new PointF(0, 0), new SizeF(this.MarkSize, this.LineWidth * this.MediumBoldFactor));
                            if (!this.SelectMode)
                            {
                                this._RefillPathes_NoSelect(lstEnum, newpnts, markRect, boldMarkRect, smallmarkRect);
                            }
                            else
                            {
                                // In select mode line states are ignored. The points split into
                                // pieces before, inside and after SelectedRange, and neighbouring
                                // pieces share their boundary point so they join. With 10 points
                                // and range 3 to 6, gp1 gets points 0 to 3, gp3 gets 3 to 6, and
                                // gp1 gets 6 to 9 as a second figure.
                                int count1;
                                int count2;
                                if (this.SelectedRange.Min > 0)
                                {
                                    // Points 0 through Min inclusive, Min + 1 of them, form the
                                    // leading piece. Its marks cover only i < Min, so the point at
                                    // Min is marked by the selected pass.
                                    PointF[] tmpPoints = new PointF[this.SelectedRange.Min + 1];
                                    Array.Copy(newpnts, 0, tmpPoints, 0, tmpPoints.Length);
                                    this.gp1.StartFigure();
                                    this.gp1.AddLines(tmpPoints);
                                    if (this.LineFillMode != GraphFillMode.None && tmpPoints.Length > 1)
                                    {
                                        this.gp5.StartFigure();
                                        var points = FillModePoints(tmpPoints);
                                        if (points.Item1 != null)
                                        {
                                            this.gp5.AddLines(points.Item1);
                                        }
                                        this.gp5.AddLines(tmpPoints);
                                        if (points.Item2 != null)
                                        {
                                            this.gp5.AddLines(points.Item2);
                                        }
                                        this.gp5.CloseFigure();
                                    }
                                    if (this.Marks)
                                    {
                                        var mrk2 = this.MarkSize / 2f;
                                        for (int i = 0; i < this.SelectedRange.Min; i++)
                                        {
                                            markRect.Location = new PointF(newpnts[i].X - mrk2, newpnts[i].Y - mrk2);
                                            this.gp2.AddRectangle(markRect);
                                        }
                                    }
                                }
                                // count1 is the number of steps in the range; the selected piece
                                // holds count1 + 1 points, from Min through Max.
                                count1 = this.SelectedRange.Max - this.SelectedRange.Min;
                                if (count1 > 0)
                                {
                                    PointF[] tmpPoints = new PointF[count1 + 1];
                                    Array.Copy(newpnts, this.SelectedRange.Min, tmpPoints, 0, tmpPoints.Length);
                                    this.gp3.AddLines(tmpPoints);
                                    if (this.LineFillMode != GraphFillMode.None && tmpPoints.Length > 1)
                                    {
                                        this.gp6.StartFigure();
                                        var points = FillModePoints(tmpPoints);
                                        if (points.Item1 != null)
                                        {
                                            this.gp6.AddLines(points.Item1);
                                        }
                                        this.gp6.AddLines(tmpPoints);
                                        if (points.Item2 != null)
                                        {
                                            this.gp6.AddLines(points.Item2);
                                        }
                                        this.gp6.CloseFigure();
                                    }
                                }
                                if (this.Marks)
                                {
                                    var mrk2 = this.MarkSize / 2f;
                                    // Selected marks cover Min through Max inclusive and go to
                                    // gp4, which Paint fills with the inverse mark brush.
                                    for (int i = this.SelectedRange.Min; i <= this.SelectedRange.Max; i++)
                                    {
                                        markRect.Location = new PointF(newpnts[i].X - mrk2, newpnts[i].Y - mrk2);
                                        this.gp4.AddRectangle(markRect);
                                    }
                                }
                                // The trailing piece starts at Max and is added only when it has
                                // at least two points.
                                count2 = this.points.Count - this.SelectedRange.Max;
                                if (count2 > 1)
                                {
                                    PointF[] tmpPoints = new PointF[count2];
                                    Array.Copy(newpnts, this.SelectedRange.Max, tmpPoints, 0, tmpPoints.Length);
                                    this.gp1.StartFigure();
                                    this.gp1.AddLines(tmpPoints);
                                    if (this.LineFillMode != GraphFillMode.None && tmpPoints.Length > 1)
                                    {
                                        this.gp5.StartFigure();
                                        var points = FillModePoints(tmpPoints);
                                        if (points.Item1 != null)
                                        {
                                            this.gp5.AddLines(points.Item1);
                                        }
                                        this.gp5.AddLines(tmpPoints);
                                        if (points.Item2 != null)
                                        {
                                            this.gp5.AddLines(points.Item2);
                                        }
                                        this.gp5.CloseFigure();
                                    }
                                }
                                if (this.Marks)
                                {
                                    var mrk2 = this.MarkSize / 2f;
                                    // Trailing marks start at Max, so the point at Max gets a mark
                                    // in both gp4 and gp2.
                                    for (int i = this.SelectedRange.Max; i < newpnts.Length; i++)
                                    {
                                        markRect.Location = new PointF(newpnts[i].X - mrk2, newpnts[i].Y - mrk2);
                                        this.gp2.AddRectangle(markRect);
                                    }
                                }
                            }

                            if (this.StartCap
                              || this.EndCap)
                            {
                                this.arrowPath.FillMode = FillMode.Alternate;
                                if (this.StartCap && this.gp1.PointCount > 1)
                                {
                                    this.arrowPath.StartFigure();
                                    // The start cap is a triangle built at the origin, pointing
                                    // along +x with its tip at 2·CapSize. It is rotated to the
                                    // direction of gp1's last step and then moved to gp1's last
                                    // point, because the rotation is prepended after the
                                    // translation and so applies first. A last step from (0,0) to
                                    // (10,10) gives 45°.
                                    PointF lastpoint = this.gp1.PathPoints[this.gp1.PointCount - 2];
                                    PointF finalPoint = this.gp1.PathPoints[this.gp1.PointCount - 1];
                                    float dx = finalPoint.X - lastpoint.X;
                                    float angle = (float)(Math.Atan2(finalPoint.Y - lastpoint.Y, dx) * 180 / Math.PI);
                                    this.arrowPath.AddPolygon(new PointF[]
                                    {
                  new PointF(0, this.CapSize),
                  new PointF(0, -this.CapSize),
                  new PointF(this.CapSize * 2, 0)
                                    });
                                    Matrix transMatrix = new Matrix();
                                    transMatrix.Translate(finalPoint.X, finalPoint.Y);
                                    transMatrix.Rotate(angle);
                                    this.arrowPath.Transform(transMatrix);
                                    this.arrowPath.CloseFigure();
                                }
                                if (this.EndCap && this.gp1.PointCount > 0)
                                {
                                    // The end cap is a circle of radius CapSize centred on gp1's
                                    // first point.
                                    PointF startpoint = this.gp1.PathPoints[0];
                                    this.arrowPath.StartFigure();
                                    this.arrowPath.AddEllipse(startpoint.X - this.CapSize, startpoint.Y - this.CapSize, this.CapSize * 2, this.CapSize * 2);
                                    this.arrowPath.CloseFigure();
                                }
                            }
                        }
                    }
                }
            }
            // The flag is cleared even when there were no points, so Paint does not rebuild again
            // until a change marks the graph stale.
            this.needResetGraph = false;
        }

        /// <summary>
        /// Gets the graphs right down fill.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns>a tuple with first points before and second points after</returns>
        private Tuple<PointF[], PointF[]> FillModePoints(PointF[] points)
        {
            // Returns the anchor points that close a fill figure, using only the first and last
            // point. smllr and bgr are the smaller and larger x of the two; hgh and low are the
            // larger and smaller y. First (10,50) and last (90,20) give 10, 90, 50 and 20.
            PointF[] fillPointsBegin = null;
            PointF[] fillPointsEnd = null;
            var first = points[0];
            var last = points[points.Length - 1];
            var smllr = last.X < first.X ? last.X : first.X;
            var bgr = last.X > first.X ? last.X : first.X;
            var hgh = last.Y > first.Y ? last.Y : first.Y;
            var low = last.Y < first.Y ? last.Y : first.Y;
            // With XInvert the two x values swap, so the begin anchor uses the larger x.
            if (this.XInvert)
            {
                var t = smllr;
                smllr = bgr;
                bgr = t;
            }
            switch (this.LineFillMode)
            {
                // Anchors on the vertical line x = XZeroPixel, first at the larger y and then at
                // the smaller one.
                case GraphFillMode.FromHorizontalZero:
                    fillPointsBegin = new[] {
            new PointF(this.XZeroPixel, hgh)
          };
                    fillPointsEnd = new[] {
            new PointF(this.XZeroPixel,low)
          };
                    break;

                // Anchors on the horizontal line y = YZeroPixel, below or above the curve's first
                // and last x.
                case GraphFillMode.FromVerticalZero:
                    fillPointsBegin = new[] {
            new PointF(smllr, this.YZeroPixel)
          };
                    fillPointsEnd = new[] {
            new PointF(bgr, this.YZeroPixel)
          };
                    break;

                // Both anchors are the zero-pixel point, so the fill fans out from it.
                case GraphFillMode.FromCenter:
                    fillPointsBegin = new[] {
            new PointF(this.XZeroPixel, this.YZeroPixel)
          };
                    fillPointsEnd = new[] {
            new PointF(this.XZeroPixel, this.YZeroPixel)
          };
                    break;

                // Anchors on the canvas's left edge, at the larger and then the smaller y.
                case GraphFillMode.FromLeft:
                    fillPointsBegin = new[] {
            new PointF(this.Parent.CanvasRect.Left, hgh)
          };
                    fillPointsEnd = new[] {
            new PointF(this.Parent.CanvasRect.Left, low)
          };
                    break;

                // Same as FromLeft, but on the canvas's right edge.
                case GraphFillMode.FromRight:
                    fillPointsBegin = new[] {
            new PointF(this.Parent.CanvasRect.Right, hgh)
          };
                    fillPointsEnd = new[] {
            new PointF(this.Parent.CanvasRect.Right, low)
          };
                    break;

                // Anchors on the canvas's top edge, at the smaller and then the larger x.
                case GraphFillMode.FromTop:
                    fillPointsBegin = new[] {
            new PointF(smllr, this.Parent.CanvasRect.Top)
          };
                    fillPointsEnd = new[] {
            new PointF(bgr, this.Parent.CanvasRect.Top)
          };
                    break;

                // Same as FromTop, but on the canvas's bottom edge.
                case GraphFillMode.FromBottom:
                    fillPointsBegin = new[] {
            new PointF(smllr, this.Parent.CanvasRect.Bottom)
          };
                    fillPointsEnd = new[] {
            new PointF(bgr, this.Parent.CanvasRect.Bottom)
          };
                    break;

                #region unhandled values (avoid compiler warning)
                // These modes return no anchors, so the fill figure is just the points closed on
                // themselves.
                case GraphFillMode.None:
                    break;

                case GraphFillMode.FromSource:
                    break;

                case GraphFillMode.FromFirst:
                    break;
                #endregion unhandled values (avoid compiler warning)
            }
            return new Tuple<PointF[], PointF[]>(fillPointsBegin, fillPointsEnd);
        }
        #endregion private helper methods

        #region from Series
        /// <summary>
        /// Resizes the specified rect.
        /// </summary>
        /// <param name="rect">The rect.</param>
        internal override void Resize(Rectangle rect)
        {
            // Builds a matrix that maps logical 0 to 10000 onto rect with y flipped. The
            // operations are prepended, so a point is first shifted by -10000 in y, then scaled,
            // then moved to the rect corner. For rect (0,0,500,300), (5000,2500) maps to
            // (250,225), and y 0 lands on the bottom edge.
            this.scaleMatrix.Reset();
            this.scaleMatrix.Translate(rect.Left, rect.Top);
            this.scaleMatrix.Scale(rect.Width / (float)10000, -rect.Height / (float)10000);
            this.scaleMatrix.Translate(0, -10000);

            this.needResetGraph = true;
            this.Redraw();
        }

        /// <summary>
        /// Paints the specified g.
        /// </summary>
        /// <param name="g">The g.</param>
        internal override void Paint(Graphics g)
        {
            // An invisible series skips even a pending rebuild; the rebuild waits until it is
            // shown.
            if (!this.Visible)
            {
                return;
            }

            // The rebuild runs here, on paint, once for any number of data or setting changes
            // since the last one.
            if (this.needResetGraph)
            {
                this.ResetGPath();
            }

            if (this.Antialias)
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
            }
            else
            {
                g.SmoothingMode = SmoothingMode.None;
            }

            try
            {
                // Draw order: fill first so it lies under the lines, then the normal, bold and
                // middle lines, then marks, then the selection overlay, and the caps on top.
                lock (this.gp1)
                {
                    if (this.LineFillMode != GraphFillMode.None
                      && this.gp5.PointCount > 0)
                    {
                        g.FillPath(this.FillBrush, this.gp5);
                    }

                    if (this.gp1.PointCount > 0)
                    {
                        g.DrawPath(this.Pen, this.gp1);
                    }

                    if (this.boldPath.PointCount > 0)
                    {
                        g.DrawPath(this.boldPen, this.boldPath);
                    }

                    if (this.middlePath.PointCount > 0)
                    {
                        g.DrawPath(this.middlePen, this.middlePath);
                    }

                    if (this.Marks && this.gp2.PointCount > 0)
                    {
                        // Marks are filled as a region built from gp2, using the mark pen's brush.
                        using (Region gpRegion = new Region(this.gp2))
                        {
                            g.FillRegion(this.MarkPen.Brush, gpRegion);
                        }
                    }

                    if (this.SelectMode)
                    {
                        if (this.LineFillMode != GraphFillMode.None
                          && this.gp6.PointCount > 0)
                        {
                            g.FillPath(this.FillBrushInvers, this.gp6);
                        }

                        if (this.gp3.PointCount > 0)
                        {
                            g.DrawPath(this.PenInvers, this.gp3);
                        }

                        if (this.Marks && this.gp4.PointCount > 0)
                        {
                            using (Region gpRegion = new Region(this.gp4))
                            {
                                g.FillRegion(this.MarkInversBrush, gpRegion);
                            }
                        }
                    }

                    if (this.StartCap || this.EndCap)
                    {
                        // Caps are filled only when gp1 has more than two points, although
                        // ResetGPath already builds them from two or even one.
                        if (this.gp1.PointCount > 2)
                        {
                            g.FillPath(this.CapPen.Brush, this.arrowPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On overflow or out of memory, the points are cleared and the paths rebuilt
                // empty. Any other exception is caught and dropped, so the rest of the chart can
                // still paint.
                if (ex is OverflowException
                  || ex is OutOfMemoryException)
                {
                    //insufficient memory, free up the memory
                    this.points.Clear();
                    this.ResetGPath();
                }
            }
        }

        /// <summary>
        /// Called when [marks changed].
        /// </summary>
        protected override void OnMarksChanged()
        {
            // Toggling marks marks the cached paths stale before the base handler runs.
            this.needResetGraph = true;
            base.OnMarksChanged();
        }

        /// <summary>
        /// Called when [mark size changed].
        /// </summary>
        protected override void OnMarkSizeChanged()
        {
            // A new mark size changes every mark rectangle, so the paths are marked for rebuild.
            this.needResetGraph = true;
            base.OnMarkSizeChanged();
        }

        protected internal override void OnSelectedRangeChanged()
        {
            // Selection changes move points between gp1, gp3, gp2 and gp4, so the paths are marked
            // for rebuild.
            this.needResetGraph = true;
            base.OnSelectedRangeChanged();
        }
        #endregion from Series

        #region IIChartSeries
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // When disposed is already set, nothing is released again.
            if (this.disposed)
                return;

            if (disposing)
            {
                // Disposing clears the points and releases every path, the scale matrix and both
                // derived pens; the base Pen is not touched here.
                if (this.points != null)
                {
                    this.points.Clear();
                }

                if (this.gp1 != null) this.gp1.Dispose();
                if (this.gp2 != null) this.gp2.Dispose();
                if (this.scaleMatrix != null) this.scaleMatrix.Dispose();
                if (this.gp3 != null) this.gp3.Dispose();
                if (this.gp4 != null) this.gp4.Dispose();
                if (this.gp5 != null) this.gp5.Dispose();
                if (this.gp6 != null) this.gp6.Dispose();
                if (this.arrowPath != null) this.arrowPath.Dispose();
                if (this.boldPath != null) this.boldPath.Dispose();
                if (this.middlePath != null) this.middlePath.Dispose();
                if (this.boldPen != null) this.boldPen.Dispose();
                if (this.middlePen != null) this.middlePen.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion IIChartSeries
    }
}
