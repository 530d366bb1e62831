/*
 * Declares managed COM interop views of an event logger: CSV export settings, a detail collection,
 * two filter interfaces, an event, and two logger interfaces. Every method and property getter is
 * marked InternalCall, so the runtime forwards each call to the underlying COM object and there
 * are no managed bodies to edit. For dual and IUnknown interfaces, calls bind by vtable slot, and
 * declaration order sets the slots. Reordering, inserting or removing a member therefore changes
 * which native method a call reaches. DispIds matter only for late-bound IDispatch calls.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    /// <summary>
    /// As a COM import, this interface's vtable holds only the members declared here, in this
    /// order, even though it derives from ITcExportSettings.
    /// </summary>
    [ComImport]
    [Guid("D9576A88-5346-4052-A849-3FA754CBA466")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ITcCsvExportSettings : ITcExportSettings
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSorting([In][ComAliasName("TcEventLoggerAdsProxyLib.TcEventFieldEnum")] TcEventFieldEnum eField, [In][ComAliasName("TcEventLoggerAdsProxyLib.TcEventSortOrderEnum")] TcEventSortOrderEnum eOrder);

        /// <summary>
        /// Both counts are plain ints passed by value, and the limit type enum tells the callee how
        /// to read them.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetLimit([In][ComAliasName("TcEventLoggerAdsProxyLib.TcEventLimitTypeEnum")] TcEventLimitTypeEnum eType, [In] int nLimit, [In] int nOffset);

        /// <summary>
        /// The filter crosses as a COM interface pointer, so the settings object receives a
        /// reference to the caller's filter object.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddFilter([In][MarshalAs(UnmanagedType.Interface)] TcEventFilter ipFilter);

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Clear();

        /// <summary>
        /// All five settings go in one call, so each call must supply the format, type, precision,
        /// language id and format string together.
        /// </summary>
        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetTimeFormat([In][ComAliasName("TcEventLoggerAdsProxyLib.TcExportTimeFormatEnum")] TcExportTimeFormatEnum eFormat, [In][ComAliasName("TcEventLoggerAdsProxyLib.TcExportTimeTypeEnum")] TcExportTimeTypeEnum eType, [In][ComAliasName("TcEventLoggerAdsProxyLib.TcExportTimePrecisionEnum")] TcExportTimePrecisionEnum ePrecision, [In] int nLangId, [In][MarshalAs(UnmanagedType.BStr)] string sFormat);

        /// <summary>
        /// The header string is marshaled as a BSTR that the runtime allocates for the call and
        /// frees afterwards, and a null string arrives as a null BSTR.
        /// </summary>
        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddLanguage([In] int nLangId, [In][MarshalAs(UnmanagedType.BStr)] string sHeader);

        /// <summary>
        /// Both strings are marshaled as BSTRs in the same way as AddLanguage's header.
        /// </summary>
        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddField([In][ComAliasName("TcEventLoggerAdsProxyLib.TcEventFieldEnum")] TcEventFieldEnum eType, [In][MarshalAs(UnmanagedType.BStr)] string sHeader, [In][MarshalAs(UnmanagedType.BStr)] string sPath);
    }

    /// <summary>
    /// Exposes enumeration only, with no indexer or count.
    /// </summary>
    [ComImport]
    [Guid("8859EB92-249D-4DF8-BDD9-72F589E7D72A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ITcDetailCollection : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard DISPID_NEWENUM. The custom marshaler wraps the returned
        /// IEnumVARIANT as a .NET IEnumerator, which lets foreach walk the collection. The new
        /// keyword gives this declaration the interface's own vtable slot instead of inheriting
        /// IEnumerable's.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Declared IUnknown-only and without FDispatchable, so calls go strictly through the vtable,
    /// and the DispIds below do not affect how calls are made.
    /// </summary>
    [ComImport]
    [Guid("9927A1DF-3AA0-4FCF-AF80-106AA7B6D1F7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface ITcEtherCATDeviceEventFilter
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddIsEtherCATDeviceEventExpression([In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        /// <summary>
        /// The vendor id, product code and revision number methods each take a uint operand plus
        /// the comparison operator to apply.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddVendorIdExpression([In] uint vendorId, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddProductCodeExpression([In] uint productCode, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddRevisionNoExpression([In] uint revisionNo, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
    }

    [ComImport]
    [Guid("9D68C086-33E7-4A6A-98CC-ADF783BBC510")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ITcEvent
    {
        /// <summary>
        /// In COM interop a bool return is marshaled as VARIANT_BOOL by default.
        /// </summary>
        [DispId(50)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsSourceInfoTypeSupported([In][ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);

        /// <summary>
        /// langId selects the language of the returned text. The marshaler converts the returned
        /// BSTR to a string and frees it.
        /// </summary>
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetText([In] int langId);

        [DispId(21)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetEventClassName([In] int langId);

        /// <summary>
        /// The struct is passed by reference with In and Out, so the callee sees the caller's
        /// values and its writes are copied back into the caller's variable.
        /// </summary>
        [DispId(90)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetArgumentInfo([In][Out] ref TcEventArgumentsInfo pArgInfo);

        /// <summary>
        /// The callee gets the address of the caller's IntPtr, so it can read the pointer and also
        /// replace it. The size travels alongside as a uint.
        /// </summary>
        [DispId(91)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetArgumentData([In][Out] ref IntPtr ppArgData, [In] uint size);
    }

    /// <summary>
    /// Every Add method takes an operand plus an operator enum. Numeric, GUID, severity, type and
    /// timestamp operands use ComparisonOperatorEnum, while the source name and JSON attribute
    /// operands use StringComparisonOperatorEnum.
    /// </summary>
    [ComImport]
    [Guid("685494F3-EBEB-425D-B9CE-821FD58C3CA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ITcEventFilter
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Clear();

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddEventTypeExpression([In][ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")] EventTypeEnum type, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        /// <summary>
        /// The Guid is passed by value as a 16-byte struct.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddEventClassExpression([In] Guid EventClass, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddEventIdExpression([In] uint EventId, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddSeverityExpression([In][ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] SeverityLevelEnum severity, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        /// <summary>
        /// The timestamp is a raw 64-bit unsigned value, and the type enum selects which timestamp
        /// it is compared against.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddTimeStampExpression([In][ComAliasName("TcEventLoggerAdsProxyLib.TcEventTimeStampTypeEnum")] TcEventTimeStampTypeEnum type, [In] ulong timeStamp, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddSourceGuidExpression([In] Guid SourceGuid, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddSourceIdExpression([In] uint SourceId, [In][ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);

        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddSourceNameExpression([In][MarshalAs(UnmanagedType.BStr)] string SourceName, [In][ComAliasName("TcEventLoggerAdsProxyLib.StringComparisonOperatorEnum")] StringComparisonOperatorEnum op);

        /// <summary>
        /// Both the path and the value are BSTR strings and are compared with the string operator.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddJsonAttributeExpression([In][MarshalAs(UnmanagedType.BStr)] string path, [In][MarshalAs(UnmanagedType.BStr)] string value, [In][ComAliasName("TcEventLoggerAdsProxyLib.StringComparisonOperatorEnum")] StringComparisonOperatorEnum op);

        /// <summary>
        /// There is no In attribute here, but a value-type enum passed by value is input-only
        /// anyway.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddLogicalOperator([ComAliasName("TcEventLoggerAdsProxyLib.LogicalOperatorEnum")] LogicalOperatorEnum type);

        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddNotOperator();

        /// <summary>
        /// The group is another TcEventFilter passed as an interface pointer.
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddExpressionGroup([In][MarshalAs(UnmanagedType.Interface)] TcEventFilter ipGroup);
    }

    [ComImport]
    [Guid("5531A51D-8784-4F6C-BE4E-173E14EBAF44")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ITcEventLogger
    {
        /// <summary>
        /// C# compiles default values into each call site. A call without an argument sends
        /// "localhost", and changing the default only affects callers recompiled against it.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Connect([In][MarshalAs(UnmanagedType.BStr)] string Address = "localhost");

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Disconnect();

        /// <summary>
        /// The default of true is baked into callers in the same way as Connect's address.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ClearAllAlarms([In] bool bResetConfirmation = true);

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ConfirmAllAlarms();

        /// <summary>
        /// The uint parameter caps the number of entries requested, and the result comes back as an
        /// interface pointer wrapped for managed use.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TcLoggedEventCollection GetLoggedEvents([In] uint nMaxEntiries);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ClearLoggedEvents();

        /// <summary>
        /// pArgData is a raw pointer passed by value, so the callee can work on the memory it
        /// points to but cannot replace the caller's IntPtr. The argument info struct travels by
        /// value.
        /// </summary>
        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetText([In] Guid EventClass, [In] uint EventId, [In] uint objectId, [In] TcEventArgumentsInfo pArgInfo, [In][Out] IntPtr pArgData, int nLangId);

        [DispId(52)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetEventClassName([In] Guid EventClass, int nLangId);
    }

    /// <summary>
    /// Every inherited member is redeclared with new, because a COM import interface's vtable does
    /// not include inherited members. The declaration order here (Connect, Disconnect, IsConnected,
    /// ActiveAlarms, then the rest) fixes this interface's slots.
    /// </summary>
    [ComImport]
    [Guid("4300AD27-7686-428D-8F5E-15112FED3D47")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ITcEventLogger2 : ITcEventLogger
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void Connect([In][MarshalAs(UnmanagedType.BStr)] string Address = "localhost");

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void Disconnect();

        /// <summary>
        /// A read-only property whose getter alone carries InternalCall. Each read makes a separate
        /// COM call.
        /// </summary>
        [DispId(3)]
        bool IsConnected
        {
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Each read calls into COM and returns the alarm collection as an interface pointer.
        /// </summary>
        [DispId(4)]
        TcAlarmCollection ActiveAlarms
        {
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void ClearAllAlarms([In] bool bResetConfirmation = true);

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void ConfirmAllAlarms();

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new TcLoggedEventCollection GetLoggedEvents([In] uint nMaxEntiries);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void ClearLoggedEvents();

        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetText([In] Guid EventClass, [In] uint EventId, [In] uint objectId, [In] TcEventArgumentsInfo pArgInfo, [In][Out] IntPtr pArgData, int nLangId);

        [DispId(52)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetEventClassName([In] Guid EventClass, int nLangId);

        /// <summary>
        /// The message identity is the class GUID plus the event id. The JSON attribute is a BSTR,
        /// and the source info and arguments objects cross as interface pointers.
        /// </summary>
        [DispId(61)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SendTcMessage([In] Guid EventClass, [In] uint EventId, [In][ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] SeverityLevelEnum severity, [In][MarshalAs(UnmanagedType.BStr)] string JsonAttribute, [In][MarshalAs(UnmanagedType.Interface)] TcSourceInfo pSourceInfo, [In][MarshalAs(UnmanagedType.Interface)] TcArguments pArguments);
    }
}
