using System;
using TwinCAT.Scope2.Tools;

namespace Examples.Scope
{
    /// <summary>
    /// The scope tools' time and date text: reads each text as a date or else as a time span and
    /// writes it back in the tools' formats.
    /// </summary>
    public class ToolsTimeTextVerb : IVerb
    {
        public string Name => "timetext";
        public string Usage => "<date or time span>...  (e.g. \"24.12.2024 13:05:07.5\" 1.02:03:04.005 -1:30)";

        public int Run(string[] args)
        {
            int failed = 0;
            foreach (string text in args)
            {
                DateTime date;
                TimeSpan span;
                if (TimeNDateConversions.TryParseDate(text, out date))
                    Console.WriteLine(text + " -> date " + TimeNDateConversions.DateToDMYHMSF(date) + ", time " + TimeNDateConversions.DateToHMSFmy(date)
                        + ", month first " + TimeNDateConversions.DateToMDY(date.ToFileTime()));
                else if (TimeNDateConversions.TryParseTimespan(text, out span))
                    Console.WriteLine(text + " -> time span " + TimeNDateConversions.TimeToDHMSFmy(span) + " = " + TimeNDateConversions.TimeStampToDHMS_DynMSMYSString(span)
                        + " = " + TimeNDateConversions.TimeStampToMinString(span) + " (" + span.Ticks + " ticks)");
                else
                {
                    Console.WriteLine(text + " -> not a date or time span");
                    failed++;
                }
            }
            return failed == 0 ? 0 : 2;
        }
    }
}
