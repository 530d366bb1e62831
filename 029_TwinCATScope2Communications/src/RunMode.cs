/*
 * Lists how a run starts, as single bits 0x02, 0x04 and 0x08 with None as 0; RunModeConverter is
 * attached as its TypeConverter.
 */
using System.ComponentModel;

namespace TwinCAT.Scope2.Communications
{
    [TypeConverter(typeof(RunModeConverter))]
    public enum RunMode : uint
    {
        None        = 0x00,
        ClientStart = 0x02,
        TrigerStart = 0x04,
        ViewOnly    = 0x08
    }
}
