using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The permissions of one scope (other, group or owner) on a node; each takes 10 bits of the
    /// node's access mode.
    /// </summary>
    [Flags]
    public enum PermissionType : uint
    {
        None = 0x000,
        AttrReadable = 0x001,
        Readable = 0x002,
        Writable = 0x004,
        Browseable = 0x008,
        HistoryReadable = 0x010,
        HistoryInsert = 0x020,
        HistoryModify = 0x040,
        HistoryDelete = 0x080,
        EventReadable = 0x100,
        AttrWritable = 0x200,
        /// <summary>Everything a client needs to watch a node.</summary>
        Observation = AttrReadable | Readable | Browseable | HistoryReadable | EventReadable,
        /// <summary>Watching and writing.</summary>
        Operation = Observation | Writable,
        AllPermissions = 0x3FF
    }
}
