namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Communications;
    using Chart = TwinCAT.Measurement.Scope.API.Model.Chart;

    /// <summary>
    /// The panel of one chart in a project panel tab: it shows the view that
    /// <see cref="ChartControlFactory"/> makes for the chart and hands on its colours and events.
    /// </summary>
    public class ChartPanel : UserControl
    {
        private readonly GraphicLibrary graphicLibrary;
        private readonly Action<Exception> dxMemoryError;
        private Chart modelChart;
        private bool autoInvokeDisplayControl;
        private Size minCanvasSize;
        private Action openCommentWindow;

        public ChartPanel(Chart chart, GraphicLibrary graphicLibrary, Action<Exception> DXMemoryError = null)
        {
            this.graphicLibrary = graphicLibrary;
            this.dxMemoryError = DXMemoryError;
            this.AllowDrop = true;
            ModelChart = chart;
        }

        /// <summary>The view of the chart (null while no chart is set or for a chart type with no view).</summary>
        public ChartControlBase ChartControl { get; private set; }

        /// <summary>Raised when the curve editor is asked for on this chart.</summary>
        public event EventHandler OpenCurveEditor;

        public event EventHandler<MeasurementMemberBase> Member_Clicked;

        /// <summary>Raised when the chart asks for exactly spaced samples (see the curve creators).</summary>
        public event EventHandler<ExactSpacingArgs> StartExactSpacingChanges;

        /// <summary>The chart shown; setting another one replaces the view, null removes it.</summary>
        public Chart ModelChart
        {
            get { return modelChart; }
            set
            {
                if (modelChart == value)
                    return;
                RemoveChartControl();
                modelChart = value;
                if (modelChart != null)
                    AddChartControl();
            }
        }

        public Color TextColor
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }

        public Color TextBoxBackColor { get; set; }

        public Color SelectedColor { get; set; }

        public Color GridSplitColor { get; set; }

        public Color HotColor { get; set; }

        public Color SplitterColor { get; set; }

        /// <summary>While set, the charts are refreshed inside a WPF host (data is suspended while docking).</summary>
        public bool SupportWPFRefresh { get; set; }

        public bool AutoInvokeDisplayControl
        {
            get { return autoInvokeDisplayControl; }
            set
            {
                autoInvokeDisplayControl = value;
                if (ChartControl != null)
                    ChartControl.AutoInvokeDisplayControl = value;
            }
        }

        public Size MinCanvasSize
        {
            get { return minCanvasSize; }
            set
            {
                minCanvasSize = value;
                if (ChartControl is Presenter.ChartPresenter presenter)
                    presenter.MinCanvasSize = value;
            }
        }

        public Action OpenCommentWindow
        {
            get { return openCommentWindow; }
            set
            {
                openCommentWindow = value;
                if (ChartControl != null)
                    ChartControl.OpenCommentWindow = value;
            }
        }

        private void AddChartControl()
        {
            ChartControl = ChartControlFactory.GetChartControl(modelChart, graphicLibrary, dxMemoryError);
            if (ChartControl == null)
                return;
            ChartControl.AutoInvokeDisplayControl = autoInvokeDisplayControl;
            ChartControl.OpenCommentWindow = openCommentWindow;
            if (ChartControl is Presenter.ChartPresenter presenter && !minCanvasSize.IsEmpty)
                presenter.MinCanvasSize = minCanvasSize;
            ChartControl.Chart = modelChart;
            ChartControl.DragOver += ChartControl_DragOver;
            ChartControl.DragDrop += ChartControl_DragDrop;
            ChartControl.Member_Clicked += ChartControl_Member_Clicked;
            UserControl view = ChartControl.UserControl;
            view.Dock = DockStyle.Fill;
            Controls.Add(view);
        }

        private void RemoveChartControl()
        {
            if (ChartControl == null)
                return;
            ChartControl.DragOver -= ChartControl_DragOver;
            ChartControl.DragDrop -= ChartControl_DragDrop;
            ChartControl.Member_Clicked -= ChartControl_Member_Clicked;
            Controls.Remove(ChartControl.UserControl);
            ChartControl.Dispose();
            ChartControl = null;
        }

        private void ChartControl_DragOver(object sender, DragEventArgs e) => OnDragOver(e);

        private void ChartControl_DragDrop(object sender, DragEventArgs e) => OnDragDrop(e);

        private void ChartControl_Member_Clicked(object sender, MeasurementMemberBase e) => Member_Clicked?.Invoke(this, e);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ModelChart = null;
            base.Dispose(disposing);
        }
    }
}
