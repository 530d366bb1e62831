/*
 * Draws a single interaction handle on the chart from the first stored point only. The point is
 * mapped from the 0..10000 value space into pixels and outlined as a circle, or, for the two
 * selection-move interactions, as a five-sided arrow-like marker. Value changes, interaction
 * changes and resizes only set needResetGraph and request a redraw; Paint then rebuilds the path
 * lazily through ResetGPath. ResetGPath also records the marker's pixel center and radii, which
 * HitPoint and Intersect test against without reading the path. The point list is guarded by its
 * SyncRoot, and both paths by locking gpShape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using TwinCAT.Scope2.Charting.ChartingBase;
using System.Drawing.Drawing2D;

namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MSInternal", "CA904:DeclareTypesInNamespace")]
    internal class InteractionShapeSeries : SeriesBase
    {
        #region privates
        /// <summary>
        /// Pixel center and radii of the marker from the last ResetGPath that had a point; they
        /// keep their old values after the list empties, which is why HitPoint and Intersect check
        /// Count first.
        /// </summary>
        private int lastCenterX;
        private int lastCenterY;
        private int lastRadiusX;
        private int lastRadiusY;
        /// <summary>
        /// Selects the hit test: Circle uses the ellipse equation, Rectangle the bounding box of
        /// the arrow marker.
        /// </summary>
        private BaseShape shape;
        private enum BaseShape { Circle, Rectangle };
        private GraphicsPath gpShape = new GraphicsPath();
        private GraphicsPath gpFill = new GraphicsPath();
        #endregion privates

        #region Constructor
        public InteractionShapeSeries(ChartCanvasBase parent)
            : base(parent)
        {

        }
        #endregion Constructor

        #region private methods
        /// <summary>
        /// Gives a horizontal shift of two radii, to the left for SetStart and to the right for
        /// SetEnd, and zero otherwise; with the default radius 7 that is -14 or +14 pixels.
        /// </summary>
        private int GetXOffset(int xRadius)
        {
            switch (Interaction)
            {
                case Interactions.SetStart:
                    return -(xRadius * 2);
                case Interactions.SetEnd:
                    return (xRadius * 2);
            }
            return 0;
        }

        /// <summary>
        /// Half-width in pixels: 5 for the selection-move markers, 4 for Offset and 7 otherwise;
        /// with GetYRadius the selection markers come out 10 wide and 14 tall.
        /// </summary>
        private int GetXRadius()
        {
            switch (Interaction)
            {
                case Interactions.MoveSelectionEnd:
                    return 5;
                case Interactions.MoveSelectionStart:
                    return 5;
                case Interactions.Offset:
                    return 4;
                default:
                    return 7;
            }
        }

        /// <summary>
        /// Half-height in pixels: 4 for Offset and 7 for every other interaction, including the
        /// selection-move markers.
        /// </summary>
        private int GetYRadius()
        {
            switch (Interaction)
            {
                case Interactions.Offset:
                    return 4;
                default:
                    return 7;
            }
        }
        #endregion private methods

        #region protected/public methods

        /// <summary>
        /// Only index 0 is drawn, so appending to a non-empty list leaves the marker where it is,
        /// though the path is still rebuilt.
        /// </summary>
        public override void AddValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                points.Add(new PointF(xItem, yItem));
            }
            needResetGraph = true;
            Redraw();
        }

        public override void AddValues(PointF[] points, LinestateIndexPair[] lsts = null)
        {
            lock (((System.Collections.ICollection)this.points).SyncRoot)
            {
                this.points.AddRange(points);
            }
            needResetGraph = true;
            Redraw();
        }

        public override void ClearValues(bool invalidate = true)
        {
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                points.Clear();
            }
            lock (gpShape)
            {
                gpShape.Reset();
                gpFill.Reset();
            }
            Redraw();
        }

        /// <summary>
        /// Returns 0 when the point lies inside the last built marker and -1 otherwise, including
        /// when the series is hidden or has no points.
        /// </summary>
        public override int HitPoint(ref Point point, bool snapIn)
        {
            // -1 no hit
            // 0 Hit
            int hitIndex = -1;
            if (Visible)
            {
                lock (((System.Collections.ICollection)points).SyncRoot)
                {
                    if (points.Count == 0)
                        return -1;
                    switch (shape)
                    {
                        case BaseShape.Circle:
                            // Ellipse test (dx/rx)^2 + (dy/ry)^2 <= 1: with center (100,50), radii
                            // 7 and point (104,55) the sum is 16/49 + 25/49 = 41/49, a hit, while
                            // (106,55) gives 61/49, a miss.
                            if (Math.Pow(point.X - lastCenterX, 2) / Math.Pow(lastRadiusX, 2) + Math.Pow(point.Y - lastCenterY, 2) / Math.Pow(lastRadiusY, 2) <= 1)
                                hitIndex = 0;
                            break;
                        case BaseShape.Rectangle:
                            // The arrow marker is tested against its full bounding box, so the
                            // corners cut away beside its tip also count as hits.
                            if (point.X >= lastCenterX - lastRadiusX &&
                                point.X <= lastCenterX + lastRadiusX &&
                                point.Y >= lastCenterY - lastRadiusY &&
                                point.Y <= lastCenterY + lastRadiusY)
                                hitIndex = 0;
                            break;
                    }
                    _HitPoint_SnapIn(ref point, snapIn, hitIndex, point, 0.5);
                }
            }
            return hitIndex;
        }

        /// <summary>
        /// Bounding-box overlap with strict comparisons, so a marker that only touches the
        /// rectangle does not count: center X 100, radius 7 and a rectangle starting at X 107 gives
        /// 107 &gt; 107, false.
        /// </summary>
        public override bool Intersect(Rectangle intersectRectangle)
        {
            if (Visible)
            {
                lock (((System.Collections.ICollection)points).SyncRoot)
                {
                    if (points.Count == 0)
                        return false;
                    if (lastCenterX + lastRadiusX > intersectRectangle.X && // right, center plus radius right side > intersect left
                        lastCenterX - lastRadiusX < intersectRectangle.X + intersectRectangle.Width && // left > intersect right
                        lastCenterY + lastRadiusY > intersectRectangle.Y && // top > intersect bottom
                        lastCenterY - lastRadiusY < intersectRectangle.Y + intersectRectangle.Height
                        ) // bottom < intersect top
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Inserting at the front changes the drawn point, since ResetGPath uses index 0.
        /// </summary>
        public override void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null)
        {
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                points.Insert(0, new PointF(xItem, yItem));
            }
            needResetGraph = true;
            Redraw();
        }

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
        /// Removes begin points from the front and then end points from the back, each only if the
        /// list is long enough at that step; 10 points with begin 2 and end 3 keep the original
        /// indices 2..6.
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

                // Selection indices refer to positions before the trim, so in select mode the
                // range is reset.
                if (SelectMode)
                    SelectedRange = new Range<int>();
            }
            needResetGraph = true;
            Redraw();
        }

        /// <summary>
        /// Marker shape and radii depend on Interaction, so the path has to be rebuilt.
        /// </summary>
        protected override void OnInteractionChanged()
        {
            base.OnInteractionChanged();
            needResetGraph = true;
            Redraw();
        }

        protected override void ResetGPath()
        {
            // convert the values to a place on the drawing bounds

            PointF[] pointsCache = null;
            // The points are copied under their own lock and the path is built under the separate
            // gpShape lock, so the two locks are never held at once.
            lock (((System.Collections.ICollection)points).SyncRoot)
            {
                pointsCache = points.ToArray();
            }
            lock (gpShape)
            {
                gpShape.Reset();
                gpFill.Reset();

                gpFill.FillMode = FillMode.Alternate;

                if (pointsCache != null && pointsCache.Length > 0)
                {
                    // The clone leaves scaleMatrix unchanged; Translate prepends by default, so
                    // transX and transY shift the points in value units before they are scaled to
                    // pixels.
                    using (Matrix transformMatrix = scaleMatrix.Clone())
                    {
                        transformMatrix.Translate(transX, transY);
                        transformMatrix.TransformPoints(pointsCache);
                        int xRadius = GetXRadius();
                        int yRadius = GetYRadius();
                        // new point
                        int x = (int)pointsCache[0].X;
                        int y = (int)pointsCache[0].Y;

                        // Pentagon with a flat left edge at x-xRadius and its tip at (x+xRadius,
                        // y); with radii 5 and 7 it spans x-5..x+5 and y-7..y+7.
                        if (Interaction == Interactions.MoveSelectionStart)
                        {
                            gpShape.StartFigure();
                            gpShape.AddLine(new Point(x - xRadius, y - yRadius), new Point(x, y - yRadius));
                            gpShape.AddLine(new Point(x, y - yRadius), new Point(x + xRadius, y));
                            gpShape.AddLine(new Point(x + xRadius, y), new Point(x, y + yRadius));
                            gpShape.AddLine(new Point(x, y + yRadius), new Point(x - xRadius, y + yRadius));
                            gpShape.CloseFigure();
                            shape = BaseShape.Rectangle;
                        }
                        else
                            if (Interaction == Interactions.MoveSelectionEnd)
                            {
                                // Mirror image for MoveSelectionEnd, with a flat right edge at
                                // x+xRadius and its tip at (x-xRadius, y).
                                gpShape.StartFigure();
                                gpShape.AddLine(new Point(x + xRadius, y - yRadius), new Point(x + xRadius, y + yRadius));
                                gpShape.AddLine(new Point(x + xRadius, y + yRadius), new Point(x, y + yRadius));
                                gpShape.AddLine(new Point(x, y + yRadius), new Point(x - xRadius, y));
                                gpShape.AddLine(new Point(x - xRadius, y), new Point(x, y - yRadius));
                                gpShape.CloseFigure();
                                shape = BaseShape.Rectangle;
                            }
                            else
                            {
                                // Every other interaction gets an ellipse inscribed in a 2*xRadius
                                // by 2*yRadius box: 14 by 14 by default, 8 by 8 for Offset.
                                gpShape.AddEllipse(new Rectangle(new Point(x - xRadius, y - yRadius), new Size(xRadius * 2, yRadius * 2)));
                                shape = BaseShape.Circle;
                            }
                        // Read by HitPoint and Intersect; updated only when a point exists.
                        lastCenterX = x;
                        lastCenterY = y;
                        lastRadiusX = xRadius;
                        lastRadiusY = yRadius;
                    }
                }
            }
            // Cleared even when there were no points, so an empty series is not rebuilt on every
            // Paint.
            needResetGraph = false;
        }

        /// <summary>
        /// Rebuilds only when flagged and draws only when gpShape holds points, so an empty series
        /// paints nothing.
        /// </summary>
        internal override void Paint(Graphics g)
        {
            if (!Visible)
                return;
            if (needResetGraph)
                ResetGPath();
            g.SmoothingMode = Antialias ? SmoothingMode.HighQuality : SmoothingMode.None;

            try
            {
                lock (gpShape)
                {
                    if (gpShape.PointCount > 0)
                    {
                        if (LineFillMode != GraphFillMode.None)
                            g.FillPath(FillBrush, gpFill);
                        g.DrawPath(Pen, gpShape);
                    }
                }
            }
            catch (Exception ex)
            {
                // On overflow or out-of-memory the points are dropped and the paths rebuilt empty,
                // so later paints draw nothing until new values arrive; any other exception is
                // swallowed and this paint is skipped.
                if (ex is OverflowException || ex is OutOfMemoryException)
                {
                    points.Clear();
                    ResetGPath();
                }
            }
        }

        /// <summary>
        /// Maps value space 0..10000 onto rect with Y flipped. The prepended operations act on a
        /// point as a -10000 shift in Y, then the scale, then the move to the rect's corner, so
        /// value (0,0) lands at (Left, Bottom) and (10000,10000) at (Right, Top).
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
        #endregion protected/public methods

        #region dispose
        /// <summary>
        /// Skipped once disposed is set; the paths and the inherited scaleMatrix are released only
        /// when disposing is true.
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

                    if (gpShape != null)
                    {
                        gpShape.Dispose();
                    }
                    if (scaleMatrix != null)
                    {
                        scaleMatrix.Dispose();
                    }
                    if (gpFill != null)
                    {
                        gpFill.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
        }
        #endregion dispose
    } // end class
}
