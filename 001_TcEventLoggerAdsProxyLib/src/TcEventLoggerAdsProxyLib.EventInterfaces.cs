/*
 * Declares managed views of COM interfaces and enumerations so .NET code can read logged events,
 * messages and their source details from a COM server. Each interface is imported by GUID and is
 * dual, so typed C# calls go through the vtable in declaration order, while late-bound callers go
 * through IDispatch by DispId. The derived interfaces redeclare their base members first, because
 * an imported interface does not inherit its base's vtable slots. Events and messages hand out
 * strings, times and argument blocks, and ITcLoggedEvent4 and ITcMessage3 also return cause/remedy
 * and detail collections for a given language id.
 */
namespace TcEventLoggerAdsProxyLib
{
    using System.Runtime.InteropServices;

/// <summary>
/// The GUID is the COM interface id the runtime uses in QueryInterface when an object is cast to
/// this type, so it must stay exactly as registered. FDual plus FDispatchable means each member is
/// reachable both by vtable slot and by IDispatch::Invoke with its DispId. Because typed calls use
/// vtable slots, member order here fixes the binary layout: inserting, removing or reordering a
/// member shifts every later slot and makes calls land on the wrong native method without any
/// compile error.
/// </summary>
[System.Runtime.InteropServices.ComImportAttribute()]
[System.Runtime.InteropServices.TypeLibTypeAttribute((System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable))]
[System.Runtime.InteropServices.GuidAttribute("5A743D88-3940-439B-8F52-B6AC92C3411A")]
public interface ITcLoggedEvent4 : ITcLoggedEvent3
{
    
    /// <summary>
    /// InternalCall with no body means the runtime supplies the call, forwarding it to the COM
    /// object. DispId 1 is the id a late-bound caller uses; the ITcMessage family uses the same id
    /// for its EventClass, so the two families agree here.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    System.Guid EventClass { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(1)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(2)]
    uint EventId { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(2)] get; }
    
    /// <summary>
    /// ComAliasName only records the type-library alias of the enum for tools reading type
    /// information; at run time the value crosses as the enum's underlying integer, so a number the
    /// enum does not name can still arrive and should be handled.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(3)]
    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
    SeverityLevelEnum SeverityLevel { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(3)] [return: System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(4)]
    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")]
    EventTypeEnum EventType { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(4)] [return: System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")] get; }
    
    /// <summary>
    /// DispId 10 here differs from the 50 used for the same method on the message interfaces, so a
    /// late-bound caller that reuses one family's ids on the other family reaches a different
    /// member. In this interface, id 10 is also not TimeRaised as it is on ITcMessage.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(10)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    bool IsSourceInfoTypeSupported([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum sourceInfo);
    
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    uint SourceId { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(11)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(12)]
    System.Guid SourceGuid { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(12)] get; }
    
    /// <summary>
    /// The BStr return means the native string is copied into a managed string and the native BSTR
    /// is freed by the marshaler, so the caller holds an ordinary string with no cleanup to do.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(13)]
    string SourceName { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(13)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    
    /// <summary>
    /// DateTime crosses COM as an OLE Automation DATE by default, a double counting days with the
    /// time of day as the fraction, so 1.5 means noon on the day after the base day. Rounding in
    /// that double can drop sub-millisecond detail.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(20)]
    System.DateTime TimeRaised { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(20)] get; }
    
