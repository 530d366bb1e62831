using System;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Highlight Channel range event args.
    /// </summary>
    class HighlightChannelRangeEventArgs : EventArgs
    {
        /// <summary>
        /// Highlight Channel range event args.
        /// </summary>
        /// <param name="highlightChannelRange">Highlight Channel range</param>
        internal HighlightChannelRangeEventArgs(HighlightChannelRangeDD highlightChannelRange)
        {
            // A get-only property, so this is the only place the range can be set.
            HighlightChannelRange = highlightChannelRange;
        }

        /// <summary>
        /// Get HighlightChannelRange
        /// </summary>
        internal HighlightChannelRangeDD HighlightChannelRange
        {
            get;
        }
    }
}
