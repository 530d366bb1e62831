using System;
using System.Drawing;
using System.Drawing.Imaging;
using TwinCAT.Scope2.Charting.ChartingBase;
using DxChartFactory = TwinCAT.Scope2.Charting.ChartControlLib_DX.ChartFactory;

namespace Examples.Scope
{
    /// <summary>
    /// The chart of a CSV on the Direct3D canvas (026, over the Managed DirectX stand-in):
    /// one graph per value column with the series type named for it, grids, a vertical cursor and
    /// a cursor point; hit-tests a window pixel with snapping, zooms by a mouse drag and saves the
    /// canvas's back buffer (ToBitmap) as a BMP. The stand-in draws no primitives, so the picture
    /// holds the background that the canvas clears it to.
    /// </summary>
    public class DxChartVerb : IVerb
    {
        public string Name => "dxchart";
        public string Usage => "<input.csv> <out.bmp> <hit x> <hit y> <drag x1> <y1> <x2> <y2> <SeriesType>...  (window pixels; e.g. Line Stair MarksOnly Bar)";

        public int Run(string[] args)
        {
            string[] names;
            double[][] columns = ChartHost.ReadColumns(args[0], out names);
            using (var host = new ChartHost(600, 399, DxChartFactory.Instance))
            {
                // Mono does not tell the canvas that its window was shown, so its device keeps the
                // size that it had before; a resize of the shown window resets it to the canvas.
                host.Window.ClientSize = new Size(600, 400);
                Console.WriteLine("canvas: " + host.Chart.Canvas.GetType().Name);
                for (int c = 1; c < columns.Length; c++)
                {
                    var type = (SeriesTypes)Enum.Parse(typeof(SeriesTypes), args.Length > c + 7 ? args[c + 7] : "Line");
                    host.AddGraph(columns[0], columns[c], type, Color.Blue).Marks = true;
                }
                var cursor = new Cursor(CursorDirection.Vertical) { Position = 0.5f };
                host.Chart.AddCursor(cursor);
                var point = new CursorPoint(host.XAxis, host.YAxis) { XPosition = columns[0][0], YPosition = columns[1][0] };
                host.Chart.AddCursor(point);
                host.Refresh();
                Rectangle plot = host.Chart.Canvas.CanvasRect;
                plot.Offset(host.Chart.Canvas.Location);
                Console.WriteLine("plot area in the window: " + plot);
                Console.WriteLine("grids: x " + (host.XAxis.Grid != null) + ", y " + (host.YAxis.Grid != null));
                Console.WriteLine("cursor " + cursor.Position + ": x = " + string.Join(", ", cursor.CursorValues));

                var hit = new Point(int.Parse(args[2]) - host.Chart.Canvas.Left, int.Parse(args[3]) - host.Chart.Canvas.Top);
                foreach (IGraph graph in host.Chart.Graphs)
                {
                    Point snapped = hit;
                    int index = graph.HitPoint(ref snapped, true);
                    Console.WriteLine(graph.SeriesType + " " + graph.Count + " points; hit: " + (index < 0 ? "none"
                        : "sample " + index + ", snapped to " + new Point(snapped.X + host.Chart.Canvas.Left, snapped.Y + host.Chart.Canvas.Top)
                        + Environment.NewLine + graph.PositionToValueString(index).TrimEnd()));
                }

                host.Chart.AutoZoom = true;
                host.Chart.Canvas.DefaultMouseMode = MouseMode.Zoom;
                host.Chart.Canvas.SimulateMouseMove(new Point(int.Parse(args[4]), int.Parse(args[5])), new Point(int.Parse(args[6]), int.Parse(args[7])));
                host.Refresh();
                Console.WriteLine("zoom: x " + host.XAxis.DisplayRange.Min.ExplicitDouble + " .. " + host.XAxis.DisplayRange.Max.ExplicitDouble
                    + ", y " + host.YAxis.DisplayRange.Min.ExplicitDouble + " .. " + host.YAxis.DisplayRange.Max.ExplicitDouble);

                using (Bitmap picture = host.Chart.Canvas.ToBitmap())
                {
                    picture.Save(args[1], ImageFormat.Bmp);
                    Console.WriteLine(args[1] + ": " + picture.Width + " x " + picture.Height + ", centre " + picture.GetPixel(picture.Width / 2, picture.Height / 2));
                }
            }
            return 0;
        }
    }
}

