using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Examples.Scope;
using TwinCAT.Ads;
using TwinCAT.IoT.Communication.PayLoad.TcIoTAlySPHistoricalStream_Desc;
using TwinCAT.IoT.MQTT;
using TwinCAT.Scope2;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;
using Xunit;
using static Tests.ScopeCommunications.ScopeCommunicationsJobTests;

namespace Tests.ScopeView
{
    /// <summary>
    /// The jobs of the scope view control, on line.tcscope (Level REAL64, Count INT16, Valve BIT
    /// of a PLC played by the example's host). The control's public load, save, record and export
    /// methods are refused by the licence stand-in; the jobs run through the steps behind them.
    /// </summary>
    [Collection("Scope client")]
    public class ScopeViewJobTests
    {
        internal static ScopeViewControl Control() => new ScopeViewControl(new ScopeViewSerializable(ScopeXmlSerializer.ReadScope(Data("line.tcscope"))));

        private static string[] Names(IScopeYAxis axis) => axis.Channels.Select(c => c.Name).ToArray();

        [Fact]
        public void ConfigurationEditedInMemoryIsSavedAndReadBack()
        {
            UiThread.Run(() =>
            {
                var control = Control();
                ScopeViewControlChart chart = control.NewChart(scopeDisplayModes.XT);
                chart.Name = "Counts";
                ScopeViewControlYAxis axis = chart.NewAxis(), second = chart.NewAxis();
                control.MoveChannel(control.Charts[0].Axes[0].Channels.First(c => c.Name == "Count"), axis);
                control.MoveChannel(control.Charts[0].Axes[0].Channels.First(c => c.Name == "Valve"), second);
                control.DeleteChart(control.NewChart(scopeDisplayModes.XY));
                int handle = 1;
                foreach (ScopeViewControlChannel channel in control.Charts.SelectMany(c => c.Axes).SelectMany(a => a.Channels))
                    channel.IdentHandle = handle++;
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tcscope");
                ScopeXmlSerializer.WriteScope(new ScopeViewSerializable(control), path);
                string text = ScopeXmlSerializer.WriteScopeToString(control);
                control.Dispose();

                foreach (IScopeView back in new[] { ScopeXmlSerializer.ReadScope(path), ScopeXmlSerializer.ReadScopeFromString(text) })
                {
                    Assert.Equal(new[] { "Line", "Counts" }, back.Charts.Select(c => c.Name));
                    Assert.Equal(new[] { "Level" }, Names(back.Charts[0].YAxes[0]));
                    Assert.Equal(new[] { new[] { "Count" }, new[] { "Valve" } }, back.Charts[1].YAxes.Select(Names));
                    Assert.Equal(Scope2DataType.INT16, back.Charts[1].YAxes[0].Channels[0].Acquisition.DataType);
                }
                File.Delete(path);
            });
        }

        [Fact]
        public void NewChartFollowsItsOverwriteModeSetting()
        {
            UiThread.Run(() =>
            {
                var control = Control();
                ScopeViewControlChart chart = control.NewChart(scopeDisplayModes.XT);
                chart.Style.DisplayOverwriteMode = true;
                Assert.Equal(scopeDisplayModes.YTOverwrite, chart.ChartType);
                control.Dispose();
            });
        }

        [Fact]
        public void RecordIsNavigatedAndSavedAsDataFile()
        {
            using (ScopeHost.Open(Data("line.tcscope"), true, false))
                UiThread.Run(() =>
                {
                    var control = Control();
                    control.ScopeError += (s, e) => e.Handled = true;
                    Assert.Throws<ScopeInvalidProductLevel>(() => control.Operating.StartRecord());
                    ViewSteps.Record(control, 2500);
                    Assert.Equal(ScopeViewControlStates.REPLY, control.State);

                    ChartOperating display = control.Charts[0].ChartOperating;
                    display.StopDisplay();
                    long start = control.Operating.StatusTimes.StartRecord;
                    display.Goto(start + 2000000); Ui.Pump(300);
                    display.Goto(start + 4000000); Ui.Pump(300);
                    Assert.Equal(start + 4000000, display.PositionAbsolute);
                    display.UndoTimePositionChange(); Ui.Pump(300);
                    Assert.Equal(start + 2000000, display.PositionAbsolute);
                    display.RedoTimePositionChange(); Ui.Pump(300);
                    display.Scroll(Direction.Forward); Ui.Pump(300);
                    Assert.Equal(start + 4000000 + display.DisplayWidth / 10, display.PositionAbsolute);

                    string path = Path.GetTempFileName();
                    Assert.True(ViewSteps.SaveData(control, path));
                    control.Dispose();
                    using (var file = File.OpenRead(path))
                    {
                        var header = new DataConfigFileHeader(file);
                        Assert.Equal(3, header.ChannelInfos.Length);
                        Assert.Equal(file.Length, header.ConfigStart + header.ConfigSize);
                    }
                    File.Delete(path);
                });
        }

