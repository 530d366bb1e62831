using System;
using System.Linq;
using System.Threading;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace Examples.Scope
{
    /// <summary>
    /// Records for the given time, then shows the record as a chart's display group does: binds
    /// the channels, orders the recorded data of the whole record, gets the display frame and
    /// picks the channels' values at a marker.
    /// </summary>
    public class ScopeDisplayVerb : IVerb
    {
        public string Name => "scopedisplay";
        public string Usage => "<config.tcscope> <record ms> <marker ms>  (display group frames and a marker pick of a record)";

        public int Run(string[] args)
        {
            using (var host = ScopeHost.Open(args[0]))
            {
                var client = host.Client;
                host.Record(int.Parse(args[1]));
                // Times are in 100 ns ticks, 10000 per ms. The width covers the whole record, from
                // its start to the client's end time.
                long start = client.RecordStartTime, width = client.EndTime - start;
                var group = client.CreateGroup(scopeDisplayModes.XT);
                var shown = new ManualResetEvent(false);
                DisplayFrameEventArgs display = null;
                // The handler is attached before GetDisplay so that an early answer is not missed.
                // The wait handle lets the verb block until it arrives.
                group.DisplayEvent += (s, e) => { display = e; shown.Set(); };
                foreach (var channel in client.Channels)
                    group.BindChannel(channel);
                group.SetDisplayWidth(width, 1000);
                group.Goto(start);
                group.GetDisplay();
                // If no frame arrives within 5 s, display stays null and the loop below throws.
                shown.WaitOne(5000);
                Console.WriteLine("display " + Ms(width) + " ms from the record start:");
                // First and Last throw for a channel frame with no values.
                foreach (var frame in display.ChannelFrames)
                    Console.WriteLine("  " + frame.Channel.Name + ": " + frame.Values.Count + " values, first " + frame.Values.First()
                        + " at " + Ms(frame.Times.First() - start) + " ms, last " + frame.Values.Last() + " at " + Ms(frame.Times.Last() - start) + " ms");

                var picked = new ManualResetEvent(false);
                MarkerFrameEventArgs markers = null;
                group.MarkerEvent += (s, e) => { markers = e; picked.Set(); };
                // The marker time in ms becomes ticks after the record start. For example, 250 ms
                // gives start + 2,500,000.
                var marker = new DisplayGroupMarker { TimePosition = start + long.Parse(args[2]) * 10000 };
                foreach (var channel in client.Channels)
                    marker.AddClientChannel(channel);
                group.BindMarker(marker);
                picked.WaitOne(5000);
                // Single expects exactly one marker frame, for the one marker bound.
                var m = markers.MarkerFrames.Single();
                Console.WriteLine("marker at " + args[2] + " ms:");
                for (int i = 0; i < m.Channels.Count; i++)
                    Console.WriteLine("  " + m.Channels[i].Name + " = " + m.Values[i] + " (sample at " + Ms(m.Timestamps[i] - start) + " ms)");
                // The group is removed from the client before it is disposed.
                client.RemoveGroup(group.ClientHandle);
                group.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// For example, 25000 ticks prints "2.5".
        /// </summary>
        private static string Ms(long ticks) => (ticks / 10000.0).ToString("0.#");
    }
}
