using System;
using System.Collections.Generic;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace Examples.Scope
{
    /// <summary>
    /// Records with two trigger groups on a channel: a threshold trigger (rising edge) and a time
    /// trigger (interval); prints each release the scope server reported.
    /// </summary>
    public class ScopeTriggerVerb : IVerb
    {
        public string Name => "scopetrigger";
        public string Usage => "<config.tcscope> <channel> <threshold> <interval ms> <record ms>  (threshold and time trigger releases)";

        public int Run(string[] args)
        {
            using (var host = ScopeHost.Open(args[0]))
            {
                var client = host.Client;
                var releases = new List<string>();
                // Both groups are added before recording starts, so they are in force for the
                // whole record.
                var threshold = client.AddTriggerGroup(TriggerEventAction.NONE);
                threshold.AddSingleTriggerSet(host[args[1]], TriggerCombineOptions.AND, TriggerReleaseOptions.RisingEdge, double.Parse(args[2]));
                // Release events may run on other threads, so the list is locked both when adding
                // and when printing.
                threshold.TriggerReleasedEvent += (s, e) => { lock (releases) releases.Add("threshold " + args[2] + " passed at " + Ms(e.Timestamp - client.RecordStartTime) + " ms"); };
                var time = client.AddTriggerGroup(TriggerEventAction.NONE);
                // The interval in ms becomes ticks. For example, 100 ms gives 1,000,000.
                time.AddTimeTriggerSet(host[args[1]], TriggerCombineOptions.AND, long.Parse(args[3]) * 10000);
                time.TriggerReleasedEvent += (s, e) => { lock (releases) releases.Add("interval of " + args[3] + " ms at " + Ms(e.Timestamp - client.RecordStartTime) + " ms"); };
                // Only releases reported before Record returns are printed.
                host.Record(int.Parse(args[4]));
                lock (releases)
                    releases.ForEach(Console.WriteLine);
            }
            return 0;
        }

        /// <summary>
        /// For example, 25000 ticks prints "2.5".
        /// </summary>
        private static string Ms(long ticks) => (ticks / 10000.0).ToString("0.#");
    }
}
