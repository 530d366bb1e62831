using System;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Find data event args.
    /// </summary>
    abstract class FindDataArgs : EventArgs
    {
        /// <summary>
        /// Base for lookup requests: the sender fixes the timestamp and a handler writes the result
        /// into Data.
        /// </summary>
        internal FindDataArgs(long timestamp)
        {
            Timestamp = timestamp;
        }

        /// <summary>
        /// Get the timestamp
        /// </summary>
        internal long Timestamp
        {
            get;
            private set;
        }

        /// <summary>
        /// Get or set the found data
        /// </summary>
        internal object Data
        {
            // Stays null when no handler finds data for the timestamp.
            get;
            set;
        }
    }

    /// <summary>
    /// Find data event args.
    /// </summary>
    class FindServerDataArgs : FindDataArgs
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FindServerDataArgs"/> class.
        /// </summary>
        /// <param name="relatedClientChannel">The <see cref="ClientChannel">clientChannel</see> owning the data object requested.</param>
        /// <param name="timestamp">The timestamp to find</param>
        internal FindServerDataArgs(ClientChannel relatedClientChannel, long timestamp)
            : base(timestamp)
        {
            // Requests data from the server for one client channel at Timestamp.
            DataRelatedClientChannel = relatedClientChannel;
        }

        /// <summary>
        /// Gets the owning <see cref="ClientChannel"/> object.
        /// </summary>
        internal ClientChannel DataRelatedClientChannel
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Find chartlayer data event args.
    /// </summary>
    class FindChartLayerDataArgs : FindDataArgs
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FindChartLayerDataArgs"/> class.
        /// </summary>
        /// <param name="chartLayer">Owning<see cref = "ChartLayer">chartLayer</see> of the data object requested.</param>
        /// <param name="sequence">Owning <see cref="Sequence">sequence</see>  of the data object requested.</param>
        /// <param name="timestamp">The timestamp to find</param>
        internal FindChartLayerDataArgs(ChartLayer chartLayer, Sequence sequence, long timestamp)
            : base(timestamp)
        {
            // Requests data from one sequence of a chart layer at Timestamp.
            ChartLayer = chartLayer;
            Sequence = sequence;
        }

        /// <summary>
        /// Gets the owning <see cref="ChartLayer">chartLayer</see>.
        /// </summary>
        internal ChartLayer ChartLayer
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the owning <see cref="Sequence">Sequence</see> .
        /// </summary>
        internal Sequence Sequence
        {
            get;
            private set;
        }

    }

    /// <summary>
    /// Provides arguments for retrievement of time on position of current data set
    /// </summary>
    class GetChannelTimeArgs : EventArgs
    {
        /// <summary>
        /// The position is fixed on creation; a handler answers through Time.
        /// </summary>
        private int _position;
        /// <summary>
        /// Instanve of <see cref="GetChannelTimeArgs"/> class
        /// </summary>
        /// <param name="position">Position of data set</param>
        public GetChannelTimeArgs(int position)
        {
            _position = position;
        }

        /// <summary>
        /// Position of data set
        /// </summary>
        public int Position 
        {
            get { return _position; }
        }

        /// <summary>
        /// Stays 0 when no handler sets it.
        /// </summary>
        private long _time;
        /// <summary>
        /// Time of current data set
        /// </summary>
        public long Time
        {
            get { return _time; }
            set { _time = value; }
        }
    }
}
