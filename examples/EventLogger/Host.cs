using System;
using System.Globalization;
using TcEventLoggerAdsProxy;
using TcEventLoggerAdsProxyLib;

namespace Examples.EventLogger
{
    /// <summary>
    /// What the verbs share: the logger of the target, the events named on the command line as
    /// id:severity:text (the text is the target's English text of the event) and how they are shown.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Windows locale id 1033 is English (United States). Texts are registered and read in it.
        /// </summary>
        public const int English = 1033;
        /// <summary>
        /// Every event class registration, text, raise and send goes through this one class. An
        /// event id only has a text if it was registered under this class in Connect.
        /// </summary>
        public static readonly Guid EventClass = new Guid("5D2B8E3A-41C6-4F0B-9E57-0C9A7B1D2E64");

        public static TcEventLoggerAdsProxy.EventLogger Connect(string address, params string[] events)
        {
            var logger = new TcEventLoggerAdsProxy.EventLogger();
            logger.Connect(address);
            logger.AddEventClass(EventClass, English, "Example events");
            foreach (var e in events)
                logger.AddEventText(EventClass, Id(e), English, e.Split(new[] { ':' }, 3)[2]);
            return logger;
        }

        /// <summary>
        /// The id must be a decimal number in the invariant culture, otherwise FormatException is
        /// thrown.
        /// </summary>
        public static uint Id(string e) => uint.Parse(e.Split(':')[0], CultureInfo.InvariantCulture);

        /// <summary>
        /// Enum.Parse ignores case here and also accepts numeric strings, including values the enum
        /// doesn't define.
        /// </summary>
        public static SeverityLevelEnum Severity(string e) => (SeverityLevelEnum)Enum.Parse(typeof(SeverityLevelEnum), e.Split(':')[1], true);

        /// <summary>The target raises the alarm.</summary>
        public static TcAlarm Raise(TcEventLoggerAdsProxy.EventLogger logger, string e, bool withConfirmation, params object[] args) =>
            logger.RaiseAlarm(EventClass, Id(e), Severity(e), withConfirmation, new SourceInfo(1, Guid.Empty, "Example"), null, args);

        public static void Send(TcEventLogger logger, string e, params object[] args)
        {
            var arguments = new Arguments();
            // An empty args array adds no arguments.
            arguments.AddV(args);
            logger.SendTcMessage(EventClass, Id(e), Severity(e), null, new SourceInfo(1, Guid.Empty, "Example"), arguments);
        }

        public static string Show(TcAlarm a) => $"alarm {a.EventId} {a.SeverityLevel} {a.ConfirmationState}{(a.IsRaised ? " raised" : "")}: {a.GetText(English)}";

        public static string Show(TcLoggedEvent e) => $"{e.EventType} {e.EventId} {e.SeverityLevel}{(e.IsActive ? " active" : "")}: {e.GetText(English)}";

        public static void Print(string title, TcAlarmCollection alarms)
        {
            Console.WriteLine(title + ":");
            foreach (TcAlarm a in alarms)
                Console.WriteLine("  " + Show(a));
        }

        public static void Print(string title, TcLoggedEventCollection events)
        {
            Console.WriteLine(title + ":");
            foreach (TcLoggedEvent e in events)
                Console.WriteLine("  " + Show(e));
        }
    }
}
