namespace NormeTra.UaBase
{
    /// <summary>
    /// Default ports for OPC UA. 
    /// </summary>
    public static class DefaultPorts
    {
        /// <summary>
        /// Port for binary encoded UA over TCP.
        /// </summary>
        public static ushort UaTcp = 4840;

        /// <summary>
        /// Port for UA over HTTPS.
        /// </summary>
        public static ushort UaHttps = 4843;

    }
}
