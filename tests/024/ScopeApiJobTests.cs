using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TwinCAT.Ads;
using Examples.Scope;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Control;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;
using Xunit;
using static Tests.ScopeCommunications.ScopeCommunicationsJobTests;

namespace Tests.ScopeApi
{
    [Collection("Scope client")]
    public class ScopeApiJobTests
    {
        internal static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "scopeapi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A project with a data pool of ADS acquisitions dropped on a YT chart's axis group.</summary>
        internal static ScopeProject Project(params string[] symbols)
        {
            var project = new ScopeProject { HandleExceptions = false };
            var pool = new DataPool();
            project.AddMember(pool);
            foreach (var s in symbols)
                pool.AddMember(new AdsAcquisition { AmsNetId = AmsNetId.Parse("10.1.2.3.1.1"), SymbolName = s, DataType = Scope2DataType.REAL64 });
            var chart = new YTChart();
            project.AddMember(chart);
            var group = new AxisGroup();
            chart.AddMember(group);
            group.Copy(pool.SubMember.Cast<object>().ToList());
            return project;
        }

        // A project saved as .tcscopex loads back equal, channels bound to the pool's acquisitions.
        [Fact]
        public void ProjectIsSavedAndLoadedBackEqual()
        {
            string file = Path.Combine(TempDir(), "p.tcscopex");
            var project = Project("MAIN.fPos", "MAIN.fVelo");
            project.SaveToFile(file);

            var loaded = ScopeProject.LoadScopeProject(file);
            var group = loaded.SubMember.OfType<YTChart>().Single().SubMember.OfType<AxisGroup>().Single();
            var channels = group.SubMember.OfType<Channel>().ToList();
            Assert.Equal(new[] { "fPos", "fVelo" }, channels.Select(c => c.Name));
            Assert.Single(group.SubMember.OfType<TimeAxis>());
            var acquisitions = loaded.DataPool.SubMember.OfType<AdsAcquisition>().ToList();
            Assert.Equal(acquisitions, channels.Select(c => c.SubMember.OfType<AcquisitionInterpreter>().Single().Acquisition));
            Assert.Equal(project.SaveToString(), loaded.SaveToString());
        }
    

        // .tcscope into a project and back; a recorded .svd into .svdx and back, its data kept.
        [Fact]
        public void OlderFilesAreConverted()
        {
            string dir = TempDir();
            var project = ScopeConverterTcScopeToTcScopeX.ConvertTcScopeToNewBase(Data("press-1.0.0.3.tcscope"));
            Assert.Equal("Press line", project.Title);
            var yt = project.SubMember.OfType<YTChart>().Single().SubMember.OfType<AxisGroup>().Single();
            Assert.Equal(new[] { "fPressure", "nStrokes", "fForce", "nSpare", "fOilTemp" },
                yt.SubMember.OfType<Channel>().Select(c => c.SubMember.OfType<AcquisitionInterpreter>().Single().Acquisition.Name));
            var xy = project.SubMember.OfType<XYChart>().Single().SubMember.OfType<AxisGroup>().Single().SubMember.OfType<Channel>().Single();
            Assert.Equal(new[] { "fCushionForce", "fCushionPos" }, xy.SubMember.OfType<AcquisitionInterpreter>().Select(x => x.Acquisition.Name).OrderBy(x => x));
            // the Spare channel, disabled in the .tcscope, stays disabled through the project's file
            string tcscopex = Path.Combine(dir, "press.tcscopex");
            project.SaveToFile(tcscopex);
            Assert.Equal(new[] { true, true, true, false, true },
                ScopeProject.LoadScopeProject(tcscopex).SubMember.OfType<YTChart>().Single().SubMember.OfType<AxisGroup>().Single().SubMember.OfType<Channel>().Select(c => c.Enabled));

            string tcscope = Path.Combine(dir, "back.tcscope");
            ScopeConverterSVProjectToTcScope.ConvertScopeProjectToTcScope(project, tcscope);
            var scope = ScopeXmlSerializer.ReadScope(tcscope);
            Assert.Equal(new[] { "MAIN.fPressure", "MAIN.nStrokes", "MAIN.fForce", "MAIN.nSpare", "HYD.fOilTemp" },
                scope.Charts.First().YAxes.SelectMany(a => a.Channels).Select(c => c.Acquisition.SymbolName));
            Assert.Equal("MAIN.fCushionPos", scope.Charts.Last().XYAxes.Single().XYChannels.Single().XAcquisition.SymbolName);

            string svd = Path.Combine(dir, "press.svd"), svdx = Path.Combine(dir, "press.svdx"), back = Path.Combine(dir, "back.svd");
            new SvdFileVerb().Run(new[] { Data("press-1.0.0.3.tcscope"), svd });
            Assert.True(ScopeConverterSVDToSVDX.ConvertSvdToSvdx(svd, svdx));
            var configuration = new ScopeProject { AutoLoadSVDXData = false };
            configuration.SetFromFile(svdx);
            Assert.Equal(7, configuration.DataPool.SubMember.OfType<AdsAcquisition>().Count());
            // opening the .svdx replays its data through the local scope server
            using (new ScopeServer.ScopeServer(AmsNetId.Local))
                Assert.True(ScopeConverterSvdxToSvd.ConvertSvdxToSvd(svdx, back));
            byte[] a = File.ReadAllBytes(svd), b = File.ReadAllBytes(back);
            long dataLength = BitConverter.ToInt64(a, 0);
            Assert.Equal(a.Take((int)dataLength), b.Take((int)dataLength));
            Assert.Equal(5, ScopeXmlSerializer.ReadScope(back).Charts.First().YAxes.SelectMany(x => x.Channels).Count());
        }
    

