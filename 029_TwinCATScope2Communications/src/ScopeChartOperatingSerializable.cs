/*
 * Stores a single chart display width as a long. The default constructor sets 100000000, and the
 * interface constructor copies DisplayWidth from another IScopeChartOperating instead of chaining
 * to the default.
 */
namespace TwinCAT.Scope2.Communications
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class ScopeChartOperatingSerializable : ScopeSerializableBase, IScopeChartOperating
    {
        public ScopeChartOperatingSerializable()
        {
            this.displayWidth = 100000000;
        }

        public ScopeChartOperatingSerializable(IScopeChartOperating iops)
        {
            this.displayWidth = iops.DisplayWidth;
        }

        private long displayWidth;
        public long DisplayWidth
        {
            get { return this.displayWidth; }
            set { this.displayWidth = value; }
        }
    }
}
