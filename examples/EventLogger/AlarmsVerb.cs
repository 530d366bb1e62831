using System.Linq;

namespace Examples.EventLogger
{
    /// <summary>Connects to a target's logger, reads its active alarms, confirms them all and clears them all.</summary>
    public class AlarmsVerb : IVerb
    {
        public string Name => "alarms";
        public string Usage => "<ams net id> <id:severity:text>...  (the target raises each alarm, to be confirmed)";

        public int Run(string[] args)
        {
            // The event texts are registered at connect time, before any alarm is raised, so every
            // alarm has its English text.
            var logger = Host.Connect(args[0], args.Skip(1).ToArray());
            foreach (var e in args.Skip(1))
                Host.Raise(logger, e, true);
            System.Console.WriteLine("connected to " + logger.Address + ": " + logger.IsConnected);
            Host.Print("active alarms", logger.ActiveAlarms);
            logger.ConfirmAllAlarms();
            Host.Print("after ConfirmAllAlarms", logger.ActiveAlarms);
            logger.ClearAllAlarms();
            Host.Print("after ClearAllAlarms", logger.ActiveAlarms);
            return 0;
        }
    }
}
