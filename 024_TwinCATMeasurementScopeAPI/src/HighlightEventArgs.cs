using System;
using System.Collections.Generic;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Provides data to highlight event    
    /// </summary>
    public class HighlightEventArgs: EventArgs
    {       
        /// <summary>
        /// Provides Interpreter(Highlights) to client
        /// </summary>
        /// <param name="Interpreter">Interpreter marking range to highlight</param>
        public HighlightEventArgs(params AcquisitionInterpreter[] Interpreter)
        {
            // With params, a call with no interpreters gives an empty array, not null.
            this.Interpreter = Interpreter;
        }        

        /// <summary>
        /// List of highlighted intervalls in time axis
        /// </summary>
        public AcquisitionInterpreter[] Interpreter
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Provides data to time based highlight event
    /// </summary>
    public class HighlightTimeEventArgs : HighlightEventArgs
    {
        /// <summary>
        /// Provides Interpreter(Highlights) to client
        /// </summary>
        /// <param name="startTime">Start of highlight region</param>
        /// <param name="endTime">End of highlight region</param>
        /// <param name="Interpreter">Interpreter list</param>
        public HighlightTimeEventArgs(long startTime, long endTime, params AcquisitionInterpreter[] Interpreter)
            : base(Interpreter)
        {
            // Start and end of the highlight are stored unchanged and are not checked for order.
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Start of highlight region
        /// </summary>
        public long StartTime
        {
            get;
            private set;
        }

        /// <summary>
        /// End of highlight region
        /// </summary>
        public long EndTime
        {
            get;
            private set;
        }
    }
}
