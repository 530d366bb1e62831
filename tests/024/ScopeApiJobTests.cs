using System;
using System.IO;
using System.Linq;
using TwinCAT.Ads;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using Xunit;
using static Tests.ScopeCommunications.ScopeCommunicationsJobTests;

namespace Tests.ScopeApi
{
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

        // Job 1: a project saved as .tcscopex loads back equal, channels bound to the pool's acquisitions.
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
    

        // Job 2: .tcscope into a project and back; a recorded .svd into .svdx and back, its data kept.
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
            using (ScopeHost.Open(ScopeConverterSVProjectToTcScope.CreateSerializableScope(configuration), false))
                Assert.True(ScopeConverterSvdxToSvd.ConvertSvdxToSvd(svdx, back));
            byte[] a = File.ReadAllBytes(svd), b = File.ReadAllBytes(back);
            long dataLength = BitConverter.ToInt64(a, 0);
            Assert.Equal(a.Take((int)dataLength), b.Take((int)dataLength));
            Assert.Equal(5, ScopeXmlSerializer.ReadScope(back).Charts.First().YAxes.SelectMany(x => x.Channels).Count());
        }
    }
}
