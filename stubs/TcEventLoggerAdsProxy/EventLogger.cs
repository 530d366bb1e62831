// Stand-in for the event logger's COM server and the target's event logger behind it (a device
// service that cannot be had here). It keeps the alarms and messages that it is given, answers the
// logger calls from them, and calls the sinks advised on its connection point as the server does.
// Events are subscribed through the provider that the event interface names, as the runtime does
// for a COM object. Removing the last handler of an event makes that provider release its
// connection point as a COM object, which this managed one is not: end subscriptions with Dispose.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using TcEventLoggerAdsProxyLib;

namespace TcEventLoggerAdsProxy
{
    public class EventLogger : TcEventLogger, IConnectionPointContainer, IDisposable
    {
        private const int ConnectNoConnection = unchecked((int)0x80040200);
        private readonly List<Event> logged = new List<Event>();
        private readonly List<Event> active = new List<Event>();
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        private readonly List<string> resourceFiles = new List<string>();
        private readonly ConnectionPoint connectionPoint;
        private _ITcEventLoggerEvents_Event events;
        private long lastId;

        public EventLogger() { connectionPoint = new ConnectionPoint(this); }

        public string Address { get; private set; }
        public bool IsConnected { get; private set; }
        public IList<string> ResourceFiles => resourceFiles;

        /// <summary>
        /// Always succeeds and opens no link, whereas the library's Connect fails when the target
        /// cannot be reached.
        /// </summary>
        public void Connect(string Address = "localhost")
        {
            this.Address = Address;
            IsConnected = true;
        }

        public void Disconnect() => IsConnected = false;

        // The target's part: what a PLC or a driver on the target does.

        /// <summary>The target raises an alarm: it is logged and joins the active alarms.</summary>
        public Event RaiseAlarm(Guid eventClass, uint eventId, SeverityLevelEnum severity, bool withConfirmation, TcSourceInfo source, string json, params object[] args)
        {
            var alarm = Log(EventTypeEnum.Alarm, eventClass, eventId, severity, withConfirmation, source, json, args);
            alarm.IsRaised = true;
            alarm.ConfirmationState = withConfirmation ? ConfirmationStateEnum.WaitForConformation : ConfirmationStateEnum.NotRequired;
            active.Add(alarm);
            connectionPoint.Fire(s => s.AlarmRaised(alarm));
            connectionPoint.Fire(s => s.ActiveAlarmListChanged());
            return alarm;
        }

        /// <summary>The target clears an alarm whose cause is gone.</summary>
        public void ClearAlarm(Event alarm, bool resetConfirmation) => Clear(alarm, DateTime.UtcNow.ToFileTimeUtc(), resetConfirmation);

        /// <summary>The name of an event class in one language, as the target's type information gives it.</summary>
        public void AddEventClass(Guid eventClass, int langId, string name) => texts[eventClass + "/" + langId] = name;

        /// <summary>The text of an event in one language; {0}, {1}... take the event's arguments.</summary>
        public void AddEventText(Guid eventClass, uint eventId, int langId, string text) => texts[eventClass + "/" + eventId + "/" + langId] = text;

        // The logger's part.

        public TcAlarmCollection ActiveAlarms => new ItemCollection(Target().active);

        public void ClearAllAlarms(bool bResetConfirmation = true) => ClearAlarms(DateTime.UtcNow.ToFileTimeUtc(), bResetConfirmation, null);

        public void ConfirmAllAlarms() => ConfirmAlarms(DateTime.UtcNow.ToFileTimeUtc(), null);

        public void ConfirmAlarms(long timeStamp, TcEventFilter ipFilter)
        {
            foreach (var alarm in Target().active.Where(a => Matches(ipFilter, a)).ToList())
                Confirm(alarm, timeStamp);
        }

        public void ClearAlarms(long timeStamp, bool bResetConfirmation, TcEventFilter ipFilter)
        {
            foreach (var alarm in Target().active.Where(a => a.IsRaised && Matches(ipFilter, a)).ToList())
                Clear(alarm, timeStamp, bResetConfirmation);
        }

        /// <summary>The newest entries first.</summary>
        public TcLoggedEventCollection GetLoggedEvents(uint nMaxEntiries) =>
            new ItemCollection(Target().logged.AsEnumerable().Reverse().Take((int)Math.Min(nMaxEntiries, int.MaxValue)));

        public TcLoggedEventCollection GetLoggedEvents2(ITcExportSettings ipSettings) => new ItemCollection(((CsvExportSettings)ipSettings).Select(Target().logged));

        public void ExportLoggedEvents(string sFileName, ITcExportSettings ipSettings)
        {
            var settings = (CsvExportSettings)ipSettings;
            settings.Write(sFileName, settings.Select(Target().logged));
        }

        public void ClearLoggedEvents() => Target().logged.Clear();

        public void SendTcMessage(Guid EventClass, uint EventId, SeverityLevelEnum severity, string JsonAttribute, TcSourceInfo pSourceInfo, TcArguments pArguments)
        {
            var message = Log(EventTypeEnum.Message, EventClass, EventId, severity, false, pSourceInfo, JsonAttribute, pArguments?.Cast<object>().ToArray());
            connectionPoint.Fire(s => s.MessageSent(message));
        }

        public string GetText(Guid EventClass, uint EventId, uint objectId, TcEventArgumentsInfo pArgInfo, IntPtr pArgData, int nLangId)
        {
            // Event arguments given as raw data throw here, whereas the logger formats them into
            // the text.
            if (pArgInfo.nCount > 0)
                throw new NotSupportedException(Event.RawArguments);
            return Text(EventClass, EventId, nLangId, new object[0]);
        }

