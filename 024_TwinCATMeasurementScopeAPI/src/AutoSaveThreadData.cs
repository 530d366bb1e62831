using System.IO;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Data handed to an auto save thread.
    /// </summary>
    internal struct AutoSaveThreadData
    {
        /// <summary>
        /// Client used by the auto save thread. DisposeClient tells whether that thread should
        /// dispose it when done.
        /// </summary>
        public TcAdsScopeClient client;
        public DataConfigFileHeader fileheader;
        public string FileName;
        /// <summary>
        /// Stream holding the configuration written with the saved data.
        /// </summary>
        public Stream ConfigStream;
        public bool DisposeClient;
    }
}
