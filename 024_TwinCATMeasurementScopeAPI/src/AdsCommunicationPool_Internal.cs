/*
 * Keeps one shared pool of ADS targets keyed by AMS net id, and each target opens at most one
 * client per port on first use. The pool singleton obtains the system service, retrying no more
 * often than every five minutes, and subscribes to its local and remote state-change events. It
 * then pushes each reported device state onto targets it already holds. A target derives
 * reachability from its device state, copies that flag to all its open clients, clears its cached
 * user-mode and tick-mode reads, and raises events. Disposing the pool disposes every target,
 * which disposes its clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Logging;
using TwinCAT;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.SystemService;
using TwinCAT.Utilities.UI;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Stands for a single AMS net id; the constructor is internal, and in this file instances are
    /// made by the pool indexer.
    /// </summary>
    public class AdsCommunicationPoolTarget : IDisposable
    {
        AmsNetId netId;
        /// <summary>
        /// Holds one client per port. The indexer adds entries on demand and nothing removes them
        /// until Dispose, which clears the dictionary and sets it to null.
        /// </summary>
        Dictionary<int, AdsCommunicationPoolClient> openClients;
        AdsState deviceState;
        /// <summary>
        /// Derived from deviceState in OnDeviceStateChanged: true only for Run and Config.
        /// </summary>
        bool isReachable;

        /// <summary>
        /// Index group and offset pairs for ADS reads: TARGETINFO with IS_UM_RUNTIME is read as a
        /// byte on the SystemService port, and SYSDATA with TICK_MODE is read as a uint on the
        /// R0_Realtime port.
        /// </summary>
        const uint SYSTEMSERVICE_TARGETINFO = 700;
        const uint TARGETINFO_IS_UM_RUNTIME = 10;
        const uint RTADSGRP_SYSDATA = 1;
        const uint RTADSOFFS_SYSDATA_TICK_MODE = 50;

        /// <summary>
        /// Null means not yet read or the last read gave nothing. Both caches are cleared on every
        /// reachability change.
        /// </summary>
        byte? _isUsermode = null;
        uint? _tickMode = null;


        /// <summary>
        /// Members are numbered 0 to 6 in declaration order, and TickMode casts the raw uint
        /// straight to this type, so the order must match the numbers the target reports. A raw
        /// value outside 0 to 6 still casts without error.
        /// </summary>
        public enum TcOsRtUM_Mode : uint
        {
            TCOSRTUM_MODE_NORMAL,
            TCOSRTUM_MODE_EXTERNALTICK,
            TCOSRTUM_MODE_SIMULATION,
            TCOSRTUM_MODE_SIMULATION_EXTERNALTICK,
            TCOSRTUM_MODE_SIMULATION_NORMAL,
            TCOSRTUM_MODE_LINUX,
            TCOSRTUM_MODE_OSTICK,
        }

        /// <summary>
        /// Assigning through the DeviceState property rather than the field runs
        /// OnDeviceStateChanged whenever the state differs from the field's default, so IsReachable
        /// is already derived when the constructor returns. No handlers can be attached yet at that
        /// point.
        /// </summary>
        internal AdsCommunicationPoolTarget(AmsNetId netId, AdsState state)
        {
            LoggingManager.LogLine(new ScopeLog(String.Format("New AdsCommunicationTarget({0}) -> State: {1}.", netId, state), Severity.Info, null, "Scope View", "", null, null));
            this.netId = netId;
            this.openClients = new Dictionary<int, AdsCommunicationPoolClient>();
            this.DeviceState = state;
        }

        /// <summary>
        /// GetServerClient goes through the port 14001 entry, which the indexer always creates as
        /// the server-config client type, so the as-cast yields that client.
        /// </summary>
        public ScopeServerConnectionInfo[] ScopeServerConnections
        {
            get
            {
                return this.GetServerClient().GetConnections();
            }
        }

        /// <summary>
        /// Reads a configuration only for a connection that is not currently connected; a null or
        /// connected connectionInfo returns null without contacting the server.
        /// </summary>
        public string GetConfigFromServer(ScopeServerConnectionInfo connectionInfo)
        {
            if (connectionInfo != null && !connectionInfo.IsConnected)
            {
                var serverClient = this.GetServerClient();
                return serverClient.ReadConfig(connectionInfo);
            }

            return null;
        }

        public string GetLicenseFromServer()
        {
            var serverClient = this.GetServerClient();
            return serverClient.GetServerLicense();
        }

        private AdsCommunicationPoolClient_ServerConfig GetServerClient()
        {
            var serverClient = this[14001] as AdsCommunicationPoolClient_ServerConfig;
            return serverClient;
        }

        /// <summary>
        /// The null-conditional chain turns a missing client into false instead of throwing.
        /// </summary>
        public bool AppendAnalyticsSearchPath(string path)
        {
            var client = this.GetServerClient();
            return client?.AppendAnalyticsSearchPath(path) ?? false;
        }

        /// <summary>
        /// Attempts a reconnect only while the target is reachable; otherwise it returns false
        /// without touching the server client.
        /// </summary>
        public bool IsScopeServerReachable()
        {
            if (this.IsReachable)
            {
                var client = this.GetServerClient();
                return client?.TryReconnect() ?? false;
            }

            return false;
        }

        /// <summary>
        /// Creates and caches the client for a port on first access, so repeated calls return the
        /// same instance. For example, the first this[14001] adds a server-config client, and later
        /// calls return it unchanged.
        /// </summary>
        internal AdsCommunicationPoolClient this[int port]
        {
            get
            {
                if (!this.openClients.ContainsKey(port))
                {
                    if (port != 14001)
                    {
                        this.openClients.Add(port, new AdsCommunicationPoolClient(new AmsAddress(this.netId, port)));
                    }
                    else
                    {
                        this.openClients.Add(port, new AdsCommunicationPoolClient_ServerConfig(new AmsAddress(this.netId, port)));
                    }
                }

                return this.openClients[port];
            }
        }


        /// <summary>
        /// The setter acts only on a real change, so the same state reported twice raises no
        /// events.
        /// </summary>
        internal AdsState DeviceState
        {
            get { return this.deviceState; }
            set
            {
                if (this.deviceState != value)
                {
                    this.deviceState = value;
                    this.OnDeviceStateChanged();
                }
            }
        }

        public event System.EventHandler DeviceStateChanged;
        /// <summary>
        /// Run and Config make the target reachable; every other state, including values not
        /// listed, makes it unreachable. IsReachable is updated before DeviceStateChanged fires, so
        /// handlers see the new flag. For example, Stop to Run first raises IsReachableChanged and
        /// then DeviceStateChanged, while Run to Config leaves IsReachable unchanged and raises
        /// only DeviceStateChanged.
        /// </summary>
        protected internal virtual void OnDeviceStateChanged()
        {
            LoggingManager.LogLine(new ScopeLog(String.Format("AdsCommunicationTarget({0}): new state({1})", this.netId, this.deviceState), Severity.Info, null, "Scope View", null, this, null));
            switch (this.deviceState)
            {
                case AdsState.Run:
                case AdsState.Config:
                    this.IsReachable = true;
                    break;
                case AdsState.Invalid:
                case AdsState.Reset:
                case AdsState.Init:
                case AdsState.Start:
                case AdsState.Stop:
                case AdsState.LoadConfig:
                case AdsState.PowerFailure:
                case AdsState.PowerGood:
                case AdsState.Error:
                case AdsState.Shutdown:
                case AdsState.Suspend:
                case AdsState.Resume:
                case AdsState.Reconfig:
                case AdsState.Incompatible:
                case AdsState.Exception:
                default:
                    this.IsReachable = false;
                    break;
            }

            if (this.DeviceStateChanged != null)
            {
                this.DeviceStateChanged(this, new EventArgs());
            }
        }

        public bool IsReachable
        {
            get { return this.isReachable; }
            set
            {
                if (this.isReachable != value)
                {
                    this.isReachable = value;
                    this.OnIsReachableChanged();
                }
            }
        }

        public event System.EventHandler IsReachableChanged;
        /// <summary>
        /// Copies the new flag to every open client. It then clears both caches so that values read
        /// during one reachable period are never reused after a change. IsReachableChanged is
        /// raised last, once clients and caches are consistent.
        /// </summary>
        protected internal virtual void OnIsReachableChanged()
        {
            if (!this.IsReachable)
            {
                LoggingManager.LogLine(new ScopeLog(String.Format("AdsCommunicationTarget({0}) no longer reachable.", this.netId), Severity.Warning, category: "Scope View"));
            }

            foreach (var client in this.openClients.Values)
            {
                client.IsReachable = this.isReachable;
            }

            this._isUsermode = null;
            this._tickMode = null;
            if (this.IsReachableChanged != null)
            {
                this.IsReachableChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns false while unreachable without any ADS call. The first read is cached, and the
        /// nullable cast turns a null read result into null. A null is not cached as a value, so
        /// the next access retries the read. A read of 1 gives true and 0 gives false.
        /// </summary>
        public bool IsUserMode
        {
            get
            {
                if (!this.IsReachable)
                {
                    return false;
                }

                if (!this._isUsermode.HasValue)
                {
                    this._isUsermode = (byte?)this[(int)AmsPort.SystemService].ReadAny(SYSTEMSERVICE_TARGETINFO, TARGETINFO_IS_UM_RUNTIME, typeof(byte));
                }

                if (!this._isUsermode.HasValue)
                {
                    return false;
                }

                return (this._isUsermode.Value > 0);
            }
        }

        /// <summary>
        /// Follows the same caching and retry rules as IsUserMode. An unreachable target or an
        /// empty read falls back to TCOSRTUM_MODE_NORMAL, and a raw value of 5, for example, yields
        /// TCOSRTUM_MODE_LINUX.
        /// </summary>
        public TcOsRtUM_Mode TickMode
        {
            get
            {
                if (!this.IsReachable)
                {
                    return TcOsRtUM_Mode.TCOSRTUM_MODE_NORMAL;
                }

                if (!this._tickMode.HasValue)
                {
                    this._tickMode = (uint?)this[(int)AmsPort.R0_Realtime].ReadAny(RTADSGRP_SYSDATA, RTADSOFFS_SYSDATA_TICK_MODE, typeof(uint));
                }

                if (!this._tickMode.HasValue)
                {
                    return TcOsRtUM_Mode.TCOSRTUM_MODE_NORMAL;
                }

                return (TcOsRtUM_Mode)this._tickMode.Value;
            }
        }

        #region IDisposable staff

        //// Track whether Dispose has been called.
        protected bool disposed = false;

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        /// <summary>
        /// The official dispose pattern
        /// </summary>
        /// <param name="disposing">if true dereferenced stuff can be dispossed</param>
        protected virtual void Dispose(bool disposing)
        {
            //// Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                //// If disposing equals true, dispose all managed and unmanaged resources.
                if (disposing)
                {
                    //// Dereference managed objects and register for disposing
                    if (this.openClients != null)
                    {
                        // Each client is disposed before the dictionary is cleared, so no open
                        // client is left behind once the reference is dropped.
                        foreach (var item in this.openClients.Values)
                        {
                            if (item != null)
                            {
                                item.Dispose();
                            }
                        }
                        this.openClients.Clear();
                        this.openClients = null;
                    }
                }
            }

            // This assignment sits outside the check, so a finalizer call with disposing false
            // also marks the instance disposed without releasing any clients.
            this.disposed = true;
        }

        /// <summary>
        /// Object destructor
        /// </summary>
        ~AdsCommunicationPoolTarget()
        {
            //// Do not re-create Dispose clean-up code here.
            //// Calling Dispose(false) is optimal in terms of
            //// readability and maintainability.
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes the item
        /// </summary>
        public void Dispose()
        {
            //// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
            // The finalizer is no longer needed once managed cleanup has run.
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Represents a pool of all interisting Targets and ADS-Ports.
    /// </summary>
    internal class AdsCommunicationPool_Internal : IDisposable
    {
        /// <summary>
        /// Sets the minimum gap between two attempts of InitSystemService.
        /// </summary>
        static readonly TimeSpan RetryDuration = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Holds the singleton, which Instance replaces when it is null or disposed.
        /// </summary>
        static AdsCommunicationPool_Internal pool;
        /// <summary>
        /// Uses NetIdComparer for key equality, so lookups depend on that comparer rather than
        /// default equality.
        /// </summary>
        Dictionary<AmsNetId, AdsCommunicationPoolTarget> watchTargets;
        SystemServiceClass systemService = null;
        /// <summary>
        /// Records the time of the last initialization attempt, successful or not.
        /// </summary>
        DateTime LastInitTryTimestamp;

        /// <summary>
        /// Defines the initialize session state
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Occurs when [initialize session state changed].
        /// </summary>
        public event System.EventHandler IsInitializedChanged;
        /// <summary>
        /// Called when [initialize session state changed].
        /// </summary>
        protected internal virtual void OnIsInitializedChanged()
        {
            if (this.IsInitializedChanged != null)
            {
                this.IsInitializedChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Backdating the timestamp by two retry durations lets the first Init pass the throttle.
        /// For example, at 12:00 it becomes 11:50; 11:50 plus five minutes is 11:55, which is
        /// earlier than 12:00, so the attempt runs.
        /// </summary>
        private AdsCommunicationPool_Internal()
        {
            this.LastInitTryTimestamp = DateTime.Now - RetryDuration - RetryDuration;
            this.watchTargets = new Dictionary<AmsNetId, AdsCommunicationPoolTarget>(new NetIdComparer());
            this.systemService = null;
            this.isInitialized = false;
            this.Init();
        }

        /// <summary>
        /// Calls Init on every access, so after a failed start a later access retries once five
        /// minutes have passed. On first creation the constructor has just tried, and this second
        /// Init returns at once because the timestamp was just set.
        /// </summary>
        public static AdsCommunicationPool_Internal Instance
        {
            get
            {
                if (pool == null || pool.Disposed)
                {
                    LoggingManager.LogLine(new ScopeLog("New AdsCommunicationPool instance.", Severity.Info, null, "Scope View", "", null, null));
                    pool = new AdsCommunicationPool_Internal();
                }

                pool.Init();

                return pool;
            }
        }

        /// <summary>
        /// Returns null until initialized. A local or localhost id takes the service's local state.
        /// A remote id without a route starts as Stop. A remote id with a route is queried, and
        /// queried once more after 10 ms if the first answer is Invalid. The target is cached, and
        /// later states arrive through ClientReachableChanged.
        /// </summary>
        public AdsCommunicationPoolTarget this[AmsNetId netId]
        {
            get
            {
                if (!this.IsInitialized)
                {
                    return null;
                }

                if (!this.watchTargets.ContainsKey(netId))
                {
                    if (netId.IsLocal || netId == AmsNetId.LocalHost)
                    {
                        this.watchTargets.Add(netId, new AdsCommunicationPoolTarget(netId, this.systemService.LocalAdsState));
                    }
                    else
                    {
                        var deviceState = AdsState.Stop;
                        if (this.systemService.ActualRoutes.Contains(netId))
                        {
                            var match = this.systemService.ActualRoutes.Single(t => t.NetId == netId);
                            deviceState = this.systemService.GetCurrentTargetState(netId);

                            if (deviceState == AdsState.Invalid)
                            {
                                Thread.Sleep(10);
                                deviceState = this.systemService.GetCurrentTargetState(netId);
                            }
                        }
                        this.watchTargets.Add(netId, new AdsCommunicationPoolTarget(netId, deviceState));
                    }
                }

                return this.watchTargets[netId];
            }
        }

        /// <summary>
        /// This is an iterator, so the IsInitialized check runs when enumeration starts, not when
        /// the property is read. It yields nothing before initialization, and each route's state is
        /// queried as its item is produced.
        /// </summary>
        public IEnumerable<TargetInfo> AvailableTargets
        {
            get
            {
                if (this.IsInitialized)
                {
                    foreach (var item in this.systemService.ActualRoutes)
                    {
                        var targetInfo = new TargetInfo(item.NetId, item.Name, this.systemService.GetCurrentTargetState(item.NetId), item.IsAddressRegistered);
                        yield return targetInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Once initialization has succeeded, no further attempts are made.
        /// </summary>
        internal void Init()
        {
            if (!this.IsInitialized)
            {
                this.IsInitialized = this.InitSystemService();
            }
        }

        /// <summary>
        /// The timestamp is updated before the attempt, so a failing attempt also blocks retries
        /// for the next five minutes. The update mode is switched to events only after both
        /// handlers are attached. Any exception is logged and reported as false.
        /// </summary>
        private bool InitSystemService()
        {
            try
            {
                if (this.LastInitTryTimestamp + RetryDuration > DateTime.Now)
                {
                    return false;
                }

                this.LastInitTryTimestamp = DateTime.Now;

                DesignModeEvaluator.ForceProcessingMode = true;

                this.systemService = TwinCAT.PlugInFramework.SingletonPlugIn<SystemServiceClass>.Instance;

                this.systemService.LocalSystemStateChanged += this.SystemService_SystemStateChanged;
                this.systemService.RemoteSystemStateChanged += this.SystemService_SystemStateChanged;
                this.systemService.StateUpdateMode = DeviceStateUpdateMode.OnEvents;

                return true;
            }
            catch (Exception e)
            {
                this.Errorhandler(e);
            }

            return false;
        }

        /// <summary>
        /// Serves both the local and the remote event, since both carry the same device list.
        /// </summary>
        private void SystemService_SystemStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            this.ClientReachableChanged(e.DeviceInfos);
        }

        /// <summary>
        /// Updates only targets already in the pool; unknown ids are skipped and are queried when
        /// the indexer first asks for them. A local net id that is not itself a key updates the
        /// localhost entry. Setting DeviceState runs the target's handlers synchronously, and any
        /// exception stops processing the rest of the list and is logged.
        /// </summary>
        private void ClientReachableChanged(IList<DeviceStateInfo> deviceInfos)
        {
            try
            {
                foreach (var deviceInfo in deviceInfos)
                {
                    if (this.watchTargets.ContainsKey(deviceInfo.Address.NetId))
                    {
                        this.watchTargets[deviceInfo.Address.NetId].DeviceState = deviceInfo.NewState;
                    }
                    else if (deviceInfo.Address.NetId.IsLocal && this.watchTargets.ContainsKey(AmsNetId.LocalHost))
                    {
                        this.watchTargets[AmsNetId.LocalHost].DeviceState = deviceInfo.NewState;
                    }
                }
            }
            catch (Exception e)
            {
                this.Errorhandler(e);
            }
        }

        /// <summary>
        /// The private setter raises IsInitializedChanged only on a real change; in this class it
        /// is only ever set by Init.
        /// </summary>
        internal bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }

            private set
            {
                if (this.isInitialized != value)
                {
                    this.isInitialized = value;
                    this.OnIsInitializedChanged();
                }
            }
        }

        /// <summary>
        /// CallerMemberName fills caller with the calling method's name, for example
        /// InitSystemService or ClientReachableChanged. The first branch covers an explicit null or
        /// empty value.
        /// </summary>
        private void Errorhandler(Exception ex, [CallerMemberName]string caller = null)
        {
            if (String.IsNullOrEmpty(caller))
            {
                ScopeLogger.Log("An error occured in AdsCommunicationPool -> " + ex.Message, Severity.Error, "Scope View");
            }
            else
            {
                ScopeLogger.Log("An error occured in AdsCommunicationPool while '" + caller + "' -> " + ex.Message, Severity.Error, "Scope View");
            }
        }

        #region IDisposable staff

        //// Track whether Dispose has been called.
        protected bool disposed = false;

        /// <summary>
        /// The official dispose pattern
        /// </summary>
        /// <param name="disposing">if true dereferenced stuff can be dispossed</param>
        protected virtual void Dispose(bool disposing)
        {
            //// Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                //// If disposing equals true, dispose all managed and unmanaged resources.
                if (disposing)
                {
                    //// Dereference managed objects and register for disposing
                    foreach (var watchTarget in this.watchTargets.Values)
                    {
                        // Every target is disposed, and with it all its clients, before the
                        // dictionary is cleared.
                        watchTarget.Dispose();
                    }
                    this.watchTargets.Clear();

                    if (this.systemService != null)
                    {
                        // Detaching both handlers stops the shared system service from calling
                        // into a disposed pool.
                        this.systemService.LocalSystemStateChanged -= this.SystemService_SystemStateChanged;
                        this.systemService.RemoteSystemStateChanged -= this.SystemService_SystemStateChanged;
                    }
                }
            }

            // Instance checks this flag and builds a new pool once it is set, even when only the
            // finalizer ran.
            this.disposed = true;
        }

        /// <summary>
        /// Object destructor
        /// </summary>
        ~AdsCommunicationPool_Internal()
        {
            //// Do not re-create Dispose clean-up code here.
            //// Calling Dispose(false) is optimal in terms of
            //// readability and maintainability.
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes the item
        /// </summary>
        public void Dispose()
        {
            //// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
            // The finalizer is no longer needed once managed cleanup has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        #endregion

    }
}
