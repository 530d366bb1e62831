using System.Collections.Generic;
using System.Threading;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>The record of a scope project through the Scope Server stand-in (example's host).</summary>
    [Collection("Scope client")]
    public class RecordTests
    {
        [Fact]
        public void RecordStartsAndStopsOnTheServer()
        {
            using (var host = new ApiHost("10.1.1.1.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                var states = new List<ScopeViewState>();
                var errors = new List<string>();
                host.Project.ProjectStateChanged += (s, e) => states.Add(host.Project.ScopeState);
                host.Project.ProjectMessage += (s, e) => { if (e.Type == TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType.Error) errors.Add(e.Message); };
                // refused at the licence check (a .NET integration); the steps behind it record
                Assert.NotNull(ApiSteps.Refusal(host.Project, host.Project.StartRecord));
                ApiSteps.StartRecord(host.Project);
                host.Write("MAIN.fLevel", 2.5);
                Thread.Sleep(200);
                host.Project.StopRecord();
                for (int t = 0; t < 50 && host.Project.ScopeState == ScopeViewState.Record; t++) Thread.Sleep(20);
                Assert.Empty(errors);
                Assert.Equal("Connected Running Record", string.Join(" ", states.GetRange(0, 3)));
                // a stopped record is kept for its data (the client's final stop state), not detached from the server
                Assert.Equal(ScopeViewState.Reply, host.Project.ScopeState);
                Assert.True(host.Project.EndRecordTime - host.Project.StartRecordTime >= 2000000);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RecordReachesThePlcOnlyAfterTheNetIdChange(bool change)
        {
            using (var host = new ApiHost("10.1.1.7.1.1", new[] { "MAIN.fLevel:REAL64" }, "10.1.1.8.1.1"))
            {
                var errors = new List<string>();
                host.Project.ProjectMessage += (s, e) => { if (e.Type == TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType.Error) errors.Add(e.Message); };
                if (change)
                    host.Project.ChangeAmsNetID(new TwinCAT.Ads.AmsNetId("10.1.1.8.1.1"));
                ApiSteps.StartRecordBehindCheck(host.Project);
                Thread.Sleep(100);
                host.Project.StopRecord();
                Assert.Equal(change, errors.Count == 0);
            }
        }
    }
}