        [Fact]
        public void RecordIsExportedAsCsv()
        {
            using (ScopeHost.Open(Data("line.tcscope"), true, false))
                UiThread.Run(() =>
                {
                    var control = Control();
                    control.ScopeError += (s, e) => e.Handled = true;
                    ViewSteps.Record(control, 1500);
                    var client = ViewSteps.Client(control);
                    string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
                    var konfiguration = new ExportKonfiguration { FilePath = path, ExportStartTime = client.StartTime, ExportEndTime = client.EndTime, Silent = true, Format_Properties = new CSVProperties() };
                    konfiguration.Channels.AddRange(control.EnabledChannels);
                    Assert.Throws<ScopeInvalidProductLevel>(() => control.Operating.Export(konfiguration));
                    Assert.True(ViewSteps.Export(control, konfiguration));
                    control.Dispose();
                    string[] lines = File.ReadAllLines(path);
                    Assert.Contains(lines, l => l.StartsWith("SymbolName\tMAIN.fLevel\tSymbolName\tMAIN.nCount"));
                    Assert.True(lines.Count(l => l.Length > 0 && char.IsDigit(l[0])) >= 40);
                    File.Delete(path);
                });
        }

        [Fact]
        public void TriggerReleasesAndCursorsReadTheRecordedValues()
        {
            using (ScopeHost.Open(Data("line.tcscope"), true, false))
                UiThread.Run(() =>
                {
                    var control = Control();
                    control.ScopeError += (s, e) => e.Handled = true;
                    var form = new System.Windows.Forms.Form { Width = 900, Height = 600 };
                    ViewConfigVerb.Documents(control, form);
                    ScopeViewControlChart chart = control.Charts[0];
                    ScopeViewControlTriggerGroup group = control.TriggerModule.NewTriggerGroup();
                    group.TriggerAction = TriggerEventAction.NONE;
                    ScopeViewControlSingleTriggerSet set = group.NewTriggerSet();
                    set.ConnectedChannel = chart.Axes[0].Channels.First(c => c.Name == "Level");
                    set.ReleaseOption = TriggerReleaseOptions.RisingEdge;
                    set.Threshold = 150;
                    ViewSteps.Record(control, 2500);
                    // Level is 100 + 100 sin(2 pi t / 1 s): it rises through 150 once a second.
                    Assert.InRange(group.ReleaseInfos.Count(), 2, 3);

                    long start = control.Operating.StatusTimes.StartRecord;
                    chart.ChartOperating.StopDisplay();
                    chart.ChartOperating.Goto(start); Ui.Pump(300);
                    ScopeViewControlCursor first = chart.CursorModule.NewCursor(false), second = chart.CursorModule.NewCursor(false);
                    Ui.Pump(300);
                    first.MoveCursor(100);
                    second.MoveCursor(500); Ui.Pump(300);
                    Assert.Equal(new[] { 0, 1 }, new[] { first.Index, second.Index });
                    Assert.Equal(3, second.ChannelValues.Count);
                    Assert.True(second.StatusTimes.AbsolutePosition - first.StatusTimes.AbsolutePosition > 0);
                    // Each value read out is the channel's sample at the cursor's time (10 ms samples).
                    foreach (ScopeViewControlCursor cursor in new[] { first, second })
                        foreach (object value in cursor.ChannelValues)
                            Assert.True(value is Tuple<long, object> && Math.Abs(((Tuple<long, object>)value).Item1 - cursor.StatusTimes.AbsolutePosition) <= 100000,
                                value + " at " + (cursor.StatusTimes.AbsolutePosition - start));

                    ScopeViewControlMarker low = chart.Axes[0].NewMarker("low", 50), high = chart.Axes[0].NewMarker("high", 150);
                    Assert.Equal(new[] { "low", "high" }, chart.Axes[0].Markers.Select(m => m.Name));
                    chart.Axes[0].RemoveMarker(low);
                    chart.Axes[0].RemoveMarker(high);
                    control.Dispose();
                    form.Dispose();
                });
        }

