using System;
using System.Linq;

namespace Examples.EventLogger
{
    /// <summary>The target gives an event class name and an event text in a language; the host reads them for that language id.</summary>
    public class TextVerb : IVerb
    {
        public string Name => "text";
        public string Usage => "<language id> <class name> <event text with {0}...> [argument]...";

        public int Run(string[] args)
        {
            int langId = int.Parse(args[0]);
            var logger = Host.Connect("localhost");
            logger.AddEventClass(Host.EventClass, langId, args[1]);
            logger.AddEventText(Host.EventClass, 1, langId, args[2]);
            var alarm = Host.Raise(logger, "1:Warning", false, args.Skip(3).ToArray());
            Console.WriteLine("class name: " + logger.GetEventClassName(Host.EventClass, langId));
            Console.WriteLine("alarm class name: " + alarm.GetEventClassName(langId));
            Console.WriteLine("alarm text: " + alarm.GetText(langId));
            return 0;
        }
    }
}
