// Stand-in for the TwinCAT.PlugInFramework library: the plug-in contracts that the host program
// drives (only the members that the host part below and the plug-ins call or implement).
namespace TwinCAT.PlugInFramework
{
    using System;
    using System.Collections.Generic;
    using TwinCAT.Core;

    public enum ConnectReason
    {
        Startup
    }

    public enum ShutdownReason
    {
        ApplicationExit
    }

    public enum ShutDownQueryHint
    {
        None
    }

    /// <summary>Looks up the plug-ins registered in a container.</summary>
    public interface IGetService
    {
        IPlugIn GetService(string serviceName);
        IPlugIn GetService(Type type);
        IPlugIn GetService(Guid guid);
        bool TryGetService(string serviceName, out IPlugIn service);
        bool TryGetService(Guid guid, out IPlugIn service);
        bool TryGetService(Type type, out IPlugIn service);
        IList<IPlugIn> LookupServices(Type type);
    }

    public interface IServiceContainer : IGetService
    {
    }

    /// <summary>A component that the container connects, starts and disconnects.</summary>
    public interface IPlugIn
    {
        string PlugInName { get; }
        bool Registered { get; set; }
        void OnConnection(IServiceContainer componentContainer, ConnectReason connectReason, IProgressProvider progress);
        void OnStartupComplete(IProgressProvider progress);
        void OnStartupCompleted(IProgressProvider progress);
        bool QueryShutdown(ShutdownReason shutdownReason, ShutDownQueryHint commandMode, IProgressProvider progress);
        void BeforeDisconnect();
        void OnDisconnection(IProgressProvider progress);
    }

    public interface IPlugInMetadata
    {
        Guid PlugInGuid { get; }
    }

    public class PlugInEventArgs : EventArgs
    {
        public PlugInEventArgs(IPlugIn plugIn)
        {
            PlugIn = plugIn;
        }

        public IPlugIn PlugIn { get; private set; }
    }

    /// <summary>Thrown when a plug-in that is shutting down is asked to connect or start.</summary>
    public class PlugInShutDownException : Exception
    {
        public PlugInShutDownException(IPlugIn plugIn)
            : base(string.Format("Plug-in '{0}' is shutting down.", plugIn.PlugInName))
        {
            PlugIn = plugIn;
        }

        public IPlugIn PlugIn { get; private set; }
    }
}
