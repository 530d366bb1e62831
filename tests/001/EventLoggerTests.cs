using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Examples.EventLogger;
using TcEventLoggerAdsProxy;
using TcEventLoggerAdsProxyLib;
using Xunit;

namespace Tests.EventLoggerAccess
{
    public class EventLoggerTests
    {
        /// <summary>
        /// Builds a new list on each call, so each assertion sees the active alarms as they stand
        /// after the step before it.
        /// </summary>
        private static List<TcAlarm> Active(TcEventLogger logger) => logger.ActiveAlarms.Cast<TcAlarm>().ToList();

        [Fact]
        public void ConnectReadConfirmAndClearActiveAlarms()
        {
            // Each event is given as id:severity:text, and the text defined here is what GetText
            // returns later.
            var logger = Host.Connect("5.1.2.3.1.1", "1:Error:Overload", "2:Warning:Door open");
            Host.Raise(logger, "1:Error:Overload", true);
            Host.Raise(logger, "2:Warning:Door open", false);
            Assert.True(logger.IsConnected);
            // Active alarms come back in the order they were raised.
            Assert.Equal(new[] { "Overload", "Door open" }, Active(logger).Select(a => a.GetText(Host.English)));
            logger.ConfirmAllAlarms();
            // Only the first alarm, raised with true, is checked for the confirmed state.
            Assert.Equal(ConfirmationStateEnum.Confirmed, Active(logger)[0].ConfirmationState);
            logger.ClearAllAlarms();
            Assert.Empty(Active(logger));
        }

        [Fact]
        public void RaiseAndClearAnAlarmAndSendAMessage()
        {
            var logger = Host.Connect("localhost", "7:Critical:Stop", "8:Info:Axis {0} at {1} mm");
            Host.Raise(logger, "7:Critical:Stop", false);
            var filter = new EventFilter();
            filter.AddEventIdExpression(7, ComparisonOperatorEnum.CO_EqualTo);
            // Clears only alarms with id 7, with the current time given as UTC file time.
            logger.ClearAlarms(DateTime.UtcNow.ToFileTimeUtc(), true, filter);
            // The text passed here is not used. The logged text is the one defined at connect,
            // with 3 and 12.5 filling {0} and {1}: "Axis 3 at 12.5 mm".
            Host.Send(logger, "8:Info:x", 3, 12.5);
            Assert.Empty(Active(logger));
            var logged = logger.GetLoggedEvents(10).Cast<TcLoggedEvent>().ToList();
            // Logged events come newest first, so the message sent after the clear comes first.
            Assert.Equal(new[] { "Axis 3 at 12.5 mm", "Stop" }, logged.Select(e => e.GetText(Host.English)));
            Assert.Equal(new[] { "Message", "Alarm" }, logged.Select(e => e.EventType.ToString()));
            Assert.False(logged[1].IsActive);
        }

        [Fact]
        public void LoggedEventsReadThroughAFilter()
        {
            var logger = Host.Connect("localhost");
            foreach (var e in new[] { "1:Info", "2:Error", "3:Warning", "4:Critical" })
                Host.Send(logger, e);
            var filter = new EventFilter();
            // This reads as severity >= Warning AND NOT id == 4. Of ids 1 to 4, sent as Info,
            // Error, Warning and Critical, that leaves 2 and 3, which come back in send order
            // here.
            filter.AddSeverityExpression(SeverityLevelEnum.Warning, ComparisonOperatorEnum.CO_GreaterThanOrEqualTo);
            filter.AddLogicalOperator(LogicalOperatorEnum.LO_And);
            filter.AddNotOperator();
            filter.AddEventIdExpression(4, ComparisonOperatorEnum.CO_EqualTo);
            var settings = new CsvExportSettings();
            settings.AddFilter(filter);
            Assert.Equal(new uint[] { 2, 3 }, logger.GetLoggedEvents2(settings).Cast<TcLoggedEvent>().Select(e => e.EventId));
        }

