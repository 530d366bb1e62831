using System;
using System.IO;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using Xunit;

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
    }
}
