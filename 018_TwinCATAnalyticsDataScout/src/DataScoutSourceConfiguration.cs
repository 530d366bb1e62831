/*
 * Wraps a TrackEditor as an export source configuration: it keeps the editor passed at
 * construction and, when a source is requested, builds a DataScoutSource around this
 * configuration.
 */
using TwinCAT.Measurement.Export.Utilities;

namespace TwinCAT.Analytics.DataScout
{
    public class DataScoutSourceConfiguration : SourceConfiguration
    {
        private TrackEditor _dataScout;

        public DataScoutSourceConfiguration(TrackEditor dataScout)
        {
            _dataScout = dataScout;
        }

        public TrackEditor DataScout => _dataScout;

        public override ISource CreateSource(long startTime, long endTime)
        {
            return new DataScoutSource(this);
        }
    }
}
