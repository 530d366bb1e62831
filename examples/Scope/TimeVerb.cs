using System;
using TwinCAT.Scope2.Charting.ChartingBase.Tools;

namespace Examples.Scope
{
    /// <summary>
    /// Reads each text as a date or else as a time span, and writes it back in the chart's
    /// time formats.
    /// </summary>
    public class TimeVerb : IVerb
    {
        public string Name => "time";
        public string Usage => "<time span or date>...  (e.g. 1:02:03.5 or \"06.05.2024 07:08:09.5\")";

        public int Run(string[] args)
        {
            int failed = 0;
            foreach (string text in args)
            {
                TimeSpan span;
                DateTime date;
                if (TimeNDateConversions.TryParseDate(text, out date))
                    Console.WriteLine(text + " -> date " + TimeNDateConversions.DateToHMSFmy_Date(date));
                else if (TimeNDateConversions.TryParseTimespan(text, out span))
                    Console.WriteLine(text + " -> time span " + TimeNDateConversions.TimeToDHMSF(span) + " (" + span.Ticks + " ticks)");
                else
                {
                    Console.WriteLine(text + " -> not a time");
                    failed++;
                }
            }
            return failed == 0 ? 0 : 2;
        }
    }
}
