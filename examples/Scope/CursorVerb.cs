using System;
using System.Drawing;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace Examples.Scope
{
    /// <summary>
    /// Plots column 1 of a CSV over its time column, reads out a vertical cursor at a
    /// fraction of the X range and a cursor point at the first sample, hit-tests the graph at a
    /// window pixel, then zooms by dragging the mouse over the plot and pans back, printing the axis ranges after each.
    /// </summary>
    public class CursorVerb : IVerb
    {
        public string Name => "cursor";
        public string Usage => "<input.csv> <cursor fraction 0..1> <hit x> <hit y> <drag x1> <y1> <x2> <y2>  (window pixels)";

        public int Run(string[] args)
        {
            string[] names;
            double[][] columns = ChartHost.ReadColumns(args[0], out names);
            using (var host = new ChartHost())
            {
                var graph = host.AddGraph(columns[0], columns[1], SeriesTypes.Line, Color.Blue);
                // Parsed with the invariant culture so "0.5" reads the same under any locale. Per
                // the usage it is a fraction 0..1 of the X range.
                var cursor = new Cursor(CursorDirection.Vertical) { Position = float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) };
                host.Chart.AddCursor(cursor);
                var point = new CursorPoint(host.XAxis, host.YAxis) { XPosition = columns[0][0], YPosition = columns[1][0], Color = Color.Red };
                host.Chart.AddCursor(point);
                host.Refresh();
                Rectangle plot = host.Chart.Canvas.CanvasRect;
                // CanvasRect is relative to the canvas. Offsetting it by the canvas location gives
                // window pixels, the same frame as the hit and drag arguments.
                plot.Offset(host.Chart.Canvas.Location);
                Console.WriteLine("plot area in the window: " + plot);
                Console.WriteLine("cursor " + cursor.Position + ": x = " + string.Join(", ", cursor.CursorValues));
                Console.WriteLine("cursor point at " + point.RelativeX + ", " + point.RelativeY + " of the canvas, drawn " + point.CursorPoints.Count + " time(s)");

                Point hit = new Point(int.Parse(args[2]), int.Parse(args[3]));
                Point from = new Point(int.Parse(args[4]), int.Parse(args[5]));
                Point to = new Point(int.Parse(args[6]), int.Parse(args[7]));
                // HitPoint works in canvas coordinates, so the canvas Left/Top is subtracted from
                // the window pixel first.
                Point onCanvas = new Point(hit.X - host.Chart.Canvas.Left, hit.Y - host.Chart.Canvas.Top);
                // The point goes by ref and may come back changed. A negative index means no
                // sample was hit.
                int index = graph.HitPoint(ref onCanvas, true);
                Console.WriteLine("hit at " + hit + ": " + (index < 0 ? "none" : "sample " + index + Environment.NewLine + graph.PositionToValueString(index).TrimEnd()));

                host.Chart.AutoZoom = true;
                host.Chart.AutoPanning = true;
                host.Chart.Canvas.DefaultMouseMode = MouseMode.Zoom;
                // The drag from -> to zooms. The reverse drag below, to -> from, pans back the
                // other way.
                host.Chart.Canvas.SimulateMouseMove(from, to);
                host.Refresh();
                PrintRanges("zoom", host);
                host.Chart.Canvas.DefaultMouseMode = MouseMode.Panning;
                host.Chart.Canvas.SimulateMouseMove(to, from);
                host.Refresh();
                PrintRanges("pan", host);
            }
            return 0;
        }

        private static void PrintRanges(string step, ChartHost host)
        {
            Console.WriteLine(step + ": x " + host.XAxis.DisplayRange.Min.ExplicitDouble + " .. " + host.XAxis.DisplayRange.Max.ExplicitDouble
                + ", y " + host.YAxis.DisplayRange.Min.ExplicitDouble + " .. " + host.YAxis.DisplayRange.Max.ExplicitDouble);
        }
    }
}
