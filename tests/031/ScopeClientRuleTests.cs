using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.TargetBrowser.Utilities.Units;
using Xunit;
using static Tests.ScopeClient.ScopeClientJobTests;
using static Tests.ScopeCommunications.ScopeCommunicationsJobTests;

namespace Tests.ScopeClient
{
    [Collection("Scope client")]
    public class ScopeClientRuleTests
    {
        [Fact]
        public void RecordAndDisplayNeedTheirStates()
        {
            using (var client = new TcAdsScopeClient())
            {
                Assert.Equal(ScopeClientErrorCode.ClientStateInvalid, Assert.Throws<ScopeClientException>(() => client.StartRecord()).ErrorCode);
                Assert.Equal(ScopeClientErrorCode.ClientStateInvalid, Assert.Throws<ScopeClientException>(() => client.StopRecord()).ErrorCode);
                var description = new ChannelDescription(851, Scope2DataType.REAL64, 8, 0, false, "MAIN.fLevel", false, new DataAccessMode());
                Assert.Equal(ScopeClientErrorCode.ClientStateInvalid,
                    Assert.Throws<ScopeClientException>(() => client.AddChannel("x", new AmsNetId("192.168.31.5.1.1"), false, description, Tick)).ErrorCode);
            }
            using (var host = Open())
            {
                Assert.Equal(ScopeClientErrorCode.ClientStateInvalid, Assert.Throws<ScopeClientException>(() => host.Client.StopRecord()).ErrorCode);
                var group = host.Client.CreateGroup(scopeDisplayModes.XT);
                group.BindChannel(host["Level"]);
                group.SetDisplayWidth(100 * Tick, 100);
                Assert.Equal(ScopeClientErrorCode.ClientStateInvalid, Assert.Throws<ScopeClientException>(() => group.Goto(host.Client.RunStartTime)).ErrorCode);
                var description = new ChannelDescription(851, Scope2DataType.REAL64, 8, 0, false, "MAIN.fLevel", false, new DataAccessMode());
                Assert.Equal(ScopeClientErrorCode.TargetNotConnected,
                    Assert.Throws<ScopeClientException>(() => host.Client.AddChannel("x", new AmsNetId("192.168.31.6.1.1"), false, description, Tick)).ErrorCode);
                host.Client.DisconnectServer();
                Assert.Equal(ScopeClientStates.CONFIG, host.Client.State);
                Assert.Empty(host.Client.Channels);
                Assert.Empty(host.Client.DisplayGroups);
            }
        }

        [Fact]
        public void UnreachableServerFailsTheConnect()
        {
            using (var client = new TcAdsScopeClient())
            {
                client.AddTarget(new AmsNetId("192.168.31.7.1.1"), false);
                var e = Assert.Throws<ScopeClientException>(() => client.ConnectServer(RunMode.ClientStart, StopMode.AutoStop, "default", true, "test"));
                Assert.Equal(ScopeClientErrorCode.ConnectServerFailed, e.ErrorCode);
                Assert.Equal(ScopeClientErrorCode.ScopeServerNotFound, ((ScopeClientException)e.InnerException).ErrorCode);
                Assert.Equal(ScopeClientStates.CONFIG, client.State);
            }
        }

        [Fact]
        public void TriggerSetsCombineByTheirOptions()
        {
            using (var host = Open())
            {
                var releases = new List<long>();
                var group = host.Client.AddTriggerGroup(TriggerEventAction.NONE);
                group.TriggerReleasedEvent += (s, e) => releases.Add(e.Timestamp);
                var first = group.AddSingleTriggerSet(host["Level"], TriggerCombineOptions.AND, TriggerReleaseOptions.RisingEdge, 1);
                var second = group.AddSingleTriggerSet(host["Count"], TriggerCombineOptions.AND, TriggerReleaseOptions.RisingEdge, 1);
                var either = group.AddSingleTriggerSet(host["Valve"], TriggerCombineOptions.OR, TriggerReleaseOptions.RisingEdge, 1);

                first.ManualSetReleased(true);
                Assert.Empty(releases);
                second.ManualSetReleased(true);
                Assert.Single(releases);
                Assert.False(first.Released);
                either.ManualSetReleased(true);
                Assert.Equal(2, releases.Count);
                Assert.NotEqual(first.Handle, second.Handle);
                Assert.Equal(first.GroupHandle, second.GroupHandle);
            }
        }

