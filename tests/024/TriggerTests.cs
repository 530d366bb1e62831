using System.Linq;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>A threshold trigger of a scope project stopping the record on release.</summary>
    [Collection("Scope client")]
    public class TriggerTests
    {
        [Theory]
        [InlineData(5, "1,2,8,9,10,11", 1)]
        [InlineData(100, "1,3,1,3,1", 0)]
        public void ThresholdTriggerStopsTheRecordOnRelease(double threshold, string values, int releases)
        {
            using (var host = new ApiHost("10.1.1.6.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                var module = new TriggerModule();
                host.Project.AddMember(module);
                var group = new TriggerGroup { TriggerAction = TriggerEventAction.STOP_RECORD };
                module.AddMember(group);
                var set = new ChannelTriggerSet { Threshold = threshold };
                group.AddMember(set);
                set.ConnectedAcquisitionInterpreter = host.Chart.SubMember.OfType<AxisGroup>().First().SubMember.OfType<Channel>().First().SubMember.OfType<AcquisitionInterpreter>().First();
                Assert.NotNull(ApiExportVerb.Record(host, 200, new[] { "MAIN.fLevel:REAL64=" + values }));
                Assert.Equal(releases == 1 ? ScopeViewState.ServerTriggerStop : ScopeViewState.Reply, host.Project.ScopeState);
                Assert.Equal(releases, group.GetTriggerReleaseInfos().Count());
                // released as the value crosses the threshold (the third value, 400 ms after the start), not on an earlier change
                if (releases == 1) Assert.InRange(host.Project.EndRecordTime - host.Project.StartRecordTime, 3000000, 10000000);
            }
        }

        // A group exporting since the last trigger moves to a time range when its export leaves
        // the DAT format, which alone allows that mode.
        [Fact]
        public void ExportTimeModeLeavesSinceLastTriggerForCsv()
        {
            var group = new TriggerGroup();
            Assert.Equal(TriggerExportTimeModes.SinceLastTrigger, group.ExportTimeMode);
            group.ExportConfiguration = new ExportConfiguration { Format_Properties = new CSVProperties() };
            Assert.Equal(TriggerExportTimeModes.TimeRange, group.ExportTimeMode);
        }
    }
}
