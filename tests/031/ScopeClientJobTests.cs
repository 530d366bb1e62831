using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Examples.Scope;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using Xunit;
using static Tests.ScopeCommunications.ScopeCommunicationsJobTests;

namespace Tests.ScopeClient
{
    /// <summary>
    /// The jobs of the scope client, through the example's host (line.tcscope: Level REAL64, Count
    /// INT16 and Valve BIT of a PLC at 192.168.31.5.1.1:851, sampled every 10 ms by the scope server
    /// on that target).
    /// </summary>
    [Collection("Scope client")]
    public class ScopeClientJobTests
    {
        /// <summary>
        /// Tick is one 10 ms sample in 100 ns units.
        /// </summary>
        internal const long Tick = 100000;

        internal static ScopeHost Open(bool waveforms = false) => ScopeHost.Open(Data("line.tcscope"), waveforms);

        internal static void Wait(Func<bool> done, int milliseconds = 5000)
        {
            // Polls every 10 ms. The final check runs once more after the loop, so a condition met
            // at the last moment still passes.
            for (int t = 0; t < milliseconds && !done(); t += 10)
                Thread.Sleep(10);
            Assert.True(done());
        }

        [Fact]
        public void RecordRunsFromStartToStopWithSamplesOnTheSampleTimeGrid()
        {
            using (var host = Open(true))
            {
                var client = host.Client;
                var states = new List<ScopeClientStates>();
                client.scopeStateChangedEvent += (s, e) => { lock (states) states.Add(e.NewState); };
                Assert.Equal(ScopeClientStates.CONNECTED, client.State);
                Assert.Equal(3, client.Channels.Count);

                client.StartRecord();
                Assert.Equal(ScopeClientStates.RECORD, client.State);
                Thread.Sleep(300);
                client.StopRecord();

                Assert.Equal(ScopeClientStates.AUTOSTOP, client.State);
                // The events must come in exactly this order, with no repeats: RUNNING, RECORD,
                // then AUTOSTOP after the stop.
                Assert.Equal(new[] { ScopeClientStates.RUNNING, ScopeClientStates.RECORD, ScopeClientStates.AUTOSTOP }, states.ToArray());
                // The span lies between 250 ms and 3 s, expressed in 100 ns units.
                Assert.InRange(client.EndTime - client.RecordStartTime, 250 * 10000L, 3000 * 10000L);
                var info = client.GetRecordInfo(host["Level"], client.RecordStartTime, client.EndTime);
                Assert.Equal(client.RecordStartTime, info.StartTimestamp);
                Assert.Equal(client.EndTime, info.EndTimestamp);
                // Both ends are counted: a 300 ms span gives 300 / 10 + 1 = 31 points.
                Assert.Equal((info.EndTimestamp - info.StartTimestamp) / Tick + 1, info.DatapointAmount);
            }
        }

        [Fact]
        public void DisplayGroupShowsTheRecordedValuesAndTheMarkerPicksThem()
        {
            using (var host = Open())
            {
                var client = host.Client;
                host.Write("MAIN.fLevel", 5);
                client.StartRecord();
                Thread.Sleep(200);
                host.Write("MAIN.fLevel", 7);
                Thread.Sleep(200);
                client.StopRecord();

                var group = client.CreateGroup(scopeDisplayModes.XT);
                var frames = new List<DisplayFrameEventArgs>();
                group.DisplayEvent += (s, e) => { lock (frames) frames.Add(e); };
                group.BindChannel(host["Level"]);
                // The width covers the whole record, so one display holds both the value 5 and the
                // value 7.
                group.SetDisplayWidth(client.EndTime - client.RecordStartTime, 1000);
                group.Goto(client.RecordStartTime);
                group.GetDisplay();
                Wait(() => { lock (frames) return frames.Any(f => f.ChannelFrames.Any(c => c.Values.Count > 0)); });
                DisplayFrameEventArgs.ChannelFrame level;
                lock (frames) level = frames.SelectMany(f => f.ChannelFrames).First(c => c.Values.Count > 0);
                Assert.Equal(5.0, level.Values.First());
                Assert.Equal(7.0, level.Values.Last());
                Assert.Equal(level.Times.OrderBy(t => t), level.Times);
                Assert.Equal(client.RecordStartTime, level.Times.First());

                var picks = new List<MarkerFrameEventArgs>();
                group.MarkerEvent += (s, e) => { lock (picks) picks.Add(e); };
                // A marker placed at the end time must pick the last recorded value, 7.
                var marker = new DisplayGroupMarker { TimePosition = client.EndTime };
                marker.AddClientChannel(host["Level"]);
                group.BindMarker(marker);
                Wait(() => { lock (picks) return picks.Count > 0; });
                var pick = picks[0].MarkerFrames.Single();
                Assert.Equal(new object[] { 7.0 }, pick.Values);
                Assert.Equal(new[] { client.EndTime }, pick.Timestamps);
                client.RemoveGroup(group.ClientHandle);
                group.Dispose();
            }
        }

