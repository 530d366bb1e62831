namespace TwinCAT.Measurement.Scope.API.Model
{
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// How a chart zooms: whether the Y axis zooms with it and whether its axes scale on a zoom.
    /// </summary>
    public class ChartZoomStyle : ScopeMemberBase
    {
        public ChartZoomStyle()
        {
            Name = "Zoom Style";
            Suffix = ".svczs";
        }

        public ChartZoomStyle(ChartZoomStyle org)
            : base(org)
        {
        }
    }
}
