using System;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.LayerControl;

namespace Examples.Scope
{
    /// <summary>
    /// The layer control: the project layer control of a project with a YT
    /// chart, as the tool window shows it: the chart's licence for layers (the licence stand-in
    /// refuses, so one layer may be added), the chart row, a layer added with its start point and
    /// duration, its data and style settings, its start moved, then the layer removed.
    /// </summary>
    public class LayersVerb : IVerb
    {
        public string Name => "layers";
        public string Usage => "<start (file time)> <new start (file time)>  (layer control of a YT chart: add a layer, move its start, remove it)";

        public int Run(string[] args)
        {
            var project = new ScopeProject { Name = "Layers" };
            project.AddMember(new DataPool());
            var chart = new YTChart { Name = "Chart" };
            project.AddMember(chart);
            chart.AddMember(new AxisGroup());
            chart.PositionAbsolute = long.Parse(args[0]);
            using (var control = new ProjectLayerControlVM(project))
            {
                MultiLayerVM layers = control.MultiLayerVM;
                Console.WriteLine("charts: " + string.Join(", ", control.Charts.Select(c => c.Name)) + "; selected " + layers.SelectedChart.Name);
                Print("shown", layers);
                layers.AddLayer.Execute(null);
                Print("layer added", layers);
                var layer = layers.Layers.OfType<ChartLayerSettingsVM>().Single();
                foreach (object setting in layer.UsedSubSettings)
                    Console.WriteLine("  setting " + setting.GetType().Name + (setting is DataVM data
                        ? ": start points " + string.Join(", ", data.StartPointSelectionElements.Select(x => x + (x.IsVisible ? "" : " (hidden)"))) : ""));
                layer.ChartLayer.FirstOrDefault<RepeatDataCollector>().AnchorTimestamp = long.Parse(args[1]);
                Print("start moved", layers);
                layer.RemoveLayer.Execute(null);
                Print("layer removed", layers);
            }
            return 0;
        }

        private static void Print(string step, MultiLayerVM layers)
        {
            Console.WriteLine(step + ": layer licence " + layers.LayerControlLicenseState + ", can add a layer: " + layers.CanAddLayer);
            foreach (SingleLayerVM row in layers.Layers)
                Console.WriteLine("  " + row.GetType().Name + " " + row.RelatedMember.Name + ": " + row.LayerShortInformation);
        }
    }
}