        [Fact]
        public void LoggedEventsExportedToCsv()
        {
            var file = Path.GetTempFileName();
            new CsvVerb().Run(new[] { file, "1:Info:Started", "2:Error:Low, check pump" });
            var lines = File.ReadAllLines(file);
            // The file is deleted before the assertions, so a failing assertion leaves no temp
            // file behind.
            File.Delete(file);
            Assert.Equal("Time,Severity,Id,Text", lines[0]);
            Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{3}Z,Info,1,Started$", lines[1]);
            // A text that holds a comma is written in quotes.
            Assert.EndsWith(",Error,2,\"Low, check pump\"", lines[2]);
        }

        [Fact]
        public void SubscribedHandlersReceiveLoggerEvents()
        {
            var received = new List<string>();
            using (var logger = Host.Connect("localhost", "5:Error:Hot", "6:Info:Cooling"))
            {
                logger.AlarmRaised += a => received.Add("raised " + a.GetText(Host.English));
                logger.MessageSent += m => received.Add("sent " + m.GetText(Host.English));
                // The alarm is raised without text, so the handler gets "Hot", the text defined at
                // connect.
                Host.Raise(logger, "5:Error", false);
                Host.Send(logger, "6:Info");
            }
            Assert.Equal(new[] { "raised Hot", "sent Cooling" }, received);
        }

        [Fact]
        public void EventTextAndClassNameForALanguage()
        {
            var logger = Host.Connect("localhost", "1:Warning:Overheated {0} C");
            // Language 1031 gets its own class name and text, while English keeps the ones given
            // at connect.
            logger.AddEventClass(Host.EventClass, 1031, "Antrieb");
            logger.AddEventText(Host.EventClass, 1, 1031, "Übertemperatur {0} °C");
            var alarm = Host.Raise(logger, "1:Warning", false, 85);
            Assert.Equal("Übertemperatur 85 °C", alarm.GetText(1031));
            Assert.Equal("Overheated 85 C", alarm.GetText(Host.English));
            Assert.Equal("Antrieb", logger.GetEventClassName(Host.EventClass, 1031));
            Assert.Equal("Example events", alarm.GetEventClassName(Host.English));
        }

        [Fact]
        public void RemovingAHandlerUnadvisesOnlyTheFirstSinkThatHoldsIt()
        {
            var calls = new List<string>();
            _ITcEventLoggerEvents_AlarmRaisedEventHandler h = a => calls.Add("h");
            _ITcEventLoggerEvents_AlarmRaisedEventHandler g = a => calls.Add("g");
            using (var logger = Host.Connect("localhost"))
            {
                logger.AlarmRaised += h;
                logger.AlarmRaised += h;
                logger.AlarmRaised += g;
                Host.Raise(logger, "1:Info", false);
                logger.AlarmRaised -= h;
                Host.Raise(logger, "2:Info", false);
            }
            // Adding h twice gives two calls. One removal takes off only one of them, so h still
            // runs once on the second raise.
            Assert.Equal(new[] { "h", "h", "g", "h", "g" }, calls);
        }

        [Fact]
        public void EachSinkServesItsOwnEventAndPassesTheRemoveFlag()
        {
            var calls = new List<string>();
            using (var logger = Host.Connect("localhost"))
            {
                logger.AlarmCleared += (a, remove) => calls.Add("cleared " + remove);
                logger.AlarmConfirmed += (a, remove) => calls.Add("confirmed " + remove);
                var alarm = Host.Raise(logger, "1:Error", true);
                logger.ClearAlarm((Event)alarm, false);
                alarm.Confirm();
            }
            // The cleared handler gets false, the flag passed to ClearAlarm. Confirming the
            // already cleared alarm gives true.
            Assert.Equal(new[] { "cleared False", "confirmed True" }, calls);
        }

        [Fact]
        public void DisposeUnadvisesEverySinkAndANewSubscriptionStartsAgain()
        {
            int calls = 0;
            var logger = Host.Connect("localhost");
            logger.ActiveAlarmListChanged += () => calls++;
            logger.AlarmRaised += a => calls++;
            logger.Dispose();
            // After Dispose the logger still raises alarms, but none of the handlers added before
            // it runs.
            Host.Raise(logger, "1:Info", false);
            Assert.Equal(0, calls);
            // A handler added after Dispose subscribes again, so the second raise counts once.
            logger.ActiveAlarmListChanged += () => calls++;
            Host.Raise(logger, "2:Info", false);
            Assert.Equal(1, calls);
        }
    }
}