        // The overview's trigger markers of a record, as the chart is moved, and after a disconnect.
        [Fact]
        public void OverviewTriggerMarkersAreRemovedOnDisconnect()
        {
            using (ScopeHost.Open(Data("line.tcscope"), true, false))
                UiThread.Run(() => OverviewTriggerMarkers(1, (control, groups, cursors) =>
                {
                    Assert.Equal(groups[0].ReleaseInfos.Count(), cursors.Count);
                    control.Operating.DisConnect(false);
                    Assert.Empty(cursors);
                }));
        }

        // Two trigger groups releasing at the same time stamps each keep their own markers.
        [Fact]
        public void TriggerGroupsReleasingTogetherEachShowTheirMarkers()
        {
            using (ScopeHost.Open(Data("line.tcscope"), true, false))
                UiThread.Run(() => OverviewTriggerMarkers(2, (control, groups, cursors) =>
                {
                    Assert.Equal(groups[0].ReleaseInfos.Select(r => r.ReleaseTime), groups[1].ReleaseInfos.Select(r => r.ReleaseTime));
                    Assert.Equal(2 * groups[0].ReleaseInfos.Count(), cursors.Count);
                }));
        }

        private static void OverviewTriggerMarkers(int groupCount, Action<ScopeViewControl, ScopeViewControlTriggerGroup[], TwinCAT.Scope2.Charting.ChartingBase.CursorCollection> check)
        {
            var control = Control();
            control.ScopeError += (s, e) => e.Handled = true;
            var form = new System.Windows.Forms.Form { Width = 900, Height = 600 };
            ViewConfigVerb.Documents(control, form);
            ScopeViewControlChart chart = control.Charts[0];
            chart.Style.VisibleOverview = true;
            var groups = Enumerable.Range(0, groupCount).Select(i => control.TriggerModule.NewTriggerGroup()).ToArray();
            foreach (ScopeViewControlTriggerGroup group in groups)
            {
                group.TriggerAction = TriggerEventAction.NONE;
                ScopeViewControlSingleTriggerSet set = group.NewTriggerSet();
                set.ConnectedChannel = chart.Axes[0].Channels.First(c => c.Name == "Level");
                set.ReleaseOption = TriggerReleaseOptions.RisingEdge;
                set.Threshold = 150;
            }
            ViewSteps.Record(control, 2500);
            chart.ChartOperating.StopDisplay();
            chart.ChartOperating.Goto(control.Operating.StatusTimes.StartRecord); Ui.Pump(300);
            var overview = (TwinCAT.Scope2.Charting.ChartingBase.ChartControl)typeof(ScopeViewControlChart)
                .GetProperty("ChartControlOverview", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(chart);
            check(control, groups, overview.Charts[0].Cursors);
            control.Dispose();
            form.Dispose();
        }

        [Fact]
        public void GotoMinusOneShowsTheEndOfTheRecord()
        {
            using (ScopeHost.Open(Data("line.tcscope"), true, false))
                UiThread.Run(() =>
                {
                    var control = Control();
                    control.ScopeError += (s, e) => e.Handled = true;
                    ViewSteps.Record(control, 2500);
                    ChartOperating display = control.Charts[0].ChartOperating;
                    display.StopDisplay();
                    display.Goto(control.Operating.StatusTimes.StartRecord); Ui.Pump(300);
                    display.Goto(-1); Ui.Pump(300);
                    long end = control.Operating.StatusTimes.RecordEnd;
                    Assert.InRange(display.PositionAbsolute, end - display.DisplayWidth * 3 / 2, end - display.DisplayWidth / 2);
                    control.Dispose();
                });
        }

        [Fact]
        public void CursorsOfALoadedConfigurationReportTheirMoves()
        {
            UiThread.Run(() =>
            {
                var source = Control();
                source.Charts[0].CursorModule.NewCursor(false);
                var control = new ScopeViewControl(new ScopeViewSerializable(ScopeXmlSerializer.ReadScopeFromString(ScopeXmlSerializer.WriteScopeToString(source))));
                source.Dispose();
                var form = new System.Windows.Forms.Form { Width = 900, Height = 600 };
                ViewConfigVerb.Documents(control, form);
                CursorModule module = control.Charts[0].CursorModule;
                int changes = 0;
                module.CursorChangedEvent += (s, e) => changes++;
                Ui.Pump(300);
                module.Cursors.Single().MoveCursor(200); Ui.Pump(300);
                Assert.True(changes > 0);
                control.Dispose();
                form.Dispose();
            });
        }

        [Fact]
        public void CursorPanelRowsSwitchTheirOwnChannelAndAxis()
        {
            UiThread.Run(() =>
            {
                var control = Control();
                ScopeViewControlChart chart = control.Charts[0];
                ScopeViewControlYAxis second = chart.NewAxis(), counts = chart.NewAxis();
                control.MoveChannel(chart.Axes[0].Channels.First(c => c.Name == "Count"), counts);
                chart.Axes[0].Style.Visible = false;
                var panel = new TwinCAT.Scope2.View.CursorModuleControl { CursorModule = chart.CursorModule };
                var form = new System.Windows.Forms.Form { Width = 900, Height = 600 };
                form.Controls.Add(panel);
                form.Show();
                var lists = Lists(panel).ToDictionary(l => l.Columns[0].Text);
                var level = chart.Channels.First(c => c.Name == "Level").Style;
                var count = chart.Channels.First(c => c.Name == "Count").Style;
                lists["Channel"].Items[0].Checked = false;
                Assert.Equal(new[] { false, true }, new[] { level.ShowCursorValue, count.ShowCursorValue });
                Assert.Equal(second.Name, lists["Y-Axes"].Items[0].Text);
                lists["Y-Axes"].Items[0].Checked = false;
                Assert.Equal(new[] { true, false }, new[] { chart.Axes[0].Style.ShowCursorValue, second.Style.ShowCursorValue });
                control.Dispose();
                form.Dispose();
            });
        }

        private static System.Collections.Generic.IEnumerable<System.Windows.Forms.ListView> Lists(System.Windows.Forms.Control parent) =>
            parent.Controls.Cast<System.Windows.Forms.Control>().SelectMany(c => c is System.Windows.Forms.ListView ? new[] { (System.Windows.Forms.ListView)c } : Lists(c));

        [Fact]
        public void ConfigurationCheckReadsTheSymbolsThroughTheCommunicationPool()
        {
            using (var host = ScopeHost.Open(Data("line.tcscope"), false, false))
            using (new AdsDevice(new AmsAddress(AdsRouter.LocalNetId, (int)AmsPort.SystemService), "This system"))
            using (new AdsDevice(new AmsAddress(new AmsNetId("192.168.31.5.1.1"), (int)AmsPort.SystemService), "PLC system"))
                UiThread.Run(() =>
                {
                    var control = Control();
                    control.ScopeError += (s, e) => e.Handled = true;
                    Assert.Contains(control.AvailableTargets, t => t.NetId == new AmsNetId("192.168.31.5.1.1") && t.State == AdsState.Run);
                    var channels = ViewSteps.Channels(control).ToList();
                    foreach (var channel in channels)
                        channel.Acquisition.DataType = Scope2DataType.UINT8;
                    control.Operating.CheckConfiguration();
                    Assert.Equal("REAL64 INT16 BIT", string.Join(" ", channels.Select(c => c.Acquisition.DataType)));
                    control.Dispose();
                });
        }

        [Fact]
        public void ChannelTakesTheAttributesOfItsSymbolAndOfTheSymbolsDataType()
        {
            string plc = Path.GetTempFileName();
            File.WriteAllLines(plc, new[] { "alias T_Level LREAL", "attr T_Level TcScope <LineWidth:3>", "symbol MAIN.fLevel T_Level", "attr MAIN.fLevel BaseUnit Pressure" });
            using (PlcFile.Load(plc))
                UiThread.Run(() =>
                {
                    var control = Control();
                    control.ScopeError += (s, e) => e.Handled = true;
                    ScopeViewControlChannel channel = ViewSteps.Channels(control).First();
                    // The type's attribute sets the line width, the symbol's the unit (of Y and of X).
                    Func<Acquisition> level = () => new Acquisition { AmsNetId = new AmsNetId(PlcFile.NetId), TargetPort = PlcFile.Port, SymbolName = "MAIN.fLevel" };
                    channel.Acquisition = level();
                    var xy = new ScopeViewControlXYChannel(channel.ParentAxis) { XAcquisition = level() };
                    Assert.Equal(3f, channel.Style.LineWidth);
                    Assert.Equal(TwinCAT.TargetBrowser.Utilities.Units.eUnitBase.Pressure, channel.Style.ResultingUnit.Unit.BaseUnit);
                    Assert.Equal(TwinCAT.TargetBrowser.Utilities.Units.eUnitBase.Pressure, xy.Style.XResultingUnit.Unit.BaseUnit);
                    control.Dispose();
                });
            File.Delete(plc);
        }

        [Fact]
        public void SessionProviderListsTheHistoricalRecordsOfItsTopic()
        {
            MqttBroker broker = MqttBroker.Start("localhost", 18833);
            var description = new TcIoTAlySPHistoricalStreamDesc();
            description.Records.Add(new RecordTimestamps { RecordID = 1, RecordAlias = "Morning", StartTimestamp = new DateTime(2026, 12, 1, 6, 0, 0).ToFileTime(), EndTimestamp = new DateTime(2026, 12, 1, 8, 30, 0).ToFileTime() });
            broker.Publish("Plant/Line1/Hist/1/Desc", description.ToPayload(), true);
            broker.Publish("Other/Hist/1/Desc", new TcIoTAlySPHistoricalStreamDesc().ToPayload(), true);

            var provider = new MqttHistoricalSessionProvider(new ConnectionSettings { Broker = "localhost", BrokerPort = 18833 }, "Plant/Line1");
            var record = Assert.Single(provider.Records);
            MqttBroker.Stop("localhost", 18833);
            Assert.Equal("Morning", record.Alias);
            Assert.Equal(new DateTime(2026, 12, 1, 6, 0, 0), record.TimeRange.StartTime);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), record.TimeRange.EndTime);
        }