        [Fact]
        public void SingleValueDisplayShowsTheRecordedValues()
        {
            using (var host = Open())
            {
                var client = host.Client;
                host.Write("MAIN.fLevel", 5);
                client.StartRecord();
                Thread.Sleep(200);
                host.Write("MAIN.fLevel", 7);
                Thread.Sleep(200);
                client.StopRecord();

                var group = client.CreateGroup(scopeDisplayModes.SingleValue);
                var frames = new List<DisplayFrameEventArgs>();
                group.DisplayEvent += (s, e) => { lock (frames) frames.Add(e); };
                group.BindChannel(host["Level"]);
                group.SetDisplayWidth(client.EndTime - client.RecordStartTime, 1000);
                group.Goto(client.RecordStartTime);
                group.GetDisplay();
                Wait(() => { lock (frames) return frames.Any(f => !f.RefreshTimeOnly && f.ChannelFrames.Any(c => c.Values.Count > 0)); });
                DisplayFrameEventArgs.ChannelFrame level;
                // Frames that only refresh the time may carry no channel frames, hence the
                // empty-list fallback.
                lock (frames) level = frames.SelectMany(f => f.ChannelFrames ?? new List<DisplayFrameEventArgs.ChannelFrame>()).First(c => c.Values.Count > 0);
                Assert.Same(host["Level"], level.Channel);
                Assert.All(level.Values, v => Assert.Contains(v, new object[] { 5.0, 7.0 }));
                client.RemoveGroup(group.ClientHandle);
                group.Dispose();
            }
        }

        [Fact]
        public void ThresholdTriggerReleasesOnceAndTimeTriggerOnEachInterval()
        {
            using (var host = Open())
            {
                var client = host.Client;
                var threshold = new List<long>();
                var interval = new List<long>();
                var high = client.AddTriggerGroup(TriggerEventAction.NONE);
                // The level crosses 50 once, going from 10 to 60, so the rising edge releases
                // exactly once while the level stays above.
                high.AddSingleTriggerSet(host["Level"], TriggerCombineOptions.AND, TriggerReleaseOptions.RisingEdge, 50);
                high.TriggerReleasedEvent += (s, e) => { lock (threshold) threshold.Add(e.Timestamp); };
                var time = client.AddTriggerGroup(TriggerEventAction.NONE);
                time.AddTimeTriggerSet(host["Count"], TriggerCombineOptions.AND, 100 * 10000L);
                time.TriggerReleasedEvent += (s, e) => { lock (interval) interval.Add(e.Timestamp); };

                host.Write("MAIN.fLevel", 10);
                client.StartRecord();
                Thread.Sleep(150);
                long before = DateTime.UtcNow.ToFileTimeUtc();
                host.Write("MAIN.fLevel", 60);
                Wait(() => { lock (threshold) return threshold.Count > 0; });
                Thread.Sleep(400);
                client.StopRecord();

                Assert.Single(threshold);
                // The 10-sample allowance before the wall-clock reading covers a release stamped
                // with a sample time slightly earlier than that reading.
                Assert.InRange(threshold[0], before - 10 * Tick, before + 3000 * 10000L);
                Assert.True(interval.Count >= 3);
                // The time trigger releases 100 ms after the record start and then every 100 ms
                // exactly.
                Assert.Equal(client.RecordStartTime + 100 * 10000L, interval[0]);
                Assert.All(interval.Zip(interval.Skip(1), (a, b) => b - a), gap => Assert.Equal(100 * 10000L, gap));
            }
        }

