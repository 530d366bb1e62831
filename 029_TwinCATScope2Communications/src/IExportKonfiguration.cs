using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// What to export: the time span, the channels, the file and the format with its settings.
    /// </summary>
    public interface IExportKonfiguration
    {
        long ExportStartTime { get; set; }
        long ExportEndTime { get; set; }
        bool Silent { get; set; }
        ExportFormat Format { get; }
        FormatProperties Format_Properties { get; set; }
        List<IScopeChannel> Channels { get; set; }
        string FilePath { get; set; }
        string ScopeName { get; set; }
        IScopeView ScopeView { get; set; }
        int SamplesPerBlock { get; set; }
        int BlockTimeOut { get; set; }
    }
}