        [Fact]
        public void ProductLevelQueriesAreRefusedByTheLicenceService()
        {
            Assert.Equal(Scope2ProductLevel.NONE, ScopeViewControl.GetCurrentProductLevel());
            Assert.False(ScopeViewControl.HasRequiredProductLevel());
            UiThread.Run(() =>
            {
                var control = new ScopeViewControl();
                var e = Assert.Throws<ScopeInvalidProductLevel>(() => control.LoadScopeConfigFromString(File.ReadAllText(Data("line.tcscope"))));
                Assert.Contains("Integrate ScopeViewControl", e.Message);
                Assert.Equal(Scope2ProductLevel.NONE, control.ProductLevel);
                control.Dispose();
            });
        }

        [Fact]
        public void NewNamesGetTheLowestFreeRunningNumber()
        {
            IScopeView view = ScopeXmlSerializer.ReadScope(Data("line.tcscope"));
            Assert.Equal("line(1)", ScopeNameHelper.SetNameSuffix(view, "line", ScopeLevel.Chart));
            Assert.Equal("Values(1)", ScopeNameHelper.SetNameSuffix(view, "Values", ScopeLevel.Axis));
            Assert.Equal("Level(1)", ScopeNameHelper.SetNameSuffix(view, "Level", ScopeLevel.Channel));
            Assert.Equal("Pressure", ScopeNameHelper.SetNameSuffix(view, "Pressure", ScopeLevel.Channel));
        }
    }
}
