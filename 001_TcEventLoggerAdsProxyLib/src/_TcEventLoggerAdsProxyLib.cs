/*
 * Declares the managed view of a COM event-logger proxy: two IDispatch-only interfaces for
 * notifications, two creatable COM classes, handler delegates and the enumerations their members
 * exchange. None of the members has a managed body. Each extern member marked InternalCall is
 * forwarded by the runtime to the COM object behind the instance, through whichever interface the
 * caller holds. TcMessageClass implements the same properties once per listed interface, so the
 * caller's cast decides which interface slot a call goes through. Enum values cross the COM
 * boundary as plain integers, so their order and explicit numbers must stay fixed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    /// <summary>
    /// Because this interface is IDispatch-only, each call goes through Invoke with the DispId
    /// given below. Those numbers, not the method order or names, must match the ones the COM side
    /// uses; changing one would route a notification to the wrong method or to none.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("9E3AB479-8AFA-4C49-84E0-FCE6898B61FB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface _ITcEventLoggerEvents
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ActiveAlarmListChanged();

        /// <summary>
        /// The message is marshaled as an interface pointer, so a handler receives a runtime
        /// wrapper around the COM object rather than a managed copy of it.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void MessageSent([In] [MarshalAs(UnmanagedType.Interface)] TcMessage evtObj);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AlarmRaised([In] [MarshalAs(UnmanagedType.Interface)] TcAlarm evtObj);

        /// <summary>
        /// AlarmCleared and AlarmConfirmed share one shape, the alarm plus an in-only bRemove flag,
        /// while AlarmRaised passes the alarm alone.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AlarmCleared([In] [MarshalAs(UnmanagedType.Interface)] TcAlarm evtObj, [In] bool bRemove);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AlarmConfirmed([In] [MarshalAs(UnmanagedType.Interface)] TcAlarm evtObj, [In] bool bRemove);
    }

    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach this
    /// object only through the interfaces listed. With ComImport and FCanCreate, new
    /// TcMessageClass() asks COM to create the object registered under the Guid above, and no
    /// managed constructor code runs.
    /// </summary>
    [Guid("90610155-53BC-4B96-9D20-BC6E1F4C26E1")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    public class TcMessageClass : ITcMessage3, TcMessage, ITcMessage, ITcMessage2
    {
        /// <summary>
        /// These public virtual members carry DispIds and serve any listed interface that has no
        /// explicit implementation of the same signature. For example, a GetText declared by
        /// ITcMessage3 would bind to the public GetText, because no explicit ITcMessage3.GetText
        /// exists here.
        /// </summary>
        [DispId(50)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool IsSourceInfoTypeSupported(
            [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")]
            TcSourceInfoTypeEnum infoType);

        /// <summary>
        /// The BSTR result is converted to a string by the marshaler, which also releases the
        /// native copy.
        /// </summary>
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetText([In] int langId);

        [DispId(21)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetEventClassName([In] int langId);

        /// <summary>
        /// The struct is passed by reference in both directions, so the callee can fill the fields
        /// of the caller's TcEventArgumentsInfo in place.
        /// </summary>
        [DispId(90)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetArgumentInfo([In] [Out] ref TcEventArgumentsInfo pArgInfo);

        /// <summary>
        /// ppArgData is passed by reference, so the callee may replace the pointer itself, while
        /// size goes in only. Compare TcSourceInfoClass.GetData, whose pointer is passed by value.
        /// </summary>
        [DispId(91)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetArgumentData([In] [Out] ref IntPtr ppArgData, [In] uint size);

        /// <summary>
        /// GetCauseRemedy and GetDetails have no explicit interface implementation in this class,
        /// so these public members are their only entry points here.
        /// </summary>
        [DispId(301)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern TcCauseRemedyCollection GetCauseRemedy([In] int langId);

        [DispId(302)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern TcDetailCollection GetDetails([In] int langId);

        /// <summary>
        /// Explicit ITcMessage members are reachable only through an ITcMessage reference, and each
        /// is a getter-only extern that the runtime forwards to the COM object.
        /// </summary>
        extern Guid ITcMessage.EventClass
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern uint ITcMessage.EventId
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        extern SeverityLevelEnum ITcMessage.SeverityLevel
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
            get;
        }

        [ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        extern EventTypeEnum ITcMessage.EventType
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
            get;
        }

        /// <summary>
        /// This explicit IsSourceInfoTypeSupported takes precedence over the public DispId 50
        /// member for calls made through an ITcMessage reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ITcMessage.IsSourceInfoTypeSupported(
            [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")]
            TcSourceInfoTypeEnum infoType);

        extern uint ITcMessage.SourceId
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern Guid ITcMessage.SourceGuid
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ITcMessage.SourceName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// TimeRaised and FileTimeRaised are separate getters, so reading both makes two calls
        /// across the COM boundary.
        /// </summary>
        extern DateTime ITcMessage.TimeRaised
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern long ITcMessage.FileTimeRaised
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string ITcMessage.GetText([In] int langId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string ITcMessage.GetEventClassName([In] int langId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITcMessage.GetArgumentInfo([In] [Out] ref TcEventArgumentsInfo pArgInfo);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITcMessage.GetArgumentData([In] [Out] ref IntPtr ppArgData, [In] uint size);

        /// <summary>
        /// The ITcMessage2 block repeats the ITcMessage getters because each interface needs its
        /// own implementation. If either interface's signatures change, this block must be changed
        /// to match, or the class no longer compiles against it.
        /// </summary>
        extern Guid ITcMessage2.EventClass
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern uint ITcMessage2.EventId
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        extern SeverityLevelEnum ITcMessage2.SeverityLevel
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
            get;
        }

        [ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        extern EventTypeEnum ITcMessage2.EventType
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool ITcMessage2.IsSourceInfoTypeSupported(
            [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")]
            TcSourceInfoTypeEnum infoType);

        extern uint ITcMessage2.SourceId
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern Guid ITcMessage2.SourceGuid
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ITcMessage2.SourceName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern DateTime ITcMessage2.TimeRaised
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern long ITcMessage2.FileTimeRaised
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string ITcMessage2.GetText([In] int langId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        extern string ITcMessage2.GetEventClassName([In] int langId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITcMessage2.GetArgumentInfo([In] [Out] ref TcEventArgumentsInfo pArgInfo);

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITcMessage2.GetArgumentData([In] [Out] ref IntPtr ppArgData, [In] uint size);

        /// <summary>
        /// Only ITcMessage2 and ITcMessage3 carry JsonAttribute, so callers holding just an ITcMessage
        /// reference must cast to reach it.
        /// </summary>
        extern string ITcMessage2.JsonAttribute
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// The ITcMessage3 block has no explicit IsSourceInfoTypeSupported, GetText,
        /// GetEventClassName, GetArgumentInfo or GetArgumentData, so any such ITcMessage3 members
        /// fall to the public virtual ones at the top of the class.
        /// </summary>
        extern Guid ITcMessage3.EventClass
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern uint ITcMessage3.EventId
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        extern SeverityLevelEnum ITcMessage3.SeverityLevel
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
            get;
        }

        [ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        extern EventTypeEnum ITcMessage3.EventType
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
            get;
        }

        extern uint ITcMessage3.SourceId
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern Guid ITcMessage3.SourceGuid
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ITcMessage3.SourceName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        extern DateTime ITcMessage3.TimeRaised
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern long ITcMessage3.FileTimeRaised
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        extern string ITcMessage3.JsonAttribute
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Unlike the logger's alarm events, these notifications carry no arguments; the three
    /// _ITcAlarmEvents_* delegates below mirror them one to one.
    /// </summary>
    [Guid("6AF09438-4710-4169-85B5-40680BF32204")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface _ITcAlarmEvents
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Raised();

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Cleared();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Confirmed();
    }

    /// <summary>
    /// ComVisible(false) keeps these handler delegates out of COM. Each one repeats the signature
    /// and marshaling attributes of one event-interface method, for example AlarmCleared's
    /// (TcAlarm, bool).
    /// </summary>
    [ComVisible(false)]
    public delegate void _ITcEventLoggerEvents_ActiveAlarmListChangedEventHandler();

    [ComVisible(false)]
    public delegate void _ITcEventLoggerEvents_AlarmClearedEventHandler(
        [In] [MarshalAs(UnmanagedType.Interface)]
        TcAlarm evtObj, [In]
        bool bRemove);

    [ComVisible(false)]
    public delegate void _ITcEventLoggerEvents_AlarmConfirmedEventHandler(
        [In] [MarshalAs(UnmanagedType.Interface)]
        TcAlarm evtObj, [In]
        bool bRemove);

    [ComVisible(false)]
    public delegate void _ITcEventLoggerEvents_AlarmRaisedEventHandler(
        [MarshalAs(UnmanagedType.Interface)] [In]
        TcAlarm evtObj);

    [ComVisible(false)]
    public delegate void _ITcEventLoggerEvents_MessageSentEventHandler(
        [MarshalAs(UnmanagedType.Interface)] [In]
        TcMessage evtObj);

    [ComVisible(false)]
    public delegate void _ITcAlarmEvents_ClearedEventHandler();

    [ComVisible(false)]
    public delegate void _ITcAlarmEvents_ConfirmedEventHandler();

    [ComVisible(false)]
    public delegate void _ITcAlarmEvents_RaisedEventHandler();

    /// <summary>
    /// Members take the implicit values 0 to 4, from NotSupported = 0 to Reset = 4, so inserting or
    /// reordering a member changes what each integer means.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0002
    {
        NotSupported,
        NotRequired,
        WaitForConformation,
        Confirmed,
        Reset
    }

    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0003
    {
        Message,
        Alarm
    }

    /// <summary>
    /// The values run from Verbose = 0 to Critical = 4, so a numeric test such as value &gt;= 2
    /// selects Warning, Error and Critical.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0004
    {
        Verbose,
        Info,
        Warning,
        Error,
        Critical
    }

    /// <summary>
    /// The values are distinct single bits, so OR-ing them never collides: SourceId | SourceName =
    /// 5, and all three together = 7.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0005
    {
        SourceId = 1,
        SourceGuid = 2,
        SourceName = 4
    }

    /// <summary>
    /// This enum has the same names and values as the one above; it is the type the signatures in
    /// this file use, both as the parameter type and through ComAliasName.
    /// </summary>
    public enum TcSourceInfoTypeEnum
    {
        SourceId = 1,
        SourceGuid = 2,
        SourceName = 4
    }

    /// <summary>
    /// Numbering is implicit from Undefined = 0, so Int32 = 4 and UTF8EncodedString = 21. Inserting
    /// a member anywhere but the end shifts every later value.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0006
    {
        Undefined,
        Boolean,
        Int8,
        Int16,
        Int32,
        Int64,
        UInt8,
        UInt16,
        UInt32,
        UInt64,
        Float,
        Double,
        Char,
        WChar,
        StringType,
        WStringType,
        EventReference,
        FormatString,
        ExternalTimestamp,
        Blob,
        E_AdsNotificationStream,
        UTF8EncodedString
    }

    /// <summary>
    /// The values run from CO_EqualTo = 0 to CO_GreaterThanOrEqualTo = 5, in the order written.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0007
    {
        CO_EqualTo,
        CO_NotEqualTo,
        CO_LessThan,
        CO_GreaterThan,
        CO_LessThanOrEqualTo,
        CO_GreaterThanOrEqualTo
    }

    /// <summary>
    /// STRCO_IsNull = 3 and STRCO_IsNotNull = 4 follow the three binary operators, whose values are
    /// 0 to 2.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0008
    {
        STRCO_EqualTo,
        STRCO_NotEqualTo,
        STRCO_Like,
        STRCO_IsNull,
        STRCO_IsNotNull
    }

    /// <summary>
    /// The values run from F_Id = 0 to F_JsonAttribute = 12, one per field, in the order written.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0009
    {
        F_Id,
        F_SeverityLevel,
        F_EventClass,
        F_EventClassName,
        F_EventId,
        F_EventText,
        F_TimeRaised,
        F_TimeConfirmed,
        F_TimeCleared,
        F_SourceName,
        F_SourceId,
        F_SourceGuid,
        F_JsonAttribute
    }

    /// <summary>
    /// SO_Descending is 0, so a zero-initialized value means descending, not ascending.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0010
    {
        SO_Descending,
        SO_Ascending
    }

    /// <summary>
    /// LT_First is 0, the default for an uninitialized field.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0011
    {
        LT_First,
        LT_Last
    }

    /// <summary>
    /// TT_UTC is 0, so a default value selects it.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0012
    {
        TT_UTC,
        TT_LocaleTime
    }

    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0013
    {
        TF_Filetime,
        TF_Iso8601,
        TF_IecDateAndTime,
        TF_VariantTime,
        TF_Localized,
        TF_Custom
    }

    /// <summary>
    /// The explicit values leave gaps. TP_Floating = -1, and TP_Seconds follows at 0.
    /// TP_OneHundertNanoseconds gets 7 only because it follows TP_Microseconds = 6, so moving it
    /// would silently change its value.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0014
    {
        TP_Floating = -1,
        TP_Seconds,
        TP_Milliseconds = 3,
        TP_Microseconds = 6,
        TP_OneHundertNanoseconds,
        TP_Nanoseconds = 9
    }

    /// <summary>
    /// LO_And is 0 and LO_Or is 1.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0015
    {
        LO_And,
        LO_Or
    }

    /// <summary>
    /// TST_Raised = 0, TST_Confirmed = 1 and TST_Cleared = 2. This order differs from
    /// _ITcAlarmEvents, where Cleared has DispId 2 and Confirmed has DispId 3.
    /// </summary>
    public enum __MIDL___MIDL_itf_TcEventLoggerAdsProxy_0000_0000_0016
    {
        TST_Raised,
        TST_Confirmed,
        TST_Cleared
    }

    /// <summary>
    /// Like TcMessageClass, this is created through COM by its Guid and exposes only the interfaces
    /// listed, here with two dispatch members.
    /// </summary>
    [Guid("45273C06-3232-4D42-BF21-DD2387F485D5")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    public class TcSourceInfoClass : ITcSourceInfo, TcSourceInfo
    {
        /// <summary>
        /// FHidden hides GetData from type-info browsing. Index selects an entry, and the info type
        /// and cbData come back as out values. pData is passed by value, so the callee writes into
        /// the memory it points to rather than replacing the pointer.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FHidden)]
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetData([In] uint Index,
            [ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] out TcSourceInfoTypeEnum pInfoType,
            [In] [Out] IntPtr pData, out uint cbData);

        /// <summary>
        /// This takes a single TcSourceInfoTypeEnum value, and the answer comes from the COM
        /// object.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool IsSourceInfoTypeSupported(
            [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")]
            TcSourceInfoTypeEnum infoType);
    }
}
