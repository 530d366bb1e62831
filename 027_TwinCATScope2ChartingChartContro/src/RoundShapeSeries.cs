using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    /// <summary>
    /// This class represents a rounded shape (ellipse or arc) defined by seven points.
    /// </summary>
    class RoundShapeSeries : SeriesBase
    {
        #region members
        private GraphicsPath gpShape = new GraphicsPath();                                  //path of vertices
        private GraphicsPath gpFill = new GraphicsPath();                                   //path of closed vertices for filling
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to use in charting engine.
        /// </summary>
        /// <param name="parent">Parent chart canvas.</param>
        public RoundShapeSeries(ChartCanvasBase parent)
            : base(parent)
        {
        }

        #endregion

        /// <summary>
        /// Adds a single value to the series and schedules an update.
        /// </summary>
        /// <param name="xItem">X-value to add.</param>
        /// <param name="yItem">Y-value to add.</param>
        public override void AddValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            // The points list is shared with the painting thread, so every change locks its
            // SyncRoot.
            lock (((ICollection)points).SyncRoot)
                points.Add(new PointF(xItem, yItem));
            needResetGraph = true;
            Redraw();
        }

        /// <summary>
        /// Adds an array of values to the series and schedules a control update.
        /// </summary>
        /// <param name="points">Array of points to add.</param>
        public override void AddValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            //add new values and reset geraphics objects
            lock (((ICollection)this.points).SyncRoot)
                this.points.AddRange(points);
            needResetGraph = true;
            Redraw();                                                                         //update chart control
        }

        /// <summary>
        /// Clears all values in the series and updates the owner.
        /// </summary>
        public override void ClearValues(bool invalidate = true)
        {
            lock (((ICollection)points).SyncRoot)
                points.Clear();                                                                 //remove all points from current series
            // gpShape's lock also guards gpFill, so the two paths are always reset and read
            // together.
            lock (gpShape)
            {
                gpShape.Reset();                                                                //reset graphics path
                gpFill.Reset();                                                                 //reset filling graphics path
            }
            Redraw();                                                                           //update chart control
        }

        /// <summary>
        /// Hit testing is not supported by this series.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <param name="snapIn">Looser test.</param>
        /// <returns>Always -1.</returns>
        public override int HitPoint(ref Point point, bool snapIn)
        {
            // Points cannot be picked on this shape.
            return -1;
        }

        /// <summary>
        /// Selection by rectangle is not supported by this series.
        /// </summary>
        /// <param name="intersectRectangle">Retangle which defines area of search.</param>
        /// <returns>Always <c>false</c>.</returns>
        public override bool Intersect(Rectangle intersectRectangle)
        {
            return false;
        }

        /// <summary>
        /// Inserts a value into the series and schedules a control update.
        /// </summary>
        /// <param name="xItem">X-value to insert.</param>
        /// <param name="yItem">Y-value to insert.</param>
        public override void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            //insert new values and reset geraphics objects
            lock (((ICollection)points).SyncRoot)
                points.Insert(0, new PointF(xItem, yItem));
            needResetGraph = true;
            Redraw();                                                                         //update chart control
        }

        /// <summary>
        /// Inserts an array of values into the series and schedules a control update.
        /// </summary>
        /// <param name="points">Array of points to insert.</param>
        public override void InsertValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            //insert new values and reset geraphics objects
            lock (((ICollection)this.points).SyncRoot)
                this.points.InsertRange(0, points);
            needResetGraph = true;
            Redraw();                                                                         //update chart control
        }

        /// <summary>
        /// Removes values from the start or end of the series.
        /// </summary>
        /// <param name="begin">Number of values to remove from the start.</param>
        /// <param name="end">Number of values to remove from the end</param>
        public override void RemoveValues(int begin, int end)
        {
            lock (((ICollection)points).SyncRoot)
            {
                // A count larger than the list is skipped rather than thrown. The end removal then
                // uses the already shortened list.
                if (begin <= points.Count)
                    points.RemoveRange(0, begin);                  //remove points from the begining of the list
                if (end <= points.Count)
                    points.RemoveRange(points.Count - end, end);   //remove points from the end of the list

                // Any existing selection is cleared because the indices shift after removal.
                if (SelectMode) SelectedRange = new Range<int>();
            }
            needResetGraph = true;
            Redraw();                                            //update chart control
        }

        /// <summary>
        /// Rebuilds the shape and filling graphics paths from the current series points.
        /// </summary>
        protected override void ResetGPath()
        {
            PointF[] points = null;
            // The points are copied under the lock, so the transform below works on a snapshot and
            // never changes the stored data.
            lock (((ICollection)this.points).SyncRoot) points = this.points.ToArray();          //get all current series points

            lock (gpShape)
            {
                gpShape.Reset();
                gpFill.Reset();

                //when there are exactly 7 points in the series
                gpFill.FillMode = FillMode.Alternate;
                // Only exactly seven points give a shape. Any other count leaves both paths empty
                // and needResetGraph set, so every Paint calls this method again.
                if (points != null && points.Length == 7)
                {
                    //get array of points that fit to the screen
                    using (Matrix tmpTransfMatrix = scaleMatrix.Clone())
                    {
                        // The translation is applied to a copy, so scaleMatrix keeps only the
                        // resize scaling and the pan offsets are never added to it twice.
                        tmpTransfMatrix.Translate(transX, transY);
                        tmpTransfMatrix.TransformPoints(points);                                    //get array if point in current window

                        //now calculate parameters for DrawArc function
                        int x = (int)points[0].X - (int)(points[1].X - points[0].X);
                        // Angles are taken about points[0], the centre, from points[5] for the
                        // start and points[6] for the end, in whole degrees rounded up. When both
                        // round to the same degree the shape is a full ellipse.
                        double tmpStart = (int)Math.Ceiling(Math.Atan2(points[5].Y - points[0].Y, points[5].X - points[0].X) * 180 / Math.PI);
                        double tmpArc = (int)Math.Ceiling(Math.Atan2(points[6].Y - points[0].Y, points[6].X - points[0].X) * 180 / Math.PI);
                        if (tmpStart == tmpArc)
                            gpShape.AddEllipse(new Rectangle(new Point(x, (int)points[2].Y), new Size((int)(points[1].X - points[0].X) * 2,
                                                                                (int)((points[0].Y - points[2].Y) * 2))));
                        else
                        {
                            // Atan2 gives degrees in (-180, 180]. Shifting the non-negative ones
                            // down by 360 puts both angles in (-360, 0), so they can be compared
                            // without wrapping.
                            if (tmpArc >= 0) tmpArc -= 360;
                            if (tmpStart >= 0) tmpStart -= 360;

                            // The sweep is always negative, so GDI+ draws the arc
                            // counter-clockwise from the start. For example, start -30 and end -90
                            // give a sweep of -60.
                            if (tmpStart > tmpArc) tmpArc = -Math.Abs(tmpStart - tmpArc);
                            else tmpArc = -(360 - Math.Abs(tmpStart) - tmpArc);
                            gpShape.AddArc(new Rectangle(new Point(x, (int)points[2].Y), new Size((int)(points[1].X - points[0].X) * 2,
                                                        (int)((points[0].Y - points[2].Y) * 2))), (int)tmpStart, (int)tmpArc);
                        }

                        //use points for painting Fill graphic path
                        if (LineFillMode != GraphFillMode.None && gpShape.PathPoints.Length > 1)
                        {
                            gpFill.StartFigure();                                                                                              //initiate new figure

                            switch (LineFillMode)
                            {
                                //only limited by screen does not need to add boundaries and closing
                                case GraphFillMode.FromFirst:
                                case GraphFillMode.FromBottom:
                                case GraphFillMode.FromTop:
                                case GraphFillMode.FromVerticalZero:
                                case GraphFillMode.FromCenter:
                                case GraphFillMode.FromSource:
                                case GraphFillMode.FromLeft:
                                case GraphFillMode.FromRight:
                                case GraphFillMode.FromHorizontalZero:
                                    gpFill.AddPath(gpShape, true);                                                                                //add filling figure
                                    // A line back to the centre turns an arc fill into a pie-slice
                                    // shape. For a full ellipse it adds only a segment to the
                                    // centre.
                                    gpFill.AddLines(new[] { points[0] });                                                                         //add line to the middle of the shape
                                    break;
                                //does not support closing
                            }
                            gpFill.CloseFigure();                                                                                              //close current filling figure
                        }
                    }
                    // The flag is cleared only after a successful seven-point build.
                    needResetGraph = false;                                                                                               //all graphic paths are well performed -> reset flag
                }
            }
        }

        /// <summary>
        /// Paints the series data using the specified <c>Graphics</c> instance.
        /// </summary>
        /// <param name="g">Graphics object.</param>
        internal override void Paint(Graphics g)
        {
            if (Visible)
            {
                // Paths are rebuilt lazily here, on the painting thread, after the data-changing
                // methods set the flag.
                if (needResetGraph) ResetGPath();

                //set smoothing mode for the graphics (more precise results with possibly smaller performance)
                g.SmoothingMode = Antialias ? SmoothingMode.AntiAlias : SmoothingMode.HighSpeed;

                //draw points
                try
                {
                    //take snapshot of gpPoints path while changing object
                    lock (gpShape)
                    {
                        // An empty path means the point count was not seven or the series was
                        // cleared, so nothing is drawn.
                        if (gpShape.PointCount > 0)
                        {
                            // gpFill is filled before the outline is drawn, so the pen stays
                            // visible on top of the fill.
                            if (LineFillMode != GraphFillMode.None) g.FillPath(FillBrush, gpFill);                             //fill figure with brush

                            g.DrawPath(Pen, gpShape);                                                                                 //draw figure with pen
                        }
                    }
                }
                catch (Exception ex)
                {
                    //too large points can cause gpPoints path to be invalid -> redraw all points from the begining
                    if (ex is OverflowException || ex is OutOfMemoryException)
                    {
                        // After overflow or out-of-memory during drawing, the points are dropped
                        // and the paths rebuilt empty, so the next paint does not fail again. Any
                        // other exception is swallowed and painting just stops.
                        points.Clear();
                        ResetGPath();

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Resizes the series to the new rectangle and updates display.
        /// </summary>
        /// <param name="rect">New boundaries for the series.</param>
        internal override void Resize(Rectangle rect)
        {
            scaleMatrix.Reset();                                                                //prepare shape that fits to control size and scales
            scaleMatrix.Translate(rect.Left, rect.Top);                                         //translate coordinate system to the top-left corner of the canvas
            // Data coordinates span 0..10000 on both axes. Y is negated so that larger values
            // appear higher on screen. For example, with a height of 500, y=10000 maps to
            // rect.Top.
            scaleMatrix.Scale(
                        (float)rect.Width / 10000f,
                        (float)-rect.Height / 10000f);                                          //set scale coefficients
            // This shifts by -10000 in the scaled space, so that y=10000 lands at the top edge and
            // y=0 at the bottom.
            scaleMatrix.Translate(0, -10000f);                                                 //reset beginning of the coordinate system to its starting point

            needResetGraph = true;                                                              //need to update graphics paths
            Redraw();                                                                           //update chart control
        }

        /// <summary>
        /// Releases the unmanaged resources used by the object.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            //dispose only once
            if (disposed) return;

            if (disposing)
            {
                if (points != null) points.Clear();
                // The paths and the matrix are native GDI+ resources, so they are released only on
                // explicit disposal.
                if (gpShape != null) gpShape.Dispose();                                                   //dispose graphics path which represents points polyline
                if (scaleMatrix != null) scaleMatrix.Dispose();
                if (gpFill != null) gpFill.Dispose();                                                     //dispose graphics path which fills area under the line
            }

            base.Dispose(disposing);
        }
    }
}
