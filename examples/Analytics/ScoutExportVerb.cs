using System;
using System.IO;
using System.Linq;
using TwinCAT.Analytics.DataScout;
using TwinCAT.IoT.Communication.File;
using TwinCAT.Measurement.Export.Utilities;

namespace Examples.Analytics
{
    /// <summary>
    /// Checks and exports a track editor's data set through its export job: to a CSV file (time
    /// as milliseconds since the start, ';' and '.') or to analytics files; prints the job's state
    /// and the file, or the analytics files' symbols and samples.
    /// </summary>
    public class ScoutExportVerb : IVerb
    {
        public string Name => "scoutexport";
        public string Usage => "<symbols.xml> <analytics folder> <csv|iot> <out.csv | out folder>";

        public int Run(string[] args)
        {
            var editor = new TrackEditor();
            new DataScoutProject().AddMember(editor);
            editor.AddTrack(ScoutData.Symbols(args[0], args[1]), false);
            bool possible = editor.CheckExportPossible(out string message);
            Console.WriteLine(possible ? "export possible" : message);
            if (!possible)
                return 2;

            SinkConfiguration sink = args[2] == "csv"
                ? (SinkConfiguration)new CSVSinkConfiguration { DestinationPath = args[3], Seperator = ';', DecimalMark = ".", TimeFormat = CSVSinkConfiguration.TimeStampFormat.MS_SINCE_START, Interpolation = InterpolationMode.Stair }
                : new IotFileSinkConfiguration { DestinationPath = args[3], MaxSampleCount = 1000 };
            ExportJob job = editor.Export(sink);
            job.ExportTask.Wait();
            Console.WriteLine("export job: {0}{1}, {2:0.#} %", job.State, job.FailedMessage == null ? "" : " (" + job.FailedMessage + ")", job.Progress);
            if (job.State != ExportState.Finished)
                return 3;
            if (sink is IotFileSinkConfiguration iot)
            {
                using (var file = new TcIoTFile(iot.ExportedFolder))
                {
                    Console.WriteLine("symbols: {0}", string.Join(", ", file.Symbols.Symbols.Select(s => s.Name + ":" + s.DataType)));
                    Console.WriteLine("samples: {0}", file.GetBinaryStreamSamples(long.MinValue, long.MaxValue).Count());
                }
            }
            else
            {
                Console.Write(File.ReadAllText(args[3]));
            }
            return 0;
        }
    }
}
