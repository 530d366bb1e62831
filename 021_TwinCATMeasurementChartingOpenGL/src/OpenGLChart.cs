using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using SharpGL;
using SharpGL.Enumerations;
using SharpGL.SceneGraph.Core;
using TwinCAT.Measurement.Charting.Open_GL.Button;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>Makes the OpenGL 3D charts for the chart control of the charting base.</summary>
    public class OpenGLChartFactory : IChartFactory
    {
        public UserControl CreateChart()
        {
            return new OpenGLChart();
        }
    }

    /// <summary>
    /// A 3D chart drawn with OpenGL: the box of the axes with its grids and labels, the graphs and
    /// the markers inside it, seen through a camera that the mouse and keys move (orbit, pan,
    /// zoom) and that can run through recorded positions with the overlay buttons.
    /// </summary>
    public class OpenGLChart : UserControl, I3DChart, I3DCanvas
    {
        /// <summary>Pixels within which a click picks a point of a graph.</summary>
        private const int PickRadius = 5;

        private readonly OpenGLControl openGLControl;
        private readonly AxisContainer axisContainer;
        private readonly GraphContainer graphContainer;
        private readonly MarkerContainer markerContainer;
        private readonly CenterPoint centerPoint;
        private readonly ChartCamera camera;
        private readonly AnimatingCamera movingCamera;
        private readonly Timer animationTimer;
        private readonly ButtonCollection buttons;
        private readonly PlayButton playButton = new PlayButton();
        private readonly PauseButton pauseButton = new PauseButton();
        private readonly ResetButton resetButton = new ResetButton();
        private readonly ClearButton clearButton = new ClearButton();
        private readonly ToolTip toolTip = new ToolTip();
        private Color backgroundColor = Color.White;
        private Point dragStart;

        public OpenGLChart()
        {
            openGLControl = new OpenGLControl { Dock = DockStyle.Fill, AllowDrop = true };
            Controls.Add(openGLControl);
            OpenGL gl = openGLControl.OpenGL;
            // The features are checked against this control's context before the flag is read.
            PossibleFeatureHandler.Instance.Check(gl);
            CanUseFullFunctions = PossibleFeatureHandler.Instance.UseFullOpenGLFeatures;

            axisContainer = new AxisContainer { LabelGL = gl };
            graphContainer = new GraphContainer();
            markerContainer = new MarkerContainer();
            // Graphs and markers are children of the axis container, so they render inside its
            // object space.
            axisContainer.AddChild(graphContainer);
            axisContainer.AddChild(markerContainer);
            centerPoint = new CenterPoint();

            camera = new ChartCamera { UpVector = new DoubleVector3D(0, 0, 1) };
            movingCamera = new AnimatingCamera(camera)
            {
                DefaultCenterEyeVector = new DoubleVector3D(45, -38, 30),
                DefaultOriginCenterVector = new DoubleVector3D(0, 0, 0),
                DefaultUpVector = camera.UpVector
            };
            // This applies the default vectors just set, so the eye starts 45, -38, 30 from the
            // centre.
            movingCamera.ResetVectors();
            // 40 ms gives 25 frames per second.
            animationTimer = new Timer { Interval = 40 };
            animationTimer.Tick += (s, e) => { movingCamera.AnimationTick(); openGLControl.Invalidate(); };
            // The timer runs only while the camera is animating.
            camera.IsAnimatingChanged += (s, e) => animationTimer.Enabled = camera.IsAnimating;

            buttons = new ButtonCollection();
            buttons.Add(playButton);
            buttons.Add(pauseButton);
            buttons.Add(resetButton);
            buttons.Add(clearButton);
            playButton.Clicked += (s, e) => movingCamera.StartAnimation();
            pauseButton.Clicked += (s, e) => movingCamera.StopAnimation();
            resetButton.Clicked += (s, e) => movingCamera.ResetVectors();
            clearButton.Clicked += (s, e) => { movingCamera.StopAnimation(); movingCamera.ClearAnimation(); };

            openGLControl.OpenGLDraw += (s, e) => Render();
            openGLControl.MouseDown += OpenGLControl_MouseDown;
            openGLControl.MouseMove += OpenGLControl_MouseMove;
            openGLControl.MouseUp += (s, e) => movingCamera.MouseUp();
            openGLControl.MouseWheel += OpenGLControl_MouseWheel;
            openGLControl.MouseClick += OpenGLControl_MouseClick;
            openGLControl.KeyDown += OpenGLControl_KeyDown;
            openGLControl.DragOver += (s, e) => DragOverCanvas?.Invoke(this, new HandledDragDropEventArgs(e));
            openGLControl.DragDrop += (s, e) => DragDropCanvas?.Invoke(this, new HandledDragDropEventArgs(e));
        }

        #region I3DChart

        public I3DCanvas Canvas
        {
            get { return this; }
        }

        public bool EnableClick { get; set; } = true;

        public bool EnableToolTip { get; set; } = true;

        public CameraMoveMode CameraMode { get; set; } = CameraMoveMode.Default;

        /// <summary>How long the values of a clicked point are shown.</summary>
        public TimeSpan ValueDisplayDuration { get; set; } = TimeSpan.FromSeconds(5);

        /// <summary>True when the context offers the buffered series (vertex buffer objects).</summary>
        public bool CanUseFullFunctions { get; set; }

        #endregion

        #region I3DCanvas

        public ReadOnlyCollection<I3DAxis> Axes
        {
            get { return axisContainer.Axes; }
        }

        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                openGLControl.Invalidate();
            }
        }

        /// <summary>When set, the camera turns to a clicked point.</summary>
        public bool HighlightSelectedPoint { get; set; }

        public event EventHandler<MouseEventArgs> MouseClicked;
        public event EventHandler<GraphClickedEventArgs> GraphClicked;
        public event EventHandler<HandledDragDropEventArgs> DragOverCanvas;
        public event EventHandler<HandledDragDropEventArgs> DragDropCanvas;
        public event EventHandler<ContextMenuEventArgs> AddItemsToContextMenu;

        /// <summary>An axis of the orientation X = 1, Y = 2 or Z = 3, with its grid.</summary>
        public I3DAxis CreateAxis(int Orientation)
        {
            return axisContainer.AddAxis((AxisOrientation)Orientation).Axis;
        }

        public void RemoveAxis(I3DAxis Axis)
        {
            axisContainer.RemoveAxis(Axis);
        }

        public void AddGraph(I3DGraph Graph, I3DAxis XAxis, I3DAxis YAxis, I3DAxis ZAxis)
        {
            // A graph that is already shown is ignored, so DataChanged is never subscribed twice.
            if (graphContainer.Contains(Graph))
                return;
            Graph.XAxis = XAxis;
            Graph.YAxis = YAxis;
            Graph.ZAxis = ZAxis;
            graphContainer.Add(Graph);
            markerContainer.BindGraph(Graph);
            Graph.DataChanged += Graph_DataChanged;
            openGLControl.Invalidate();
        }

        public void RemoveGraph(I3DGraph Graph)
        {
            if (!graphContainer.Contains(Graph))
                return;
            Graph.DataChanged -= Graph_DataChanged;
            markerContainer.UnBindGraph(Graph);
            graphContainer.Remove(Graph);
            Graph.XAxis = null;
            Graph.YAxis = null;
            Graph.ZAxis = null;
            openGLControl.Invalidate();
        }

        public void AddMarker(IReferenceMarker marker)
        {
            MarkerElement element = markerContainer.AddMarker(marker);
            if (element != null)
            {
                // A new marker is bound to every graph already shown. Graphs added later are bound
                // in AddGraph.
                foreach (I3DGraph graph in graphContainer.Graphs)
                    markerContainer.BindGraph(graph, element);
            }
            openGLControl.Invalidate();
        }

        public void RemoveMarker(IReferenceMarker marker)
        {
            markerContainer.RemoveMarker(marker);
            openGLControl.Invalidate();
        }

        #endregion

        private void Graph_DataChanged(object sender, EventArgs e)
        {
            openGLControl.Invalidate();
        }

        #region Rendering

        /// <summary>Draws a frame now.</summary>
        public void Render()
        {
            OpenGL gl = openGLControl.OpenGL;
            // A floor of one pixel keeps a collapsed control from giving an empty viewport or a
            // division by zero in the aspect ratio.
            int width = Math.Max(1, openGLControl.Width), height = Math.Max(1, openGLControl.Height);
            gl.Viewport(0, 0, width, height);
            gl.ClearColor(backgroundColor.R / 255f, backgroundColor.G / 255f, backgroundColor.B / 255f, 1f);
            gl.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);

            // For example, 800 by 600 pixels give an aspect ratio of 1.333.
            camera.AspectRatio = (double)width / height;
            gl.MatrixMode(MatrixMode.Projection);
            gl.LoadIdentity();
            gl.Perspective(camera.FieldOfView, camera.AspectRatio, camera.Near, camera.Far);
            gl.MatrixMode(MatrixMode.Modelview);
            gl.LoadIdentity();
            DoubleVector3D eye = camera.Eye, center = camera.OriginCenterVector, up = camera.UpVector;
            gl.LookAt(eye.X, eye.Y, eye.Z, center.X, center.Y, center.Z, up.X, up.Y, up.Z);

            axisContainer.SetVisibleAxisLines(VisibleAreas(eye));
            foreach (I3DGraph graph in graphContainer.Graphs)
                graph.SetValues(true);

            // Depth testing applies only to the 3D scene. The buttons are drawn after it is
            // switched off, so they stay above the scene.
            gl.Enable(OpenGL.GL_DEPTH_TEST);
            RenderElement(gl, axisContainer);
            centerPoint.Center = new SharpGL.SceneGraph.Vertex((float)center.X, (float)center.Y, (float)center.Z);
            RenderElement(gl, centerPoint);
            gl.Disable(OpenGL.GL_DEPTH_TEST);

            RenderButtons(gl, width, height);
        }

        /// <summary>
        /// The faces of the box that lie behind its middle as seen from the eye: there the grids
        /// are drawn, and the labels go to the edges in front.
        /// </summary>
        internal static CanvasBorderArea VisibleAreas(DoubleVector3D eye)
        {
            // The box spans -10..10 in the world; its middle is the origin.
            return (eye.Z >= 0 ? CanvasBorderArea.Ground : CanvasBorderArea.Top)
                 | (eye.X >= 0 ? CanvasBorderArea.Back : CanvasBorderArea.Front)
                 | (eye.Y >= 0 ? CanvasBorderArea.Left : CanvasBorderArea.Right);
        }

        /// <summary>An element in its object space and material, then its children.</summary>
        private static void RenderElement(OpenGL gl, SceneElement element)
        {
            if (!element.IsEnabled)
                return;
            var objectSpace = element as IHasObjectSpace;
            var material = (element as IHasMaterial)?.Material;
            objectSpace?.PushObjectSpace(gl);
            material?.Push(gl);
            (element as IRenderable)?.Render(gl, RenderMode.Render);
            // Iterating over a copy means a child list that changes during rendering does not
            // break the loop.
            foreach (SceneElement child in element.Children.ToList())
                RenderElement(gl, child);
            // Material and object space are popped in the reverse order of pushing.
            material?.Pop(gl);
            objectSpace?.PopObjectSpace(gl);
        }

        /// <summary>The camera buttons in the top left corner, in window pixels.</summary>
        private void RenderButtons(OpenGL gl, int width, int height)
        {
            int x = 5;
            foreach (Button.Button button in buttons.Buttons)
            {
                button.XPosition = x;
                // OpenGL window y counts up from the bottom, so height - 5 lies near the top edge.
                button.YPosition = height - 5;
                x += button.Width + 5;
            }
            // Playing needs at least two recorded positions.
            playButton.Enabled = !camera.IsAnimating && movingCamera.AnimationPointCount > 1;
            pauseButton.Enabled = camera.IsAnimating;
            resetButton.Enabled = !movingCamera.IsResetPosition;
            clearButton.Enabled = movingCamera.AnimationPointCount > 0;

            // Buttons are laid out in window pixels, so a 2D projection is pushed for them. Both
            // matrices are restored afterwards for picking.
            gl.MatrixMode(MatrixMode.Projection);
            gl.PushMatrix();
            gl.LoadIdentity();
            gl.Ortho2D(0, width, 0, height);
            gl.MatrixMode(MatrixMode.Modelview);
            gl.PushMatrix();
            gl.LoadIdentity();
            buttons.Render(gl);
            gl.PopMatrix();
            gl.MatrixMode(MatrixMode.Projection);
            gl.PopMatrix();
            gl.MatrixMode(MatrixMode.Modelview);
        }

        #endregion

        #region Mouse and keys

        /// <summary>
        /// Control swaps the default between panning and orbiting.
        /// </summary>
        private bool UsePen(Keys modifiers)
        {
            bool pan = (CameraMode & CameraMoveMode.DefaultPanning) == CameraMoveMode.DefaultPanning;
            if ((modifiers & Keys.Control) == Keys.Control)
                pan = !pan;
            return pan;
        }

        private bool CanMove(bool pen)
        {
            return (CameraMode & (pen ? CameraMoveMode.Panning : CameraMoveMode.Orbit)) != 0;
        }

        private void OpenGLControl_MouseDown(object sender, MouseEventArgs e)
        {
            dragStart = e.Location;
            movingCamera.MouseDown(e.X, e.Y);
        }

        private void OpenGLControl_MouseMove(object sender, MouseEventArgs e)
        {
            bool pen = UsePen(ModifierKeys);
            if (e.Button == MouseButtons.Left && CanMove(pen))
            {
                movingCamera.MouseMove(e.X, e.Y, pen);
                centerPoint.SetRenderCenterPoint();
                openGLControl.Invalidate();
            }
        }

        private void OpenGLControl_MouseWheel(object sender, MouseEventArgs e)
        {
            bool pen = UsePen(ModifierKeys);
            if (CanMove(pen))
            {
                movingCamera.MouseWheel(e.Delta, pen);
                openGLControl.Invalidate();
            }
        }

        private void OpenGLControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Space records the camera position even when moving is switched off.
            if (e.KeyCode == Keys.Space)
                movingCamera.AddCurrentPositionToAnimation();
            else if (CanMove(UsePen(e.Modifiers)))
                movingCamera.KeyDown(e.KeyCode, UsePen(e.Modifiers));
            openGLControl.Invalidate();
        }

        private void OpenGLControl_MouseClick(object sender, MouseEventArgs e)
        {
            // A drag that moved the camera is no click.
            if (Math.Abs(e.X - dragStart.X) > PickRadius || Math.Abs(e.Y - dragStart.Y) > PickRadius)
                return;
            // Buttons take the click first. Their y is flipped because they use OpenGL window
            // coordinates.
            if (buttons.MouseClick(e.X, openGLControl.Height - e.Y))
            {
                openGLControl.Invalidate();
                return;
            }
            OnMouseClick(e);
            MouseClicked?.Invoke(this, e);
            // With clicks disabled, a left click ends after the mouse events. A right click still
            // opens the context menu.
            if (!EnableClick && e.Button == MouseButtons.Left)
                return;

            I3DGraph graph;
            int index;
            bool picked = PickPoint(e.Location, out graph, out index);
            if (e.Button == MouseButtons.Right)
            {
                // A right click opens the menu even without a picked point, and the time is then
                // 0.
                ShowContextMenu(e.Location, picked ? graph : null, index);
                return;
            }
            if (!picked)
                return;
            // The picked graph came from these elements, so one always matches.
            GraphElement element = graphContainer.Children.OfType<GraphElement>().First(g => g.Graph == graph);
            element.OnMouseClick(e);
            GraphClicked?.Invoke(this, new GraphClickedEventArgs(graph, index, e.X, e.Y));
            if (HighlightSelectedPoint)
            {
                Point3DF point = element.GetPoint(index).Value;
                // Maps the stored coordinates into the world box of -10..10. For example, 0
                // becomes -10, 5000 becomes 0 and 10000 becomes 10.
                movingCamera.HighlightPoint(point.X / 500.0 - 10, point.Y / 500.0 - 10, point.Z / 500.0 - 10);
                openGLControl.Invalidate();
            }
            if (EnableToolTip)
            {
                object x, y, z;
                long time;
                graph.GetValue(index, out x, out y, out z, out time);
                // The tip is offset by the pick radius so it doesn't cover the point.
                toolTip.Show(string.Format(CultureInfo.CurrentCulture, "x: {0}\ny: {1}\nz: {2}", x, y, z), openGLControl,
                    e.X + PickRadius, e.Y + PickRadius, (int)ValueDisplayDuration.TotalMilliseconds);
            }
        }

        /// <summary>
        /// The point of a graph nearest to a window position within the pick radius, found by
        /// projecting the points of the series with the matrices of the last frame.
        /// </summary>
        public bool PickPoint(Point location, out I3DGraph graph, out int index)
        {
            graph = null;
            index = -1;
            OpenGL gl = openGLControl.OpenGL;
            // The modelview of the graphs is the camera view of the last frame with the object
            // spaces of the axis and graph containers on top. It is read and then popped, so the
            // camera matrix stays as it was.
            gl.PushMatrix();
            axisContainer.PushObjectSpace(gl);
            graphContainer.PushObjectSpace(gl);
            double[] modelView = gl.GetMatrix(MatrixMode.Modelview);
            graphContainer.PopObjectSpace(gl);
            axisContainer.PopObjectSpace(gl);
            gl.PopMatrix();
            // The projection is still the perspective of the last frame, because RenderButtons
            // restores it after drawing the buttons.
            double[] projection = gl.GetMatrix(MatrixMode.Projection);
            int[] viewport = gl.GetViewPort();

            // Squared distances avoid a square root: a radius of 5 pixels allows 25.
            double best = PickRadius * PickRadius;
            foreach (GraphElement element in graphContainer.Children.OfType<GraphElement>().Where(g => g.Graph.Visible))
            {
                Point3DF? point;
                // Points are read until GetPoint returns no value.
                for (int i = 0; (point = element.GetPoint(i)).HasValue; i++)
                {
                    double[] window = gl.Project(point.Value.ToArray().ToDouble(), modelView, projection, viewport);
                    // Window coordinates from Project count y up from the bottom and the mouse
                    // counts down from the top, so the mouse y is flipped by the viewport height.
                    double dx = window[0] - location.X, dy = window[1] - (viewport[3] - location.Y);
                    // A nearer point replaces the best so far. On a tie, the later point wins.
                    if (dx * dx + dy * dy <= best)
                    {
                        best = dx * dx + dy * dy;
                        graph = element.Graph;
                        index = i;
                    }
                }
            }
            return graph != null;
        }

        private void ShowContextMenu(Point location, I3DGraph graph, int index)
        {
            long time = 0;
            if (graph != null)
            {
                object x, y, z;
                graph.GetValue(index, out x, out y, out z, out time);
            }
            var args = new ContextMenuEventArgs(time);
            AddItemsToContextMenu?.Invoke(this, args);
            // Without items from a handler, no menu is shown.
            if (args.MenuContextItems == null || args.MenuContextItems.Count == 0)
                return;
            ContextMenuStrip menu = ContextMenuHelper.CreateMenuStrip();
            menu.Items.AddRange(ContextMenuHelper.BuildContextMenu(args.MenuContextItems).ToArray());
            menu.Show(openGLControl, location);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer goes first, so no tick reaches a disposed camera.
                animationTimer.Dispose();
                movingCamera.Dispose();
                centerPoint.Dispose();
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
