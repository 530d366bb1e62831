// Stand-in for the event logger's COM server and the target behind it (a device service that cannot
// be had here): an alarm, message or logged event as the target gives it, kept and returned as is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TcEventLoggerAdsProxyLib;

namespace TcEventLoggerAdsProxy
{
    /// <summary>One event of the logger: an alarm or a message, which is also its logged entry.</summary>
    public class Event : TcAlarm, TcMessage, TcLoggedEvent
    {
        internal const string RawArguments = "Raw argument buffers are not kept by this stand-in; read the text instead.";
        private readonly EventLogger logger;

        internal Event(EventLogger logger, long id, EventTypeEnum type, Guid eventClass, uint eventId, SeverityLevelEnum severity,
            bool withConfirmation, TcSourceInfo source, string json, object[] arguments, long fileTimeRaised)
        {
            this.logger = logger;
            Id = id;
            EventType = type;
            EventClass = eventClass;
            EventId = eventId;
            SeverityLevel = severity;
            WithConfirmation = withConfirmation;
            Source = source as SourceInfo ?? new SourceInfo(0, Guid.Empty, null);
            JsonAttribute = json;
            Arguments = arguments ?? new object[0];
            FileTimeRaised = fileTimeRaised;
        }

        /// <summary>Position in the log (the F_Id field).</summary>
        public long Id { get; }
        public EventTypeEnum EventType { get; }
        public Guid EventClass { get; }
        public uint EventId { get; }
        public SeverityLevelEnum SeverityLevel { get; }
        public bool WithConfirmation { get; }
        public SourceInfo Source { get; }
        public string JsonAttribute { get; }
        public object[] Arguments { get; }
        public uint SourceId => Source.Id;
        public Guid SourceGuid => Source.Guid;
        public string SourceName => Source.Name;
        public bool IsSourceInfoTypeSupported(TcSourceInfoTypeEnum infoType) => Source.IsSourceInfoTypeSupported(infoType);

        public long FileTimeRaised { get; }
        public long FileTimeCleared { get; internal set; }
        public long FileTimeConfirmed { get; internal set; }
        public DateTime TimeRaised => DateTime.FromFileTimeUtc(FileTimeRaised);
        public DateTime TimeCleared => DateTime.FromFileTimeUtc(FileTimeCleared);
        public DateTime TimeConfirmed => DateTime.FromFileTimeUtc(FileTimeConfirmed);

        /// <summary>An alarm is raised until it is cleared; it stays in the active list until it is also confirmed.</summary>
        public bool IsRaised { get; internal set; }
        public ConfirmationStateEnum ConfirmationState { get; internal set; }
        public bool IsActive => logger.IsActive(this);

        public string GetText(int langId) => logger.Text(EventClass, EventId, langId, Arguments);
        public string GetEventClassName(int langId) => logger.GetEventClassName(EventClass, langId);
        public void Confirm() => logger.Confirm(this, DateTime.UtcNow.ToFileTimeUtc());

        /// <summary>The target gives no causes, remedies or details, so these are empty.</summary>
        public TcCauseRemedyCollection GetCauseRemedy(int langId) => new ItemCollection(new object[0]);
        public TcDetailCollection GetDetails(int langId) => new ItemCollection(new object[0]);

        public void GetArgumentInfo(ref TcEventArgumentsInfo pArgInfo) => throw new NotSupportedException(RawArguments);
        public void GetArgumentData(ref IntPtr ppArgData, uint size) => throw new NotSupportedException(RawArguments);
    }

    /// <summary>The collections of the logger: a list taken when it is asked for.</summary>
    public class ItemCollection : TcAlarmCollection, TcLoggedEventCollection, TcDetailCollection, TcCauseRemedyCollection
    {
        private readonly List<object> items;

        public ItemCollection(IEnumerable items) { this.items = items.Cast<object>().ToList(); }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>Where an event comes from: any of an id, a guid and a name.</summary>
    public class SourceInfo : TcSourceInfo
    {
        public SourceInfo(uint id, Guid guid, string name)
        {
            Id = id;
            Guid = guid;
            Name = name;
        }

        public uint Id { get; }
        public Guid Guid { get; }
        public string Name { get; }

        public bool IsSourceInfoTypeSupported(TcSourceInfoTypeEnum infoType) =>
            infoType == TcSourceInfoTypeEnum.SourceId ? Id != 0 : infoType == TcSourceInfoTypeEnum.SourceGuid ? Guid != Guid.Empty : Name != null;

        public void GetData(uint Index, out TcSourceInfoTypeEnum pInfoType, IntPtr pData, out uint cbData) => throw new NotSupportedException(Event.RawArguments);
    }

    /// <summary>The arguments of a message, in order.</summary>
    public class Arguments : TcArguments
    {
        private readonly List<object> items = new List<object>();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public void Add(object Item) => items.Add(Item);
        public void AddV(params object[] args) => items.AddRange(args);
        public void Set(uint Index, object Item) => items[(int)Index] = Item;
        public void Remove(uint Index) => items.RemoveAt((int)Index);
        public void Clear() => items.Clear();
    }
}
