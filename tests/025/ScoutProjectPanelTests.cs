using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// A Data Scout project in its panel: a tab per track editor holding the editor's
    /// chart, a tab added with an editor and closed, with its view model and chart disposed, when it is removed;
    /// the editor's track rows, the chart's graphs with the recorded values and the values at a marker.
    /// </summary>
    public class ScoutProjectPanelTests
    {
        [Fact]
        public void TrackEditorsGetTabsWithTheirCharts()
        {
            UiThread.Run(() =>
            {
                var project = new DataScoutProject();
                project.AddMember(new TrackEditor { Name = "Editor A" });
                using (var form = new Form { Width = 600, Height = 400 })
                using (var panel = new DataScoutProjectPanel(project, GraphicLibrary.GDI) { Dock = DockStyle.Fill })
                {
                    form.Controls.Add(panel);
                    form.Show();
                    Application.DoEvents();
                    var added = new TrackEditor { Name = "Added" };
                    project.AddMember(added);
                    // An editor added while the panel is open gets its own tab, and that tab is
                    // selected.
                    Assert.Equal(new[] { "Editor A", "*Added" }, ScopePanelVerb.Tabs(panel));
                    var editors = ScopePanelVerb.All(panel).OfType<TrackEditorControl>().ToList();
                    Assert.Equal(new[] { "Editor A", "Added" }, editors.Select(e => e.Project.Name));
                    Assert.All(editors, e => Assert.Single(e.EditorVM.ChartControl.Charts));

                    // The view model and chart are taken before removal, because removing the
                    // editor closes its tab and disposes both.
                    var vm = editors[1].EditorVM;
                    var chart = vm.ChartControl;
                    project.RemoveMember(added);
                    Assert.Equal(new[] { "*Editor A" }, ScopePanelVerb.Tabs(panel));
                    Assert.True(vm.IsDisposed);
                    Assert.True(chart.IsDisposed);
                    form.Controls.Remove(panel);
                }
            });
        }
    
        [Fact]
        public void TrackEditorShowsTrackRowsGraphsWithValuesAndMarkerValues()
        {
            string temp = Path.Combine(Path.GetTempPath(), "scouttracks-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(temp);
            try
            {
                File.WriteAllText(Path.Combine(temp, "axis.csv"), Tests.Export.ExportJobTests.Axis);
                Assert.Equal(0, new IotExportVerb().Run(new[] { Path.Combine(temp, "axis.csv"), Path.Combine(temp, "recording"), "1000" }));
                var editor = new TrackEditor();
                var project = new DataScoutProject();
                project.AddMember(editor);
                editor.AddTrack(Examples.Analytics.ScoutData.Symbols(Tests.DataScout.DataScoutTests.Symbols, Path.Combine(temp, "recording")), false);
                // The selection is set to cover every sample before the panel opens, so the graphs
                // show the whole recording.
                editor.SelectionEnd = editor.MaxSampleCount;
                UiThread.Run(() =>
                {
                    using (var form = new Form { Width = 800, Height = 500 })
                    using (var panel = new DataScoutProjectPanel(project, GraphicLibrary.GDI) { Dock = DockStyle.Fill })
                    {
                        form.Controls.Add(panel);
                        form.Show();
                        var vm = ScopePanelVerb.All(panel).OfType<TrackEditorControl>().Single().EditorVM;
                        Assert.Equal(new[] { "Axis", "fPos", "nState", "bOn", "TimeLines", "TimeTrack" }, vm.Tracks.Select(r => r.Track.Name));
                        // Axis and TimeLines hold no data element. fPos, nState, bOn and TimeTrack
                        // hold one each, which is the four graphs checked below.
                        Assert.Equal(new[] { 0, 1, 1, 1, 0, 1 }, vm.Tracks.Select(r => r.DataElements.Count));
                        Func<string, string> values = name => string.Join(" ", ScoutTracksVerb.Values(vm.InputSource.Inputs.Single(i => i.Input.Name == name).Graph).Cast<object>());
                        // The graphs fill asynchronously. The wait ends once fPos and bOn both
                        // hold all seven samples.
                        Ui.Pump(20000, () => values("fPos").Split(' ').Length == 7 && values("bOn").Split(' ').Length == 7);
                        // fPos steps by 0.75, from 0.5 at sample 0 to 5 at sample 6.
                        Assert.Equal("0.5 1.25 2 2.75 3.5 4.25 5", values("fPos"));
                        Assert.Equal("1 1 2 2 3 3 0", values("nState"));
                        Assert.Equal(4, vm.ChartControl.Charts.Single().Graphs.Count);

                        // A marker at sample 4 lies at 4 / MaxSampleCount of the width.
                        editor.AddMarker(new TrackMarker(4) { Name = "M" });
                        var marker = vm.Markers.Single();
                        Assert.Equal(4.0 / editor.MaxSampleCount, marker.ViewMarker.Position, 3);
                        // Sample 4 is fPos 3.5 and nState 3, the fifth entries of the value lists
                        // above.
                        Assert.Equal("\r\nfPos: 3.5\r\nnState: 3\r\nbOn: True", marker.ViewMarker.MarkerValues());

                        // Deleting the bOn track removes its row and its graph, which leaves three
                        // graphs.
                        vm.Tracks.Single(r => r.Track.Name == "bOn").Track.Delete();
                        Assert.Equal(new[] { "Axis", "fPos", "nState", "TimeLines", "TimeTrack" }, vm.Tracks.Select(r => r.Track.Name));
                        Assert.Equal(3, vm.ChartControl.Charts.Single().Graphs.Count);
                        form.Controls.Remove(panel);
                    }
                });
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }
    }
}
