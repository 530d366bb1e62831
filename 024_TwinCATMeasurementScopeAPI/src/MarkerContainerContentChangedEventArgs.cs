using System;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Either container may be whatever the caller passes, including null; nothing here checks
    /// them.
    /// </summary>
    public class MarkerContainerContentChangedEventArgs : EventArgs
    {
        public MarkerContainerContentChangedEventArgs(MarkerContainer add, MarkerContainer rem)
        {
            Added = add;
            Removed = rem;
        }

        /// <summary>
        /// Get or set over- or to added markers
        /// </summary>
        public MarkerContainer Added { get; private set; }

        /// <summary>
        /// Get or set removed markers
        /// </summary>
        public MarkerContainer Removed { get; private set; }
    }
}