        public string GetEventClassName(Guid EventClass, int nLangId) => texts.TryGetValue(EventClass + "/" + nLangId, out var name) ? name : string.Empty;

        /// <summary>
        /// Only the file name is kept, and texts come from AddEventText alone, whereas the logger
        /// reads event texts from the file.
        /// </summary>
        public void LoadResourceFile(string sFileName) => resourceFiles.Add(sFileName);

        public void UnloadResourceFile(string sFileName) => resourceFiles.Remove(sFileName);

        /// <summary>The stand-in reads its texts from what the target gives and caches none.</summary>
        public void ClearResourceCache() { }

        internal string Text(Guid eventClass, uint eventId, int langId, object[] args) =>
            texts.TryGetValue(eventClass + "/" + eventId + "/" + langId, out var text) ? string.Format(CultureInfo.InvariantCulture, text, args) : string.Empty;

        internal bool IsActive(Event e) => active.Contains(e);

        internal void Confirm(Event alarm, long timeStamp)
        {
            if (alarm.ConfirmationState != ConfirmationStateEnum.WaitForConformation)
                return;
            alarm.ConfirmationState = ConfirmationStateEnum.Confirmed;
            alarm.FileTimeConfirmed = timeStamp;
            bool remove = !alarm.IsRaised && active.Remove(alarm);
            connectionPoint.Fire(s => s.AlarmConfirmed(alarm, remove));
            if (remove)
                connectionPoint.Fire(s => s.ActiveAlarmListChanged());
        }

        private void Clear(Event alarm, long timeStamp, bool resetConfirmation)
        {
            alarm.IsRaised = false;
            alarm.FileTimeCleared = timeStamp;
            if (resetConfirmation && alarm.ConfirmationState == ConfirmationStateEnum.WaitForConformation)
                alarm.ConfirmationState = ConfirmationStateEnum.Reset;
            bool remove = alarm.ConfirmationState != ConfirmationStateEnum.WaitForConformation && active.Remove(alarm);
            connectionPoint.Fire(s => s.AlarmCleared(alarm, remove));
            if (remove)
                connectionPoint.Fire(s => s.ActiveAlarmListChanged());
        }

        private Event Log(EventTypeEnum type, Guid eventClass, uint eventId, SeverityLevelEnum severity, bool withConfirmation, TcSourceInfo source, string json, object[] args)
        {
            var e = new Event(this, ++lastId, type, eventClass, eventId, severity,
                withConfirmation, source, json, args, DateTime.UtcNow.ToFileTimeUtc());
            Target().logged.Add(e);
            return e;
        }

        private static bool Matches(TcEventFilter filter, Event e) => filter == null || ((EventFilter)filter).Matches(e);

        private EventLogger Target() => IsConnected ? this : throw new COMException("The event logger is not connected.", ConnectNoConnection);

        // Events, through the provider that _ITcEventLoggerEvents_Event names.

        private _ITcEventLoggerEvents_Event Events =>
            events ?? (events = (_ITcEventLoggerEvents_Event)Activator.CreateInstance(
                typeof(_ITcEventLoggerEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider, this));

        public event _ITcEventLoggerEvents_ActiveAlarmListChangedEventHandler ActiveAlarmListChanged { add { Events.ActiveAlarmListChanged += value; } remove { Events.ActiveAlarmListChanged -= value; } }
        public event _ITcEventLoggerEvents_MessageSentEventHandler MessageSent { add { Events.MessageSent += value; } remove { Events.MessageSent -= value; } }
        public event _ITcEventLoggerEvents_AlarmRaisedEventHandler AlarmRaised { add { Events.AlarmRaised += value; } remove { Events.AlarmRaised -= value; } }
        public event _ITcEventLoggerEvents_AlarmClearedEventHandler AlarmCleared { add { Events.AlarmCleared += value; } remove { Events.AlarmCleared -= value; } }
        public event _ITcEventLoggerEvents_AlarmConfirmedEventHandler AlarmConfirmed { add { Events.AlarmConfirmed += value; } remove { Events.AlarmConfirmed -= value; } }

        /// <summary>Ends every subscription, as releasing the COM object does.</summary>
        public void Dispose()
        {
            (events as IDisposable)?.Dispose();
            events = null;
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_ITcEventLoggerEvents).GUID)
                throw new COMException("No connection point for " + riid, ConnectNoConnection);
            ppCP = connectionPoint;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) => throw new NotSupportedException("Find the connection point by its interface id.");

        private sealed class ConnectionPoint : IConnectionPoint
        {
            private readonly IConnectionPointContainer container;
            private readonly SortedDictionary<int, _ITcEventLoggerEvents> sinks = new SortedDictionary<int, _ITcEventLoggerEvents>();
            private int lastCookie;

            public ConnectionPoint(IConnectionPointContainer container) { this.container = container; }

            public void GetConnectionInterface(out Guid pIID) => pIID = typeof(_ITcEventLoggerEvents).GUID;
            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => ppCPC = container;

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                pdwCookie = ++lastCookie;
                // A sink without the event interface throws InvalidCastException here, whereas a
                // COM connection point answers CONNECT_E_CANNOTCONNECT.
                sinks.Add(pdwCookie, (_ITcEventLoggerEvents)pUnkSink);
            }

            public void Unadvise(int dwCookie)
            {
                if (!sinks.Remove(dwCookie))
                    throw new COMException("No connection for cookie " + dwCookie, ConnectNoConnection);
            }

            public void EnumConnections(out IEnumConnections ppEnum) => throw new NotSupportedException("The stand-in lists no connections.");

            public void Fire(Action<_ITcEventLoggerEvents> call)
            {
                foreach (var sink in sinks.Values.ToList())
                    call(sink);
            }
        }
    }
}
