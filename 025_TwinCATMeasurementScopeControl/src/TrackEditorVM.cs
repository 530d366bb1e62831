namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Scope2.Communications;
    using ChartControl = TwinCAT.Scope2.Charting.ChartingBase.ChartControl;

    /// <summary>
    /// View model of one track editor: owns the chart shown above the track list, drawn with the
    /// chosen graphic library, and tells the views when the editor's tracks are reordered.
    /// </summary>
    public class TrackEditorVM : ColorViewModelBase
    {
        private readonly GraphicLibrary _GraphicLibrary;
        private readonly Action<Exception> _DXError;
        private ChartControl _chartControl;

        public TrackEditorVM(TrackEditor project, GraphicLibrary graphicLibrary, Action<Exception> dxError)
        {
            Project = project;
            _GraphicLibrary = graphicLibrary;
            _DXError = dxError;
            Project.ReOrdered += Project_ReOrdered;
            ChartControl = new ChartControl();
        }

        public TrackEditor Project { get; }

        /// <summary>Vertical offset of the track list, reported by the view.</summary>
        public double VerticalScrollOffset { get; set; }

        public event EventHandler BeforeChartControlChanged;
        public event EventHandler ChartControlChanged;
        public event EventHandler RefreshTracksStarted;
        public event EventHandler RefreshTracksEnded;

        public ChartControl ChartControl
        {
            get { return _chartControl; }
            private set
            {
                if (_chartControl != value)
                {
                    BeforeChartControlChanged?.Invoke(this, EventArgs.Empty);
                    _chartControl = value;
                    if (_chartControl != null)
                    {
                        _chartControl.BackColor = ConvertColor(BackgroundColor);
                        _chartControl.AddChart(_GraphicLibrary, null, _DXError);
                    }
                    RaisePropertyChanged(nameof(ChartControl));
                    ChartControlChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected internal override void OnBackgroundColorChanged()
        {
            base.OnBackgroundColorChanged();
            if (_chartControl != null)
                _chartControl.BackColor = ConvertColor(BackgroundColor);
        }

        private void Project_ReOrdered(object sender, EventArgs e)
        {
            RefreshTracksStarted?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(Project));
            RefreshTracksEnded?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                Project.ReOrdered -= Project_ReOrdered;
                var chartControl = _chartControl;
                ChartControl = null;
                chartControl?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
