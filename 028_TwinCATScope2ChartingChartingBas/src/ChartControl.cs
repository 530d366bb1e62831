using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// WinForms host of 2D charts: lays out the charts in <see cref="Charts"/>, paints their
    /// elements (axes, labels, markers; each canvas is a child control painting itself) and hands
    /// mouse and drag input to them. A determination (see <see cref="ForceDetermin"/>) validates
    /// every chart (scales axes, passes graph values to the canvases) and lays the charts out
    /// again when their layout was invalidated.
    /// </summary>
    public class ChartControl : UserControl
    {
        /// <summary>
        /// How the charts share the control: stacked (OneAboveTheOther, SingleColumn, SingleBar),
        /// side by side (Horizontal), in a grid by each chart's ContainerPosition (Columns), or in
        /// an even grid (Equal).
        /// </summary>
        public enum ChartLayout
        {
            OneAboveTheOther,
            SingleColumn,
            SingleBar,
            Horizontal,
            Columns,
            Equal
        }

        private readonly ChartElementCollection<Chart> charts;
        private readonly TextLabel titleLabel;
        private readonly ToolTip toolTip = new ToolTip();
        private ChartLayout layoutCharts = ChartLayout.OneAboveTheOther;
        private CanvasAlignment alignChartCanvas = CanvasAlignment.NoAlignment;
        private bool autoRefresh = true;
        private bool layoutSuspended;
        private bool layoutInvalidated = true;
        private bool defaultMouseWheelZoom = true;
        private bool gradientBackground;
        private float gradientBackgroundValue = 0.85f;
        private bool determining;
        private bool layingOut;
        private bool determinPending;
        private string shownToolTip;

        public ChartControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            charts = new ChartElementCollection<Chart>();
            charts.ElementAdded += Charts_ElementAdded;
            charts.ElementRemoved += Charts_ElementRemoved;
            charts.CollectionCleared += Charts_CollectionCleared;
            titleLabel = new TextLabel(this);
            titleLabel.Enabled = false;
            titleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            titleLabel.EnabledChanged += delegate { InvalidateLayout(); };
        }

        #region Properties

        public ChartElementCollection<Chart> Charts
        {
            get { return charts; }
        }

        /// <summary>
        /// Title above all charts, shown while it is enabled.
        /// </summary>
        public TextLabel TitleLabel
        {
            get { return titleLabel; }
        }

        public ChartLayout LayoutCharts
        {
            get { return layoutCharts; }
            set
            {
                if (layoutCharts != value)
                {
                    layoutCharts = value;
                    InvalidateLayout();
                }
            }
        }

        /// <summary>
        /// Sides on which the canvases of all charts are lined up.
        /// </summary>
        public CanvasAlignment AlignChartCanvas
        {
            get { return alignChartCanvas; }
            set
            {
                if (alignChartCanvas != value)
                {
                    alignChartCanvas = value;
                    InvalidateLayout();
                }
            }
        }

        public bool ResizeableCharts { get; set; }

        /// <summary>
        /// While true, a change of a chart determines the layout and repaints by itself; while
        /// false only <see cref="ForceDetermin"/> does.
        /// </summary>
        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set
            {
                autoRefresh = value;
                foreach (Chart chart in charts)
                    chart.AutoRefresh = value;
            }
        }

        public bool AutoRefreshMarkerPos { get; set; }

        /// <summary>
        /// While true, requests to determine the layout wait; setting it false runs them.
        /// </summary>
        public bool LayoutSuspended
        {
            get { return layoutSuspended; }
            set
            {
                if (layoutSuspended != value)
                {
                    layoutSuspended = value;
                    if (!layoutSuspended)
                        InvokeDetermin();
                }
            }
        }

        internal bool LayoutInvalidated
        {
            get { return layoutInvalidated; }
        }

        /// <summary>
        /// True lets the mouse wheel zoom every chart without the zoom key.
        /// </summary>
        public bool DefaultMouseWheelZoom
        {
            get { return defaultMouseWheelZoom; }
            set
            {
                defaultMouseWheelZoom = value;
                foreach (Chart chart in charts)
                    chart.DefaultMouseWheelZoom = value;
            }
        }

        /// <summary>
        /// Paints the background as a gradient from BackColor to a shade of it,
        /// GradientBackgroundValue (0..1) being the share of BackColor in the shade.
        /// </summary>
        public bool GradientBackground
        {
            get { return gradientBackground; }
            set { gradientBackground = value; Invalidate(); }
        }

        public float GradientBackgroundValue
        {
            get { return gradientBackgroundValue; }
            set { gradientBackgroundValue = Math.Max(0f, Math.Min(1f, value)); Invalidate(); }
        }

        public event EventHandler<ChartElementEventArgs> ChartAdded;
        public event EventHandler<ChartElementEventArgs> ChartRemoved;

        /// <summary>
        /// Raised when the size the charts need (MinimumSize) changes.
        /// </summary>
        public event EventHandler PreferredSizeChanged;

        #endregion

        #region Charts collection

        private void Charts_ElementAdded(object sender, ChartCollectionEventArgs e)
        {
            Chart chart = (Chart)e.Item;
            chart.ParentControl = this;
            chart.DefaultMouseWheelZoom = defaultMouseWheelZoom;
            chart.AutoRefresh = autoRefresh;
            if (chart.Canvas != null && chart.Canvas.Parent != this)
                chart.Canvas.Parent = this;
            InvalidateLayout();
            ChartAdded?.Invoke(this, new ChartElementEventArgs(chart));
        }

        private void Charts_ElementRemoved(object sender, ChartCollectionEventArgs e)
        {
            DetachChart((Chart)e.Item);
        }

        private void Charts_CollectionCleared(object sender, ChartCollectionEventArgs e)
        {
            foreach (ChartElement chart in e.ItemRange)
                DetachChart((Chart)chart);
        }

        private void DetachChart(Chart chart)
        {
            if (chart.Canvas != null && chart.Canvas.Parent == this)
                Controls.Remove(chart.Canvas);
            InvalidateLayout();
            Invalidate();
            ChartRemoved?.Invoke(this, new ChartElementEventArgs(chart));
        }

        #endregion

        #region Determination

        internal void InvalidateLayout()
        {
            // Changes made by the layout itself do not ask for another one.
            if (layingOut)
                return;
            layoutInvalidated = true;
            if (autoRefresh)
                InvokeDetermin();
        }

        /// <summary>
        /// Determines the charts on the UI thread: at once when called there without a window, else
        /// once for all requests that come before the UI thread gets to it. Waits while the layout
        /// is suspended or AutoRefresh is off.
        /// </summary>
        public void InvokeDetermin()
        {
            if (layoutSuspended || !autoRefresh || IsDisposed)
                return;
            if (InvokeRequired || IsHandleCreated)
            {
                if (!IsHandleCreated || determinPending)
                    return;
                determinPending = true;
                BeginInvoke((MethodInvoker)delegate
                {
                    determinPending = false;
                    Determin(false);
                });
            }
            else
                Determin(false);
        }

        /// <summary>
        /// Determines the charts now, whatever AutoRefresh and LayoutSuspended say.
        /// </summary>
        /// <param name="noInvalidate">Passed to Chart.Validate: the graphs hand on their values
        /// without invalidating the canvases.</param>
        public void ForceDetermin(bool noInvalidate = false)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
                Invoke((MethodInvoker)delegate { Determin(noInvalidate); });
            else
                Determin(noInvalidate);
        }

        private void Determin(bool noInvalidate)
        {
            if (determining || IsDisposed)
                return;
            determining = true;
            try
            {
                foreach (Chart chart in charts.ToList())
                    chart.Validate(noInvalidate);
                if (layoutInvalidated)
                {
                    layingOut = true;
                    try
                    {
                        LayoutAll();
                    }
                    finally
                    {
                        layingOut = false;
                        layoutInvalidated = false;
                    }
                }
            }
            finally
            {
                determining = false;
            }
            if (!noInvalidate)
                Invalidate(true);
        }

        /// <summary>
        /// The control with its canvases as drawn on screen, in a bitmap of its size at the given resolution.
        /// </summary>
        public Bitmap ToBitmap(double xDpi, double yDpi)
        {
            Bitmap bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            bitmap.SetResolution((float)xDpi, (float)yDpi);
            DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            // The canvases are child controls: each is drawn onto the picture at its place.
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                foreach (Control child in Controls)
                {
                    if (!child.Visible || child.Width <= 0 || child.Height <= 0)
                        continue;
                    using (var part = new Bitmap(child.Width, child.Height))
                    {
                        child.DrawToBitmap(part, new Rectangle(Point.Empty, part.Size));
                        g.DrawImage(part, child.Location);
                    }
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Measures the charts, lines their canvases up and gives each its region.
        /// </summary>
        private void LayoutAll()
        {
            List<Chart> shown = charts.Where(c => c.Enabled && c.Visible).ToList();
            foreach (Chart chart in shown)
                chart.SetPreferredSize();
            if (alignChartCanvas != CanvasAlignment.NoAlignment && shown.Count > 1)
            {
                Padding max = new Padding(0);
                foreach (Chart chart in shown)
                    chart.GetMaximumCanvasMargin(ref max);
                foreach (Chart chart in shown)
                    chart.SetMaxCanvasMargin(max, alignChartCanvas);
            }

            Rectangle area = ClientRectangle;
            if (titleLabel.Enabled)
            {
                titleLabel.SetRegion(area.Location, new Size(area.Width, titleLabel.PreferredSize.Height));
                area = new Rectangle(area.X, area.Y + titleLabel.PreferredSize.Height, area.Width, area.Height - titleLabel.PreferredSize.Height);
            }

            Size needed = Size.Empty;
            switch (layoutCharts)
            {
                case ChartLayout.Horizontal:
                    needed = LayoutLine(shown, area, false);
                    break;
                case ChartLayout.Columns:
                case ChartLayout.Equal:
                    needed = LayoutGrid(shown, area);
                    break;
                default:
                    needed = LayoutLine(shown, area, true);
                    break;
            }
            if (titleLabel.Enabled)
                needed.Height += titleLabel.PreferredSize.Height;
            if (MinimumSize != needed)
            {
                MinimumSize = needed;
                PreferredSizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stacks the charts along one direction. A chart with a fixed weight (Auto false) gets
        /// that share of the length, the others share the rest equally; no chart gets less than
        /// its preferred length.
        /// </summary>
        private Size LayoutLine(List<Chart> shown, Rectangle area, bool vertical)
        {
            int length = vertical ? area.Height : area.Width;
            Func<Chart, WeightFactor> weightOf = c => vertical ? c.HeightSizeWeight : c.WidthSizeWeight;
            Func<Chart, int> preferredOf = c => vertical ? c.PreferredSize.Height : c.PreferredSize.Width;
            float fixedShare = shown.Where(c => !weightOf(c).Auto).Sum(c => Math.Max(0f, weightOf(c).Factor));
            int autoCount = shown.Count(c => weightOf(c).Auto);
            float autoShare = autoCount > 0 ? Math.Max(0f, 1f - fixedShare) / autoCount : 0f;
            float scale = (autoCount == 0 && fixedShare > 0) ? 1f / fixedShare : 1f;

            int position = vertical ? area.Top : area.Left;
            int needed = 0;
            int across = 0;
            for (int i = 0; i < shown.Count; i++)
            {
                Chart chart = shown[i];
                float share = weightOf(chart).Auto ? autoShare : Math.Max(0f, weightOf(chart).Factor) * scale;
                int part = (i == shown.Count - 1) ? (vertical ? area.Bottom : area.Right) - position : (int)Math.Round(length * share);
                part = Math.Max(part, preferredOf(chart));
                if (vertical)
                    chart.SetRegion(new Point(area.Left, position), new Size(area.Width, part));
                else
                    chart.SetRegion(new Point(position, area.Top), new Size(part, area.Height));
                position += part;
                needed += preferredOf(chart);
                across = Math.Max(across, vertical ? chart.PreferredSize.Width : chart.PreferredSize.Height);
            }
            return vertical ? new Size(across, needed) : new Size(needed, across);
        }

        /// <summary>
        /// Places the charts in equal cells: by ContainerPosition (row, column) for Columns, row by
        /// row in a near square grid for Equal.
        /// </summary>
        private Size LayoutGrid(List<Chart> shown, Rectangle area)
        {
            if (shown.Count == 0)
                return Size.Empty;
            int columns, rows;
            Func<int, Chart, Point> cellOf;
            if (layoutCharts == ChartLayout.Columns)
            {
                rows = shown.Max(c => c.GetRowPosition()) + 1;
                columns = shown.Max(c => c.GetColumnPosition()) + 1;
                cellOf = (i, c) => new Point(c.GetColumnPosition(), c.GetRowPosition());
            }
            else
            {
                columns = (int)Math.Ceiling(Math.Sqrt(shown.Count));
                rows = (shown.Count + columns - 1) / columns;
                int cols = columns;
                cellOf = (i, c) => new Point(i % cols, i / cols);
            }
            int cellWidth = area.Width / columns;
            int cellHeight = area.Height / rows;
            int neededWidth = 0, neededHeight = 0;
            for (int i = 0; i < shown.Count; i++)
            {
                Point cell = cellOf(i, shown[i]);
                shown[i].SetRegion(new Point(area.Left + cell.X * cellWidth, area.Top + cell.Y * cellHeight), new Size(cellWidth, cellHeight));
                neededWidth = Math.Max(neededWidth, shown[i].PreferredSize.Width);
                neededHeight = Math.Max(neededHeight, shown[i].PreferredSize.Height);
            }
            return new Size(neededWidth * columns, neededHeight * rows);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            layoutInvalidated = true;
            if (!layoutSuspended)
                ForceDetermin(true);
        }

        #endregion

        #region Painting

        /// <summary>
        /// Repaints a part of the control.
        /// </summary>
        public void Refresh(Rectangle rectangle)
        {
            Invalidate(rectangle);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (gradientBackground && Width > 0 && Height > 0)
            {
                Color shade = Color.FromArgb(
                    (int)(BackColor.R * gradientBackgroundValue),
                    (int)(BackColor.G * gradientBackgroundValue),
                    (int)(BackColor.B * gradientBackgroundValue));
                using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, BackColor, shade, LinearGradientMode.Vertical))
                    e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            else
                base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            titleLabel.Paint(e);
            foreach (Chart chart in charts.ToList())
                chart.Paint(e);
        }

        #endregion

        #region Input

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            foreach (Chart chart in charts.ToList())
                if (chart.RaiseMouseDown(e))
                    break;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            foreach (Chart chart in charts.ToList())
                chart.RaiseMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            foreach (Chart chart in charts.ToList())
                chart.RaiseMouseMove(e, ModifierKeys);
            TooltipInformation info = null;
            foreach (Chart chart in charts.ToList())
            {
                info = chart.GetToolTipText(e.Location);
                if (info != null)
                    break;
            }
            string text = info != null ? info.Text : null;
            if (text != shownToolTip)
            {
                shownToolTip = text;
                if (text == null)
                    toolTip.Hide(this);
                else
                    toolTip.Show(text, this, info.Location);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (Chart chart in charts.ToList())
                if (chart.RaiseMouseClickRecursive(e))
                    break;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            foreach (Chart chart in charts.ToList())
                if (chart.RaiseMouseClickRecursive(e))
                    break;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            foreach (Chart chart in charts.ToList())
                if (chart.RaiseDragOver(e))
                    return;
            base.OnDragOver(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            foreach (Chart chart in charts.ToList())
                if (chart.RaiseDragDrop(e))
                    return;
            base.OnDragDrop(e);
        }

        /// <summary>
        /// Starts dragging the data that the cursor's GetDragData handlers supply; returns when the
        /// drag ends. Nothing happens when no handler supplies data.
        /// </summary>
        public void StartDrag(AbsCursor cursor)
        {
            DataObject data = cursor != null ? cursor.GenerateDragData() : null;
            if (data != null)
                DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Chart chart in charts.ToList())
                    chart.Dispose();
                titleLabel.Dispose();
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
