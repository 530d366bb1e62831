namespace TwinCAT.Measurement.Charting.Open_GL
{
    using System;

    /// <summary>
    ///     Represent a X Axis in an Opengl Charting.
    /// </summary>
    internal class OpenGLXAxis : OpenGLAxis
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public OpenGLXAxis()
            : base(TwinCAT.Scope2.Charting.ChartingBase.Chart3D.AxisOrientation.X)
        {
        }

        /// <summary>
        ///     Init the line vertices, to create a system
        ///     in witch the X-Axis can be placed inside.
        /// </summary>
        protected override void InitVerticesInternal()
        {
            // The X axis lies along x at the top of the data range in y, and its ticks point up in
            // y.
            StartKoordinates = new double[3] { 0, OpenGLConstants.DataRangeMaxDouble, 0 };
            EndKoordinates = new double[3] { OpenGLConstants.DataRangeMaxDouble, OpenGLConstants.DataRangeMaxDouble, 0 };

            TickVektor = new double[3] { 0, TickSize, 0 };

          
            // Each edge added here is one place where the axis line can be drawn; only the visible
            // ones are drawn.
            LineVertices.Add(CanvasBorderEdge.LeftGround);
            LineVertices.Add(CanvasBorderEdge.LeftTop);

            LineVertices.Add(CanvasBorderEdge.RightGround);
            LineVertices.Add(CanvasBorderEdge.RightTop);
        }

        /// <summary>
        ///     Return the label edge depending on the actual visible areas.
        /// </summary>
        /// <returns>
        ///     The edge where the label should be displayed at.
        /// </returns>
        internal override CanvasBorderEdge LabelEdge()
        {
            // The labels go on the ground edge when the ground is seen, else on the top edge, on
            // the side away from the visible left area.
            if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Ground))
            {
                if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Left))
                {
                    return CanvasBorderEdge.RightGround;
                }
                else
                {
                    return CanvasBorderEdge.LeftGround;
                }
            }
            else
            {
                if (CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Left))
                {
                    return CanvasBorderEdge.RightTop;
                }
                else
                {
                    return CanvasBorderEdge.LeftTop;
                }
            }
        }

        /// <summary>
        ///     does the test array for the x - axis.
        /// </summary>
        /// <param name="Difference">
        ///     defines how the ticks should have the distaces between each other.
        /// </param>
        protected override void SetDifference(double Difference)
        {
            // Only x changes, so ticks step along the X axis.
            this.XDifference = Difference;
        }

        /// <summary>
        ///     Rendere function to render the axis lables.
        /// </summary>
        /// <param name="openGL">
        ///     The open gl context.
        /// </param>
        public override void RenderLabels(SharpGL.OpenGL openGL)
        {
            // The text side is flipped when exactly one of the left and back areas is seen, so
            // labels stay outside the box.
            Boolean left = ((CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Left) ^
                        CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Back)));

            RenderLabels(openGL, left, 0, 0);
        }

        /// <summary>
        ///     Renders the title.
        /// </summary>
        /// <param name="openGL"></param>
        public override void RenderTitle(SharpGL.OpenGL openGL)
        {
            Boolean left = CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Left) ^ CanvasBorderHelper.IsFlagged(VisibleAreas, CanvasBorderArea.Back);
            // The title is justified to the side opposite the labels.
            this._RenderTitle(openGL, !left);
        }
    }
}
