/*
 * Draws an elliptical arc or a full ellipse with Direct3D, optionally filled as a wedge from its
 * center. Render locks the point list and builds the line transform. CalculateCirlce then reads
 * seven control points and, only when a derived value changed, regenerates the arc vertices and
 * refills the fill vertex buffer with the center followed by the arc. The fill is drawn as a
 * triangle fan and the outline in overlapping chunks of up to 400 points. The series takes part in
 * neither hit testing nor rectangle selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TwinCAT.Scope2.Charting.ChartingBase;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    class RoundShapeSeries : SeriesBase
    {
        #region Fields
        /// <summary>
        /// Translation by transformation followed by Scale, rebuilt on each Render and passed to
        /// graph.DrawTransform for the outline.
        /// </summary>
        protected Matrix transformLine;
        /// <summary>
        /// Parameters of the last generated arc; CalculateCirlce compares fresh values against them
        /// and regenerates circlePoints only on a change.
        /// </summary>
        float xLatestRadius;
        float yLatestRadius;
        /// <summary>
        /// Arc vertices in chart coordinates, ordered from start angle to end angle; replaced by a
        /// new list on each recalculation.
        /// </summary>
        List<Vector3> circlePoints = new List<Vector3>();
        double latestSteps;
        double latestSweepPoint = Math.PI * 2;
        Vector3 latestCenter;
        double latestStartPoint;
        #endregion

        #region Constructor

        internal RoundShapeSeries(DxChartCanvas parentChart)
            : base(parentChart)
        {
            transformLine = new Matrix();
        }
        #endregion

        #region methods
        private void RenderFillArea()
        {
            Matrix oldView = parentControl.Device.Transform.View;
            // Offsets the view by the series transformation, scaled by Scale's translation
            // entries; the saved view is restored at the end.
            Matrix translated = Matrix.Translation(-transformation.X * Scale.M41, -transformation.Y * Scale.M42, 0);

            parentControl.Device.Transform.View = Matrix.Multiply(parentControl.Device.Transform.View, translated);

            parentControl.Device.Material = fillMaterial;
            parentControl.Device.RenderState.PointSize = MarkSize;
            parentControl.Device.RenderState.AlphaBlendEnable = true;
            this.parentControl.Device.RenderState.SourceBlend = Blend.SourceAlpha;
            this.parentControl.Device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            this.parentControl.Device.RenderState.Lighting = true;
            this.parentControl.Device.VertexFormat = VertexFormats.Position;

            this.parentControl.Device.RenderState.CullMode = Cull.None;
            parentControl.Device.SetStreamSource(0, this.FillPoints, 0);

            if (this.graphPoints.Count > 1)
            {
                // Vertex 0 is the center and the rest are arc points, so each arc segment yields
                // one triangle; e.g. center plus 5 arc points gives 6 vertices and 4 triangles.
                parentControl.Device.DrawPrimitives(PrimitiveType.TriangleFan, 0, FillPointCount - 2);
            }

            parentControl.Device.RenderState.Lighting = true;
            parentControl.Device.RenderState.AlphaBlendEnable = false;

            //Set the view back to what it was originally
            parentControl.Device.Transform.View = oldView;
        }

        private void CalculateCirclePoints()
        {
            circlePoints = new List<Vector3>();
            double i = latestStartPoint;
            // Samples from start to end angle inclusive; each point is the center offset by cos
            // and sin times the x and y radius.
            while (i <= latestSweepPoint)
            {
                circlePoints.Add(new Vector3(Convert.ToSingle(System.Math.Cos(i) * xLatestRadius) + graphPoints[0].X, Convert.ToSingle(System.Math.Sin(i) * yLatestRadius) + graphPoints[0].Y, 0));
                i += latestSteps;
            }
            // For a full turn (e.g. start 0, end 2π), repeats the first point so the outline
            // closes exactly.
            if (System.Math.Abs(System.Math.Abs(latestStartPoint - latestSweepPoint) - Math.PI * 2) < 1e-9)
            {
                circlePoints.Add(circlePoints[0]);
            }
        }

        private void CalculateCirlce()
        {
            // Control points: 0 center, 1 and 2 x and y radius, 3 and 4 step reference, 5 start
            // direction, 6 end direction.
            if (graphPoints.Count < 7)
                return;
            float xRadius = (graphPoints[1].X - graphPoints[0].X);
            float yRaius = (graphPoints[2].Y - graphPoints[0].Y);

            float xSteps = (graphPoints[1].X - graphPoints[3].X)/10000;
            float ySteps = (graphPoints[2].Y - graphPoints[4].Y)/10000;

            // Scaling the 0..10000 spans by the client size turns them into approximate pixel
            // lengths, and the angle step becomes 2π divided by one of them.
            xSteps = (float)(xSteps * parentControl.ClientSize.Width);
            ySteps = (float)(ySteps * parentControl.ClientSize.Height);

            double steps = Math.PI*2;
            
            // Divides by the larger span (ySteps on a tie), giving finer steps for bigger shapes.
            if (ySteps < xSteps)
            {
                steps = steps / xSteps;
            }
            else
            {
                steps = steps / ySteps;
            }

            // Lower bound keeps a full turn at about 3142 points at most; negative spans also end
            // up here.
            if (steps < 0.002)
                steps = 0.002;

            // Directions from the center to points 5 and 6, in whole degrees rounded up, then
            // moved into 0..360.
            double angleXAxis = (int)Math.Ceiling((Math.Atan2(graphPoints[5].Y - graphPoints[0].Y, graphPoints[5].X - graphPoints[0].X))*(180/Math.PI));
            double angleSweep = (int)Math.Ceiling((Math.Atan2(graphPoints[6].Y - graphPoints[0].Y, graphPoints[6].X - graphPoints[0].X))*(180/Math.PI));

            if (angleXAxis < 0.0)
            {
                angleXAxis += 360.0;
            }
            // The end angle also maps 0° to 360°, so start and end directions both at 0° describe
            // a full turn.
            if (angleSweep <= 0.0)
            {
                angleSweep += 360.0;
            }
            double startPoint = (Math.PI / 180) * angleXAxis;
            double sweepPoint = (Math.PI / 180) * angleSweep;
            
            // Keeps end above start; e.g. start 270°, end 90° becomes end 450°, a 180° sweep
            // through 0°.
            if (sweepPoint <= startPoint)
            {
                sweepPoint = sweepPoint + (Math.PI * 2);
            }

            // Regenerates only when a derived value differs from the cache; otherwise existing
            // vertices and the fill buffer are reused.
            if (latestSteps != steps || xLatestRadius != xRadius || yLatestRadius != yRaius || latestCenter != graphPoints[0] || latestStartPoint != startPoint || latestSweepPoint != sweepPoint)
            {
                xLatestRadius = xRadius;
                yLatestRadius = yRaius;
                latestSteps = steps;
                latestCenter = graphPoints[0];
                latestStartPoint = startPoint;
                latestSweepPoint = sweepPoint;
                CalculateCirclePoints();
                // Fill buffer holds the center plus every arc point.
                this.InitFillPoints(this.circlePoints.Count + 1);
                ResetFillPointsValues();
            }
        }

        private void RenderLine()
        {

            lock (graph)
            {
                int length = circlePoints.Count;
                int numberOfPackages = 0;
                int limit;
                int currentPoint = 0;
                int num;
                while (length > 1)
                {
                    // Chunks of up to 400 points, each starting at the previous chunk's last point
                    // so segments join; e.g. 900 points draw as 0-399, 399-798, 798-899.
                    limit = length < 400 ? circlePoints.Count : currentPoint + 400;
                    num = limit - currentPoint;
                    Vector3[] drawPoints = circlePoints.GetRange(currentPoint, num).ToArray();

                    graph.DrawTransform(drawPoints, transformLine, Pen.Color);
                    currentPoint = limit - 1;
                    length = circlePoints.Count - limit;
                }
            }
        }

        protected override void ResetFillPointsValues()
        {
            CustomVertex.PositionOnly[] vertices = (CustomVertex.PositionOnly[])this.FillPoints.Lock(0, 0);
            if (graphPoints.Count > 0)
            {
                // Center first, as the hub of the triangle fan in RenderFillArea.
                vertices[0] = new CustomVertex.PositionOnly(graphPoints[0]);
                for (int i = 0; i < circlePoints.Count; i++)
                {
                    vertices[i + 1] = new CustomVertex.PositionOnly(circlePoints[i]);
                }
                // Drives the triangle count in RenderFillArea.
                this.FillPointCount = circlePoints.Count + 1;
                this.FillPoints.Unlock();
            }
        }

        /// <summary>
        /// Reports no hit point for any location.
        /// </summary>
        public override int HitPoint(ref Point point, bool snapIn)
        {
            return -1;            
        }

        /// <summary>
        /// Never intersects a selection rectangle.
        /// </summary>
        public override bool Intersect(Rectangle intersectRectangle)
        {
            return false;
        }

        internal override void Render()
        {
            if (!Visible)
                return;

            // Holding the point list lock keeps the control points stable while the arc is
            // recalculated and drawn.
            lock (((System.Collections.ICollection)this.graphPoints).SyncRoot)
            {
                this.transformLine = Matrix.Multiply(Matrix.Translation(this.transformation.X, this.transformation.Y, 0f), this.Scale);

                this.CalculateCirlce();

                if (this.LineFillMode != GraphFillMode.None)
                {
                    this.RenderFillArea();
                }
                this.RenderLine();
            }
        }

        internal override void Resize(Rectangle rect)
        {
            float scaleWidth = (float)rect.Width / parentControl.ClientRectangle.Width;
            float scaleHeight = (float)rect.Height / parentControl.ClientRectangle.Height;

            // A point is first scaled by 0.0002 (0..10000 to 0..2), then shifted by -1 (to -1..1),
            // then scaled by the rect-to-client ratio; e.g. x 5000 maps to 0.
            this.Scale = Matrix.Scaling(scaleWidth, scaleHeight, 1);
            this.Scale = Matrix.Multiply(Matrix.Translation(-1, -1, 0), this.Scale);
            this.Scale = Matrix.Multiply(Matrix.Scaling(0.0002f, 0.0002f, 1), this.Scale);
        }
        #endregion
    }
}
