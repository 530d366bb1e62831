/*
 * Renders a polyline series, optionally filled and decorated with marks and start/end caps, or, in
 * select mode, with the selected index range in inverted colours. Render rebuilds the line
 * transform and then either draws the normal stack (fill first, then line, marks and caps on top)
 * or delegates to RenderSelectMode. Lines are sent to the graph object in chunks of up to 400
 * points, and fills are drawn straight from the shared FillPoints vertex buffer as a triangle fan
 * or a triangle strip, depending on LineFillMode.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TwinCAT.Scope2.Charting.ChartingBase;
using Blend = Microsoft.DirectX.Direct3D.Blend;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    class LineSeries : PointSeriesBase
    {
        /// <summary>
        /// Translation by the series offset followed by Scale, recomputed on each Render.
        /// </summary>
        protected Matrix transformLine;

        internal LineSeries(DxChartCanvas parentChart)
            : base(parentChart)
        {
            transformLine = new Matrix();
        }

        internal override void Render()
        {
            if (!Visible)
            {
                return;
            }
            // Holding the graphPoints lock keeps the point count stable while the chunked draws
            // index into the list.
            lock (((System.Collections.ICollection)graphPoints).SyncRoot)
            {
                transformLine = Matrix.Multiply(Matrix.Translation(transformation.X, transformation.Y, 0f), Scale);
                // Select mode replaces the whole normal stack, so marks and caps are not drawn
                // while a range is selected.
                if (!SelectMode)
                {
                    if (LineFillMode != GraphFillMode.None)
                    {
                        RenderFillArea();
                    }
                    RenderLine();
                    if (Marks && graphPoints.Count > 0 && !MarkerPoints.Disposed)
                    {
                        RenderMarks();
                    }
                    if ((StartCap || EndCap) && graphPoints.Count > 0 && !CapPoints.Disposed)
                    {
                        RenderStartEndCap();
                    }
                }
                else
                {
                    RenderSelectMode();
                }
            }
        }

        protected virtual void RenderLine()
        {
            RenderLine(Pen.Color, 0, graphPoints.Count);
        }

        /// <summary>
        /// Draws count points from start in chunks that overlap by one point. For count 1000:
        /// 0..399, then 399..798, then 798..999; remaining then drops to 1 and the loop stops, so a
        /// single point draws nothing.
        /// </summary>
        protected void RenderLine(Color color, int start, int count)
        {
            int remainingPoints = count;
            int partialArraySize = 400;
            while (remainingPoints > 1)
            {
                if (remainingPoints < 400)
                {
                    partialArraySize = remainingPoints;
                }
                var arr = graphPoints.GetRange(start, partialArraySize).ToArray();
                this.graph.DrawTransform(arr, this.transformLine, color);
                start += partialArraySize - 1;
                remainingPoints -= partialArraySize - 1;
            }
        }

        protected override void RenderSelectMode()
        {
            // The three ranges share their boundary points Min and Max, so the coloured parts join
            // without gaps.
            RenderLine(Pen.Color, 0, this.SelectedRange.Min + 1);
            RenderLine(this.ColorInvers, this.SelectedRange.Min, (this.SelectedRange.Max + 1) - this.SelectedRange.Min);
            RenderLine(Pen.Color, this.SelectedRange.Max, graphPoints.Count - this.SelectedRange.Max);

            base.RenderSelectMode();

            if (LineFillMode != GraphFillMode.None)
            {
                Matrix originalViewMatrix = parentControl.Device.Transform.View;
                Matrix tmpViewMat = Matrix.Translation(-transformation.X * Scale.M41, -transformation.Y * Scale.M42, 0);
                parentControl.Device.Transform.View = Matrix.Multiply(parentControl.Device.Transform.View, tmpViewMat);
                parentControl.Device.Material = fillMaterial;

                parentControl.Device.RenderState.PointSize = MarkSize;

                parentControl.Device.RenderState.AlphaBlendEnable = true;
                parentControl.Device.RenderState.SourceBlend = Blend.SourceAlpha;
                parentControl.Device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
                parentControl.Device.RenderState.Lighting = true;

                parentControl.Device.VertexFormat = CustomVertex.PositionOnly.Format;
                parentControl.Device.RenderState.CullMode = Cull.None;

                parentControl.Device.SetStreamSource(0, FillPoints, 0);

                // A fan from the first vertex cannot be split by range, so FromFirst fills keep a
                // single colour.
                if (LineFillMode == GraphFillMode.FromFirst)
                {
                    if (graphPoints.Count > 1)
                    {
                        parentControl.Device.DrawPrimitives(PrimitiveType.TriangleFan, 0, FillPointCount - 2);
                    }
                }
                else
                {
                    if (graphPoints.Count > 1)
                    {
                        // The strip fill is recoloured per range: normal before Min, inverted
                        // between Min and Max (capped at Count-2), normal after Max.
                        RenderFillColored(0, this.SelectedRange.Min, FillColor);
                        RenderFillColored(this.SelectedRange.Min, Math.Min(this.SelectedRange.Max, graphPoints.Count - 2), FillColorInvers);
                        RenderFillColored(this.SelectedRange.Max, graphPoints.Count - 2, FillColor);
                    }
                }

                parentControl.Device.RenderState.Lighting = true;
                parentControl.Device.RenderState.AlphaBlendEnable = false;
                parentControl.Device.Transform.View = originalViewMatrix;
            }
        }

        /// <summary>
        /// Draws 2·(end-start) strip triangles from vertex start·2, which addresses the strip as
        /// two vertices per graph point; the material colour is set even when the range is empty.
        /// </summary>
        protected virtual void RenderFillColored(int start, int end, Color color)
        {
            int lineNum = end - start;
            fillMaterial.Ambient = color;
            fillMaterial.Diffuse = fillMaterial.Ambient;
            parentControl.Device.Material = fillMaterial;
            if (lineNum > 0)
            {
                parentControl.Device.DrawPrimitives(PrimitiveType.TriangleStrip, start * 2, lineNum * 2);
            }
        }

        protected virtual void RenderFillArea()
        {
            Matrix originalViewMatrix = parentControl.Device.Transform.View;
            Matrix tmpViewMat = Matrix.Translation(-transformation.X * Scale.M41, -transformation.Y * Scale.M42, 0);
            parentControl.Device.Transform.View = Matrix.Multiply(parentControl.Device.Transform.View, tmpViewMat);
            parentControl.Device.Material = fillMaterial;

            parentControl.Device.RenderState.PointSize = MarkSize;

            parentControl.Device.RenderState.AlphaBlendEnable = true;
            parentControl.Device.RenderState.SourceBlend = Blend.SourceAlpha;
            parentControl.Device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            parentControl.Device.RenderState.Lighting = true;

            parentControl.Device.VertexFormat = CustomVertex.PositionOnly.Format;
            parentControl.Device.RenderState.CullMode = Cull.None;

            parentControl.Device.SetStreamSource(0, FillPoints, 0);

            // FromFirst fans every vertex from the first one; other modes use a strip. Either way
            // N vertices give N-2 triangles.
            if (LineFillMode == GraphFillMode.FromFirst)
            {
                if (graphPoints.Count > 1)
                {
                    parentControl.Device.DrawPrimitives(PrimitiveType.TriangleFan, 0, FillPointCount - 2);
                }
            }
            else
            {
                if (graphPoints.Count > 1)
                {
                    parentControl.Device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, FillPointCount - 2);
                }
            }

            // Turns blending off and restores the saved view so that the line and marks drawn next
            // are not offset.
            parentControl.Device.RenderState.Lighting = true;
            parentControl.Device.RenderState.AlphaBlendEnable = false;
            parentControl.Device.Transform.View = originalViewMatrix;
        }
    }
}
