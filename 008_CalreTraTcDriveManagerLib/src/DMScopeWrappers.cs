using System.Collections.Generic;
using CalreTra.TcBaseData;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// A scope chart of one drive channel as the drive manager describes it for the scope adapter:
    /// its value axes, each with the channels (ADS addresses of process data or NC values) recorded
    /// on it.
    /// </summary>
    public class DMScopeChartWrapper
    {
        public DMScopeChartWrapper(int nChannel)
        {
            this.ChannelNr = nChannel;
            this.Axes = new List<DMScopeAxisWrapper>();
        }

        /// <summary>Drive channel the chart belongs to.</summary>
        public int ChannelNr { get; private set; }

        public string Name { get; set; }

        public List<DMScopeAxisWrapper> Axes { get; private set; }

        /// <summary>A copy of the chart with the same axes (the axes themselves are shared).</summary>
        public object Clone()
        {
            DMScopeChartWrapper copy = (DMScopeChartWrapper)MemberwiseClone();
            copy.Axes = new List<DMScopeAxisWrapper>(this.Axes);
            return copy;
        }
    }

    /// <summary>A value axis of a scope chart with its channels and the scales offered for it.</summary>
    public class DMScopeAxisWrapper
    {
        public DMScopeAxisWrapper()
        {
            this.Enabled = true;
            this.Channels = new List<DMScopeChannelWrapper>();
            this.AvailableScales = new List<DMScopeScale>();
            this.SelectedDMScopeScale = new DMScopeScale();
        }

        public string Name { get; set; }

        public string Caption { get; set; }

        /// <summary>ARGB colour of the axis.</summary>
        public int ColorValue { get; set; }

        public bool Enabled { get; set; }

        public List<DMScopeChannelWrapper> Channels { get; private set; }

        public List<DMScopeScale> AvailableScales { get; private set; }

        /// <summary>The scale the axis' channels are recorded with (factor 1 until one is chosen).</summary>
        public DMScopeScale SelectedDMScopeScale { get; set; }

        /// <summary>Drops the offered scales and goes back to the unscaled one.</summary>
        public void ResetAvailableScales()
        {
            this.AvailableScales.Clear();
            this.SelectedDMScopeScale = new DMScopeScale();
        }
    }

    /// <summary>One recorded value: where it is read over ADS, its type and scale.</summary>
    public class DMScopeChannelWrapper
    {
        /// <param name="pdoEntry">The process data entry the channel records, or null for a value that is no process data (NC).</param>
        public DMScopeChannelWrapper(EtherCATSlavePdoEntryType pdoEntry)
        {
            this.Entry = pdoEntry;
            this.ScaleFactor = 1.0;
        }

        public EtherCATSlavePdoEntryType Entry { get; private set; }

        public string Name { get; set; }

        public int ColorValue { get; set; }

        public DMScopeWrapperDataType DataType { get; set; }

        public string SymbolName { get; set; }

        /// <summary>Size of the value in bytes.</summary>
        public uint VariableSize { get; set; }

        public double ScaleFactor { get; set; }

        public AmsNetId AmsNetId { get; set; }

        public int TargetPort { get; set; }

        public uint IndexGroup { get; set; }

        public uint IndexOffset { get; set; }
    }

    /// <summary>A scale of an axis: factor from the raw value and the unit it gives.</summary>
    public class DMScopeScale
    {
        public DMScopeScale()
        {
            this.ScaleFactor = 1.0;
        }

        public string Caption { get; set; }

        public double ScaleFactor { get; set; }

        public string UnitNumerator { get; set; }

        public string UnitDenominator { get; set; }
    }
}
