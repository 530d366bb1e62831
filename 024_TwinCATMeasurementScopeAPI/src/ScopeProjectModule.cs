/*
 * Holds project-wide trace sources for the scope API, each created on first access and reused
 * afterwards. It also defines the event args that carry an optional set of client channels when an
 * acquisition changes.
 */
using System;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using ClientChannel = TwinCAT.Scope2.ScopeClient.ClientChannel;

namespace TwinCAT.Measurement.Scope.API
{
    internal class AcquisitionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Channels default to null, so callers may raise the event without a channel list.
        /// </summary>
        public AcquisitionChangedEventArgs(ClientChannel[] clientChannels = null)
        {
            ClientChannels = clientChannels;
        }

        public ClientChannel[] ClientChannels { get; }
    }

    /// <summary>
    /// The scope project module.
    /// </summary>
    public static class ScopeProjectModule
    {
        #region Public properties

        private static TcTraceSource _ScopeProjectTrace;
        public static TcTraceSource ScopeProjectTrace
        {
            // Created on first read with the given name and numeric argument. Later reads return
            // the same instance.
            get => _ScopeProjectTrace ?? (_ScopeProjectTrace = new TcTraceSource("ScopeProjectTraceSource", 8449));
        }

        private static TcTraceSource _ScopeProjectMemTrace;
        public static TcTraceSource ScopeProjectMemTrace
        {
            // Separate source for memory tracing, created lazily in the same way.
            get => _ScopeProjectMemTrace ?? (_ScopeProjectMemTrace = new TcTraceSource("ScopeProjectMemoryTraceSource", 8449));
        }

        #endregion Public properties
    }
}
