/*
 * Exposes an unmanaged collection as IEnumerable so a foreach loop can walk its entries through
 * the enumerator declared below.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    [Guid("CABD707E-7692-4A4C-83C2-50232CA21931")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITcCauseRemedyCollection : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enumerator ID. The custom marshaler wraps the IEnumVARIANT
        /// the object returns as a .NET IEnumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
