using System;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// A channel of a Y axis: its identity, what it acquires and how it is drawn.
    /// </summary>
    public interface IScopeChannel
    {
        Guid GUID { get; set; }
        string Name { get; set; }
        int IdentHandle { get; set; }
        IScopeChannelAcquisition Acquisition { get; set; }
        IScopeChannelStyle Style { get; set; }
        int SortPriority { get; set; }
    }
}
