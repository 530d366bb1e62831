using System;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Informs clients that channel has been binded or unbinded from sampletime.
    /// </summary>
    public class ChannelBindedArgs : EventArgs
    {
        /// <summary>
        /// Instance of constructor
        /// </summary>
        /// <param name="channel">binded or unbinded data channel</param>
        /// <param name="binded">If true binded if flase unbinded</param>
        public ChannelBindedArgs(Channel channel, bool binded)
        {
            // One type carries both binding and unbinding; handlers must read Binded to tell them
            // apart.
            this.Channel = channel;
            this.Binded = binded;
        }
        
        /// <summary>
        /// Data channel
        /// </summary>
        public Channel Channel
        {
            get;
            private set;
        }
        /// <summary>
        /// If true DataChannel has been binded otherwise unbinded
        /// </summary>
        public bool Binded
        {
            get;
            private set;
        }
    }
}
