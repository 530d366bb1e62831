using System;

namespace Examples.EventLogger
{
    /// <summary>Subscribes to the logger's events, then the target raises an alarm and the host sends a message.</summary>
    public class SubscribeVerb : IVerb
    {
        public string Name => "subscribe";
        public string Usage => "<alarm id:severity:text> <message id:severity:text>";

        public int Run(string[] args)
        {
            // The handlers are attached before the raise and the send so their notifications can
            // reach them. The logger is disposed as soon as the send returns.
            using (var logger = Host.Connect("localhost", args[0], args[1]))
            {
                logger.AlarmRaised += alarm => Console.WriteLine("AlarmRaised: " + Host.Show(alarm));
                logger.ActiveAlarmListChanged += () => Console.WriteLine("ActiveAlarmListChanged");
                logger.MessageSent += message => Console.WriteLine("MessageSent: " + message.EventId + " " + message.GetText(Host.English));
                Host.Raise(logger, args[0], false);
                Host.Send(logger, args[1]);
            }
            return 0;
        }
    }
}
