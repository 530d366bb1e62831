namespace TwinCAT.Measurement.Scope.API.Model
{
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// Collects the data of a chart layer again and again, each time from a new anchor time.
    /// </summary>
    public class RepeatDataCollector : ScopeMemberContainerBase
    {
        public RepeatDataCollector()
        {
            Name = "Repeat Data Collector";
            Suffix = ".svrdc";
        }

        public RepeatDataCollector(RepeatDataCollector org)
            : base(org)
        {
        }
    }
}
