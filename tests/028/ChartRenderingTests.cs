using System;
using System.Drawing;
using System.Linq;
using Examples.Scope;
using TwinCAT.Scope2.Charting.ChartingBase;
using Xunit;

namespace Tests.Charting
{
    /// <summary>
    /// Charts hosted in a window under Xvfb, drawn by the GDI canvas.
    /// </summary>
    [Collection("Windows")]
    public class ChartRenderingTests
    {
        private static readonly double[] Time = Enumerable.Range(0, 41).Select(i => i * 0.25).ToArray();
        private static readonly double[] Sine = Time.Select(Math.Sin).ToArray();

        private static int CountPixels(Bitmap bitmap, Func<Color, bool> match)
        {
            int count = 0;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (match(bitmap.GetPixel(x, y)))
                        count++;
            return count;
        }

        [Fact]
        public void YtChartScalesItsAxesAndPaintsLinesFillsAndBars()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    var line = host.AddGraph(Time, Sine, SeriesTypes.Line, Color.Blue);
                    line.FillMode = GraphFillMode.FromVerticalZero;
                    host.AddGraph(Time, Time.Select(t => -0.5).ToArray(), SeriesTypes.Bar, Color.Lime);
                    using (Bitmap picture = host.Render())
                    {
                        Assert.Equal(0.0, host.XAxis.DisplayRange.Min.ExplicitDouble);
                        Assert.True(host.XAxis.DisplayRange.Max.ExplicitDouble >= 10);
                        Assert.Equal(-1.0, host.YAxis.DisplayRange.Min.ExplicitDouble);
                        Assert.Equal(1.0, host.YAxis.DisplayRange.Max.ExplicitDouble);
                        Assert.True(CountPixels(picture, c => c.B == 255 && c.R == 0 && c.G == 0) > 100, "line");
                        Assert.True(CountPixels(picture, c => c.B == 255 && c.R > 100 && c.R < 255) > 2000, "fill");
                        Assert.True(CountPixels(picture, c => c.G == 255 && c.R == 0 && c.B == 0) > 2000, "bars");
                    }
                }
            });
        }

        [Fact]
        public void GraphEditsReachTheScaleOfTheAxes()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    var graph = host.AddGraph(Time, Sine, SeriesTypes.Stair, Color.Red);
                    graph.Insert(-5.0, 3.0);
                    graph.Add(20.0, -3.0);
                    host.Refresh();
                    Assert.Equal(43, graph.Count);
                    Assert.True(host.XAxis.DisplayRange.Min.ExplicitDouble <= -5 && host.XAxis.DisplayRange.Max.ExplicitDouble >= 20);
                    Assert.True(host.YAxis.DisplayRange.Max.ExplicitDouble >= 3);
                    graph.RemoveBeginRange(1);
                    graph.RemoveEndRange(1);
                    Assert.Equal(41, graph.Count);
                }
            });
        }

        [Fact]
        public void TheFirstPointOfAGraphCanBeChanged()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    var graph = host.AddGraph(Time, Sine, SeriesTypes.Line, Color.Blue);
                    graph.Change(0, 0.0, 4.0);
                    host.Refresh();
                    Assert.Equal(4.0, graph.YValues[0]);
                    Assert.True(host.YAxis.DisplayRange.Max.ExplicitDouble >= 4);
                }
            });
        }

        [Fact]
        public void ClearingTheXAxesKeepsTheYAxesWorking()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    host.Chart.XAxes.Clear();
                    host.Chart.XAxes.Add(new Axis(System.Windows.Forms.Orientation.Horizontal) { Autoscale = true });
                    host.AddGraph(Time, Sine, SeriesTypes.Line, Color.Blue);
                    using (host.Render())
                    {
                        Assert.NotNull(host.YAxis.Grid);
                        Assert.Equal(-1.0, host.YAxis.DisplayRange.Min.ExplicitDouble);
                        Assert.True(host.XAxis.DisplayRange.Max.ExplicitDouble >= 10);
                    }
                }
            });
        }

        [Fact]
        public void XyChartPlotsOneColumnOverTheOther()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    host.AddGraph(Time.Select(Math.Cos).ToArray(), Sine, SeriesTypes.MarksOnly, Color.Blue);
                    using (host.Render())
                    {
                        Assert.True(host.XAxis.DisplayRange.Min.ExplicitDouble <= -0.99 && host.XAxis.DisplayRange.Max.ExplicitDouble >= 1);
                        Assert.True(host.YAxis.DisplayRange.Min.ExplicitDouble <= -0.99 && host.YAxis.DisplayRange.Max.ExplicitDouble >= 0.99);
                    }
                }
            });
        }

        [Fact]
        public void CursorReadsOutValuesAndTheGraphIsHitUnderTheMouse()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    var graph = host.AddGraph(Time, Sine, SeriesTypes.Line, Color.Blue);
                    var cursor = new Cursor(CursorDirection.Vertical) { Position = 0.25f };
                    host.Chart.AddCursor(cursor);
                    var point = new CursorPoint(host.XAxis, host.YAxis) { XPosition = 5, YPosition = 0.5 };
                    host.Chart.AddCursor(point);
                    host.Refresh();
                    ValueRange x = host.XAxis.DisplayRange, y = host.YAxis.DisplayRange;
                    Assert.Equal(x.Min.ExplicitDouble + 0.25 * x.Difference.ExplicitDouble, cursor.CursorValues[0], 6);
                    Assert.Equal((5 - x.Min.ExplicitDouble) / x.Difference.ExplicitDouble, point.RelativeX, 3);
                    Assert.Equal((0.5 - y.Min.ExplicitDouble) / y.Difference.ExplicitDouble, point.RelativeY, 3);
                    Assert.Single(point.CursorPoints);

                    Rectangle plot = host.Chart.Canvas.CanvasRect;
                    // Sample 12 (t = 3) in canvas pixels.
                    Point at = new Point(plot.Left + (int)Math.Round(plot.Width * (3 - x.Min.ExplicitDouble) / x.Difference.ExplicitDouble),
                        plot.Top + (int)Math.Round(plot.Height * (1 - (Sine[12] - y.Min.ExplicitDouble) / y.Difference.ExplicitDouble)));
                    Assert.Equal(12, graph.HitPoint(ref at, true));
                    Assert.Contains("x: 3", graph.PositionToValueString(12));
                    Point away = new Point(plot.Left + 5, plot.Top + 5);
                    Assert.Equal(-1, graph.HitPoint(ref away, false));
                }
            });
        }

        [Fact]
        public void ACursorPointBroughtToBackIsPaintedFirst()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    var first = new CursorPoint(host.XAxis, host.YAxis) { XPosition = 5, YPosition = 0.5 };
                    var second = new CursorPoint(host.XAxis, host.YAxis) { XPosition = 5, YPosition = 0.5 };
                    host.Chart.AddCursor(first);
                    host.Chart.AddCursor(second);
                    var painted = (System.Collections.IList)typeof(TwinCAT.Scope2.Charting.ChartControlLib_GDI.GdiChartCanvas)
                        .GetField("cursorPoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .GetValue(host.Chart.Canvas);
                    second.CursorPoints[0].BringToBack();
                    Assert.Same(second.CursorPoints[0], painted[0]);
                    second.CursorPoints[0].BringToFront();
                    Assert.Same(second.CursorPoints[0], painted[painted.Count - 1]);
                }
            });
        }

        [Fact]
        public void ZoomAndPanDragsChangeTheAxisRanges()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    host.AddGraph(Time, Sine, SeriesTypes.Line, Color.Blue);
                    host.Chart.AutoZoom = true;
                    host.Chart.AutoPanning = true;
                    host.Refresh();
                    Rectangle plot = host.Chart.Canvas.CanvasRect;
                    plot.Offset(host.Chart.Canvas.Location);
                    Point from = new Point(plot.Left + plot.Width / 4, plot.Top + 10);
                    Point to = new Point(plot.Left + plot.Width / 2, plot.Bottom - 10);

                    double min = host.XAxis.DisplayRange.Min.ExplicitDouble, span = host.XAxis.DisplayRange.Difference.ExplicitDouble;
                    host.Chart.Canvas.DefaultMouseMode = MouseMode.Zoom;
                    Assert.True(host.Chart.Canvas.SimulateMouseMove(from, to));
                    host.Refresh();
                    Assert.Equal(min + span / 4, host.XAxis.DisplayRange.Min.ExplicitDouble, 1);
                    Assert.Equal(min + span / 2, host.XAxis.DisplayRange.Max.ExplicitDouble, 1);

                    double width = host.XAxis.DisplayRange.Difference.ExplicitDouble;
                    host.Chart.Canvas.DefaultMouseMode = MouseMode.PanningHorizontalOnly;
                    host.Chart.Canvas.SimulateMouseMove(to, from);
                    host.Refresh();
                    Assert.True(host.XAxis.DisplayRange.Min.ExplicitDouble > min + span / 4 + 0.1, "panned to the right: " + host.XAxis.DisplayRange.Min.ExplicitDouble + " .. " + host.XAxis.DisplayRange.Max.ExplicitDouble + " after zoom to " + (min + span / 4));
                    Assert.Equal(width, host.XAxis.DisplayRange.Difference.ExplicitDouble, 6);
                }
            });
        }

        [Fact]
        public void AGraphOfOneValueWithAnArrowCapShowsItsMark()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    var graph = host.AddGraph(new[] { 5.0 }, new[] { 0.5 }, SeriesTypes.Line, Color.Blue);
                    graph.MarkColor = Color.Blue;
                    graph.MarkSize = 6;
                    graph.Marks = true;
                    graph.StartCap = true;
                    using (Bitmap picture = host.Render())
                        Assert.True(CountPixels(picture, c => c.B == 255 && c.R == 0 && c.G == 0) > 10, "mark");
                }
            });
        }

        [Fact]
        public void GridLinesComeBackWhenTheGridIsEnabledAgain()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    host.AddGraph(Time, Sine, SeriesTypes.Line, Color.Blue);
                    host.XAxis.Grid.Color = Color.Magenta;
                    host.Refresh();
                    host.XAxis.Grid.Enabled = false;
                    host.XAxis.BaseTicks = 4;
                    host.Refresh();
                    host.XAxis.Grid.Enabled = true;
                    using (Bitmap picture = host.Render())
                        Assert.True(CountPixels(picture, c => c.R == 255 && c.G == 0 && c.B == 255) > 100, "grid");
                }
            });
        }

        [Fact]
        public void ChartsShareTheControlByTheirLayout()
        {
            UiThread.Run(() =>
            {
                using (var host = new ChartHost(400, 300))
                {
                    var second = new Chart(host.Control, TwinCAT.Scope2.Charting.ChartControlLib_GDI.ChartFactory.Instance);
                    second.XAxes.Add(new Axis(System.Windows.Forms.Orientation.Horizontal));
                    second.YAxes.Add(new Axis(System.Windows.Forms.Orientation.Vertical));
                    host.Control.Charts.Add(second);
                    host.Refresh();
                    Assert.True(host.Chart.Location.Y + host.Chart.Size.Height <= second.Location.Y, "one above the other");
                    Assert.Equal(host.Chart.Size.Width, second.Size.Width);

                    host.Control.LayoutCharts = ChartControl.ChartLayout.Horizontal;
                    host.Refresh();
                    Assert.True(host.Chart.Location.X + host.Chart.Size.Width <= second.Location.X, "side by side");
                    Assert.Equal(host.Chart.Size.Height, second.Size.Height);

                    host.Control.Charts.Remove(second);
                    host.Refresh();
                    Assert.DoesNotContain(second.Canvas, host.Control.Controls.Cast<System.Windows.Forms.Control>());
                    Assert.Equal(host.Control.ClientSize.Width, host.Chart.Size.Width);
                }
            });
        }
    }
}
