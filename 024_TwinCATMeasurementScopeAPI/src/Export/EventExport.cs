using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.ScopeClient;
using Task = System.Threading.Tasks.Task;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Finds the client channel of a channel for the given data usage.
    /// </summary>
    internal delegate ClientChannel DelFindClientChannel(Model.Channel channel, DataUsage usage);

    /// <summary>
    /// Used by ExportDB to export
    /// </summary>
    internal struct ParallelForeachParam
    {
        /// <summary>
        /// Arguments for one parallel export step: a channel, its display group and the temporary
        /// CSV file it writes to.
        /// </summary>
        internal Model.Channel channel;
        internal DisplayGroup dg;
        internal CSVTempFile File;
    }

    /// <summary>
    /// Stores the ClientChannel with its index
    /// </summary>
    internal struct Pair
    {
        /// <summary>
        /// Keeps the client channel together with its index so the original order can be restored
        /// after lookup.
        /// </summary>
        public ClientChannel channel;
        public int Index;
    }
}
