using System;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// A time span between StartTime and EndTime. TickRange is read-only.
    /// </summary>
    public interface ITimeRange : IBinarySerializable
    {
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        long TickRange { get;  }
    }
}
