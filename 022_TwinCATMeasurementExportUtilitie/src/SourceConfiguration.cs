namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// What an export reads; the export job creates its source for the time range from it.
    /// </summary>
    public abstract class SourceConfiguration
    {
        public abstract ISource CreateSource(long startTime, long endTime);
    }
}
