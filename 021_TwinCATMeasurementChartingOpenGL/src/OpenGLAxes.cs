using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    using SharpGL;
    using SharpGL.Enumerations;
    using SharpGL.SceneGraph.Assets;
    using SharpGL.SceneGraph.Core;
    using SharpGL.SceneGraph.Helpers;
    using SharpGL.SceneGraph.Transformations;


    public class AxisContainer
        : SceneElement, IHasObjectSpace
    {
        List<AxisElement> _Axes;
        OpenGL _LabelGL;
        SharpGL.SceneGraph.Helpers.HasObjectSpaceHelper hasObjectSpaceHelper;


        /// <summary>
        /// The axes are built in a 0..10 cube. Scaling by 2 and then shifting by -10 maps them onto
        /// -10..10 and centres the cube on the origin: 0*2-10 = -10 and 10*2-10 = 10.
        /// </summary>
        public AxisContainer()
        {        
            hasObjectSpaceHelper = new HasObjectSpaceHelper();

            _Axes = new List<AxisElement>();
            Transformation.ScaleX = 2.0f;
            Transformation.ScaleY = 2.0f;
            Transformation.ScaleZ = 2.0f;
            Transformation.TranslateX = -10.0f;
            Transformation.TranslateY = -10.0f;
            Transformation.TranslateZ = -10.0f;
        }


        /// <summary>
        /// The new axis takes the container's current LabelGL. Axes added later pick up changes
        /// through OnLabelGLChanged.
        /// </summary>
        internal AxisElement AddAxis(AxisOrientation Orientation)
        {
            AxisElement element = new AxisElement(Orientation);
            element.LabelGL = LabelGL;
            AddAxis(element);

            return element;
        }

        private void AddAxis(AxisElement Element)
        {
            _Axes.Add(Element);
            AddChild(Element);
        }


        public void RemoveAxis(AxisOrientation Orientation)
        {
            // Removes only the first axis with this orientation. AddAxis allows duplicates, so
            // others may remain. Throws when no axis matches, so check Contains beforehand if the
            // axis may be missing.
            AxisElement element = _Axes.FirstOrDefault(x => x.Orientation == Orientation);
            if (element != null)
            {
                RemoveAxis(element);
                return;
            }

            throw (new InvalidOperationException($"No Axis with Orientation {Orientation} included."));
        }

        private void RemoveAxis(AxisElement Element)
        {
            _Axes.Remove(Element);
            RemoveChild(Element);
        }


        public void RemoveAxis(I3DAxis Axis)
        {
            // Matches by reference equality on the I3DAxis, unless I3DAxis overloads ==. Throws
            // when the axis is not included.
            AxisElement element = _Axes.FirstOrDefault(x => x.Axis == Axis);
            if (element != null)
            {
                RemoveAxis(element);
                return;
            }

            throw (new InvalidOperationException($"{Axis} not included."));
        }


        public bool Contains(I3DAxis Axis)
        { return _Axes.Any(x => x.Axis == Axis); }

        /// <summary>
        /// A snapshot copy. Axes added or removed later do not show up in a collection already
        /// handed out.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<I3DAxis> Axes
        { get { return _Axes.Select(x => (I3DAxis)x.Axis).ToList().AsReadOnly(); } }

        public OpenGL LabelGL
        {
            get { return _LabelGL; }
            set
            {
                // Propagation runs only when the reference actually changes, so setting the same
                // context again is a no-op.
                if (value != _LabelGL)
                {
                    _LabelGL = value;
                    OnLabelGLChanged();
                }
            }
        }

        private void OnLabelGLChanged()
        {
            foreach (AxisElement element in _Axes)
                element.LabelGL = LabelGL;
        }

        /// <summary>
        /// Edges are derived from the visible faces, so lines and grids on every axis stay
        /// consistent with one visibility state.
        /// </summary>
        internal void SetVisibleAxisLines(CanvasBorderArea Areas)
        {
            CanvasBorderEdge edges = CanvasBorderHelper.EdgeFromArea(Areas);
            foreach (AxisElement element in _Axes)
            {
                element.Axis.VisibleEdges = edges;
                element.Axis.VisibleAreas = Areas;
            }
        }

        public LinearTransformation Transformation
        {
            get { return hasObjectSpaceHelper.Transformation; }
        }

        public void PushObjectSpace(OpenGL gl)
        {
            hasObjectSpaceHelper.PushObjectSpace(gl);
        }

        public void PopObjectSpace(OpenGL gl)
        {
            hasObjectSpaceHelper.PopObjectSpace(gl);
        }
    }

    internal class AxisElement
        : SceneElement, IRenderable
    {
        OpenGL _LabelGL;


        /// <summary>
        /// An orientation other than X, Y or Z throws in CreateAxis before any grid or colour is
        /// set.
        /// </summary>
        public AxisElement(AxisOrientation Orientation)
        {
            this.Orientation = Orientation;

            Axis = CreateAxis(Orientation);
            // The grid type matches the axis orientation, which fixes the faces the grid may
            // appear on.
            Axis.Grid = CreateGrid(Orientation);

            Axis.LineColor = Color.DarkSlateGray;
            Axis.GridColor = Color.DarkSlateGray;
            Axis.SubGridColor = Color.DarkSlateGray;
            Axis.LabelColor = Color.DarkSlateGray;
            Axis.TitleColor = Color.DarkSlateGray;
            Axis.ScaleMode = (int)ScaleModes.AutoGrowNShrink;
        }


        public OpenGLAxis Axis { get; }

        public AxisOrientation Orientation { get; }

        public OpenGL LabelGL
        {
            get { return _LabelGL; }
            set
            {
                if (value != _LabelGL)
                {
                    _LabelGL = value;
                }
            }
        }


        /// <summary>
        /// renderMode is ignored; the axis always renders with the separate label context.
        /// </summary>
        public void Render(OpenGL gl, RenderMode renderMode)
        {
            Axis.Render(gl, LabelGL);
        }

        private OpenGLAxis CreateAxis(AxisOrientation Orientation)
        {
            switch (Orientation)
            {
                case AxisOrientation.X:
                    return new OpenGLXAxis();

                case AxisOrientation.Y:
                    return new OpenGLYAxis();

                case AxisOrientation.Z:
                    return new OpenGLZAxis();

                default:
                    throw new InvalidOperationException($"AxisOrientation {Orientation} is Invalid in 3D Charts.");
            }
        }

        private OpenGLGrid CreateGrid(AxisOrientation Orientation)
        {
            switch (Orientation)
            {
                case AxisOrientation.X:
                    return new OpenGLXGrid();

                case AxisOrientation.Y:
                    return new OpenGLYGrid();

                case AxisOrientation.Z:
                    return new OpenGLZGrid();

                default:
                    throw new InvalidOperationException($"AxisOrientation {Orientation} is Invalid in 3D Charts.");
            }
        }
    }
    #region Old
    internal class AxisLineElement
    {
        internal AxisLineElement(CanvasBorderEdge Edge)
        {
            this.Edge = Edge;
            InitVertices();
        }

        private void InitVertices()
        {
            // Edges lie on the 0..10 box. TickVector points outward from the box, perpendicular to
            // the edge, with length 0.3, and the tick is drawn from FirstVertex.
            switch (Edge)
            {
                case CanvasBorderEdge.FrontGround:
                    {
                        FirstVertex = new float[3] { 10, 0, 0 };
                        SecondVertex = new float[3] { 10, 10, 0 };

                        TickVector = new double[3] { OpenGLAxis.TickSize, 0, 0 };
                        break;
                    }
                case CanvasBorderEdge.RightGround:
                    {
                        FirstVertex = new float[3] { 0, 10, 0 };
                        SecondVertex = new float[3] { 10, 10, 0 };

                        TickVector = new double[3] { 0, OpenGLAxis.TickSize, 0 };
                        break;
                    }
                case CanvasBorderEdge.BackGround:
                    {
                        FirstVertex = new float[3] { 0, 0, 0 };
                        SecondVertex = new float[3] { 0, 10, 0 };

                        TickVector = new double[3] { -OpenGLAxis.TickSize, 0, 0 };
                        break;
                    }
                case CanvasBorderEdge.LeftGround:
                    {
                        FirstVertex = new float[3] { 0, 0, 0 };
                        SecondVertex = new float[3] { 10, 0, 0 };

                        TickVector = new double[3] { 0, -OpenGLAxis.TickSize, 0 };
                        break;
                    }



                case CanvasBorderEdge.FrontTop:
                    {
                        FirstVertex = new float[3] { 10, 0, 10 };
                        SecondVertex = new float[3] { 10, 10, 10 };

                        TickVector = new double[3] { OpenGLAxis.TickSize, 0, 0 };
                        break;
                    }
                case CanvasBorderEdge.RightTop:
                    {
                        FirstVertex = new float[3] { 0, 10, 10 };
                        SecondVertex = new float[3] { 10, 10, 10 };

                        TickVector = new double[3] {0, OpenGLAxis.TickSize, 0 };
                        break;
                    }
                case CanvasBorderEdge.BackTop:
                    {
                        FirstVertex = new float[3] { 0, 0, 10 };
                        SecondVertex = new float[3] { 0, 10, 10 };

                        TickVector = new double[3] { -OpenGLAxis.TickSize, 0, 0 };
                        break;
                    }
                case CanvasBorderEdge.LeftTop:
                    {
                        FirstVertex = new float[3] { 0, 0, 10 };
                        SecondVertex = new float[3] { 10, 0, 10 };

                        TickVector = new double[3] { 0, -OpenGLAxis.TickSize, 0 };
                        break;
                    }


                case CanvasBorderEdge.FrontLeft:
                    {
                        FirstVertex = new float[3] { 10, 0, 0 };
                        SecondVertex = new float[3] { 10, 0, 10 };

                        TickVector = new double[3] { OpenGLAxis.TickSize, 0, 0 };
                        break;
                    }

                case CanvasBorderEdge.FrontRight:
                    {
                        FirstVertex = new float[3] { 10, 10, 0 };
                        SecondVertex = new float[3] { 10, 10, 10 };

                        TickVector = new double[3] { 0, OpenGLAxis.TickSize, 0 };
                        break;
                    }

                case CanvasBorderEdge.BackRight:
                    {
                        FirstVertex = new float[3] { 0, 10, 0 };
                        SecondVertex = new float[3] { 0, 10, 10 };

                        TickVector = new double[3] { -OpenGLAxis.TickSize, 0, 0 };
                        break;
                    }

                case CanvasBorderEdge.BackLeft:
                    {
                        FirstVertex = new float[3] { 0, 0, 0 };
                        SecondVertex = new float[3] { 0, 0, 10 };

                        TickVector = new double[3] { 0, -OpenGLAxis.TickSize, 0 };
                        break;
                    }



                default:
                    throw new InvalidOperationException(string.Format("CanvasBorderEdge {0} not valid for AxisLine Element", Edge));
            }

            FirstTickVertex = new float[] { FirstVertex[0], FirstVertex[1], FirstVertex[2] };
            // Only the tick at FirstVertex is built. For example, FrontGround runs from (10,0,0),
            // so its tick ends at (10.3,0,0).
            SecondTickVertex = new float[] { FirstVertex[0] + (float)TickVector[0], FirstVertex[1] + (float)TickVector[1], FirstVertex[2] + (float)TickVector[2] };
        }

        public CanvasBorderEdge Edge { get; }

        public float[] FirstVertex { get; private set; }

        public float[] SecondVertex { get; private set; }

        public float[] FirstTickVertex { get; private set; }

        public float[] SecondTickVertex { get; private set; }

        public double[] TickVector { get; private set; }

        internal bool EdgeIncluded(CanvasBorderEdge Edges)
        { return CanvasBorderHelper.IsFlagged(Edges, Edge); }

        internal void Vertex(OpenGL openGL)
        {
            openGL.Vertex(FirstVertex);
            openGL.Vertex(SecondVertex);
        }
    }

    internal class AxisLineElementCollection
    {
        List<AxisLineElement> _Elements;


        public AxisLineElementCollection()
        {
            _Elements = new List<AxisLineElement>();
        }


        internal void Add(CanvasBorderEdge Edge)
        {
            _Elements.Add(new AxisLineElement(Edge));
        }

        internal void Remove(CanvasBorderEdge Edge)
        {
            AxisLineElement element = null;
            // Removes every element with the given edge, not just the first, because Add does not
            // stop duplicates. The first pass only looks the element up; each later pass removes
            // the one found before and searches again. If nothing matches, nothing is removed.
            do
            {
                if (element != null)
                    _Elements.Remove(element);
                element = _Elements.FirstOrDefault(x => x.Edge == Edge);
            }
            while (element != null);
        }

        /// <summary>
        /// Yields two vertices per visible edge, so the result can be passed straight to a GL Lines
        /// batch.
        /// </summary>
        internal System.Collections.Generic.IEnumerable<float[]> GetVertices(CanvasBorderEdge VisibleEdges)
        {
            foreach (AxisLineElement element in _Elements)
                if (element.EdgeIncluded(VisibleEdges))
                {
                    yield return element.FirstVertex;
                    yield return element.SecondVertex;
                }
        }

        /// <summary>
        /// Returns the first listed edge that is visible, in the order the edges were added, or
        /// null when none are visible. Callers must handle the null.
        /// </summary>
        internal AxisLineElement GetFirstElement(CanvasBorderEdge VisibleEdges)
        {
            foreach (AxisLineElement element in _Elements)
                if (element.EdgeIncluded(VisibleEdges))
                    return element;
            return null;
        }

        internal List<float[]> GetTickVertices(CanvasBorderEdge VisibleEdge)
        {
            List<float[]> vertices = new List<float[]>();
            foreach (AxisLineElement element in _Elements)
                if (element.EdgeIncluded(VisibleEdge))
                {
                    vertices.Add(element.FirstTickVertex);
                    vertices.Add(element.SecondTickVertex);
                }
            return vertices;
        }
    }

    internal class GridLineElement
    {
        public GridLineElement(AxisOrientation Orientation, CanvasBorderArea Area)
        {
            this.Orientation = Orientation;
            this.Area = Area;
            InitVertices();
        }


        /// <summary>
        /// Each vertex pair is the grid line at the origin end of the face. OpenGLGrid.Render
        /// shifts it along the axis direction, so the coordinate along the axis is always 0 here.
        /// Any pairing of face and orientation without a case throws.
        /// </summary>
        private void InitVertices()
        {
            switch (Area)
            {
                case CanvasBorderArea.Ground:
                    {
                        switch (Orientation)
                        {
                            case AxisOrientation.X: // yz
                                {
                                    FirstVertex = new float[] { 0, 10f, 0 };
                                    SecondVertex = new float[] { 0, 0, 0 };
                                    break;
                                }

                            case AxisOrientation.Y: // xz
                                {
                                    FirstVertex = new float[] { 10f, 0, 0 };
                                    SecondVertex = new float[] { 0, 0, 0 };
                                    break;
                                }

                            default:
                                throw new InvalidOperationException(string.Format("Invalid Orientation for Area ({0}) in GridLine Element", Area));
                        }
                        break;
                    }

                case CanvasBorderArea.Top:
                    {
                        switch (Orientation)
                        {
                            case AxisOrientation.X: // yz
                                {
                                    FirstVertex = new float[] { 0, 10f, 10f };
                                    SecondVertex = new float[] { 0, 0, 10f };
                                    break;
                                }

                            case AxisOrientation.Y: // xz
                                {
                                    FirstVertex = new float[] { 10f, 0, 10f };
                                    SecondVertex = new float[] { 0, 0, 10f };
                                    break;
                                }

                            default:
                                throw new InvalidOperationException(string.Format("Invalid Orientation for Area ({0}) in GridLine Element", Area));
                        }
                        break;
                    }

                case CanvasBorderArea.Left:
                    {
                        switch (Orientation)
                        {
                            case AxisOrientation.X: // yz
                                {
                                    FirstVertex = new float[] { 0, 0, 10f };
                                    SecondVertex = new float[] { 0, 0, 0 };
                                    break;
                                }

                            case AxisOrientation.Z: // zx
                                {
                                    FirstVertex = new float[] { 10f, 0, 0 };
                                    SecondVertex = new float[] { 0, 0, 0 };
                                    break;
                                }

                            default:
                                throw new InvalidOperationException(string.Format("Invalid Orientation for Area ({0}) in GridLine Element", Area));
                        }
                        break;
                    }

                case CanvasBorderArea.Front:
                    {
                        switch (Orientation)
                        {
                            case AxisOrientation.Y: // xz
                                {
                                    FirstVertex = new float[] { 10, 0, 10 };
                                    SecondVertex = new float[] { 10, 0, 0 };
                                    break;
                                }

                            case AxisOrientation.Z: // zx
                                {
                                    FirstVertex = new float[] { 10f, 10, 0 };
                                    SecondVertex = new float[] { 10, 0, 0 };
                                    break;
                                }

                            default:
                                throw new InvalidOperationException(string.Format("Invalid Orientation for Area ({0}) in GridLine Element", Area));
                        }

                        break;
                    }

                case CanvasBorderArea.Right:
                    {
                        switch (Orientation)
                        {
                            case AxisOrientation.X: // yz
                                {
                                    FirstVertex = new float[] { 0, 10, 10f };
                                    SecondVertex = new float[] { 0, 10f, 0 };
                                    break;
                                }

                            case AxisOrientation.Z:
                                {
                                    FirstVertex = new float[] { 10f, 10, 0 };
                                    SecondVertex = new float[] { 0, 10, 0 };
                                    break;
                                }

                            default:
                                throw new InvalidOperationException(string.Format("Invalid Orientation for Area ({0}) in GridLine Element", Area));
                        }
                        break;
                    }

                case CanvasBorderArea.Back:
                    {
                        switch (Orientation)
                        {
                            case AxisOrientation.Y:
                                {
                                    FirstVertex = new float[] { 0, 0, 10 };
                                    SecondVertex = new float[] { 0, 0, 0 };
                                    break;
                                }

                            case AxisOrientation.Z:
                                {
                                    FirstVertex = new float[] { 0, 10f, 0 };
                                    SecondVertex = new float[] { 0, 0, 0 };
                                    break;
                                }

                            default:
                                throw new InvalidOperationException(string.Format("Invalid Orientation for Area ({0}) in GridLine Element", Area));
                        }
                        break;
                    }

                default:
                    throw new InvalidOperationException("Invalid Area at Grid Line Element");
            }
        }



        internal float[] FirstVertex { get; private set; }

        internal float[] SecondVertex { get; private set; }


        public AxisOrientation Orientation { get; }

        public CanvasBorderArea Area { get; }

        internal bool IsAreaVisble(CanvasBorderArea VisibleArea)
        { return CanvasBorderHelper.IsFlagged(VisibleArea, Area); }
    }


    internal class GridLineElementCollection
    {
        List<GridLineElement> _Elements;


        public GridLineElementCollection(AxisOrientation Orientation)
        {
            this.Orientation = Orientation;
            _Elements = new List<GridLineElement>();
        }


        public AxisOrientation Orientation { get; }

        internal void Add(CanvasBorderArea Area)
        {
            _Elements.Add(new GridLineElement(Orientation, Area));
        }

        internal void Remove(CanvasBorderArea Area)
        {
            // Works like AxisLineElementCollection.Remove: every entry for the area is removed,
            // and a missing area is ignored.
            GridLineElement element = null;
            do
            {
                if (element != null)
                    _Elements.Remove(element);
                element = _Elements.FirstOrDefault(x => x.Area == Area);
            }
            while (element != null);
        }

        /// <summary>
        /// Vertices come in pairs for GL Lines. The arrays are returned as they are stored, so
        /// changing one would move that line for every later render.
        /// </summary>
        internal System.Collections.Generic.IEnumerable<float[]> GetVertices(CanvasBorderArea VisibleAreas)
        {
            foreach (GridLineElement element in _Elements)
                if (element.IsAreaVisble(VisibleAreas))
                {
                    yield return element.FirstVertex;
                    yield return element.SecondVertex;
                }
        }
    }

    public abstract class OpenGLGrid : Grid3DBase
    {
        DoubleVector3D _DifferenzVector;
        private protected GridLineElementCollection GridLineElements;
        protected bool NeedResetView { get; set; } = true;
        protected object ResetViewSyncRoot { get; } = new object();

        protected abstract void ResetView();

        SharpGL.SceneGraph.Assets.Material _Material;


        public OpenGLGrid()
        { Material = new SharpGL.SceneGraph.Assets.Material(); }

        /// <summary>
        /// Only marks the step vector as stale; the step is recomputed on the next Render rather
        /// than here.
        /// </summary>
        protected override void OnGridDivisionsChanged()
        {
            base.OnGridDivisionsChanged();
            // The same lock is taken in ResetView, so setting the flag and recomputing the step
            // vector never interleave.
            lock (ResetViewSyncRoot)
            { NeedResetView = true; }
        }

        internal DoubleVector3D DifferenzVector
        {
            get { return _DifferenzVector; }
            private protected set { _DifferenzVector = value; }
        }

        public void Render(OpenGL openGL, CanvasBorderArea VisibleAreas)
        {
            // With one division or fewer there is no inner line to draw, and the loop below would
            // not run; the check also skips the matrix push and the material change.
            if (ShowGrid && (GridDivisions > 1))
            {
                // ResetView must run before the loop because DifferenzVector stays unset until the
                // first reset; NeedResetView starts true for that reason.
                if (NeedResetView)
                    ResetView();

                openGL.MatrixMode(MatrixMode.Modelview);
                openGL.PushMatrix();
                try
                {
                    if (Material != null)
                        Material.Push(openGL);

                    openGL.LineWidth(0.5f);
                    openGL.Enable(OpenGL.GL_LINE_STIPPLE);
                    // Factor 3 with pattern 0x5555 stretches each bit of the alternating pattern
                    // over three pixels, which gives the dotted look of the grid.
                    openGL.LineStipple(3, 0x5555);

                    // Draws GridDivisions-1 inner lines per visible face; the outer box edges
                    // belong to the axis lines. Translate accumulates on the pushed matrix, so
                    // line i sits at i*DifferenzVector. Example: GridDivisions 4 gives steps of
                    // 2.5 and lines at 2.5, 5 and 7.5.
                    for (Int32 i = 1; i < GridDivisions; i++)
                    {
                        openGL.Translate(DifferenzVector);

                        openGL.Begin(BeginMode.Lines);

                        foreach (float[] vertex in GridLineElements.GetVertices(VisibleAreas))
                        { openGL.Vertex(vertex); }

                        openGL.End();
                    }
                    openGL.Disable(OpenGL.GL_LINE_STIPPLE);
                    // Puts the stipple pattern back to solid so that lines drawn after the grid
                    // are not dotted.
                    openGL.LineStipple(1, 0xFFFF);

                    if (Material != null)
                        Material.Pop(openGL);
                }
                finally
                {
                    // Runs on every exit, including after the disable above, so line stippling is
                    // left enabled once Render returns; code after Render must not expect it to be
                    // off.
                    openGL.Enable(OpenGL.GL_LINE_STIPPLE);
                    openGL.PopMatrix();
                }
            }
        }

        public Material Material
        {
            get { return _Material; }
            set
            {
                // OnBeforeMaterialChanged is skipped when there was no previous material, so
                // overrides never see a null old value.
                if (_Material != value)
                {
                    if (_Material != null)
                        OnBeforeMaterialChanged();
                    _Material = value;
                    OnMaterialChanged();
                }
            }
        }

        protected internal virtual void OnBeforeMaterialChanged() { }

        protected internal virtual void OnMaterialChanged()
        {
            // The material's emission carries the grid colour, so the colour shows regardless of
            // lighting; it has to be kept in step whenever either the colour or the material
            // changes.
            if (Material != null)
                Material.Emission = GridColor;
        }

        protected override void OnGridColorChanged()
        {
            base.OnGridColorChanged();
            if (Material != null)
                Material.Emission = GridColor;
        }
    }

    public class OpenGLXGrid : OpenGLGrid
    {
        /// <summary>
        /// An X grid line runs parallel to Y or Z and is moved along X, so it can only lie on faces
        /// that contain the X direction: Ground, Top, Left and Right.
        /// </summary>
        public OpenGLXGrid()
        {
            GridLineElements = new GridLineElementCollection(AxisOrientation.X);
            GridLineElements.Add(CanvasBorderArea.Ground);
            GridLineElements.Add(CanvasBorderArea.Top);
            GridLineElements.Add(CanvasBorderArea.Left);
            GridLineElements.Add(CanvasBorderArea.Right);
        }

        protected override void ResetView()
        {
            lock (ResetViewSyncRoot)
            {
                // The box spans 0 to 10 in each direction, so one step is 10 divided by the
                // division count, for example 10 / 5 = 2. Render only calls this when
                // GridDivisions is above 1, so the division never sees zero from that path.
                Double differenz = 10f / GridDivisions;
                DifferenzVector = new DoubleVector3D(differenz, 0.0, 0.0);
            }
        }
    }

    public class OpenGLYGrid : OpenGLGrid
    {
        /// <summary>
        /// Y lines lie on the faces that contain the Y direction: Ground, Top, Front and Back.
        /// </summary>
        public OpenGLYGrid()
        {
            GridLineElements = new GridLineElementCollection(AxisOrientation.Y);
            GridLineElements.Add(CanvasBorderArea.Ground);
            GridLineElements.Add(CanvasBorderArea.Top);
            GridLineElements.Add(CanvasBorderArea.Front);
            GridLineElements.Add(CanvasBorderArea.Back);
        }

        protected override void ResetView()
        {
            lock (ResetViewSyncRoot)
            {
                Double differenz = 10f / GridDivisions;
                DifferenzVector = new DoubleVector3D(0.0, differenz, 0.0);
            }
        }
    }

    public class OpenGLZGrid : OpenGLGrid
    {
        /// <summary>
        /// Z lines lie on the vertical faces that contain Z: Left, Right, Front and Back; they
        /// never lie on Ground or Top.
        /// </summary>
        public OpenGLZGrid()
        {
            GridLineElements = new GridLineElementCollection(AxisOrientation.Z);
            GridLineElements.Add(CanvasBorderArea.Left);
            GridLineElements.Add(CanvasBorderArea.Right);
            GridLineElements.Add(CanvasBorderArea.Front);
            GridLineElements.Add(CanvasBorderArea.Back);
        }


        protected override void ResetView()
        {
            lock (ResetViewSyncRoot)
            {
                Double differenz = 10f / GridDivisions;
                DifferenzVector = new DoubleVector3D(0.0, 0.0, differenz);
            }
        }
    }
    #endregion Old

    internal class InsideViewArgs
        : EventArgs
    {
        /// <summary>
        /// Defaults to true, so a handler that does nothing leaves the position counted as inside
        /// the view.
        /// </summary>
        internal Boolean InsideView { get; set; } = true;

        internal InsideViewArgs(Double xPosition, Double yPosition, Double zPosition)
        {
            XPosition = xPosition;
            YPosition = yPosition;
            ZPosition = zPosition;
        }


        internal Double XPosition { get; private set; }

        internal Double YPosition { get; private set; }

        internal Double ZPosition { get; private set; }
    }
}