        [Fact]
        public void RecordDataSubSaveAndDetachedConfigurationAreSaved()
        {
            using (var host = Open())
            {
                var client = host.Client;
                var start = client.AddTriggerGroup(TriggerEventAction.START_SUBSAVE);
                start.AddSingleTriggerSet(host["Level"], TriggerCombineOptions.AND, TriggerReleaseOptions.RisingEdge, 50);
                var stop = client.AddTriggerGroup(TriggerEventAction.STOP_SUBSAVE);
                // With the post-trigger chopped, the sub-save ends at the falling edge. Its last
                // sample is the 10 that released the stop.
                stop.ChopPostTrigger = true;
                stop.AddSingleTriggerSet(host["Level"], TriggerCombineOptions.AND, TriggerReleaseOptions.FallingEdge, 50);
                host.Write("MAIN.fLevel", 10);
                client.StartRecord();
                Thread.Sleep(100);
                host.Write("MAIN.fLevel", 60);
                Thread.Sleep(200);
                host.Write("MAIN.fLevel", 10);
                Thread.Sleep(100);
                client.StopRecord();

                var record = Save(client, s => client.SaveData(s, null, null));
                var level = Block(record, host["Level"]);
                Assert.Equal(client.GetRecordInfo(host["Level"], client.RecordStartTime, client.EndTime).DatapointAmount, level.Samples.Count);
                Assert.Equal(client.RecordStartTime, level.Samples.First().xTime);

                long length = 0;
                var sub = Save(client, s => client.SaveSubData(s, out length));
                var part = Block(sub, host["Level"]).Samples;
                Assert.InRange(length, 150 * 10000L, 1500 * 10000L);
                // A sub-save of length L holds L / Tick + 1 samples: the first is the 60 that
                // started it, the last is the 10 that stopped it.
                Assert.Equal(length / Tick + 1, part.Count);
                Assert.Equal(60.0, part.First().yValue);
                Assert.Equal(10.0, part.Last().yValue);
                Assert.All(part.Skip(1).Take(part.Count - 2), p => Assert.Equal(60.0, p.yValue));

                client.WriteDetachedConfig("<ScopeViewSerializable>line</ScopeViewSerializable>");
                var connection = client.GetTargetConnections().Single();
                // The detached configuration is stored on the server per connection and read back
                // by connection id.
                Assert.Equal("<ScopeViewSerializable>line</ScopeViewSerializable>", host.Servers.Single().DetachedConfig(connection.ConnectionId));
            }
        }

        /// <summary>
        /// The file header with every channel's file handle must be written before SaveData appends
        /// the sample data after it.
        /// </summary>
        internal static MemoryStream Save(TcAdsScopeClient client, Func<Stream, bool> save)
        {
            var stream = new MemoryStream();
            var header = new DataConfigFileHeader(client.Channels.Count);
            for (int i = 0; i < client.Channels.Count; i++)
                header.ChannelInfos[i].Handle = client.Channels[i].FileHandle;
            header.ToStream(new BinaryWriter(stream));
            Assert.True(save(stream));
            return stream;
        }

        internal static DataBlock<double> Block(MemoryStream file, ClientChannel channel)
        {
            file.Position = 0;
            var info = new DataConfigFileHeader(file).ChannelInfos.Single(i => i.Handle == channel.FileHandle);
            // Each channel's samples are the ChannelSize bytes starting at ChannelStart of the
            // whole file.
            return new DataBlock<double>(file.ToArray().Skip((int)info.ChannelStart).Take((int)info.ChannelSize).ToArray(), new doubleSampleOperations());
        }