        [Fact]
        public void StopTriggerEndsTheRecordAfterThePostTriggerTime()
        {
            using (var host = Open())
            {
                var client = host.Client;
                var remaining = 0;
                client.ShowRemainingTriggerWindow += (s, e) => remaining++;
                var stop = client.AddTriggerGroup(TriggerEventAction.STOP_RECORD);
                stop.PosttriggerTime = 100 * 10000L;
                stop.ChopPreTrigger = true;
                stop.AddSingleTriggerSet(host["Level"], TriggerCombineOptions.AND, TriggerReleaseOptions.RisingEdge, 50);
                long released = 0;
                stop.TriggerReleasedEvent += (s, e) => released = e.Timestamp;
                host.Write("MAIN.fLevel", 10);
                client.StartRecord();
                Thread.Sleep(100);
                host.Write("MAIN.fLevel", 60);
                Wait(() => client.State == ScopeClientStates.SERVERTRIGGERSTOP);

                Assert.Equal(1, remaining);
                Assert.Equal(released + 100 * 10000L, client.EndTime);
                Assert.Equal(ScopeClientErrorCode.ClientStateInvalid, Assert.Throws<ScopeClientException>(() => client.StopRecord()).ErrorCode);
                client.StartRecord();
                Assert.Equal(ScopeClientStates.RECORD, client.State);
            }
        }

        [Fact]
        public void SubSaveWithoutStopIsNotSaved()
        {
            using (var host = Open())
            {
                host.Record(100);
                long length;
                Assert.False(host.Client.SaveSubData(new MemoryStream(), out length));
                Assert.False(host.Client.SaveSubData(null, out length));
                Assert.Equal(0, length);
            }
        }

        [Fact]
        public void ExportChecksItsFileTypeAndFormat()
        {
            using (var host = Open())
            {
                host.Record(100);
                var konfiguration = new ExportKonfiguration
                {
                    Channels = host.Channels.Keys.ToList(), Format_Properties = new BINProperties(), FilePath = TempPath("line.csv"),
                    ScopeView = host.View, Silent = true, ExportStartTime = host.Client.StartTime, ExportEndTime = host.Client.EndTime,
                };
                Assert.Throws<FileLoadException>(() => ScopeExporter.CreateInstanze(konfiguration, host.Client));
                konfiguration.Format_Properties = new DataBaseProperties();
                Assert.Null(ScopeExporter.CreateInstanze(konfiguration, host.Client));
                konfiguration.Channels.Clear();
                konfiguration.Format_Properties = new CSVProperties();
                Assert.Throws<ArgumentException>(() => ScopeExporter.CreateInstanze(konfiguration, host.Client));
            }
        }

        [Fact]
        public void ErrorCodesSplitIntoServerCodeAndHandle()
        {
            var ads = new AdsErrorException("x", (AdsErrorCode)0x002A01A4);
            Assert.True(ads.IsScopeServerError(out ScopeServerErrorCode code, out uint handle));
            Assert.Equal(ScopeServerErrorCode.RequestTimeout, code);
            Assert.Equal(0x2Au, handle);
            Assert.False(new AdsErrorException("x", AdsErrorCode.TargetPortNotFound).IsScopeServerError(out code, out handle));
            Assert.Equal(ScopeServerErrorCode.UnknownError, code);
            Assert.Equal(uint.MaxValue, handle);
            Assert.Equal(ScopeClientErrorCode.ServerResponseError, TcAdsSingleScopeClient.ToClientException(new AdsErrorException("x", AdsErrorCode.DeviceSymbolNotFound), "t").ErrorCode);
            Assert.Equal(ScopeClientErrorCode.ArrayTypeIsNotSupported, TcAdsSingleScopeClient.ToClientException(new AdsErrorException("x", (AdsErrorCode)0x000100C5), "t").ErrorCode);

            Assert.StartsWith("tag - ", new ScopeClientException((ScopeClientErrorCode)9999, "tag").Message);
            Assert.Equal(new ScopeClientException((ScopeClientErrorCode)9998, "tag").Message, new ScopeClientException((ScopeClientErrorCode)9999, "tag").Message);
            Assert.NotEqual(new ScopeClientException(ScopeClientErrorCode.SymbolnameNotFound, "tag").Message, new ScopeClientException((ScopeClientErrorCode)9999, "tag").Message);
        }

