using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// A scope project with a YT chart of all symbols and an XY chart of the
    /// first two, recorded through the Scope Server stand-in (<see cref="ApiHost"/>), shown in a
    /// <see cref="ScopeProjectPanel"/> in a window: prints the tabs and the pixels each chart
    /// draws, shows the XY chart, changes the chart colour, saves the project (the panel writes its
    /// layout into it) and shows the loaded project in a second panel with the same tabs.
    /// </summary>
    public class ScopePanelVerb : IVerb
    {
        public string Name => "scopepanel";
        public string Usage => "<net id> <symbol:TYPE=v1,v2,...>... <out dir>  (scope project panel: chart tabs, colours, layout saved and restored)";

        public int Run(string[] args)
        {
            var channels = args.Skip(1).Where(a => a.Contains(":")).ToList();
            string dir = args.Last();
            Directory.CreateDirectory(dir);
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            using (var form = new Form { Width = 800, Height = 500, Text = "scopepanel" })
            {
                var project = host.Project;
                // The user setting for XY charts, within the scope client's maximum (100000 points).
                var panel = ShowAndRecord(host, form, new XYChart { MaxResolution = 100000 }, 2, channels);
                project.StopRecord();
                Ui.Pump(1000);
                Print("recorded", panel);

                EventHandler<ActiveScopeMemberChangedEventArgs> active = (s, e) => Console.WriteLine("active: " + e.ScopeMember.Name);
                panel.ActiveScopeMemberChanged += active;
                All(panel).OfType<TabControl>().First().SelectedIndex = 0;
                panel.ActiveScopeMemberChanged -= active;
                panel.ChartBackColor = System.Drawing.Color.LightYellow;
                Ui.Pump(500);
                Print("first tab chosen, chart colour " + panel.ChartBackColor.Name, panel, dir);

                string file = Path.Combine(dir, "panel.tcscopex");
                project.SaveToFile(file);
                Console.WriteLine("layout saved: " + project.Layout);
                form.Controls.Remove(panel);
                panel.Dispose();

                var loaded = ScopeProject.LoadScopeProject(file);
                var again = new ScopeProjectPanel(loaded, GraphicLibrary.GDI) { Dock = DockStyle.Fill };
                form.Controls.Add(again);
                Ui.Pump(500);
                Print("loaded", again);
                form.Controls.Remove(again);
                again.Dispose();
                loaded.Dispose();
            }
            return 0;
        }

        /// <summary>The panel's tabs (the selected one marked) and what each chart panel draws.</summary>
        public static List<string> Tabs(Control panel)
        {
            var tabs = All(panel).OfType<TabControl>().First();
            return tabs.TabPages.Cast<TabPage>().Select(p => (p == tabs.SelectedTab ? "*" : "") + p.Text).ToList();
        }

        private static void Print(string step, ScopeProjectPanel panel, string dir = null)
        {
            Console.WriteLine(step + ": tabs " + string.Join(", ", Tabs(panel)));
            foreach (ChartPanel chart in All(panel).OfType<ChartPanel>())
                using (var bitmap = chart.ChartControl.DrawToBitmap())
                {
                    if (dir != null)
                        bitmap.Save(Path.Combine(dir, chart.ModelChart.ChartType + ".png"));
                    Console.WriteLine("  " + chart.ModelChart.Name + ": " + chart.ChartControl.GetType().Name + ", back colour " + chart.BackColor.Name + ", "
                        + ChartControlsVerb.Drawn(bitmap) + " pixels drawn");
                }
        }

        public static IEnumerable<Control> All(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// Adds the chart to the host's project with the first <paramref name="symbols"/> acquisitions of
        /// its data pool, shows the project in a panel in the form, records behind the licence check
        /// once the record holds data and writes the channels' values one step each 200 ms.
        /// </summary>
        internal static ScopeProjectPanel ShowAndRecord(ApiHost host, Form form, Chart added, int symbols, IList<string> channels)
        {
            var project = host.Project;
            project.AddMember(added);
            var group = added.SubMember.OfType<AxisGroup>().FirstOrDefault();
            if (group == null) { group = new AxisGroup(); added.AddMember(group); }
            group.Copy(project.DataPool.SubMember.Take(symbols).Cast<object>().ToList());
            foreach (Chart chart in project.SubMember.OfType<Chart>())
                chart.Validate();

            var panel = new ScopeProjectPanel(project, GraphicLibrary.GDI) { Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            form.Show();
            ApiSteps.StartRecordBehindCheck(project);
            Ui.Pump(20000, () => project.ScopeState == TwinCAT.Measurement.Scope.API.ScopeViewState.Record && project.EndRecordTime > project.StartRecordTime);
            project.StartAllCharts(false);
            var values = channels.Select(c => Tuple.Create(c.Split(':')[0], c.Split('=')[1].Split(',').Select(double.Parse).ToArray())).ToList();
            for (int i = 0; i < values.Max(v => v.Item2.Length); i++)
            {
                foreach (var v in values.Where(v => i < v.Item2.Length))
                    host.Write(v.Item1, v.Item2[i]);
                Ui.Pump(200);
            }
            return panel;
        }
    }
}
