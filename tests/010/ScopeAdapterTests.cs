using System.Linq;
using Privalix.TcDriveManager2.ScopeAdapter;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Model;
using Xunit;

namespace Tests.ScopeAdapter
{
    /// <summary>
    /// The drive manager reads a scope axis group back through the adapters: caption, name and each
    /// channel's ADS address and scale factor. The adapter's own panel cannot be created under Mono, so
    /// the group is built in the scope model and handed to the axis adapter as GetAxes hands it on.
    /// </summary>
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
            group.SubMember.OfType<ValueAxis>().First().Title = "Velocity [mm/s]";
            var channel = new Channel();
            group.AddMember(channel);
            channel.Name = "ACTVELO";
            channel.AddMember(new AcquisitionInterpreter { ScaleFactor = 0.5, Acquisition = new AdsAcquisition { AmsNetId = AmsNetId.Parse("127.0.0.1.1.1"), TargetPort = 501, IndexGroup = 0x4100 + 12, IndexOffset = 0x10003 } });

            var axis = new ScopeAxisAdapter(null, group);
            Assert.Equal(new[] { "Velocity", "Velocity [mm/s]" }, new[] { axis.Name, axis.Caption });
            var read = axis.GetChannels().Single();
            Assert.Equal(new object[] { "ACTVELO", "127.0.0.1.1.1", 501, 0x4100u + 12, 0x10003u, 0.5 },
                new object[] { read.Name, read.AmsNetId, read.TargetPort, read.IndexGroup, read.IndexOffset, read.ScaleFactor });
        }
    }
}
