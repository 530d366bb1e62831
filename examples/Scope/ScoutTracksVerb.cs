using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace Examples.Scope
{
    /// <summary>
    /// A track editor holding the symbols' tracks over a recording
    /// in analytics files, shown in a <see cref="DataScoutProjectPanel"/>: prints the track rows, the
    /// graphs of the editor's chart with their values, and the values at a marker put on the tracks.
    /// </summary>
    public class ScoutTracksVerb : IVerb
    {
        public string Name => "scouttracks";
        public string Usage => "<symbols.xml> <analytics folder> <marker position> [snapshot.png]  (track rows, chart graphs and marker values of a track editor)";

        public int Run(string[] args)
        {
            TrackEditorHelper.ParseTBXml(File.ReadAllText(args[0]), out var symbols);
            // Distinct ensures that a target shared by several symbols is pointed at the analytics
            // folder only once.
            foreach (var target in symbols.Select(s => s.TargetDefinition).OfType<TargetDefinition_IotFileInputSource>().Distinct())
                target.SetFromAlyFile(Path.GetFullPath(args[1]));
            var project = new DataScoutProject();
            project.AddMember(new TwinCAT.Measurement.Scope.API.Model.DataPool());
            var editor = new TrackEditor { Name = "Tracks" };
            project.AddMember(editor);
            editor.AddTrack(symbols, false);
            // The selection spans every sample, from 0 to MaxSampleCount.
            editor.SelectionStart = 0;
            editor.SelectionEnd = editor.MaxSampleCount;
            Console.WriteLine("{0}: {1} samples, selection {2}..{3}", editor.Name, editor.MaxSampleCount, editor.SelectionStart, editor.SelectionEnd);
            using (var form = new Form { Width = 900, Height = 600, Text = "scouttracks" })
            using (var panel = new DataScoutProjectPanel(project, GraphicLibrary.GDI) { Dock = DockStyle.Fill })
            {
                form.Controls.Add(panel);
                form.Show();
                // Single throws unless the panel holds exactly one track editor control, the one
                // for this editor.
                var vm = ScopePanelVerb.All(panel).OfType<TrackEditorControl>().Single().EditorVM;
                // The condition holds once there is at least one input and every input with a
                // visible graph has at least MaxSampleCount values. Inputs without a graph or with
                // a hidden graph do not hold it back.
                Ui.Pump(10000, () => vm.InputSource.Inputs.Count > 0 && vm.InputSource.Inputs.All(i => i.Graph == null || !i.Graph.Visible || Values(i.Graph).Count >= editor.MaxSampleCount));
                Console.WriteLine("rows:");
                foreach (DataTrackVM row in vm.Tracks)
                    Console.WriteLine("  {0}{1} ({2}): {3} element(s), height {4}", new string(' ', 2 * row.Track.Level), row.Track.Name, row.Track.GetType().Name, row.DataElements.Count, row.Height);
                // Single throws unless the editor's chart control has exactly one chart.
                var chart = vm.ChartControl.Charts.Single();
                Console.WriteLine("chart: {0} graph(s)", chart.Graphs.Count);
                foreach (DataScoutInputVM input in vm.InputSource.Inputs.Where(i => i.Graph != null))
                    Console.WriteLine("  {0}{1}: {2}", input.Input.Name, input.Graph.Visible ? "" : " (hidden)", string.Join(" ", Values(input.Graph).Cast<object>()));

                editor.AddMarker(new TrackMarker(long.Parse(args[2])) { Name = "M1" });
                var marker = vm.Markers.Single();
                // The model position is the one given; the chart position is shown to 3 decimals.
                // Marker values come as CRLF-separated lines, so each one prints on its own
                // indented line.
                Console.WriteLine("marker {0} at {1} (chart position {2:0.###}):{3}", marker.ModelMarker.Name, marker.ModelMarker.Position, marker.ViewMarker.Position, marker.ViewMarker.MarkerValues().Replace("\r\n", "\n    "));
                if (args.Length > 3)
                    Ui.Save(vm.ChartControl, args[3]);
            }
            return 0;
        }

        /// <summary>
        /// YValues is looked up by name on the graph's runtime type. A graph type without a public
        /// YValues property throws NullReferenceException on GetValue.
        /// </summary>
        public static IList Values(TwinCAT.Scope2.Charting.ChartingBase.IGraph graph) =>
            (IList)graph.GetType().GetProperty("YValues").GetValue(graph);
    }
}
