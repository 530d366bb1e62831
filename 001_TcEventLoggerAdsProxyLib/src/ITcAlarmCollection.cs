/*
 * Exposes an unmanaged alarm collection as IEnumerable so a foreach loop can walk it through the
 * enumerator declared below.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    [Guid("A55559F7-0AB6-4FF8-8EF0-86C012994125")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITcAlarmCollection : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enumerator ID. The custom marshaler wraps the IEnumVARIANT
        /// the object returns as a .NET IEnumerator, and FRestricted hides the member from
        /// scripting clients.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