        [Fact]
        public void UnitResultsScaleThroughTheUserUnitOrTheBaseUnit()
        {
            var kiloPascal = new Unit(eUnitBase.Pressure, eUnitPrefix.kilo, 0.01, 5);
            var plain = new UnitConfiguration(kiloPascal, new DerivedUnit(), new UnitTransformation());
            Assert.Equal(0.01 / 1000, plain.UnitScaleResult, 12);
            Assert.Equal(5.0 / 1000, plain.UnitOffsetResult, 12);
            var bar = new DerivedUnit(eUnitBase.Pressure, eUnitPrefix.none, 0.01, 2, "Bar", "bar");
            var user = new UnitConfiguration(kiloPascal, bar, new UnitTransformation());
            Assert.Equal(0.01 * 0.01 * 1000, user.UnitScaleResult, 12);
            Assert.Equal(2.0, user.UnitOffsetResult, 12);
        }

        // An overload flagged while live, the client no longer recording, is cleared by the
        // display thread instead of keeping it from the queue.
        [Fact]
        public void AnOverloadOutsideTheRecordIsClearedByTheDisplayThread()
        {
            using (var host = Open())
            {
                var group = host.Client.CreateGroup(scopeDisplayModes.XT);
                var overload = typeof(DisplayGroup).GetField("isOverload", BindingFlags.Instance | BindingFlags.NonPublic);
                overload.SetValue(group, true);
                ((AutoResetEvent)typeof(DisplayGroup).GetField("displayQueueFilledEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(group)).Set();
                Wait(() => !(bool)overload.GetValue(group), 1000);
                host.Client.RemoveGroup(group.ClientHandle);
                group.Dispose();
            }
        }

        [Fact]
        public void ALiveValueMarkerOfASingleValueDisplayShowsTheDisplayedValue()
        {
            using (var host = Open())
            {
                var client = host.Client;
                host.Write("MAIN.fLevel", 5);
                host.Record(200);
                var group = client.CreateGroup(scopeDisplayModes.SingleValue);
                var frames = new List<DisplayFrameEventArgs>();
                group.DisplayEvent += (s, e) => { lock (frames) frames.Add(e); };
                group.BindChannel(host["Level"]);
                group.SetDisplayWidth(client.EndTime - client.RecordStartTime, 1000);
                group.Goto(client.RecordStartTime);
                group.GetDisplay();
                Wait(() => { lock (frames) return frames.Any(f => !f.RefreshTimeOnly && f.ChannelFrames.Any(c => c.Values.Count > 0)); });

                var picks = new List<MarkerFrameEventArgs>();
                group.MarkerEvent += (s, e) => { lock (picks) picks.Add(e); };
                var marker = new DisplayGroupMarker { TimePosition = client.EndTime + 1000 * Tick, ShowDisplayedValue = true };
                marker.AddClientChannel(host["Level"]);
                group.BindMarker(marker);
                Wait(() => { lock (picks) return picks.Count > 0; });
                Assert.Equal(new object[] { 5.0 }, picks[0].MarkerFrames.Single().Values);
                client.RemoveGroup(group.ClientHandle);
                group.Dispose();
            }
        }
    }
}
