using System.IO;
using System.Linq;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>Exports of a recorded scope project through ScopeProject.Export.</summary>
    [Collection("Scope client")]
    public class ExportTests
    {
        [Fact]
        public void CsvExportHoldsTheRecordedValuesInTimeOrder()
        {
            string path = Path.Combine(Path.GetTempPath(), "apiexport-test.csv");
            File.Delete(path);
            using (var host = new ApiHost("10.1.1.3.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                Assert.NotNull(ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2,3", "MAIN.nCount:INT16=5,6,7" }));
                var config = new ExportConfiguration { Format_Properties = new CSVProperties(), FilePath = path, IncludeAllChannels = true, Silent = true };
                Assert.True(host.Project.Export(config));
                // DAT needs a licence level that is refused; its exporter runs behind the check
                var dat = new ExportConfiguration { Format_Properties = new DATProperties(), FilePath = Path.ChangeExtension(path, ".dat"), IncludeAllChannels = true, Silent = true };
                Assert.NotNull(ApiSteps.Refusal(host.Project, () => host.Project.Export(dat)));
                Assert.True(ApiSteps.Export(host.Project, dat));
                Assert.StartsWith("DIAEXTENDED", File.ReadAllText(dat.FilePath));
            }
            var rows = File.ReadAllLines(path).Where(l => l.Length > 0 && char.IsDigit(l[0])).Select(l => l.Split('\t')).ToList();
            Assert.True(rows.Count > 30);
            // each channel's values follow one another as written (the two are written one after the other, so
            // a sample may fall between them)
            System.Collections.Generic.List<string> Steps(int column) => rows.Select(r => r[column]).Aggregate(new System.Collections.Generic.List<string>(), (l, p) => { if (l.Count == 0 || l[l.Count - 1] != p) l.Add(p); return l; });
            Assert.Equal(new[] { "1", "2", "3" }, Steps(1));
            Assert.Equal(new[] { "5", "6", "7" }, Steps(3));
        }

        [Fact]
        public void ScaledCsvValuesTakeTheChosenDecimalMarkWhateverTheCulture()
        {
            string path = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "scaled.csv");
            var culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            var current = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                using (var host = new ApiHost("10.1.1.34.1.1", new[] { "MAIN.fLevel:REAL64" }))
                {
                    ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2,3" });
                    foreach (var interpreter in host.Chart.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.AxisGroup>().SelectMany(g => g.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.Channel>())
                        .SelectMany(c => c.SubMember.OfType<TwinCAT.Measurement.Scope.API.Model.AcquisitionInterpreter>()))
                        interpreter.ScaleFactor = 0.5;
                    var config = new ExportConfiguration { Format_Properties = new CSVProperties { DecimalMark = ".", ScaleValues = true }, FilePath = path, IncludeAllChannels = true, Silent = true };
                    Assert.True(host.Project.Export(config));
                }
            }
            finally
            {
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
                System.Threading.Thread.CurrentThread.CurrentCulture = current;
            }
            var values = File.ReadAllLines(path).Where(l => l.Length > 0 && char.IsDigit(l[0])).Select(l => l.Split('\t')[1]).ToList();
            Assert.Equal(new[] { "0.5", "1", "1.5" }, values.Where((v, n) => n == 0 || values[n - 1] != v));
        }

        // One group for the project with a file per channel: each file holds its channel in a group of its own.
        [Fact]
        public void TdmsExportWithAProjectGroupAndAFilePerChannelWritesEachFile()
        {
            string path = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "t.tdms");
            using (var host = new ApiHost("10.1.1.14.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2", "MAIN.nCount:INT16=5,6" });
                var properties = new TDMSProperties { GroupBy = TDMSGroupBY.Projekt, FilePer = TDMSGroupBY.Channel };
                Assert.True(ApiSteps.ExportBehindCheck(host.Project, new ExportConfiguration { Format_Properties = properties, FilePath = path, IncludeAllChannels = true, Silent = true }));
            }
            Assert.Equal(new[] { "t_fLevel.tdms", "t_nCount.tdms" }, Directory.GetFiles(Path.GetDirectoryName(path), "*.tdms").Select(Path.GetFileName).OrderBy(f => f));
        }

        [Fact]
        public void JpegExportWritesEachFrameOfTheImageChannelAsAnImageFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "apiexport-test-jpeg");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            using (var host = new ApiHost("10.1.1.31.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.Camera:IMAGE" }))
            {
                ApiExportVerb.Record(host, 300, new[] { "MAIN.fLevel:REAL64=1,2,3", "MAIN.Camera:IMAGE=Red,Lime,Blue" });
                var config = new ExportConfiguration { Format_Properties = FormatProperties.GetFormatProperties(ExportFormat.JPEG), FilePath = folder, IncludeAllChannels = true, IncludeAllImages = true, Silent = true };
                // exporting images needs a licence level that is refused; the exporter runs behind the check
                Assert.NotNull(ApiSteps.Refusal(host.Project, () => host.Project.Export(config)));
                Assert.True(ApiSteps.Export(host.Project, config));
            }
            // one file a frame in the image marker's folder, named by the frame's time: one sample time apart
            var files = Directory.GetFiles(Path.Combine(folder, "Image")).OrderBy(f => f).ToList();
            Assert.True(files.Count >= 6, files.Count + " files");
            Assert.All(files, f => Assert.EndsWith(".jpg", f));
            var times = files.Select(f => System.DateTime.ParseExact(Path.GetFileNameWithoutExtension(f), "dd-MM-yyyy HH-mm-ss-fff", null)).ToList();
            Assert.All(times.Skip(1).Zip(times, (t, p) => (t - p).TotalMilliseconds), d => Assert.Equal(ApiHost.ImageSampleTime / 10000, d));
            // each decodes to the camera's image of its time: the colours follow one another as written
            var colours = files.Select(f =>
            {
                using (var image = new System.Drawing.Bitmap(f))
                {
                    Assert.Equal(32, image.Width);
                    Assert.Equal(24, image.Height);
                    var c = image.GetPixel(16, 12);
                    return c.R > 200 && c.G < 50 && c.B < 50 ? "Red" : c.G > 200 && c.R < 50 && c.B < 50 ? "Lime" : c.B > 200 && c.R < 50 && c.G < 50 ? "Blue" : c.ToString();
                }
            }).ToList();
            Assert.Equal(new[] { "Red", "Lime", "Blue" }, colours.Where((c, i) => i == 0 || colours[i - 1] != c));
        }

        [Fact]
        public void EventExportHandsEachChannelsValuesToTheProject()
        {
            var values = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<object>>();
            using (var host = new ApiHost("10.1.1.2.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2,3", "MAIN.nCount:INT16=5,6,7" });
                host.Project.ExportEvent += (s, e) => { foreach (var f in e.ChannelFrames) { if (!values.ContainsKey(f.Channel.Name)) values[f.Channel.Name] = new System.Collections.Generic.List<object>(); values[f.Channel.Name].AddRange(f.Values); } };
                var config = new ExportConfiguration { Format_Properties = new EventProperties(), IncludeAllChannels = true, Silent = true };
                // the Event export is checked as CSV and BIN are: allowed at the licence stand-in's level
                Assert.True(host.Project.Export(config));
            }
            string Changes(string name) => string.Join(",", values[name].Select(System.Convert.ToDouble).Where((v, n) => n == 0 || System.Convert.ToDouble(values[name][n - 1]) != v));
            Assert.Equal("1,2,3", Changes("fLevel"));
            Assert.Equal("5,6,7", Changes("nCount"));
        }
    }
}