        // The target browser's export of dragged PLC symbols is parsed into symbols and acquisitions.
        [Fact]
        public void TargetBrowserExportBecomesAcquisitions()
        {
            string plc = Path.Combine(TempDir(), "plc.txt");
            File.WriteAllLines(plc, new[]
            {
                "struct ST_Axis fPos:LREAL nState:INT",
                "symbol MAIN.stAxis ST_Axis",
                "symbol MAIN.nCount DINT",
            });
            string xml;
            using (var device = PlcFile.Load(plc))
            {
                var extension = new AdsTargetBrowserExtension();
                extension.Init();
                xml = new SymbolExportInfoProvider(extension).ExportInfo(extension.Model.TargetInfo, null,
                    new[] { "MAIN.nCount", "MAIN.stAxis" }.Select(p => (ISymbol)new AdsSymbolAdaptor(device.FindSymbol(p))).ToArray());
            }
            Assert.True(InteractionHelper.IsTargetBrowserXML(xml));
            var info = new TargetBrowserExportInfo(xml);
            Assert.Equal(new[] { "MAIN.nCount", "MAIN.stAxis" }, info.SymbolInfos.Select(x => x.Name));
            Assert.Contains(info.DataTypes, t => t.Name == "ST_Axis");

            var questioner = QuestionerManager.Instance[typeof(ScopeProject)];
            questioner.AskUser = q => StandardAnswers.Yes;
            var acquisitions = Acquisition.AcquisitionsFromXml(xml).Cast<AdsAcquisition>().ToList();
            questioner.AskUser = null;
            Assert.Equal(new[] { "MAIN.nCount", "MAIN.stAxis.fPos", "MAIN.stAxis.nState" }, acquisitions.Select(x => x.SymbolName));
            Assert.Equal(new[] { "INT32", "REAL64", "INT16" }, acquisitions.Select(x => x.DataType.ToString()));
            Assert.All(acquisitions, x => Assert.Equal("10.1.2.3.1.1", x.AmsNetId.ToString()));
            Assert.Equal(10u, acquisitions[0].IndexOffset);
        }
    

