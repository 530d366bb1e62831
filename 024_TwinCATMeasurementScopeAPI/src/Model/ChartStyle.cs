namespace TwinCAT.Measurement.Scope.API.Model
{
    using System.ComponentModel;
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// The look of a chart: its title, tool tips and stacked axes; holds the chart's menu and zoom styles.
    /// </summary>
    public class ChartStyle : ScopeMemberContainerBase
    {
        public ChartStyle()
        {
            Name = "Chart Style";
            Suffix = ".svcs";
        }

        public ChartStyle(ChartStyle org)
            : base(org)
        {
        }

        private bool _showName = true;

        /// <summary>
        /// Whether the chart shows its name as title.
        /// </summary>
        [ResourceCategory("Common")]
        [ResourceDisplayName("ChartStyle.ShowName")]
        [ResourceDescription("ChartStyle.ShowName")]
        public bool ShowName
        {
            get { return _showName; }
            set
            {
                if (_showName != value)
                {
                    Change(nameof(ShowName), _showName, value, v => { RaisePropertyChanging(nameof(ShowName)); _showName = v; RaisePropertyChanged(nameof(ShowName), true); ShowNameChanged?.Invoke(this, System.EventArgs.Empty); });
                }
            }
        }

        private bool _toolTipEnabled = true;

        /// <summary>
        /// Whether the chart shows tool tips with the values under the mouse.
        /// </summary>
        [ResourceCategory("Behaviour")]
        [ResourceDisplayName("ChartStyle.ToolTipEnabled")]
        [ResourceDescription("ChartStyle.ToolTipEnabled")]
        public bool ToolTipEnabled
        {
            get { return _toolTipEnabled; }
            set
            {
                if (_toolTipEnabled != value)
                {
                    Change(nameof(ToolTipEnabled), _toolTipEnabled, value, v => { RaisePropertyChanging(nameof(ToolTipEnabled)); _toolTipEnabled = v; RaisePropertyChanged(nameof(ToolTipEnabled), true); });
                }
            }
        }

        private bool _stackedAxes = false;

        /// <summary>
        /// Whether the value axes of the chart are stacked above each other.
        /// </summary>
        [ResourceCategory("Behaviour")]
        [ResourceDisplayName("ChartStyle.StackedAxes")]
        [ResourceDescription("ChartStyle.StackedAxes")]
        public bool StackedAxes
        {
            get { return _stackedAxes; }
            set
            {
                if (_stackedAxes != value)
                {
                    Change(nameof(StackedAxes), _stackedAxes, value, v => { RaisePropertyChanging(nameof(StackedAxes)); _stackedAxes = v; RaisePropertyChanged(nameof(StackedAxes), true); StackedAxesChanged?.Invoke(this, System.EventArgs.Empty); });
                }
            }
        }

        private float _gradientBackground = 1f;

        /// <summary>
        /// Share of the back colour in the background shade (0..1); 1 draws a plain background.
        /// </summary>
        public float GradientBackground
        {
            get { return _gradientBackground; }
            set
            {
                if (_gradientBackground != value)
                {
                    Change(nameof(GradientBackground), _gradientBackground, value, v => { RaisePropertyChanging(nameof(GradientBackground)); _gradientBackground = v; RaisePropertyChanged(nameof(GradientBackground), true); GradientBackgroundChanged?.Invoke(this, System.EventArgs.Empty); });
                }
            }
        }

        public event System.EventHandler ShowNameChanged, StackedAxesChanged, GradientBackgroundChanged;

        /// <summary>
        /// Which of the style's properties the chart offers.
        /// </summary>
        internal VisibleChartStyleProperties VisibleProperties { get; set; }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is ChartStyle source)
            {
                _showName = source._showName;
                _toolTipEnabled = source._toolTipEnabled;
                _stackedAxes = source._stackedAxes;
                _gradientBackground = source._gradientBackground;
            }
        }
    }
}
