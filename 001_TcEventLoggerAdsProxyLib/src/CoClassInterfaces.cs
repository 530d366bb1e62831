using System.Runtime.InteropServices;

namespace TcEventLoggerAdsProxyLib
{
    /// <summary>
    /// Coclass interfaces: each names a COM class by its default interface (same Guid), so hosts and
    /// servers can use one type for the class. The event interfaces below link the outgoing COM
    /// interfaces to their providers.
    /// </summary>
    [ComImport, Guid("469F09A3-0166-4938-AA25-6C31CB8F257B")]
    public interface TcEventLogger : ITcEventLogger3, _ITcEventLoggerEvents_Event { }

    [ComImport, Guid("16BD5BA5-C547-4EED-8458-C06767F220A3"), CoClass(typeof(TcAlarmClass))]
    public interface TcAlarm : ITcAlarm3, _ITcAlarmEvents_Event { }

    [ComImport, Guid("C8770CF5-ADBD-42F9-ABD3-2D7A8AE02036"), CoClass(typeof(TcMessageClass))]
    public interface TcMessage : ITcMessage3 { }

    [ComImport, Guid("5A743D88-3940-439B-8F52-B6AC92C3411A"), CoClass(typeof(TcLoggedEventClass))]
    public interface TcLoggedEvent : ITcLoggedEvent4 { }

    [ComImport, Guid("A55559F7-0AB6-4FF8-8EF0-86C012994125"), CoClass(typeof(TcAlarmCollectionClass))]
    public interface TcAlarmCollection : ITcAlarmCollection { }

    [ComImport, Guid("4385A2D9-C0A2-4DCF-A210-A4F74A2E917E"), CoClass(typeof(TcLoggedEventCollectionClass))]
    public interface TcLoggedEventCollection : ITcLoggedEventCollection { }

    [ComImport, Guid("3257223B-1629-4A68-9DE8-A7A738A5C91E"), CoClass(typeof(TcArgumentsClass))]
    public interface TcArguments : ITcArguments { }

    [ComImport, Guid("63D7E90F-D26F-43D4-B36F-29D05A704D59"), CoClass(typeof(TcArgumentEntryClass))]
    public interface TcArgumentEntry : ITcArgumentEntry { }

    [ComImport, Guid("4F8897EC-726C-48C4-9AAE-A99E285C9E7B"), CoClass(typeof(TcSourceInfoClass))]
    public interface TcSourceInfo : ITcSourceInfo { }

    [ComImport, Guid("CABD707E-7692-4A4C-83C2-50232CA21931"), CoClass(typeof(TcCauseRemedyCollectionClass))]
    public interface TcCauseRemedyCollection : ITcCauseRemedyCollection { }

    [ComImport, Guid("8859EB92-249D-4DF8-BDD9-72F589E7D72A"), CoClass(typeof(TcDetailCollectionClass))]
    public interface TcDetailCollection : ITcDetailCollection { }

    [ComImport, Guid("685494F3-EBEB-425D-B9CE-821FD58C3CA6"), CoClass(typeof(TcEventFilterClass))]
    public interface TcEventFilter : ITcEventFilter { }

    [ComImport, Guid("D9576A88-5346-4052-A849-3FA754CBA466"), CoClass(typeof(TcCsvExportSettingsClass))]
    public interface TcCsvExportSettings : ITcCsvExportSettings { }

    /// <summary>
    /// Logger events as .NET events; a subscription goes through the provider, which advises a sink
    /// on the logger's connection point.
    /// </summary>
    [ComEventInterface(typeof(_ITcEventLoggerEvents), typeof(_ITcEventLoggerEvents_EventProvider))]
    [ComVisible(false)]
    public interface _ITcEventLoggerEvents_Event
    {
        event _ITcEventLoggerEvents_ActiveAlarmListChangedEventHandler ActiveAlarmListChanged;
        event _ITcEventLoggerEvents_MessageSentEventHandler MessageSent;
        event _ITcEventLoggerEvents_AlarmRaisedEventHandler AlarmRaised;
        event _ITcEventLoggerEvents_AlarmClearedEventHandler AlarmCleared;
        event _ITcEventLoggerEvents_AlarmConfirmedEventHandler AlarmConfirmed;
    }

    /// <summary>
    /// Alarm events. TcAlarmClass declares no event members, so this interface declares none; its
    /// provider is reached through its add_ and remove_ methods.
    /// </summary>
    [ComEventInterface(typeof(_ITcAlarmEvents), typeof(_ITcAlarmEvents_EventProvider))]
    [ComVisible(false)]
    public interface _ITcAlarmEvents_Event { }

    public enum TcEventSortOrderEnum
    {
        SO_Descending = 0,
        SO_Ascending = 1,
    }

    public enum TcEventTimeStampTypeEnum
    {
        TST_Raised = 0,
        TST_Confirmed = 1,
        TST_Cleared = 2,
    }

    public enum TcExportTimeTypeEnum
    {
        TT_UTC = 0,
        TT_LocaleTime = 1,
    }

    public enum TcExportTimeFormatEnum
    {
        TF_Filetime = 0,
        TF_Iso8601 = 1,
        TF_IecDateAndTime = 2,
        TF_VariantTime = 3,
        TF_Localized = 4,
        TF_Custom = 5,
    }

    public enum TcExportTimePrecisionEnum
    {
        TP_Floating = -1,
        TP_Seconds = 0,
        TP_Milliseconds = 3,
        TP_Microseconds = 6,
        TP_OneHundertNanoseconds = 7,
        TP_Nanoseconds = 9,
    }
}
