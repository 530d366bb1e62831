using System;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// A time range the user selected within a record.
    /// </summary>
    internal class RngSelectionElementVM : ModelBase
    {
        private DateTime _startTime;
        private DateTime _endTime;

        public RngSelectionElementVM(DateTime startTime, DateTime endTime)
        {
            // The constructor raises no change, and nothing checks that the start precedes the
            // end.
            _startTime = startTime;
            _endTime = endTime;
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                // An equal value raises no change.
                if (_startTime != value)
                {
                    _startTime = value;
                    RaisePropertyChanged("StartTime");
                }
            }
        }

        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    RaisePropertyChanged("EndTime");
                }
            }
        }
    }
}
