// Stand-in for the TwinCAT.PlugInFramework library: the base of plug-ins that exist once per
// process.
namespace TwinCAT.PlugInFramework
{
    using System;
    using TwinCAT.Core;

    /// <summary>
    /// One instance of T per process: the first one constructed, or one created on the first
    /// read of Instance.
    /// </summary>
    public abstract class SingletonPlugIn<T> : IPlugIn, IPlugInMetadata where T : class, new()
    {
        private static T _instance;
        private readonly string _name;
        private readonly Guid _guid;
        private readonly Version _version;
        private IServiceContainer _container;
        private bool _ready;

        protected SingletonPlugIn(string name, Guid guid, Version version)
        {
            _name = name;
            _guid = guid;
            _version = version;
            if (_instance == null)
                _instance = this as T;
        }

        public static T Instance
        {
            get { return _instance ?? (_instance = new T()); }
        }

        public string PlugInName
        {
            get { return _name; }
        }

        public Guid PlugInGuid
        {
            get { return _guid; }
        }

        public Version PlugInVersion
        {
            get { return _version; }
        }

        /// <summary>The container that connected this plug-in, or null.</summary>
        public IServiceContainer PlugInManager
        {
            get { return _container; }
        }

        public bool Registered { get; set; }

        public bool IsPlugInReady
        {
            get { return _ready; }
        }

        public virtual void OnConnection(IServiceContainer componentContainer, ConnectReason connectReason, IProgressProvider progress)
        {
            _container = componentContainer;
            Done(progress);
        }

        public virtual void OnStartupComplete(IProgressProvider progress)
        {
            Done(progress);
        }

        public virtual void OnStartupCompleted(IProgressProvider progress)
        {
            _ready = true;
            Done(progress);
        }

        public virtual bool QueryShutdown(ShutdownReason shutdownReason, ShutDownQueryHint commandMode, IProgressProvider progress)
        {
            Done(progress);
            return true;
        }

        public virtual void BeforeDisconnect()
        {
            _ready = false;
        }

        public virtual void OnDisconnection(IProgressProvider progress)
        {
            _container = null;
            Registered = false;
            Done(progress);
        }

        private static void Done(IProgressProvider progress)
        {
            if (progress != null)
                progress.ProgressPercentage = 100.0;
        }
    }
}
