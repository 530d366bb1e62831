/*
 * Declares managed proxies for COM objects that set up event queries and exports. A filter object
 * collects expressions one call at a time. A CSV export settings object takes sorting, limits,
 * filters, time format, languages and fields, and Serialize returns a string from it. A collection
 * object exposes its items for enumeration. Constructing one of the classes activates the COM
 * class registered under its Guid. Every method is an extern with no managed body, so the runtime
 * forwards each call to that COM object. A filter reaches the export settings through AddFilter,
 * so the two classes meet at the TcEventFilter interface. The enums and the struct fix the integer
 * values and memory layout that both sides exchange.
 */
namespace TcEventLoggerAdsProxyLib {
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with ClassInterfaceType.None means new TcCsvExportSettingsClass() creates the COM
    /// class with this Guid and exposes only the listed interfaces; a failing HRESULT from any call
    /// surfaces as a managed exception rather than a return value.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("0068C7BF-7A2F-404A-8032-CCACF9BD23B3")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class TcCsvExportSettingsClass : ITcCsvExportSettings, TcCsvExportSettings, ITcExportSettings, ISerializable {
        /// <summary>
        /// Each DispId must match the id the COM class publishes, because late-bound callers reach
        /// the method by that number rather than by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void SetSorting([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventFieldEnum")] TcEventFieldEnum eField, [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventSortOrderEnum")] TcEventSortOrderEnum eOrder);
        /// <summary>
        /// eType takes LT_First or LT_Last from TcEventLimitTypeEnum; nLimit and nOffset cross as
        /// signed 32-bit integers with no managed range check, so what a negative value means is
        /// decided by the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void SetLimit([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventLimitTypeEnum")] TcEventLimitTypeEnum eType, [In] int nLimit, [In] int nOffset);
        /// <summary>
        /// Expects a filter built with TcEventFilterClass or any other TcEventFilter
        /// implementation; it is marshaled as a COM interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void AddFilter([In, MarshalAs(UnmanagedType.Interface)] TcEventFilter ipFilter);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void Clear();
        /// <summary>
        /// All five time settings go in one call; sFormat is marshaled as a BSTR, so a null string
        /// arrives as a null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        public virtual extern void SetTimeFormat([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcExportTimeFormatEnum")] TcExportTimeFormatEnum eFormat, [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcExportTimeTypeEnum")] TcExportTimeTypeEnum eType, [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcExportTimePrecisionEnum")] TcExportTimePrecisionEnum ePrecision, [In] int nLangId, [In] [MarshalAs(UnmanagedType.BStr)] string sFormat);
        /// <summary>
        /// Pairs a language id with a header text, both passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        public virtual extern void AddLanguage([In] int nLangId, [In] [MarshalAs(UnmanagedType.BStr)] string sHeader);
        /// <summary>
        /// The field comes from TcEventFieldEnum, and the header and path strings are marshaled as
        /// BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(103)]
        public virtual extern void AddField([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventFieldEnum")] TcEventFieldEnum eType, [In] [MarshalAs(UnmanagedType.BStr)] string sHeader, [In] [MarshalAs(UnmanagedType.BStr)] string sPath);
        /// <summary>
        /// These explicit ITcExportSettings entries serve calls made through that interface; calls
        /// on a class reference go to the public virtual members with DispIds above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITcExportSettings.SetSorting([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventFieldEnum")] TcEventFieldEnum eField, [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventSortOrderEnum")] TcEventSortOrderEnum eOrder);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITcExportSettings.SetLimit([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventLimitTypeEnum")] TcEventLimitTypeEnum eType, [In] int nLimit, [In] int nOffset);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITcExportSettings.AddFilter([In, MarshalAs(UnmanagedType.Interface)] TcEventFilter ipFilter);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITcExportSettings.Clear();
        /// <summary>
        /// Takes no arguments and has no DispId attribute; the returned BSTR is converted to a
        /// managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string Serialize();
    }
    
    /// <summary>
    /// Implementing IEnumerable lets foreach walk the COM collection directly.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("0320FC40-C05E-4122-8719-A8435650151F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class TcDetailCollectionClass : ITcDetailCollection, TcDetailCollection, IEnumerable {
        /// <summary>
        /// DispId -4 is the standard COM id for the new-enumerator member. The custom marshaler
        /// turns the IEnumVARIANT returned by the COM object into a managed IEnumerator.
        /// FRestricted hides the member from type-library browsers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DispId(-4)]
        public virtual extern IEnumerator GetEnumerator();
    }
    
    /// <summary>
    /// Values cross COM as plain integers, so each number is fixed; inserting a member in the
    /// middle would shift later ones, for example moving Blob off 19.
    /// </summary>
    public enum TcEventArgumentTypeEnum {
        
        Undefined = 0,
        
        Boolean = 1,
        
        Int8 = 2,
        
        Int16 = 3,
        
        Int32 = 4,
        
        Int64 = 5,
        
        UInt8 = 6,
        
        UInt16 = 7,
        
        UInt32 = 8,
        
        UInt64 = 9,
        
        Float = 10,
        
