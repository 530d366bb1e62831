using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Examples.DriveManager;
using Examples.Scope;
using Privalix.TcDriveManager2.ScopeAdapter;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using Xunit;

namespace Tests.ScopeAdapter
{
    /// <summary>
    /// The drive manager's scope view job: the adapter builds the chart from a chart wrapper, reads it
    /// back, saves the configuration, records the channels from the NC (an ADS device) through the
    /// Scope Server stand-in behind the licence check, saves the record and resets the view.
    /// </summary>
    [Collection("Drive base catalogue")]
    public class ScopeViewRecordTests
    {
        [Fact]
        public void ChartWrapperIsBuiltSavedRecordedAndReset() => UiThread.Run(() =>
        {
            var netId = AdsRouter.LocalNetId;
            var chart = new DMScopeChartWrapper(0) { Name = "NC" };
            var axis = new DMScopeAxisWrapper { Name = "Velocity", Caption = "Velocity", Enabled = true };
            // The scale's numerator is appended to the caption in brackets: "Velocity [mm/s]".
            axis.SelectedDMScopeScale = new DMScopeScale { UnitNumerator = "mm/s" };
            foreach (var (name, offset) in new[] { ("ACTVELO", 0x10005u), ("SETVELO", 0xEu) })
                axis.Channels.Add(new DMScopeChannelWrapper(null) { Name = name, AmsNetId = netId, TargetPort = 501, IndexGroup = 0x4101, IndexOffset = offset, DataType = DMScopeWrapperDataType.REAL64, VariableSize = 8, ScaleFactor = 1 });
            chart.Axes.Add(axis);
            var adapter = new ScopeViewAdapter();
            Assert.True(adapter.RefreshControlSettings(chart));
            // A second refresh with the same chart also succeeds and still yields a single axis.
            Assert.True(adapter.RefreshControlSettings(chart));
            var read = adapter.GetAxes().Single();
            Assert.Equal("Velocity [mm/s]", read.Caption);
            Assert.Equal(new[] { "ACTVELO:0x10005", "SETVELO:0xE" }, read.GetChannels().Select(c => c.Name + ":0x" + c.IndexOffset.ToString("X")));

            string dir = Path.Combine(Path.GetTempPath(), "scopeview-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            adapter.SaveConfig(Path.Combine(dir, "nc.tcscopex"));
            var loaded = ScopeProject.LoadScopeProject(Path.Combine(dir, "nc.tcscopex"));
            // The saved file keeps the channels' offsets in their order.
            Assert.Equal(new[] { 0x10005u, 0xEu }, loaded.DataPool.SubMember.OfType<AdsAcquisition>().Select(a => a.IndexOffset));
            loaded.Dispose();

            var project = ((ScopeProjectPanel)adapter.Control).ScopeProject;
            using (new ScopeServer.ScopeServer(netId))
            using (var nc = new AdsDevice(new AmsAddress(netId, 501), "NC"))
            {
                nc.ObjectGroups.Add(0x4101);
                // ACTVELO gets v and SETVELO gets -v, giving the recorded 0,2,4 and 0,-2,-4.
                Action<double> write = v => { nc.Write(0x4101, 0x10005, BitConverter.GetBytes(v)); nc.Write(0x4101, 0xE, BitConverter.GetBytes(-v)); };
                write(0);
                // Before the API start step, the adapter's start is refused.
                Assert.NotNull(ApiSteps.Refusal(project, adapter.StartRecord));
                ApiSteps.StartRecord(project);
                adapter.StartRecord();
                // Waits up to 20 s for recording to begin.
                Ui.Pump(20000, () => adapter.State == TcDM2ScopeViewState.Record);
                Assert.Equal(TcDM2ScopeViewState.Record, adapter.State);
                foreach (var v in new[] { 2.0, 4.0 })
                {
                    // Each written value stands for 400 ms before the next, so every value is in
                    // the record.
                    Ui.Pump(400);
                    write(v);
                }
                Ui.Pump(400);
                adapter.StopRecord();
                // After stop, the view moves to Reply, where the data can be saved.
                Ui.Pump(20000, () => adapter.State == TcDM2ScopeViewState.Reply);
                string data = Path.Combine(dir, "nc.svdx");
                ApiSteps.SaveData(project, data);
                Assert.Equal(new[] { "0,2,4", "0,-2,-4" }, ScopeViewVerb.Recorded(data).ToArray());
                // The reset runs while the server and device are still up, and it leaves Config
                // with no chart.
                adapter.ResetControl();
            }
            Assert.Equal(TcDM2ScopeViewState.Config, adapter.State);
            Assert.Empty(project.SubMember.OfType<Chart>());
            adapter.Dispose();
        });
    }
}
