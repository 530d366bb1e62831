using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Measurement.FilterDesigner;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Charting.ChartingBase;
using Xunit;

namespace Tests.FilterDesigner
{
    /// <summary>
    /// Undo, redo, saving and loading of projects and filter sets, and the editor built from a
    /// plot.
    /// </summary>
    public class FilterProjectTests
    {
        [Fact]
        public void ProjectAndSetAreSavedLoadedUndoneAndRedone()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fdproj-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (var project = new FilterDesignerProject())
            {
                var plot = new FilterDesignerPlot();
                var set = new FilterDesignerFilterSet();
                // The set hangs under a plot under the project, so its changes go onto the
                // project's undo stack.
                project.AddMember(plot);
                plot.AddMember(set);
                set.SampleRate = 1000;
                set.FilterName = FilterName.Chebyshev;
                set.Order = 5;
                double[] designed = set.TotalBiquad_Float;

                // Undoes the order and then the name, back to the defaults: Butterworth, order 2,
                // one biquad.
                project.Undo(2);
                Assert.Equal(FilterName.Butterworth, set.FilterName);
                Assert.Equal(2, set.Order);
                Assert.Equal(6, set.TotalBiquad_Float.Length);
                project.Redo(2);
                Assert.Equal(designed, set.TotalBiquad_Float);

                // Suffix gives each member's file extension.
                string file = Path.Combine(dir, "p" + project.Suffix), setFile = Path.Combine(dir, "s" + set.Suffix);
                project.SaveToFile(file);
                set.SaveToFile(setFile);
                Assert.Equal(".tcfilterproj", Path.GetExtension(file));
                using (var loaded = new FilterDesignerProject())
                {
                    loaded.SetFromFile(file);
                    var loadedSet = loaded.SubMember.OfType<FilterDesignerPlot>().Single().SubMember.OfType<FilterDesignerFilterSet>().Single();
                    Assert.Equal(5, loadedSet.Order);
                    Assert.Equal(designed, loadedSet.TotalBiquad_Float);
                    // Loading a file adds no undo steps.
                    Assert.Equal(0, UndoRedoManager.Instance[loaded.Namespace].UndoCount);
                }
                // A set file can be loaded on its own, without a project.
                var alone = (FilterDesignerFilterSet)MeasurementMemberLoader.ReadMember(setFile, typeof(FilterDesignerFilterSet), typeof(FilterDesignerFilterSet).Assembly);
                Assert.Equal(FilterName.Chebyshev, alone.FilterName);
                Assert.Equal(1000, alone.SampleRate);
                Assert.Equal(designed, alone.TotalBiquad_Float);
            }
        }

        [Fact]
        public void RedoSetsTheValueTheSetterLimitedTo()
        {
            using (var project = new FilterDesignerProject())
            {
                var plot = new FilterDesignerPlot();
                var set = new FilterDesignerFilterSet();
                project.AddMember(plot);
                plot.AddMember(set);
                set.SampleRate = 1000;
                set.Order = 25;
                set.CutOff = 700;
                set.PassBandRipple = -1;
                // Order 25 is clamped to 20, cut-off 700 to 499.9 below the 500 Hz Nyquist, and
                // ripple -1 to 0.1.
                Assert.Equal(new[] { 20, 499.9, 0.1 }, new[] { set.Order, set.CutOff, set.PassBandRipple });
                project.Undo(3);
                // Undo and redo replay the values as limited, not the values that were asked for.
                project.Redo(3);
                Assert.Equal(new[] { 20, 499.9, 0.1 }, new[] { set.Order, set.CutOff, set.PassBandRipple });

                set.SampleRate = -5;
                // The sample rate never falls below 0.1.
                Assert.Equal(0.1, set.SampleRate);
                project.Undo(1);
                project.Redo(1);
                Assert.Equal(0.1, set.SampleRate);
            }
        }

        [Fact]
        public void EditorDocksAPlotTabWithGainAndPhaseGraphsAndCursors()
        {
            Tests.UiThread.Run(() =>
            {
                using (var project = new FilterDesignerProject())
                using (var window = new Form { ClientSize = new System.Drawing.Size(800, 600) })
                {
                    var plot = new FilterDesignerPlot();
                    project.AddMember(plot);
                    // A second-order band pass at 100 Hz and 1 kHz with a band width of 100 Hz.
                    FilterDesignerFilterSet set = FilterDesignVerb.Design(new[] { "Butterworth", "BandPass", "2", "100", "1000", "100" });
                    set.CursorVisibility = ECursorVisibility.All;
                    plot.AddMember(set);
                    var editor = new FilterDesignerEditorControl(project) { Dock = DockStyle.Fill };
                    window.Controls.Add(editor);
                    window.Show();
                    Application.DoEvents();

                    // The editor makes one tab per plot.
                    TabControl tabs = editor.Controls.OfType<TabControl>().Single();
                    Assert.Equal("Filter Plot", tabs.TabPages.Cast<TabPage>().Single().Text);
                    // Two charts, for gain and phase, each with one graph of all the set's points.
                    var charts = Descendants(tabs).OfType<ChartControl>().ToList();
                    Assert.Equal(2, charts.Count);
                    Assert.All(charts, c => Assert.Equal(set.Values.Count, c.Charts[0].Graphs.Single().Count));
                    // The half-power line, the two band edges and the ripple line.
                    Assert.Equal(new[] { 0, 4 }, charts.Select(c => c.Charts[0].Cursors.Count).OrderBy(n => n));

                    // The tab text follows the plot title.
                    plot.Title = "Band pass";
                    Assert.Equal("Band pass", tabs.TabPages[0].Text);
                    // Saving writes the layout, which names the plot by its Guid.
                    project.SaveToString();
                    Assert.Contains(plot.Guid.ToString(), project.LayoutString);
                    project.RemoveMember(plot);
                    // Removing the plot also removes its tab.
                    Assert.Empty(tabs.TabPages);
                }
            });
        }

        /// <summary>
        /// Every control under c, each parent before its children, at any depth.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control c) =>
            c.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }
}