        // Analytics files (written by the IoT stand-in's sink) load as sequences, again after the project is saved.
        [Fact]
        public void AnalyticsFilesLoadAsSequences()
        {
            string dir = TempDir(), csv = Path.Combine(dir, "t.csv"), folder = Path.Combine(dir, "aly");
            File.WriteAllLines(csv, new[] { "time;Axis.fPos:LREAL;Axis.nState:DINT" }
                .Concat(Enumerable.Range(0, 6).Select(i => (1700000000 + i * 0.25).ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + (i * 1.5).ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + i)));
            Assert.Equal(0, new IotExportVerb().Run(new[] { csv, folder, "4" }));

            var project = new ScopeProject { HandleExceptions = false };
            project.AddMember(new DataPool());
            var sequences = project.DataPool.AddIotFileSequence(folder, new List<string> { "Axis.fPos", "Axis.nState" });
            Assert.Equal(new object[] { 0.0, 1.5, 3.0, 4.5, 6.0, 7.5 }, sequences[0].Data.ToArray());
            Assert.Equal(new object[] { 0, 1, 2, 3, 4, 5 }, sequences[1].Data.ToArray());
            Assert.Equal(2500000u, sequences[0].SampleTime);

            string file = Path.Combine(dir, "seq.tcscopex");
            project.SaveToFile(file);
            var loaded = ScopeProject.LoadScopeProject(file).DataPool.SubMember.OfType<IotFileSequence>().ToList();
            Assert.Equal(sequences[0].Data.ToArray(), loaded[0].Data.ToArray());
            Assert.Equal(6, loaded[1].SampleCount);
        }
    

        // A sequence's samples are saved with its own sample time: read back from the data
        // folder with the time of the file, a 2 ms sequence stays a 2 ms sequence.
        [Fact]
        public void SequenceSamplesAreSavedWithItsSampleTime()
        {
            string file = Path.Combine(TempDir(), "s.tcscopex");
            File.WriteAllText(file, "");
            var sequence = new CustomSequence(1.5, 4) { SampleTime = 20000, FilePath = file };
            sequence.SaveData();

            var loaded = new CustomSequence();
            loaded.LoadData(sequence.GetAlyFilePath(false), true);
            Assert.Equal(20000u, loaded.SampleTime);
            Assert.Equal(sequence.Data.ToArray(), loaded.Data.ToArray());
        }

        // Each listener of an element hears of a change once: the XML listener and the value
        // listener of a chart's title both hear of a rename, however many listen to the chart.
        [Fact]
        public void ObserverTellsEachListenerOfAChangeOnce()
        {
            string file = Path.Combine(TempDir(), "p.tcscopex");
            Project("MAIN.a").SaveToFile(file);
            var observer = ScopeProjectObserver.Instance;
            observer.CreateProject(File.ReadAllText(file));
            var chart = ((ScopeProject)observer._ScopeProjects.Last()).SubMember.OfType<YTChart>().Single();
            int configurations = 0;
            var titles = new List<object>();
            observer.AddNotification(chart.Guid, (Guid id, string xml) => configurations++);
            observer.AddNotification(chart.Guid, "Title", (Guid id, string xml) => titles.Add(xml.Contains("<Title>Renamed</Title>")));
            observer.AddNotification(chart.Guid, "Title", (Guid id, object value) => titles.Add(value));
            observer.UpdateProperty(chart.Guid, "Title", "Renamed");
            Assert.Equal(new object[] { true, "Renamed" }, titles);
            Assert.True(configurations > 0);
        }

