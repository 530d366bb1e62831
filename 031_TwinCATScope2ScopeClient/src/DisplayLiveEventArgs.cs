using System;

namespace TwinCAT.Scope2.ScopeClient
{

    /// <summary>
    /// The EventArgs for the DisplayGroup.DisplayRunning event
    /// </summary>
    public class DisplayLiveEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are fixed at construction; the args carry a snapshot of the display state
        /// when the event was raised.
        /// </summary>
        private bool live;
        private bool overload;

        /// <summary>
        /// wether the display is running or not
        /// </summary>
        public bool Live { get { return this.live; } }

        /// <summary>
        /// wether the display group has received data recently or not.
        /// </summary>
        public bool Overload { get { return this.overload; } }

        /// <summary>
        /// creates the event args
        /// </summary>
        /// <param name="live">wether the display is running</param>
        /// <param name="overload">wether the display group has received data recently</param>
        public DisplayLiveEventArgs(bool live, bool overload)
        {
            this.live = live;
            // Overload is reported independently of Live, so a handler may see any combination of
            // the two flags.
            this.overload = overload;
        }
    }

}
