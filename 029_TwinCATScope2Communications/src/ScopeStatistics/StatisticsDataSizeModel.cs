namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// Data sizes given in bytes (the data stream in bytes per second), shown as texts.
    /// </summary>
    public class StatisticsDataSizeModel : IScopeStatisticsDataSize
    {
        public StatisticsDataSizeModel(ulong memorySize, ulong configDataSize, ulong dataStream)
        {
            MemorySize = ScopeAcquisitions.ByteText(memorySize);
            ConfigDataSize = ScopeAcquisitions.ByteText(configDataSize);
            DataStream = ScopeAcquisitions.ByteText(dataStream) + "/s";
        }

        public string ConfigDataSize { get; }
        public string DataStream { get; }
        public string MemorySize { get; }
    }
}
