using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace Examples.Scope
{
    /// <summary>
    /// Records for the given time, then exports the configuration's channels of the whole record
    /// with the scope client's exporter of the format (CSV, BIN, DAT, SVD, Event, TDMS) and prints
    /// the files written (CSV in full), or for Event the blocks handed to the event receiver.
    /// </summary>
    public class ScopeExportVerb : IVerb
    {
        public string Name => "scopeexport";
        public string Usage => "<config.tcscope> <record ms> <CSV|BIN|DAT|SVD|Event|TDMS> <out file>  (export a record)";

        public int Run(string[] args)
        {
            // Enum.Parse is case-sensitive here, so the format must be written exactly, for
            // example "CSV".
            var format = (ExportFormat)Enum.Parse(typeof(ExportFormat), args[2]);
            string path = Path.GetFullPath(args[3]);
            // The output folder must exist before the exporter writes into it.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var host = ScopeHost.Open(args[0]))
            {
                var client = host.Client;
                host.Record(int.Parse(args[1]));
                var properties = FormatProperties.GetFormatProperties(format);
                var received = new Dictionary<string, int>();
                int blocks = 0;
                // Only the Event format gets a receiver; the other formats write files instead.
                if (properties is EventProperties events)
                    events.ExportEvent = e =>
                    {
                        // Blocks can arrive in several parts per channel, so sample counts are
                        // summed by channel name. TryGetValue starts a new channel at 0.
                        blocks++;
                        foreach (var frame in e.ChannelFrames)
                            received[frame.Channel.Name] = (received.TryGetValue(frame.Channel.Name, out int n) ? n : 0) + frame.Times.Count;
                    };
                // The export covers the whole record, from the client's StartTime to its EndTime.
                var konfiguration = new ExportKonfiguration
                {
                    Channels = host.Channels.Keys.ToList(),
                    Format_Properties = properties,
                    FilePath = path,
                    ScopeView = host.View,
                    ScopeName = host.View.Title,
                    Silent = true,
                    ExportStartTime = client.StartTime,
                    ExportEndTime = client.EndTime,
                };
                using (var exporter = ScopeExporter.CreateInstanze(konfiguration, client))
                    Console.WriteLine(format + " export: " + (exporter.Export() ? "done" : "failed"));
                if (blocks > 0)
                    Console.WriteLine(blocks + " event blocks: " + string.Join(", ", received.Select(r => r.Key + " " + r.Value + " samples")));
            }
            // Every file whose name starts with the out file's name is listed, sorted for stable
            // output. An exporter may write several files, and unrelated files with the same
            // prefix also show up.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "*").OrderBy(f => f))
            {
                Console.WriteLine(Path.GetFileName(file) + ": " + new FileInfo(file).Length + " bytes");
                // The ".dat" match is case-sensitive.
                if (format == ExportFormat.CSV || file.EndsWith(".dat"))
                    Console.Write(File.ReadAllText(file));
            }
            return 0;
        }
    }
}
