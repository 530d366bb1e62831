using System;
using System.Collections.Generic;
using TwinCAT.Ads;
using TwinCAT.SystemService;
using TwinCAT.Utilities.UI;
using TwinCAT.PlugInFramework;
using System.Linq;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Class AdsCommunicationPool
    /// </summary>
    internal class AdsCommunicationPool : IDisposable
    {
        #region fields
        /// <summary>
        /// Shared instance. Instance replaces it once it is null or disposed, so Instance never
        /// returns a disposed pool.
        /// </summary>
        private static AdsCommunicationPool pool;

        /// <summary>
        /// Keyed with NetIdComparer, so ids equal under AmsNetIdComparer share one target. Entries
        /// are created on first lookup through the indexer.
        /// </summary>
        private Dictionary<AmsNetId, AdsCommunicationPoolTarget> watchTargets;
        private SystemServiceClass systemService;

        private bool isInitialized;
        #endregion fields

        #region constructor

        /// <summary>
        /// Prevents a default instance of the <see cref="AdsCommunicationPool" /> class from being created.
        /// </summary>
        private AdsCommunicationPool()
        {
            watchTargets = new Dictionary<AmsNetId, AdsCommunicationPoolTarget>(new NetIdComparer());
            systemService = null;
            isInitialized = false;
            // A failed Init leaves IsInitialized false, and a later Init call tries again.
            Init();
        }

        #endregion constructor

        #region properties

        /// <summary>
        /// Gets the Instance of the <see cref="AdsCommunicationPool" />.
        /// </summary>
        /// <value>The <see cref="AdsCommunicationPool" /> instance.</value>
        internal static AdsCommunicationPool Instance
        {
            get
            {
                // A disposed pool is replaced by a fresh one that runs Init again. References
                // still held to the old instance stay disposed.
                if (pool == null || pool.Disposed)
                {
                    ScopeControlModule.ScopeControlTrace.TraceInformation("New AdsCommunicationPool instance.");
                    pool = new AdsCommunicationPool();
                }
                return pool;
            }
        }

        /// <summary>
        /// Returns null while the pool is not initialized, so callers must check the result.
        /// Otherwise the target for netId is created on first use and reused afterwards.
        /// </summary>
        internal AdsCommunicationPoolTarget this[AmsNetId netId]
        {
            get
            {
                // no initialization done yet or not success: pool uninitializible
                if (!IsInitialized) return null;

                if (!watchTargets.ContainsKey(netId))
                {
                    // Local ids take their starting state from the local system state.
                    if (netId.IsLocal || netId == AmsNetId.LocalHost) {
                        watchTargets.Add(netId, new AdsCommunicationPoolTarget(netId, systemService.LocalAdsState));
                    } else
                    {
                        // A remote id without a route starts as Stop, which the target maps to
                        // unreachable.
                        AdsState state = AdsState.Stop;
                        if (systemService.ActualRoutes.Contains(netId))
                        {
                            RouteTarget target = systemService.ActualRoutes.Single(t => t.NetId == netId);
                            state = systemService.GetCurrentTargetState(netId);
                        }
                        watchTargets.Add(netId, new AdsCommunicationPoolTarget(netId, state));
                    }

                }
                return watchTargets[netId];
            }
        }

        /// <summary>
        /// Lazy sequence: the route list and each route's state are read during enumeration.
        /// Nothing is yielded while the pool is uninitialized.
        /// </summary>
        internal IEnumerable<TargetInfo> AvailableTargets
        {
            get
            {
                if (IsInitialized) 
                {
                    foreach (var tar in systemService.ActualRoutes)
                    {
                        TargetInfo target = new TargetInfo(tar.NetId, tar.Name, systemService.GetCurrentTargetState(tar.NetId), tar.IsAddressRegistered);
                        yield return target;
                    }
                }
            }
        }
        #endregion properties

        #region methods - init

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        internal void Init()
        {
            // Tries only while not initialized. Once it has succeeded, later calls do nothing.
            if (!IsInitialized)
            {
                IsInitialized = InitSystemService();
            }
        }

        /// <summary>
        /// Initializes the system service.
        /// </summary>
        /// <returns></returns>
        private bool InitSystemService()
        {
            bool success = false;
            try
            {
                DesignModeEvaluator.ForceProcessingMode = true;
                // System Service must be initialized first
                systemService = SingletonPlugIn<SystemServiceClass>.Instance;

                // after this, it is possible to subscribe to device state changes:
                systemService.LocalSystemStateChanged += SystemService_LocalSystemStateChanged;
                systemService.RemoteSystemStateChanged += SystemService_RemoteSystemStateChanged;
                systemService.StateUpdateMode = DeviceStateUpdateMode.AdsNotification;
                success = true;
            }
            catch (Exception e1)
            {
                // Failure is traced and reported as false rather than thrown, so creating the pool
                // does not fail when the System Service cannot be obtained.
                e1 = new ApplicationException("Scope AdsCommunicationPool coud not initialize the System Service component!", e1);
                Errorhandler(e1);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// System Service for getting VS_SystemService state changes
        /// </summary>
        private void SystemService_LocalSystemStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            try
            {
                // several sources => "bundle" this together
                ClientReachableChanged(e.DeviceInfos);
            }
            catch (Exception e1)
            {
                Errorhandler(e1);
            }

        }
        /// <summary>
        /// System Service for getting VS_SystemService state changes
        /// </summary>
        private void SystemService_RemoteSystemStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            try
            {
                // several sources => "bundle" this together
                ClientReachableChanged(e.DeviceInfos);
            }
            catch (Exception exception)
            {
                Errorhandler(exception);
            }

        }

        /// <summary>
        /// Clients the reachable changed.
        /// </summary>
        /// <param name="deviceInfos">The device infos.</param>
        private void ClientReachableChanged(IList<DeviceStateInfo> deviceInfos)
        {
            // Only NetIds already watched are updated. Reports for other devices are ignored, so a
            // target created later takes its state from its constructor.
            foreach (DeviceStateInfo info in deviceInfos)
            {
                if (watchTargets.ContainsKey(info.Address.NetId))
                {
                    watchTargets[info.Address.NetId].DeviceState = info.NewState;
                } else if (info.Address.NetId.IsLocal && watchTargets.ContainsKey(AmsNetId.LocalHost))
                {
                    // A local device reported under its own id updates the entry created under
                    // LocalHost, when no entry exists for that id.
                    watchTargets[AmsNetId.LocalHost].DeviceState = info.NewState;
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether instance is initialized or not.
        /// </summary>
        /// <value><c>true</c> if the component is initialized; otherwise, <c>false</c>.</value>
        public bool IsInitialized
        {
            get { return isInitialized; }
            private set
            {
                // The event fires only on an actual change.
                if (isInitialized != value)
                {
                    isInitialized = value;
                    OnIsInitializedChanged();
                }
            }
        }
        /// <summary>
        /// Occurs, when <see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.AdsCommunicationPool.IsInitialized " /> has changed.
        /// </summary>
        public event EventHandler IsInitializedChanged;
        protected internal virtual void OnIsInitializedChanged()
        {
            if (IsInitializedChanged != null)
            {
                IsInitializedChanged(this, EventArgs.Empty);
            }
        }

        #endregion methods - init
        #region methods - error

        /// <summary>
        /// Errorhandlers the specified err.
        /// </summary>
        /// <param name="err">The err.</param>
        private void Errorhandler(Exception err)
        {
            ScopeControlModule.ScopeControlTrace.TraceError(err);
        }

        #endregion methods - error

        #region IDisposable
        /// <summary>
        /// Gets a value indicating whether this <see cref="T:AdsCommunicationPool" /> is disposed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if disposed; otherwise, <c>false</c>.
        /// </value>
        public bool Disposed
        {
            get { return disposed; }

        }
        protected bool disposed = false;

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The finalizer path skips this block, so targets and their clients are disposed
                // only through Dispose().
                if (disposing)
                {
                    //Dispose managed objects
                    foreach (AdsCommunicationPoolTarget pt in watchTargets.Values)
                    {
                        pt.Dispose();
                    }
                    watchTargets.Clear();
                }
            }
            //Finally set to disposed
            this.disposed = true;
        }
        ~AdsCommunicationPool()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to 
            // take this object off the finalization queue 
            // and prevent finalization code for this object 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
