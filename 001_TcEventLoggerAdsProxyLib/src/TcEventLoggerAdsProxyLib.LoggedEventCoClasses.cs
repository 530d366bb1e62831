/*
 * Declares the managed wrappers for two COM classes. Every member is an `extern` `InternalCall`
 * stub, so the runtime forwards each call to the matching slot of the underlying COM object and
 * converts arguments and results as the attributes say. TcLoggedEventClass implements several
 * overlapping interfaces. Each interface member is routed through the interface the caller cast
 * to, so the same property can be read by way of any of them. TcLoggedEventCollectionClass exposes
 * the COM enumerator as a .NET `IEnumerator`, so callers can walk it with `foreach`.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Security;

namespace TcEventLoggerAdsProxyLib;

/// <summary>
/// `ComImport` with this `Guid` makes `new TcLoggedEventClass()` create the COM object through the
/// runtime rather than run managed code. `ClassInterfaceType.None` means no class interface is
/// generated, so members are reached only through the listed interfaces or the public methods.
/// </summary>
[ComImport]
[Guid("91D0C893-E7E8-481E-A80E-1A9B00A5701A")]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ClassInterface(ClassInterfaceType.None)]
public class TcLoggedEventClass : ITcLoggedEvent2, TcLoggedEvent, ITcLoggedEvent, ITcLoggedEvent3, ITcLoggedEvent4
{
	/// <summary>
	/// `DispId(10)` fixes the `IDispatch` member id for late-bound callers. Any interface member
	/// below that has no explicit implementation binds to a public method like this one by matching
	/// signature.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(10)]
	public virtual extern bool IsSourceInfoTypeSupported([In][ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum sourceInfo);

	/// <summary>
	/// The COM side returns a BSTR; the runtime turns it into a managed string and releases the
	/// native one. `langId` is passed through unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(40)]
	[return: MarshalAs(UnmanagedType.BStr)]
	public virtual extern string GetText([In] int langId);

	/// <summary>
	/// The result is marshaled the same way as `GetText`. `DispId(41)` gives late-bound callers a
	/// separate member id.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(41)]
	[return: MarshalAs(UnmanagedType.BStr)]
	public virtual extern string GetEventClassName([In] int langId);

	/// <summary>
	/// This explicit implementation is called only through an `ITcLoggedEvent` reference, and the
	/// call goes to that interface's slot on the COM object.
	/// </summary>
	extern Guid ITcLoggedEvent.EventClass
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern uint ITcLoggedEvent.EventId
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// `ComAliasName` only records the type-library alias for the enum. The value itself is passed
	/// as the plain enum.
	/// </summary>
	[ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
	extern SeverityLevelEnum ITcLoggedEvent.SeverityLevel
	{
		[return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
	extern EventTypeEnum ITcLoggedEvent.EventType
	{
		[return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	extern bool ITcLoggedEvent.IsSourceInfoTypeSupported([In][ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum sourceInfo);

	extern uint ITcLoggedEvent.SourceId
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern Guid ITcLoggedEvent.SourceGuid
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern string ITcLoggedEvent.SourceName
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// With no `MarshalAs` attribute, a `DateTime` result is converted from the COM `DATE`
	/// representation by default marshaling.
	/// </summary>
	extern DateTime ITcLoggedEvent.TimeRaised
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// The `long` is returned as a raw 64-bit value, with no conversion applied.
	/// </summary>
	extern long ITcLoggedEvent.FileTimeRaised
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent.TimeCleared
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent.FileTimeCleared
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern bool ITcLoggedEvent.WithConfirmation
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent.TimeConfirmed
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent.FileTimeConfirmed
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// This explicit version is the one reached through an `ITcLoggedEvent` cast, while the public
	/// `GetText` above is the one reached on a direct class reference.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.BStr)]
	extern string ITcLoggedEvent.GetText([In] int langId);

	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.BStr)]
	extern string ITcLoggedEvent.GetEventClassName([In] int langId);

	/// <summary>
	/// This block repeats the event properties for `ITcLoggedEvent2`. Each one is bound to that
	/// interface's vtable, so removing an entry would break calls made through that interface.
	/// </summary>
	extern Guid ITcLoggedEvent2.EventClass
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern uint ITcLoggedEvent2.EventId
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
	extern SeverityLevelEnum ITcLoggedEvent2.SeverityLevel
	{
		[return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
	extern EventTypeEnum ITcLoggedEvent2.EventType
	{
		[return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern uint ITcLoggedEvent2.SourceId
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern Guid ITcLoggedEvent2.SourceGuid
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern string ITcLoggedEvent2.SourceName
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent2.TimeRaised
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent2.FileTimeRaised
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent2.TimeCleared
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent2.FileTimeCleared
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern bool ITcLoggedEvent2.WithConfirmation
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent2.TimeConfirmed
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent2.FileTimeConfirmed
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// This block repeats the event properties and methods for `ITcLoggedEvent3`, following the
	/// same pattern as the blocks above.
	/// </summary>
	extern Guid ITcLoggedEvent3.EventClass
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern uint ITcLoggedEvent3.EventId
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
	extern SeverityLevelEnum ITcLoggedEvent3.SeverityLevel
	{
		[return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
	extern EventTypeEnum ITcLoggedEvent3.EventType
	{
		[return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	extern bool ITcLoggedEvent3.IsSourceInfoTypeSupported([In][ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum sourceInfo);

	extern uint ITcLoggedEvent3.SourceId
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern Guid ITcLoggedEvent3.SourceGuid
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern string ITcLoggedEvent3.SourceName
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent3.TimeRaised
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent3.FileTimeRaised
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent3.TimeCleared
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent3.FileTimeCleared
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern bool ITcLoggedEvent3.WithConfirmation
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent3.TimeConfirmed
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent3.FileTimeConfirmed
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.BStr)]
	extern string ITcLoggedEvent3.GetText([In] int langId);

	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.BStr)]
	extern string ITcLoggedEvent3.GetEventClassName([In] int langId);

	/// <summary>
	/// `JsonAttribute` first appears in this interface group and is returned as a BSTR converted to
	/// a string.
	/// </summary>
	extern string ITcLoggedEvent3.JsonAttribute
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// The struct is passed by reference with `In` and `Out`, so the callee receives the caller's
	/// contents and any changes are copied back when the call returns.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	public virtual extern void GetArgumentInfo([In][Out] ref TcEventArgumentsInfo pArgInfo);

	/// <summary>
	/// The pointer travels both ways as a raw `IntPtr` alongside `size`. The runtime does no
	/// copying or freeing of the memory it points to.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	public virtual extern void GetArgumentData([In][Out] ref IntPtr ppArgData, [In] uint size);

	/// <summary>
	/// This block repeats the members for `ITcLoggedEvent4`, again bound to that interface's own
	/// slots.
	/// </summary>
	extern Guid ITcLoggedEvent4.EventClass
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern uint ITcLoggedEvent4.EventId
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
	extern SeverityLevelEnum ITcLoggedEvent4.SeverityLevel
	{
		[return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
	extern EventTypeEnum ITcLoggedEvent4.EventType
	{
		[return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	extern bool ITcLoggedEvent4.IsSourceInfoTypeSupported([In][ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum sourceInfo);

	extern uint ITcLoggedEvent4.SourceId
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern Guid ITcLoggedEvent4.SourceGuid
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern string ITcLoggedEvent4.SourceName
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent4.TimeRaised
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent4.FileTimeRaised
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent4.TimeCleared
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent4.FileTimeCleared
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern bool ITcLoggedEvent4.WithConfirmation
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern DateTime ITcLoggedEvent4.TimeConfirmed
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	extern long ITcLoggedEvent4.FileTimeConfirmed
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.BStr)]
	extern string ITcLoggedEvent4.GetText([In] int langId);

	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.BStr)]
	extern string ITcLoggedEvent4.GetEventClassName([In] int langId);

	extern string ITcLoggedEvent4.JsonAttribute
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// `IsActive` appears only in the `ITcLoggedEvent4` group.
	/// </summary>
	extern bool ITcLoggedEvent4.IsActive
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
	}

	/// <summary>
	/// This explicit method and the public `GetArgumentInfo` above are separate entries. One is
	/// reached through an `ITcLoggedEvent4` cast, the other on a class reference.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	extern void ITcLoggedEvent4.GetArgumentInfo([In][Out] ref TcEventArgumentsInfo pArgInfo);

	[MethodImpl(MethodImplOptions.InternalCall)]
	extern void ITcLoggedEvent4.GetArgumentData([In][Out] ref IntPtr ppArgData, [In] uint size);

	/// <summary>
	/// `UnmanagedType.Interface` makes the runtime wrap the returned COM interface pointer in a
	/// managed wrapper of the declared collection type.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	public virtual extern TcCauseRemedyCollection GetCauseRemedy([In] int langId);

	/// <summary>
	/// The result is wrapped in the same way as `GetCauseRemedy`, using the language id passed in.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	public virtual extern TcDetailCollection GetDetails([In] int langId);
}
/// <summary>
/// `new` on this type also creates the COM object through the runtime. Its `IEnumerable`
/// implementation is what lets `foreach` work directly on the collection.
/// </summary>
[ComImport]
[Guid("86A46AB3-7B04-4F03-B19D-199B61CD3873")]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ClassInterface(ClassInterfaceType.None)]
public class TcLoggedEventCollectionClass : ITcLoggedEventCollection, TcLoggedEventCollection, IEnumerable
{
	/// <summary>
	/// `DispId(-4)` is the standard COM new-enum id. The custom marshaler wraps the returned
	/// enumerator as a .NET `IEnumerator` that yields items as `object`. `FRestricted` hides the
	/// member from type-library browsers.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(-4)]
	[TypeLibFunc(TypeLibFuncFlags.FRestricted)]
	[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(EnumeratorToEnumVariantMarshaler))]
	public virtual extern IEnumerator GetEnumerator();
}
