using System;
using System.Threading;
using TwinCAT.Scope2.ScopeClient;

namespace Examples.Scope
{
    /// <summary>
    /// Connects a scope client to the scope server of the configuration's targets, adds its
    /// channels, records for the given time and prints the states, the record times and what the
    /// server recorded per channel.
    /// </summary>
    public class ScopeRecordVerb : IVerb
    {
        public string Name => "scoperecord";
        public string Usage => "<config.tcscope> <record ms>  (connect, channels, start and stop a record)";

        public int Run(string[] args)
        {
            using (var host = ScopeHost.Open(args[0]))
            {
                var client = host.Client;
                Console.WriteLine("connected: " + client.State + ", " + client.Channels.Count + " channel(s)");
                client.scopeStateChangedEvent += (s, e) => Console.WriteLine("state " + e.OldState + " -> " + e.NewState);
                client.StartRecord();
                Thread.Sleep(int.Parse(args[1]));
                client.StopRecord();
                Console.WriteLine("record: " + Ms(client.EndTime - client.RecordStartTime) + " ms from " + DateTime.FromFileTimeUtc(client.RecordStartTime).ToString("o"));
                foreach (var channel in client.Channels)
                {
                    var info = client.GetRecordInfo(channel, client.RecordStartTime, client.EndTime);
                    Console.WriteLine("  " + channel.Name + ": " + info.DatapointAmount + " samples, " + Ms(info.StartTimestamp - client.RecordStartTime)
                        + " to " + Ms(info.EndTimestamp - client.RecordStartTime) + " ms, " + info.DataSize + " bytes");
                }
            }
            return 0;
        }

        private static string Ms(long ticks) => (ticks / 10000.0).ToString("0.#");
    }
}
