namespace TcEventLoggerAdsProxyLib
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Runtime.CompilerServices;
    using global::System.Diagnostics;
    using global::System.Runtime.InteropServices;

    /// <summary>
    /// Alarm class: the public virtual members serve the class surface and any matching interface
    /// members, while the ITcAlarm2 and ITcAlarm3 members are explicit implementations reached only
    /// through a cast to that interface. ComSourceInterfaces names _ITcAlarmEvents as the outgoing
    /// event interface; the double null ends the list of source interfaces in that attribute's
    /// string.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("1BFDE953-E0C9-46F8-9A28-E9CCD8BEBC14")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfacesAttribute("TcEventLoggerAdsProxyLib._ITcAlarmEvents\0\0")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    public class TcAlarmClass : ITcAlarm, TcAlarm, _ITcAlarmEvents_Event, ITcAlarm2, ITcAlarm3
    {
        /// <summary>
        /// Asks the COM object whether the given source info kind is available for this alarm; the
        /// enum value is marshalled as its underlying integer. DispId 50 is the identifier
        /// late-bound callers use through IDispatch.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(50)]
        public virtual extern bool IsSourceInfoTypeSupported([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);

        /// <summary>
        /// Returns the alarm text for the numeric language id passed in; the BStr attribute makes
        /// the runtime build a managed string from the returned BSTR and release the native copy.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        public virtual extern string GetText([global::System.Runtime.InteropServices.InAttribute()] int langId);

        /// <summary>
        /// Same calling shape as GetText, but yields the name of the event class in the requested
        /// language.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern string GetEventClassName([global::System.Runtime.InteropServices.InAttribute()] int langId);

        /// <summary>
        /// The struct is passed In and Out by reference, so the caller's current contents go to the
        /// COM side and whatever it writes comes back into the same variable.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(90)]
        public virtual extern void GetArgumentInfo([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()] ref  TcEventArgumentsInfo pArgInfo);

        /// <summary>
        /// The pointer travels in both directions, so the callee may read the caller's pointer and
        /// may also replace it; size goes in alongside it unchanged. The caller is responsible for
        /// whatever memory the pointer refers to.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(91)]
        public virtual extern void GetArgumentData([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()] ref  IntPtr ppArgData, [global::System.Runtime.InteropServices.InAttribute()] uint size);

        /// <summary>
        /// Forwards a confirm request for this alarm to the COM object; nothing is returned, so a
        /// COM failure surfaces as an exception from the runtime.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(204)]
        public virtual extern void Confirm();

        /// <summary>
        /// ITcAlarm2 members from here on carry no DispId and bind through that interface's own
        /// declaration, so calling them requires casting the object to ITcAlarm2 first.
        /// </summary>
        extern global::System.Guid ITcAlarm2.EventClass { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern uint ITcAlarm2.EventId { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// The ComAlias attributes on the property and on its getter return keep the type library
        /// name of the enum; at runtime the value still travels as the enum's integer.
        /// </summary>
        [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        extern SeverityLevelEnum ITcAlarm2.SeverityLevel { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] get; }

        [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        extern EventTypeEnum ITcAlarm2.EventType { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")] get; }

        /// <summary>
        /// Explicit twin of the public IsSourceInfoTypeSupported; a call through ITcAlarm2 takes
        /// this path, not the public virtual one.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern bool ITcAlarm2.IsSourceInfoTypeSupported([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);

        extern uint ITcAlarm2.SourceId { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern global::System.Guid ITcAlarm2.SourceGuid { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// The source name comes back as a BSTR and is turned into a managed string.
        /// </summary>
        extern string ITcAlarm2.SourceName { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] get; }

        /// <summary>
        /// TimeRaised and FileTimeRaised are separate COM getters; this class does not derive one
        /// from the other, so each read is its own call to the COM object.
        /// </summary>
        extern global::System.DateTime ITcAlarm2.TimeRaised { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern long ITcAlarm2.FileTimeRaised { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Interface-specific copies of GetText and GetEventClassName; they take the same language
        /// id and marshal their result the same way as the public versions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
        extern string ITcAlarm2.GetText([global::System.Runtime.InteropServices.InAttribute()] int langId);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
        extern string ITcAlarm2.GetEventClassName([global::System.Runtime.InteropServices.InAttribute()] int langId);

        /// <summary>
        /// Same In/Out struct handling as the public GetArgumentInfo, bound through ITcAlarm2.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void ITcAlarm2.GetArgumentInfo([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()] ref  TcEventArgumentsInfo pArgInfo);

        /// <summary>
        /// Same pointer-and-size contract as the public GetArgumentData, reached only through an
        /// ITcAlarm2 reference.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void ITcAlarm2.GetArgumentData([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()] ref  IntPtr ppArgData, [global::System.Runtime.InteropServices.InAttribute()] uint size);

        /// <summary>
        /// Read-only flag fetched from the COM object on every access; no value is cached on the
        /// managed side.
        /// </summary>
        extern bool ITcAlarm2.IsRaised { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Clear time as a DateTime, next to a long form read by a separate call.
        /// </summary>
        extern global::System.DateTime ITcAlarm2.TimeCleared { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern long ITcAlarm2.FileTimeCleared { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Confirmation state arrives as the ConfirmationStateEnum integer; the alias attributes
        /// keep its type library name.
        /// </summary>
        [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.ConfirmationStateEnum")]
        extern ConfirmationStateEnum ITcAlarm2.ConfirmationState { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.ConfirmationStateEnum")] get; }

        /// <summary>
        /// Confirm as seen through ITcAlarm2; only a reference typed as that interface reaches it.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void ITcAlarm2.Confirm();

        /// <summary>
        /// Confirmation time in DateTime and long form, each a separate property read.
        /// </summary>
        extern global::System.DateTime ITcAlarm2.TimeConfirmed { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern long ITcAlarm2.FileTimeConfirmed { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// ITcAlarm3 repeats the ITcAlarm2 members and adds JsonAttribute, a string returned
        /// through a BSTR; every ITcAlarm3 member here is reached only through a cast to ITcAlarm3.
        /// </summary>
        extern string ITcAlarm3.JsonAttribute { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Event class GUID and event id as read through ITcAlarm3; each is its own call to the COM
        /// object.
        /// </summary>
        extern global::System.Guid ITcAlarm3.EventClass { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern uint ITcAlarm3.EventId { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Severity and event type through ITcAlarm3, with the same alias and enum marshalling as
        /// the ITcAlarm2 pair.
        /// </summary>
        [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        extern SeverityLevelEnum ITcAlarm3.SeverityLevel { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] get; }

        [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        extern EventTypeEnum ITcAlarm3.EventType { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.EventTypeEnum")] get; }

        /// <summary>
        /// Same source info query as the other two versions, bound through ITcAlarm3.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern bool ITcAlarm3.IsSourceInfoTypeSupported([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);

        /// <summary>
        /// Source identity read through ITcAlarm3: numeric id, GUID and BSTR name.
        /// </summary>
        extern uint ITcAlarm3.SourceId { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern global::System.Guid ITcAlarm3.SourceGuid { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern string ITcAlarm3.SourceName { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Raise time through ITcAlarm3, again as separate DateTime and long reads.
        /// </summary>
        extern global::System.DateTime ITcAlarm3.TimeRaised { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern long ITcAlarm3.FileTimeRaised { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// GetText and GetEventClassName again, this time through ITcAlarm3, with the same language
        /// id parameter and BSTR result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
        extern string ITcAlarm3.GetText([global::System.Runtime.InteropServices.InAttribute()] int langId);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
        extern string ITcAlarm3.GetEventClassName([global::System.Runtime.InteropServices.InAttribute()] int langId);

        /// <summary>
        /// Argument info and raw argument data through ITcAlarm3, with the same In/Out struct and
        /// pointer rules as the earlier versions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void ITcAlarm3.GetArgumentInfo([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()] ref  TcEventArgumentsInfo pArgInfo);

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void ITcAlarm3.GetArgumentData([global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()] ref  IntPtr ppArgData, [global::System.Runtime.InteropServices.InAttribute()] uint size);

        /// <summary>
        /// Raised flag and clear times read through ITcAlarm3.
        /// </summary>
        extern bool ITcAlarm3.IsRaised { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern global::System.DateTime ITcAlarm3.TimeCleared { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern long ITcAlarm3.FileTimeCleared { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Confirmation state, Confirm and confirmation times as bound through ITcAlarm3.
        /// </summary>
        [global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.ConfirmationStateEnum")]
        extern ConfirmationStateEnum ITcAlarm3.ConfirmationState { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] [return: global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.ConfirmationStateEnum")] get; }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void ITcAlarm3.Confirm();

        extern global::System.DateTime ITcAlarm3.TimeConfirmed { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        extern long ITcAlarm3.FileTimeConfirmed { [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Returns a cause-and-remedy collection for the given language; the Interface marshalling
        /// hands back a runtime wrapper around the returned COM interface pointer, which can then
        /// be enumerated like TcCauseRemedyCollectionClass.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
        public virtual extern TcCauseRemedyCollection GetCauseRemedy([global::System.Runtime.InteropServices.InAttribute()] int langId);

        /// <summary>
        /// Returns the detail collection for the given language as a wrapped COM interface.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
        public virtual extern TcDetailCollection GetDetails([global::System.Runtime.InteropServices.InAttribute()] int langId);
    }
    /// <summary>
    /// Alarm collection class whose only managed member is its enumerator, which is what lets
    /// foreach walk the alarms.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("503462BE-14F7-4F30-9FA0-B0CD54A41AC9")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class TcAlarmCollectionClass : ITcAlarmCollection, TcAlarmCollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enum identifier, so COM hands back an IEnumVARIANT that
        /// the custom marshaler wraps as a managed IEnumerator. Items come out as object and must
        /// be cast by the caller; FRestricted keeps the member out of view for script clients.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, Cu" +
            "stomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" +
            "", MarshalTypeRef=typeof(global::System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(global::System.Runtime.InteropServices.TypeLibFuncFlags.FRestricted)]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
    }
    /// <summary>
    /// Wraps one argument value. Set and Get move it as a VARIANT, and the typed getters read it as
    /// a specific CLR type.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("D342AA8D-C04D-4317-A7E1-440769AB1B44")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class TcArgumentEntryClass : ITcArgumentEntry, TcArgumentEntry
    {
        /// <summary>
        /// UnmanagedType.Struct marshals the object as a VARIANT, so the managed type of Item
        /// decides the VARIANT type that the COM side receives.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        public virtual extern void Set([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object Item);

        /// <summary>
        /// Returns the stored value as a VARIANT turned back into a managed object, so the caller
        /// must check or cast its runtime type.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        public virtual extern object Get();

        /// <summary>
        /// Typed getters, DispIds 31 to 42, each return the value as one fixed CLR type: GetInt8
        /// gives sbyte, GetUInt8 byte, GetFloat 32-bit and GetDouble 64-bit. What happens when the
        /// stored value has another type is decided by the COM object.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        public virtual extern bool GetBoolean();

        /// <summary>
        /// Signed 8-bit read; sbyte is used because C# byte is unsigned.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        public virtual extern sbyte GetInt8();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        public virtual extern short GetInt16();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        public virtual extern int GetInt32();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        public virtual extern long GetInt64();

        /// <summary>
        /// Unsigned reads begin here, matching the widths of the signed Int8 to Int64 getters
        /// above.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        public virtual extern byte GetUInt8();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        public virtual extern ushort GetUInt16();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        public virtual extern uint GetUInt32();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        public virtual extern ulong GetUInt64();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(40)]
        public virtual extern float GetFloat();

        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(41)]
        public virtual extern double GetDouble();

        /// <summary>
        /// The string read comes back as a BSTR and becomes a managed string.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(42)]
        public virtual extern string GetString();

        /// <summary>
        /// Hidden raw access: pInfoType and cbData are out values written by the callee, and pData
        /// is a plain pointer to a buffer the caller provides. The In and Out flags on a bare
        /// IntPtr only pass the address; the bytes behind it are written in place, not marshalled.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(99)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(global::System.Runtime.InteropServices.TypeLibFuncFlags.FHidden)]
        public virtual extern void GetData([global::System.Runtime.InteropServices.ComAliasNameAttribute("TcEventLoggerAdsProxyLib.TcEventArgumentTypeEnum")] out TcEventArgumentTypeEnum pInfoType, [global::System.Runtime.InteropServices.InAttribute(), global::System.Runtime.InteropServices.OutAttribute()] IntPtr pData, out uint cbData);
    }
    /// <summary>
    /// Ordered list of event arguments that can be built up, changed by index, emptied and
    /// enumerated.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("E843D906-C7C4-4EC2-8842-34A75F54C457")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class TcArgumentsClass : ITcArguments, TcArguments, System.Collections.IEnumerable
    {
        /// <summary>
        /// Same new-enum and custom marshaler pattern as the alarm collection; each item comes back
        /// as object.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, Cu" +
            "stomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" +
            "", MarshalTypeRef=typeof(global::System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(global::System.Runtime.InteropServices.TypeLibFuncFlags.FRestricted)]
        public virtual extern System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Appends one value, marshalled as a VARIANT.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        public virtual extern void Add([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object Item);

        /// <summary>
        /// The params keyword lets callers pass values as separate arguments; they are packed into
        /// one SAFEARRAY of VARIANTs. For example, AddV(1, "x") sends a two-element array, and a
        /// call with no values sends an empty array.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern void AddV([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_VARIANT)] params object[] args);

        /// <summary>
        /// Replaces the item at Index with a VARIANT value; Index is unsigned, so negative indexes
        /// cannot be passed, and range checks happen on the COM side.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void Set([global::System.Runtime.InteropServices.InAttribute()] uint Index, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object Item);

        /// <summary>
        /// Removes the item at the given unsigned index.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void Remove([global::System.Runtime.InteropServices.InAttribute()] uint Index);

        /// <summary>
        /// Removes every argument in one call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void Clear();
    }
    /// <summary>
    /// Cause-and-remedy collection, the type that GetCauseRemedy hands out through its interface.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("534D96B9-4708-475C-A4F2-3068CAB7D8CB")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class TcCauseRemedyCollectionClass : ITcCauseRemedyCollection, TcCauseRemedyCollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// Enumerates the entries in the same way as the other collections: DispId -4 and the
        /// custom marshaler turn the COM enumerator into an IEnumerator for foreach, and items must
        /// be cast.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, Cu" +
            "stomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" +
            "", MarshalTypeRef=typeof(global::System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(global::System.Runtime.InteropServices.TypeLibFuncFlags.FRestricted)]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
    }
}
