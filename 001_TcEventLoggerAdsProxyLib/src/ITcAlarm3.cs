/*
 * Extends the ITcAlarm2 alarm interface. It repeats every ITcAlarm2 member in the same order and
 * with the same DispIds, and then appends three members: a JSON attribute string, plus
 * cause/remedy and detail collections that take a language argument. The appended members sit
 * after all the inherited slots, so earlier vtable positions stay where the unmanaged object
 * expects them. Any further member has to go below the last one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    /// <summary>
    /// Interface ID used when a COM reference is cast to ITcAlarm3; it differs from the ITcAlarm2
    /// ID, so an object that supports only the older interface fails this cast.
    /// </summary>
    [Guid("16BD5BA5-C547-4EED-8458-C06767F220A3")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITcAlarm3 : ITcAlarm2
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

        /// <summary>
        /// The enum argument marshals as its underlying integer; ComAliasName only records the type
        /// library name of the type.
        /// </summary>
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
        /// As in ITcAlarm2, this DateTime is marshaled from an OLE Automation date, and
        /// FileTimeRaised gives the same moment as a 64-bit integer.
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

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(90)]
        new void GetArgumentInfo([In][Out] ref TcEventArgumentsInfo pArgInfo);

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

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        new void Confirm();

        [DispId(205)]
        new DateTime TimeConfirmed { [MethodImpl(MethodImplOptions.InternalCall), DispId(205)] get; }

        [DispId(206)]
        new long FileTimeConfirmed { [MethodImpl(MethodImplOptions.InternalCall), DispId(206)] get; }

        /// <summary>
        /// The object returns a BSTR, which the interop marshaler copies into a managed string; the
        /// property is read-only from this side.
        /// </summary>
        [DispId(101)]
        string JsonAttribute { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// The result comes back as a COM interface pointer that the runtime wraps as
        /// TcCauseRemedyCollection. It takes the same langId parameter as GetText.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(301)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TcCauseRemedyCollection GetCauseRemedy([In] int langId);

        /// <summary>
        /// Marshaled like GetCauseRemedy: an interface pointer wrapped as TcDetailCollection,
        /// chosen by the same langId argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(302)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TcDetailCollection GetDetails([In] int langId);
    }
}
