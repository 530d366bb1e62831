using System;
using System.IO;
using System.Linq;
using System.Threading;
using Examples.Scope;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The curve creator: a reference curve loaded from a teach file (analytics files made
    /// from a table), or the curves of a track editor's tracks, saved as analytics files in the
    /// project folder.
    /// </summary>
    public class CurveCreatorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder, built by the
        /// constructor and removed by Dispose.
        /// </summary>
        private readonly string temp = Path.Combine(Path.GetTempPath(), "teachcurve-" + Guid.NewGuid().ToString("N"));

        public CurveCreatorTests()
        {
            // The project folder must exist before a creator saves into it.
            Directory.CreateDirectory(Path.Combine(temp, "project"));
            File.WriteAllText(Path.Combine(temp, "axis.csv"), Tests.Export.ExportJobTests.Axis);
            // A return of 0 means the teach folder was written from the table.
            Assert.Equal(0, new IotExportVerb().Run(new[] { Path.Combine(temp, "axis.csv"), Path.Combine(temp, "teach"), "1000" }));
        }

        /// <summary>
        /// The recursive delete also removes the teach folder and every exported file.
        /// </summary>
        public void Dispose() { Directory.Delete(temp, true); }

        [Fact]
        public void TeachFileCurveIsSavedAsAnalyticsFilesOfTheProject()
        {
            UiThread.Run(() =>
            {
                var creator = new TeachFileCurveCreator(Path.Combine(temp, "teach"), Path.Combine(temp, "project"));
                // The creator loads in the background; its Project stays null until the teach file
                // is read.
                Ui.Pump(30000, () => creator.Project != null);
                var sequence = creator.LegendItems.Single().Channel.GetSubMember<AcquisitionInterpreter>().Select(i => i.Acquisition).OfType<Sequence>().Single();
                // The first symbol's samples up to the first one off the cycle (the table's sixth row).
                Assert.Equal(new[] { 0.5, 1.25, 2, 2.75, 3.5 }, sequence.Data.Cast<double>());
                // The creator's chart, shown, draws the curve's five points.
                Assert.Equal(new[] { 5 }, TeachCurveVerb.ShownPoints(creator));

                TeachCurveVerb.Save(creator.SaveAndCloseCommand);
                // The window's host disposes the creator when the window closes.
                creator.Dispose();
                // One symbol yields exactly one exported sequence.
                var exported = Assert.Single(creator.ExportedElements.OfType<IotFileSequenceData>());
                string folder = Path.GetDirectoryName(exported.TasFile);
                // Each symbol is exported into a folder under the project folder, named after the
                // symbol.
                Assert.Equal(Path.Combine(temp, "project", "Axis.fPos"), folder);
                using (ISource source = IotReadVerb.Open(folder, new[] { "Axis.fPos" }, 0, out long start, out long end))
                {
                    bool withTime = true;
                    // With withTime set, each row starts with the time, so the first channel's
                    // value is at index 1.
                    source.InitRead(source.SelectedChannels.ToArray(), start, end, ref withTime);
                    var values = source.ReadRowValues(CancellationToken.None, InterpolationMode.None).Select(r => Convert.ToDouble(r[1])).ToList();
                    source.CompleteRead();
                    Assert.Equal(new[] { 0.5, 1.25, 2, 2.75, 3.5 }, values);
                }
                // The teach file keeps its layout file.
                Assert.True(File.Exists(Path.Combine(temp, "teach", "Analytics.tas")));
            });
        }

        [Fact]
        public void TrackCurvesAreSavedAsAnalyticsFilesBesideTheEditorProject()
        {
            var project = new DataScoutProject();
            project.AddMember(new DataPool());
            var editor = new TrackEditor();
            project.AddMember(editor);
            editor.AddTrack(Examples.Analytics.ScoutData.Symbols(Tests.DataScout.DataScoutTests.Symbols, Path.Combine(temp, "teach")), false);
            // The selection spans every sample, so each curve keeps all seven values.
            editor.SelectionEnd = editor.MaxSampleCount;
            // The editor project is saved first because the exported folder is placed inside the
            // project's folder.
            project.SaveToFile(Path.Combine(temp, "project", "tracks.tcscout"));
            UiThread.Run(() =>
            {
                var creator = TrackCurveVerb.Load(editor);
                var curves = creator.LegendItems.Select(l => l.Channel.GetSubMember<AcquisitionInterpreter>().Single().Acquisition).Cast<TrackSequence>().ToList();
                Assert.Equal(new[] { "fPos", "nState", "bOn" }, curves.Select(c => c.Name));
                Assert.Equal(new[] { 0.5, 1.25, 2, 2.75, 3.5, 4.25, 5 }, curves[0].Data.Cast<double>());

                creator.SaveAndCloseCommand.Execute(null);
                creator.Dispose();
                // All three curves go into a single analytics file.
                string tasFile = creator.ExportedElements.OfType<IotFileSequenceData>().Select(x => x.TasFile).Distinct().Single();
                string folder = Path.GetDirectoryName(tasFile);
                Assert.Equal(Path.Combine(temp, "project"), Path.GetDirectoryName(folder));
                using (ISource source = IotReadVerb.Open(folder, new[] { "Data.fPos", "Data.bOn" }, 0, out long start, out long end))
                {
                    bool withTime = true;
                    source.InitRead(source.SelectedChannels.ToArray(), start, end, ref withTime);
                    var rows = source.ReadRowValues(CancellationToken.None, InterpolationMode.None).ToList();
                    source.CompleteRead();
                    Assert.Equal(curves[0].Data.Cast<double>(), rows.Select(r => Convert.ToDouble(r[1])));
                    // The boolean track reads back as booleans in the second value column.
                    Assert.Equal(new[] { true, true, false, false, true, true, false }, rows.Select(r => Convert.ToBoolean(r[2])));
                }
            });
        }
    }
}
