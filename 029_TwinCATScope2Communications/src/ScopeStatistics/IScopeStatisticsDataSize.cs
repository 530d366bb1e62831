using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// Reports configuration data size, data stream and memory size, each read-only and already a
    /// string.
    /// </summary>
    public interface IScopeStatisticsDataSize
    {
        string ConfigDataSize { get; }
        string DataStream { get; }
        string MemorySize { get; }
    }
}
