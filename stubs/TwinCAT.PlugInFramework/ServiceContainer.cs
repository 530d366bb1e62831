// Stand-in for the TwinCAT.PlugInFramework library: the host's plug-in container. It registers
// plug-ins (by hand or from the MEF exports of assemblies), connects and starts them, looks them
// up by name, type or Guid, and shuts them down.
namespace TwinCAT.PlugInFramework
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using System.Reflection;
    using TwinCAT.Core;

    public class ServiceContainer : IServiceContainer
    {
        private static ServiceContainer _current;
        private readonly List<IPlugIn> _plugIns = new List<IPlugIn>();

        /// <summary>The container of this process.</summary>
        public static ServiceContainer Current
        {
            get { return _current ?? (_current = new ServiceContainer()); }
        }

        public IList<IPlugIn> PlugIns
        {
            get { return _plugIns.AsReadOnly(); }
        }

        public void Register(IPlugIn plugIn)
        {
            if (Find(p => p.PlugInName == plugIn.PlugInName) != null)
                throw new InvalidOperationException(string.Format("A plug-in named '{0}' is already registered.", plugIn.PlugInName));
            _plugIns.Add(plugIn);
            plugIn.Registered = true;
        }

        /// <summary>Registers every MEF export of the assemblies that is a plug-in; returns how many.</summary>
        public int Compose(params Assembly[] assemblies)
        {
            var catalog = new AggregateCatalog(assemblies.Select(a => new AssemblyCatalog(a)));
            var composition = new CompositionContainer(catalog);
            var found = catalog.Parts.SelectMany(p => p.ExportDefinitions)
                .SelectMany(e => composition.GetExportedValues<object>(e.ContractName))
                .OfType<IPlugIn>().Distinct().Where(p => !_plugIns.Contains(p)).ToList();
            found.ForEach(Register);
            return found.Count;
        }

        /// <summary>Connects and starts all registered plug-ins, each step taking its share of the progress.</summary>
        public void Connect(IProgressProvider progress)
        {
            double share = _plugIns.Count == 0 ? 0.0 : 100.0 / (3 * _plugIns.Count);
            foreach (IPlugIn p in _plugIns)
                p.OnConnection(this, ConnectReason.Startup, Sub(progress, share));
            foreach (IPlugIn p in _plugIns)
                p.OnStartupComplete(Sub(progress, share));
            foreach (IPlugIn p in _plugIns)
                p.OnStartupCompleted(Sub(progress, share));
        }

        /// <summary>Asks every plug-in; when all agree, disconnects and removes them and returns true.</summary>
        public bool Shutdown(ShutdownReason reason, IProgressProvider progress)
        {
            if (!_plugIns.All(p => p.QueryShutdown(reason, ShutDownQueryHint.None, null)))
                return false;
            foreach (IPlugIn p in _plugIns)
                p.BeforeDisconnect();
            double share = _plugIns.Count == 0 ? 0.0 : 100.0 / _plugIns.Count;
            foreach (IPlugIn p in _plugIns)
                p.OnDisconnection(Sub(progress, share));
            _plugIns.Clear();
            return true;
        }

        /// <summary>Looks a plug-in up by name in the process's container.</summary>
        public static bool TryGetService(string serviceName, out IPlugIn service)
        {
            service = Current.Find(p => p.PlugInName == serviceName);
            return service != null;
        }

        private static IProgressProvider Sub(IProgressProvider progress, double share)
        {
            return progress == null ? null : progress.GetSubProgress(share);
        }

        private IPlugIn Find(Func<IPlugIn, bool> match)
        {
            return _plugIns.FirstOrDefault(match);
        }

        private static bool HasGuid(IPlugIn p, Guid guid)
        {
            var metadata = p as IPlugInMetadata;
            return metadata != null && metadata.PlugInGuid == guid;
        }

        public IPlugIn GetService(string serviceName)
        {
            return Find(p => p.PlugInName == serviceName);
        }

        public IPlugIn GetService(Type type)
        {
            return Find(type.IsInstanceOfType);
        }

        public IPlugIn GetService(Guid guid)
        {
            return Find(p => HasGuid(p, guid));
        }

        bool IGetService.TryGetService(string serviceName, out IPlugIn service)
        {
            service = GetService(serviceName);
            return service != null;
        }

        public bool TryGetService(Guid guid, out IPlugIn service)
        {
            service = GetService(guid);
            return service != null;
        }

        public bool TryGetService(Type type, out IPlugIn service)
        {
            service = GetService(type);
            return service != null;
        }

        public IList<IPlugIn> LookupServices(Type type)
        {
            return _plugIns.Where(type.IsInstanceOfType).ToList();
        }
    }
}
