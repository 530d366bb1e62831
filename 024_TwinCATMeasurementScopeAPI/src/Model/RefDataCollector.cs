namespace TwinCAT.Measurement.Scope.API.Model
{
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// Holds the reference data of a chart layer: the acquisition interpreters whose recorded data
    /// the layer shows beside the live data.
    /// </summary>
    public class RefDataCollector : ScopeMemberContainerBase
    {
        public RefDataCollector()
        {
            Name = "Reference Data Collector";
            Suffix = ".svrfdc";
        }

        public RefDataCollector(RefDataCollector org)
            : base(org)
        {
        }
    }
}
