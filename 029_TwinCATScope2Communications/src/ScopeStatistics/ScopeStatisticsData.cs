using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    /// <summary>
    /// The acquisitions of a configuration: of every channel of the Y axes and of both sides of
    /// every XY channel.
    /// </summary>
    internal static class ScopeAcquisitions
    {
        internal static List<ScopeChannelAcquisitionSerializable> All(ScopeViewSerializable scope)
        {
            List<ScopeChannelAcquisitionSerializable> list = new List<ScopeChannelAcquisitionSerializable>();
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                list.AddRange(chart.YAxes.SelectMany(y => y.Channels).Select(c => c.Acquisition));
                foreach (ScopeXYChannelSerializable xy in chart.XYAxes.SelectMany(a => a.XYChannels))
                {
                    list.Add(xy.Acquisition);
                    list.Add(xy.XAcquisition);
                }
            }
            return list;
        }

        internal static List<ScopeChannelAcquisitionSerializable> Enabled(ScopeViewSerializable scope)
        {
            return All(scope).Where(a => !a.Disabled).ToList();
        }

        /// <summary>
        /// Rows of data type name and count, in the order the types first occur.
        /// </summary>
        internal static object[,] CountDataTypes(IEnumerable<ScopeChannelAcquisitionSerializable> acquisitions)
        {
            var groups = acquisitions.GroupBy(a => a.DataType.ToString()).ToList();
            object[,] table = new object[groups.Count, 2];
            for (int i = 0; i < groups.Count; i++)
            {
                table[i, 0] = groups[i].Key;
                table[i, 1] = groups[i].Count();
            }
            return table;
        }

        /// <summary>
        /// A sample time in 100 ns ticks as milliseconds, e.g. 10000 gives "1ms".
        /// </summary>
        internal static string SampleTimeText(uint sampleTime)
        {
            return (sampleTime / (double)10000) + "ms";
        }

        internal static string ByteText(double bytes)
        {
            string[] units = { "Byte", "kB", "MB", "GB", "TB" };
            int unit = 0;
            while (bytes >= 1024 && unit < units.Length - 1)
            {
                bytes /= 1024;
                unit++;
            }
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##} {1}", bytes, units[unit]);
        }
    }

    /// <summary>
    /// The size of the configuration, the data rate of its enabled channels and the memory a
    /// recording of the configured record time takes.
    /// </summary>
    public class ScopeStatisticsDataSize : IScopeStatisticsDataSize
    {
        public ScopeStatisticsDataSize(ScopeViewSerializable scope, string fileName)
        {
            // Without a file the size of the configuration is that of its XML text.
            long configSize = !string.IsNullOrEmpty(fileName) && File.Exists(fileName)
                ? new FileInfo(fileName).Length
                : System.Text.Encoding.UTF8.GetByteCount(ScopeXmlSerializer.WriteScopeToString(scope));
            // Each sample of a channel takes its variable size (the array for array channels)
            // and comes once per sample time (100 ns ticks).
            double bytesPerSecond = ScopeAcquisitions.Enabled(scope)
                .Where(a => a.SampleTime > 0)
                .Sum(a => a.VariableSize * 1e7 / a.SampleTime);
            ConfigDataSize = ScopeAcquisitions.ByteText(configSize);
            DataStream = ScopeAcquisitions.ByteText(bytesPerSecond) + "/s";
            MemorySize = ScopeAcquisitions.ByteText(bytesPerSecond * Math.Abs(scope.Operating.RecordTime) / 1e7);
        }

        public string ConfigDataSize { get; }
        public string DataStream { get; }
        public string MemorySize { get; }
    }

    /// <summary>
    /// How many variables of each data type the enabled channels record.
    /// </summary>
    public class ScopeStatisticsDataTypes : IScopeStatisticsDataTypes
    {
        public ScopeStatisticsDataTypes(ScopeViewSerializable scope)
        {
            List<ScopeChannelAcquisitionSerializable> enabled = ScopeAcquisitions.Enabled(scope);
            DataTypes = ScopeAcquisitions.CountDataTypes(enabled);
            TotalVariables = ScopeAcquisitions.All(scope).Count;
            TotalCollectedVariables = enabled.Count;
        }

        public object[,] DataTypes { get; }
        public int TotalVariables { get; }
        public int TotalCollectedVariables { get; }
    }

    /// <summary>
    /// The data types of the enabled channels for each sample time, shortest first.
    /// </summary>
    public class ScopeStatisticsDetails : IScopeStatisticsDetails
    {
        public ScopeStatisticsDetails(ScopeViewSerializable scope)
        {
            DataTypeInfos = ScopeAcquisitions.Enabled(scope)
                .GroupBy(a => a.SampleTime)
                .OrderBy(g => g.Key)
                .Select(g => (IDetailedInfos)new DetailedInfos
                {
                    SampleTime = ScopeAcquisitions.SampleTimeText(g.Key),
                    DataTypes = ScopeAcquisitions.CountDataTypes(g),
                    Total = g.Count().ToString()
                })
                .ToList();
        }

        public List<IDetailedInfos> DataTypeInfos { get; }

        private class DetailedInfos : IDetailedInfos
        {
            public object[,] DataTypes { get; set; }
            public string SampleTime { get; set; }
            public string Total { get; set; }
        }
    }
}
