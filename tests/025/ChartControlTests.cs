using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// Each chart type of the model through ChartControlFactory: the presenter for its type,
    /// shown in a window and drawn to a bitmap.
    /// </summary>
    [Collection("Scope client")]
    public class ChartControlTests
    {
        [Fact]
        public void EachChartTypeGetsItsPresenterAndDrawsToABitmap()
        {
            UiThread.Run(() =>
            {
                // The digital view's tiles are child controls, which Mono does not draw into a bitmap.
                var charts = new (Chart chart, string presenter, bool drawn)[]
                {
                    (new YTChart(), "ChartPresenter_YT", true), (new XYChart(), "ChartPresenter_XY", true), (new ArrayBarChart(), "ChartPresenter_ArrayBar", true),
                    (new BarChart(), "ChartPresenter_SingleBar", true), (new TwinCAT.Analytics.DataScout.YIFusionChart(), "ChartPresenter_YIFusion", true),
                    (new DigitalChart(), "ChartPresenter_Digital", false),
                };
                foreach (var (chart, presenter, drawn) in charts)
                {
                    chart.AddMember(chart is TwinCAT.Analytics.DataScout.YIFusionChart ? new TwinCAT.Analytics.DataScout.FusionAxisGroup() : new AxisGroup());
                    chart.Validate();
                    ChartControlBase control = ChartControlFactory.GetChartControl(chart, GraphicLibrary.GDI);
                    Assert.Equal(presenter, control.GetType().Name);
                    control.Chart = chart;
                    using (var form = new Form { Width = 500, Height = 300 })
                    {
                        control.UserControl.Dock = DockStyle.Fill;
                        form.Controls.Add(control.UserControl);
                        form.Show();
                        Application.DoEvents();
                        using (Bitmap bitmap = control.DrawToBitmap())
                            Assert.True(!drawn || ChartControlsVerb.Drawn(bitmap) > 0, presenter + " drew nothing");
                        form.Controls.Remove(control.UserControl);
                    }
                }
            });
        }

        [Fact]
        public void ChannelKeepsAGraphWhenOneOfItsInterpretersIsRemoved()
        {
            UiThread.Run(() =>
            {
                var project = ScopeConverterTcScopeToTcScopeX.ConvertTcScopeToNewBase(ScopeCommunications.ScopeCommunicationsJobTests.Data("press-1.0.0.3.tcscope"));
                var chart = project.SubMember.OfType<XYChart>().Single();
                chart.Validate();
                var channel = chart.SubMember.OfType<AxisGroup>().Single().SubMember.OfType<Channel>().Single();
                ChartControlBase control = ChartControlFactory.GetChartControl(chart, GraphicLibrary.GDI);
                control.Chart = chart;
                var charting = ScopePanelVerb.All(control.UserControl).OfType<TwinCAT.Scope2.Charting.ChartingBase.ChartControl>().Single();
                int graphs = charting.Charts.Sum(c => c.Graphs.Count);
                Assert.True(graphs > 0);
                // the X value goes; the Y value stays, drawn over its sample index
                channel.RemoveMember(channel.SubMember.OfType<AcquisitionInterpreter>().First(x => x.Usage == DataUsage.X));
                Assert.Equal(graphs, charting.Charts.Sum(c => c.Graphs.Count));
            });
        }

        [Fact]
        public void LayerPresenterWithAGraphLetsItsLayerGoWhenDisposed()
        {
            var layer = new ChartLayer();
            layer.AddMember(new RefDataCollector());
            var type = typeof(ChartControlFactory).Assembly.GetType("TwinCAT.Measurement.Scope.Control.Presenter.SequenceChartLayerPresenter");
            var presenter = (IDisposable)Activator.CreateInstance(type);
            type.GetProperty("ChartLayer").SetValue(presenter, layer);
            type.GetProperty("Graph", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(presenter, TwinCAT.Scope2.Charting.ChartingBase.Graph<TwinCAT.Scope2.Charting.ChartingBase.ChartValue, long>.GetUnconnectedInstance(TypeCode.Double, TypeCode.Int64));
            presenter.Dispose();
            Assert.Null(type.GetProperty("ChartLayer").GetValue(presenter));
        }

        [Fact]
        public void ShapeWithoutShapeStyleIsDrawnRoundInItsColour()
        {
            var graph = TwinCAT.Scope2.Charting.ChartingBase.Graph<double, double>.GetUnconnectedInstance();
            var shape = new RoundShape();
            var type = typeof(ChartControlFactory).Assembly.GetType("TwinCAT.Measurement.Scope.Control.Presenter.ShapePresenter");
            using ((IDisposable)Activator.CreateInstance(type, graph, shape))
            {
                Assert.Equal(TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes.RoundShape, graph.SeriesType);
                Assert.Equal(shape.DisplayColor.ToArgb(), graph.Color.ToArgb());
            }
        }
    }
}
