using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Provides data frame for plugin clients 
    /// </summary>
    public class OrderDataEventArgs : EventArgs
    {
        /// <summary>
        /// Instance of frame request event
        /// </summary>
        /// <param name="start">start of time axis in ticks</param>
        /// <param name="end">end of time axis in ticks</param>
        /// <param name="channel">Channel wich data should be provided</param>
        public OrderDataEventArgs(long start, long end, ClientChannel channel)
        {
            // Start and end are ticks on the time axis and bound the requested frame.
            Start = start;
            End = end;
            Channel = channel;
        }

        /// <summary>
        /// Start of visible timeframe
        /// </summary>
        public long Start
        {
            get; 
            private set;
        }
        /// <summary>
        /// end of visible timeframe
        /// </summary>
        public long End
        {
            get;
            private set;
        }

        /// <summary>
        /// Programming communication interface of requested channel
        /// </summary>
        public ClientChannel Channel
        {
            get;
            private set;
        }

        /// <summary>
        /// Provides client framebuffer
        /// </summary>
        public SingleChannelFrame Frame
        {
            // A handler fills Frame; it stays null when no handler provides data.
            get;
            set;
        }
    }
}
