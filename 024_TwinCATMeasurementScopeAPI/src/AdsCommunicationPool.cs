namespace TwinCAT.Measurement.Scope.API
{
    using System.Linq;
    using TwinCAT.Ads;
    using TwinCAT.Scope2.Communications;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Static facade over the pooled connections; every access to the pool goes through
    /// CommunicatorLock, so calls from different threads run one at a time.
    /// </summary>
    public static class AdsCommunicationPool
    {
        static object CommunicatorLock = new object();

        #region AdsCommunicationPool_Internal trivial implementations

        /// <summary>
        /// Determines whether Target on the specified amsNetId is reachable.
        /// </summary>
        /// <param name="amsNetid">The ams net id.</param>
        /// <returns>
        ///   <c>true</c> if target is reachable; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsReachable(AmsNetId amsNetid)
        {
            lock (CommunicatorLock)
            {
                // Reports false before the pool is initialized instead of indexing into it.
                return (AdsCommunicationPool_Internal.Instance.IsInitialized && AdsCommunicationPool_Internal.Instance[amsNetid].IsReachable);
            }
        }

        /// <summary>
        /// Indicates whether scope server is reachable
        /// </summary>
        /// <param name="amsNetid">The ams net id.</param>
        /// <returns>
        ///   <c>true</c> if target is reachable; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsScopeServerReachable(AmsNetId amsNetid)
        {
            lock (CommunicatorLock)
            {
                // Same initialization guard as IsReachable, but asks for the scope server rather
                // than just the target.
                return (AdsCommunicationPool_Internal.Instance.IsInitialized && AdsCommunicationPool_Internal.Instance[amsNetid].IsScopeServerReachable());
            }
        }
        /// <summary>
        /// Determines whether is reachable the specified amsNetid.
        /// </summary>
        /// <param name="amsNetid">The ams net id.</param>
        /// <param name="timeoutMS">The timeout MS.</param>
        /// <returns>
        ///   <c>true</c> if is reachable the specified amsNetid; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsReachable(AmsNetId amsNetid, int timeoutMS)
        {
            int time = 0;
            // Polls every 10 ms, taking the lock anew on each check so other callers are not
            // blocked while waiting. The counter adds 10 per sleep, so timeoutMS 100 means about
            // 11 checks; actual elapsed time can be longer because checks and sleeps overrun. A
            // timeout of 0 or less still checks once.
            while (!IsReachable(amsNetid))
            {
                if (time >= timeoutMS)
                {
                    return false;
                }
                Thread.Sleep(10);
                time += 10;
            }
            return true;
        }

        /// <summary>
        /// Search for ScopeServer instances offered on the instance
        /// which have the passed id
        /// </summary>
        /// <returns></returns>
        public static List<ScopeServerConnectionInfo> ScopeServerConnections(AmsNetId amsNetId)
        {
            lock (CommunicatorLock)
            {
                // Returns a copy so callers can enumerate it after the lock is released.
                return AdsCommunicationPool_Internal.Instance[amsNetId].ScopeServerConnections.ToList();
            }
        }

        /// <summary>
        /// Gets the cfg file from server.
        /// </summary>
        /// <returns>The content of the CFG file.</returns>
        public static string GetConfigFromServer(AmsNetId amsNetId, ScopeServerConnectionInfo scopeServerConnectionInfo)
        {
            lock (CommunicatorLock)
            {
                return AdsCommunicationPool_Internal.Instance[amsNetId].GetConfigFromServer(scopeServerConnectionInfo);
            }
        }


        /// <summary>
        /// Gets the license from server.
        /// </summary>
        /// <returns>The content of the license file.</returns>
        public static string GetLicenseFromServer(AmsNetId amsNetId)
        {
            lock (CommunicatorLock)
            {
                return AdsCommunicationPool_Internal.Instance[amsNetId].GetLicenseFromServer();
            }
        }

        /// <summary>
        /// Append path to existing analytic search paths
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool AppendAnalyticsSearchPath(string path)
        {
            lock (CommunicatorLock)
            {
                // Always acts on the local target, whatever targets are in use.
                return AdsCommunicationPool_Internal.Instance[AmsNetId.Local].AppendAnalyticsSearchPath(path);
            }
        }

        /// <summary>
        /// Gets the symbol info.
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <param name="targetPort">The target port.</param>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <returns></returns>
        public static SymbolAcquisitionInfo GetSymbolInfo(AmsNetId amsNetId, int targetPort, string symbolName)
        {
            lock (CommunicatorLock)
            {
                // Returns null if the target or port entry is null, instead of throwing.
                return AdsCommunicationPool_Internal.Instance[amsNetId]?[targetPort]?.GetSymbolInfo(symbolName);
            }
        }

        /// <summary>
        /// Gets the actual image size.
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <param name="targetPort">The target port.</param>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <returns></returns>
        public static ImageInformation RefreshImageSize(AmsNetId amsNetId, int targetPort, string symbolName)
        {
            lock (CommunicatorLock)
            {
                return AdsCommunicationPool_Internal.Instance[amsNetId]?[targetPort]?.GetImageInfo(symbolName);
            }
        }

        /// <summary>
        /// Gets the tasktimes amount. Creates instances on demand
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <param name="targetPort">The target port.</param>
        /// <returns>System.Uint32.</returns>
        public static int GetTasktimesAmount(AmsNetId amsNetId, int targetPort)
        {
            lock (CommunicatorLock)
            {
                // Unlike the methods above there is no null guard; a null target or port entry
                // throws here.
                return AdsCommunicationPool_Internal.Instance[amsNetId][targetPort].Tasktimes.Count;
            }
        }

        /// <summary>
        /// Tries to get the symbol name.
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <param name="targetPort">The target port.</param>
        /// <param name="indexGroup">The index group.</param>
        /// <param name="indexOffset">The index offset.</param>
        /// <param name="size">The size.</param>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <returns></returns>
        public static bool TryGetSymbolName(AmsNetId amsNetId, int targetPort, uint indexGroup, uint indexOffset, uint size, out string symbolName)
        {
            lock (CommunicatorLock)
            {
                symbolName = string.Empty;
                // Checks that the target and port exist before the lookup so that a missing entry
                // returns false with an empty name instead of throwing.
                if (AdsCommunicationPool_Internal.Instance[amsNetId]?[targetPort] == null)
                {
                    return false;
                }
                return AdsCommunicationPool_Internal.Instance[amsNetId][targetPort].TryGetSymbolName(indexGroup, indexOffset, size, out symbolName);
            }
        }

        /// <summary>
        /// Gets the cycle time based on the context mask.
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <param name="targetPort">The target port.</param>
        /// <param name="contextMask">The context mask.</param>
        /// <returns>System.UInt32.</returns>
        public static uint GetTasktimes(AmsNetId amsNetId, int targetPort, int contextMask)
        {
            lock (CommunicatorLock)
            {
                // The context mask is used directly as the key into Tasktimes; a missing entry
                // fails in the collection's indexer.
                return AdsCommunicationPool_Internal.Instance[amsNetId][targetPort].Tasktimes[contextMask];
            }
        }

        /// <summary>
        /// Tries the get symbol context time.
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <param name="targetPort">The target port.</param>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <param name="contextMask">The context mask.</param>
        /// <param name="cycleTime">The cycle time.</param>
        /// <returns></returns>
        public static bool TryGetSymbolContextTime(AmsNetId amsNetId, int targetPort, string symbolName, out int contextMask, out uint cycleTime)
        {
            lock (CommunicatorLock)
            {
                // Both out values come from the port entry; no null guard, so a missing target or
                // port throws.
                return AdsCommunicationPool_Internal.Instance[amsNetId][targetPort].GetSymbolContextTime(symbolName, out contextMask, out cycleTime);
            }
        }

        /// <summary>
        /// Tries to get the fallback context time.
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <param name="targetPort">The target port.</param>
        /// <param name="contextMask">The context mask.</param>
        /// <param name="cycleTime">The cycle time.</param>
        /// <returns>true if a fallback handling is needed , else false</returns>
        public static bool TryGetFallbackContextTime(AmsNetId amsNetId, int targetPort, out int contextMask, out uint cycleTime)
        {
            lock (CommunicatorLock)
            {
                // True means fallback handling is needed; the out values carry the fallback
                // context and cycle time.
                return AdsCommunicationPool_Internal.Instance[amsNetId][targetPort].GetFallbackContextTime(out contextMask, out cycleTime);
            }
        }

        /// <summary>
        /// Get value true if TC runtime is in User Mode.
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <returns></returns>
        public static bool IsUserMode(AmsNetId amsNetId)
        {
            lock (CommunicatorLock)
            {
                return AdsCommunicationPool_Internal.Instance[amsNetId].IsUserMode;
            }
        }

        /// <summary>
        /// Get the UM mode.
        /// </summary>
        /// <param name="amsNetId">The ams net id.</param>
        /// <returns></returns>
        public static AdsCommunicationPoolTarget.TcOsRtUM_Mode GetTickMode(AmsNetId amsNetId)
        {
            lock (CommunicatorLock)
            {
                return AdsCommunicationPool_Internal.Instance[amsNetId].TickMode;
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public static void Dispose()
        {
            lock (CommunicatorLock)
            {
                // Disposes the shared pool for all callers of this facade.
                AdsCommunicationPool_Internal.Instance.Dispose();
            }
        }

        #endregion
    }
}