    /// <summary>
    /// Paired with TimeRaised but returned as a plain 64-bit integer with no floating conversion,
    /// so no rounding happens on the way across. DispId 21 sits next to TimeRaised's 20, the same
    /// pairing used for the cleared and confirmed times below.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(21)]
    long FileTimeRaised { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(21)] get; }
    
    /// <summary>
    /// Same DATE marshaling as TimeRaised; ids 22 and 23 form the cleared pair. The shown code does
    /// not say what is returned for an event that has not been cleared, so callers should not
    /// assume a sentinel value.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(22)]
    System.DateTime TimeCleared { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(22)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(23)]
    long FileTimeCleared { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(23)] get; }
    
    /// <summary>
    /// A bool in a COM signature marshals as VARIANT_BOOL by default, where true is -1 and false is
    /// 0 on the native side; the marshaler maps both to a managed bool. Ids 30 to 32 group this
    /// flag with its confirmation times.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(30)]
    bool WithConfirmation { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(30)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(31)]
    System.DateTime TimeConfirmed { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(31)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(32)]
    long FileTimeConfirmed { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(32)] get; }
    
    /// <summary>
    /// The int is passed as a plain 32-bit value and the returned BSTR is turned into a managed
    /// string. Which text a given langId selects is decided entirely by the COM object, not by this
    /// declaration.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(40)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    string GetText([System.Runtime.InteropServices.InAttribute()] int langId);
    
    [System.Runtime.InteropServices.DispIdAttribute(41)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    string GetEventClassName([System.Runtime.InteropServices.InAttribute()] int langId);
    
    /// <summary>
    /// DispId 101 matches JsonAttribute on ITcMessage2 and ITcMessage3, so late-bound code can
    /// reach this property with the same id on either family.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(101)]
    string JsonAttribute { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(101)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    
    /// <summary>
    /// IsActive carries id 89 yet is declared after id 101. DispIds need not ascend; only the
    /// declaration order fixes its vtable slot, so moving this member up to sort it by id would
    /// break typed calls to it and to every member after it.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(89)]
    bool IsActive { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(89)] get; }

    /// <summary>
    /// The struct is passed by reference with In and Out, so the caller's current contents are sent
    /// and the callee's values are copied back into the same variable after the call. Ids 90 and 91
    /// are the same on the message interfaces, so both families share the argument-info and
    /// argument-data ids.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(90)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetArgumentInfo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref TcEventArgumentsInfo pArgInfo);
    
    /// <summary>
    /// The pointer itself is passed by reference, so the callee can read the caller's pointer value
    /// and hand a different one back, and size goes in as a separate byte count. The signature says
    /// nothing about who allocates or frees the memory the pointer addresses.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(91)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetArgumentData([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref System.IntPtr ppArgData, [System.Runtime.InteropServices.InAttribute()] uint size);
    
    /// <summary>
    /// UnmanagedType.Interface marshals the returned COM object into a runtime-callable wrapper
    /// typed as the collection, so the caller gets a managed reference that forwards calls to the
    /// native object. Ids 301 and 302 are the same as on ITcMessage3.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(301)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    TcCauseRemedyCollection GetCauseRemedy([System.Runtime.InteropServices.InAttribute()] int langId);
    
    [System.Runtime.InteropServices.DispIdAttribute(302)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    TcDetailCollection GetDetails([System.Runtime.InteropServices.InAttribute()] int langId);
}

/// <summary>
/// FNonExtensible states the object adds no members at run time beyond those listed, so IDispatch
/// lookups on it only find the declared ids. Deriving from IEnumerable lets C# foreach run directly
/// over the collection through the single member below.
/// </summary>
[System.Runtime.InteropServices.ComImportAttribute()]
[System.Runtime.InteropServices.TypeLibTypeAttribute((System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable))]
[System.Runtime.InteropServices.GuidAttribute("4385A2D9-C0A2-4DCF-A210-A4F74A2E917E")]
public interface ITcLoggedEventCollection : System.Collections.IEnumerable
{
    
    /// <summary>
    /// DispId -4 is the standard COM id for the new-enumerator member, and FRestricted hides it
    /// from scripting browsers. The custom marshaler wraps the IEnumVARIANT the object returns in a
    /// managed IEnumerator, so foreach yields each VARIANT as an object that the caller must cast
    /// to the interface it expects. The new modifier makes this declaration, with its marshaling,
    /// the one foreach binds to when the static type is this interface.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(-4)]
    [System.Runtime.InteropServices.TypeLibFuncAttribute(System.Runtime.InteropServices.TypeLibFuncFlags.FRestricted)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    new System.Collections.IEnumerator GetEnumerator();
}

/// <summary>
/// The base of this family is ITcEvent, while the logged-event interface derives from
/// ITcLoggedEvent3. The members below form the first slot layout that ITcMessage2 and ITcMessage3
/// repeat in the same order before adding their own.
/// </summary>
[System.Runtime.InteropServices.ComImportAttribute()]
[System.Runtime.InteropServices.TypeLibTypeAttribute((System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable))]
[System.Runtime.InteropServices.GuidAttribute("D2C89086-1B59-4DA4-862A-9B315BC437FE")]
public interface ITcMessage : ITcEvent
{
    
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    System.Guid EventClass { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(1)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(2)]
    uint EventId { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(2)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(3)]
    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
    SeverityLevelEnum SeverityLevel { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(3)] [return: System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(4)]
    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")]
    EventTypeEnum EventType { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(4)] [return: System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")] get; }
    
    /// <summary>
    /// In this family source information uses ids 50 to 53, while event identity and text use low
    /// ids, the reverse of ITcLoggedEvent4 where ids 10 to 13 are source information.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(50)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    bool IsSourceInfoTypeSupported([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);
    
    [System.Runtime.InteropServices.DispIdAttribute(51)]
    uint SourceId { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(51)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(52)]
    System.Guid SourceGuid { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(52)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(53)]
    string SourceName { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(53)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    
    /// <summary>
    /// Ids 10 and 11 here are the raised times; on ITcLoggedEvent4 those same ids are
    /// IsSourceInfoTypeSupported and SourceId, so dispatch ids cannot be shared between the two
    /// families for these members.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(10)]
    System.DateTime TimeRaised { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(10)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    long FileTimeRaised { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(11)] get; }
    
    /// <summary>
    /// Id 20 here is text lookup, whereas on ITcLoggedEvent4 id 20 is TimeRaised and text lookup is
    /// 40. The parameter and BSTR return marshal the same way in both.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(20)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    string GetText([System.Runtime.InteropServices.InAttribute()] int langId);
    
    [System.Runtime.InteropServices.DispIdAttribute(21)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    string GetEventClassName([System.Runtime.InteropServices.InAttribute()] int langId);
    
    /// <summary>
    /// These two argument members keep ids 90 and 91 and are the last slots of ITcMessage, so
    /// ITcMessage2 adds its own members only after them.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(90)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetArgumentInfo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref TcEventArgumentsInfo pArgInfo);
    
    [System.Runtime.InteropServices.DispIdAttribute(91)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetArgumentData([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref System.IntPtr ppArgData, [System.Runtime.InteropServices.InAttribute()] uint size);
}

/// <summary>
/// Unlike ITcMessage, this interface is not marked FNonExtensible. Its body repeats every
/// ITcMessage member in the same order, then adds JsonAttribute as one new slot at the end.
/// </summary>
[System.Runtime.InteropServices.ComImportAttribute()]
[System.Runtime.InteropServices.TypeLibTypeAttribute((System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable))]
[System.Runtime.InteropServices.GuidAttribute("D84CD52A-E7A5-49BC-9FFE-2C3B359BF460")]
public interface ITcMessage2 : ITcMessage
{
    
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    System.Guid EventClass { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(1)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(2)]
    uint EventId { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(2)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(3)]
    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
    SeverityLevelEnum SeverityLevel { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(3)] [return: System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(4)]
    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")]
    EventTypeEnum EventType { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(4)] [return: System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(50)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    bool IsSourceInfoTypeSupported([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);
    
    [System.Runtime.InteropServices.DispIdAttribute(51)]
    uint SourceId { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(51)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(52)]
    System.Guid SourceGuid { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(52)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(53)]
    string SourceName { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(53)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(10)]
    System.DateTime TimeRaised { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(10)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    long FileTimeRaised { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(11)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(20)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    string GetText([System.Runtime.InteropServices.InAttribute()] int langId);
    
    [System.Runtime.InteropServices.DispIdAttribute(21)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    string GetEventClassName([System.Runtime.InteropServices.InAttribute()] int langId);
    
    [System.Runtime.InteropServices.DispIdAttribute(90)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetArgumentInfo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref TcEventArgumentsInfo pArgInfo);
    
    [System.Runtime.InteropServices.DispIdAttribute(91)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetArgumentData([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref System.IntPtr ppArgData, [System.Runtime.InteropServices.InAttribute()] uint size);
    
    /// <summary>
    /// The only member ITcMessage2 adds after the repeated ITcMessage layout; it must stay last
    /// here, since ITcMessage3 repeats this exact order and then places its own members after it.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(101)]
    string JsonAttribute { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(101)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
}

/// <summary>
/// Every inherited member is redeclared here, then cause/remedy and detail lookups are added with ids
/// 301 and 302, matching ITcLoggedEvent4.
/// </summary>
[System.Runtime.InteropServices.ComImportAttribute()]
[System.Runtime.InteropServices.TypeLibTypeAttribute((System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable))]
[System.Runtime.InteropServices.GuidAttribute("C8770CF5-ADBD-42F9-ABD3-2D7A8AE02036")]
public interface ITcMessage3 : ITcMessage2
{
    
    /// <summary>
    /// The members from here through JsonAttribute copy ITcMessage2 slot for slot. Any change to
    /// ITcMessage2's order has to be made here in the same way, or the two interfaces stop
    /// describing the same native layout.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    System.Guid EventClass { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(1)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(2)]
    uint EventId { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(2)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(3)]
    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
    SeverityLevelEnum SeverityLevel { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(3)] [return: System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(4)]
    [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")]
    EventTypeEnum EventType { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(4)] [return: System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(50)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    bool IsSourceInfoTypeSupported([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);
    
    [System.Runtime.InteropServices.DispIdAttribute(51)]
    uint SourceId { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(51)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(52)]
    System.Guid SourceGuid { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(52)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(53)]
    string SourceName { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(53)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(10)]
    System.DateTime TimeRaised { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(10)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    long FileTimeRaised { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(11)] get; }
    
    [System.Runtime.InteropServices.DispIdAttribute(20)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    string GetText([System.Runtime.InteropServices.InAttribute()] int langId);
    
    [System.Runtime.InteropServices.DispIdAttribute(21)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    string GetEventClassName([System.Runtime.InteropServices.InAttribute()] int langId);
    
    [System.Runtime.InteropServices.DispIdAttribute(90)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetArgumentInfo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref TcEventArgumentsInfo pArgInfo);
    
    [System.Runtime.InteropServices.DispIdAttribute(91)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetArgumentData([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref System.IntPtr ppArgData, [System.Runtime.InteropServices.InAttribute()] uint size);
    
    [System.Runtime.InteropServices.DispIdAttribute(101)]
    string JsonAttribute { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [System.Runtime.InteropServices.DispIdAttribute(101)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    
    /// <summary>
    /// First slot that is new in ITcMessage3. The collection comes back through a runtime-callable
    /// wrapper, as for the same member on ITcLoggedEvent4.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(301)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    TcCauseRemedyCollection GetCauseRemedy([System.Runtime.InteropServices.InAttribute()] int langId);
    
    /// <summary>
    /// Last slot of ITcMessage3; a further member would have to go after this one so that earlier
    /// slots keep their positions.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(302)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    TcDetailCollection GetDetails([System.Runtime.InteropServices.InAttribute()] int langId);
}

/// <summary>
/// A separate interface not derived from any event type; it is FNonExtensible like the collection,
/// so late-bound lookups on it find only the two ids declared here.
/// </summary>
[System.Runtime.InteropServices.ComImportAttribute()]
[System.Runtime.InteropServices.TypeLibTypeAttribute((System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable))]
[System.Runtime.InteropServices.GuidAttribute("4F8897EC-726C-48C4-9AAE-A99E285C9E7B")]
public interface ITcSourceInfo
{
    
    /// <summary>
    /// Here the same support check uses id 1, where the event interfaces use 10 or 50, so its
    /// dispatch id depends on which interface the object is reached through.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    bool IsSourceInfoTypeSupported([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);
    
    /// <summary>
    /// FHidden keeps this member out of type browsers. Index goes in as an unsigned position, the
    /// info type and byte count come back through out parameters, and pData is a pointer passed by
    /// value, so the pointer itself is never changed by the call; any data it yields can reach the
    /// caller only through the memory that pointer addresses, which the caller therefore has to
    /// provide and keep alive for the call.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(3)]
    [System.Runtime.InteropServices.TypeLibFuncAttribute(System.Runtime.InteropServices.TypeLibFuncFlags.FHidden)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetData([System.Runtime.InteropServices.InAttribute()] uint Index, [System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] out TcSourceInfoTypeEnum pInfoType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] System.IntPtr pData, out uint cbData);
}

/// <summary>
/// The explicit values are part of the contract with the COM side, since enums cross the boundary
/// as their integers; renumbering a member would change what the native code receives.
/// </summary>
public enum LogicalOperatorEnum
{
    
    /// <summary>
    /// Being 0, LO_And is also the value of an unset or default(LogicalOperatorEnum) variable, so a
    /// field left unassigned behaves as the And case rather than Or.
    /// </summary>
    LO_And = 0,
    
    LO_Or = 1,
}

/// <summary>
/// The values rise from Verbose at 0 to Critical at 4, so a numeric comparison orders them: level
/// &gt;= SeverityLevelEnum.Warning is true for Warning 2, Error 3 and Critical 4 and false for
/// Verbose 0 and Info 1.
/// </summary>
public enum SeverityLevelEnum
{
    
    Verbose = 0,
    
    Info = 1,
    
    Warning = 2,
    
    Error = 3,
    
    /// <summary>
    /// Critical is the highest value declared, but the native side can still pass a larger integer,
    /// which would then appear as an unnamed enum value rather than fail.
    /// </summary>
    Critical = 4,
}

/// <summary>
/// As with the other enums, these numbers travel to and from the COM side unchanged, so the
/// explicit values must not be reordered or reused.
/// </summary>
public enum StringComparisonOperatorEnum
{
    
    /// <summary>
    /// Zero makes STRCO_EqualTo the default for any unassigned variable of this enum type.
    /// </summary>
    STRCO_EqualTo = 0,
    
    STRCO_NotEqualTo = 1,
    
    STRCO_Like = 2,
    
    /// <summary>
    /// The last two members test for null rather than compare against a string; the shown code does
    /// not say how the compared text is handled for them.
    /// </summary>
    STRCO_IsNull = 3,
    
    STRCO_IsNotNull = 4,
}
}
