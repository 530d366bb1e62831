using System;
using System.IO;
using System.Linq;
using System.Threading;
using Examples.Analytics;
using Examples.Scope;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.Measurement.Scope.Control;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// Data Scout export jobs through the export wizard's view models, on a recording in
    /// analytics files made from a table.
    /// </summary>
    public class ScoutExportTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), "scoutexport-" + Guid.NewGuid().ToString("N"));

        public ScoutExportTests()
        {
            Directory.CreateDirectory(temp);
            File.WriteAllText(Path.Combine(temp, "axis.csv"), Tests.Export.ExportJobTests.Axis);
            // The verb returns 0 on success. Each test instance gets its own recording in its own
            // folder, and Dispose removes it.
            Assert.Equal(0, new IotExportVerb().Run(new[] { Path.Combine(temp, "axis.csv"), Path.Combine(temp, "rec"), "1000" }));
        }

        public void Dispose() { Directory.Delete(temp, true); }

        private TrackEditor Editor(bool withTracks = true)
        {
            var editor = new TrackEditor();
            // The editor joins a Data Scout project before tracks are added to it.
            new DataScoutProject().AddMember(editor);
            if (withTracks)
                editor.AddTrack(ScoutData.Symbols(Tests.DataScout.DataScoutTests.Symbols, Path.Combine(temp, "rec")), false);
            return editor;
        }

        [Fact]
        public void WizardExportsTheTrackEditorToAnalyticsFilesAsAJobOfTheStartPage()
        {
            var wizard = new DataScoutExportWizardVM(Editor());
            wizard.StartPage.ExportIotFileCommand.Execute(null);
            // Exporting to analytics files goes straight to the finish page.
            Assert.Same(wizard.FinishPage, wizard.SelectedOpenViewModel);
            Assert.Contains("Compression: Uncompressed", wizard.FinishPage.FormatOptions.DataList.Select(d => d.Text));
            wizard.FinishPage.FilePath = temp;
            wizard.FinishPage.UseSymbolGuid = true;
            wizard.CreateCommand.Execute(null);

            // Create closes the finish page and returns to the start page, which lists the new
            // job.
            Assert.Same(wizard.StartPage, wizard.SelectedOpenViewModel);
            Assert.Single(wizard.OpenViewModels);
            ExportJobVM job = Assert.Single(wizard.StartPage.Exports);
            Assert.True(wizard.StartPage.HistoryHasExports);
            // The export runs as a task, so its state is final only after the wait.
            job.Model.ExportTask.Wait();
            Assert.Equal(ExportState.Finished, job.Model.State);
            Assert.False(job.CanBeCanceled);
            string folder = ((IotFileSinkConfiguration)job.Model.Sink).ExportedFolder;
            // The exported folder is created under the chosen path with a name starting with
            // "Layout_".
            Assert.StartsWith(Path.Combine(temp, "Layout_"), folder);

            using (ISource source = IotReadVerb.Open(folder, new[] { "Axis.fPos", "Axis.nState" }, 0, out long start, out long end))
            {
                bool withTime = true;
                // With time read too, column 0 is the time, 1 is fPos and 2 is nState.
                source.InitRead(source.SelectedChannels.ToArray(), start, end, ref withTime);
                var rows = source.ReadRowValues(CancellationToken.None, InterpolationMode.None).ToList();
                source.CompleteRead();
                // fPos rises by 0.75 per sample: 0.5, 1.25, 2, 2.75.
                Assert.Equal(new[] { 0.5, 1.25, 2, 2.75 }, rows.Take(4).Select(r => Convert.ToDouble(r[1])));
                Assert.Equal(new[] { 1, 1, 2, 2 }, rows.Take(4).Select(r => Convert.ToInt32(r[2])));
            }
        }

        [Fact]
        public void ExportsThatCannotStartOrWriteAreShownSo()
        {
            // A track editor without tracks: the wizard stays on the start page with the reason.
            var empty = new DataScoutExportWizardVM(Editor(false));
            empty.StartPage.ExportIotFileCommand.Execute(null);
            // Without tracks no finish page is made, and the reason goes to InfoText.
            Assert.Null(empty.FinishPage);
            Assert.Contains("does not contain any tracks", empty.InfoText);

            // No folder chosen: Create starts no job.
            var editor = Editor();
            var wizard = new DataScoutExportWizardVM(editor);
            wizard.StartPage.ExportIotFileCommand.Execute(null);
            wizard.CreateCommand.Execute(null);
            Assert.Empty(editor.Exports);
            // Without a path, Create leaves the wizard on the finish page, so the same wizard is
            // used again below.
            Assert.Same(wizard.FinishPage, wizard.SelectedOpenViewModel);

            // A folder that is a file: the job ends in error, and a start page opened later lists
            // it with the highlighted error line.
            string file = Path.Combine(temp, "taken");
            // An existing file where a folder is expected makes the job fail while writing, not at
            // Create.
            File.WriteAllText(file, "");
            wizard.FinishPage.FilePath = file;
            wizard.CreateCommand.Execute(null);
            ExportJob failed = Assert.Single(editor.Exports);
            failed.ExportTask.Wait();
            Assert.Equal(ExportState.Error, failed.State);
            // A start page built later from the same editor lists the failed job from the editor's
            // exports.
            var history = new ExportStartPageVM("Exports", editor);
            Assert.True(history.HistoryHasExports);
            TextInfoElementVM error = Assert.Single(history.Exports).InfoElements.OfType<TextInfoElementVM>().Single(i => i.Highlighted);
            Assert.Equal(failed.FailedMessage, error.Text);
            // The message must not be empty; otherwise an empty highlighted line would match too.
            Assert.False(string.IsNullOrEmpty(error.Text));
        }
    }
}