        Double = 11,
        
        Char = 12,
        
        WChar = 13,
        
        StringType = 14,
        
        WStringType = 15,
        
        EventReference = 16,
        
        FormatString = 17,
        
        ExternalTimestamp = 18,
        
        Blob = 19,
        
        E_AdsNotificationStream = 20,
        
        UTF8EncodedString = 21,
    }
    
    /// <summary>
    /// Sequential layout with Pack=4 and five uint fields puts them at offsets 0, 4, 8, 12 and 16,
    /// for a size of 20 bytes; reordering the fields changes those offsets for both sides.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    [Guid("CED3F1C5-8A08-417C-93DB-2E058829E77D")]
    public struct TcEventArgumentsInfo {
        
        public uint nCount;
        
        public uint obTypes;
        
        public uint cbTypes;
        
        public uint obData;
        
        public uint cbData;
    }
    
    /// <summary>
    /// Used as the field argument of SetSorting and AddField; values run from 0 to 12 without gaps.
    /// </summary>
    public enum TcEventFieldEnum {
        
        F_Id = 0,
        
        F_SeverityLevel = 1,
        
        F_EventClass = 2,
        
        F_EventClassName = 3,
        
        F_EventId = 4,
        
        F_EventText = 5,
        
        F_TimeRaised = 6,
        
        F_TimeConfirmed = 7,
        
        F_TimeCleared = 8,
        
        F_SourceName = 9,
        
        F_SourceId = 10,
        
        F_SourceGuid = 11,
        
        F_JsonAttribute = 12,
    }
    
    /// <summary>
    /// One COM object backs four filter interfaces, so the same instance can go wherever
    /// TcEventFilter is expected, including AddExpressionGroup on another filter and AddFilter on
    /// the export settings.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("02FA2AAC-294C-42CF-94C2-F119E9906EDE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class TcEventFilterClass : ITcEventFilter, TcEventFilter, ITcEtherCATDeviceEventFilter, ITcAlarmFilter {
        /// <summary>
        /// Clear has DispId 1 here and DispId 8 on the export settings class; dispatch ids belong
        /// to each interface, so equal numbers on different classes do not clash.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void Clear();
        /// <summary>
        /// Each expression call pairs a value with a comparison operator; the source-name and
        /// JSON-attribute expressions take a StringComparisonOperatorEnum instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void AddEventTypeExpression([In] [ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")] EventTypeEnum type, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void AddEventClassExpression([In] Guid EventClass, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void AddEventIdExpression([In] uint EventId, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void AddSeverityExpression([In] [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] SeverityLevelEnum severity, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        /// <summary>
        /// timeStamp is an unsigned 64-bit value, and type selects which time stamp it is compared
        /// with.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void AddTimeStampExpression([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventTimeStampTypeEnum")] TcEventTimeStampTypeEnum type, [In] ulong timeStamp, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void AddSourceGuidExpression([In] Guid SourceGuid, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void AddSourceIdExpression([In] uint SourceId, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern void AddSourceNameExpression([In] [MarshalAs(UnmanagedType.BStr)] string SourceName, [In] [ComAliasName("TcEventLoggerAdsProxyLib.StringComparisonOperatorEnum")] StringComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern void AddJsonAttributeExpression([In] [MarshalAs(UnmanagedType.BStr)] string path, [In] [MarshalAs(UnmanagedType.BStr)] string value, [In] [ComAliasName("TcEventLoggerAdsProxyLib.StringComparisonOperatorEnum")] StringComparisonOperatorEnum op);
        /// <summary>
        /// Logical operators, the NOT operator and groups are added as separate calls between
        /// expressions; how they combine is left to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern void AddLogicalOperator([ComAliasName("TcEventLoggerAdsProxyLib.LogicalOperatorEnum")] LogicalOperatorEnum type);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern void AddNotOperator();
        /// <summary>
        /// Takes another filter object as a group, marshaled as an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern void AddExpressionGroup([In, MarshalAs(UnmanagedType.Interface)] TcEventFilter ipGroup);
        /// <summary>
        /// This member and the ones after it come from ITcEtherCATDeviceEventFilter and
        /// ITcAlarmFilter and carry no DispId attribute, unlike the ITcEventFilter members above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddIsEtherCATDeviceEventExpression([In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddVendorIdExpression([In] uint vendorId, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddProductCodeExpression([In] uint productCode, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddRevisionNoExpression([In] uint revisionNo, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddIsActiveExpression([In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddIsRaisedExpression([In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddIsWaitForConfirmationExpression([In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddConfirmationStateExpression([In] [ComAliasName("TcEventLoggerAdsProxyLib.ConfirmationStateEnum")] ConfirmationStateEnum state, [In] [ComAliasName("TcEventLoggerAdsProxyLib.ComparisonOperatorEnum")] ComparisonOperatorEnum op);
    }

    /// <summary>
    /// Passed as eType to SetLimit; 0 and 1 are the values exchanged with the COM object.
    /// </summary>
    public enum TcEventLimitTypeEnum {
        LT_First = 0,
        LT_Last = 1,
    }
}
