/*
 * Declares a COM list of event arguments. A foreach loop walks it through the enumerator, and
 * values can be appended, replaced, removed by index or cleared in place.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    [Guid("3257223B-1629-4A68-9DE8-A7A738A5C91E")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITcArguments : IEnumerable
    {
        /// <summary>
        /// As in the other collections, DispId -4 with the custom marshaler turns the returned
        /// IEnumVARIANT into a .NET IEnumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// The item is sent as a single VARIANT, as in ITcArgumentEntry.Set.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        void Add([In][MarshalAs(UnmanagedType.Struct)] object Item);

        /// <summary>
        /// The params object[] is marshaled as one SAFEARRAY of VARIANT, so AddV(1, "x", 2.5) hands
        /// three values to the object in a single call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        void AddV([In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] params object[] args);

        /// <summary>
        /// Index is unsigned, so a negative value cannot be passed; an index beyond the list is
        /// judged by the object, and any failing HRESULT is rethrown as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Set([In] uint Index, [In][MarshalAs(UnmanagedType.Struct)] object Item);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void Remove([In] uint Index);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void Clear();
    }
}
