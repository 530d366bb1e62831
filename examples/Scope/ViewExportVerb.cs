using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033): records, then exports the record in a format
    /// (CSV, BIN, DAT, TDMS, SVD, or Event: the frames handed to the control's ExportDataEvent).
    /// Operating.Export checks the feature's licence (refused); the verb exports as it does once
    /// past the check, through the scope client's exporter.
    /// </summary>
    public class ViewExportVerb : IVerb
    {
        public string Name => "viewexport";
        public string Usage => "<config.tcscope> <record ms> <CSV|BIN|DAT|TDMS|SVD|Event> <out file>";

        public int Run(string[] args)
        {
            using (var host = ScopeHost.Open(args[0], true, false))
            {
                var control = new ScopeViewControl(new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(args[0])));
                control.ScopeError += (s, e) => { if (e.ErrorType == TwinCAT.Scope2.View.ScopeViewControlLib.ErrorType.Error) Console.WriteLine("error: " + e.Exception.Message); e.Handled = true; };
                ViewSteps.Record(control, int.Parse(args[1]));
                var client = ViewSteps.Client(control);
                var konfiguration = new ExportKonfiguration { FilePath = args[3], ExportStartTime = client.StartTime, ExportEndTime = client.EndTime, Silent = true };
                konfiguration.Channels.AddRange(control.EnabledChannels);
                int frames = 0;
                control.Operating.ExportDataEvent += (s, e) =>
                    Console.WriteLine("frame " + ++frames + "/" + e.FrameCount + ": " + string.Join(", ", e.ChannelFrames.Select(f => f.Channel.Name + " " + f.Values.Count + " values")));
                switch ((ExportFormat)Enum.Parse(typeof(ExportFormat), args[2]))
                {
                    case ExportFormat.BIN: konfiguration.Format_Properties = new BINProperties(); break;
                    case ExportFormat.DAT: konfiguration.Format_Properties = new DATProperties(null, false, true, false, false); break;
                    case ExportFormat.TDMS: konfiguration.Format_Properties = new TDMSProperties { AllTimeLines = false }; break;
                    case ExportFormat.SVD: konfiguration.Format_Properties = new SVDProperties(); break;
                    case ExportFormat.Event: konfiguration.Format_Properties = new EventProperties((int)ExportMode.Channels_in_Rows, 5000000, control.Operating.OnExportEvent); break;
                    default: konfiguration.Format_Properties = new CSVProperties(); break;
                }
                try
                {
                    control.Operating.Export(konfiguration);
                }
                catch (ScopeInvalidProductLevel e)
                {
                    Console.WriteLine("Export refused: " + e.Message);
                }
                Console.WriteLine(konfiguration.Format + " export: " + (ViewSteps.Export(control, konfiguration) ? "done" : "failed"));
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(args[3])), Path.GetFileName(args[3]) + "*"))
                    Console.WriteLine(Path.GetFileName(file) + ": " + new FileInfo(file).Length + " bytes");
                if (konfiguration.Format == ExportFormat.CSV)
                    Console.WriteLine(string.Join(Environment.NewLine, File.ReadLines(args[3]).Take(12)));
                control.Dispose();
            }
            return 0;
        }
    }
}
