using System;
using System.IO;
using System.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace Examples.Scope
{
    /// <summary>
    /// Records with a sub-save that triggers on a channel start (rising edge) and stop (falling
    /// edge) at a threshold, then saves the record data and the sub-save as the scope view does
    /// (header with the channels' file handles, the server's data blocks, the configuration at the
    /// end) and leaves the configuration with the server as the detached configuration; prints the
    /// files read back and the configuration the server holds.
    /// </summary>
    public class ScopeSaveVerb : IVerb
    {
        public string Name => "scopesave";
        public string Usage => "<config.tcscope> <record ms> <channel> <threshold> <outdir>  (save record data, sub-save, detached configuration)";

        public int Run(string[] args)
        {
            Directory.CreateDirectory(args[4]);
            using (var host = ScopeHost.Open(args[0]))
            {
                var client = host.Client;
                var start = client.AddTriggerGroup(TriggerEventAction.START_SUBSAVE);
                start.AddSingleTriggerSet(host[args[2]], TriggerCombineOptions.AND, TriggerReleaseOptions.RisingEdge, double.Parse(args[3]));
                var stop = client.AddTriggerGroup(TriggerEventAction.STOP_SUBSAVE);
                stop.ChopPostTrigger = true;
                stop.AddSingleTriggerSet(host[args[2]], TriggerCombineOptions.AND, TriggerReleaseOptions.FallingEdge, double.Parse(args[3]));
                host.Record(int.Parse(args[1]));

                string record = Path.Combine(args[4], "record.svd"), sub = Path.Combine(args[4], "subsave.svd");
                Save(host, record, fs => client.SaveData(fs, null, null), client.EndTime - client.RecordStartTime);
                long subLength = 0;
                if (!Save(host, sub, fs => client.SaveSubData(fs, out subLength), 0))
                    Console.WriteLine("no sub-save");
                Print(host, record);
                if (subLength > 0)
                    Print(host, sub, " (" + (subLength / 10000.0).ToString("0.#") + " ms)");

                var xml = new MemoryStream();
                ScopeXmlSerializer.WriteScope(host.View, xml);
                client.WriteDetachedConfig(new StreamReader(new MemoryStream(xml.ToArray())).ReadToEnd());
                var connection = client.GetTargetConnections().First();
                string kept = host.Servers.First().DetachedConfig(connection.ConnectionId);
                Console.WriteLine("detached configuration on the server of " + connection.TargetNetId + " (connection " + connection.ConnectionId + "): "
                    + kept.Length + " characters, title '" + ScopeXmlSerializer.ReadScope(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(kept))).Title + "'");
            }
            return 0;
        }

        /// <summary>Header with the channels, the client's save, then the configuration behind the data.</summary>
        private static bool Save(ScopeHost host, string path, Func<Stream, bool> save, long recordTime)
        {
            using (var fs = File.Create(path))
            {
                var header = new DataConfigFileHeader(host.Client.Channels.Count);
                for (int i = 0; i < host.Client.Channels.Count; i++)
                    header.ChannelInfos[i].Handle = host.Client.Channels[i].FileHandle;
                header.ToStream(new BinaryWriter(fs));
                if (!save(fs))
                    return false;
                fs.Position = 0;
                header = new DataConfigFileHeader(fs);
                header.ConfigStart = fs.Length;
                fs.Position = fs.Length;
                ScopeXmlSerializer.WriteScope(host.View, fs);
                header.ConfigSize = fs.Position - header.ConfigStart;
                fs.Position = 0;
                header.ToStream(new BinaryWriter(fs));
            }
            return true;
        }

        private static void Print(ScopeHost host, string path, string note = "")
        {
            using (var fs = File.OpenRead(path))
            {
                var header = new DataConfigFileHeader(fs);
                Console.WriteLine(Path.GetFileName(path) + note + ": " + header.Channels + " channel(s), configuration of " + header.ConfigSize + " bytes");
                foreach (var info in header.ChannelInfos)
                {
                    // A data block starts with its index (4 bytes), start time (8), length (4) and sample count.
                    fs.Position = info.ChannelStart + 16;
                    var channel = host.Client.Channels.First(c => c.FileHandle == info.Handle);
                    Console.WriteLine("  " + channel.Name + ": " + info.ChannelSize + " bytes, " + new BinaryReader(fs).ReadInt32() + " samples");
                }
            }
        }
    }
}
