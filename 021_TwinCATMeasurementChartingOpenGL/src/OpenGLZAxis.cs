namespace TwinCAT.Measurement.Charting.Open_GL
{
    using System;

    /// <summary>
    ///     Represents a Z-Axis in a open GL scene.
    /// </summary>
    internal class OpenGLZAxis : OpenGLAxis
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public OpenGLZAxis()
            : base(TwinCAT.Scope2.Charting.ChartingBase.Chart3D.AxisOrientation.Z)
        { }

        /// <summary>
        ///     Render the axis labels.
        /// </summary>
        /// <param name="openGL">
        ///     The open gl context.
        /// </param>
        public override void RenderLabels(SharpGL.OpenGL openGL)
        {
            //if the y axis is visible, the label of the z axis must ignore the first one.
            Int32 start = (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Top)) ? 0 : 1;
            // With start 1 and end 0 the first label is skipped and the loop runs to the last;
            // with start 0 and end −1 the last label is skipped instead.
            this.RenderLabels(openGL, true, start, start - 1);
        }

        /// <summary>
        ///     Implementation of Init Vertices in a concret class.
        /// </summary>
        protected override void InitVerticesInternal()
        {
            this.TickVertices.Add(new float[3] { 10f, 0, 0 });
            this.TickVertices.Add(new float[3] { 10f + TickSize, 0, 0 });

            // The Z axis ticks point along x at the high end of the data range.
            TickVektor = new double[3] { TickSize, 0, 0 };

            StartKoordinates = new double[3] { OpenGLConstants.DataRangeMaxDouble, 0, 0 };
            EndKoordinates = new double[3] { OpenGLConstants.DataRangeMaxDouble, 0, OpenGLConstants.DataRangeMaxDouble };

            // Each edge added here is one place where the Z axis line can be drawn; only the
            // visible ones are drawn.
            LineVertices.Add(CanvasBorderEdge.FrontLeft);
            LineVertices.Add(CanvasBorderEdge.FrontRight);

            LineVertices.Add(CanvasBorderEdge.BackLeft);
            LineVertices.Add(CanvasBorderEdge.BackRight);
        }

        /// <summary>
        ///     Sets the difference.
        /// </summary>
        /// <param name="Difference">The difference.</param>
        protected override void SetDifference(double Difference)
        {
            // Only z changes, so ticks step along the Z axis.
            this.ZDifference = Difference;
        }

        /// <summary>
        ///     Gets the edge where the label should shows itself.
        /// </summary>
        /// <returns>
        ///     The edge where the label of the axis might shows itself.
        /// </returns>
        internal override CanvasBorderEdge LabelEdge()
        {

            // The edge is picked from which of the left and back areas are seen, so the labels
            // stay outside the box.
            if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Left))
            {
                if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Back))
                {
                    return CanvasBorderEdge.FrontLeft;
                }
                else
                {
                    return CanvasBorderEdge.FrontRight;
                }


            }
            else
            {
                if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Back))
                {
                    return CanvasBorderEdge.BackLeft;
                }
                else
                {
                    return CanvasBorderEdge.BackRight;
                }
            }
        }

        /// <summary>
        ///     Renders the title.
        /// </summary>
        /// <param name="openGL"></param>
        public override void RenderTitle(SharpGL.OpenGL openGL)
        {
            //Z-Axis title is always right-bounded.
            this._RenderTitle(openGL, false);
        }
    }
}
