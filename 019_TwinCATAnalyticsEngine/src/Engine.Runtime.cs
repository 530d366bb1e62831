using System;
using System.Linq;
using Privalix.TwinCAT.RuntimeAdapterLib;
using Privalix.TwinCAT.RuntimeProxyLib;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.Engine
{
    public partial class Engine
    {
        /// <summary>
        /// Creates the runtime cluster on the work directory (whose module classes it offers) and
        /// a runtime on it, and subscribes to their events; the engine takes the runtime's state.
        /// A null workDir keeps the current one.
        /// </summary>
        private void init(string workDir)
        {
            if (workDir != null)
            {
                _workDir = workDir;
            }
            _moduleInfos = null;
            _RuntimeCluster = new TcRuntimeClusterAdapter();
            _RuntimeCluster.Log += _RuntimeCluster_Log;
            _RuntimeCluster.ResolveTmcPath += _RuntimeCluster_ResolveTmcPath;
            _RuntimeCluster.Init(_workDir);
            _Runtime = _RuntimeCluster.CreateRuntime();
            _ESM.TcRuntimeAdapter.ObjectRegistered.Subscribe(_Runtime, new TcObjectEventHandler(_Runtime_ObjectRegistered));
            _ESM.TcRuntimeAdapter.ObjectRemoved.Subscribe(_Runtime, new TcObjectEventHandler(_Runtime_ObjectRemoved));
            _ESM.TcRuntimeProxy.StateChanged.Subscribe(_Runtime.Runtime, new TcRuntimeStateChangedEventHandler(Runtime_StateChanged));
            checkState(_Runtime.Runtime.State);
        }

        /// <summary>
        /// Replaces a failed runtime: its configuration is kept, the runtime is stopped and left,
        /// the members made from it are dropped, and a new runtime loads the configuration (which
        /// builds the members again).
        /// </summary>
        private void _reInit()
        {
            string config = _Runtime.ExportConfiguration();
            _Runtime.Runtime.Stop();
            _ESM.TcRuntimeAdapter.ObjectRegistered.Unsubscribe(_Runtime);
            _ESM.TcRuntimeAdapter.ObjectRemoved.Unsubscribe(_Runtime);
            _ESM.TcRuntimeProxy.StateChanged.Unsubscribe(_Runtime.Runtime);
            _RuntimeCluster.Log -= _RuntimeCluster_Log;
            _RuntimeCluster.ResolveTmcPath -= _RuntimeCluster_ResolveTmcPath;
            // the members leave the engine first, so that their disposal reaches neither the engine
            // nor the old runtime
            var items = SubMember.OfType<ObjectItem>().ToList();
            RemoveMemberRange(subMember.ToArray());
            foreach (ObjectItem item in items)
            {
                item.Dispose();
            }
            _ESM.ClearUnused();
            init(null);
            _Runtime.LoadConfiguration(config);
        }
    }
}
