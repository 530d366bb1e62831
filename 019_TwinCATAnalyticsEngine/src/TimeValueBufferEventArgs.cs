/*
 * Carries the array of time/value pairs that ExternalOutput hands to its ValueUpdate subscribers.
 * The array is stored as given, not copied.
 */
using System;

namespace TwinCAT.Analytics.Engine
{
    public class TimeValueBufferEventArgs : EventArgs
    {
        private TimeValuePair[] _buffer;

        public TimeValuePair[] ValuePairsBuffer { get { return _buffer; } }

        internal TimeValueBufferEventArgs(TimeValuePair[] buffer)
        {
            _buffer = buffer;
        }
    }
}
