using System;
using System.Linq;
using System.Threading;
using TwinCAT.IoT.Communication.PayLoad.TcIoTAlySPHistoricalStream_Desc;
using TwinCAT.IoT.MQTT;
using TwinCAT.Scope2;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;
using TwinCAT.Scope2.View.ScopeViewControlLib.Controls;
using Xunit;
using static Tests.ScopeCommunications.ScopeCommunicationsJobTests;

namespace Tests.ScopeView
{
    /// <summary>The rules that the scope view control's jobs rest on.</summary>
    [Collection("Scope client")]
    public class ScopeViewRuleTests
    {
        [Fact]
        public void NamesTakeTheLowestFreeNumberAndLoseTheirTrailingNumber()
        {
            var view = (ScopeViewSerializable)ScopeXmlSerializer.ReadScope(Data("line.tcscope"));
            foreach (string name in new[] { "Line(1)", "Line(3)" })
                view.Charts.Add(new ScopeChartSerializable(view.Charts[0]) { Name = name });
            // With Line(1) and Line(3) taken, the lowest free number is 2.
            Assert.Equal("Line(2)", ScopeNameHelper.SetNameSuffix(view, "Line", ScopeLevel.Chart));
            // A trailing number is dropped before numbering, so "Line(3)" is treated as "Line" and
            // also gets (2).
            Assert.Equal("Line(2)", ScopeNameHelper.SetNameSuffix(view, "Line(3)", ScopeLevel.Chart));
            // A trailing number goes together with the space before it.
            Assert.Equal("Chart", ScopeNameHelper.RemoveEndSuffix("Chart 12"));
            // A name made only of digits becomes empty.
            Assert.Equal("", ScopeNameHelper.RemoveEndSuffix("12"));
        }

        [Fact]
        public void FeatureIsAllowedOnlyAtAListedLevel()
        {
            ScopeViewControl.ValidateFeature("Export", Scope2ProductLevel.BASE, new[] { Scope2ProductLevel.BASE, Scope2ProductLevel.ULTIMATE }, Iteration.TC31);
            var e = Assert.Throws<ScopeInvalidProductLevel>(() =>
                ScopeViewControl.ValidateFeature("Export", Scope2ProductLevel.NONE, new[] { Scope2ProductLevel.BASE, Scope2ProductLevel.ULTIMATE }, Iteration.TC31));
            // The allowed levels are quoted one after another, with no separator between them.
            Assert.Contains("'BASE''ULTIMATE'", e.Message);
            // An empty list allows no level at all.
            Assert.Throws<ScopeInvalidProductLevel>(() => ScopeViewControl.ValidateFeature("Export", Scope2ProductLevel.NONE, new Scope2ProductLevel[0], Iteration.TC31));
        }

        [Fact]
        public void RecordsEndingBeforeTheirStartAreLeftOutAndAnEndedStreamIsDropped()
        {
            MqttBroker broker = MqttBroker.Start("localhost", 18834);
            var description = new TcIoTAlySPHistoricalStreamDesc();
            long t = new DateTime(2026, 12, 1, 6, 0, 0).ToFileTime();
            description.Records.Add(new RecordTimestamps { RecordID = 1, RecordAlias = "ok", StartTimestamp = t, EndTimestamp = t + 1 });
            // Record 2 ends one tick before it starts.
            description.Records.Add(new RecordTimestamps { RecordID = 2, RecordAlias = "reversed", StartTimestamp = t, EndTimestamp = t - 1 });
            // Record 3 has a zero start and a valid end.
            description.Records.Add(new RecordTimestamps { RecordID = 3, RecordAlias = "unset", StartTimestamp = 0, EndTimestamp = t });
            broker.Publish("Line/Hist/_internal/Desc", description.ToPayload(), true);
            broker.Publish("Line/Hist/1/Desc", description.ToPayload(), true);
            var provider = new MqttHistoricalSessionProvider(new ConnectionSettings { Broker = "localhost", BrokerPort = 18834 }, "Line");

            // Only "ok" remains, so both the reversed record and the zero-start record are left
            // out.
            Assert.Equal(new[] { "ok" }, provider.Records.Select(r => r.Alias));
            // Two retained descriptions are published, but only one client is made.
            Assert.Single(provider.Clients);
            // An empty retained payload ends the stream.
            broker.Publish("Line/Hist/1/Desc", new byte[0], true);
            // The client is removed only once that message arrives, so this polls for up to about
            // 1 s (100 × 10 ms).
            for (int i = 0; i < 100 && provider.Clients.Count > 0; i++)
                Thread.Sleep(10);
            // The broker is stopped before the final assertion, so the port is freed even if that
            // assertion fails.
            MqttBroker.Stop("localhost", 18834);
            Assert.Empty(provider.Clients);
        }

        [Fact]
        public void TaskSymbolWithoutANumericFactorKeepsItsSampleTime()
        {
            var acquisition = new Acquisition();
            // The task name has no numeric factor, so the sample time stays at 10000 and
            // oversampling stays at 0.
            acquisition.SymbolName = "MAIN.fLevel[Tfast]";
            Assert.Equal(10000u, acquisition.SampleTime);
            Assert.Equal(0u, acquisition.Oversample);
        }

        [Fact]
        public void ValueAndTimeCursorsAreCountedApart()
        {
            // Cursors are built on the UI thread.
            UiThread.Run(() =>
            {
                var control = ScopeViewJobTests.Control();
                CursorModule module = control.Charts[0].CursorModule;
                ScopeViewControlCursor time = module.NewCursor(false), value = module.NewCursor(true), time2 = module.NewCursor(false);
                // Time cursors and value cursors are indexed separately: time is 0, value is 0 and
                // time2 is 1.
                Assert.Equal(new[] { 0, 0, 1 }, new[] { time.Index, value.Index, time2.Index });
                // XCursor holds only the time cursors, in the order they were created.
                Assert.Equal(new[] { time, time2 }, module.XCursor);
                control.Dispose();
            });
        }

        [Fact]
        public void MarkerRowTakesTheMarkersValueAndUnsignedDifferencesGoBelowZero()
        {
            var row = new MarkerControlRowM(new ScopeViewControlMarker(2.5f, CursorAlignment.Vertical));
            Assert.Equal(2.5, row.MarkerValue);

            var difference = new DifMarker(new ScopeViewControlMarker(1, CursorAlignment.Vertical));
            difference.RefValue = 5u;
            difference.DifMarkerValue = 3u;
            // The difference is DifMarkerValue minus RefValue, so 3 − 5 gives −2 even though both
            // are unsigned.
            Assert.Equal("-2", difference.DifValue);
            difference.RefValue = 7ul;
            difference.DifMarkerValue = 3ul;
            // The same holds for ulong: 3 − 7 gives −4.
            Assert.Equal("-4", difference.DifValue);
        }
    }
}
