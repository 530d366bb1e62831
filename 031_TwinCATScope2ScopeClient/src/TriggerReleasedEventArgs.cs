using System;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// Thrown when the trigger has been released 
    /// </summary>
    public class TriggerReleasedEventArgs : EventArgs
    {
        /// <summary>
        /// the trigger that has been released
        /// </summary>
        public TriggerGroup Releaser;

        /// <summary>
        /// the time when the trigger has been released
        /// </summary>
        public long Timestamp;

        /// <summary>
        /// constructer (should not be called by the user)
        /// </summary>
        /// <param name="releaser">the trigger that has been released</param>
        /// <param name="timestamp">the time when the trigger has been released</param>
        public TriggerReleasedEventArgs(TriggerGroup releaser, long timestamp)
        {
            this.Releaser = releaser;
            this.Timestamp = timestamp;
        }
    }
}
