using System;
using System.IO;
using System.Linq;
using System.Threading;
using Examples.Scope;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The curve creator (job 5): a reference curve loaded from a teach file (analytics files made
    /// from a table) and saved as analytics files in the project folder.
    /// </summary>
    public class CurveCreatorTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), "teachcurve-" + Guid.NewGuid().ToString("N"));

        public CurveCreatorTests()
        {
            Directory.CreateDirectory(Path.Combine(temp, "project"));
            File.WriteAllText(Path.Combine(temp, "axis.csv"), Tests.Export.ExportJobTests.Axis);
            Assert.Equal(0, new IotExportVerb().Run(new[] { Path.Combine(temp, "axis.csv"), Path.Combine(temp, "teach"), "1000" }));
        }

        public void Dispose() { Directory.Delete(temp, true); }

        [Fact]
        public void TeachFileCurveIsSavedAsAnalyticsFilesOfTheProject()
        {
            UiThread.Run(() =>
            {
                var creator = new TeachFileCurveCreator(Path.Combine(temp, "teach"), Path.Combine(temp, "project"));
                Ui.Pump(30000, () => creator.Project != null);
                var sequence = creator.LegendItems.Single().Channel.GetSubMember<AcquisitionInterpreter>().Select(i => i.Acquisition).OfType<Sequence>().Single();
                // The first symbol's samples up to the first one off the cycle (the table's sixth row).
                Assert.Equal(new[] { 0.5, 1.25, 2, 2.75, 3.5 }, sequence.Data.Cast<double>());

                var questioner = QuestionerManager.Instance[typeof(ScopeProject)];
                questioner.AskUser = q => q.PossibleAnswers is SequenceExportLocations ? (object)SequenceExportLocations.ProjectPath : null;
                try
                {
                    creator.SaveAndCloseCommand.Execute(null);
                }
                finally
                {
                    questioner.AskUser = null;
                }
                var exported = Assert.Single(creator.ExportedElements.OfType<IotFileSequenceData>());
                string folder = Path.GetDirectoryName(exported.TasFile);
                Assert.Equal(Path.Combine(temp, "project", "Axis.fPos"), folder);
                using (ISource source = IotReadVerb.Open(folder, new[] { "Axis.fPos" }, 0, out long start, out long end))
                {
                    bool withTime = true;
                    source.InitRead(source.SelectedChannels.ToArray(), start, end, ref withTime);
                    var values = source.ReadRowValues(CancellationToken.None, InterpolationMode.None).Select(r => Convert.ToDouble(r[1])).ToList();
                    source.CompleteRead();
                    Assert.Equal(new[] { 0.5, 1.25, 2, 2.75, 3.5 }, values);
                }
                // The teach file keeps its layout file.
                Assert.True(File.Exists(Path.Combine(temp, "teach", "Analytics.tas")));
            });
        }
    }
}
