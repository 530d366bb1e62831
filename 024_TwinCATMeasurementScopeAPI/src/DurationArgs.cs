using System;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Provides the Layer duration to the Clients/Controller
    /// </summary>
    class DurationArgs : EventArgs
    {
        /// <summary>
        /// The initial constructor call
        /// </summary>

        internal DurationArgs()
        {
            // By default the own duration is used, with a length of 0.
            UseParentDuration = false;
            // Handlers overwrite both values to report the duration back.
            DurationLength = (long)0;
        }

        /// <summary>
        /// Determins if the Parent Duration must be used
        /// </summary>

        internal bool UseParentDuration
        {
            get;
            set;
        }

        /// <summary>
        /// The Duration value
        /// </summary>

        internal long DurationLength
        {
            get;
            set;
        }
    }
}
