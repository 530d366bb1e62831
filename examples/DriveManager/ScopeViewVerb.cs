using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Examples.Scope;
using Privalix.TcDriveManager2.ScopeAdapter;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;

namespace Examples.DriveManager
{
    /// <summary>
    /// Builds the scope view of the first drive channel's NC axis as the run motor page does: the
    /// adapter takes the chart wrapper, the axes and channels are read back and the configuration is
    /// saved to the given file and beside it in the other format (.tcscopex, .tcscope). Then it
    /// records the channels through the Scope Server stand-in from the NC (an ADS device at the
    /// channels' NetId and port, into which the values are written one step after the other), saves
    /// the record as .svdx beside the file and resets the view.
    /// </summary>
    public class ScopeViewVerb : IVerb
    {
        public string Name => "scopeview";
        public string Usage => "<project.tsproj> <out dir> <config file> [steps]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var logic = new Dm2Host().OpenProject(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
            var channel = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0];
            var adapter = new ScopeViewAdapter();
            adapter.RefreshControlSettings(logic.GetTwinCATLogic(channel).GetNcScopeChartWrapper(channel));
            var channels = adapter.GetAxes().SelectMany(a => a.GetChannels()).ToList();
            foreach (var axis in adapter.GetAxes())
            {
                Console.WriteLine(axis.Caption + (axis.IsEnabled ? "" : " (disabled)"));
                foreach (var c in axis.GetChannels())
                    Console.WriteLine(string.Format("  {0} {1}:{2} 0x{3:X}:0x{4:X} x{5}", c.Name, c.AmsNetId, c.TargetPort, c.IndexGroup, c.IndexOffset, c.ScaleFactor));
            }
            string config = Path.GetFullPath(args[2]);
            foreach (var file in new[] { config, Path.ChangeExtension(config, config.EndsWith("x") ? ".tcscope" : ".tcscopex") })
            {
                adapter.SaveConfig(file);
                Console.WriteLine("saved " + Path.GetFileName(file) + ": " + new FileInfo(file).Length + " bytes (" + adapter.State + ")");
            }

            var project = ((ScopeProjectPanel)adapter.Control).ScopeProject;
            project.ProjectMessage += (s, e) => Console.WriteLine("message " + e.Type + ": " + e.Message);
            using (var server = new ScopeServer.ScopeServer(AdsRouter.LocalNetId))
            using (var nc = new AdsDevice(new AmsAddress(AmsNetId.Parse(channels[0].AmsNetId), channels[0].TargetPort), "NC"))
            {
                // The NC axis keeps each value as an object at its index offset.
                nc.ObjectGroups.Add(channels[0].IndexGroup);
                int steps = args.Length > 3 ? int.Parse(args[3]) : 5;
                Write(nc, channels, 0);
                string refusal = ApiSteps.Refusal(project, adapter.StartRecord);
                if (refusal != null)
                {
                    Console.WriteLine("StartRecord refused: " + refusal);
                    ApiSteps.StartRecord(project);
                    adapter.StartRecord();
                }
                Ui.Pump(20000, () => adapter.State != TcDM2ScopeViewState.Connected);
                Console.WriteLine("state " + adapter.State);
                for (int i = 1; i <= steps; i++)
                {
                    Write(nc, channels, i);
                    Ui.Pump(300);
                }
                adapter.StopRecord();
                Ui.Pump(20000, () => adapter.State == TcDM2ScopeViewState.Reply);
                Console.WriteLine("state " + adapter.State);
                string data = Path.ChangeExtension(config, "." + adapter.FileExtenstion4Data);
                refusal = ApiSteps.Refusal(project, () => adapter.SaveRecord(data));
                if (refusal != null)
                {
                    Console.WriteLine("SaveData refused: " + refusal);
                    ApiSteps.SaveData(project, data);
                }
                Console.WriteLine("saved " + Path.GetFileName(data) + ": " + new FileInfo(data).Length + " bytes");
                foreach (var values in Recorded(data))
                    Console.WriteLine("  " + values);
                adapter.ResetControl();
                Console.WriteLine("reset: state " + adapter.State + ", charts " + project.SubMember.OfType<Chart>().Count());
            }
            adapter.Dispose();
            Dm2Host.CloseProject(logic);
            return 0;
        }

        /// <summary>
        /// The values of each channel in the record file, as they follow one another: the file
        /// loaded into a scope project (its data replayed by the local Scope Server) and exported as CSV.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Recorded(string data)
        {
            using (var loaded = new ScopeProject())
            {
                loaded.SetFromFile(data);
                string csv = Path.ChangeExtension(data, ".csv");
                if (!loaded.Export(new ExportConfiguration { Format_Properties = new TwinCAT.Scope2.Communications.CSVProperties(), FilePath = csv, IncludeAllChannels = true, Silent = true }))
                    yield break;
                var rows = File.ReadAllLines(csv).Where(l => l.Length > 0 && char.IsDigit(l[0])).Select(l => l.Split('\t')).ToList();
                for (int i = 1; rows.Count > 0 && i < rows[0].Length; i += 2)
                    yield return string.Join(",", rows.Select(r => r[i]).Where((v, n) => n == 0 || rows[n - 1][i] != v));
            }
        }

        /// <summary>The NC's values at a step: channel k (from 1) holds k * step.</summary>
        private static void Write(AdsDevice nc, System.Collections.Generic.List<ITcDM2ScopeViewChannel> channels, int step)
        {
            for (int k = 0; k < channels.Count; k++)
                nc.Write(channels[k].IndexGroup, channels[k].IndexOffset, BitConverter.GetBytes((k + 1) * (double)step));
        }
    }
}
