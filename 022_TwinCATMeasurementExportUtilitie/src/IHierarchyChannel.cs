using System.Collections.ObjectModel;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// A channel with an hierachical structure inside. (structures and arrays are display in an tree structure)
    /// </summary>
    public interface IHierarchyChannel : IChannel
    {
        /// <summary>
        /// Returns the subchannels that belong to an structure or array
        /// </summary>
        ReadOnlyCollection<IHierarchyChannel> SubChannels { get; }
    }
}
