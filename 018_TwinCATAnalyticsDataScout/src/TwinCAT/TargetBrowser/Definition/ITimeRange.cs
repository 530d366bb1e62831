/*
 * COM-visible interface with a fixed GUID that adds read-write start and end DateTime properties
 * to IBinarySerializable.
 */
using System;
using System.Runtime.InteropServices;
namespace TwinCAT.TargetBrowser.Definition
{
    [Guid("96398D93-9EB3-45E9-A364-6330BC4EE189")]
    [ComVisible(true)]
    public interface ITimeRange : IBinarySerializable
    {
        DateTime StartTime
        {
            get;
            set;
        }
        DateTime EndTime
        {
            get;
            set;
        }
    }
}
