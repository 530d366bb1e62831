/*
 * Wraps one argument value held by an unmanaged object. A value goes in and out as a
 * VARIANT-backed object, and a family of typed getters returns it as one fixed .NET type each. A
 * hidden raw-buffer call also reports the value's type and byte count.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    [Guid("63D7E90F-D26F-43D4-B36F-29D05A704D59")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITcArgumentEntry
    {
        /// <summary>
        /// UnmanagedType.Struct sends the object as a VARIANT. For example, a boxed int arrives as
        /// VT_I4 and a string as VT_BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        void Set([In][MarshalAs(UnmanagedType.Struct)] object Item);

        /// <summary>
        /// The VARIANT the object returns is converted back into a boxed .NET value, or a string
        /// for a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Get();

        /// <summary>
        /// Each typed getter returns one fixed type; what happens when the stored value has another
        /// type is decided by the object, and a failing HRESULT surfaces as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        bool GetBoolean();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        sbyte GetInt8();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        short GetInt16();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        int GetInt32();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        long GetInt64();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        byte GetUInt8();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        ushort GetUInt16();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        uint GetUInt32();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        ulong GetUInt64();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        float GetFloat();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        double GetDouble();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetString();

        /// <summary>
        /// FHidden keeps this out of type browsers. pData is a raw pointer passed by value, so the
        /// callee writes into a buffer the caller supplies, and the value's type and byte count
        /// come back through the two out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(99)]
        [TypeLibFunc(TypeLibFuncFlags.FHidden)]
        void GetData(
            [ComAliasName("TcEventLoggerAdsProxyLib.TcEventArgumentTypeEnum")] out TcEventArgumentTypeEnum pInfoType,
            [In][Out] IntPtr pData,
            out uint cbData);
    }
}
