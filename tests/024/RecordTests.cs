using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Examples.Scope;
using Tests.ScopeClient;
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
                ScopeClientJobTests.Wait(() => host.Project.ScopeState == ScopeViewState.Record);
                host.Write("MAIN.fLevel", 2.5);
                Thread.Sleep(200);
                host.Project.StopRecord();
                for (int t = 0; t < 50 && host.Project.ScopeState == ScopeViewState.Record; t++) Thread.Sleep(20);
                Assert.Empty(errors);
                Assert.Equal("Connected Running Record", string.Join(" ", states.GetRange(0, 3)));
                // a stopped record is kept for its data (the client's final stop state), not detached from the server
                Assert.Equal(ScopeViewState.Reply, host.Project.ScopeState);
                Assert.True(host.Project.EndRecordTime > host.Project.StartRecordTime);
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

        [Fact]
        public void HeadlessServerKeepsAShadowOfTheProjectUntilItIsDisconnected()
        {
            using (var host = new ApiHost("10.1.1.4.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                ApiSteps.StartRecord(host.Project);
                ScopeClientJobTests.Wait(() => host.Project.ScopeState == ScopeViewState.Record);
                Assert.NotNull(ApiSteps.Refusal(host.Project, host.Project.Detach));
                ApiSteps.UnderCommandLock(host.Project, () => { host.Project.DetachClient(); host.Project.ConnectHeadlessServer(); });
                Assert.True(host.Server.Shadows.TryGetValue(host.Project.HeadlessServerConnectionId, out string config));
                Assert.Contains("MAIN.fLevel", config);
                ApiSteps.UnderCommandLock(host.Project, host.Project.DisconnectHeadlessServer);
                Assert.Empty(host.Server.Shadows);
                ApiSteps.UnderCommandLock(host.Project, () => host.Project.AttachClient(false));
                Assert.Equal(ScopeViewState.Record, host.Project.ScopeState);
                host.Project.StopRecord();
            }
        }

        [Fact]
        public void DetachedRecordRunsOnTheServerAndIsAttachedAgain()
        {
            string csv = System.IO.Path.Combine(Tests.ScopeApi.ScopeApiJobTests.TempDir(), "detach.csv");
            using (var host = new ApiHost("10.1.1.5.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                var states = new List<ScopeViewState>();
                host.Project.ProjectStateChanged += (s, e) => states.Add(host.Project.ScopeState);
                host.Write("MAIN.fLevel", 1);
                ApiSteps.StartRecord(host.Project);
                ScopeClientJobTests.Wait(() => host.Project.ScopeState == ScopeViewState.Record);
                Thread.Sleep(200);
                ApiSteps.UnderCommandLock(host.Project, host.Project.DetachClient);
                Assert.Equal(ScopeViewState.Detached, host.Project.ScopeState);
                host.Write("MAIN.fLevel", 2);
                Thread.Sleep(300);
                ApiSteps.UnderCommandLock(host.Project, () => host.Project.AttachClient());
                Assert.Equal(ScopeViewState.Record, host.Project.ScopeState);
                host.Write("MAIN.fLevel", 3);
                Thread.Sleep(200);
                host.Project.StopRecord();
                for (int t = 0; t < 50 && host.Project.ScopeState == ScopeViewState.Record; t++) Thread.Sleep(20);
                Assert.Equal(ScopeViewState.Reply, host.Project.ScopeState);
                Assert.True(host.Project.Export(new TwinCAT.Measurement.Scope.API.Export.ExportConfiguration { Format_Properties = new TwinCAT.Scope2.Communications.CSVProperties(), FilePath = csv, IncludeAllChannels = true, Silent = true }));
            }
            // the value written while the client was detached was recorded by the server
            var values = System.IO.File.ReadAllLines(csv).Where(l => l.Length > 0 && char.IsDigit(l[0])).Select(l => l.Split('\t')[1]).Distinct();
            Assert.Equal(new[] { "1", "2", "3" }, values);
        }
    }
}
