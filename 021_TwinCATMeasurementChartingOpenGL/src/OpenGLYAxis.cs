namespace TwinCAT.Measurement.Charting.Open_GL
{
    using System;

    /// <summary>
    ///     Represents a Y-Axis in a openGL scene.
    /// </summary>
    internal class OpenGLYAxis : OpenGLAxis
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public OpenGLYAxis()
            : base(TwinCAT.Scope2.Charting.ChartingBase.Chart3D.AxisOrientation.Y)
        {
        }

        /// <summary>
        ///     Implementation of Init Vertices in a concret class.
        ///     Init the line vertices, to create a system
        ///     in witch the Y-Axis can be placed inside.
        /// </summary>
        protected override void InitVerticesInternal()
        {
            // The second entry has only two components.
            TickVertices.Add(new float[3] { 10f, 0, 0 });
            TickVertices.Add(new float[] { 10f + TickSize, 0 });

            // The Y axis ticks point along x at the high end of the data range.
            TickVektor = new double[3] { TickSize, 0, 0 };

            StartKoordinates = new double[3] { OpenGLConstants.DataRangeMaxDouble, 0, 0 };
            EndKoordinates = new double[3] { OpenGLConstants.DataRangeMaxDouble, OpenGLConstants.DataRangeMaxDouble, 0 };

            // Each edge added here is one place where the Y axis line can be drawn; only the
            // visible ones are drawn.
            LineVertices.Add(CanvasBorderEdge.BackGround);
            LineVertices.Add(CanvasBorderEdge.BackTop);

            LineVertices.Add(CanvasBorderEdge.FrontGround);
            LineVertices.Add(CanvasBorderEdge.FrontTop);
        }

        /// <summary>
        ///     Sets the difference.
        /// </summary>
        /// <param name="Difference">
        ///     Difference between each tick.
        /// </param>
        protected override void SetDifference(double Difference)
        {
            // Only y changes, so ticks step along the Y axis.
            this.YDifference = Difference;
        }

        /// <summary>
        ///     Render the axis labels.
        /// </summary>
        /// <param name="openGL">
        ///     The open gl context.
        /// </param>
        public override void RenderLabels(SharpGL.OpenGL openGL)
        {
            // The text side is flipped when exactly one of the left and front areas is seen.
            Boolean left = (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Left) ^
                        CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Front));

            this.RenderLabels(openGL, left, 0, 0);
        }

        /// <summary>
        ///     Renders the title.
        /// </summary>
        /// <param name="openGL"></param>
        public override void RenderTitle(SharpGL.OpenGL openGL)
        {
            Boolean left = (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Left) ^
                        CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Front));
            // The title is justified to the side opposite the labels.
            this._RenderTitle(openGL, !left);
        }

        /// <summary>
        ///     Gets the edge where the label should shows itself.
        /// </summary>
        /// <returns>
        ///     The edge where the label of the axis might shows itself.
        /// </returns>
        internal override CanvasBorderEdge LabelEdge()
        {
            // The labels go on the ground edge when the ground is seen, else on the top edge, at
            // the front or back away from the visible back area.
            if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Ground))
            {
                if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Back))
                {
                    return CanvasBorderEdge.FrontGround;
                }
                else
                {
                    return CanvasBorderEdge.BackGround;
                }
            }
            else
            {
                if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Back))
                {
                    return CanvasBorderEdge.FrontTop;
                }
                else
                {
                    return CanvasBorderEdge.BackTop;
                }
            }
        }
    }
}
