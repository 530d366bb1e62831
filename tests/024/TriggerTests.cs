using System.Linq;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>A threshold trigger of a scope project stopping the record on release.</summary>
    [Collection("Scope client")]
    public class TriggerTests
    {
        [Fact]
        public void ThresholdTriggerStopsTheRecordOnRelease()
        {
            using (var host = new ApiHost("10.1.1.6.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                var module = new TriggerModule();
                host.Project.AddMember(module);
                var group = new TriggerGroup { TriggerAction = TriggerEventAction.STOP_RECORD };
                module.AddMember(group);
                var set = new ChannelTriggerSet { Threshold = 5 };
                group.AddMember(set);
                set.ConnectedAcquisitionInterpreter = host.Chart.SubMember.OfType<AxisGroup>().First().SubMember.OfType<Channel>().First().SubMember.OfType<AcquisitionInterpreter>().First();
                Assert.NotNull(ApiExportVerb.Record(host, 200, new[] { "MAIN.fLevel:REAL64=1,2,8,9,10,11" }));
                Assert.Equal(ScopeViewState.ServerTriggerStop, host.Project.ScopeState);
                Assert.Single(group.GetTriggerReleaseInfos());
                Assert.True(host.Project.EndRecordTime - host.Project.StartRecordTime < 10000000);
            }
        }
    }
}
