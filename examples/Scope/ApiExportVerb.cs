using System;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Records a scope project (the values written into the PLC one after the other, a pause of the
    /// given time each), stops and exports all its channels through <c>ScopeProject.Export</c> in the
    /// format (CSV, BIN, DAT, TDMS, SVD, Event, JPEG); prints the files written (CSV and DAT in full)
    /// and the frames that the Event export hands to the project's ExportEvent.
    /// </summary>
    public class ApiExportVerb : IVerb
    {
        public string Name => "apiexport";
        public string Usage => "<net id> <ms per value> <CSV|BIN|DAT|TDMS|SVD|Event|JPEG> <out file> <symbol:TYPE=v1,v2,...>...  (scope project export)";

        public int Run(string[] args)
        {
            var channels = args.Skip(4).ToList();
            string path = Path.GetFullPath(args[3]);
            bool done;
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            {
                Record(host, int.Parse(args[1]), channels);
                host.Project.ExportEvent += (s, e) => { foreach (var f in e.ChannelFrames) Console.WriteLine("event frame " + e.FrameNumber + " " + f.Channel.Name + ": " + string.Join(",", f.Values)); };
                var config = new ExportConfiguration
                {
                    Format_Properties = FormatProperties.GetFormatProperties((ExportFormat)Enum.Parse(typeof(ExportFormat), args[2])),
                    FilePath = path,
                    IncludeAllChannels = true,
                    IncludeAllImages = true,
                    Silent = true,
                };
                done = ApiSteps.ExportBehindCheck(host.Project, config);
                Console.WriteLine(args[2] + " export: " + (done ? "done" : "failed"));
            }
            PrintFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "*");
            return done ? 0 : 2;
        }

        /// <summary>Prints the files of the folder that match the pattern, CSV and DAT files in full, and the
        /// images of a JPEG export's folders (each with the colour of its middle pixel).</summary>
        public static void PrintFiles(string folder, string pattern)
        {
            foreach (string file in Directory.GetFiles(folder, pattern).OrderBy(f => f))
            {
                Console.WriteLine(Path.GetFileName(file) + ": " + new FileInfo(file).Length + " bytes");
                if (file.EndsWith(".csv") || file.EndsWith(".dat"))
                    Console.Write(File.ReadAllText(file));
            }
            foreach (string file in Directory.GetDirectories(folder, pattern).SelectMany(d => Directory.GetFiles(d, "*.jpg", SearchOption.AllDirectories)).OrderBy(f => f))
                using (var image = new System.Drawing.Bitmap(file))
                    Console.WriteLine(file.Substring(folder.Length + 1) + ": " + new FileInfo(file).Length + " bytes, " + image.Width + "x" + image.Height
                        + ", middle pixel " + image.GetPixel(image.Width / 2, image.Height / 2).ToArgb().ToString("X8"));
        }

        /// <summary>Records while the PLC takes the values of each <c>symbol:TYPE=v1,v2,...</c> in turn (colour names for
        /// an IMAGE symbol); the start's refusal.</summary>
        public static string Record(ApiHost host, int pause, System.Collections.Generic.IList<string> channels)
        {
            var values = channels.Select(c => Tuple.Create(c.Split(':')[0], c.Split('=')[1].Split(','))).ToList();
            foreach (var v in values) host.Write(v.Item1, v.Item2[0]);
            string refusal = ApiSteps.StartRecordBehindCheck(host.Project);
            for (int i = 0; i < values.Max(v => v.Item2.Length); i++)
            {
                foreach (var v in values.Where(v => i < v.Item2.Length))
                    host.Write(v.Item1, v.Item2[i]);
                Thread.Sleep(pause);
            }
            host.Project.StopRecord();
            for (int t = 0; t < 100 && host.Project.ScopeState == TwinCAT.Measurement.Scope.API.ScopeViewState.Record; t++)
                Thread.Sleep(10);
            return refusal;
        }
    }
}
