using System;
using System.Globalization;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace Examples.Scope
{
    /// <summary>
    /// Builds the 3D data model of columns 1..3 of a CSV over its time column (time in s)
    /// and prints its extent, with the 3D chart container that a renderer would fill.
    /// </summary>
    public class Chart3DVerb : IVerb
    {
        public string Name => "chart3d";
        public string Usage => "<input.csv>  (header: time;x;y;z)";

        public int Run(string[] args)
        {
            string[] names;
            // Names 1 to 3 and columns 1 to 3 are used, so the CSV needs at least four columns or
            // an IndexOutOfRangeException follows.
            double[][] columns = ChartHost.ReadColumns(args[0], out names);
            // Built with no chart factory; only its title is used here.
            using (var container = new ChartControl(null) { Title = names[1] + "/" + names[2] + "/" + names[3], ShowTitle = true })
            using (I3DGraph graph = Graph3DConstructor.CreateGraph(TypeCode.Double, TypeCode.Double, TypeCode.Double))
            {
                for (int i = 0; i < columns[0].Length; i++)
                    graph.Add(columns[1][i], columns[2][i], columns[3][i], (long)(columns[0][i] * 1e7));
                Console.WriteLine(container.Title + ": " + graph.Count + " points, time " + graph.StartTime + " .. " + graph.EndTime);
                Console.WriteLine("x " + Range(graph.XExtreme) + ", y " + Range(graph.YExtreme) + ", z " + Range(graph.ZExtreme));
                object x, y, z;
                long time;
                // Reads back the last sample added.
                graph.GetValue(graph.Count - 1, out x, out y, out z, out time);
                Console.WriteLine("last: " + x + ", " + y + ", " + z + " at " + time);
            }
            return 0;
        }

        private static string Range(TwinCAT.Scope2.Charting.ChartingBase.ValueRange range)
        {
            // Invariant culture, so the range prints with a decimal point on any locale.
            return range.Min.ExplicitDouble.ToString(CultureInfo.InvariantCulture) + " .. " + range.Max.ExplicitDouble.ToString(CultureInfo.InvariantCulture);
        }
    }
}
