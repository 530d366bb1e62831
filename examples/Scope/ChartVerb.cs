using System;
using System.Drawing;
using System.Linq;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace Examples.Scope
{
    /// <summary>
    /// Renders the value columns of a CSV over its time column as a Y(t) chart, one graph
    /// per column with the series type (and fill mode) named for it, or with "xy" column 2 over
    /// column 1, and saves it as a PNG.
    /// </summary>
    public class ChartVerb : IVerb
    {
        public string Name => "chart";
        public string Usage => "<input.csv> <out.png> <SeriesType[:GraphFillMode]>... | xy  (e.g. Line:FromVerticalZero Stair MarksOnly Bar)";

        private static readonly Color[] Colors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple };

        public int Run(string[] args)
        {
            string[] names;
            double[][] columns = ChartHost.ReadColumns(args[0], out names);
            using (var host = new ChartHost())
            {
                // "xy" plots column 2 over column 1 and leaves the time column out, so the CSV
                // needs at least three columns.
                if (args.Length > 2 && args[2] == "xy")
                {
                    host.AddGraph(columns[1], columns[2], SeriesTypes.Line, Colors[0]).Marks = true;
                    host.XAxis.TitleLabel.Text = names[1];
                }
                else
                {
                    for (int c = 1; c < columns.Length; c++)
                    {
                        // Value column c takes its type from args[c + 1], so column 1 pairs with
                        // args[2]. Columns with no argument are drawn as Line. The form is "Type"
                        // or "Type:FillMode".
                        string[] kind = (args.Length > c + 1 ? args[c + 1] : "Line").Split(':');
                        // Enum.Parse is case-sensitive and throws on an unknown name. Colours
                        // repeat every five graphs, so column 6 is blue again.
                        var graph = host.AddGraph(columns[0], columns[c], (SeriesTypes)Enum.Parse(typeof(SeriesTypes), kind[0]), Colors[(c - 1) % Colors.Length]);
                        if (kind.Length > 1)
                            graph.FillMode = (GraphFillMode)Enum.Parse(typeof(GraphFillMode), kind[1]);
                    }
                    host.XAxis.TitleLabel.Text = names[0];
                }
                host.XAxis.TitleLabel.Enabled = true;
                host.SavePng(args[1]);
                Console.WriteLine(args[1]);
                Console.WriteLine("x: " + host.XAxis.DisplayRange.Min.ExplicitDouble + " .. " + host.XAxis.DisplayRange.Max.ExplicitDouble);
                Console.WriteLine("y: " + host.YAxis.DisplayRange.Min.ExplicitDouble + " .. " + host.YAxis.DisplayRange.Max.ExplicitDouble);
                foreach (IGraph graph in host.Chart.Graphs)
                    Console.WriteLine(graph.SeriesType + " " + graph.Count + " points");
            }
            return 0;
        }
    }
}
