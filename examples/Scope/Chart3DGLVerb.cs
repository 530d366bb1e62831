using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using SharpGL;
using TwinCAT.Measurement.Charting.Open_GL;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace Examples.Scope
{
    /// <summary>
    /// The 3D chart of a CSV (time;x;y;z) on the OpenGL canvas (021, over the SharpGL
    /// stand-in) in the chart control of the charting base: three axes, one graph and a marker at
    /// a time; renders a frame and prints the axis ranges and labels with their window positions,
    /// the points of the series, the marker's position and the point picked at a window pixel.
    /// </summary>
    public class Chart3DGLVerb : IVerb
    {
        public string Name => "gl3d";
        public string Usage => "<input.csv> <marker time s> <pick x> <pick y> [SeriesType]  (time;x;y;z; window pixels from the top left)";

        public int Run(string[] args)
        {
            string[] names;
            double[][] columns = ChartHost.ReadColumns(args[0], out names);
            using (var window = new Form { ClientSize = new Size(600, 500) })
            using (var control = new TwinCAT.Scope2.Charting.ChartingBase.Chart3D.ChartControl(new OpenGLChartFactory()) { Dock = DockStyle.Fill })
            {
                window.Controls.Add(control);
                window.Show();
                I3DCanvas canvas = control.AddChart();
                // Column 0 is time, so the three axes take their titles from columns 1 to 3.
                I3DAxis[] axes = { canvas.CreateAxis(1), canvas.CreateAxis(2), canvas.CreateAxis(3) };
                for (int a = 0; a < 3; a++)
                    axes[a].Title = names[a + 1];
                I3DGraph graph = Graph3DConstructor.CreateGraph(TypeCode.Double, TypeCode.Double, TypeCode.Double);
                // The optional fifth argument must match a SeriesTypes name exactly, since the
                // match is case-sensitive; otherwise the series type is Line.
                graph.SeriesType = args.Length > 4 ? (SeriesTypes)Enum.Parse(typeof(SeriesTypes), args[4]) : SeriesTypes.Line;
                for (int i = 0; i < columns[0].Length; i++)
                    graph.Add(columns[1][i], columns[2][i], columns[3][i], Ticks(columns[0][i]));
                canvas.AddGraph(graph, axes[0], axes[1], axes[2]);
                // The marker refers to a sample by its time in ticks, not by its position in the
                // list.
                var marker = new ReferenceMarker { ReferencedIndex = Ticks(double.Parse(args[1], CultureInfo.InvariantCulture)) };
                canvas.AddMarker(marker);

                var chart = (OpenGLChart)canvas;
                // Single throws unless the chart holds exactly one OpenGLControl.
                OpenGL gl = chart.Controls.OfType<OpenGLControl>().Single().OpenGL;
                // Pending window messages are processed before the frame is rendered and its drawn
                // texts and vertices are read.
                Application.DoEvents();
                chart.Render();
                for (int a = 0; a < 3; a++)
                    Console.WriteLine("axis " + "XYZ"[a] + ": " + axes[a].DisplayRange.Min.ExplicitDouble + " .. " + axes[a].DisplayRange.Max.ExplicitDouble);
                // Each label is shown with the window position it was drawn at.
                Console.WriteLine("labels: " + string.Join(", ", gl.DrawnTexts.Select(t => t.Value + " at " + t.Key.X + "," + t.Key.Y)));
                Console.WriteLine(graph.SeriesType + " series " + graph.Series.GetType().Name + ", " + graph.Count + " points");
                Point3DF marked = graph.GetSingleTransformedPoint(marker.ReferencedIndex);
                // Counts as drawn only if some vertex matches the transformed point exactly in all
                // three coordinates.
                Console.WriteLine("marker at " + Format(marked) + (gl.DrawnVertices.Any(v => v[0] == marked.X && v[1] == marked.Y && v[2] == marked.Z) ? ", drawn" : ", not drawn"));
                I3DGraph picked;
                int index;
                // The pixel is measured from the window's top left. The two numbers are parsed
                // with the current culture.
                if (chart.PickPoint(new Point(int.Parse(args[2]), int.Parse(args[3])), out picked, out index))
                {
                    object x, y, z;
                    long time;
                    picked.GetValue(index, out x, out y, out z, out time);
                    // Ticks back to seconds: 15000000 gives 1.5 s.
                    Console.WriteLine("picked sample " + index + ": " + x + ", " + y + ", " + z + " at " + time / 1e7 + " s");
                }
                else
                    Console.WriteLine("picked nothing");
            }
            return 0;
        }

        private static long Ticks(double seconds)
        {
            // Rounded to the nearest 100 ns tick: 0.12345678 s gives 1234568 ticks.
            return (long)Math.Round(seconds * 1e7);
        }

        private static string Format(Point3DF point)
        {
            // Invariant culture, so decimals always use a point whatever the machine's locale.
            return point.X.ToString(CultureInfo.InvariantCulture) + ", " + point.Y.ToString(CultureInfo.InvariantCulture) + ", " + point.Z.ToString(CultureInfo.InvariantCulture);
        }
    }
}
