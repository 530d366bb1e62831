namespace TwinCAT.Measurement.Charting.Open_GL
{
    using SharpGL;
    using SharpGL.Enumerations;
    using SharpGL.SceneGraph.Assets;
    using System;
    using System.Collections.Generic;
    using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

    /// <summary>
    /// Acses for openGLChart3D
    /// </summary>
    internal abstract class OpenGLAxis : Axis3DBase
    {
        /// <summary>
        ///     Length of a tick on the axis line.
        /// </summary>
        public const float TickSize = 0.3f;

        /// <summary>
        /// Keep in side the arguments for the opengl view.
        /// </summary>
        /// <remarks>
        /// See the class <see cref="TwinCAT.Scope2.Charting.ChartingBase.Chart3D.InsideViewArgs"/>
        /// for the actual argements.
        /// </remarks>
        internal event EventHandler<InsideViewArgs> InsideView;

        /// <summary>
        ///     This Object will be used when the axis has to be reset. If the axis needs to be
        ///     reset will not or be determind by the DefinitionChanged in the overall axis
        ///     definition. See the class extension for opening gl to have more information, to
        ///     which component to compare.
        /// </summary>
        private readonly object LockResetView = new object();

        /// <summary>
        ///     needs the Definion changed to be called.
        /// </summary>
        private bool NeedResetView = true;

        /// <summary>
        ///     This list conatins the latests vertices that are needed to draw the tike on the axis
        ///     line.
        /// </summary>
        protected List<float[]> TickVertices;

        /// <summary>
        ///     Start koordinates of the axis.
        /// </summary>
        protected double[] StartKoordinates;

        /// <summary>
        ///     End koordinates of the axis.
        /// </summary>
        protected double[] EndKoordinates;

        /// <summary>
        ///     Direction and length of a tick.
        /// </summary>
        protected double[] TickVektor;

        /// <summary>
        ///     The display positions of the ticks.
        /// </summary>
        protected List<TickPosition> TickKoordinate;

        /// <summary>
        ///     x - distance between two ticks.
        /// </summary>
        protected double XDifference;

        /// <summary>
        ///     y - distance between two ticks.
        /// </summary>
        protected double YDifference;

        /// <summary>
        ///     z - distance between two ticks.
        /// </summary>
        protected double ZDifference;

        /// <summary>
        ///     Constructor of the Open gl axis.
        /// </summary>
        /// <param name="Orientation">
        ///     The index that is needed to set the correct orientation.
        /// </param>
        public OpenGLAxis(AxisOrientation Orientation)
            : base((Int32)Orientation)
        {
            // Assigning through the property runs OnLineMaterialChanged, so the new material takes
            // LineColor as its emission at once.
            LineMaterial = new Material();
            TickKoordinate = new List<TickPosition>();
            // InitVertices runs from the base constructor, so the derived InitVerticesInternal
            // sees its own fields still unset; it must rely only on the lists created here and on
            // constants.
            InitVertices();
        }

        /// <summary>
        ///     Inits the Line vertices for the line and the ticks.
        /// </summary>
        private void InitVertices()
        {
            // Both lists must exist before InitVerticesInternal runs, because the derived classes
            // add to them straight away.
            TickVertices = new List<float[]>();
            LineVertices = new AxisLineElementCollection();

            InitVerticesInternal();

        }

        /// <summary>
        ///     Implementation of Init Vertices in a concret class.
        /// </summary>
        protected abstract void InitVerticesInternal();

        protected AxisLineElementCollection LineVertices;

        /// <summary>
        ///     Holds information about the current diaplsy position of the axis.
        /// </summary>
        /// <remarks>
        ///     if something changed in on of this value the End / Start Label and the 
        ///     displayed ticks need to be rearranged.
        /// </remarks>
        protected bool DisplayPositionChanged
        {
            get
            {
                // The flag is set by any change of the four label coordinates and cleared only at
                // the end of SetDisplayPosition, so it covers the changes of one frame.
                return _DisplayPositionChanged;
            }
            set
            {
                if (value != _DisplayPositionChanged)
                {
                    _DisplayPositionChanged = value;
                }
            }
        }

        /// <summary>
        ///     The Display Position changed parameter
        /// </summary>
        private bool _DisplayPositionChanged;

        /// <summary>
        ///     The start displayed x - position.
        /// </summary>
        protected double LabelStartX
        {
            get
            {
                return _LabelStartX;
            }
            set
            {
                if (value != _LabelStartX)
                {
                    _LabelStartX = value;
                    // A moved label end point invalidates the division count and the tick label
                    // positions, which SetDisplayPosition rebuilds when this flag is set.
                    DisplayPositionChanged = true;
                }
            }
        }

        /// <summary>
        ///     The _Label Start position
        /// </summary>
        private double _LabelStartX;

        /// <summary>
        ///     The start displayed y - position.
        /// </summary>
        protected double LabelStartY
        {
            get
            {
                return _LabelStartY;
            }
            set
            {
                if (value != _LabelStartY)
                {
                    _LabelStartY = value;
                    DisplayPositionChanged = true;
                }
            }
        }

        /// <summary>
        ///     The _Label Start Position
        /// </summary>
        private double _LabelStartY;

        /// <summary>
        ///     The end displaed x - koordinat.
        /// </summary>
        protected double LabelEndX
        {
            get
            {
                return _LabelEndX;
            }
            set
            {
                if (value != _LabelEndX)
                {
                    _LabelEndX = value;
                    DisplayPositionChanged = true;
                }
            }
        }

        /// <summary>
        ///     The Label End position 
        /// </summary>
        private double _LabelEndX;

        /// <summary>
        ///     The end diaplsy y - position.
        /// </summary>
        protected double LabelEndY
        {
            get
            {
                return _LabelEndY;
            }
            set
            {
                if (value != _LabelEndY)
                {
                    _LabelEndY = value;
                    DisplayPositionChanged = true;
                }
            }
        }

        /// <summary>
        ///     The Label End position
        /// </summary>
        private double _LabelEndY;

        /// <summary>
        ///     Holds information about teh actual visible Edges.
        /// </summary>
        /// <remarks>
        ///     if something changed in on of this value the End / Start Label and the 
        ///     displayed ticks need to be rearranged.
        /// </remarks>
        internal CanvasBorderEdge VisibleEdges
        {
            get
            {
                return _VisibleEdges;
            }
            set
            {
                if (value != _VisibleEdges)
                {
                    _VisibleEdges = value;
                    OnVisibleEdgesChanged();
                }
            }
        }

        /// <summary>
        ///     Called when [visible edges changed].
        /// </summary>
        private void OnVisibleEdgesChanged()
        {

        }

        /// <summary>
        ///     The _ visible edges
        /// </summary>
        private CanvasBorderEdge _VisibleEdges;

        /// <summary>
        ///     Holds information about teh actual visible Areas.
        /// </summary>
        /// <remarks>
        ///     if something changed in on of this value the End / Start Label and the 
        ///     displayed ticks need to be rearranged.
        /// </remarks>
        internal CanvasBorderArea VisibleAreas
        {
            get
            {
                return _VisibleAreas;
            }
            set
            {
                if (value != _VisibleAreas)
                {
                    _VisibleAreas = value;
                    OnVisibleAreasChanged();
                }
            }
        }

        /// <summary>
        ///     Called when [visible areas changed].
        /// </summary>
        private void OnVisibleAreasChanged()
        {

        }

        /// <summary>
        ///     The _ visible areas
        /// </summary>
        private CanvasBorderArea _VisibleAreas;

        /// <summary>
        ///     Gets the label edge depending on the actual visible Edges.
        /// </summary>
        /// <returns>
        ///     The edge where the axis labels might be displayed.
        /// </returns>
        /// <remarks>
        ///     If the axis crosses multiple edges it returns the one which is the most left.
        /// </remarks>
        internal abstract CanvasBorderEdge LabelEdge();

        /// <summary>
        ///     Rendere function to render the axis.
        /// </summary>
        /// <param name="openGL">
        ///     The open gl context.
        /// </param>
        /// <param name="LabelGL">
        ///     The open gl context used for the 2-d text label rendering.
        /// </param>
        /// <remarks>
        ///     Label gl can be null.
        /// </remarks>
        public void Render(OpenGL openGL, OpenGL LabelGL)
        {
            // The label edge is read once per frame so that the projection and the ticks use the
            // same edge; RenderTicks asks for it again and gets the same value while VisibleAreas
            // is unchanged.
            CanvasBorderEdge Edge = LabelEdge();

            // This must run before ResetView and the drawing, because it can change MaxDivisions
            // and rebuild TickKoordinate for the current camera.
            SetDisplayPosition(openGL, Edge);

            // ResetView recomputes the tick step from PossibleDivisions; without it the ticks keep
            // the spacing of the previous division count.
            if (NeedResetView)
            {
                ResetView();
            }

            RenderLine(openGL);

            // The grid is drawn after the line and before the 2-D labels, so the labels are drawn
            // last on top.
            if (Grid is OpenGLGrid)
            {
                (Grid as OpenGLGrid).Render(openGL, VisibleAreas);
            }

            // LabelGL may be null; then no labels and no title are drawn, but the line, ticks and
            // grid still are.
            if (Visible && LabelGL is OpenGL)
            {
                RenderLabels(LabelGL);
            }

            // The title is hidden when the middle tick position lies outside the view.
            if (Visible && ShowTitle && LabelGL is OpenGL && IsTitleVisible())
            {
                RenderTitle(LabelGL);
            }

        }

        /// <summary>
        ///     Gets the Material for the Line.
        /// </summary>
        protected Material LineMaterial
        {
            get
            {
                return _LineMaterial;
            }
            set
            {
                if (value != _LineMaterial)
                {
                    _LineMaterial = value;
                    OnLineMaterialChanged();
                }
            }
        }

        /// <summary>
        ///     Called when [line material changed].
        /// </summary>
        private void OnLineMaterialChanged()
        {
            if (LineMaterial is Material)
            {
                // The line colour is carried by the emission, so the line keeps its colour
                // whatever the lighting is.
                LineMaterial.Emission = LineColor;
            }
        }

        /// <summary>
        ///     The _ line material
        /// </summary>
        private Material _LineMaterial;

        /// <summary>
        ///     Renders the line.
        /// </summary>
        /// <param name="openGL">
        ///     The open gl context.
        /// </param>
        public void RenderLine(OpenGL openGL)
        {
            // Push and Pop must be paired around all line and tick drawing, or the material state
            // leaks into whatever is drawn next.
            if (LineMaterial is Material) { LineMaterial.Push(openGL); }

            openGL.LineWidth(LineWidth);

            openGL.Begin(BeginMode.Lines);

            // Only the segments for the currently visible edges are emitted, each vertex pair
            // forming one line.
            foreach (float[] Vertex in LineVertices.GetVertices(VisibleEdges))
            {
                openGL.Vertex(Vertex);
            }

            openGL.End();

            // Ticks are drawn inside the material push, so they share its state; a hidden axis
            // still draws its line.
            if (Visible)
            {
                RenderTicks(openGL);
            }

            if (LineMaterial is Material) { LineMaterial.Pop(openGL); }
        }

        /// <summary>
        ///     Called when [PossibleDivisions changed] 
        /// </summary>
        protected override void OnPossibleDivisionsChanged()
        {
            base.OnPossibleDivisionsChanged();

            // The flag is shared with ResetView under the same lock, so a change of the division
            // count during a frame cannot be lost by ResetView clearing it afterwards.
            lock (LockResetView)
            {
                NeedResetView = true;
            }

            // Clearing the tick positions forces SetDisplayPosition to rebuild them on the next
            // frame, because it rebuilds whenever the list is empty.
            ResetLabelKoordinates();
        }

        /// <summary>
        ///     Resets the view.
        /// </summary>
        private void ResetView()
        {
            lock (LockResetView)
            {
                // The axis runs over 10 model units, so the step is 10 divided by the division
                // count; for example 4 divisions give a step of 2.5. A division count of zero
                // would give an infinite step.
                var divDifference = 10.0f / PossibleDivisions;
                SetDifference(divDifference);

                NeedResetView = false;
            }
        }

        /// <summary>
        ///     Sets the difference.
        /// </summary>
        /// <param name="Difference">The difference.</param>
        protected abstract void SetDifference(double Difference);

        /// <summary>
        /// Renders the ticks and labels
        /// </summary>
        /// <param name="openGL"></param>
        public void RenderTicks(OpenGL openGL)
        {
            // The same tick segment is drawn at every step; only the model-view translation moves
            // it.
            var verticesList = LineVertices.GetTickVertices(LabelEdge());

            openGL.LineWidth(LineWidth);

            openGL.Color(LineColor);

            openGL.MatrixMode(MatrixMode.Modelview);

            openGL.PushMatrix();

            try
            {
                // The loop includes both ends, so there are PossibleDivisions + 1 ticks; for
                // example 4 divisions give 5 ticks.
                for (var i = 0; i <= (PossibleDivisions); i++)
                {
                    openGL.Begin(BeginMode.Lines);
                    {
                        openGL.Vertex(verticesList);
                    }
                    openGL.End();

                    // The translations add up, so the tick i lies i steps along the axis; only one
                    // of the three differences is non-zero for each axis.
                    openGL.Translate(XDifference, YDifference, ZDifference);
                }
            }
            finally
            {
                // The mode is set again before popping so the pop restores the model-view matrix
                // pushed above, also when drawing throws.
                openGL.MatrixMode(MatrixMode.Modelview);

                openGL.PopMatrix();
            }
        }

        #region Label rendering

        /// <summary>
        ///     Rendere function to render the axis labels.
        /// </summary>
        /// <param name="openGL">
        ///     The open gl context.
        /// </param>
        public abstract void RenderLabels(OpenGL openGL);

        /// <summary>
        ///     Renders the title.
        /// </summary>
        /// <param name="openGL">The open gl.</param>
        public abstract void RenderTitle(OpenGL openGL);

        /// <summary>
        ///     Render the title of the axis.
        /// </summary>
        /// <param name="openGL">
        ///     Open GL context
        /// </param>
        /// <param name="LeftBounded">
        ///     If true, the title-label is left-bounded, the text begins left
        /// </param>
        protected virtual void _RenderTitle(OpenGL openGL, bool LeftBounded)
        {
            double XPosition;
            double YPosition;

            // The title is placed beside the middle of the projected label line and shifted past
            // the widest value label.
            _CalculateTitlePosition(LeftBounded, out XPosition, out YPosition);

            openGL.DrawLabel(XPosition, YPosition, TitleColor, TitleLabel);
        }

        /// <summary>
        ///     This methods moves the title to the left, to justify the title left, or to the right to justify the
        ///     title right.
        /// </summary>
        /// <param name="LeftBounded">
        ///     Determine if the title-label would be left bounded, or right bounded.
        /// </param>
        /// <param name="XPosition">
        ///     Axis-X position of the title-label
        /// </param>
        /// <param name="YPosition">
        ///     Axis-y position of the title-label.
        /// </param>
        protected void _CalculateTitlePosition(bool LeftBounded, out double XPosition, out double YPosition)
        {
            if (LeftBounded)
            {
                _CalculateLeftTitlePosition(out XPosition, out YPosition);
            }
            else
            {
                _CalculateRightTitlePosition(out XPosition, out YPosition);
            }
        }

        /// <summary>
        ///     This methods moves the title to the left, to justify the title left 
        /// </summary>
        /// <param name="XPosition">
        ///     Axis-X position of the title-label
        /// </param>
        /// <param name="YPosition">
        ///     Axis-y position of the title-label
        /// </param>
        protected virtual void _CalculateLeftTitlePosition(out double XPosition, out double YPosition)
        {
            // Half the title width is taken off so the position is the left end of a text centred
            // at the computed point.
            double TitleLabelHalf = TitleLabel.Size.Width / 2f;

            double xLength;
            double yLength;

            _CalcTitleLength(out xLength, out yLength);

            //calculate to the left
            XPosition = (((LabelStartX - LabelEndX) / 2) + LabelEndX) + xLength - TitleLabelHalf + LabelCollection.GetMaxWidth() + 5d;
            // The title is moved across the line by the part of its half-width that follows the
            // axis slope.
            YPosition = (((LabelStartY - LabelEndY) / 2) + LabelEndY) - yLength;

        }

        /// <summary>
        ///     Calcs the length the axis title should be moved depending on the direction. 
        /// </summary>
        /// <param name="normalWidth">
        ///     x - part of the distance
        /// </param>
        /// <param name="normalHeight">
        ///     y - part of the distance
        /// </param>
        protected virtual void _CalcTitleLength(out double normalWidth, out double normalHeight)
        {
            //calculate how to place title
            var alpha = Math.Atan2(LabelStartY - LabelEndY, LabelStartX - LabelEndX);
            // alpha is the screen angle of the axis from end to start; a horizontal axis gives a
            // height and a width of zero.
            double TitleLabelHalf = TitleLabel.Size.Width / 2f;
            var actualHeight = Math.Sin(alpha) * TitleLabelHalf;

            var beta = (Math.PI / 2) - (alpha);
            // With beta = 90° − alpha, normalHeight is sin²(alpha)·h·cos... rather
            // cos(alpha)·sin(alpha)·h and normalWidth is sin²(alpha)·h, with h half the title
            // width; for a vertical axis of h 40 these give 0 and 40.
            normalHeight = Math.Sin(beta) * actualHeight;
            normalWidth = Math.Cos(beta) * actualHeight;
        }

        /// <summary>
        ///     This methods moves the title to the Right, to justify the title right 
        /// </summary>
        /// <param name="XPosition">
        ///     Axis-X position of the title-label
        /// </param>
        /// <param name="YPosition">
        ///     Axis-y position of the title-label.
        /// </param>
        protected virtual void _CalculateRightTitlePosition(out double XPosition, out double YPosition)
        {
            double TitleLabelHalf = TitleLabel.Size.Width / 2f;

            double xLength;
            double yLength;

            _CalcTitleLength(out xLength, out yLength);

            //calculate to the right
            XPosition = (((LabelStartX - LabelEndX) / 2) + LabelEndX) - xLength - TitleLabelHalf - LabelCollection.GetMaxWidth() - 5d;
            // This mirrors the left case: the offsets change sign and the widest value label plus
            // 5 pixels is taken away instead of added.
            YPosition = (((LabelStartY - LabelEndY) / 2) + LabelEndY) + yLength;
        }

        /// <summary>
        ///     Renders the labels to the given positions.
        /// </summary>
        /// <param name="openGL">
        ///     The open gl context.
        /// </param>
        /// <param name="leftBounded">
        ///     Is the labels left bounded.
        /// </param>
        /// <param name="start">
        ///     given startibex.
        /// </param>
        /// <param name="end">
        ///     given endindex.
        /// </param>
        protected virtual void RenderLabels(OpenGL openGL, bool leftBounded, int start, int end)
        {
            if (LabelCollection is object)
            {
                var labels = LabelCollection.Labels;

                // end is added to the label count, so a negative end leaves out labels at the end;
                // TickKoordinate must hold at least as many entries as the labels read.
                for (var i = start; i < labels.Count + end; i++)
                {
                    if (TickKoordinate[i].InsideView)
                    {
                        openGL.DrawLabel(TickKoordinate[i].GetPosition(), LabelColor, labels[i], leftBounded);
                    }
                }
            }
        }

        /// <summary>
        ///     Calculates the 2-D display position of the axis and labels.
        /// </summary>
        /// <param name="openGL">
        ///     Open GL context
        /// </param>
        /// <param name="LabelEdge">
        ///     The actual label edge
        /// </param>
        public virtual void SetDisplayPosition(OpenGL openGL, CanvasBorderEdge LabelEdge)
        {
            var ModelView = openGL.GetMatrix(MatrixMode.Modelview);
            var Projection = openGL.GetMatrix(MatrixMode.Projection);
            var ViewPort = openGL.GetViewPort();

            //setze die Berechnung für das Label

            var lineelement = LineVertices.GetFirstElement(LabelEdge);

            // The label line runs along the chosen edge moved out by the tick vector, so the
            // labels stand next to the tick ends.
            var Koordinates = openGL.Project(lineelement.FirstVertex.ToDouble().Add(lineelement.TickVector), ModelView, Projection, ViewPort);

            LabelStartX = Koordinates[0];
            LabelStartY = Koordinates[1];

            var Koordinates2 = openGL.Project(lineelement.SecondVertex.ToDouble().Add(lineelement.TickVector),
                                                    ModelView, Projection, ViewPort);

            LabelEndX = Koordinates2[0];
            LabelEndY = Koordinates2[1];

            // Any change of the projected end points changes the screen length, so the division
            // count is fitted again first.
            if (DisplayPositionChanged)
            {
                SetMaxDivisions();
            }

            // The tick positions are also built when the list is empty, which happens after a
            // change of the division count.
            if (DisplayPositionChanged || TickKoordinate == null || TickKoordinate.Count == 0)
            {
                SetLabelKoordinates(openGL);
            }

            // The flag is cleared only here, after both rebuilds, so changes made in this call are
            // not seen again in the next frame.
            DisplayPositionChanged = false;
        }

        /// <summary>
        ///     Sets the max divisions to fit the current displayposition.
        /// </summary>
        protected void SetMaxDivisions()
        {
            // Only the screen height is used, so an axis that runs flat across the screen gets a
            // single division.
            var displaylength = LabelStartY - LabelEndY;

            var displaylengthInt = (Int32)Math.Abs(displaylength);

            //25 is a used value determind by tests, for better display
            if (displaylengthInt >= 25)
            {
                // About one division per 25 pixels; for example 130 pixels give 5 divisions.
                MaxDivisions = (Int32)Math.Abs(displaylength / 25d);
            }
            else
            {
                MaxDivisions = 1;
            }


        }

        /// <summary>
        ///     Sets theethe label koordinates, to hide labels that are outside the viewing range.
        /// </summary>
        /// <param name="openGL">Open GL context</param>
        protected void SetLabelKoordinates(OpenGL openGL)
        {
            if (TickKoordinate != null)
            {
                // The step must match the current division count before the positions are built
                // from it.
                if (NeedResetView)
                {
                    ResetView();
                }

                ResetLabelKoordinates();

                var ModelView = openGL.GetMatrix(MatrixMode.Modelview);
                var Projection = openGL.GetMatrix(MatrixMode.Projection);
                var ViewPort = openGL.GetViewPort();

                var lineelement = LineVertices.GetFirstElement(LabelEdge());

                var zeroVector = lineelement.FirstVertex.ToDouble().Add(lineelement.TickVector);

                // The start and end points are tested with z set to 1 rather than their own z,
                // while the inner ticks use their real z.
                var args = new InsideViewArgs(zeroVector[0], zeroVector[1], 1);

                if (InsideView != null)
                {
                    InsideView(this, args);
                }

                //first label postition
                TickKoordinate.Add(new TickPosition(args.InsideView, LabelStartX, LabelStartY, 1));

                //add the first vektor to the difference
                var difference = zeroVector.Add(new double[] { XDifference, YDifference, ZDifference });

                // The loop makes PossibleDivisions − 1 inner entries, so the list holds
                // PossibleDivisions + 1 in all, one per tick.
                for (var i = 1; i < PossibleDivisions; i++)
                {
                    args = new InsideViewArgs(difference[0], difference[1], difference[2]);

                    if (this.InsideView != null)
                    {
                        this.InsideView(this, args);
                    }

                    var koordinates = openGL.Project(difference,
                                                            ModelView, Projection, ViewPort);

                    TickKoordinate.Add(new TickPosition(
                        args.InsideView,
                        koordinates[0],
                        koordinates[1],
                        koordinates[2]));

                    difference = difference.Add(new double[] { XDifference, YDifference, ZDifference });
                }

                //last position
                var zeroVector2 = lineelement.SecondVertex.ToDouble().Add(lineelement.TickVector);
                args = new InsideViewArgs(zeroVector2[0], zeroVector2[1], 1);


                if (this.InsideView != null)
                {
                    this.InsideView(this, args);
                }

                TickKoordinate.Add(new TickPosition(args.InsideView, LabelEndX, LabelEndY, 1));
            }
        }



        /// <summary>
        ///     Resets the label koordinates.
        /// </summary>
        private void ResetLabelKoordinates()
        {
            if (TickKoordinate != null)
            {
                TickKoordinate.Clear();
            }
        }

        /// <summary>
        ///     Determines if the title is in the viewing volume.
        /// </summary>
        /// <returns>
        ///     True if the title is visible, otherwise false.
        /// </returns>
        private Boolean IsTitleVisible()
        {
            // With no tick positions the title counts as visible.
            if (TickKoordinate != null && TickKoordinate.Count > 0)
            {
                // For an even count the middle is the upper of the two centre entries; for example
                // 6 entries give index 3.
                int Middle = TickKoordinate.Count / 2;
                return TickKoordinate[Middle].InsideView;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        ///     Called when <see cref="OpenGLAxis.LineColor"/> changed.
        ///     <seealso cref="Axis3DBase.LineColor"/>
        /// </summary>
        protected override void OnLineColorChanged()
        {
            // The emission is kept in step with the line colour, as also done when the material is
            // replaced.
            base.OnLineColorChanged();

            if (LineMaterial is Material)
            {
                LineMaterial.Emission = LineColor;
            }
        }

        #endregion Label rendering
    }
}