        [Fact]
        public void RecordedChannelsAreExportedToEachFormat()
        {
            string dir = TempPath("export");
            using (var host = Open(true))
            {
                host.Record(300);
                var events = new List<CommunicationsExportEventArgs>();
                var formats = new FormatProperties[]
                {
                    new CSVProperties { HeaderKonfiguration = HeaderKonfig.Name | HeaderKonfig.SampleTime, DecimalMark = ".", ContainEOF = false },
                    new BINProperties(), new DATProperties(), new SVDProperties(),
                    new EventProperties { ExportEvent = e => events.Add(e) }, new TDMSProperties(),
                };
                foreach (var format in formats)
                {
                    var konfiguration = new ExportKonfiguration
                    {
                        Channels = host.Channels.Keys.ToList(), Format_Properties = format, FilePath = Path.Combine(dir, "line" + format.Extension),
                        ScopeView = host.View, ScopeName = host.View.Title, Silent = true,
                        ExportStartTime = host.Client.StartTime, ExportEndTime = host.Client.EndTime,
                    };
                    UiThread.Run(() =>
                    {
                        using (var exporter = ScopeExporter.CreateInstanze(konfiguration, host.Client))
                            Assert.True(exporter.Export(), format.Format.ToString());
                    });
                    // The event format writes no file, so its length is not checked.
                    if (format.Format != ExportFormat.Event)
                        Assert.True(new FileInfo(konfiguration.FilePath).Length > 0, format.Format.ToString());
                }
                long samples = (host.Client.EndTime - host.Client.StartTime) / Tick + 1;

                string[] csv = File.ReadAllLines(Path.Combine(dir, "line.csv"));
                Assert.Contains(csv, l => l.Split('\t').SequenceEqual(new[] { "Name", "Level", "Name", "Count", "Name", "Valve" }));
                Assert.Contains(csv, l => l.Split('\t').SequenceEqual(new[] { "SampleTime[ms]", "10", "SampleTime[ms]", "10", "SampleTime[ms]", "10" }));
                // Data rows are the six-column lines whose first cell is a number: the time in ms,
                // 0, 10, 20 and so on.
                var rows = csv.Select(l => l.Split('\t')).Where(c => c.Length == 6 && long.TryParse(c[0], out _)).ToList();
                Assert.Equal(samples, rows.Count);
                Assert.All(rows, r => Assert.InRange(double.Parse(r[1], System.Globalization.CultureInfo.InvariantCulture), 0, 200));
                Assert.Equal(Enumerable.Range(0, rows.Count).Select(i => (i * 10).ToString()), rows.Select(r => r[0]));

                using (var svd = File.OpenRead(Path.Combine(dir, "line.svdx")))
                {
                    var header = new DataConfigFileHeader(svd);
                    Assert.Equal(3, header.Channels);
                    Assert.True(header.ConfigSize > 0);
                }
                Assert.Contains("#BEGINCHANNELHEADER", File.ReadAllText(Path.Combine(dir, "line.dat")));
                // Every sample of each of the 3 channels must reach the export event exactly once.
                Assert.Equal(samples * 3, events.SelectMany(e => e.ChannelFrames).Sum(f => f.Times.Count));
            }
        }

        internal static void Export(ScopeHost host, FormatProperties format, string file)
        {
            var konfiguration = new ExportKonfiguration
            {
                Channels = host.Channels.Keys.ToList(), Format_Properties = format, FilePath = file,
                ScopeView = host.View, ScopeName = host.View.Title, Silent = true,
                ExportStartTime = host.Client.StartTime, ExportEndTime = host.Client.EndTime,
            };
            UiThread.Run(() =>
            {
                using (var exporter = ScopeExporter.CreateInstanze(konfiguration, host.Client))
                    Assert.True(exporter.Export(), format.Format.ToString());
            });
        }

