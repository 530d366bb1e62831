/*
 * Draws Gantt-style markers for a styled line series by replacing how a run of marks is drawn.
 * Arrow marker states get a seven-vertex bracket shape, Bold or MediumBold states get a
 * four-vertex rectangle, and every other state falls back to the point marks of
 * ExtendedLineSeries. Each shape is built in a new vertex buffer on each call, filled between Lock
 * and Unlock, and drawn once per point with a translated copy of the current view. The view and
 * the MarkerPoints stream set by RenderMarks are restored afterwards, so the base method and later
 * segments see the state they expect.
 */
using System;
using TwinCAT.Scope2.Charting.ChartingBase;
using Microsoft.DirectX;
using Dx3D = Microsoft.DirectX.Direct3D;
using DxMatrix = Microsoft.DirectX.Matrix;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    /// <summary>
    /// GanttSeries class. Its an extended line series with support for custom marker types.
    /// </summary>
    class GanttSeries : ExtendedLineSeries
    {
        #region ### Constructor ###

        public GanttSeries(DxChartCanvas parentChart)
            : base(parentChart)
        {
        }       
        #endregion

        #region ### Methods ###

        /// <summary>
        /// renders a mark segment according to the Linestate. Gant marker types.
        /// </summary>
        /// <param name="start">begin render time</param>
        /// <param name="last">end render time</param>
        /// <param name="current">Linestate</param>
        protected override void RenderMarkSegment(int start, int last, Linestate current)
        {

            // If both arrow flags are set, the right-facing shape is built.
            if ((current & Linestate.MarkerArrowRight) == Linestate.MarkerArrowRight || (current & Linestate.MarkerArrowLeft) == Linestate.MarkerArrowLeft)
            {
                //render bar/lock marks
                using (Dx3D.VertexBuffer vb = new Dx3D.VertexBuffer(typeof(Dx3D.CustomVertex.PositionOnly), 7, parentControl.Device, Dx3D.Usage.None, Dx3D.VertexFormats.Position, Dx3D.Pool.Managed))
                {
                    // Converts pixels to view units as 10000 over the plot size. A 500-pixel-high
                    // plot, for example, gives scaleHeight 20, so a 6-pixel mark is 120 units
                    // tall.
                    float scaleWidth = 10000 / this.sizeRect.Width;
                    float scaleHeight = 10000 / this.sizeRect.Height;
                    float deltaWorldM22 = 0;

                    try
                    {
                        // Lock maps the buffer for writing, and Unlock in finally releases it even
                        // if filling throws.
                        Dx3D.CustomVertex.PositionOnly[] verts = (Dx3D.CustomVertex.PositionOnly[])vb.Lock(0, 0);

                        float markSize; 
                        // markSize sets only the vertical extent; the horizontal half-width always
                        // comes from MarkSize.
                        if ((current & Linestate.Bold) == Linestate.Bold)
                        {
                            markSize = BoldFactor * LineWidth;
                        }
                        else if ((current & Linestate.MediumBold) == Linestate.MediumBold)
                        {
                            markSize = MediumBoldFactor * LineWidth;
                        }
                        else
                        {
                            markSize = MarkSize;
                        }
                        //grpahtransform is negative, so +/-
                        if ((current & Linestate.Up) == Linestate.Up)
                        {
                            // Up or Down shift by half the mark size in pixels. The shift is
                            // turned into view units with scaleHeight when each point is
                            // translated below.
                            deltaWorldM22 = 0.5f * markSize;
                        }
                        else if ((current & Linestate.Down) == Linestate.Down)
                        {
                            deltaWorldM22 = -0.5f * markSize;
                        }

                        // Half the mark height in view units; the bar runs from minus this value
                        // up to plus this value around the point.
                        float deltaPointSizeEro = 0.5f * markSize * scaleHeight;
                        float pointsizeFull = MarkSize * scaleHeight;
                        float pointsizeHalf = 0.5f * MarkSize * scaleWidth;
                        float pointsizeEnd = 3 * scaleHeight;
                        float pointsizeLock = 3 * scaleWidth;

                        //bar ("[")
                        if ((current & Linestate.MarkerArrowRight) == Linestate.MarkerArrowRight)
                        {
                            // Seven vertices drawn as a fan around vertex 0 form five triangles.
                            // The shape spans x from -pointsizeHalf to 3 * pointsizeHalf +
                            // pointsizeLock, and y from -deltaPointSizeEro to deltaPointSizeEro +
                            // pointsizeEnd + pointsizeFull.
                            verts[0] = new Dx3D.CustomVertex.PositionOnly(-pointsizeHalf, deltaPointSizeEro + pointsizeEnd + pointsizeFull, 0.0f);
                            verts[1] = new Dx3D.CustomVertex.PositionOnly(-pointsizeHalf, -deltaPointSizeEro, 0.0f);
                            verts[2] = new Dx3D.CustomVertex.PositionOnly(pointsizeHalf, -deltaPointSizeEro, 0.0f);
                            //half is subtracted so mark gets aligned to the middle of the later rendered cursor
                            verts[3] = new Dx3D.CustomVertex.PositionOnly(pointsizeHalf, deltaPointSizeEro, 0.0f);

                            verts[4] = new Dx3D.CustomVertex.PositionOnly(3 * pointsizeHalf + pointsizeLock, deltaPointSizeEro, 0.0f);
                            verts[5] = new Dx3D.CustomVertex.PositionOnly(3 * pointsizeHalf + pointsizeLock, deltaPointSizeEro + pointsizeEnd, 0.0f); 
                            verts[6] = new Dx3D.CustomVertex.PositionOnly(-pointsizeHalf + pointsizeLock, deltaPointSizeEro + pointsizeEnd + pointsizeFull, 0.0f);
                        }
                        else if ((current & Linestate.MarkerArrowLeft) == Linestate.MarkerArrowLeft)
                        {
                            //inverted bar("]")
                            verts[0] = new Dx3D.CustomVertex.PositionOnly(pointsizeHalf, deltaPointSizeEro + pointsizeEnd + pointsizeFull, 0.0f);
                            // Mirror of the right-facing shape: every x is negated, so the tab
                            // extends to the left.
                            verts[1] = new Dx3D.CustomVertex.PositionOnly(pointsizeHalf, -deltaPointSizeEro, 0.0f);
                            verts[2] = new Dx3D.CustomVertex.PositionOnly(-pointsizeHalf, -deltaPointSizeEro, 0.0f);
                            //half is subtracted so mark gets aligned to the middle of the later rendered cursor
                            verts[3] = new Dx3D.CustomVertex.PositionOnly(-pointsizeHalf, deltaPointSizeEro, 0.0f);

                            verts[4] = new Dx3D.CustomVertex.PositionOnly(-3 * pointsizeHalf - pointsizeLock, deltaPointSizeEro, 0.0f);
                            verts[5] = new Dx3D.CustomVertex.PositionOnly(-3 * pointsizeHalf - pointsizeLock, deltaPointSizeEro + pointsizeEnd, 0.0f);
                            verts[6] = new Dx3D.CustomVertex.PositionOnly(pointsizeHalf - pointsizeLock, deltaPointSizeEro + pointsizeEnd + pointsizeFull, 0.0f);
                        }
                    }
                    finally
                    {
                        vb.Unlock();
                    }
                   
                    // The view set by RenderMarks is kept, so each point's translation is applied
                    // to it rather than to the previous point's view.
                    DxMatrix currentMatrix = parentControl.Device.Transform.View;
                    
                    this.parentControl.Device.SetStreamSource(0, vb, 0);

                    this.markerMaterial.Ambient = LinestateToColor(current, MarkColor, RenderPart.Mark);

                    parentControl.Device.Material = this.markerMaterial;

                    // One draw call per point, each with its own translation. start and last are
                    // both inclusive, matching the range the base method draws.
                    for (Int32 i = start; i <= last; i++)
                    {
                        // Uses the same sign convention as the series translation in RenderMarks,
                        // plus the Up/Down shift scaled to view units.
                        DxMatrix translateMatrix = DxMatrix.Translation(-graphPoints[i].X * Scale.M41, -graphPoints[i].Y * Scale.M42 + scaleHeight * deltaWorldM22, 0.0f);
                        parentControl.Device.Transform.View = translateMatrix * currentMatrix;
                        parentControl.Device.DrawPrimitives(Dx3D.PrimitiveType.TriangleFan, 0, 5);
                    }
                    parentControl.Device.Transform.View = currentMatrix;
                    // The shared marker stream is reset because the local buffer is disposed at
                    // the end of the using block.
                    this.parentControl.Device.SetStreamSource(0, MarkerPoints, 0);
                }
            }
            else if ((current & Linestate.Bold) == Linestate.Bold || (current & Linestate.MediumBold) == Linestate.MediumBold)
            {
                // Bold or MediumBold without an arrow flag gives a rectangle MarkSize pixels wide
                // and markSize pixels high, centred on the point before the Up/Down shift.
                using (Dx3D.VertexBuffer vb = new Dx3D.VertexBuffer(typeof(Dx3D.CustomVertex.PositionOnly), 4, parentControl.Device, Dx3D.Usage.None, Dx3D.VertexFormats.Position, Dx3D.Pool.Managed))
                {
                    float scaleWidth = 10000 / this.sizeRect.Width;
                    float scaleHeight = 10000 / this.sizeRect.Height;
                    float deltaWorldM22 = 0;

                    try
                    {
                        Dx3D.CustomVertex.PositionOnly[] verts = (Dx3D.CustomVertex.PositionOnly[])vb.Lock(0, 0);

                        float markSize; 
                        if ((current & Linestate.Bold) == Linestate.Bold)
                        {
                            markSize = BoldFactor * LineWidth;
                        }
                        else if ((current & Linestate.MediumBold) == Linestate.MediumBold)
                        {
                            markSize = MediumBoldFactor * LineWidth;
                        }
                        else
                        {
                            markSize = MarkSize;
                        }
                        //grpahtransform is negative, so +/-
                        if ((current & Linestate.Up) == Linestate.Up)
                        {
                            deltaWorldM22 = 0.5f * markSize;
                        }
                        else if ((current & Linestate.Down) == Linestate.Down)
                        {
                            deltaWorldM22 = -0.5f * markSize;
                        }

                        // With a bold factor, markSize can exceed MarkSize, so the rectangle grows
                        // taller but not wider.
                        float deltaPointSizeEro = 0.5f * markSize * scaleHeight;
                        float pointsizeHalf = 0.5f * MarkSize * scaleWidth;

                        
                        //create cross
                        verts[0] = new Dx3D.CustomVertex.PositionOnly(-pointsizeHalf, -deltaPointSizeEro, 0.0f);
                        verts[1] = new Dx3D.CustomVertex.PositionOnly(pointsizeHalf, -deltaPointSizeEro, 0.0f);
                        verts[2] = new Dx3D.CustomVertex.PositionOnly(pointsizeHalf, deltaPointSizeEro, 0.0f);
                        verts[3] = new Dx3D.CustomVertex.PositionOnly(-pointsizeHalf, deltaPointSizeEro, 0.0f);
                    }
                    finally
                    {
                        vb.Unlock();
                    }
                   
                    // The view is saved so each point's translation starts from it and it can be
                    // restored after the loop.
                    DxMatrix currentMatrix = parentControl.Device.Transform.View;
                    
                    this.parentControl.Device.SetStreamSource(0, vb, 0);

                    this.markerMaterial.Ambient = LinestateToColor(current, MarkColor, RenderPart.Mark);

                    parentControl.Device.Material = this.markerMaterial;

                    for (Int32 i = start; i <= last; i++)
                    {
                        DxMatrix translateMatrix = DxMatrix.Translation(-graphPoints[i].X * Scale.M41, -graphPoints[i].Y * Scale.M42 + scaleHeight * deltaWorldM22, 0.0f);
                        parentControl.Device.Transform.View = translateMatrix * currentMatrix;
                        // Four fan vertices form two triangles that cover the rectangle.
                        parentControl.Device.DrawPrimitives(Dx3D.PrimitiveType.TriangleFan, 0, 2);
                    }
                    parentControl.Device.Transform.View = currentMatrix;
                    // The view and marker stream are restored, as in the arrow branch.
                    this.parentControl.Device.SetStreamSource(0, MarkerPoints, 0);
                }
            }
            else
            {
                //default mark render
                base.RenderMarkSegment(start, last, current);
            }
        }
        #endregion             
    }
}
