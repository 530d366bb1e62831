using System.Linq;
using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.LayerControl;
using TwinCAT.Scope2.Tools;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The layer control: a layer of a YT chart through the project layer control, under
    /// the layer licence that the licence stand-in refuses.
    /// </summary>
    public class LayerControlTests
    {
        [Fact]
        public void WithoutLayerLicenceOneLayerIsAddedAndFollowsItsStart()
        {
            var project = new ScopeProject();
            project.AddMember(new DataPool());
            var chart = new YTChart { Name = "Chart" };
            project.AddMember(chart);
            chart.AddMember(new AxisGroup());
            // The chart's absolute position becomes the start of a layer added to it. The same
            // number is formatted below with DateToDMYHMSF.
            chart.PositionAbsolute = 133444512000000000;
            using (var control = new ProjectLayerControlVM(project))
            {
                var layers = control.MultiLayerVM;
                Assert.Same(chart, layers.SelectedChart);
                // With licence state None, adding stays possible only until one layer exists.
                Assert.Equal(LayerLicenseState.None, layers.LayerControlLicenseState);
                Assert.True(layers.CanAddLayer);

                layers.AddLayer.Execute(null);
                var layer = layers.Layers.OfType<ChartLayerSettingsVM>().Single();
                Assert.False(layers.CanAddLayer);
                Assert.StartsWith("Start: " + TimeNDateConversions.DateToDMYHMSF(133444512000000000) + ",", layer.LayerShortInformation);
                var data = layer.UsedSubSettings.OfType<LayerDataVM>().Single();
                // The chart entries are present among the start-point choices but hidden. Only
                // these three are offered.
                Assert.Equal(new[] { "Custom", "Time offset", "Duration" }, data.StartPointSelectionElements.Where(x => x.IsVisible).Select(x => x.ToString()));
                Assert.Contains(data.StartPointSelectionElements, x => x is LayerChartTreeItem && !x.IsVisible);

                // Moving the collector's anchor timestamp moves the layer's start. The short
                // information follows it, here 50000000 past the chart's position.
                layer.ChartLayer.FirstOrDefault<RepeatDataCollector>().AnchorTimestamp = 133444512050000000;
                Assert.StartsWith("Start: " + TimeNDateConversions.DateToDMYHMSF(133444512050000000) + ",", layer.LayerShortInformation);

                layer.RemoveLayer.Execute(null);
                // After removal the list keeps one entry that is not a chart layer, and the chart
                // has no layers left.
                Assert.Single(layers.Layers);
                Assert.True(layers.CanAddLayer);
                Assert.Empty(chart.GetChartLayers());
            }
        }
    }
}