        [Fact]
        public void DatHeaderWithTimeStampsPointsEachChannelAtItsValueColumn()
        {
            string dir = TempPath("dat");
            using (var host = Open(true))
            {
                host.Record(300);
                Export(host, new DATProperties(string.Empty, false, false, false, true), Path.Combine(dir, "line.dat"));
                long samples = (host.Client.EndTime - host.Client.StartTime) / Tick + 1;

                var headers = File.ReadAllText(Path.Combine(dir, "line.dat")).Split(new[] { "#BEGINCHANNELHEADER" }, StringSplitOptions.None).Skip(1)
                    .Select(b => b.Split('\n').Select(l => l.Trim()).Where(l => l.Contains(",")).GroupBy(l => l.Substring(0, l.IndexOf(',')))
                        .ToDictionary(g => g.Key, g => g.First().Substring(g.Key.Length + 1)))
                    .ToList();
                var level = headers.Single(h => h["201"] == "Level");
                // Key 221 is the 1-based column of the value and key 222 the number of columns per
                // row in the data file that key 211 names.
                int position = int.Parse(level["221"]), count = int.Parse(level["222"]);
                byte[] data = File.ReadAllBytes(Path.Combine(dir, level["211"]));
                // With 4 columns and column 2, row 0 starts at byte 8 and row 1 at byte 40.
                var values = Enumerable.Range(0, data.Length / 8 / count).Select(r => BitConverter.ToDouble(data, (r * count + position - 1) * 8)).ToList();
                Assert.Equal(samples, values.Count);
                Assert.All(values, v => Assert.InRange(v, 0, 200));
            }
        }

        [Fact]
        public void SvdLayoutNumbersTheExportedChannels()
        {
            string dir = TempPath("svd");
            using (var host = Open(true))
            {
                host.Record(300);
                Export(host, new SVDProperties(), Path.Combine(dir, "line.svdx"));

                byte[] file = File.ReadAllBytes(Path.Combine(dir, "line.svdx"));
                var header = new DataConfigFileHeader(new MemoryStream(file));
                // The view XML is embedded in the file at ConfigStart and is ConfigSize bytes
                // long.
                var view = ScopeXmlSerializer.ReadScope(new MemoryStream(file, (int)header.ConfigStart, (int)header.ConfigSize));
                // The exported channels are numbered 1 to 3 in the saved view.
                Assert.Equal(new[] { 1, 2, 3 }, view.Charts.SelectMany(c => c.YAxes).SelectMany(a => a.Channels).Select(c => c.IdentHandle).OrderBy(h => h));
            }
        }

        [Fact]
        public void ServerErrorsBecomeClientErrorsByTheirCode()
        {
            using (var host = Open())
            {
                var description = new ChannelDescription(851, Scope2DataType.REAL64, 8, 0, false, "MAIN.fMissing", false, new DataAccessMode());
                var e = Assert.Throws<ScopeClientException>(() => host.Client.AddChannel("Missing", new AmsNetId("192.168.31.5.1.1"), false, description, Tick));
                Assert.Equal(ScopeClientErrorCode.SymbolnameNotFound, e.ErrorCode);
                var ads = Assert.IsType<AdsErrorException>(e.InnerException);
                Assert.Equal(ScopeServerErrorCode.SymbolNameNotFound, ads.ErrorCode.ToServerErrorCode());
                Assert.True(ads.GetErrorHandle() > 0);
                Assert.StartsWith("Missing - ", e.Message);
                // A failed AddChannel leaves the channel list unchanged.
                Assert.Equal(3, host.Client.Channels.Count);
            }
            // In 0x000200FE, the upper 16 bits hold the error handle, 2, and the low byte holds
            // the server code, 0xFE. A code with no client equivalent becomes ServerResponseError.
            var unknown = TcAdsSingleScopeClient.ToClientException(new AdsErrorException("x", (AdsErrorCode)0x000200FE), "tag");
            Assert.Equal(ScopeClientErrorCode.ServerResponseError, unknown.ErrorCode);
            Assert.Equal((ScopeServerErrorCode)0xFE, ((AdsErrorException)unknown.InnerException).ErrorCode.ToServerErrorCode());
            Assert.Equal(2u, ((AdsErrorException)unknown.InnerException).GetErrorHandle());
        }
    }
}
