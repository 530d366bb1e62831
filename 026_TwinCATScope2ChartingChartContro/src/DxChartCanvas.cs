/*
 * Draws a chart control with Direct3D. The canvas holds its drawables: series, grids, sub-grids,
 * cursor lines, cursor markers, three optional rectangles and a background picture. Each paint
 * clears the target and renders them in a fixed order with the Z buffer off, so list order is also
 * stacking order, and the Send/Bring methods only reorder lists. The device is built in InitD3D,
 * which tries each adapter in turn. Later paints check the device's cooperative level, and the
 * lost-flag and recovery path rebuild the device when it fails. Creation and recovery run under
 * lock(this), and the cursor-line list is guarded by cursorsLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.Drawing;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.ComponentModel;
using TwinCAT.Scope2.Charting.ChartControlLib_DX.Properties;
using TwinCAT.Scope2.Charting.ChartingBase;
using Cursor = TwinCAT.Scope2.Charting.ChartingBase.Cursor;


namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    public partial class DxChartCanvas : ChartCanvasBase
    {
        #region Members

        /// <summary>
        /// Selection frame, created lazily by SetSelectionRectangle only while a device exists, and
        /// disposed and nulled when an empty rectangle is passed.
        /// </summary>
        private SelectionRect selectionRectangle = null;

        /// <summary>
        /// Zoom drag frame with the same create-on-demand and dispose-on-empty lifecycle, driven by
        /// SetZoom.
        /// </summary>
        private ZoomRect zoomRect = null;
        /// <summary>
        /// Overview rectangle, set through SetRectangleInternal and read back by
        /// GetOverviewRectangle; assigning the field directly there does not raise
        /// RectangleChanged.
        /// </summary>
        private ZoomRect rectangle = null;
        /// <summary>
        /// Rendered first in every frame, so it lies beneath all other drawables.
        /// </summary>
        private PictureViewer backgroundPictureViewer = null;
        /// <summary>
        /// Draw order: later entries are rendered over earlier ones, and SelectSeries searches from
        /// the end so the topmost series wins a hit test.
        /// </summary>
        private List<SeriesBase> series = new List<SeriesBase>();
        private List<Grid> grids = new List<Grid>();
        private List<SubGrid> subGrids = new List<SubGrid>();
        /// <summary>
        /// Assigned in the constructor; every access in this class that iterates or modifies it is
        /// wrapped in lock (cursorsLock).
        /// </summary>
        private List<CursorLine> cursors = null;
        /// <summary>
        /// Cursor-point loops iterate a ToArray copy, so the list may change during a loop without
        /// breaking enumeration.
        /// </summary>
        private List<ChartingCursorPoint> cursorPoints = new List<ChartingCursorPoint>();

        /// <summary>
        /// Cached Font.Height in pixels, refreshed on construction and on every font change.
        /// </summary>
        internal int fontHeight = 0;

        /// <summary>
        /// Null until InitD3D succeeds, and set back to null whenever creation, resize or
        /// visibility handling fails, so the next Render goes through AttemptRecovery.
        /// </summary>
        private Device device = null;
        private PresentParameters presentParams = null;
        private int deviceCounter = 0;
        /// <summary>
        /// Re-entrancy guard: a Render call arriving while one is in progress returns immediately;
        /// cleared in Render's finally block.
        /// </summary>
        private bool isRendering = false;
        /// <summary>
        /// Set by the DeviceLost event or a DeviceLostException during Render, and recomputed by
        /// device_DeviceReset; while true, Render attempts recovery before drawing.
        /// </summary>
        private bool deviceLost = false;
        /// <summary>
        /// Index into Screen.AllScreens recorded at the last InitD3D; a different current index on
        /// layout or form move triggers a device rebuild.
        /// </summary>
        private int activeScreen = 0;

        #endregion

        #region Constructor
        /// <summary>
        /// Device creation happens here only for a visible control; a hidden one gets its device
        /// later, when Render finds it null and AttemptRecovery calls InitD3D.
        /// </summary>
        internal DxChartCanvas(Chart parent)
            : base(parent)
        {
            cursors = new List<CursorLine>();
            cursorPoints = new List<ChartingCursorPoint>();

            // Must run before InitD3D, because both the Device constructor and device.Reset take
            // presentParams.
            SetPresentParameter();

            if (this.Visible)
            {
                this.InitD3D();
            }

            // Created after InitD3D, so the null check in ResetSubDraws skips the viewer during
            // the first device creation.
            this.backgroundPictureViewer = new PictureViewer(this) { Picture = this.ChartBackgroundImage };

            this.refreshFontHeight();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Tears down every drawable before the device they draw with, then disposes the device
        /// last. Of the lists, only cursorPoints is cleared; the other lists keep their
        /// now-disposed entries.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            // Cursor lines are disposed under the same lock that Render and the cursor methods
            // use.
            lock (cursorsLock)
            {
                if (cursors != null)
                {
                    foreach (CursorLine line in cursors)
                    {
                        line.Dispose();
                    }
                }
            }

            if (cursorPoints != null)
            {
                foreach (var cursorPoint in cursorPoints.ToArray())
                {
                    cursorPoint.Dispose();
                }
                cursorPoints.Clear();
            }
            if (grids != null)
            {
                foreach (Grid grid in grids)
                {
                    grid.Dispose();
                }
            }
            if (subGrids != null)
            {
                foreach (SubGrid subGrid in subGrids)
                {
                    subGrid.Dispose();
                }
            }
            if (series != null)
            {
                foreach (SeriesBase line in series)
                {
                    line.Dispose();
                }
            }
            if (this.zoomRect != null)
            {
                this.zoomRect.Dispose();
            }
            this.selectionRectangle?.Dispose();

            // Disposed after all drawables so none of them outlives its device.
            if (device != null)
                device.Dispose();
        }

        /// <summary>
        /// The setter compares references and raises RectangleChanged only when a different object
        /// is assigned; assigning the same instance again does nothing.
        /// </summary>
        public ZoomRect Rectangle
        {
            get { return this.rectangle; }
            set
            {
                if (this.rectangle != value)
                {
                    this.rectangle = value;
                    this.OnRectangleChanged();
                }
            }
        }

        public event EventHandler RectangleChanged;

        protected internal virtual void OnRectangleChanged()
        {
            if (this.RectangleChanged != null)
            {
                this.RectangleChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Chart Overridings

        protected override void OnChartBackgroundImageChanged()
        {
            base.OnChartBackgroundImageChanged();
            if (backgroundPictureViewer != null)
            {
                this.backgroundPictureViewer.Picture = this.ChartBackgroundImage;
            }
        }

        /// <summary>
        /// Renders only while the control is enabled. Any exception from Render or base painting is
        /// swallowed so it cannot escape the paint message.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (this.Enabled)
                {
                    Render();
                    base.OnPaint(e);
                }
            }
            catch (Exception ex)
            {
                // Exceptions in the draw loop should not be raised at top-level.
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        /// <summary>
        /// Pushes the new canvas rectangle to every drawable that depends on it; grids and
        /// sub-grids get no argument and resize themselves.
        /// </summary>
        protected override void OnCanvasRectChanged()
        {
            base.OnCanvasRectChanged();

            foreach (SeriesBase series in this.series)
            {
                series.Resize(this.CanvasRect);
            }
            foreach (Grid grid in this.grids)
            {
                grid.Resize();
            }
            foreach (SubGrid subgrid in this.subGrids)
            {
                subgrid.Resize();
            }
            foreach (var cursorPoint in cursorPoints.ToArray())
            {
                cursorPoint.Resize(CanvasRect);
            }
        }

        /// <summary>
        /// Appending puts the new series at the end of the draw list, so it is rendered last and
        /// appears on top.
        /// </summary>
        public override ISeries AddSeries(SeriesTypes type)
        {
            SeriesBase line = this.CreateSeries(type);

            series.Add(line);
            this.Invalidate();

            return line;
        }

        /// <summary>
        /// Inserting at index 0 makes the new series render first, beneath all existing ones.
        /// </summary>
        public override ISeries InsertSeries(SeriesTypes type)
        {
            SeriesBase line = this.CreateSeries(type);
            series.Insert(0, line);
            this.Invalidate();
            return line;
        }

        /// <summary>
        /// Maps the series type to its concrete class, each bound to this canvas; a SeriesTypes
        /// value without a case returns null.
        /// </summary>
        private SeriesBase CreateSeries(SeriesTypes type)
        {
            SeriesBase line = null;
            switch (type)
            {
                case SeriesTypes.Line:
                    line = new LineSeries(this);
                    break;

                case SeriesTypes.Bar:
                    line = new BarSeries_Vertical(this);
                    break;

                case SeriesTypes.Bar_Horizontal:
                    line = new BarSeries_Horizontal(this);
                    break;

                case SeriesTypes.Stair:
                    line = new StairLineSeries(this);
                    break;

                case SeriesTypes.Gantt:
                    line = new GanttSeries(this);
                    break;

                case SeriesTypes.ExtendedLine:
                    line = new ExtendedLineSeries(this);
                    break;

                case SeriesTypes.RoundShape:
                    line = new RoundShapeSeries(this);
                    break;

                case SeriesTypes.InteractionShape:
                    line = new InteractionShapeSeries(this);
                    break;

                case SeriesTypes.MarksOnly:
                    line = new PointSeries(this);
                    break;

                case SeriesTypes.Stair_YBased:
                    line = new StairLineSeries_YBased(this);
                    break;
            }

            return line;
        }

        /// <summary>
        /// Removes the series only if it is a SeriesBase already in the list, without disposing it;
        /// the canvas is invalidated in either case.
        /// </summary>
        public override void RemoveSeries(ISeries series)
        {
            SeriesBase line = series as SeriesBase;
            if (line != null && this.series.Contains(line))
            {
                this.series.Remove(line);
            }

            this.Invalidate();
        }

        /// <summary>
        /// New grids are appended and therefore rendered after earlier grids.
        /// </summary>
        public override IGrid AddGrid(Axis axis)
        {
            Grid grid = new Grid(axis, this);
            grids.Add(grid);

            this.Invalidate();

            return grid;
        }

        /// <summary>
        /// Clears the grid's ParentCanvas before removing it and returns whether it was in the
        /// list; no repaint is requested here.
        /// </summary>
        public override bool RemoveGrid(IGrid grid)
        {
            (grid as Grid).ParentCanvas = null;
            return grids.Remove(grid as Grid);
        }

        public override ISubGrid AddSubGrid(Axis axis)
        {
            SubGrid subgrid = new SubGrid(axis, this);
            subGrids.Add(subgrid);

            this.Invalidate();

            return subgrid;
        }

        /// <summary>
        /// Mirrors RemoveGrid for sub-grids: detaches the parent canvas, then reports whether the
        /// list held it.
        /// </summary>
        public override bool RemoveSubGrid(ISubGrid grid)
        {
            (grid as SubGrid).ParentCanvas = null;
            return subGrids.Remove(grid as SubGrid);
        }

        /// <summary>
        /// Converts pixel offsets into the 10000-unit world span set up by SetMatrices. Example: x
        /// = 50 on a 500-pixel-wide canvas gives xpan = 50 * 10000 / 500 = 1000. Y is negated
        /// because screen y grows downward while the world's up vector is +Y.
        /// </summary>
        protected override void SetPanning(int x, int y, bool redraw)
        {
            float xpan = x * 10000f / this.CanvasRect.Width;
            float ypan = -y * 10000f / this.CanvasRect.Height;

            foreach (SeriesBase line in series)
            {
                line.XPanning = xpan;
                line.YPanning = ypan;
            }

            if (redraw)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// A rectangle with both width and height zero removes the zoom frame. Any other size
        /// updates or lazily creates it, but only while a device exists. No repaint is requested
        /// here.
        /// </summary>
        protected override void SetZoom(Rectangle rect)
        {
            if (rect.Width == 0 && rect.Height == 0)
            {
                if (this.zoomRect != null)
                {
                    this.zoomRect.Dispose();
                    this.zoomRect = null;
                }
            }
            else
            {
                if (this.device != null)
                {
                    if (this.zoomRect == null)
                    {
                        this.zoomRect = new ZoomRect(this);
                    }

                    this.zoomRect.ZoomRectangle = rect;

                }
            }
        }

        /// <summary>
        /// Same lifecycle as SetZoom, applied to the selection frame.
        /// </summary>
        protected override void SetSelectionRectangle(Rectangle rect)
        {
            if (rect.Width == 0 && rect.Height == 0)
            {
                if (this.selectionRectangle != null)
                {
                    selectionRectangle.Dispose();
                    selectionRectangle = null;
                }
            }
            else
            {
                if (this.device != null)
                {
                    if (this.selectionRectangle == null)
                    {
                        this.selectionRectangle = new SelectionRect(this);
                    }

                    selectionRectangle.Rectangle = rect;

                }
            }
        }

        /// <summary>
        /// Ignored in any mouse mode other than None or one of the zoom modes, unless force is set.
        /// Forced rectangles are drawn orange and others blue, both with alpha 100 out of 255.
        /// </summary>
        protected override void SetRectangleInternal(Rectangle rect, bool force = false)
        {
            if (MouseMode != MouseMode.None
                && MouseMode != MouseMode.Zoom
                && MouseMode != MouseMode.ZoomHorizontalOnly
                && MouseMode != MouseMode.ZoomVerticalOnly
                && !force)
            {
                return;
            }

            // Only width and height both zero clears the rectangle; a zero width with a nonzero
            // height still goes through the widening branch below.
            if (rect.Width == 0 && rect.Height == 0)
            {
                if (this.rectangle != null)
                {
                    this.rectangle.Dispose();
                    this.rectangle = null;
                }
            }
            else
            {
                // Keeps the frame visible when the drag is narrow: a width of 2 becomes 5, and a
                // height of 0 stays 0.
                if (rect.Width < 5)
                {
                    rect = new Rectangle(rect.X, rect.Y, 5, rect.Height);
                }
                if (this.device != null)
                {
                    if (this.rectangle == null)
                    {
                        this.rectangle = new ZoomRect(this);
                    }

                    this.rectangle.ZoomRectangle = rect;

                    if (force)
                    {
                        this.rectangle.Color = Color.FromArgb(100, Color.Orange);
                    }
                    else
                    {
                        this.rectangle.Color = Color.FromArgb(100, Color.Blue);
                    }

                }
            }
            // Invalidates even when no device exists and nothing was created.
            this.Invalidate();
        }



        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.refreshFontHeight();
        }

        /// <summary>
        /// Skips the update when Font is null, keeping the previous height.
        /// </summary>
        private void refreshFontHeight()
        {
            if (this.Font != null)
            {
                this.fontHeight = this.Font.Height;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Takes an existing line from base.GetCursorLine and re-initialises it for this canvas and
        /// cursor; only when none is returned is a new CursorLine built. The line is appended, so
        /// it draws above earlier cursors.
        /// </summary>
        public override TwinCAT.Scope2.Charting.ChartingBase.CursorLine AddCursor(Cursor cursor)
        {
            CursorLine line = null;
            lock (cursorsLock)
            {
                line = base.GetCursorLine() as CursorLine;
                if (line != null)
                {
                    line.InitClass(this, cursor);
                }
                else
                {
                    line = new CursorLine(this, cursor);
                }

                cursors.Add(line);
                this.Invalidate();
            }
            return line;
        }

        public override bool RemoveCursor(Cursor cursor)
        {
            lock (cursorsLock)
            {
                // The null-conditional lets null entries pass without throwing; only the first
                // line bound to the cursor is removed.
                CursorLine matchline = cursors.Find(cl => cl?.Cursor == cursor);

                if (matchline == null)
                {
                    return false;
                }

                // The line leaves the draw list and its Cursor is disposed, but the line itself is
                // not disposed; SetAsFree marks it instead.
                cursors.Remove(matchline);
                matchline.Cursor.Dispose();
                matchline.Cursor = null;
                matchline.SetAsFree();
                this.Invalidate();
            }

            return true;
        }

        /// <summary>
        /// Creates a marker bound to this canvas, links it to the caller's cursor point, and
        /// appends it to the drawn list.
        /// </summary>
        public override TwinCAT.Scope2.Charting.ChartingBase.ChartingCursorPoint AddCursorPoint(CursorPoint cursorPoint)
        {
            var cursorMarker = new ChartingCursorPoint(this);
            cursorPoint.AddChartingCursorPoint(cursorMarker);

            cursorPoints.Add(cursorMarker);
            this.Invalidate();

            return cursorMarker;
        }

        public override void RemoveCursorPoint(CursorPoint cursorPoint)
        {

            // Handles only markers this canvas owns, and works on a copy because RemoveCursorPoint
            // changes the collection being filtered.
            foreach (var marker in cursorPoint.CursorPoints.OfType<ChartingCursorPoint>().Where(x => cursorPoints.Contains(x)).ToArray())
            {
                cursorPoints.Remove(marker);
                cursorPoint.RemoveCursorPoint(marker);
                marker.Dispose();
            }

            this.Invalidate();
        }

        #endregion


        #region DirectX       

        /// <summary>
        /// If base resizing throws, the device is disposed and nulled, so the next Render rebuilds
        /// it through AttemptRecovery instead of using a broken device.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                base.OnResize(e);
            }
            catch (Exception ex)
            {
                if ((this.device != null) && (!this.device.Disposed))
                {
                    this.device.Dispose();
                    this.device = null;
                }
            }
        }

        /// <summary>
        /// Tests series from last to first, matching reverse draw order, so the visually topmost
        /// series is chosen. A HitPoint result of 0 or more counts as a hit, and pos is passed by
        /// ref. The base implementation is used only when no series hits.
        /// </summary>
        protected override ISeries SelectSeries(ref Point pos)
        {
            for (int i = this.series.Count - 1; i >= 0; i--)
            {
                if (series[i].HitPoint(ref pos, false) >= 0)
                {
                    return series[i];
                }
            }

            return base.SelectSeries(ref pos);
        }

        private delegate void ResetDelegate(object o);

        /// <summary>
        /// Exposes the current device to the drawables; it can be null or replaced after any
        /// InitD3D call.
        /// </summary>
        internal Device Device
        {
            get
            {
                return device;
            }
        }

        /// <summary>
        /// Makes the control opaque, non-double-buffered and fully user-painted, because the
        /// Direct3D device presents straight to the window. The adapters are then tried in order,
        /// and the first one that creates a hardware device is used. Returns false if every adapter
        /// fails or any later step throws.
        /// </summary>
        private bool InitD3D()
        {
            try
            {
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
                this.SetStyle(ControlStyles.Opaque, true);
                this.SetStyle(ControlStyles.CacheText, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                lock (this)
                {
                    // Any existing device is disposed first, and ResetSubDraws tells the drawables
                    // their resources belong to the old device.
                    if (device != null)
                    {
                        if (device.Disposed == false)
                        {
                            device.Dispose();
                            device = null;
                            this.ResetSubDraws();
                        }
                    }
                    if ((device == null) || (device.Disposed))
                    {
                        this.ResetMemberBuffer();
                    }

                    this.activeScreen = this.GetActiveScreen();

                    CreateFlags flags = CreateFlags.FpuPreserve | CreateFlags.MultiThreaded; // force multithreaded as workaround
                    deviceCounter = deviceCounter + 1;

                    AdapterListCollection adapterList = Manager.Adapters;

                    // Each failed adapter is reported and the loop moves on. Only when the last
                    // adapter fails is NoDirectXAdapter set and false returned.
                    for (int adapter = 0; adapter < adapterList.Count; adapter++)
                    {
                        try
                        {
                            // Requires hardware support for a windowed X8R8G8B8 display format;
                            // without it the adapter is treated as failed by throwing into the
                            // catch below.
                            bool supportsHw = Manager.CheckDeviceType(adapter, DeviceType.Hardware, Format.X8R8G8B8, Format.Unknown, true);
                            if (supportsHw) // fix problem with HW Hal devices, which is not available    
                            {
                                // Hardware vertex processing is requested in both branches,
                                // whether or not the caps report hardware transform and lighting.
                                if (Manager.GetDeviceCaps(adapter, DeviceType.Hardware).DeviceCaps.SupportsHardwareTransformAndLight)
                                {
                                    flags = flags | CreateFlags.HardwareVertexProcessing;
                                }
                                else
                                {
                                    flags = flags | CreateFlags.HardwareVertexProcessing; // well, lets try it anyways....
                                }

                                device = new Device(adapter, DeviceType.Hardware, this, flags, this.presentParams);
                                this.NoDirectXAdapter = false;
                            }
                            else
                            {
                                throw new Exception(Resource1.DxChartCanvas_InitD3D_Adapter_not_available_);
                            }
                            // is Device created
                            break;
                        }
                        catch (Exception ex)
                        {                            
                            // Video-memory shortages are also forwarded to the parent chart's
                            // DXMemoryExp callback as OutOfMemoryException, before the normal
                            // error trace.
                            if (ex is OutOfVideoMemoryException || ex is NotAvailableException)
                                this.ParentChart.DXMemoryExp?.Invoke(new OutOfMemoryException("Out of VideoMemory", ex));

                            this.Errorhandler(new Exception(String.Format(Resource1.DxChartCanvas_InitD3D_Create_Device_on_screen__0__with_adapter___1__failed_, this.activeScreen, adapterList[adapter].Information), ex));

                            // DeviceCreation failed
                            if (device != null)
                            {
                                device.Dispose();
                                device = null;
                                this.ResetSubDraws();
                            }

                            // no more adapters
                            if (adapter + 1 == adapterList.Count)
                            {
                                this.NoDirectXAdapter = true;
                                return false;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }

                // register event handlers for device
                device.DeviceLost += new EventHandler(device_DeviceLost);
                device.DeviceReset += new EventHandler(device_DeviceReset);
                device.DeviceResizing += new CancelEventHandler(device_DeviceResizing);
                device.Reset(new PresentParameters[] { this.presentParams });
                this.ResetSubDraws();
                OnResize(EventArgs.Empty);

                return true;
            }
            catch (Exception ex)
            {
                Errorhandler(new Exception(Resource1.DxChartCanvas_InitD3D_Error_on_initializing_DirectX_Device_, ex));
                device = null;

                return false;
            }
        }

        public bool NoDirectXAdapter { get; private set; }

        /// <summary>
        /// Windowed with SwapEffect.Copy, which keeps the back buffer's contents after Present;
        /// ToBitmap reads that buffer after rendering.
        /// </summary>
        protected virtual void SetPresentParameter()
        {
            presentParams = new PresentParameters();
            presentParams.Windowed = true;
            presentParams.SwapEffect = SwapEffect.Copy;
        }

        /// <summary>
        /// Writes each render state only when it differs from the current one. Culling and the Z
        /// buffer are off, so overlap is decided by draw order alone. The blend factors SourceAlpha
        /// and InvSourceAlpha mix translucent colours, such as alpha-100 rectangles, over what is
        /// already drawn.
        /// </summary>
        protected virtual void SetRenderStates()
        {
            // set D3D properties
            if (Device.RenderState.CullMode != Cull.None)
            {
                Device.RenderState.CullMode = Cull.None;
            }

            if (Device.RenderState.ShadeMode != Microsoft.DirectX.Direct3D.ShadeMode.Gouraud)
            {
                Device.RenderState.ShadeMode = Microsoft.DirectX.Direct3D.ShadeMode.Gouraud;
            }

            if (Device.RenderState.ZBufferEnable != false)
            {
                Device.RenderState.ZBufferEnable = false;
            }

            if (Device.RenderState.AlphaTestEnable != false)
            {
                Device.RenderState.AlphaTestEnable = false;
            }

            if (Device.RenderState.DitherEnable != false)
            {
                Device.RenderState.DitherEnable = false;
            }

            if (Device.RenderState.PointSpriteEnable != false)
            {
                Device.RenderState.PointSpriteEnable = false;
            }

            if (Device.RenderState.PointScaleEnable != false)
            {
                Device.RenderState.PointScaleEnable = false;
            }

            if (Device.RenderState.SourceBlend != Blend.SourceAlpha)
            {
                Device.RenderState.SourceBlend = Blend.SourceAlpha;
            }

            if (Device.RenderState.DestinationBlend != Blend.InvSourceAlpha)
            {
                Device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            }

            if (device.RenderState.AmbientMaterialSource != ColorSource.Material)
            {
                device.RenderState.AmbientMaterialSource = ColorSource.Material;
            }
        }

        /// <summary>
        /// Sets up a fixed orthographic view 10000 units square, so drawables work in 0..10000
        /// coordinates. The world matrix shifts by -5000 to center that range, then scales by the
        /// canvas-to-client ratio. Example: an 800-pixel canvas in a 1000-pixel client scales by
        /// 0.8, so 0..10000 lands on -4000..4000, the central 80 percent of the viewport width.
        /// </summary>
        protected virtual void SetMatrices()
        {
            // setup matrices
            device.Transform.View = Matrix.LookAtLH(new Microsoft.DirectX.Vector3(0, 0, -5), new Microsoft.DirectX.Vector3(0, 0, 0), new Microsoft.DirectX.Vector3(0, 1, 0));
            device.Transform.Projection = Matrix.OrthoLH(10000, 10000, -5, 5);
            device.Transform.World = Matrix.Multiply(Matrix.Translation(-5000, -5000, 0), Matrix.Scaling((float)CanvasRect.Width / ClientRectangle.Width, (float)CanvasRect.Height / ClientRectangle.Height, 1));


        }

        /// <summary>
        /// With lighting on, a white ambient light and Position-only vertices, the lit colour of a
        /// drawable comes from its material's ambient colour, following the AmbientMaterialSource
        /// state.
        /// </summary>
        protected virtual void SetupLights()
        {
            Device.RenderState.Lighting = true;
            Device.RenderState.Ambient = Color.White;
        }

        /// <summary>
        /// Rebuilds the device when it is missing or disposed, or when the cooperative level
        /// reports DeviceLost or DeviceNotReset. Success means rendering can go ahead. Any other
        /// result code, or an exception, yields false and skips the frame.
        /// </summary>
        private bool AttemptRecovery()
        {
            bool canRender = false;
            int hr = (int)ResultCode.Success;
            lock (this)
            {
                try
                {
                    if ((device == null) || (device.Disposed))
                    {
                        // try to create a new device
                        canRender = this.InitD3D();
                    }
                    else
                    {
                        device.CheckCooperativeLevel(out hr);
                        switch ((ResultCode)hr)
                        {
                            case ResultCode.DeviceLost:
                                // setup new device
                                canRender = this.InitD3D();
                                break;
                            case ResultCode.DeviceNotReset:
                                // setup new device
                                canRender = this.InitD3D();
                                break;
                            case ResultCode.Success:
                                canRender = true;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Errorhandler(new Exception(Resource1.DxChartCanvas_AttemptRecovery_Error_on_AttemptRecovery, ex));
                    canRender = false;
                }
            }
            return canRender;
        }

        /// <summary>
        /// True only for a Success cooperative level; any exception is traced and treated as false.
        /// </summary>
        private bool CheckDevice()
        {
            try
            {
                int hr;
                device.CheckCooperativeLevel(out hr);
                return hr == (int)ResultCode.Success;
            }
            catch (Exception ex)
            {
                Errorhandler(new Exception(Resource1.DxChartCanvas_CheckDevice_Error_on_CheckDevice, ex));
                return false;
            }
        }

        /// <summary>
        /// Draws one frame. While layout is suspended it only clears to BackColor and presents,
        /// skipping all drawables. Otherwise it recovers the device if needed, sets matrices and
        /// lighting, and renders the drawables back to front.
        /// </summary>
        private void Render()
        {
            if (this.LayoutSuspended)
            {
                // Skipped when the device is missing, disposed or flagged lost, leaving the window
                // unchanged.
                if (device != null && !device.Disposed && !this.deviceLost)
                {
                    device.Clear(ClearFlags.Target, BackColor, 1.0f, 0);
                    device.Present();
                }
                return;
            }
            if ((!Visible) || (this.isRendering))
            {
                // not active
                return;
            }

            this.isRendering = true;
            try
            {
                // A missing, disposed, lost or non-cooperative device means no frame is drawn
                // unless AttemptRecovery succeeds.
                if ((device == null) ||
                    (device.Disposed) ||
                    (this.deviceLost) ||
                    (!CheckDevice()))
                {
                    if (!AttemptRecovery())
                    {
                        return;
                    }
                }

                device.Clear(ClearFlags.Target, this.BackColor, 1.0f, 0);
                device.BeginScene();


                // Matrices and lighting are reapplied every frame because the canvas size used in
                // SetMatrices can change between frames.
                device.VertexFormat = VertexFormats.Position;
                this.SetMatrices();
                this.SetupLights();

                // The following order sets stacking: background, series, grids, sub-grids, zoom
                // frame, overview rectangle, selection frame, cursor lines, cursor markers. With
                // the Z buffer off, each later group covers the earlier ones.
                this.backgroundPictureViewer.Render();

                foreach (SeriesBase line in series)
                {
                    line.Render();
                }
                foreach (Grid grid in this.grids)
                {
                    grid.Render();
                }
                foreach (SubGrid subgrid in this.subGrids)
                {
                    subgrid.Render();
                }
                if (zoomRect != null)
                {
                    zoomRect.Render();
                }
                if (rectangle != null)
                {
                    rectangle.Render();
                }

                this.selectionRectangle?.Render();

                lock (cursorsLock)
                {
                    foreach (CursorLine line in cursors)
                    {
                        line.Render();
                    }
                }

                foreach (var cursorPoint in cursorPoints.ToArray())
                {
                    cursorPoint.Render();
                }

                // EndScene is skipped if the device went bad during drawing, but Present is still
                // called.
                if (CheckDevice())
                {
                    device.EndScene();
                }

                device.Present();

            }
            catch (Exception ex)
            {
                // A lost device only sets the flag here; recovery is left to the next Render.
                if (ex is DeviceLostException)
                {
                    this.deviceLost = true;
                }

                if (ex is OutOfVideoMemoryException || ex is NotAvailableException)
                    this.ParentChart.DXMemoryExp?.Invoke(new OutOfMemoryException("Out of VideoMemory", ex));

                Errorhandler(new Exception(Resource1.DxChartCanvas_Render_Error_on_Render, ex));

                device.EndScene();
            }
            finally
            {
                this.isRendering = false;
            }
        }

        /// <summary>
        /// Only records the loss; the device is rebuilt or reset on the next Render or when the
        /// control becomes visible.
        /// </summary>
        private void device_DeviceLost(object sender, EventArgs e)
        {
            this.deviceLost = true;
        }

        /// <summary>
        /// Reapplies render states once the device is healthy, or after AttemptRecovery has rebuilt
        /// it. The lost flag is cleared only when one of these succeeds.
        /// </summary>
        private void device_DeviceReset(object sender, EventArgs e)
        {
            bool devicelost = false;

            if ((device == null) || (device.Disposed) || (!CheckDevice()))
            {
                if (AttemptRecovery())
                {
                    this.SetRenderStates();
                }
                else
                {
                    devicelost = true;
                }
            }
            else
            {
                this.SetRenderStates();
            }

            this.deviceLost = devicelost;

        }

        /// <summary>
        /// Cancels automatic device resizing while the client area has zero or negative size or the
        /// control is hidden.
        /// </summary>
        private void device_DeviceResizing(object sender, CancelEventArgs e)
        {
            if ((ClientRectangle.Width <= 0) || (ClientRectangle.Height <= 0) || !this.Visible)
            {
                // Do not resize device!
                e.Cancel = true;
            }
        }

        /// <summary>
        /// On becoming visible, a device flagged lost goes through the reset handler, and a healthy
        /// one is resized. If either throws, the device is disposed so Render rebuilds it. Becoming
        /// hidden does nothing here.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            try
            {
                lock (this)
                {
                    if (Visible)
                    {
                        if (this.deviceLost)
                        {
                            device_DeviceReset(device, EventArgs.Empty);
                        }
                        else
                        {
                            OnResize(e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (device != null)
                    {
                        device.Dispose();
                        device = null;
                    }
                }
                catch (Exception ex2)
                {
                }
            }
        }

        protected override void SetVisibleCore(bool value)
        {

            base.SetVisibleCore(value);
        }

        /// <summary>
        /// Tells every drawable, including the background viewer and the rectangles, that the
        /// device was replaced or discarded. It is called whenever the device is disposed or
        /// recreated.
        /// </summary>
        private void ResetSubDraws()
        {
            foreach (SeriesBase line in this.series)
            {
                line.Reset();
            }
            foreach (Grid grid in this.grids)
            {
                grid.Reset();
            }
            foreach (SubGrid subgrid in this.subGrids)
            {
                subgrid.Reset();
            }
            lock (cursorsLock)
            {
                foreach (CursorLine line in cursors)
                {
                    line.Reset();
                }
            }
            foreach (var cursorPoint in cursorPoints.ToArray())
            {
                cursorPoint.Reset();
            }

            if (this.rectangle != null)
            {
                this.rectangle.Reset();
            }
            if (this.zoomRect != null)
            {
                this.zoomRect.Reset();
            }

            this.selectionRectangle?.Reset();

            if (this.backgroundPictureViewer != null)
            {
                this.backgroundPictureViewer.Reset();
            }
        }

        /// <summary>
        /// The Move handler is attached only when more than one monitor is present at layout time.
        /// A visible control whose screen index differs from the one recorded at device creation
        /// gets a new device.
        /// </summary>
        protected override void InitLayout()
        {
            base.InitLayout();

            // Checking for screens change
            if (this.ParentForm != null && System.Windows.Forms.SystemInformation.MonitorCount > 1) this.ParentForm.Move += new EventHandler(ParentForm_Move);
            if (this.activeScreen != this.GetActiveScreen() && this.Visible)
            {
                this.InitD3D();
            }
        }

        /// <summary>
        /// Rebuilds the device when a move takes the parent form to a monitor with a different
        /// index; hidden controls are ignored.
        /// </summary>
        private void ParentForm_Move(object sender, EventArgs e)
        {
            if (!this.Visible) return;
            if (this.activeScreen != this.GetActiveScreen())
            {
                this.InitD3D();
            }
        }

        /// <summary>
        /// Returns the index in Screen.AllScreens of the screen containing the computed point. It
        /// returns 0 when there is no parent form or no screen matches.
        /// </summary>
        private int GetActiveScreen()
        {
            if (this.ParentForm == null) return 0;
            System.Windows.Forms.Screen activeMonitor = System.Windows.Forms.Screen.FromPoint(this.ParentForm.PointToScreen(this.PointToScreen(this.Location)));

            for (int i = 0; i < System.Windows.Forms.Screen.AllScreens.Length; i++)
            {
                if (activeMonitor.Equals(System.Windows.Forms.Screen.AllScreens[i])) return i;
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Returns an all-zero rectangle when no overview rectangle exists.
        /// </summary>
        protected override Rectangle GetOverviewRectangle()
        {
            Rectangle result = new Rectangle(0, 0, 0, 0);

            if (this.rectangle != null)
            {
                result = this.rectangle.ZoomRectangle;
            }

            return result;
        }

        /// <summary>
        /// Moving a series to index 0 makes it render first, beneath all others; series not in the
        /// list are ignored.
        /// </summary>
        public override void SendSeriesToBack(ISeries series)
        {
            SeriesBase line = series as SeriesBase;
            if (line != null && this.series.Contains(line))
            {
                this.series.Remove(line);
                this.series.Insert(0, line);
            }
        }

        /// <summary>
        /// Moving a series to the end makes it render last, on top of all others.
        /// </summary>
        public override void BringSeriesToFront(ISeries series)
        {
            SeriesBase line = series as SeriesBase;
            if (line != null && this.series.Contains(line))
            {
                this.series.Remove(line);
                this.series.Add(line);
            }
        }

        /// <summary>
        /// Moves each of the cursor's lines that this canvas holds to the end of the draw list, so
        /// they render after all other cursor lines.
        /// </summary>
        protected override void BringCursorToFront(Cursor cursor)
        {
            lock (cursorsLock)
            {
                foreach (CursorLine cLine in cursor.CursorLines)
                {
                    if (cursors.Contains(cLine))
                    {
                        cursors.Remove(cLine);
                        cursors.Add(cLine);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the cursor's lines to the start of the draw list, so they render before all other
        /// cursor lines.
        /// </summary>
        protected override void BringCursorToBack(Cursor cursor)
        {
            lock (cursorsLock)
            {
                foreach (CursorLine cLine in cursor.CursorLines)
                {
                    if (cursors.Contains(cLine))
                    {
                        cursors.Remove(cLine);
                        cursors.Insert(0, cLine);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the marker to index 0, the first position visited by the cursor-point render loop;
        /// markers not held by this canvas are ignored.
        /// </summary>
        public override void BringCursorToFront(TwinCAT.Scope2.Charting.ChartingBase.ChartingCursorPoint chartingCursorPoint)
        {
            var marker = chartingCursorPoint as ChartingCursorPoint;
            if (marker != null && this.cursorPoints.Contains(marker))
            {
                this.cursorPoints.Remove(marker);
                this.cursorPoints.Insert(0, marker);
            }
        }

        /// <summary>
        /// Moves the marker to the end of the list, the last position visited by the render loop.
        /// </summary>
        public override void BringCursorToBack(TwinCAT.Scope2.Charting.ChartingBase.ChartingCursorPoint chartingCursorPoint)
        {
            var marker = chartingCursorPoint as ChartingCursorPoint;
            if (marker != null && this.cursorPoints.Contains(marker))
            {
                this.cursorPoints.Remove(marker);
                this.cursorPoints.Add(marker);
            }
        }

        /// <summary>
        /// Returns true for any pair of differences.
        /// </summary>
        public override bool CanDrawMinAndMax(double displayDifference, double valueDifference)
        {
            return true;
        }

        /// <summary>
        /// Renders a fresh frame, then reads back buffer 0 as a BMP stream into a Bitmap. The
        /// contents are still present after Present because of SwapEffect.Copy.
        /// </summary>
        public override System.Drawing.Bitmap ToBitmap(double xDpi = 96, double yDpi = 96)
        {
            this.Render();
            var surface = this.device.GetBackBuffer(0, 0, BackBufferType.Mono);
            return new Bitmap(Microsoft.DirectX.Direct3D.SurfaceLoader.SaveToStream(Microsoft.DirectX.Direct3D.ImageFileFormat.Bmp, surface));
        }

        /// <summary>
        /// Reports every error from this canvas to the charting module's trace, wrapping the
        /// original exception as the inner one.
        /// </summary>
        private void Errorhandler(Exception err)
        {
            TwinCAT.Scope2.Charting.ChartingBase.ChartingBaseModule.ChartingBaseTrace.TraceError("Error in DxChartCanvas", err);
        }

    }

}
