using System;
using System.Collections.Generic;
using TwinCAT.Ads;
using System.IO;
using System.Timers;
using System.Collections.ObjectModel;
using TwinCAT.TypeSystem;
using System.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.Ads.TypeSystem;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Class AdsCommunicationClient
    /// </summary>
    internal class AdsCommunicationPoolClient : IDisposable
    {
        #region fields
        /// <summary>
        /// The ADS client (if null, there is no connection or the client wasn't able to connect successfully)
        /// </summary>
        private TcAdsClient adsClient;

        /// <summary>
        /// The NetId and the Port used for the communication with the TwinCAT router.
        /// </summary>
        private AmsAddress address;

        /// <summary>
        /// The symbol loader used for symbol information
        /// </summary>
        private ISymbolLoader loader;

        #region fields - reconnect stuff

        /// <summary>
        /// Timer, which might be used to reconnect
        /// </summary>
        private System.Timers.Timer reconnectTimer;
        /// <summary>
        /// Milliseconds that reconnects stay blocked after a failure or a lost state.
        /// </summary>
        private double timerInterval = 1000;
        /// <summary>
        /// Cleared on failure and set again by the reconnect timer. Reconnect builds a new client
        /// only while this is true.
        /// </summary>
        private bool allowReconnect = true;

        #endregion fields - reconnect stuff
        /// <summary>
        /// -1 means no baseline yet. The first reported symbol version is stored without clearing
        /// caches.
        /// </summary>
        private short currentSymVersion = -1;

        /// <summary>
        /// Reset to -1 whenever the observer is registered, so the first notification only sets the
        /// baseline.
        /// </summary>
        private int onlineChangeCounter = -1;
        private int hNotifyOnlinechange = -1;

        /// <summary>
        /// A Dictionary containing SymbolAcquisition informations
        /// </summary>
        private Dictionary<string, SymbolAcquisitionInfo> symbolInfos;

        /// <summary>
        /// list of TaskInfo (internal different CycleTimes/TaskClasses) implemented by the TwinCAT PLC
        /// </summary>
        private List<UInt32> taskTimes;
        /// <summary>
        /// Byte size of one task info entry. For example, a task info array of 384 bytes holds 384
        /// / 128 = 3 tasks.
        /// </summary>
        const int TaskInfoSize = 128;

        private AdsState deviceState;
        /// <summary>
        /// Starts true so the first connection attempt and lookups are not blocked before the
        /// target reports reachability.
        /// </summary>
        private bool isReachable = true;

        #endregion fields

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AdsCommunicationPoolClient" /> class.
        /// </summary>
        internal AdsCommunicationPoolClient(AmsAddress adr)
        {
            address = adr;
            ScopeControlModule.ScopeControlTrace.TraceInformation("New AdsCommunicationClient({0}).", address);

            isConnected = false;
            taskTimes = new List<UInt32>();

            // timer
            reconnectTimer = new System.Timers.Timer(timerInterval);
            reconnectTimer.Elapsed += new ElapsedEventHandler(ReconnectTimer_Elapsed);

            symbolInfos = new Dictionary<string, SymbolAcquisitionInfo>();

            // Must come last. A failed connect starts reconnectTimer and a state change clears
            // taskTimes, so both must already exist.
            SetClient();
        }

        /// <summary>
        /// Reconnect timer should elapse
        /// </summary>
        private void ReconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes the timer one-shot: each failure blocks reconnects for one
            // interval and then reopens them. Elapsed runs on a thread-pool thread.
            reconnectTimer.Stop();
            allowReconnect = true;
        }

        #endregion constructor

        #region properties

        internal ReadOnlyCollection<uint> Tasktimes
        {
            get {
                // Read lazily. An empty list triggers one read attempt and stays empty if the
                // target cannot be reached or the read fails. Any disconnect clears it, so the
                // next access reads again.
                if (taskTimes.Count == 0)
                {
                    TryReadTaskTimes();
                }
                return taskTimes.AsReadOnly();
            }
        }


        public SymbolAcquisitionInfo GetSymbolInfo(string symbolname)
        {
            // Reconnects only while the target is reachable. The attempt builds no client while
            // the reconnect timer is blocking it.
            if (!Connected && IsReachable)
            {
                Reconnect();
            }

            if (Connected)
            {

                // Cache keyed by the exact name. Names that are not found are not cached, so they
                // are searched again on every call.
                if (!symbolInfos.ContainsKey(symbolname))
                {
                    if (loader == null)
                    {
                        // Created once per connection in flat mode. It is dropped on disconnect,
                        // on online change and on symbol version change.
                        loader = SymbolLoaderFactory.Create(adsClient, new SymbolLoaderSettings(SymbolsLoadMode.Flat));
                    }
                    ISymbol sym = FindSymbol(loader.Symbols, symbolname);
                    if (sym != null)
                    {
                        symbolInfos.Add(symbolname, new SymbolAcquisitionInfo(sym, address.NetId, address.Port));
                        return symbolInfos[symbolname];
                    }
                }
                else {
                    return symbolInfos[symbolname];
                }

            }

            return null;
        }

        /// <summary>
        /// Keeps symbols whose instance path is a prefix of name. For example, for
        /// "MAIN.FB_INST.I1" both "MAIN" and "MAIN.FB_INST" qualify.
        /// </summary>
        private IEnumerable<ISymbol> GetSymbolSubset(IEnumerable<ISymbol> symbols, string name) {
            return symbols.Where(s => name.StartsWith(s.InstancePath));
        }

        private ISymbol FindSymbol(IEnumerable<ISymbol> syms, string name) {
            if (syms == null) return null;
            // get only those symbols in the tree starting with same instance paths as imput name, start with the shortest
            IEnumerable<ISymbol> startsWith = GetSymbolSubset(syms, name);

            // match: return match
            ISymbol sym = startsWith.FirstOrDefault(s => s.InstancePath == name);
            if (sym != null) return sym;

            // do not match?
            // Iterate all symbols with the same instance path as input name
            // e.g. input name = "MAIN.FB_INST.I1" - candidate = "MAIN.FB_INST.:
            //
            foreach (ISymbol s in startsWith.Where(s => s.SubSymbols.Count > 0))
            {
                // Descends only into prefix matches that have subsymbols, and returns the first
                // match found depth first.
                sym = FindSymbol(s.SubSymbols, name);
                if (sym != null) return sym;
            }

            // Reached only with sym null, so a name with no match yields null.
            return sym;
        }

        private ISymbol FindSymbol(ReadOnlySymbolCollection syms, string name, string[] nameParts, int level = 0) {
            if (syms == null) return null;

            // match: return match
            ISymbol sym = syms.FirstOrDefault(s => s.InstancePath == name);
            if (sym != null) return sym;

            // descend only into non-recursive symbols whose path part on this level matches
            foreach (ISymbol child in syms)
            {
                if (child.InstancePath.Split('.')[level] == nameParts[level] && !child.IsRecursive)
                {
                    sym = FindSymbol(child.SubSymbols, name, nameParts, level + 1);
                    if (sym != null) return sym;
                }
            }

            return null;
        }

        /// <summary>
        /// Trys to read task times.
        /// </summary>
        /// <returns></returns>
        private bool TryReadTaskTimes()
        {
            if (!Connected && IsReachable)
            {
                Reconnect();
            }
            
            if (isConnected && taskTimes.Count == 0)
            {
                AdsStream adsStream = null;
                try
                {
                    // A 4-byte stream holds one UInt32 cycle time per read.
                    adsStream = new AdsStream(4);
                    AdsBinaryReader binReader = new AdsBinaryReader(adsStream);

                    // communication with PLC?
                    if (address.Port >= 850 && address.Port < 900)
                    {
                        try
                        {  
                            // try symbol based
                            string task = "";
                            task = String.Format("TwinCAT_SystemInfoVarList._TaskInfo");
                            // Integer division by TaskInfoSize. For example, a size of 256 gives 2
                            // tasks.
                            int taskCount = adsClient.ReadSymbolInfo(task).Size/TaskInfoSize;
                            for (int i = 0; i < taskCount; i++)
                            {
                                // The array in the symbol name is indexed from 1, hence i + 1.
                                task = String.Format("TwinCAT_SystemInfoVarList._TaskInfo[{0}].CycleTime", i + 1);
                                uint cycleTime = (uint)adsClient.ReadSymbol(task, typeof(uint), false);
                                taskTimes.Add(cycleTime);
                            }
                        }
                        catch (Exception)
                        {
                            // no symbol server: read old IG
                            adsClient.Read(0x2000, 0x101, adsStream);
                            // The fresh stream is still at position 0, so this first read needs no
                            // rewind. Errors here reach the outer catch.
                            UInt32 cycleTime = binReader.ReadUInt32();
                            taskTimes.Add(cycleTime);
                        }

                    }
                    else 
                    {   // read TE1000 IndexGroup
                        UInt32 cycTime = 0;
                        // realtime: Hack for multicore support
                        if (adsClient.ServerPort == 801 || adsClient.ServerPort == 811 || adsClient.ServerPort == 821 || adsClient.ServerPort == 831)
                        {
                            for (int i = 1; i <= 4; i++)
                            {
                                adsClient.Read((uint)(0x4080 + i), 4, adsStream);
                                // Rewinds so the value just read is taken from the start of the
                                // stream.
                                adsStream.Position = 0;
                                uint tmpCycleTime = binReader.ReadUInt32();
                                // Keeps the smallest non-zero of the four values. For example, 0,
                                // 10000, 5000, 0 gives 5000, and all zeros give 0.
                                if (cycTime == 0 || (cycTime > tmpCycleTime && tmpCycleTime > 0))
                                {
                                    cycTime = tmpCycleTime;
                                }
                            }
                        }
                        else {
                            adsClient.Read(0x2000, 0x101, adsStream);
                            cycTime = binReader.ReadUInt32();
                        }
                        // Exactly one entry is stored in this branch.
                        taskTimes.Add(cycTime);
                    }
                    return true;
                }
                catch (Exception err)
                {
                    // Read errors are traced and reported as false instead of thrown.
                    Errorhandler(err, true);
                    return false;
                }


            }
            return false;
        }

        /// <summary>
        /// Reconnects this instance.
        /// </summary>
        private void Reconnect()
        {
            // Cached task times belong to the old connection and are read again after
            // reconnecting.
            taskTimes.Clear();

            // do we have a client that is connected?
            if (adsClient != null)
            {
                if (adsClient.IsConnected)
                {
                    // not anymore interested in Symbol changes
                    adsClient.AdsSymbolVersionChanged -= new EventHandler(AdsClient_AdsSymbolVersionChanged);
                    adsClient.AdsNotificationEx -= new AdsNotificationExEventHandler(AdsClient_AdsNotificationEx);
                }
                adsClient.Dispose();
                adsClient = null;
                // The loader is dropped with the old client, so the next lookup creates one for
                // the new client.
                loader = null;
            }

            // something is wrong?
            if (allowReconnect)
            {
                // While reconnects are blocked, adsClient stays null until a later call after the
                // timer has fired. Callers rely on Connected being false then.
                SetClient();
            }
        }

        /// <summary>
        /// Sets the client.
        /// </summary>
        private void SetClient()
        {
            try
            {
                adsClient = new TcAdsClient();
                // Timeout in milliseconds for each ADS call on this client.
                adsClient.Timeout = 500;
                adsClient.AdsSymbolVersionChanged += new EventHandler(AdsClient_AdsSymbolVersionChanged);
                adsClient.AdsNotificationEx += new AdsNotificationExEventHandler(AdsClient_AdsNotificationEx);

                adsClient.Connect(address);

                // ReadState sets DeviceState, and that decides Connected. Connect alone does not
                // mark the client connected.
                ReadState();
            }
            catch (Exception e1)
            {
                // do not reconnect constantly
                allowReconnect = false;
                // Blocks further reconnects for timerInterval and marks the device Invalid, which
                // also leaves Connected false.
                reconnectTimer.Start();

                DeviceState = AdsState.Invalid;
                Errorhandler(e1, false);
            }
        }

        /// <summary>
        /// TwinCAT online change notification
        /// </summary>
        private void AdsClient_AdsNotificationEx(object sender, AdsNotificationExEventArgs e)
        {
            try
            {
                // Only uint values are handled, and the first one after registration becomes the
                // baseline. For example, baseline 5 followed by 6 clears the symbol cache and
                // loader and moves the baseline to 6.
                if (e.Value.GetType() == typeof(uint))
                {
                    int newCount = (int)(uint)e.Value;
                    if (onlineChangeCounter < 0)
                        onlineChangeCounter = newCount;
                    if (newCount != onlineChangeCounter)
                    {
                        symbolInfos.Clear();
                        loader = null;
                    }
                    onlineChangeCounter = newCount;
                }
            }
            catch (Exception err)
            {
                Errorhandler(err, true);
            }

        }

        /// <summary>
        /// TwinCAT symbol version changed
        /// </summary>
        private void AdsClient_AdsSymbolVersionChanged(object sender, EventArgs e)
        {
            try
            {
                if (e is AdsSymbolVersionChangedEventArgs)
                {
                    AdsSymbolVersionChangedEventArgs asvcea = (AdsSymbolVersionChangedEventArgs)e;
                    // Same baseline rule as the online change counter. A new version also
                    // re-registers the online change observer, which resets its baseline.
                    if (currentSymVersion < 0)
                        currentSymVersion = asvcea.SymbolVersion;
                    if (asvcea.SymbolVersion != currentSymVersion)
                    {
                        symbolInfos.Clear();
                        loader = null;
                        TryAddOnlineChangeObserver();

                    }
                    currentSymVersion = asvcea.SymbolVersion;
                }
            }
            catch (Exception err)
            {
                Errorhandler(err, true);
            }

        }

        /// <summary>
        /// Reads the state.
        /// </summary>
        internal void ReadState()
        {
            try
            {
                StateInfo stateInfo;
                // TryReadState reports failures as an error code instead of throwing. Error codes
                // other than the two handled here leave DeviceState unchanged.
                AdsErrorCode ac = adsClient.TryReadState(out stateInfo);

                if (ac == AdsErrorCode.NoError)
                {
                    // realtime system is not in config state?
                    AdsState state = stateInfo.AdsState;
                    // Invalid is read as Run on ports below 801 or from 900 up.
                    if (state == AdsState.Invalid && (adsClient.ServerAddress.Port < 801 || adsClient.ServerAddress.Port >= 900))
                    {
                        state = AdsState.Run;
                    }
                    DeviceState = state;
                }
                else if ((Int32)ac == 0x701)
                {
                    DeviceState = AdsState.Run;
                }

                if (DeviceState == AdsState.Run || deviceState == AdsState.Config)
                {
                    TryAddOnlineChangeObserver();

                }
            }
            catch (Exception e1)
            {
                // Any exception here marks the device Invalid, which disconnects the client and
                // blocks reconnects.
                DeviceState = AdsState.Invalid;
                Errorhandler(e1, true);
            }
        }

        /// <summary>
        /// Tries the add online change stance observer.
        /// </summary>
        private void TryAddOnlineChangeObserver()
        {
            // Only ports 801 to 899 get the online change observer.
            if (address.Port >= 801 && address.Port < 900)
            {
                // RT: online-change counter
                try
                {

                    onlineChangeCounter = -1;
                    hNotifyOnlinechange = adsClient.AddDeviceNotificationEx("TwinCAT_SystemInfoVarList._AppInfo.OnlineChangeCnt",
                     AdsTransMode.OnChange, 0, 0, onlineChangeCounter, typeof(uint));

                }
                catch (Exception rtex)
                {

                    // Failure is only traced. The client keeps working without online change
                    // detection.
                    ScopeControlModule.ScopeControlTrace.TraceInformation("AdsCommunicationPoolClient({0}) could not add Notification to OnlineChangeCounter: {1}", address, rtex.Message);

                }
            }

        }

        #endregion methods - reading

        #region properties
        /// <summary>
        /// Gets or sets the device state.
        /// </summary>
        /// <value>The state of the device.</value>
        public AdsState DeviceState
        {
            get { return deviceState; }
            set
            {
                if (deviceState != value)
                {
                    deviceState = value;
                    OnDeviceStateChanged();
                }
            }
        }
        /// <summary>
        /// Occurs, when <see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.AdsCommunicationPoolClient.DeviceState "/> has changed.
        /// </summary>
        public event EventHandler DeviceStateChanged;
        protected internal virtual void OnDeviceStateChanged()
        {
            ScopeControlModule.ScopeControlTrace.TraceInformation("AdsCommunicationClient({0}): state({1}).", address, deviceState);
            // Only Run and Config count as connected. Any other state also clears task times and
            // blocks reconnects for one timer interval.
            switch (deviceState)
            {
                case AdsState.Run:
                case AdsState.Config:
                    Connected = true;
                    break;
                default:
                    Connected = false;
                    taskTimes.Clear();
                    allowReconnect = false;
                    reconnectTimer.Start();
                    break;
            }
            if (DeviceStateChanged != null)
            {
                DeviceStateChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Determines whether the target is reachable.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the target is reachable; otherwise, <c>false</c>.
        /// </value>
        public bool IsReachable
        {
            get { return isReachable; }
            set
            {
                if (isReachable != value)
                {
                    isReachable = value;
                    OnIsReachableChanged();
                }
            }
        }
        /// <summary>
        /// Occurs, when <see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.AdsCommunicationPoolClient.IsReachable " /> has changed.
        /// </summary>
        public event EventHandler IsReachableChanged;
        protected internal virtual void OnIsReachableChanged()
        {
            ScopeControlModule.ScopeControlTrace.TraceInformation("AdsCommunicationClient({0}): {1}.", address, isReachable ? "reachable" : "not reachable");
            // Becoming unreachable forces Invalid and disconnects. Becoming reachable changes no
            // state, and the next lookup or task time read reconnects.
            if (!IsReachable)
            {
                DeviceState = AdsState.Invalid;
                taskTimes.Clear();
                Connected = false;
            }

            if (IsReachableChanged != null)
            {
                IsReachableChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// A value indicating whether the client is connected to a router.
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// Determines whether client is connected to router.
        /// </summary>
        /// <value><c>true</c> if client is connected to router; otherwise, <c>false</c>.</value>
        public bool Connected
        {
            get { return isConnected; }
            private set
            {
                if (isConnected != value)
                {
                    isConnected = value;
                    OnConnectedChanged();
                }
            }
        }
        /// <summary>
        /// Occurs the client has <see cref="P:TwinCAT.Scope2.View.ScopeViewControlLib.AdsCommunicationPoolClient.Connected" /> has changed. 
        /// </summary>
        public event EventHandler ConnectedChanged;
        /// <summary>
        /// Raises the <see cref="E:ConnectedChanged" /> event.
        /// </summary>
        protected internal virtual void OnConnectedChanged()
        {
            // On disconnect all cached data is dropped, so the next access reloads it from a new
            // connection.
            if (!isConnected)
            {
                taskTimes.Clear();
                symbolInfos.Clear();
                loader = null;
            }
            if (ConnectedChanged != null)
            {
                ConnectedChanged(this, EventArgs.Empty);
            }
        }

        #endregion properties

        #region methods - error

        /// <summary>
        /// Errorhandlers the specified err.
        /// </summary>
        /// <param name="err">The err.</param>
        /// <param name="raiseDebugfail">if set to <c>true</c> [raise debugfail].</param>
        private void Errorhandler(Exception err, bool raiseDebugfail = true)
        {
            ScopeControlModule.ScopeControlTrace.TraceError("Errror in AdsCommunicationPoolClient.", err);
        }

        #endregion methods - error
        #region IDisposable
        /// <summary>
        /// Gets a value indicating whether this <see cref="T:AdsCommunicationClient" /> is disposed.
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
                // Only the explicit Dispose path releases the ADS client and the timer.
                if (disposing)
                {
                    //Dispose managed objects
                    if (adsClient != null)
                    {
                        adsClient.Dispose();
                    }
                    if (reconnectTimer != null)
                    {
                        reconnectTimer.Dispose();
                    }

                    symbolInfos.Clear();
                    loader = null;

                    taskTimes.Clear();

                }
            }
            //Finally set to disposed
            this.disposed = true;
        }
        ~AdsCommunicationPoolClient()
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
