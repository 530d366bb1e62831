/*
 * Declares a COM interface, bound by its GUID through IUnknown, whose single method takes two BSTR
 * strings and an optional unsigned flags value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LocalTCatSysManagerLib
{
    /// <summary>
    /// ComImport means there is no managed implementation; an instance is obtained by casting a COM
    /// object that implements this GUID.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    [Guid("2457A4C8-1CF6-4C0E-A880-A36E63BDEE7B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITcProjectArchive
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddFilesToArchive(
            [In] [MarshalAs(UnmanagedType.BStr)] string bstrArchivePath, 
            [In] [MarshalAs(UnmanagedType.BStr)] string bstrRootFolder, 
            [In] [Optional] uint ulFlags);
    }

}
