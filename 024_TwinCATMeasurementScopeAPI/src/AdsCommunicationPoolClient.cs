/*
 * Keeps one ADS connection to a single target address and serves symbol lookups, task cycle times
 * and image size queries through it. Each public query first calls TryReconnect, which rebuilds
 * the TcAdsClient when the Connected flag is false. The Connected flag follows DeviceState, which
 * ReadState sets after connecting. Symbols found through the lazily created flat symbol loader are
 * cached in symbolInfos, and task cycle times are cached in taskTimes, indexed by context number.
 * Both caches are cleared on disconnect or unreachability, and symbolInfos also when the
 * online-change counter or symbol version changes. After connection failures, a timer blocks
 * further reconnect attempts for one interval.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.IO;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.Scope2;
using TwinCAT.Scope2.Communications;
using TwinCAT.TypeSystem;
using TcMeas = TwinCAT.Measurement;
using TcAds = TwinCAT.Ads;
using Logging;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// One AdsCommunicationClient for every/all open pools.
    /// Communicates with one TwinCAT version and runtime.
    /// </summary>
    internal class AdsCommunicationPoolClient : IDisposable
    {
        /// <summary>
        /// Timeout in milliseconds for the second connect attempt after a sync timeout; a timeout
        /// at this value disables reconnecting until the timer fires.
        /// </summary>
        private static readonly int LargeAdsTimeOut = 10000;
        private AmsAddress address;
        /// <summary>
        /// Gives access to static properties of the connected target.
        /// </summary>
        protected TwinCAT.Ads.TcAdsClient adsClient;
        /// <summary>
        /// The loader of the Ads symbols.
        /// </summary>
        private ISymbolLoader loader;
        /// <summary>
        /// Timer object allows reconnecting again after every interval.
        /// </summary>
        private System.Timers.Timer reconnectTimer;
        /// <summary>
        /// Every symbol acquisition info object has:
        ///   The symbol name, the size, the indexgroup and indexoffset of the symbol.
        /// </summary>
        private Dictionary<string, SymbolAcquisitionInfo> symbolInfos;
        /// <summary>
        /// Collection of cycle times, one per runtime context/priority.
        /// </summary>
        private List<uint> taskTimes;
        /// <summary>
        /// Period of reconnectTimer in milliseconds, so a blocked reconnect is allowed again about
        /// one second after the timer starts.
        /// </summary>
        double timerInterval = 1000;
        /// <summary>
        /// Backing field of DeviceState; its setter raises change handling only when the value
        /// differs.
        /// </summary>
        TwinCAT.Ads.AdsState deviceState;
        TwinCAT.Ads.DeviceInfo _DeviceInfo;
        /// <summary>
        /// Backing field of Connected, driven by OnDeviceStateChanged and OnIsReachableChanged
        /// rather than by the client's socket state.
        /// </summary>
        bool connected;
        /// <summary>
        /// Is allowed or disallowed to try reconnecting.
        /// Gets reset every timerInterval.
        /// Can be disabled after trying some Intervals.
        /// </summary>
        private bool allowReconnect = true;

        /// <summary>
        /// The collections and the timer are created before SetClient, because connecting can run
        /// Reconnect and the change handlers, which clear taskTimes and symbolInfos and start the
        /// timer.
        /// </summary>
        internal AdsCommunicationPoolClient(TcAds.AmsAddress adr)
        {
            address = adr;
            LoggingManager.LogLine(new ScopeLog(string.Format("New AdsCommunicationClient({0}).", address), Severity.Info));
            // The field is already false, so this assignment raises no change event; it only
            // states the initial state.
            Connected = false;
            taskTimes = new List<uint>();
            reconnectTimer = new System.Timers.Timer(timerInterval);
            reconnectTimer.Elapsed += ReconnectTimer_Elapsed;
            symbolInfos = new Dictionary<string, SymbolAcquisitionInfo>();
            // Connection failures are handled inside SetClient, so construction does not throw for
            // an unreachable target; the object just stays disconnected.
            SetClient();
        }

        /// <summary>
        /// Acts as a one-shot: the first elapse stops the timer and lifts the reconnect block set
        /// by SetClient.
        /// </summary>
        private void ReconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            reconnectTimer.Stop();
            allowReconnect = true;
        }

        /// <summary>
        /// Cycle times, one entry per runtime context, with the index used as the context mask
        /// elsewhere.
        /// </summary>
        internal System.Collections.ObjectModel.ReadOnlyCollection<uint> Tasktimes
        {
            get
            {
                // Reads lazily on first access; if reading fails, the returned collection is empty
                // rather than an exception being thrown.
                if (taskTimes.Count == 0)
                {
                    TryReadTaskTimes();
                }
                return taskTimes.AsReadOnly();
            }
        }
        /// <summary>
        /// Plc variables can have two names, with and without prefix.
        /// </summary>
        public bool TryGetSymbolName(uint indexGroup, uint indexOffset, uint size, out string symbolName)
        {
            symbolName = string.Empty;
            try
            {
                // Returns false without searching when the target cannot be connected.
                if (TryReconnect())
                {
                    // The cache is searched by group, offset and size first, so repeated lookups
                    // of the same address avoid the symbol loader.
                    var symbol = symbolInfos.Values
                        .FirstOrDefault(x => x.IndexGroup == (long)indexGroup &&
                                             x.IndexOffset == (long)indexOffset &&
                                             x.Size == size);
                    if (symbol != null)
                    {
                        symbolName = symbol.Name;
                        return true;
                    }

                    // The loader is created once per client and reused; Reconnect sets it to null
                    // so that it is rebuilt for the new client.
                    if (loader == null)
                    {
                        loader = SymbolLoaderFactory.Create(adsClient, new SymbolLoaderSettings(SymbolsLoadMode.Flat));
                    }
                    // Only top-level entries of the flat symbol list are compared; sub-symbols are
                    // not searched by address.
                    var ads_symbol = FindSymbolName(loader.Symbols, indexGroup, indexOffset, size);
                    if (ads_symbol != null)
                    {
                        // Cached under the instance path, so a later GetSymbolInfo with that same
                        // path hits the cache; Dictionary.Add throws on an existing key, and the
                        // catch below turns that into false.
                        symbolInfos.Add(ads_symbol.InstancePath, new SymbolAcquisitionInfo(ads_symbol, address.NetId, address.Port));
                        symbolName = ads_symbol.InstancePath;
                        return true;
                    }
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
            return false;
        }

        /// <summary>
        /// Returns the cached entry when present, otherwise resolves the dotted name through the
        /// loader and caches it; null means not connected, not found, or an error that was logged.
        /// </summary>
        public SymbolAcquisitionInfo GetSymbolInfo(string symbolname)
        {
            try
            {
                if (!TryReconnect())
                {
                    return null;
                }
                if (!symbolInfos.ContainsKey(symbolname))
                {
                    if (loader == null)
                    {
                        loader = SymbolLoaderFactory.Create(adsClient, new SymbolLoaderSettings(SymbolsLoadMode.Flat));
                    }
                    // The name is split on dots so that FindSymbol can match it level by level
                    // against the nested symbol tree.
                    string[] dotparts = symbolname.Split('.');
                    // Searching starts at level 0, comparing the name parts from the first segment
                    // on.
                    var sym = FindSymbol(loader.Symbols, symbolname, dotparts, 0);
                    if (sym != null)
                    {
                        symbolInfos.Add(symbolname, new SymbolAcquisitionInfo(sym, address.NetId, address.Port));
                        return symbolInfos[symbolname];
                    }
                }
                else
                {
                    return symbolInfos[symbolname];
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
            return null;
        }

        /// <summary>
        /// Queries the bitmap size of a symbol through a handle to a method-call path; returns null
        /// when not connected, on a failure result or on any error.
        /// </summary>
        public ImageInformation GetImageInfo(string symbolName)
        {
            try
            {
                if (!TryReconnect())
                {
                    return null;
                }
                // Kept outside the inner try so that the finally block can release the handle
                // created here.
                int handle = 0;
                try
                {
                    if (handle == 0)
                    {
                        // The handle name appends a method-call suffix to the symbol path, so the
                        // read-write below calls that method on the symbol.
                        handle = (int)adsClient.CreateVariableHandle(symbolName + "#<<ITcVnBitmapExportRpcUnlocked>>GetBitmapSize");
                    }
                    // Request buffer of two uints, left zero-filled, sent as the write data.
                    using (var istream = new BinaryWriter(new TwinCAT.Ads.AdsStream(sizeof(uint) + sizeof(uint))))
                    {
                        // Reply buffer of 20 bytes: an Int32 result, a UInt64 image size, then
                        // UInt32 width and UInt32 height, read in that order below.
                        using (var ostream = new BinaryReader(new TwinCAT.Ads.AdsStream(sizeof(ulong) + sizeof(Int32) + sizeof(uint) + sizeof(uint))))
                        {
                            adsClient.ReadWrite(0xF005, (uint)handle, (TwinCAT.Ads.AdsStream)ostream.BaseStream, (TwinCAT.Ads.AdsStream)istream.BaseStream);
                            // A set high bit in the Int32 result is treated as failure and falls
                            // through to return null; otherwise the remaining fields are read in
                            // stream order.
                            if ((ostream.ReadInt32() & 0x80000000) == 0)
                            {
                                return new ImageInformation()
                                {
                                    ImageSize = ostream.ReadUInt64(),
                                    Width = ostream.ReadUInt32(),
                                    Height = ostream.ReadUInt32()
                                };
                            }
                        }
                    }
                }
                finally
                {
                    // Releases the handle whether the read succeeded, returned early or threw.
                    adsClient.DeleteVariableHandle(handle);
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
            return null;
        }

        /// <summary>
        /// Recursive depth-first search through the symbol tree; level is the index of the first
        /// name part that has not yet been matched by a parent symbol.
        /// </summary>
        private ISymbol FindSymbol(ReadOnlySymbolCollection syms, string name, string[] nameParts, int level = 0)
        {
            if (syms == null)
            {
                return null;
            }
            // An exact instance path match at the current level ends the search immediately.
            var s_found = syms.FirstOrDefault(s => s.InstancePath == name);
            if (s_found != null)
            {
                return s_found;
            }

            // Otherwise the search descends only into symbols whose path is a prefix of the
            // requested name, either directly or as an array element.
            foreach (ISymbol s in syms)
            {
                string[] parts = s.InstancePath.Split('.');
                bool IsArrayMatch;
                // Symbols marked IsRecursive are skipped, so the descent does not follow them.
                if (!s.IsRecursive && CheckParts(parts, nameParts, level, out IsArrayMatch))
                {
                    // Example: for the name MAIN.arr[2].x, a symbol MAIN.arr matches MAIN.arr[2]
                    // as an array, so its sub-symbols are searched from level 1, where MAIN.arr[2]
                    // must match segment 1 again; a plain match continues from level parts.Length.
                    s_found = FindSymbol(s.SubSymbols, name, nameParts, IsArrayMatch ? (parts.Length - 1) : parts.Length);
                    if (s_found != null)
                    {
                        return s_found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only entries that are Symbol instances are considered, because IndexGroup, IndexOffset
        /// and Size are read from that type.
        /// </summary>
        private Symbol FindSymbolName(ReadOnlySymbolCollection syms, uint indexGroup, uint indexOffset, uint size)
        {
            if (syms == null)
            {
                return null;
            }
            // All three values must match, so a symbol at the same address with a different size
            // is not returned.
            Symbol s_found = syms.OfType<Symbol>().FirstOrDefault(s => s.IndexGroup == indexGroup && s.IndexOffset == indexOffset && s.Size == size);
            if (s_found != null)
            {
                return s_found;
            }
            return null;
        }

        /// <summary>
        /// True when the symbol path parts1 is a prefix of the requested parts2 from startIdx on,
        /// where the last segment may also match as an indexed element, which sets IsArrayMatch.
        /// </summary>
        private bool CheckParts(string[] parts1, string[] parts2, int startIdx, out bool IsArrayMatch)
        {
            IsArrayMatch = false;
            // A symbol path with more segments than the requested name cannot be its prefix.
            if (parts2.Length < parts1.Length)
            {
                return false;
            }
            // Nothing remains to compare when all parts of this symbol were consumed at the parent
            // level.
            if (startIdx >= parts1.Length)
            {
                return false;
            }
            // Every segment except the last must match exactly; the earlier ones were matched by
            // the parent levels.
            for (int i = startIdx; i < parts1.Length - 1; i++)
            {
                if (parts1[i] != parts2[i])
                {
                    return false;
                }
            }
            // Example: parts1 MAIN,fb and parts2 MAIN,fb,x gives an exact match on fb and returns
            // true without an array match.
            if (parts1[parts1.Length - 1] == parts2[parts1.Length - 1])
            {
                return true;
            }
            // Example: the last segment arr against arr[2] matches the element pattern, so the
            // caller searches the children at the same level again.
            if (ArrayMatch(parts1[parts1.Length - 1], parts2[parts1.Length - 1]))
            {
                IsArrayMatch = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// ElementName must be ParentName followed by a single decimal index in brackets, with
        /// nothing around it.
        /// </summary>
        private bool ArrayMatch(string ParentName, string ElementName)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(ElementName, GetArrayPattern(ParentName));
        }
        /// <summary>
        /// For Name arr, this builds ^arr\[(\d+)\]$, which matches arr[0] or arr[15] but not
        /// arr[1,2] or arr[1].x.
        /// </summary>
        private string GetArrayPattern(string Name)
        {
            return "^" + Name + @"\[(\d+)\]$";
        }

        /// <summary>
        /// Fills taskTimes, preferring the per-context cycle time read; otherwise it falls back to
        /// port-dependent reads that yield one entry per task or a single entry.
        /// </summary>
        private bool TryReadTaskTimes()
        {
            if (!TryReconnect())
            {
                return false;
            }
            // The cache is reused; Reconnect and the state handlers clear it when the connection
            // changes.
            if (taskTimes.Count != 0)
            {
                return true;
            }
            // On success, taskTimes holds one entry per context and HasSymbolSpecificContext has
            // been set.
            if (ReadContextCycletimes())
            {
                return true;
            }
            //Try it the hard way
            AdsStream AdsRStrm = null;
            try
            {
                // A four-byte buffer reused for every single-uint read in the branches below.
                AdsRStrm = new AdsStream(sizeof(uint));
                AdsBinaryReader AdsRdr = new AdsBinaryReader(AdsRStrm);
                // For ports 850 to 899, cycle times come from the task info array in the system
                // info variable list.
                if ((address.Port >= 850) && (address.Port < 900))
                {
                    try
                    {
                        var name = string.Format("TwinCAT_SystemInfoVarList._TaskInfo");
                        var symInfo = adsClient.ReadSymbolInfo(name);
                        // The array size divided by the fixed element size gives the task count,
                        // for example 512 / 128 = 4 tasks.
                        int taskCnt =(int)(symInfo.Size / (uint)TaskInfoSize);
                        for (int i = 0; i < taskCnt; i++)
                        {
                            // The array is indexed from 1, so tasks 1 to taskCnt are read.
                            name = string.Format($"TwinCAT_SystemInfoVarList._TaskInfo[{i + 1}].CycleTime");
                            var time = (uint)adsClient.ReadSymbol(name, typeof(uint), false);
                            taskTimes.Add(time);
                        }    
                    }
                    catch (Exception)
                    {
                        // If the symbol path fails, a single value read from this fixed index
                        // group and offset is used instead.
                        adsClient.Read(0x2000, (uint)0x101, AdsRStrm);
                        uint time = AdsRdr.ReadUInt32();
                        taskTimes.Add(time);
                    }
                }
                else
                {
                    uint time = 0;
                    // For these four ports, four index groups, 0x4081 to 0x4084, are read and only
                    // the smallest nonzero value is kept.
                    if ((adsClient.Address.Port == 801)
                        || (adsClient.Address.Port == 811)
                        || (adsClient.Address.Port == 821)
                        || (adsClient.Address.Port == 831))
                    {
                        // Example: reads of 0, 100000, 200000 and 0 give 0, then 100000, then no
                        // change twice, so 100000 is stored.
                        for (int priorityIdx = 1; priorityIdx <= 4; priorityIdx++)
                        {
                            adsClient.Read((uint)(0x4080 + priorityIdx), sizeof(uint), AdsRStrm);
                            // The stream position is reset because each ReadUInt32 advances it
                            // past the four bytes.
                            AdsRStrm.Position = 0;
                            uint tmpTime = AdsRdr.ReadUInt32();
                            // Zero is replaced by any later value, and a later value replaces the
                            // kept one only when it is smaller and nonzero.
                            if ((time == 0) || ((time > tmpTime) && (tmpTime > 0)))
                            {
                                time = tmpTime;
                            }
                        }
                    }
                    else
                    {
                        adsClient.Read(0x2000, (uint)0x101, AdsRStrm);
                        time = AdsRdr.ReadUInt32();
                    }
                    // Both branches add exactly one entry, so in these cases context index 0 is
                    // the only valid one.
                    taskTimes.Add(time);
                }
                return true;
            }
            catch (Exception err)
            {
                Errorhandler(err);
                return false;
            }
        }

        /// <summary>
        /// Byte size of one element of the task info array, used to derive the task count from the
        /// symbol size.
        /// </summary>
        const int TaskInfoSize = 128;

        /// <summary>
        /// Set by ReadContextCycletimes when the target reports that it can give a context per
        /// symbol; GetSymbolContextTime chooses its path by this flag.
        /// </summary>
        public bool HasSymbolSpecificContext { get; protected set; }

        /// <summary>
        /// Reads the context count and flag, then the cycle time of each context; only AdsException
        /// is turned into false, so other exceptions reach the caller.
        /// </summary>
        protected bool ReadContextCycletimes()
        {
            try
            {
                // The first reply carries two UInt16 values: the context count at offset 0 and the
                // symbol-specific-context flag at offset 2.
                byte[] buf = new byte[4];
                adsClient.Read(0xF0B0U, 1U, buf, 0, buf.Length);
                UInt16 count = BitConverter.ToUInt16(buf, 0);
                this.HasSymbolSpecificContext = BitConverter.ToUInt16(buf, 2) > 0x0;
                // Four bytes per context; for example, a count of 3 needs a 12-byte second read.
                buf = new byte[count * 4];
                adsClient.Read(0xF0B0U, 2U, buf, 0, buf.Length);
                // Entries are added in context order, so taskTimes[i] is the cycle time of context
                // i.
                for (int i = 0; i < count; i++)
                {
                    uint cycletime = BitConverter.ToUInt32(buf, (4 * i));
                    this.taskTimes.Add(cycletime);
                }
                return true;
            }
            catch (TcAds.AdsException)
            {
                return false;
            }
        }

        /// <summary>
        /// Return contextmask (for taskTime) and cycleTime for given name of symbol. 
        /// </summary>
        /// <returns>True if a cycle time other than 0 was determined for the context of the symbol.</returns>
        public bool GetSymbolContextTime(string symbolName, out int contextMask, out uint cycleTime)
        {
            // The outputs are always assigned before returning; an exception other than
            // AdsException, including the mismatch below, propagates to the caller.
            try
            {
                // The cycle times are loaded lazily; when they still cannot be read, no context is
                // reported.
                if (taskTimes.Count == 0)
                {
                    TryReadTaskTimes();
                }
                if (taskTimes.Count == 0)
                {
                    contextMask = 0;
                    cycleTime = 0;
                    return false;
                }
                // When the target supports it, the context is queried per symbol by name;
                // otherwise the mask cached with the symbol info is used.
                if (HasSymbolSpecificContext)
                {
                    byte[] symbolNameBytes = Encoding.UTF8.GetBytes(symbolName);
                    // Check context of symbol
                    byte[] buf = new byte[4 + 4];
                    // Sends the UTF-8 name and receives eight bytes: the context mask at offset 0
                    // and its cycle time at offset 4.
                    adsClient.ReadWrite(0xF0A0U, 0U, buf, 0, buf.Length, symbolNameBytes, 0, symbolNameBytes.Length);
                    contextMask = (int)BitConverter.ToUInt32(buf, 0);
                    cycleTime = BitConverter.ToUInt32(buf, 4);
                    // The reported cycle time must equal the cached time of that context; a
                    // mismatch throws instead of returning a value.
                    if (cycleTime != taskTimes[contextMask])
                        throw new ApplicationException("Read cycletime does not match the cycletime for the read context for '" + symbolName + "'.");
                }
                else
                {
                    // Fallback for targets wich cannot return context of symbol
                    SymbolAcquisitionInfo info = GetSymbolInfo(symbolName);
                    // An unknown symbol or missing info falls back to context 0.
                    contextMask = info?.ContextMask ?? 0;
                    // A mask beyond the cached contexts is reported as context 0 with its time,
                    // and the result is false.
                    if (contextMask < taskTimes.Count)
                    {
                        cycleTime = taskTimes[contextMask];
                    }
                    else
                    {
                        contextMask = 0;
                        cycleTime = taskTimes[0];
                        return false;
                    }
                }
                // True only for a nonzero cycle time, so a context with time 0 counts as not
                // determined.
                return cycleTime != 0;
            }
            catch (TwinCAT.Ads.AdsException)
            {
                contextMask = 0;
                cycleTime = 0;
                return false;
            }
        }

        /// <summary>
        /// Interpolation-Cycle or Event-Cycle is last fallback if default cycle could't be determined.
        /// </summary>
        public bool GetFallbackContextTime(out int contextMask, out uint cycleTime)
        {
            // UInt32.MaxValue marks that no nonzero time was found, and is what cycleTime returns
            // in that case.
            uint time = UInt32.MaxValue;
            int minCtx = 0;
            try
            {
                if (taskTimes.Count() == 0)
                {
                    TryReadTaskTimes();
                }
                // Picks the context with the smallest nonzero time; for 0, 2000000, 1000000 this
                // yields context 2 and 1000000.
                for (int i = 0; i < taskTimes.Count; i++)
                {
                    if ((taskTimes[i] > 0) && (taskTimes[i] < time))
                    {
                        minCtx = i;
                        time = taskTimes[i];
                    }
                }
                // False when every entry is zero or the list is empty; the outputs are still
                // context 0 and UInt32.MaxValue.
                return time < UInt32.MaxValue;
            }
            catch (TwinCAT.Ads.AdsException)
            {
                return false;
            }
            finally
            {
                // Assigning the outputs in finally sets them on both the normal and the exception
                // path.
                contextMask = minCtx;
                cycleTime = time;
            }
        }

        /// <summary>
        /// Drops the current client and all cached state tied to it, then connects again unless
        /// reconnecting is blocked, in which case adsClient is left null.
        /// </summary>
        protected void Reconnect(int timeout = 500)
        {
            // Cycle times and the context flag belong to the old connection and are read again on
            // demand.
            taskTimes.Clear();
            HasSymbolSpecificContext = false;
            if (adsClient != null)
            {
                // Handlers are removed only while connected before disposing.
                if (adsClient.IsConnected)
                {
                    adsClient.AdsSymbolVersionChanged -= AdsClient_AdsSymbolVersionChanged;
                    adsClient.AdsNotificationEx -= AdsClient_AdsNotificationEx;
                }
                adsClient.Dispose();
                adsClient = null;
                // The loader is bound to the disposed client, so it is rebuilt lazily on the next
                // lookup.
                loader = null;
            }
            // Blocked while reconnectTimer runs after a failure; the timer's elapse lifts the
            // block.
            if (allowReconnect)
            {
                SetClient(timeout);
            }
        }

        /// <summary>
        /// Set when IsReachable turns true, releasing a SetClient that is waiting for the target.
        /// </summary>
        private AutoResetEvent isReachableEvent = new AutoResetEvent(false);
        private bool isReachable = true;

        /// <summary>
        /// Creates, wires and connects a new client, then reads the device state, which drives
        /// Connected.
        /// </summary>
        private void SetClient(int timeout = 500)
        {
            try
            {
                // While the target is marked unreachable, it waits up to timeout milliseconds for
                // it to become reachable before throwing.
                if (!IsReachable && !isReachableEvent.WaitOne(timeout))
                {
                    throw new Exception(string.Format("SetClient to {0} not possible while target is not reachable.", address.Port));
                }
                adsClient = new TwinCAT.Ads.TcAdsClient();
                adsClient.Timeout = timeout;
                //Exclude these ports: Would take too long for AdsReadState
                if ((address.Port != 14001) && (address.Port != 10000))
                {
                    // Symbol version and notification handlers are attached for all ports except
                    // 14001 and 10000.
                    adsClient.AdsSymbolVersionChanged += AdsClient_AdsSymbolVersionChanged;
                    adsClient.AdsNotificationEx += AdsClient_AdsNotificationEx;
                }
                // Connect does not set Connected; ReadState below updates DeviceState, and the
                // Run, Stop or Config states set it.
                adsClient.Connect(address);
                //Updating states targets like AMS:PN-RT for OS like WEC7 and WEC2013
                ReadState();
            }
            catch (TwinCAT.Ads.AdsErrorException AdsErr)
            {
                // Only a sync timeout triggers a retry; other AdsErrorException codes are caught
                // here and leave the state unchanged, unlogged.
                if (AdsErr.ErrorCode == TwinCAT.Ads.AdsErrorCode.ClientSyncTimeOut)
                {
                    // A timeout that already happened at the large timeout blocks reconnecting, so
                    // the Reconnect below only disposes the client.
                    if (timeout == LargeAdsTimeOut)
                    {
                        this.allowReconnect = false;
                    }
                    // First timeout at 500 ms: it retries once with 10000 ms; a second timeout
                    // stops the chain by clearing allowReconnect.
                    Reconnect(LargeAdsTimeOut);
                    reconnectTimer.Start();
                }
            }
            catch (Exception err)
            {
                // Any other failure blocks reconnects for one timer interval and marks the device
                // state Invalid.
                allowReconnect = false;
                reconnectTimer.Start();
                DeviceState = TwinCAT.Ads.AdsState.Invalid;
                Errorhandler(err, false);
            }
        }

        /// <summary>
        /// -1 means no baseline yet; the first notification only records the counter value.
        /// </summary>
        private int onlineChangeCounter = -1;
        private int hNotifyOnlinechange = -1;

        /// <summary>
        /// Clears the symbol cache whenever the online-change counter differs from the last seen
        /// value.
        /// </summary>
        private void AdsClient_AdsNotificationEx(object sender, TwinCAT.Ads.AdsNotificationExEventArgs e)
        {
            try
            {
                // Only UInt32 values, the type registered in TryAddOnlineChangeObserver, are
                // handled.
                if (e.Value.GetType() == typeof(UInt32))
                {
                    int act = (int)(UInt32)e.Value;
                    // Example: values 5, 5, 6 set the baseline, then nothing, then clear the cache
                    // once.
                    if (onlineChangeCounter < 0)
                    {
                        onlineChangeCounter = act;
                    }
                    // A changed counter means symbol addresses may differ, so cached acquisition
                    // infos are dropped.
                    if (act != onlineChangeCounter)
                    {
                        symbolInfos.Clear();
                    }
                    onlineChangeCounter = act;
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// -1 means no symbol version seen yet; the first event only stores its value.
        /// </summary>
        private short currentSymVersion = -1;

        /// <summary>
        /// Clears the symbol cache when the symbol version changes, and registers the online-change
        /// notification again.
        /// </summary>
        private void AdsClient_AdsSymbolVersionChanged(object sender, EventArgs e)
        {
            try
            {
                if (e is TwinCAT.Ads.AdsSymbolVersionChangedEventArgs)
                {
                    TwinCAT.Ads.AdsSymbolVersionChangedEventArgs symVerChanged = (TwinCAT.Ads.AdsSymbolVersionChangedEventArgs)e;
                    // The first event sets the baseline, so it does not clear the cache.
                    if (currentSymVersion < 0)
                    {
                        currentSymVersion = symVerChanged.SymbolVersion;
                    }
                    if (symVerChanged.SymbolVersion != currentSymVersion)
                    {
                        symbolInfos.Clear();
                        // The notification is registered again, which also resets
                        // onlineChangeCounter to -1.
                        TryAddOnlineChangeObserver();
                    }
                    currentSymVersion = symVerChanged.SymbolVersion;
                }
            }
            catch (Exception err)
            {
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Maps the target's ADS state to DeviceState, then registers the online-change
        /// notification when the target is running or in config mode.
        /// </summary>
        internal void ReadState()
        {
            try
            {
                TwinCAT.Ads.StateInfo state;
                // TryReadState reports errors as a code instead of throwing, so only the two codes
                // below change the state.
                TcAds.AdsErrorCode err = adsClient.TryReadState(out state);
                if (err == TcAds.AdsErrorCode.NoError)
                {
                    TcAds.AdsState curr_st = state.AdsState;
                    // For ports below 801 or from 900 on, an Invalid state is treated as Run.
                    if ((curr_st == AdsState.Invalid) && ((adsClient.Address.Port < 801) || (adsClient.Address.Port >= 900)))
                    {
                        curr_st = AdsState.Run;
                    }
                    DeviceState = curr_st;
                }
                else if (err == TcAds.AdsErrorCode.DeviceServiceNotSupported) //= Run;
                {
                    // Targets that do not support reading the state are assumed to be running.
                    DeviceState = TcAds.AdsState.Run;
                }
                // Registration is attempted again on each call in Run or Config.
                if ((this.DeviceState == TcAds.AdsState.Run) ||(this.deviceState == TcAds.AdsState.Config))
                {
                    TryAddOnlineChangeObserver();
                }
            }
            catch (Exception err)
            {
                this.DeviceState = TcAds.AdsState.Invalid;
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Registers an on-change notification on the online-change counter, only for ports 801 to
        /// 899; failures are logged at Info level and otherwise ignored.
        /// </summary>
        private void TryAddOnlineChangeObserver()
        {
            if ((address.Port >= 801) && (address.Port < 900))
            {
                try
                {
                    // Reset before registering so that the first notification sets a new baseline
                    // instead of clearing the cache.
                    onlineChangeCounter = -1;
                    // Passes the counter as user data and UInt32 as the value type that
                    // AdsClient_AdsNotificationEx checks for.
                    hNotifyOnlinechange = adsClient.AddDeviceNotificationEx("TwinCAT_SystemInfoVarList._AppInfo.OnlineChangeCnt",
                        TwinCAT.Ads.AdsTransMode.OnChange,
                        0,
                        0,
                        onlineChangeCounter,
                        typeof(UInt32));
                }
                catch (Exception err)
                {
                    LoggingManager.LogLine(new ScopeLog(string.Format("AdsCommunicationPoolClient({0}) could not add Notification to OnlineChangeCounter: {1}", address, err.Message), Severity.Info));
                }
            }
        }

        /// <summary>
        /// Setting a different value runs OnDeviceStateChanged, which updates Connected before
        /// DeviceStateChanged is raised.
        /// </summary>
        public TwinCAT.Ads.AdsState DeviceState { get => deviceState;
            set
            {
                if (deviceState != value)
                {
                    deviceState = value;
                    OnDeviceStateChanged();
                }
            }
        }

        public event EventHandler DeviceStateChanged;

        /// <summary>
        /// Run, Stop and Config count as connected; every other state drops the cycle-time cache
        /// and context flag.
        /// </summary>
        protected internal virtual void OnDeviceStateChanged()
        {
            LoggingManager.LogLine(new ScopeLog(string.Format("AdsCommunicationClient({0}): state({1}).", address, deviceState), Severity.Info));
            switch (deviceState)
            {
                case TwinCAT.Ads.AdsState.Run:
                case TwinCAT.Ads.AdsState.Stop:
                case TwinCAT.Ads.AdsState.Config:
                    Connected = true;
                    break;
                // Leaving a connected state also clears symbolInfos and DeviceInfo through the
                // Connected setter.
                default:
                    Connected = false;
                    HasSymbolSpecificContext = false;
                    taskTimes.Clear();
                    break;
            }
            // Subscribers are notified after Connected, and with it DeviceInfo, has been updated.
            if (DeviceStateChanged != null)
            {
                DeviceStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On failure DeviceInfo is reset to a new empty instance; a not-supported error is not
        /// logged.
        /// </summary>
        internal void ReadDeviceInfo()
        {
            try
            {
                DeviceInfo = adsClient.ReadDeviceInfo();
            }
            catch (Exception err)
            {
                DeviceInfo = new DeviceInfo();
                if ((err is AdsErrorException AdsErr) && (AdsErr.ErrorCode == AdsErrorCode.DeviceServiceNotSupported))
                {
                    return;
                }
                Errorhandler(err);
            }
        }

        /// <summary>
        /// Returns null on any failure; a not-supported error neither resets DeviceInfo nor is
        /// logged.
        /// </summary>
        internal object ReadAny(uint idxGrp, uint idxOfs, Type typ)
        {
            try
            {
                return adsClient.ReadAny(idxGrp, idxOfs, typ);
            }
            catch(Exception err)
            {
                // Checked first so that targets lacking this service keep their DeviceInfo.
                if ((err is AdsErrorException AdsErr) && (AdsErr.ErrorCode == AdsErrorCode.DeviceServiceNotSupported))
                {
                    return null;
                }
                DeviceInfo = new DeviceInfo();
                Errorhandler(err);
                return null;
            }
        }

        /// <summary>
        /// Setting a value that is not Equals to the current one runs OnDeviceInfoChanged.
        /// </summary>
        public DeviceInfo DeviceInfo
        {
            get => _DeviceInfo;
            set
            {
                if (!_DeviceInfo.Equals(value))
                {
                    _DeviceInfo = value;
                    OnDeviceInfoChanged();
                }
            }
        }

        private void OnDeviceInfoChanged()
        {

        }

        /// <summary>
        /// Set by the caller; turning false forces an Invalid state and disconnect, and turning
        /// true releases a waiting SetClient.
        /// </summary>
        public bool IsReachable
        {
            get => isReachable;
            set
            {
                if (isReachable != value)
                {
                    isReachable = value;
                    OnIsReachableChanged();
                }
            }
        }

        public event EventHandler IsReachableChanged;

        /// <summary>
        /// Runs before IsReachableChanged is raised, so subscribers see the updated device state
        /// and Connected flag.
        /// </summary>
        protected internal virtual void OnIsReachableChanged()
        {
            LoggingManager.LogLine(new ScopeLog(string.Format("AdsCommunicationClient({0}): {1}.", address, isReachable ? "reachable" : "not reachable"), Severity.Info));
            // Invalid is set first, which through OnDeviceStateChanged already clears Connected
            // and the cycle times.
            if (IsReachable == false)
            {
                DeviceState = TcAds.AdsState.Invalid;
                taskTimes.Clear();
                HasSymbolSpecificContext = false;
                Connected = false;
            }
            else
            {
                // AutoResetEvent releases one waiter and then resets itself.
                isReachableEvent.Set();
            }
            if (IsReachableChanged != null)
            {
                IsReachableChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only this class changes it, through device state and reachability; a change runs
        /// OnConnectedChanged.
        /// </summary>
        public bool Connected { get => connected;
            private set
            {
                if (connected != value)
                {
                    connected = value;
                    OnConnectedChanged();
                }
            }
        }

        public event EventHandler ConnectedChanged;

        /// <summary>
        /// Disconnecting drops cached symbols, cycle times and device info; connecting reads device
        /// info before ConnectedChanged is raised.
        /// </summary>
        protected internal virtual void OnConnectedChanged()
        {
            // After this, every cached symbol is resolved again through the loader on its next
            // lookup.
            if (Connected == false)
            {
                taskTimes.Clear();
                HasSymbolSpecificContext = true;
                symbolInfos.Clear();
                DeviceInfo = new DeviceInfo();
            }
            else
            {
                ReadDeviceInfo();
            }
            if (ConnectedChanged != null)
            {
                ConnectedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reconnects only when not connected, and reports the Connected flag afterwards; callers
        /// use adsClient only when it returns true.
        /// </summary>
        internal bool TryReconnect()
        {
            if (!Connected)
            {
                Reconnect();
            }
            return Connected;
        }

        /// <summary>
        /// Writes the exception to the log at Error severity.
        /// </summary>
        protected void Errorhandler(Exception err, bool raiseDebugfail = true)
        {
            LoggingManager.LogLine(new ScopeLog(string.Format("Errror in AdsCommunicationPoolClient. {0}", err), Severity.Error));
        }

        #region IDispose

        /// <summary>
        /// Set once Dispose has run; Disposed exposes it to callers.
        /// </summary>
        protected bool disposed;
        public bool Disposed { get => disposed; }

        /// <summary>
        /// With disposing true, the client, the timer and the wait event are disposed and the
        /// caches are cleared; from the finalizer only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    if (adsClient != null)
                    {
                        adsClient.Dispose();
                    }
                    if (reconnectTimer != null)
                    {
                        reconnectTimer.Dispose();
                    }
                    if (isReachableEvent != null)
                    {
                        isReachableEvent.Dispose();
                    }
                    symbolInfos.Clear();
                    taskTimes.Clear();
                    HasSymbolSpecificContext = false;
                }
            }
            disposed = true;
        }
        /// <summary>
        /// The finalizer passes false, so managed objects are not touched from the finalizer
        /// thread.
        /// </summary>
        ~AdsCommunicationPoolClient()
        {
            Dispose(false);
        }
        #region Implementation of IDisposable
        /// <summary>
        /// Suppressing finalization after an explicit dispose keeps the finalizer from running
        /// later.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion
    }
}
