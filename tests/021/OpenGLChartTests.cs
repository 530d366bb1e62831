using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using SharpGL;
using Tests.Charting;
using TwinCAT.Measurement.Charting.Open_GL;
using TwinCAT.Measurement.Charting.Open_GL.Button;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using Xunit;
using ChartControl3D = TwinCAT.Scope2.Charting.ChartingBase.Chart3D.ChartControl;

namespace Tests.OpenGLCharting
{
    /// <summary>
    /// 3D charts on the OpenGL canvas, over the SharpGL stand-in, in a window under Xvfb.
    /// </summary>
    [Collection("Windows")]
    public class OpenGLChartTests
    {
        private static long Ticks(double seconds)
        {
            return (long)Math.Round(seconds * 1e7);
        }

        /// <summary>A helix of 21 points over 10 s: x = cos t, y = sin t, z = t.</summary>
        private static I3DGraph Helix()
        {
            I3DGraph graph = Graph3DConstructor.CreateGraph(TypeCode.Double, TypeCode.Double, TypeCode.Double);
            for (int i = 0; i <= 20; i++)
                graph.Add(Math.Cos(i * 0.5), Math.Sin(i * 0.5), i * 0.5, Ticks(i * 0.5));
            return graph;
        }

        private static void InWindow(Action<ChartControl3D> body)
        {
            UiThread.Run(() =>
            {
                using (var window = new Form { ClientSize = new Size(600, 500) })
                using (var control = new ChartControl3D(new OpenGLChartFactory()) { Dock = DockStyle.Fill })
                {
                    window.Controls.Add(control);
                    window.Show();
                    body(control);
                }
            });
        }

        [Fact]
        public void ChartFromTheFactoryScalesDrawsAndPicksAGraphWithAMarker()
        {
            InWindow(control =>
            {
                I3DCanvas canvas = control.AddChart();
                Assert.True(control.CanUseFullFunctions);
                I3DAxis x = canvas.CreateAxis(1), y = canvas.CreateAxis(2), z = canvas.CreateAxis(3);
                I3DGraph graph = Helix();
                canvas.AddGraph(graph, x, y, z);
                var marker = new ReferenceMarker { ReferencedIndex = Ticks(5) };
                canvas.AddMarker(marker);
                var chart = (OpenGLChart)canvas;
                OpenGL gl = chart.Controls.OfType<OpenGLControl>().Single().OpenGL;
                Application.DoEvents();
                chart.Render();

                Assert.Equal(3, canvas.Axes.Count);
                Assert.Equal(0.0, z.DisplayRange.Min.ExplicitDouble);
                Assert.Equal(10.0, z.DisplayRange.Max.ExplicitDouble);
                Assert.Equal(1.0, x.DisplayRange.Max.ExplicitDouble);
                var series = Assert.IsType<LineBufferedSeries>(graph.Series);
                Assert.Equal(graph.GetSingleTransformedPoint(Ticks(10)), series.GetPoint(20));
                Assert.Null(series.GetPoint(21));

                // The z axis has a label per tick, rising up the screen; its first is left out
                // while the top of the box is hidden.
                var zLabels = new[] { "2.00", "4.00", "6.00", "8.00", "10.00" }.Select(t => gl.DrawnTexts.Single(d => d.Value == t).Key).ToArray();
                Assert.True(zLabels.Zip(zLabels.Skip(1), (a, b) => a.Y < b.Y).All(up => up), string.Join(" ", zLabels));
                Assert.DoesNotContain(gl.DrawnTexts, d => d.Value == "0.00");
                Assert.Contains(gl.DrawnTexts, d => d.Value == "1.00");

                Point3DF marked = graph.GetSingleTransformedPoint(Ticks(5));
                Assert.Contains(gl.DrawnVertices, v => v[0] == marked.X && v[1] == marked.Y && v[2] == marked.Z);
                marker.ReferencedIndex = Ticks(7);
                chart.Render();
                Point3DF moved = graph.GetSingleTransformedPoint(Ticks(7));
                Assert.Contains(gl.DrawnVertices, v => v[0] == moved.X && v[1] == moved.Y && v[2] == moved.Z);

                // Sample 7 in window pixels: values 0..10000 lie on the box 0..10, which the
                // world holds at -10..10.
                Point3DF sample = series.GetPoint(7).Value;
                var modelView = new double[16];
                var projection = new double[16];
                var viewport = new int[4];
                gl.GetDouble(OpenGL.GL_MODELVIEW_MATRIX, modelView);
                gl.GetDouble(OpenGL.GL_PROJECTION_MATRIX, projection);
                gl.GetInteger(OpenGL.GL_VIEWPORT, viewport);
                double wx = 0, wy = 0, wz = 0;
                gl.Project(sample.X / 500.0 - 10, sample.Y / 500.0 - 10, sample.Z / 500.0 - 10, modelView, projection, viewport, ref wx, ref wy, ref wz);
                I3DGraph picked;
                int index;
                Assert.True(chart.PickPoint(new Point((int)Math.Round(wx) + 2, viewport[3] - (int)Math.Round(wy)), out picked, out index));
                Assert.Same(graph, picked);
                Assert.Equal(7, index);
                Assert.False(chart.PickPoint(new Point(2, 2), out picked, out index));

                canvas.RemoveGraph(graph);
                chart.Render();
                Assert.DoesNotContain(gl.DrawnVertices, v => v[0] == moved.X && v[1] == moved.Y && v[2] == moved.Z);
            });
        }

