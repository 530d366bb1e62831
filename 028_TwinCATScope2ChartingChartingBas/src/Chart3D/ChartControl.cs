/*
 * Holds 3D charts made by the factory passed to the constructor and tiles them in a
 * TableLayoutPanel under an optional title. AddChart and RemoveChart change the chart list and
 * then call Rearrange. Rearrange gets a row and column count from UpdateRowsAndCollumns, rebuilds
 * the grid's styles only when those counts or the spare height changed, and places the charts into
 * cells. Click, tooltip, camera mode and value display duration settings live here and are copied
 * onto each chart when it is added and whenever they change. Clicks and drag events from the
 * charts and the grid surface as this control's own events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    /// <summary>
    /// This is a Container for Charts.
    /// <para>Use AddChart and RemoveChart to manage the Charts in the control</para>
    /// </summary>
    public class ChartControl : UserControl
    {
        /// <summary>
        /// Creates every chart. Dispose sets it to null, after which AddChart fails on the null
        /// reference.
        /// </summary>
        IChartFactory factory;
        public ChartControl(IChartFactory ChartFactory)
        {
            // Moving the flag from its default false raises CanUseFullFunctionsChanged, but no
            // handler can be attached yet inside the constructor.
            CanUseFullFunctions = true;
            factory = ChartFactory;
            Charts = new List<UserControl>();
            InitializeComponent();
            // Runs after InitializeComponent because Rearrange works on Grid. With no charts the
            // computed counts equal the zero defaults, so no change flag is set and the designer's
            // single row and column stay as they are.
            Rearrange(false);
            // Set last, while the chart list is still empty, so nothing is pushed to charts here.
            // AddChart copies the value onto each new chart.
            ValueDisplayDuration = TimeSpan.FromSeconds(5);
        }

        private bool _CanUseFullFunctions;
        public bool CanUseFullFunctions
        {
            get { return _CanUseFullFunctions; }
            set
            {
                if (_CanUseFullFunctions != value)
                {
                    _CanUseFullFunctions = value;
                    OnCanUseFullFunctionsChanged();
                }
            }
        }
        /// <summary>
        /// This Event is raised after CanUseFullFunctions was changed.
        /// </summary>
        public event EventHandler CanUseFullFunctionsChanged;
        private void OnCanUseFullFunctionsChanged()
        {
            if (CanUseFullFunctionsChanged != null)
                CanUseFullFunctionsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Holds the charts in insertion order, and a chart's index here decides its grid cell in
        /// Rearrange. Only controls that implement I3DChart are ever added.
        /// </summary>
        private List<UserControl> Charts;

        /// <summary>
        /// Typed view over Charts, used to push settings to every chart and to find a chart by its
        /// canvas.
        /// </summary>
        private IEnumerable<I3DChart> I3DCharts
        {
            get { return Charts.OfType<I3DChart>(); }
        }

        /// <summary>
        /// Adds a Chart to the Container (to be arranged).
        /// <para>The container uses the ChartFactory Object provided in the Constructor to create the actual Chart Object</para>
        /// </summary>
        public I3DCanvas AddChart()
        {
            // Handlers are attached before the interface check. If the check fails, the chart is
            // disposed and an exception is thrown, and Charts and the grid stay unchanged.
            UserControl Chart = factory.CreateChart();
            Chart.MouseClick += Chart_MouseClick;
            Chart.DragOver += Chart_DragOver;
            Chart.DragDrop += Chart_DragDrop;
            I3DChart Chart3D = Chart as I3DChart;
            if (Chart3D != null)
            {
                Charts.Add(Chart);
                // A new chart takes the container's current settings, so all charts behave alike.
                Chart3D.EnableClick = EnableClick;
                Chart3D.CameraMode = CameraMode;
                Chart3D.EnableToolTip = EnableToolTip;
                Chart3D.ValueDisplayDuration = ValueDisplayDuration;
                // The container's flag follows the chart added last and raises
                // CanUseFullFunctionsChanged when the value differs.
                CanUseFullFunctions = Chart3D.CanUseFullFunctions;
                // The default ForceReset places every chart, including this new last one, in its
                // cell.
                Rearrange();
                // The canvas is the handle callers later pass to RemoveChart.
                return Chart3D.Canvas;
            }
            else
            {
                Chart.Dispose();
                throw new InvalidOperationException("Created Chart does not implement I3DChart Interface. Please make sure to use a correct Factory.");
            }
        }

        /// <summary>
        /// Removes the given Chart from the Container (to be arranged). If the given Chart is not inside the Control, nothing is done!
        /// </summary>
        public void RemoveChart(I3DCanvas Chart)
        {
            // Matches by canvas reference. The cast holds because Charts only receives UserControl
            // instances. An unknown canvas matches nothing, and the call then does nothing.
            UserControl ChartToRemove = (UserControl)I3DCharts.FirstOrDefault(x => x.Canvas == Chart);
            if (ChartToRemove != null)
            {
                RemoveChart(ChartToRemove);
            }
        }

        /// <summary>
        /// Removes the given Chart from the Container (to be arranged). If the given Chart is not inside the Control, nothing is done!
        /// </summary>
        private void RemoveChart(UserControl Chart)
        {
            // Handlers are detached before disposal so the container stops forwarding events from
            // this chart.
            Chart.MouseClick -= Chart_MouseClick;
            Chart.DragOver -= Chart_DragOver;
            Chart.DragDrop -= Chart_DragDrop;
            Charts.Remove(Chart);
            Grid.Controls.Remove(Chart);
            // Rearranges before Dispose, so the remaining charts get new indices and cells that
            // close the gap left by the removed one.
            Rearrange();
            Chart.Dispose();
        }

        /// <summary>
        /// true fills the grid column by column, going down the rows first; false fills it row by
        /// row. See the index arithmetic in Rearrange.
        /// </summary>
        private bool _Orientation;
        public bool Orientation
        {
            get { return _Orientation; }
            set
            {
                if (value != _Orientation)
                {
                    _Orientation = value;
                    Rearrange();
                }
            }
        }


        private bool _EnableClick = true;
        public bool EnableClick
        {
            get { return _EnableClick; }
            set
            {
                if (_EnableClick != value)
                {
                    _EnableClick = value;
                    OnEnableClickChanged();
                }
            }
        }
        /// <summary>
        /// Copies the new value onto every chart currently in the container. The tooltip, camera
        /// mode and duration handlers below do the same for their settings.
        /// </summary>
        private void OnEnableClickChanged()
        {
            foreach (I3DChart ChartInScope in I3DCharts)
            {
                ChartInScope.EnableClick = EnableClick;
            }
        }


        private bool _EnableToolTip = true;
        public bool EnableToolTip
        {
            get { return _EnableToolTip; }
            set
            {
                if (_EnableToolTip != value)
                {
                    _EnableToolTip = value;
                    OnEnableToolTipChanged();
                }
            }
        }
        private void OnEnableToolTipChanged()
        {
            foreach (I3DChart ChartInScope in I3DCharts)
            {
                ChartInScope.EnableToolTip = EnableToolTip;
            }
        }


        private string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                    OnTitleChanged();
                }
            }
        }
        private void OnTitleChanged()
        {
            // Only the label text changes. ShowTitle decides whether the label's panel is shown at
            // all.
            titleLabel.Text = _Title;
        }


        private bool _ShowTitle;
        public bool ShowTitle
        {
            get { return _ShowTitle; }
            set
            {
                if (_ShowTitle != value)
                {
                    _ShowTitle = value;
                    OnShowTitleChanged();
                }
            }
        }
        private void OnShowTitleChanged()
        {
            // Collapsing Panel1 hides the title label and gives its height to the chart grid.
            titleChartSplitter.Panel1Collapsed = !ShowTitle;
        }

        private CameraMoveMode _CameraMode = CameraMoveMode.Default;
        public CameraMoveMode CameraMode
        {
            get { return _CameraMode; }
            set
            {
                if (_CameraMode != value)
                {
                    _CameraMode = value;
                    OnCameraModeChanged();
                }
            }
        }

        private void OnCameraModeChanged()
        {
            foreach (I3DChart ChartInScope in I3DCharts)
            {
                ChartInScope.CameraMode = CameraMode;
            }
        }


        private TimeSpan _ValueDisplayDuration;
        public TimeSpan ValueDisplayDuration
        {
            get { return _ValueDisplayDuration; }
            set
            {
                if (_ValueDisplayDuration != value)
                {
                    _ValueDisplayDuration = value;
                    OnValueDisplayDurationChanged();
                }
            }
        }
        private void OnValueDisplayDurationChanged()
        {
            foreach (I3DChart ChartInScope in I3DCharts)
            {
                ChartInScope.ValueDisplayDuration = ValueDisplayDuration;
            }
        }





        /// <summary>
        /// Set by the EmptyHeight setter and cleared by Rearrange once the filler row has been
        /// resized.
        /// </summary>
        private bool EmptyHeightChanged;
        private int _EmptyHeight;
        /// <summary>
        /// Pixel height left below the chart rows after the chart cells are sized. Rearrange gives
        /// it to an extra absolute-height row at the bottom of the grid.
        /// </summary>
        private int EmptyHeight
        {
            get { return _EmptyHeight; }
            set
            {
                if (value != _EmptyHeight)
                {
                    EmptyHeightChanged = true;
                    _EmptyHeight = value;
                }
            }
        }

        /// <summary>
        /// ForceReset false lets a resize skip repositioning charts when the grid shape is
        /// unchanged. Any change in rows, columns or spare height switches it back on. Layout is
        /// suspended at most once and resumed at the end.
        /// </summary>
        private void Rearrange(bool ForceReset = true)
        {
            bool GridSuspended = false;
            UpdateRowsAndCollumns();
            if (RowsChanged || EmptyHeightChanged)
            {
                GridSuspended = true;
                Grid.SuspendLayout();
                // The grid has Rows + 1 rows: Rows percent rows for charts and one trailing filler
                // row. For example, Rows = 2 gives three row styles.
                while (Grid.RowCount > Rows + 1)
                {
                    Grid.RowStyles.RemoveAt(Grid.RowCount - 1);
                    Grid.RowCount--;
                }
                while (Grid.RowCount < Rows + 1)
                {
                    Grid.RowStyles.Add(new RowStyle());
                    Grid.RowCount++;
                }
                // With Rows = 0 this is infinity, but then the grid has only the filler row, so no
                // row receives it.
                float RowSize = 100f / Rows;
                RowStyle theEmptyOne = null;
                // A style gets the percent size only when a later style follows it. The final
                // style therefore stays in theEmptyOne and becomes the absolute filler row. With
                // Rows = 2, the first two rows get 50% each and the third gets EmptyHeight pixels.
                foreach (RowStyle Row in Grid.RowStyles)
                {
                    if (theEmptyOne != null)
                    {
                        theEmptyOne.Height = RowSize;
                        theEmptyOne.SizeType = SizeType.Percent;
                    }
                    theEmptyOne = Row;
                }
                if (theEmptyOne != null)
                {
                    theEmptyOne.Height = EmptyHeight;
                    theEmptyOne.SizeType = SizeType.Absolute;
                }
                ForceReset = true;
                RowsChanged = false;
                EmptyHeightChanged = false;
            }
            if (ColumnsChanged)
            {
                if (!GridSuspended) { GridSuspended = true; Grid.SuspendLayout(); }
                while (Grid.ColumnCount > Columns)
                {
                    Grid.ColumnStyles.RemoveAt(Grid.ColumnCount - 1);
                    Grid.ColumnCount--;
                }
                while (Grid.ColumnCount < Columns)
                {
                    Grid.ColumnStyles.Add(new ColumnStyle());
                    Grid.ColumnCount++;
                }
                // With Columns = 0 the grid has no column styles left, so this infinite value is
                // never applied.
                float ColumnSize = 100f / Columns;
                foreach (ColumnStyle Column in Grid.ColumnStyles)
                {
                    Column.Width = ColumnSize;
                    Column.SizeType = SizeType.Percent;
                }
                ForceReset = true;
                ColumnsChanged = false;
            }
            if (ForceReset)
            {
                if (!GridSuspended) { GridSuspended = true; Grid.SuspendLayout(); }
                if (Orientation)
                {
                    // Column-major fill uses Row = Index % Rows and Column = Index / Rows. With
                    // Rows = 2, chart 3 goes to row 1, column 1. Both fills stay inside the grid
                    // because Rows × Columns is at least Charts.Count.
                    for (int Index = 0; Index < Charts.Count; Index++)
                    {
                        int Row = Index % Rows;
                        int Column = Index / Rows;
                        AddChartToGrid(Column, Row, Index);
                    }
                }
                else
                {
                    // Row-major fill: with Columns = 3, chart 4 goes to row 1, column 1.
                    for (int Index = 0; Index < Charts.Count; Index++)
                    {
                        int Row = Index / Columns;
                        int Column = Index % Columns;
                        AddChartToGrid(Column, Row, Index);
                    }
                }
            }
            if (GridSuspended) Grid.ResumeLayout();
        }

        /// <summary>
        /// A chart is added to Grid.Controls and docked only the first time. Later calls just move
        /// it with SetCellPosition.
        /// </summary>
        private void AddChartToGrid(int Column, int Row, int Index)
        {
            if (!Grid.Controls.Contains(Charts[Index]))
            {
                Grid.Controls.Add(Charts[Index]);
                Charts[Index].Dock = DockStyle.Fill;
            }
            Grid.SetCellPosition(Charts[Index], new TableLayoutPanelCellPosition(Column, Row));
        }

        private void UpdateRowsAndCollumns()
        {
            UpdateRowsAndCollumns(Charts.Count);
        }

        /// <summary>
        /// This function calculates the best size of Rows and Columns for an equal Distribution of the Charts.
        /// <para>Basically it uses the given aspect ratio (3 by 4) and adds new rows and columns until the Charts actually fit into this space.</para>
        /// </summary>
        /// <param name="Count">Number of Charts that should be Arranged</param>
        private void UpdateRowsAndCollumns(int Count)
        {
            // An empty container gets zero rows, zero columns and zero spare height.
            if (Count == 0)
            {
                EmptyHeight = 0;
                this.Rows = 0;
                this.Columns = 0;
                return;
            }
            int Columns;
            int Rows = 0;
            double Size;
            double NewSize = 0;
            // Adds rows one at a time, with ceil(Count / Rows) columns, and scores each shape by
            // cell size = min(width per column × 3/4, height per row); both divisions are integer
            // divisions. The loop ends when the score drops or one column is left. For 4 charts at
            // 500 × 460, 1 row scores 93.75, 2 rows score 187.5 and 3 rows score 153, so it stops
            // at 3.
            do
            {
                Size = NewSize;
                Rows++;
                Columns = Count / Rows;
                if (Count % Rows != 0) Columns++;
                double WidthBasedSize = (this.Width / Columns) * 3.0 / 4.0;
                double HeightBasedSize = this.Height / Rows;
                NewSize = (WidthBasedSize < HeightBasedSize) ? WidthBasedSize : HeightBasedSize;
            } while ((Columns > 1) && (NewSize >= Size));
            // Steps back to the previous shape, which did not score lower. In the example this
            // restores 2 rows, 2 columns and a score of 187.5. Rows cannot drop to 0 here, because
            // a lower score needs at least two passes.
            if (NewSize < Size)
            {
                Rows--;
                Columns = Count / Rows;
                if (Count % Rows != 0) Columns++;
                double WidthBasedSize = (this.Width / Columns) * 3.0 / 4.0;
                double HeightBasedSize = this.Height / Rows;
                NewSize = (WidthBasedSize < HeightBasedSize) ? WidthBasedSize : HeightBasedSize;
            }
            // The unused height, measured against the whole control's height. In the example,
            // (int)(460 − 2 × 187.5) = 85.
            EmptyHeight = (int)(this.Height - Rows * NewSize);
            this.Columns = Columns;
            this.Rows = Rows;
        }


        /// <summary>
        /// A new value sets RowsChanged, which Rearrange reads and clears. Columns and
        /// ColumnsChanged below work the same way.
        /// </summary>
        private int _Rows;
        private bool RowsChanged;
        private int Rows
        {
            get { return _Rows; }
            set
            {
                if (_Rows != value)
                {
                    _Rows = value;
                    RowsChanged = true;
                }
            }
        }

        private int _Columns;
        private bool ColumnsChanged;
        private int Columns
        {
            get { return _Columns; }
            set
            {
                if (_Columns != value)
                {
                    _Columns = value;
                    ColumnsChanged = true;
                }
            }
        }

        /// <summary>
        /// Recomputes the layout before the base raises SizeChanged. Charts are repositioned only
        /// if the grid shape or the spare height changed.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            Rearrange(false);
            base.OnSizeChanged(e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            // Only charts present at this moment are recoloured, because AddChart does not copy
            // BackColor.
            foreach (UserControl Chart in Charts)
            {
                Chart.BackColor = this.BackColor;
            }
        }

        /// <summary>
        /// Re-raises the click as this control's MouseClick. The arguments pass through unchanged,
        /// so the coordinates are relative to the clicked chart.
        /// </summary>
        void Chart_MouseClick(object sender, MouseEventArgs e)
        {
            this.OnMouseClick(e);
        }

        /// <summary>
        /// The chart drag handlers here and the grid drag handlers below all surface as this
        /// control's DragOver and DragDrop events.
        /// </summary>
        void Chart_DragOver(object sender, DragEventArgs e)
        {
            base.OnDragOver(e);
        }

        void Chart_DragDrop(object sender, DragEventArgs e)
        {
            base.OnDragDrop(e);
        }

        void Grid_DragOver(object sender, DragEventArgs e)
        {
            base.OnDragOver(e);
        }

        void Grid_DragDrop(object sender, DragEventArgs e)
        {
            base.OnDragDrop(e);
        }


        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            titleLabel.ForeColor = this.ForeColor;
        }





        protected override void Dispose(bool disposing)
        {
            // Releasing the factory makes any later AddChart call fail.
            factory = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private SplitContainer titleChartSplitter;
        private TableLayoutPanel Grid;
        private Label titleLabel;

        /// <summary>
        /// The title panel starts collapsed. The grid starts with one row and one column at 100%,
        /// which Rearrange replaces once charts exist.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleChartSplitter = new SplitContainer();
            this.titleLabel = new Label();
            this.Grid = new TableLayoutPanel();
            ((ISupportInitialize)(this.titleChartSplitter)).BeginInit();
            this.titleChartSplitter.Panel1.SuspendLayout();
            this.titleChartSplitter.Panel2.SuspendLayout();
            this.titleChartSplitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleChartSplitter
            // 
            this.titleChartSplitter.Dock = DockStyle.Fill;
            this.titleChartSplitter.IsSplitterFixed = true;
            this.titleChartSplitter.Location = new Point(0, 0);
            this.titleChartSplitter.Margin = new Padding(0);
            this.titleChartSplitter.Name = "titleChartSplitter";
            this.titleChartSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.titleChartSplitter.Panel1.Controls.Add(this.titleLabel);
            this.titleChartSplitter.Panel1Collapsed = true;
            this.titleChartSplitter.Panel1MinSize = 15;
            this.titleChartSplitter.Panel2.Controls.Add(this.Grid);
            this.titleChartSplitter.Size = new Size(500, 460);
            this.titleChartSplitter.SplitterDistance = 27;
            this.titleChartSplitter.SplitterWidth = 1;
            this.titleChartSplitter.TabIndex = 1;
            // 
            // titleLabel
            // 
            this.titleLabel.Dock = DockStyle.Fill;
            this.titleLabel.Font = new Font("Microsoft Sans Serif", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new Point(0, 0);
            this.titleLabel.Margin = new Padding(3);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Padding = new Padding(0, 2, 0, 0);
            this.titleLabel.Size = new Size(500, 27);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "Header";
            this.titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // Grid
            // 
            this.Grid.AllowDrop = true;
            this.Grid.ColumnCount = 1;
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.Grid.Dock = DockStyle.Fill;
            this.Grid.Location = new Point(0, 0);
            this.Grid.Name = "Grid";
            this.Grid.RowCount = 1;
            this.Grid.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.Grid.Size = new Size(500, 460);
            this.Grid.TabIndex = 0;
            this.Grid.DragOver += new DragEventHandler(this.Grid_DragOver);
            this.Grid.DragDrop += new DragEventHandler(this.Grid_DragDrop);
            // 
            // ChartControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.titleChartSplitter);
            this.Name = "ChartControl";
            this.Size = new Size(500, 460);
            this.titleChartSplitter.Panel1.ResumeLayout(false);
            this.titleChartSplitter.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.titleChartSplitter)).EndInit();
            this.titleChartSplitter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }

    public static class ClassExtension
    {
        /// <summary>
        /// Writes each item into Array, starting at index. An array too short for the items throws
        /// IndexOutOfRangeException after the earlier items have been written.
        /// </summary>
        public static void CopyToArray<T>(this IEnumerable<T> Queue, T[] Array, int index = 0)
        {
            var enumerator = Queue.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Array[index++] = enumerator.Current;
            }
        }
    }
}
