/*
 * Draws a small interaction handle at the first graph point: an arrow-like pentagon for the
 * selection start or end handles and an ellipse for every other interaction. Render rebuilds the
 * world transform and then calls CalculatePoints, which regenerates the outline only when the
 * centre or radii change and copies it into the fill vertex buffer. The outline is then optionally
 * filled and stroked. HitPoint and Intersect reuse the centre, radii and shape cached by the last
 * CalculatePoints, so they reflect the most recently rendered handle. Resize must run first,
 * because it sets sizeRect and the Scale matrix that CalculatePoints and the transforms depend on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TwinCAT.Scope2.Charting.ChartingBase;
using Blend = Microsoft.DirectX.Direct3D.Blend;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    /// <summary>
    /// Series whose single graph point is the centre of a handle, kept as a list of outline
    /// vertices plus a cached centre and radius.
    /// </summary>
    class InteractionShapeSeries : SeriesBase
    {
        /// <summary>
        /// Decides how HitPoint tests a position: by the ellipse equation or by the bounding
        /// rectangle.
        /// </summary>
        private enum BaseShape
        {
            Circle,
            Rectangle
        }

        /// <summary>
        /// World transform for the outline: translation by the series offset followed by Scale,
        /// rebuilt on every Render.
        /// </summary>
        protected Matrix transformLine;
        /// <summary>
        /// The last* fields are the cache key for CalculatePoints and also the geometry used by
        /// HitPoint and Intersect.
        /// </summary>
        private float lastCenterX;
        private float lastCenterY;
        private float lastRadiusX;
        private float lastRadiusY;
        private InteractionShapeSeries.BaseShape shape;
        /// <summary>
        /// Outline vertices in canvas units, shared by the fill buffer and the line drawing.
        /// </summary>
        private List<Vector3> drawPoints = new List<Vector3>();
        /// <summary>
        /// Number of ellipse vertices; the first and last coincide, so 89 distinct segments close
        /// the loop.
        /// </summary>
        private int detail = 90;

        public InteractionShapeSeries(DxChartCanvas canvas) : base(canvas)
        {
            transformLine = new Matrix();
        }

        private void RenderFillArea()
        {
            var matrix = parentControl.Device.Transform.View;
            // Shifts the view by the series offset scaled by Scale's translation terms; the
            // original view is restored at the end.
            var matrix2 = Matrix.Translation((-transformation.X * Scale.M41), (-transformation.Y * Scale.M42), 0f);
            parentControl.Device.Transform.View = Matrix.Multiply(parentControl.Device.Transform.View, matrix2);
            parentControl.Device.Material = fillMaterial;
            parentControl.Device.RenderState.PointSize = MarkSize;
            parentControl.Device.RenderState.AlphaBlendEnable = true;
            parentControl.Device.RenderState.SourceBlend = Blend.SourceAlpha;
            parentControl.Device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            parentControl.Device.RenderState.Lighting = true;
            parentControl.Device.VertexFormat = CustomVertex.PositionOnly.Format;
            parentControl.Device.RenderState.CullMode = Cull.None;
            parentControl.Device.SetStreamSource(0, FillPoints, 0);
            if (graphPoints.Count > 1)
            {
                // A fan over N outline vertices yields N-2 triangles, which fills the convex shape
                // from its first vertex.
                parentControl.Device.DrawPrimitives(PrimitiveType.TriangleFan, 0, FillPointCount - 2);
            }
            parentControl.Device.RenderState.Lighting = true;
            parentControl.Device.RenderState.AlphaBlendEnable = false;
            // Restoring the saved view keeps later series from inheriting this offset.
            parentControl.Device.Transform.View = matrix;
        }

        private float GetXOffset(float xRadius)
        {
            switch (Interaction)
            {
                default:
                    {
                        return 0f;
                    }
                case Interactions.SetStart:
                    {
                        return (-xRadius * 2f);
                    }
                case Interactions.SetEnd:
                    {
                        return (xRadius * 2f);
                    }
            }
        }

        /// <summary>
        /// Half-width of the handle in pixels: 5 for selection handles, 4 for Offset, 7 otherwise.
        /// </summary>
        private float GetXRadius()
        {
            switch (Interaction)
            {
                case Interactions.MoveSelectionEnd:
                case Interactions.MoveSelectionStart:
                    {
                        return 5f;
                    }
                case Interactions.Offset:
                    {
                        return 4f;
                    }
            }
            return 7f;
        }

        /// <summary>
        /// Half-height in pixels: 4 for Offset, 7 otherwise.
        /// </summary>
        private float GetYRadius()
        {
            switch (Interaction)
            {
                case Interactions.Offset:
                    {
                        return 4f;
                    }
            }
            return 7f;
        }

        private void CalculatePoints()
        {
            if (graphPoints.Count > 0)
            {
                // Converts a pixel radius to canvas units, treating the 10000-unit range as
                // spanning sizeRect.Width; with width 500 and radius 7 this gives 140.
                float xRadius = (10000f / ((float) sizeRect.Width)) * GetXRadius();
                float yRadius = (10000f / ((float)sizeRect.Height)) * GetYRadius();
                float centerX = graphPoints[0].X;
                float centerY = graphPoints[0].Y;
                // Rebuilds only when the centre or a radius changes; a change of Interaction that
                // keeps the same radii reuses the old outline.
                if (centerX != lastCenterX || centerY != lastCenterY || xRadius != lastRadiusX || yRadius != lastRadiusY)
                {
                    this.drawPoints = new List<Vector3>();
                    // End handle: a box on the right half with its left side pointing to the
                    // centre, listed as a closed loop back to the first vertex.
                    if (Interaction == Interactions.MoveSelectionEnd)
                    {
                        this.drawPoints.Add(new Vector3((centerX + xRadius), (centerY - yRadius), 0f));
                        this.drawPoints.Add(new Vector3((centerX + xRadius), (centerY + yRadius), 0f));
                        this.drawPoints.Add(new Vector3(centerX, (centerY + yRadius), 0f));
                        this.drawPoints.Add(new Vector3((centerX - xRadius), centerY, 0f));
                        this.drawPoints.Add(new Vector3(centerX, (centerY - yRadius), 0f));
                        this.drawPoints.Add(new Vector3((centerX + xRadius), (centerY - yRadius), 0f));
                        this.shape = InteractionShapeSeries.BaseShape.Rectangle;
                    }
                    else if (Interaction == Interactions.MoveSelectionStart)
                    {
                        this.drawPoints.Add(new Vector3((centerX - xRadius), (centerY - yRadius), 0f));
                        this.drawPoints.Add(new Vector3(centerX, (centerY - yRadius), 0f));
                        this.drawPoints.Add(new Vector3((centerX + xRadius), centerY, 0f));
                        this.drawPoints.Add(new Vector3(centerX, (centerY + yRadius), 0f));
                        this.drawPoints.Add(new Vector3((centerX - xRadius), (centerY + yRadius), 0f));
                        this.drawPoints.Add(new Vector3((centerX - xRadius), (centerY - yRadius), 0f));
                        this.shape = InteractionShapeSeries.BaseShape.Rectangle;
                    }
                    else
                    {
                        for (int i = 0; i < detail; i++)
                        {
                            // Steps the angle by 360/(detail-1) degrees, so i = 0 and i = 89 both
                            // land on 0°/360° and close the ellipse; the constant converts degrees
                            // to radians.
                            float cosValue = (float) Math.Cos(((double) i * 360.0 / (detail - 1))*0.0174532925199433);
                            float sinValue = (float) Math.Sin(((double) i * 360.0 / (detail - 1))*0.0174532925199433);
                            this.drawPoints.Add(new Vector3((centerX + (cosValue * xRadius)), (centerY + (sinValue * yRadius)), 0f));
                        }
                        this.shape = InteractionShapeSeries.BaseShape.Circle;
                    }
                    this.lastCenterX = centerX;
                    this.lastCenterY = centerY;
                    this.lastRadiusX = xRadius;
                    this.lastRadiusY = yRadius;
                    // The fill buffer is resized to the new vertex count before
                    // ResetFillPointsValues writes into it.
                    base.InitFillPoints(this.drawPoints.Count);
                    this.ResetFillPointsValues();
                }
            }
        }

        private void RenderLine()
        {
            // Draws in chunks of at most 400 vertices; each later chunk starts at the previous
            // chunk's last vertex so that no segment is lost between chunks.
            lock (this.graph)
            {
                int count = drawPoints.Count;
                int end;
                int len;
                int start = 0;
                while (count > 1)
                {
                    end = (count < 400) ? drawPoints.Count : start + 400;
                    len = end - start;
                    var arr = drawPoints.GetRange(start, len).ToArray();
                    this.graph.DrawTransform(arr, this.transformLine, Pen.Color);
                    // With 90 vertices the first pass draws 0..89, then count becomes 0 and the
                    // loop ends.
                    start = end - 1;
                    count = drawPoints.Count - end;
                }
            }
        }

        /// <summary>
        /// The Offset handle is drawn as an outline only.
        /// </summary>
        private bool NeedFillArea()
        {
            return Interaction != Interactions.Offset;
        }

        /// <summary>
        /// Returns 0 when the point falls inside the handle and -1 otherwise, passing the result to
        /// the snap-in handling.
        /// </summary>
        public override int HitPoint(ref Point point, bool snapIn)
        {
            int hit = -1;
            if (Visible)
            {
                lock (((System.Collections.ICollection)graphPoints).SyncRoot)
                {
                    if (graphPoints.Count <= 0)
                    {
                        return hit;
                    }
                    Vector2 realValue = this.TransformToCanvasPosition(point.X, point.Y);
                    if (shape == BaseShape.Circle)
                    {
                        // Ellipse test dx²/rx² + dy²/ry² ≤ 1; with centre (100,100), radii 10 and
                        // point (106,108) this gives 0.36 + 0.64 = 1.0, a hit.
                        if ((Math.Pow((double)(realValue.X - lastCenterX), 2.0) / Math.Pow((double)lastRadiusX, 2.0)) + (Math.Pow((double)(realValue.Y - lastCenterY), 2.0) / Math.Pow((double)lastRadiusY, 2.0)) <= 1.0)
                        {
                            hit = 0;
                        }
                    }
                    else if ((shape == BaseShape.Rectangle) && ((((realValue.X >= (lastCenterX - lastRadiusX)) && (realValue.X <= (lastCenterX + lastRadiusX))) && (realValue.Y >= (lastCenterY - lastRadiusY))) && (realValue.Y <= (lastCenterY + lastRadiusY))))
                    {
                        hit = 0;
                    }
                    _HitPoint_SnapIn(ref point, snapIn, hit, realValue);
                }
            }
            return hit;
        }

        public override bool Intersect(Rectangle intersectRectangle)
        {
            if (Visible)
            {
                lock (((System.Collections.ICollection)graphPoints).SyncRoot)
                {
                    if (graphPoints.Count <= 0)
                    {
                        return false;
                    }
                    Vector2 vector = TransformToCanvasPosition(intersectRectangle.X, intersectRectangle.Y);
                    // The far corner lies at Y minus Height because canvas Y grows opposite to
                    // screen Y; the check is an open-interval overlap of two boxes.
                    Vector2 vector2 = TransformToCanvasPosition((intersectRectangle.X + intersectRectangle.Width), (intersectRectangle.Y - intersectRectangle.Height));
                    if ((((lastCenterX + lastRadiusX) > vector.X) && ((lastCenterX - lastRadiusX) < vector2.X)) && (((lastCenterY + lastRadiusY) > vector.Y) && ((lastCenterY - lastRadiusY) < vector2.Y)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal override void Render()
        {
            if (!Visible)
            {
                return;
            }
            lock (((System.Collections.ICollection)graphPoints).SyncRoot)
            {
                // Built before CalculatePoints so the line drawn this frame uses the current
                // offset and scale.
                transformLine = Matrix.Multiply(Matrix.Translation(this.transformation.X, this.transformation.Y, 0f), this.Scale);
                this.CalculatePoints();
                if (this.NeedFillArea() && this.LineFillMode != GraphFillMode.None)
                {
                    this.RenderFillArea();
                }
                this.RenderLine();
            }
        }

        protected override void ResetFillPointsValues()
        {
            // Fills the locked vertex buffer from drawPoints and records how many vertices the fan
            // may use.
            CustomVertex.PositionOnly[] onlyArray = (CustomVertex.PositionOnly[])FillPoints.Lock(0, LockFlags.None);
            if (this.drawPoints.Count > 0)
            {
                for (int i = 0; i < this.drawPoints.Count; i++)
                {
                    onlyArray[i] = new CustomVertex.PositionOnly(this.drawPoints[i]);
                }
                this.FillPointCount = this.drawPoints.Count;
                base.FillPoints.Unlock();
            }
        }

        internal override void Resize(Rectangle rect)
        {
            // Composes Scale so that it applies 0.0002 scaling first, then a shift of -1, then the
            // rect-to-client ratio; canvas 0..10000 becomes -1..1 times that ratio, with 10000
            // mapping to 2, then 1, then wRatio.
            this.sizeRect = new RectangleF(rect.Location, rect.Size);
            float wRatio = ((float)rect.Width) / ((float) parentControl.ClientRectangle.Width);
            float hRatio = ((float)rect.Height) / ((float)parentControl.ClientRectangle.Height);
            this.Scale = Matrix.Scaling(wRatio, hRatio, 1f);
            this.Scale = Matrix.Multiply(Matrix.Translation(-1f, -1f, 0f), this.Scale);
            this.Scale = Matrix.Multiply(Matrix.Scaling(0.0002f, 0.0002f, 1f), this.Scale);
            ResetCapPointValues();
        }
    }
}
