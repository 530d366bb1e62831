using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// A scope project in the project panel: a tab per chart with its presenter, the chart
    /// colour handed to the charts, the layout written into the saved project and restored by a
    /// panel on the loaded one.
    /// </summary>
    [Collection("Scope client")]
    public class ScopeProjectPanelTests
    {
        [Fact]
        public void ChartsGetTabsAndTheSavedLayoutComesBack()
        {
            UiThread.Run(() =>
            {
                // A unique temp name keeps runs from sharing a file. It is deleted only after the
                // loaded project and its panel are disposed.
                string file = Path.Combine(Path.GetTempPath(), "panel-" + Guid.NewGuid().ToString("N") + ".tcscopex");
                using (var host = new ApiHost("10.1.1.9.1.1", new[] { "MAIN.fA:REAL64", "MAIN.fB:REAL64" }))
                using (var form = new Form { Width = 600, Height = 400 })
                {
                    var xy = new XYChart();
                    host.Project.AddMember(xy);
                    foreach (Chart chart in host.Project.SubMember.OfType<Chart>())
                        chart.Validate();
                    var panel = new ScopeProjectPanel(host.Project, GraphicLibrary.GDI) { Dock = DockStyle.Fill };
                    form.Controls.Add(panel);
                    form.Show();
                    Application.DoEvents();
                    // The asterisk marks the selected tab: the XY chart, added last, is selected
                    // when the panel opens.
                    Assert.Equal(new[] { "YT Chart", "*XY Chart" }, ScopePanelVerb.Tabs(panel));
                    Assert.Equal(new[] { "ChartPresenter_YT", "ChartPresenter_XY" }, ScopePanelVerb.All(panel).OfType<ChartPanel>().Select(p => p.ChartControl.GetType().Name));

                    string active = null;
                    // The handler is attached before the tab change so that it records the member
                    // the change makes active.
                    panel.ActiveScopeMemberChanged += (s, e) => active = e.ScopeMember.Name;
                    ScopePanelVerb.All(panel).OfType<TabControl>().First().SelectedIndex = 0;
                    Assert.Equal("YT Chart", active);
                    panel.ChartBackColor = System.Drawing.Color.LightYellow;
                    Assert.All(ScopePanelVerb.All(panel).OfType<ChartPanel>(), p => Assert.Equal(System.Drawing.Color.LightYellow, p.BackColor));

                    // The project is saved after the first tab is selected. The loaded panel then
                    // selects the YT chart, so the selection is part of the saved layout.
                    host.Project.SaveToFile(file);
                    // The panel is removed from the form before it is disposed, and the form is
                    // reused for the loaded panel.
                    form.Controls.Remove(panel);
                    panel.Dispose();
                    using (var loaded = ScopeProject.LoadScopeProject(file))
                    using (var again = new ScopeProjectPanel(loaded, GraphicLibrary.GDI))
                    {
                        form.Controls.Add(again);
                        Application.DoEvents();
                        Assert.Equal(new[] { "*YT Chart", "XY Chart" }, ScopePanelVerb.Tabs(again));
                        form.Controls.Remove(again);
                    }
                }
                File.Delete(file);
            });
        }
    }
}
