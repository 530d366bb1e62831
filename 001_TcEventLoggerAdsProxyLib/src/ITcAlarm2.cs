/*
 * Declares a COM interface the runtime binds to an unmanaged alarm object, so callers can read its
 * identity, severity, source, timestamps and localized texts, fetch its argument data and confirm
 * it, while interop marshals each call. Members marked new redeclare ones from ITcAlarm, because a
 * ComImport interface takes its vtable slots from its own declarations in order. Removing or
 * reordering any member therefore shifts every later slot and calls the wrong unmanaged method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    /// <summary>
    /// The Guid is the interface ID that the runtime asks the object for when a reference is cast
    /// to this type, so it must match the unmanaged definition exactly.
    /// </summary>
    [Guid("8876D3CA-3219-41E8-95FE-8002153BCD3C")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITcAlarm2 : ITcAlarm
    {
        [DispId(1)]
        new Guid EventClass { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }

        [DispId(2)]
        new uint EventId { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }

        [DispId(3)]
        [ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")]
        new SeverityLevelEnum SeverityLevel { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: ComAliasName("TcEventLoggerAdsProxyLib.SeverityLevelEnum")] get; }

        [DispId(4)]
        [ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")]
        new EventTypeEnum EventType { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: ComAliasName("TcEventLoggerAdsProxyLib.EventTypeEnum")] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(50)]
        bool IsSourceInfoTypeSupported([In][ComAliasName("TcEventLoggerAdsProxyLib.TcSourceInfoTypeEnum")] TcSourceInfoTypeEnum infoType);

        [DispId(51)]
        new uint SourceId { [MethodImpl(MethodImplOptions.InternalCall), DispId(51)] get; }

        [DispId(52)]
        new Guid SourceGuid { [MethodImpl(MethodImplOptions.InternalCall), DispId(52)] get; }

        [DispId(53)]
        new string SourceName { [MethodImpl(MethodImplOptions.InternalCall), DispId(53)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// A DateTime crosses COM as an OLE Automation date, which is a double, whereas
        /// FileTimeRaised below returns a 64-bit integer.
        /// </summary>
        [DispId(10)]
        new DateTime TimeRaised { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] get; }

        [DispId(11)]
        new long FileTimeRaised { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetText([In] int langId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetEventClassName([In] int langId);

        /// <summary>
        /// The struct is passed by reference in both directions, so its fields go to the callee and
        /// whatever it writes is copied back after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(90)]
        new void GetArgumentInfo([In][Out] ref TcEventArgumentsInfo pArgInfo);

        /// <summary>
        /// ppArgData travels by reference next to size, so the callee sees the pointer itself and
        /// can change it, not just the memory it points to.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(91)]
        new void GetArgumentData([In][Out] ref IntPtr ppArgData, [In] uint size);

        [DispId(200)]
        new bool IsRaised { [MethodImpl(MethodImplOptions.InternalCall), DispId(200)] get; }

        [DispId(201)]
        new DateTime TimeCleared { [MethodImpl(MethodImplOptions.InternalCall), DispId(201)] get; }

        [DispId(202)]
        new long FileTimeCleared { [MethodImpl(MethodImplOptions.InternalCall), DispId(202)] get; }

        [DispId(203)]
        [ComAliasName("TcEventLoggerAdsProxyLib.ConfirmationStateEnum")]
        new ConfirmationStateEnum ConfirmationState { [MethodImpl(MethodImplOptions.InternalCall), DispId(203)] [return: ComAliasName("TcEventLoggerAdsProxyLib.ConfirmationStateEnum")] get; }

        /// <summary>
        /// No arguments and no result; a failing HRESULT from the object is rethrown as a .NET
        /// exception, because the signature does not preserve HRESULTs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        new void Confirm();

        [DispId(205)]
        new DateTime TimeConfirmed { [MethodImpl(MethodImplOptions.InternalCall), DispId(205)] get; }

        [DispId(206)]
        new long FileTimeConfirmed { [MethodImpl(MethodImplOptions.InternalCall), DispId(206)] get; }
    }
}
