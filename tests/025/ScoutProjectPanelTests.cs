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
    /// A Data Scout project in its panel (job 4): a tab per track editor holding the editor's
    /// chart, a tab added with an editor and closed, with its view model and chart disposed, when it is removed.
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
                    Assert.Equal(new[] { "Editor A", "*Added" }, ScopePanelVerb.Tabs(panel));
                    var editors = ScopePanelVerb.All(panel).OfType<TrackEditorControl>().ToList();
                    Assert.Equal(new[] { "Editor A", "Added" }, editors.Select(e => e.Project.Name));
                    Assert.All(editors, e => Assert.Single(e.EditorVM.ChartControl.Charts));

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
    }
}
