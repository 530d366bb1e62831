#pragma warning disable CS1591

namespace TcEventLoggerAdsProxyLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid makes the runtime treat the interface as an existing COM interface
    /// with that IID, so casting a COM object to it issues a QueryInterface for that IID; changing
    /// the Guid makes such casts fail.
    /// </summary>
    [Guid("469F09A3-0166-4938-AA25-6C31CB8F257B")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface ITcEventLogger3 : ITcEventLogger2 {
        
        /// <summary>
        /// InternalCall marks the member as bodiless, and the runtime routes the call through the
        /// COM object's vtable. With Optional and DefaultParameterValue, a C# caller may omit
        /// Address, and "localhost" is then sent as the BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Connect([MarshalAs(UnmanagedType.BStr)] [In] [Optional] [DefaultParameterValue("localhost")] string Address);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Disconnect();
        
        [DispId(3)]
        bool IsConnected {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
        }
        
        /// <summary>
        /// The returned interface pointer is wrapped for the TcAlarmCollection type, and each read
        /// of the property calls the native getter again.
        /// </summary>
        [DispId(4)]
        TcAlarmCollection ActiveAlarms {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Vtable slots follow declaration order, not DispId: ClearAllAlarms (7) and
        /// ConfirmAllAlarms (8) sit before GetLoggedEvents (5). Sorting these members by DispId
        /// would shift their slots and send early-bound calls to the wrong native method.
        /// bResetConfirmation is true when omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void ClearAllAlarms([In] [Optional] [DefaultParameterValue(true)] bool bResetConfirmation);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void ConfirmAllAlarms();
        
        /// <summary>
        /// nMaxEntiries is an unsigned 32-bit count, and its spelling is part of the parameter name
        /// that callers using named arguments must match.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TcLoggedEventCollection GetLoggedEvents([In] uint nMaxEntiries);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void ClearLoggedEvents();
        
        /// <summary>
        /// pArgData is an IntPtr passed by value, so [Out] cannot change the pointer the caller
        /// holds; only memory it addresses can change. The returned BSTR is converted to a string
        /// and then freed by the marshaller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(51)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetText(
                    [In] System.Guid EventClass, 
                    [In] uint EventId, 
                    [In] uint objectId, 
                    [In] TcEventArgumentsInfo pArgInfo, 
                    [In] [Out] System.IntPtr pArgData, 
                    int nLangId);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(52)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetEventClassName([In] System.Guid EventClass, int nLangId);
        
        /// <summary>
        /// pSourceInfo and pArguments are marshalled as interface pointers, so the objects passed
        /// must be COM objects or COM-visible. Severity goes across as the enum's underlying value,
        /// and JsonAttribute as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61)]
        void SendTcMessage(
                    [In] System.Guid EventClass, 
                    [In] uint EventId, 
                    [In] [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] SeverityLevelEnum severity, 
                    [In] [MarshalAs(UnmanagedType.BStr)] string JsonAttribute, 
                    [In] [MarshalAs(UnmanagedType.Interface)] TcSourceInfo pSourceInfo, 
                    [In] [MarshalAs(UnmanagedType.Interface)] TcArguments pArguments);
        
        /// <summary>
        /// ipSettings must be configured through ITcExportSettings before this call, and the same
        /// object type also drives GetLoggedEvents2.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(301)]
        void ExportLoggedEvents([In] [MarshalAs(UnmanagedType.BStr)] string sFileName, [In] [MarshalAs(UnmanagedType.Interface)] ITcExportSettings ipSettings);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(302)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TcLoggedEventCollection GetLoggedEvents2([In] [MarshalAs(UnmanagedType.Interface)] ITcExportSettings ipSettings);
        
        /// <summary>
        /// timeStamp is a signed 64-bit value, and the filter goes across as an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(350)]
        void ConfirmAlarms([In] long timeStamp, [In] [MarshalAs(UnmanagedType.Interface)] TcEventFilter ipFilter);
        
        /// <summary>
        /// Unlike ClearAllAlarms, bResetConfirmation has no default here, so every caller must pass
        /// it explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(351)]
        void ClearAlarms([In] long timeStamp, [In] bool bResetConfirmation, [In] [MarshalAs(UnmanagedType.Interface)] TcEventFilter ipFilter);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(390)]
        void ClearResourceCache();
        
        /// <summary>
        /// LoadResourceFile and UnloadResourceFile both take the file name as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(391)]
        void LoadResourceFile([In] [MarshalAs(UnmanagedType.BStr)] string sFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(392)]
        void UnloadResourceFile([In] [MarshalAs(UnmanagedType.BStr)] string sFileName);
    }
    
    /// <summary>
    /// FNonExtensible declares that this interface's IDispatch exposes only the listed members.
    /// ITcLoggedEvent2 and ITcLoggedEvent3 drop that flag.
    /// </summary>
    [Guid("98455E9F-20D4-403E-9E45-5B5F93ED6F7E")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface ITcLoggedEvent {
        
        [DispId(1)]
        System.Guid EventClass {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }
        
        [DispId(2)]
        uint EventId {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
        }
        
        /// <summary>
        /// ComAliasName only records the type library alias of the enum type and does not change
        /// how the value is marshalled.
        /// </summary>
        [DispId(3)]
        [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        SeverityLevelEnum SeverityLevel {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
            get;
        }
        
        [DispId(4)]
        [ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        EventTypeEnum EventType {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
            get;
        }
        
        /// <summary>
        /// The member takes a source info kind and returns whether it applies. It occupies the
        /// fifth declared slot, between the EventType getter and the SourceId getter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        bool IsSourceInfoTypeSupported([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum sourceInfo);
        
        [DispId(11)]
        uint SourceId {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            get;
        }
        
        [DispId(12)]
        System.Guid SourceGuid {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
            get;
        }
        
        [DispId(13)]
        string SourceName {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// System.DateTime marshals as an OLE Automation DATE. The FileTime getters that follow
        /// each occupy their own slot and return a plain 64-bit integer.
        /// </summary>
        [DispId(20)]
        System.DateTime TimeRaised {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(20)]
            get;
        }
        
        [DispId(21)]
        long FileTimeRaised {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(21)]
            get;
        }
        
        [DispId(22)]
        System.DateTime TimeCleared {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(22)]
            get;
        }
        
        [DispId(23)]
        long FileTimeCleared {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(23)]
            get;
        }
        
        [DispId(30)]
        bool WithConfirmation {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(30)]
            get;
        }
        
        [DispId(31)]
        System.DateTime TimeConfirmed {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(31)]
            get;
        }
        
        [DispId(32)]
        long FileTimeConfirmed {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(32)]
            get;
        }
        
        /// <summary>
        /// langId is a signed 32-bit language id, the same kind of value that
        /// ITcEventLogger3.GetText takes as nLangId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetText([In] int langId);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetEventClassName([In] int langId);
    }
    
    /// <summary>
    /// This repeats every base member in slot order, so its vtable matches the base layout.
    /// Members listed here must keep their relative order.
    /// </summary>
    [Guid("22FDD490-6702-4B26-B22F-DED547C5C4A6")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface ITcLoggedEvent2 : ITcLoggedEvent {
        
        /// <summary>
        /// This interface adds no members of its own, so its layout equals the base: seven IUnknown
        /// and IDispatch slots, then the 17 members of ITcLoggedEvent.
        /// </summary>
        [DispId(1)]
        System.Guid EventClass {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }
        
        [DispId(2)]
        uint EventId {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
        }
        
        [DispId(3)]
        [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        SeverityLevelEnum SeverityLevel {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
            get;
        }
        
        [DispId(4)]
        [ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        EventTypeEnum EventType {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        bool IsSourceInfoTypeSupported([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum sourceInfo);
        
        [DispId(11)]
        uint SourceId {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            get;
        }
        
        [DispId(12)]
        System.Guid SourceGuid {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
            get;
        }
        
        [DispId(13)]
        string SourceName {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(20)]
        System.DateTime TimeRaised {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(20)]
            get;
        }
        
        [DispId(21)]
        long FileTimeRaised {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(21)]
            get;
        }
        
        [DispId(22)]
        System.DateTime TimeCleared {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(22)]
            get;
        }
        
        [DispId(23)]
        long FileTimeCleared {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(23)]
            get;
        }
        
        [DispId(30)]
        bool WithConfirmation {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(30)]
            get;
        }
        
        [DispId(31)]
        System.DateTime TimeConfirmed {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(31)]
            get;
        }
        
        [DispId(32)]
        long FileTimeConfirmed {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(32)]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetText([In] int langId);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetEventClassName([In] int langId);
    }
    
    /// <summary>
    /// This interface repeats the same 17 members in the same order. Because ITcLoggedEvent2 adds
    /// none, the three new members come directly after them.
    /// </summary>
    [Guid("9B133E09-75C2-42E8-9C3F-127528745A3B")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface ITcLoggedEvent3 : ITcLoggedEvent2 {
        
        [DispId(1)]
        System.Guid EventClass {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }
        
        [DispId(2)]
        uint EventId {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
        }
        
        [DispId(3)]
        [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        SeverityLevelEnum SeverityLevel {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
            get;
        }
        
        [DispId(4)]
        [ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        EventTypeEnum EventType {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        bool IsSourceInfoTypeSupported([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum sourceInfo);
        
        [DispId(11)]
        uint SourceId {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            get;
        }
        
        [DispId(12)]
        System.Guid SourceGuid {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
            get;
        }
        
        [DispId(13)]
        string SourceName {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(20)]
        System.DateTime TimeRaised {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(20)]
            get;
        }
        
        [DispId(21)]
        long FileTimeRaised {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(21)]
            get;
        }
        
        [DispId(22)]
        System.DateTime TimeCleared {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(22)]
            get;
        }
        
        [DispId(23)]
        long FileTimeCleared {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(23)]
            get;
        }
        
        [DispId(30)]
        bool WithConfirmation {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(30)]
            get;
        }
        
        [DispId(31)]
        System.DateTime TimeConfirmed {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(31)]
            get;
        }
        
        [DispId(32)]
        long FileTimeConfirmed {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(32)]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetText([In] int langId);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetEventClassName([In] int langId);
        
        /// <summary>
        /// Counting the seven IUnknown and IDispatch slots, the JsonAttribute getter is the 18th
        /// declared member and sits at zero-based slot 24. GetArgumentInfo and GetArgumentData
        /// follow at 25 and 26, even though their DispIds (90, 91) are lower than 101. Inserting or
        /// moving any earlier member shifts all three.
        /// </summary>
        [DispId(101)]
        string JsonAttribute {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(101)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Because of ref with [In][Out], the caller's value is sent to the native method, and
        /// whatever the callee writes is marshalled back into the caller's variable after the call
        /// returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(90)]
        void GetArgumentInfo([In] [Out] ref TcEventArgumentsInfo pArgInfo);
        
        /// <summary>
        /// ppArgData is passed by reference, so the callee can replace the pointer value the caller
        /// holds. size is an unsigned 32-bit count sent alongside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(91)]
        void GetArgumentData([In] [Out] ref System.IntPtr ppArgData, [In] uint size);
    }
    
    /// <summary>
    /// Each method changes the state of the settings object. The configured object is then handed
    /// as ipSettings to ITcEventLogger3.ExportLoggedEvents or GetLoggedEvents2.
    /// </summary>
    [Guid("5CCF14A4-E8D6-452B-AE42-33EE529EDE47")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface ITcExportSettings {
        
        /// <summary>
        /// Both arguments are enum values tagged with their type library aliases. The field and the
        /// order are given together in one call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void SetSorting([In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventFieldEnum")] TcEventFieldEnum eField, [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventSortOrderEnum")] TcEventSortOrderEnum eOrder);
        
        /// <summary>
        /// The limit type, the count nLimit and the offset nOffset are all passed in one call as
        /// signed 32-bit values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void SetLimit(
                    [In] [ComAliasName("TcEventLoggerAdsProxyLib.TcEventLimitTypeEnum")] TcEventLimitTypeEnum eType, 
                    [In] int nLimit, 
                    [In] int nOffset);
        
        /// <summary>
        /// The filter is passed as an interface pointer, the same TcEventFilter type that
        /// ConfirmAlarms and ClearAlarms accept.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void AddFilter([In] [MarshalAs(UnmanagedType.Interface)] TcEventFilter ipFilter);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void Clear();
    }
}
#pragma warning restore CS1591
