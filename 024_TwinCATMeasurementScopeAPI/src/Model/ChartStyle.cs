namespace TwinCAT.Measurement.Scope.API.Model
{
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// The look of a chart: its title, tool tips and stacked axes; holds the chart's menu and zoom
    /// styles.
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
    }
}
