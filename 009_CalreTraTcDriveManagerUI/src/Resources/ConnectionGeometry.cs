/*
 * Builds the path of a connector between two points and turns it into a WPF GeometryGroup, with an
 * optional marker at each end. The nested builder fills the private fields and hands back the
 * instance. getPositions then derives the ordered vertex list from those fields, and drawing turns
 * that list into one LineGeometry per consecutive pair. drawing also adds an ellipse, a square or
 * a rotated arrow at either end. The two calls share only the fields, so drawing can be given any
 * list, though an arrow end reads two points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.Resources
{
    /// <summary>
    /// Instances can only be made through the nested builder, because the constructor is private.
    /// </summary>
    public class ConnectionGeometry
    {
        #region Fields

        private Shape sourceShape;

        private Shape destinationShape;

        /// <summary>
        /// Gives the side the destination stub extends toward; with destinationLineBuffer it fixes
        /// the stub point that every bend aims for.
        /// </summary>
        private LinePosition destinationPosition;

        private AdvancedLine advancedLine;

        private Point sourcePoint;

        private Point destinationPoint;

        /// <summary>
        /// These are percentages of sourcePoint's own coordinates, not absolute positions;
        /// getPositions scales them.
        /// </summary>
        private List<Point> manualPoints;

        // 绘制的图形要有buffer，从起始端点有一段延伸
        private int sourceLineBuffer = 8;
        private int destinationLineBuffer = 8;

        // 动态路径长度
        private int positionToLife = -1;

        /// <summary>
        /// Default direction for the source stub, so a builder that never sets it gets a stub 8
        /// units to the right.
        /// </summary>
        private LinePosition sourcePosition = LinePosition.Right;

        #endregion

        #region constructor

        private ConnectionGeometry() { }

        #endregion

        #region 绘制图形的各个点和获得绘制图形

        /// <summary>
        /// The list runs source, source stub, optional bends, destination stub, destination. Direct
        /// mode yields 4 points and automatic mode yields 5. With n manual points it yields 5 + 2n,
        /// because each manual point gets an axis-aligned corner before it.
        /// </summary>
        public List<Point> getPositions()
        {
            List<Point> positions = new List<Point>();

            positions.Add(sourcePoint);

            // 绘制图形的buffer
            Point point = this.getBufferPosition(sourcePoint, sourcePosition, this.sourceLineBuffer);

            positions.Add(point);

            Point destinationCacheP = this.getBufferPosition(destinationPoint, destinationPosition, destinationLineBuffer);

            if (this.advancedLine != AdvancedLine.Direct)
            {
                if (manualPoints == null || manualPoints.Count == 0)
                {
                    // With no manual points one bend is added. Horizontal runs horizontally to the
                    // destination's X first, and the other modes run vertically first.
                    if (this.advancedLine == AdvancedLine.Horizontal)
                        point = new Point(destinationCacheP.X, point.Y);
                    else
                        point = new Point(point.X, destinationCacheP.Y);

                    positions.Add(point);
                }
                else
                {
                    for(int i = 0; i < manualPoints.Count; i++)
                    {
                        // Each manual point is scaled from the source. With source (200, 100) and
                        // manual point (50, -20), x = 200 + 200*0.5 = 300 and y = 100 + 100*(-0.2)
                        // = 80. A source coordinate of 0 therefore pins that axis to 0 whatever
                        // the percentage.
                        double x = this.sourcePoint.X + this.sourcePoint.X * (manualPoints[i].X / 100);
                        double y = this.sourcePoint.Y + this.sourcePoint.Y * (manualPoints[i].Y / 100);

                        // This corner keeps the path orthogonal. Horizontal moves along X at the
                        // previous Y, the other modes move along Y at the previous X, and the next
                        // add then reaches the manual point itself.
                        if (this.advancedLine == AdvancedLine.Horizontal)
                            point = new Point(x, point.Y);
                        else
                            point = new Point(point.X, y);

                        positions.Add(point);

                        point = new Point(x, y);

                        positions.Add(point);
                    }

                    // Closing bend from the last manual point toward the destination stub, on the
                    // same axis rule as the corners above.
                    if (this.advancedLine == AdvancedLine.Horizontal)
                        point = new Point(destinationCacheP.X, point.Y);
                    else
                        point = new Point(point.X, destinationCacheP.Y);

                    positions.Add(point);
                }
            }

            positions.Add(destinationCacheP);

            //plus the destination point
            positions.Add(destinationPoint);

            return positions;
        }

        /// <summary>
        /// Emits pointsNumber - 1 segments, so a list with fewer than two points produces no lines.
        /// </summary>
        public GeometryGroup drawing(List<Point> points)
        {
            GeometryGroup geometry = new GeometryGroup();
            int pointsNumber = points.Count;

            // Add the line
            for (int i = 0; i < pointsNumber - 1; i++)
            {

                geometry.Children.Add(new LineGeometry(points[i], points[i + 1]));

            }

            //Start/end add the shapes for end
            if (this.sourceShape != Shape.Empty)
            {
                // Shape is arrow, start point is used to calculate the rotating angle.
                if(this.sourceShape == Shape.Arrow)
                {

                    // Arguments are swapped so that the tip sits on points[0] and faces outward,
                    // along the direction from points[1] to points[0].
                    geometry.Children.Add(createGeometry(this.sourceShape, points[1], points[0]));
                }
                else
                    geometry.Children.Add(createGeometry(this.sourceShape, points[0]));
            }

            if (this.destinationShape != Shape.Empty)
            {
                // Shape is arrow, start point is used to calculate the rotating angle.
                if (this.destinationShape == Shape.Arrow)
                {
                    // The tip sits on the last point, oriented along the final segment from the
                    // destination stub to the destination.
                    geometry.Children.Add(createGeometry(this.destinationShape, points[pointsNumber - 2], points[pointsNumber - 1]));
                }
                else
                {
                    // end point is the last one then.
                    geometry.Children.Add(createGeometry(this.destinationShape, points[pointsNumber - 1]));
                }
            }

            return geometry;
        }

        /// <summary>
        /// Point is a struct, so the caller's value is not changed, and a LinePosition other than
        /// the four sides comes back unshifted.
        /// </summary>
        private Point getBufferPosition(Point point, LinePosition position, int buffer)
        {
            if (position == LinePosition.Left)
                point.X -= buffer;
            else if (position == LinePosition.Top)
                point.Y -= buffer;
            else if (position == LinePosition.Right)
                point.X += buffer;
            else if (position == LinePosition.Bottom)
                point.Y += buffer;
            return point;
        }

        /// <summary>
        /// Returns null for any shape other than ellipse, rectangle or arrow; endPoint is only read
        /// for arrows.
        /// </summary>
        private Geometry createGeometry(Shape shape, Point startPoint, Point endPoint = default(Point))
        {
            Geometry geometry = null;

            if (shape == Shape.Ellipse)
                geometry = createEllipseGeometry(startPoint);
            else if (shape == Shape.Rectangle)
                geometry = createRectangleGeometry(startPoint);
            else if (shape == Shape.Arrow)
                geometry = createArrowGeometry(startPoint, endPoint);
            return geometry;
        }

        private PathGeometry createArrowGeometry(Point startPoint, Point endPoint)
        {
            PathGeometry geometry = new PathGeometry() { FillRule = FillRule.Nonzero };
            PathFigure figure = new PathFigure();
            figure.StartPoint = endPoint;
            // Before rotation, the tip is at endPoint with a 6-wide base 6 units below it, so the
            // triangle points toward negative Y.
            figure.Segments.Add(new LineSegment(new Point(endPoint.X + 3, endPoint.Y + 6), true));
            figure.Segments.Add(new LineSegment(new Point(endPoint.X - 3, endPoint.Y + 6), true));
            figure.Segments.Add(new LineSegment(endPoint, true));
            geometry.Figures.Add(figure);
            // Rotating about the tip keeps it on the line end while turning the triangle to face
            // along startPoint to endPoint.
            geometry.Transform = transformGeometry(startPoint, endPoint);
            return geometry;
        }

        private EllipseGeometry createEllipseGeometry(Point startPoint)
        {
            // A radius of 2 gives a circle 4 units across, the same size as the square marker.
            return new EllipseGeometry(new Point(startPoint.X, startPoint.Y), 2, 2);
        }

        private RectangleGeometry createRectangleGeometry(Point startPoint)
        {
            RectangleGeometry geometry = new RectangleGeometry(new Rect(startPoint.X, startPoint.Y, 4, 4));
            // Shifts the 4x4 rectangle back by half its size so it is centred on startPoint; for
            // example, (10, 10) becomes a rect starting at (8, 8).
            double newTop = geometry.Rect.Location.Y - geometry.Rect.Height / 2;
            double newLeft = geometry.Rect.Location.X - geometry.Rect.Width / 2;
            geometry.Rect = new Rect(new Point(newLeft, newTop), new Size(geometry.Rect.Width, geometry.Rect.Height));
            return geometry;
        }

        private RotateTransform transformGeometry(Point startPoint, Point endPoint)
        {
            RotateTransform rotateTransform = new RotateTransform();
            // The extra 90 degrees aligns the upward triangle with the segment. For start (0, 0)
            // and end (10, 0), atan2 gives 0 and the angle is 90. WPF rotates clockwise in Y-down
            // coordinates, so the arrow ends up pointing toward +X.
            rotateTransform.Angle = Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X) * 180 / Math.PI + 90;
            rotateTransform.CenterX = endPoint.X;
            rotateTransform.CenterY = endPoint.Y;
            return rotateTransform;
        }

        #endregion

        #region Getter


        public double WindowHeight
        {
            private get;

            set;
        }

        public double WindowWidth
        {
            private get;

            set;
        }

        #endregion

        #region Parameters builder
        /// <summary>
        /// Every setter writes straight into the single ConnectionGeometry held here and returns
        /// the builder so calls can be chained.
        /// </summary>
        public class ConnectionGeometryBuilder
        {
            private ConnectionGeometry drawingLine = new ConnectionGeometry();

            public ConnectionGeometryBuilder setSourcePoint(Point point)
            {
                this.drawingLine.sourcePoint = point;
                return this;
            }

            public ConnectionGeometryBuilder setDestinationPoint(Point point)
            {
                this.drawingLine.destinationPoint = point;
                return this;
            }

            public ConnectionGeometryBuilder setManualGeometry(IList points = null)
            {
                // Any list that is not a List<Point>, and null, leaves manualPoints null, and
                // getPositions then routes with one automatic bend.
                this.drawingLine.manualPoints = points as List<Point>;
                return this;
            }

            public ConnectionGeometryBuilder setSourceLineBuffer(int buffer)
            {
                this.drawingLine.sourceLineBuffer = buffer;
                return this;
            }

            public ConnectionGeometryBuilder setDestinationLineBuffer(int buffer)
            {
                this.drawingLine.destinationLineBuffer = buffer;
                return this;
            }

            public ConnectionGeometryBuilder setPathToLife(int count)
            {
                this.drawingLine.positionToLife = count;
                return this;
            }

            public ConnectionGeometryBuilder setSourceShape(Shape shape)
            {
                this.drawingLine.sourceShape = shape;
                return this;
            }

            public ConnectionGeometryBuilder setDestinationShape(Shape shape)
            {
                this.drawingLine.destinationShape = shape;
                return this;
            }

            public ConnectionGeometryBuilder setSourcePosition(LinePosition position)
            {
                this.drawingLine.sourcePosition = position;
                return this;
            }

            public ConnectionGeometryBuilder setDestinationPosition(LinePosition position)
            {
                this.drawingLine.destinationPosition = position;
                return this;
            }

            public ConnectionGeometryBuilder setAdvancedLine(AdvancedLine advancedLine)
            {
                this.drawingLine.advancedLine = advancedLine;
                return this;
            }

            /// <summary>
            /// Returns the same instance the setters modify, so later setter calls on this builder
            /// still change a geometry that was already built.
            /// </summary>
            public ConnectionGeometry build()
            {
                return this.drawingLine;
            }
        }
        #endregion
    }
}
