using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveManager2.ScopeAdapter;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using Xunit;

namespace Tests.ScopeAdapter
{
    /// <summary>
    /// The drive manager reads a scope axis group back through the adapters: caption, name and each
    /// channel's ADS address and scale factor: the group is built in the scope model and handed to the
    /// axis adapter as GetAxes hands it on.
    /// </summary>
    [Collection("Drive base catalogue")]
    public class ScopeAdapterTests
    {
        [Fact]
        public void AxisGroupIsReadBackAsAxisAndChannelsWithTheirAdsAddress()
        {
            var project = new ScopeProject { HandleExceptions = false };
            project.AddMember(new DataPool());
            var chart = new YTChart();
            project.AddMember(chart);
            var group = new AxisGroup();
            chart.AddMember(group);
            group.Name = "Velocity";
            // A new AxisGroup already holds a ValueAxis. Its title becomes the adapter's Caption,
            // and the group's name becomes Name.
            group.SubMember.OfType<ValueAxis>().First().Title = "Velocity [mm/s]";
            var channel = new Channel();
            group.AddMember(channel);
            channel.Name = "ACTVELO";
            // 0x4100 + 12 is 0x410C. Index group and offset read back as uint, and the AmsNetId
            // reads back as a string.
            channel.AddMember(new AcquisitionInterpreter { ScaleFactor = 0.5, Acquisition = new AdsAcquisition { AmsNetId = AmsNetId.Parse("127.0.0.1.1.1"), TargetPort = 501, IndexGroup = 0x4100 + 12, IndexOffset = 0x10003 } });

            var axis = new ScopeAxisAdapter(null, group);
            Assert.Equal(new[] { "Velocity", "Velocity [mm/s]" }, new[] { axis.Name, axis.Caption });
            var read = axis.GetChannels().Single();
            // Elements compare with Equals, so types must match too: an int port, uint indices and
            // a double scale.
            Assert.Equal(new object[] { "ACTVELO", "127.0.0.1.1.1", 501, 0x4100u + 12, 0x10003u, 0.5 },
                new object[] { read.Name, read.AmsNetId, read.TargetPort, read.IndexGroup, read.IndexOffset, read.ScaleFactor });
        }
    
        private static DMAutotuningBodePlotFrequencyResponseWrapper Loop(Func<double, double> phase)
        {
            var response = new DMAutotuningBodePlotFrequencyResponseWrapper();
            // Skip(1) drops the header. The invariant culture keeps the decimal point independent
            // of the machine's culture. Only the fifth column, the phase, passes through the given
            // function.
            foreach (var v in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", "bode-loop.csv")).Skip(1).Select(l => l.Split(';').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray()))
                response.SetBodePlotFrequencyResponse(v[0], v[1], v[2], v[3], phase(v[4]), 0, 0);
            return response;
        }

        [Fact]
        public void BodePlotChartsALoopResponseFindsBandwidthAndMarginsAndExportsIt()
        {
            var plot = new AutotuningBodePlotAdapter();
            plot.SetBodeRecordSet(Loop(p => p), "loop");
            // the same response with the phase wrapped into -180..180, as a measurement gives it
            plot.SetBodeRecordSet(Loop(p => p < -180 ? p + 360 : p));
            var first = plot.DetectCharacteristics(0);
            Assert.Equal(519.2, first.Bandwidth.Value, 1);
            Assert.Equal(new[] { 8.72, -180.16 }, new[] { Math.Round(first.GainMargin.Item1, 2), Math.Round(first.GainMargin.Item2, 2) });
            Assert.Equal(new[] { 39.16, -0.24 }, new[] { Math.Round(first.PhaseMargin.Item1, 2), Math.Round(first.PhaseMargin.Item2, 2) });
            // Set 1, the wrapped one, gives the same gain margin as set 0, so wrapping into
            // -180..180 does not change the detection.
            Assert.Equal(first.GainMargin, plot.DetectGainMargin(1));

            // a response that ends before the phase reaches -180 degrees has no gain margin
            plot.SetBodeRecordSet(new DMAutotuningBodePlotFrequencyResponseWrapper { FrequencyResponse = Loop(p => p).FrequencyResponse.Take(30).ToList() });
            Assert.Null(plot.DetectGainMargin(2));
            Assert.Null(plot.DetectBandwidth(2));
            // The wrapper read back is the last set added, the 30-point one.
            Assert.Equal(30, plot.GetAutotuningBodePlotFrequencyResponseWrapper().FrequencyResponse.Count);
            // Removing the truncated set leaves the two sets that the chart checks below expect.
            plot.RemoveBodeSet(2);

            // each set's closed-loop gain and phase over frequency on the plot's XY chart
            var project = ((ScopeProjectPanel)plot.BodeEditorCtrl).ScopeProject;
            var groups = project.SubMember.OfType<XYChart>().Single().SubMember.OfType<AxisGroup>().ToList();
            // There is one group for gain and one for phase, each with a channel per set named
            // after the set.
            Assert.Equal(new[] { "Gain/loop Gain", "Gain/Bode 2 Gain", "Phase/loop Phase", "Phase/Bode 2 Phase" }, groups.SelectMany(g => g.Channels.Select(c => g.Name + "/" + c.Name)));
            Func<Channel, DataUsage, double[]> data = (c, usage) => ((Sequence)c.SubMember.OfType<AcquisitionInterpreter>().Single(i => i.Usage == usage).Acquisition).Data.Cast<double>().ToArray();
            // Charted points are in ascending frequency whatever order the file has.
            var points = Loop(p => p).FrequencyResponse.OrderBy(v => v.fFrequency).ToList();
            Assert.Equal(points.Select(v => v.fFrequency), data(groups[0].Channels.First(), DataUsage.X));
            Assert.Equal(points.Select(v => v.fClosedLoopGain), data(groups[0].Channels.First(), DataUsage.Y));
            Assert.Equal(points.Select(v => v.fClosedLoopPhase), data(groups[1].Channels.First(), DataUsage.Y));
            // Two sets with three sequences each (frequency, gain, phase) give 6.
            Assert.Equal(6, project.DataPool.SubMember.OfType<CustomSequence>().Count());
            plot.SetBodeSetColor(1, Color.Blue);
            // Visibility 0 disables both channels of set 0. Set 1 shows blue in the gain group and
            // in the phase group.
            plot.SetBodeSetVisibility(0, 0);
            Assert.Equal(new[] { "Black False", "Blue True", "Black False", "Blue True" }, groups.SelectMany(g => g.Channels.Select(c => c.DisplayColor.Name + " " + c.Enabled)));

            plot.AddMarker(first.Bandwidth.Value, "Bandwidth");
            string file = Path.GetTempFileName();
            plot.Export(file);
            var group = XElement.Load(file);
            Assert.Equal(new[] { "loop", "Bode 2" }, group.Elements("BodeSet").Select(b => (string)b.Attribute("Name")));
            // 61 points per set, one for each data row of the file.
            Assert.Equal(61, group.Element("BodeSet").Elements("Point").Count());
            Assert.Equal("Bandwidth", (string)group.Element("Marker").Attribute("Name"));

            plot.ResetPlot();
            // Reset removes channels and data sequences but keeps the axis groups.
            Assert.Empty(groups.SelectMany(g => g.Channels));
            Assert.Empty(project.DataPool.SubMember.OfType<CustomSequence>());
            plot.Dispose();
        }
    }
}