        // Statistics of a project, editing it by XML through the observer, options and user settings saved and loaded.
        [Fact]
        public void StatisticsObserverAndUserSettings()
        {
            string dir = TempDir(), file = Path.Combine(dir, "p.tcscopex");
            Project("MAIN.a", "MAIN.b", "MAIN.c").SaveToFile(file);
            var statistics = new TwinCAT.Measurement.Scope.API.Statistics.StatisticsModel(ScopeProject.LoadScopeProject(file));
            Assert.Equal(1, statistics.General.ChartCount);
            Assert.Equal(3, statistics.General.ChannelCountEnabledYT);
            Assert.Equal(3, statistics.DataTypes.TotalVariables);

            var observer = ScopeProjectObserver.Instance;
            observer.CreateProject(File.ReadAllText(file));
            var project = (ScopeProject)observer._ScopeProjects.Last();
            var chart = project.SubMember.OfType<YTChart>().Single();
            string seen = null;
            observer.AddNotification(chart.Guid, "Title", (Guid id, object value) => seen = (string)value);
            observer.UpdateProperty(chart.Guid, "Title", "Renamed");
            Assert.Equal("Renamed", chart.Title);
            Assert.Equal("Renamed", seen);
            observer.AddElement(project.Guid, typeof(YTChart), "<YTChart><Name>Added</Name></YTChart>");
            var added = project.SubMember.OfType<YTChart>().Last();
            Assert.Equal("Added", added.Name);
            Assert.Contains("<Name>Added</Name>", observer.GetElementConfiguration(added.Guid));
            observer.RemoveElement(added.Guid);
            Assert.Single(project.SubMember.OfType<YTChart>());

            var settings = ScopeUserSettings.Instance;
            bool useUserSettings = ScopeProjectBase.UseUserSettings;
            ScopeProjectBase.ScopeUserSettingsFolder = Path.Combine(dir, "settings");
            try
            {
                settings.Invalidate();
                settings.GeneralOptions.SpeedFactor = 2;
                settings.GeneralOptions.SpeedFactor = 9;
                settings.ScopeOptions.RecordTime = 420000000;
                settings.Save();
                settings.Invalidate();
                Assert.Equal(2, settings.GeneralOptions.SpeedFactor);
                ScopeProjectBase.UseUserSettings = true;
                Assert.Equal(420000000, new ScopeProject().RecordTime);
            }
            finally
            {
                ScopeProjectBase.UseUserSettings = useUserSettings;
                ScopeProjectBase.ScopeUserSettingsFolder = null;
                settings.Invalidate();
            }
        }
    

        // Undo and redo of edits; a channel copied, moved (keeping its acquisition) and linked, the move undone.
        [Fact]
        public void EditsAreUndoneAndMembersCopiedMovedAndLinked()
        {
            var project = Project("MAIN.a", "MAIN.b", "MAIN.c");
            var first = project.SubMember.OfType<YTChart>().Single().SubMember.OfType<AxisGroup>().Single();
            var chart = new YTChart();
            project.AddMember(chart);
            var second = new AxisGroup();
            chart.AddMember(second);
            var channels = first.SubMember.OfType<Channel>().ToList();
            var acquisitions = project.DataPool.SubMember.OfType<Acquisition>().ToList();
            first.RemoveMember(channels[2]);
            UndoRedoManager.Instance[project.Namespace].Clear();

            channels[0].Name = "Renamed";
            project.RecordTime = 20000000;
            project.Undo(2);
            Assert.Equal("a", channels[0].Name);
            Assert.Equal(6000000000, project.RecordTime);
            project.Redo(2);
            Assert.Equal("Renamed", channels[0].Name);
            Assert.Equal(20000000, project.RecordTime);

            second.Copy(new List<object> { channels[0] });
            var copy = second.SubMember.OfType<Channel>().Single();
            Assert.NotSame(channels[0], copy);
            Assert.Same(acquisitions[0], copy.SubMember.OfType<AcquisitionInterpreter>().Single().Acquisition);
            second.Move(first, channels[1]);
            Assert.True(second.Contains(channels[1], false));
            Assert.Same(acquisitions[1], channels[1].SubMember.OfType<AcquisitionInterpreter>().Single().Acquisition);
            copy.Link(new List<object> { acquisitions[2] });
            // A channel of a YT chart takes one acquisition: the link replaces it.
            Assert.Same(acquisitions[2], copy.SubMember.OfType<AcquisitionInterpreter>().Single().Acquisition);

            project.Undo(2);
            Assert.Same(acquisitions[0], copy.SubMember.OfType<AcquisitionInterpreter>().Single().Acquisition);
            Assert.True(first.Contains(channels[1], false));
            Assert.Same(acquisitions[1], channels[1].SubMember.OfType<AcquisitionInterpreter>().Single().Acquisition);
        }
    }
}
