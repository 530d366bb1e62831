/*
 * Event args that reuse the add-data shape to ask for a change to a data sequence, carrying a
 * modify option and, if given, an index.
 */
using System;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API
{
    public class UpdateDataSequenceEventArgs : AddDataEventArgs
    {      
        /// <summary>
        /// The base gets a default frame, forward direction, no display clearing, and SourceID -1.
        /// </summary>
        public UpdateDataSequenceEventArgs(DataModifyOptions option)
            : base(default(DisplayFrameEventArgs.ChannelFrame), Direction.Forward, false)
        {
            this.ModifyOption = option;
        }

        /// <summary>
        /// Runs the one-argument constructor first; with that one alone, Index stays 0.
        /// </summary>
        public UpdateDataSequenceEventArgs(DataModifyOptions option, int index)
            :this(option)
        {            
            this.Index = index;
        }

        public DataModifyOptions ModifyOption
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            private set;
        }
    }
}
