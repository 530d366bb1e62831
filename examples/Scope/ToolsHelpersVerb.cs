using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.Scope2.Tools;

namespace Examples.Scope
{
    /// <summary>
    /// The scope tools' small helpers: replaces text in a file, splits and shortens a dotted name,
    /// converts a time of day between UTC and a zone, keeps values in a ring buffer of 4 and a
    /// cache of 4 (the first value dirty), and times a pause.
    /// </summary>
    public class ToolsHelpersVerb : IVerb
    {
        public string Name => "helpers";
        public string Usage => "<text file> <search> <replace> <dotted.name> <utc offset hours> <value>...";

        public int Run(string[] args)
        {
            Console.WriteLine("replaced in " + TextFileManipulator.ReplaceText(args[0], args[1], args[2]) + " line(s):");
            Console.Write(File.ReadAllText(args[0]));
            Console.WriteLine(args[3] + ": parts " + string.Join(" | ", StringWorker.Split(args[3], ".")) + ", last " + StringWorker.TrimToPattern(args[3], ".", 1)
                + ", last two " + StringWorker.TrimToPattern(args[3], ".", 2) + ", holds \"" + args[1] + "\": " + StringWorker.Contains(args[3], args[1]));
            var zone = new TimeZoneConverter(TimeSpan.FromHours(double.Parse(args[4], CultureInfo.InvariantCulture)));
            foreach (TimeSpan utc in new[] { TimeSpan.FromHours(1), TimeSpan.FromHours(23) })
                Console.WriteLine("UTC " + utc + " -> zone " + zone.UtcTimeOfDayToTimezone(utc) + " -> UTC " + zone.TimezoneTimeOfDayToUtc(zone.UtcTimeOfDayToTimezone(utc)));
            var ring = new RingBuffer<string>(4);
            var cache = new SimpleCache<string>(4);
            for (int i = 5; i < args.Length; i++)
            {
                ring.Add(args[i]);
                cache.Add(args[i], i - 5, i == 5);
            }
            Console.WriteLine("ring: " + ring.Count + " of " + ring.Capacity + (ring.Full ? " (full)" : "") + ", index " + ring.StartIndex + ".." + ring.EndIndex + ": "
                + string.Join(" ", Enumerable.Range(0, (int)ring.Count).Select(i => ring[ring.StartIndex + i])));
            Console.WriteLine("cache: " + cache.Count + " entries: " + string.Join(" ", Enumerable.Range(0, args.Length - 5).Where(k => cache.ContainsKey(k)).Select(k => k + "=" + cache.Get(k))));
            TimeStat.Update();
            Thread.Sleep(50);
            TimeStat.Update();
            Console.WriteLine("timed pause of 50 ms: " + TimeStat.ElapsedTimeInMs + " ms");
            return 0;
        }
    }
}
