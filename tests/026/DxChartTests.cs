using System;
using System.Drawing;
using System.Linq;
using Examples.Scope;
using Tests.Charting;
using TwinCAT.Scope2.Charting.ChartingBase;
using Xunit;
using DxChartFactory = TwinCAT.Scope2.Charting.ChartControlLib_DX.ChartFactory;

namespace Tests.DxCharting
{
    /// <summary>
    /// Charts on the Direct3D canvas, over the Managed DirectX stand-in, in a window under Xvfb.
    /// </summary>
    [Collection("Windows")]
    public class DxChartTests
    {
        /// <summary>
        /// 41 samples, 0.25 apart, from 0 to 10.
        /// </summary>
        private static readonly double[] Time = Enumerable.Range(0, 41).Select(i => i * 0.25).ToArray();
        private static readonly double[] Sine = Time.Select(Math.Sin).ToArray();

        private static ChartHost CreateHost()
        {
            // The host is made one pixel short so that setting 300 below is a real resize, which
            // sizes the device.
            var host = new ChartHost(400, 299, DxChartFactory.Instance);
            // A resize of the shown window gives the device the size of the canvas.
            host.Window.ClientSize = new Size(400, 300);
            host.Refresh();
            return host;
        }

        /// <summary>Canvas pixel of sample i of the sine.</summary>
        private static Point Pixel(ChartHost host, int i)
        {
            Rectangle plot = host.Chart.Canvas.CanvasRect;
            ValueRange x = host.XAxis.DisplayRange, y = host.YAxis.DisplayRange;
            return new Point(plot.Left + (int)Math.Round(plot.Width * (Time[i] - x.Min.ExplicitDouble) / x.Difference.ExplicitDouble),
                plot.Top + (int)Math.Round(plot.Height * (1 - (Sine[i] - y.Min.ExplicitDouble) / y.Difference.ExplicitDouble)));
        }

        [Fact]
        public void SeriesHoldTheirValuesForHitTestsZoomAndTheBackBuffer()
        {
            UiThread.Run(() =>
            {
                using (ChartHost host = CreateHost())
                {
                    var graph = host.AddGraph(Time, Sine, SeriesTypes.Line, Color.Blue);
                    graph.Marks = true;
                    var cursor = new Cursor(CursorDirection.Vertical) { Position = 0.5f };
                    host.Chart.AddCursor(cursor);
                    host.Chart.AddCursor(new CursorPoint(host.XAxis, host.YAxis) { XPosition = 5, YPosition = Sine[20] });
                    host.Chart.Canvas.BackColor = Color.FromArgb(255, 10, 20, 30);
                    host.Refresh();
                    Assert.Equal("DxChartCanvas", host.Chart.Canvas.GetType().Name);
                    ValueRange x = host.XAxis.DisplayRange;
                    // A cursor at position 0.5 reads the middle of the displayed x range.
                    Assert.Equal(x.Min.ExplicitDouble + 0.5 * x.Difference.ExplicitDouble, cursor.CursorValues[0], 6);

                    Point sample = Pixel(host, 12);
                    Point near = new Point(sample.X + 2, sample.Y - 2);
                    // With snapping on, a point 2 pixels off hits sample 12 and is moved onto it,
                    // to within the 1 pixel that rounding allows.
                    Assert.Equal(12, graph.HitPoint(ref near, true));
                    Assert.True(Math.Abs(near.X - sample.X) <= 1 && Math.Abs(near.Y - sample.Y) <= 1, "snapped to " + near + ", sample at " + sample);
                    Point away = new Point(sample.X, sample.Y + 40);
                    Assert.Equal(-1, graph.HitPoint(ref away, false));

                    Rectangle plot = host.Chart.Canvas.CanvasRect;
                    // Mouse simulation works in the parent's coordinates, so the plot rectangle is
                    // shifted by the canvas location.
                    plot.Offset(host.Chart.Canvas.Location);
                    host.Chart.AutoZoom = true;
                    host.Chart.Canvas.DefaultMouseMode = MouseMode.Zoom;
                    // The drag spans from 60% of the width to the right edge, in the bottom 40
                    // pixels. The zoomed range is then late in time and below zero.
                    Assert.True(host.Chart.Canvas.SimulateMouseMove(new Point(plot.Left + plot.Width * 6 / 10, plot.Bottom - 40), new Point(plot.Right - 10, plot.Bottom - 10)));
                    host.Refresh();
                    Assert.True(host.XAxis.DisplayRange.Min.ExplicitDouble > 6.5 && host.YAxis.DisplayRange.Max.ExplicitDouble < 0, "zoomed to " + host.XAxis.DisplayRange + " / " + host.YAxis.DisplayRange);

                    using (Bitmap picture = host.Chart.Canvas.ToBitmap())
                    {
                        Assert.Equal(host.Chart.Canvas.ClientSize, picture.Size);
                        Assert.Equal(host.Chart.Canvas.BackColor.ToArgb(), picture.GetPixel(picture.Width / 2, picture.Height / 2).ToArgb());
                    }
                }
            });
        }

        /// <summary>Index of the graph hovered at sample 30 of three equal stair graphs.</summary>
        private static int HoveredOfThreeStairs(ChartHost host)
        {
            // The three graphs are identical, so only the hit order decides which one is hovered.
            // The DX canvas must choose the same one as GDI.
            var graphs = Enumerable.Range(0, 3).Select(i => (IGraph)host.AddGraph(Time, Sine, SeriesTypes.Stair, Color.Red)).ToList();
            host.Refresh();
            Point sample = Pixel(host, 30);
            // The click is in the parent's coordinates, like the drag above.
            sample.Offset(host.Chart.Canvas.Location);
            Assert.True(host.Chart.Canvas.SimulateMouseClick(System.Windows.Forms.MouseButtons.Left, sample));
            // IndexOf gives -1 when no graph, or another graph, is selected.
            return graphs.IndexOf(host.Chart.Canvas.SelectedGraph);
        }

        [Fact]
        public void WhereStairGraphsOverlapTheSameGraphIsHoveredAsOnGdi()
        {
            UiThread.Run(() =>
            {
                int dx, gdi;
                using (ChartHost host = CreateHost())
                    dx = HoveredOfThreeStairs(host);
                // A host built without a factory draws with GDI.
                using (var host = new ChartHost(400, 300))
                    gdi = HoveredOfThreeStairs(host);
                Assert.True(gdi >= 0, "nothing hovered on GDI");
                Assert.Equal(gdi, dx);
            });
        }

        [Fact]
        public void StairSeriesHitTheValueAndNotTheCornerBetweenValues()
        {
            UiThread.Run(() =>
            {
                using (ChartHost host = CreateHost())
                {
                    var graph = host.AddGraph(Time, Sine, SeriesTypes.Stair, Color.Red);
                    host.Refresh();
                    Point sample = Pixel(host, 30);
                    // The exact sample pixel hits its own index.
                    Assert.Equal(30, graph.HitPoint(ref sample, false));
                    // The corner between samples 30 and 31 lies at the time of 31 and the value of 30.
                    Point corner = new Point(Pixel(host, 31).X, sample.Y);
                    Assert.Equal(-1, graph.HitPoint(ref corner, false));
                }
            });
        }
    }
}