        [Fact]
        public void AxesScaleByTheirMode()
        {
            InWindow(control =>
            {
                I3DCanvas canvas = control.AddChart();
                I3DAxis x = canvas.CreateAxis(1), y = canvas.CreateAxis(2), z = canvas.CreateAxis(3);
                I3DGraph graph = Helix();
                canvas.AddGraph(graph, x, y, z);

                z.ScaleMode = (int)ScaleModes.AutoGrowOnly;
                graph.RemoveEndRange(10);
                Assert.Equal(10.0, z.DisplayRange.Max.ExplicitDouble);
                z.Rescale();
                Assert.Equal(5.0, z.DisplayRange.Max.ExplicitDouble);

                y.ManualRange = new ValueRange(-5.0, 5.0);
                y.ScaleMode = (int)ScaleModes.MinMax;
                Assert.Equal(-5.0, y.DisplayRange.Min.ExplicitDouble);
                Assert.Equal(5.0, y.DisplayRange.Max.ExplicitDouble);

                graph.RemoveBeginRange(2);
                x.ScaleMode = (int)ScaleModes.ZeroAutoGrowNShrink;
                Assert.True(x.DisplayRange.Min.ExplicitDouble < 0 && x.DisplayRange.Max.ExplicitDouble < 1, x.DisplayRange.ToString());
                z.ScaleMode = (int)ScaleModes.ZeroAutoGrowNShrink;
                Assert.Equal(0.0, z.DisplayRange.Min.ExplicitDouble);
            });
        }

        [Fact]
        public void EndCapOfAPlainLineSeriesPointsAwayFromItsFirstSegment()
        {
            var series = new LineSeries { Visible = true, EndCapMode = (int)CapMode.Triangle, EndCap = new CapElement() };
            series.AddValueRange(new[] { new Point3DF(), new Point3DF { X = 1 }, new Point3DF { X = 1, Y = 1 }, new Point3DF { X = 1, Y = 2 } }, new LinestateIndexPair[0]);
            var cone = Assert.IsType<CustomCylinder>(series.EndCap.Element);
            Assert.Equal(-1f, cone.DiffVertex.X);
            Assert.Equal(0f, cone.DiffVertex.Y);
        }

        [Fact]
        public void BordersOfTheVisibleFacesAreTheirEdges()
        {
            CanvasBorderEdge edges = (CanvasBorderArea.Ground | CanvasBorderArea.Left).EdgeFromArea();
            Assert.Equal(CanvasBorderEdge.FrontGround | CanvasBorderEdge.RightGround | CanvasBorderEdge.BackGround | CanvasBorderEdge.LeftGround
                | CanvasBorderEdge.LeftTop | CanvasBorderEdge.FrontLeft | CanvasBorderEdge.BackLeft, edges);
            Assert.Equal(CanvasBorderEdge.All, CanvasBorderArea.All.EdgeFromArea());
            Assert.Equal(CanvasBorderEdge.None, CanvasBorderArea.None.EdgeFromArea());
            Assert.True(edges.IsFlagged(CanvasBorderEdge.LeftTop));
            Assert.False(edges.IsFlagged(CanvasBorderEdge.RightTop));
        }

        [Fact]
        public void OverlayButtonsRaiseClickedOnlyInsideAndWhenEnabled()
        {
            var buttons = new ButtonCollection();
            var play = new PlayButton(0, 100);
            var pause = new PauseButton(25, 100);
            buttons.Add(play);
            buttons.Add(pause);
            int plays = 0, pauses = 0;
            play.Clicked += (s, e) => plays++;
            pause.Clicked += (s, e) => pauses++;

            Assert.True(buttons.MouseClick(0, 100));
            Assert.True(buttons.MouseClick(19, 81));
            Assert.False(buttons.MouseClick(20, 90));
            Assert.False(buttons.MouseClick(5, 80));
            Assert.Equal(2, plays);
            Assert.True(buttons.MouseClick(30, 90));
            Assert.Equal(1, pauses);

            pause.Enabled = false;
            Assert.False(buttons.Hit(30, 90));
            Assert.False(buttons.MouseClick(30, 90));
            Assert.Equal(1, pauses);
        }
    }
}
