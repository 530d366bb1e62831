namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// What an export writes: the file, format, time range, channels and images.
    /// </summary>
    public class ExportConfiguration
    {
    }
}
