using System.Collections.Generic;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// The tags (name and value pairs) of a record, in the order they were added.
    /// </summary>
    public interface ITagCollection : IEnumerable<ITag>, IBinarySerializable
    {
        int Count { get; }
        ITag this[int index] { get; }
        void Add(ITag tag);
    }
}
