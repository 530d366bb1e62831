using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Measurement.Export.Utilities
{
    public class IoTFileSourceConfiguration : SourceConfiguration
    {
        public IoTFileSourceConfiguration(string originPath, IEnumerable<string> symbols)
        {
            OriginPath = originPath;
            // The names are copied once, so later changes to the passed sequence are not seen.
            Symbols = symbols.ToList();
        }

        /// <summary>The folder of the analytics files.</summary>
        public string OriginPath { get; }
        /// <summary>Full names of the symbols to export.</summary>
        public List<string> Symbols { get; }

        public override ISource CreateSource(long startTime, long endTime)
        {
            // Each call makes a new source for the given time range.
            return new IoTFileSource(this, startTime, endTime);
        }
    }
}
