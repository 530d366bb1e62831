namespace TwinCAT.Measurement.Scope.Control
{
    using System.Linq;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <summary>
    /// View model of the curve creator opened on a scope chart: the acquisitions of the chart's
    /// channels, in their colours, as curves of a fusion chart, exported as analytics files.
    /// </summary>
    public class ChartCurveCreatorVM : CustomCurveCreatorVM
    {
        private API.Model.Chart _chart;

        public ChartCurveCreatorVM() : base(string.Empty)
        {
        }

        /// <summary>
        /// Shows the channels of the chart instead of the blank curve.
        /// </summary>
        internal void LoadFromChart(API.Model.Chart chart)
        {
            _chart = chart;
            Load();
        }

        protected override void Load()
        {
            if (_chart == null)
            {
                base.Load();
                return;
            }
            Loading = true;
            var project = new DataScoutProject { SuppressMessages = true };
            // The curves' acquisitions join the project's data pool, which Export reads.
            project.AddMember(new DataPool());
            var fusionChart = new YIFusionChart { EnabledSpacingFunction = false };
            project.AddMember(fusionChart);
            var axisGroup = new FusionAxisGroup();
            fusionChart.AddMember(axisGroup);
            foreach (Channel channel in _chart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<Channel>()))
            {
                foreach (Acquisition acquisition in channel.ContainedAcquisitions)
                {
                    var created = new FusionChannel { DisplayColor = channel.DisplayColor };
                    created.AddMember(new AcquisitionInterpreter { Acquisition = acquisition });
                    axisGroup.AddMember(created);
                }
            }
            Project = project;
            ChartPanel = new ChartPanel(fusionChart, ScopeUserSettings.Instance.GeneralOptions.GraphicLibrary, null);
            Loading = false;
        }
    }
}
