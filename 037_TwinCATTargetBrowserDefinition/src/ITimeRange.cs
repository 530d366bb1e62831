/*
 * Describes a time span by start and end DateTime plus a read-only TickRange as a long; the Guid
 * and ComVisible attributes expose the interface to COM under that fixed interface id.
 */
using System;
using System.Runtime.InteropServices;

namespace TwinCAT.TargetBrowser.Definition
{
    [Guid("96398D93-9EB3-45E9-A364-6330BC4EE189")]
    [ComVisible(true)]
    public interface ITimeRange : IBinarySerializable
    {
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        long TickRange { get;  }
    }
}
