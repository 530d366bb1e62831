/*
 * Queries a scope server over an ADS client: it reads connection records, each connection's
 * configuration text and a license string, and writes an analytics search path. Most methods first
 * call TryReconnect, then read or write a fixed index group, and pass any exception to
 * Errorhandler before returning a fallback value. GetConnections produces the
 * ScopeServerConnectionInfo objects whose Index and ConfigSize ReadConfig uses.
 */
namespace TwinCAT.Measurement.Scope.API
{
    using System;
    using Ads;
    using TwinCAT.Scope2.Communications;
    using System.Text;


    internal class AdsCommunicationPoolClient_ServerConfig : AdsCommunicationPoolClient
    {
        internal AdsCommunicationPoolClient_ServerConfig(AmsAddress adr)
        : base(adr)
        {
        }

        /// <summary>
        /// Gets all server connections
        /// </summary>
        internal ScopeServerConnectionInfo[] GetConnections()
        {
            try
            {
                if (TryReconnect() == false)
                    return new ScopeServerConnectionInfo[0];
                byte[] temp = new byte[4];
                // Offset 0 holds a four-byte count, and the entries follow at offsets 1 to count.
                adsClient.Read(29998, 0, temp, 0, temp.Length);
                int size = BitConverter.ToInt32(temp, 0);
                System.Collections.Generic.List<ScopeServerConnectionInfo> retList = new System.Collections.Generic.List<ScopeServerConnectionInfo>(size);
                // Entry offsets are shifted by one past the count, so a count of 3 reads offsets
                // 1, 2 and 3. A zero count returns an empty array, and a negative count makes the
                // List constructor throw into the catch.
                for (uint i = 0; i < size; i++)
                {
                    using (AdsStream stream = new AdsStream(ScopeServerConnectionInfo.BufferSize))
                    {
                        adsClient.Read(29998, i + 1, stream);
                        ScopeServerConnectionInfo con = new ScopeServerConnectionInfo(stream);
                        retList.Add(con);
                    }
                }
                return retList.ToArray();
            }
            catch (System.Exception ex)
            {
                Errorhandler(ex, true);
                // A failure returns null, but a failed reconnect returns an empty array, so
                // callers must handle both.
                return null;
            }
        }

        /// <summary>
        /// Reads the configuration
        /// </summary>
        /// <param name="connectionInfo"></param>
        internal string ReadConfig(ScopeServerConnectionInfo connectionInfo)
        {
            try
            {
                // Unlike the other methods, this one does not call TryReconnect. A ConfigSize of
                // zero yields an empty string.
                byte[] temp = new byte[connectionInfo.ConfigSize];
                adsClient.Read(30001, (uint)connectionInfo.Index, temp, 0, temp.Length);
                return Encoding.UTF8.GetString(temp);
            }
            catch (System.Exception ex)
            {
                Errorhandler(ex, true);
                return null;
            }
        }

        internal string GetServerLicense()
        {
            try
            {
                if (TryReconnect() == false)
                    return "UNKNOWN";

                AdsStream adss = new AdsStream(128);
                adsClient.Read(29982, 0, adss);
                adss.Position = 0;
                // GetBuffer returns the whole 128-byte backing array, so the unused zero bytes are
                // removed.
                return Encoding.UTF8.GetString(adss.GetBuffer()).Replace("\0", "");
            }
            catch(Exception ex)
            {
                Errorhandler(ex, true);
                return "UNKNOWN";
            }
        }

        /// <summary>
        /// Append an analytics search path into the scope server analytics manager
        /// </summary>
        /// <param name="path">the search path</param>
        /// <returns>true if the append process succeed </returns>
        internal bool AppendAnalyticsSearchPath(string path)
        {
            try
            {
                if (!TryReconnect())
                    return false;

                // The path is written as raw UTF-8 with no terminating zero byte.
                byte[] bytes = Encoding.UTF8.GetBytes(path);
                AdsStream adss = new AdsStream(bytes);

                adsClient.Write(30213, 0, adss);

                // True only means the write returned without throwing.
                return true;
            }
            catch (Exception ex)
            {
                Errorhandler(ex, true);
                return false;
            }
        }
    }
}
