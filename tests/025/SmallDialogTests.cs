using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The small dialogs' view models: the channel stretch dialog of the curve creator, the
    /// channel selection, the comment template window.
    /// </summary>
    public class SmallDialogTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), "dialogs-" + Guid.NewGuid().ToString("N"));

        public SmallDialogTests()
        {
            Directory.CreateDirectory(temp);
        }

        public void Dispose() { Directory.Delete(temp, true); }

        /// <summary>Saves a custom curve, the stretch dialog answered with the sample time (null: closed without OK).</summary>
        private CustomCurveCreatorVM SaveCustomCurve(uint? sampleTime)
        {
            var creator = new CustomCurveCreatorVM(temp);
            // The creator loads its chart asynchronously. Waiting for its panel and the end of
            // loading comes before the dialog is driven.
            Ui.Pump(30000, () => creator.ChartPanel != null && !creator.Loading);
            StretchCurveVerb.OnStretchDialog(creator, vm =>
            {
                Assert.Equal(10000u, vm.BaseSampleTime);
                // With null the dialog gets 0, which disables finishing. The dialog is then left
                // without OK, so nothing is saved.
                vm.BaseSampleTime = sampleTime ?? 0;
                Assert.Equal(sampleTime != null, vm.CanFinish);
                if (sampleTime != null)
                    vm.UseSampleTimeAndClose.Execute(null);
            });
            // Saving opens the stretch dialog, which is answered by the callback set above.
            TeachCurveVerb.Save(creator.SaveAndCloseCommand);
            creator.Dispose();
            return creator;
        }

        [Fact]
        public void StretchDialogSampleTimeIsTheSavedCurvesAndClosingWithoutOkSavesNothing()
        {
            UiThread.Run(() =>
            {
                var exported = Assert.Single(SaveCustomCurve(20000).ExportedElements.OfType<IotFileSequenceData>());
                using (ISource source = IotReadVerb.Open(Path.GetDirectoryName(exported.TasFile), new string[0], 0, out long start, out long end))
                {
                    Assert.Equal(20000UL, source.Channels.Single().SampleTime);
                    // The custom curve's 1000 samples, 2 ms apart.
                    Assert.Equal(999 * 20000, end - start);
                }
                Assert.Empty(SaveCustomCurve(null).ExportedElements);
            });
        }

        [Fact]
        public void ChannelSelectionListsTheFilesChannelsAndReturnsTheTickedOnes()
        {
            File.WriteAllText(Path.Combine(temp, "axis.csv"), Tests.Export.ExportJobTests.Axis);
            Assert.Equal(0, new IotExportVerb().Run(new[] { Path.Combine(temp, "axis.csv"), Path.Combine(temp, "recording"), "1000" }));
            // The recording's file is given with bOn already ticked.
            var vm = new SelectChannelsDialog_VM(Path.Combine(temp, "recording", "Analytics.tas"), new List<string> { "bOn" });
            Assert.Equal(PathType.AlyFile, vm.PathType);
            Assert.Equal(new[] { "Axis", "aTemp", "bOn" }, vm.Channels.Select(c => c.ShortName));
            Assert.Equal(new[] { "bOn" }, vm.GetSelectedChannels());
            int finished = 0;
            vm.FinishView += (s, e) => finished++;
            // Clicking the Axis group ticks all of its members, listed by full name before bOn.
            vm.Channels[0].ClickCommand.Execute(null);
            vm.OkCommand.Execute(null);
            Assert.Equal(DialogResult.OK, vm.ControlResult);
            // OK ends the dialog once, with result OK.
            Assert.Equal(1, finished);
            Assert.Equal(new[] { "Axis.fPos", "Axis.nState", "Axis.sName", "bOn" }, vm.GetSelectedChannels());
            vm.SelectAll();
            // All seven channels, the same number the CSV header offers after the time.
            Assert.Equal(7, vm.GetSelectedChannels().Count);

            // A CSV file offers the columns of its header after the time; Cancel ends the dialog too.
            var csv = new SelectChannelsDialog_VM(Path.Combine(temp, "axis.csv"), null);
            Assert.Equal(7, csv.Channels.Count);
            csv.CancelCommand.Execute(null);
            Assert.Equal(DialogResult.Cancel, csv.ControlResult);
            // A file that does not exist offers no channels.
            Assert.Empty(new SelectChannelsDialog_VM(Path.Combine(temp, "none.svdx"), null).Channels);
        }

        [Fact]
        public void TemplatesAreSavedInTheUserFolderAndMakeCommentsOfAChart()
        {
            // The settings folder is static and shared with other tests, so it is pointed at the
            // temp folder and restored in finally.
            string settings = ScopeProjectBase.ScopeUserSettingsFolder;
            ScopeProjectBase.ScopeUserSettingsFolder = temp;
            try
            {
                var window = new TemplateWindowVM();
                Assert.Empty(window.Templates);
                foreach (string text in new[] { "Check the valve", "Pump restarted" })
                {
                    window.AddTemplateCommand.Execute(null);
                    // Add appends a template; the text is set on the last one.
                    window.Templates.Last().CommentTextValue = text;
                }
                // Templates reach their files only on Save, and a new window reads them back from
                // the folder.
                window.Save();
                var again = new TemplateWindowVM();
                Assert.Equal(new[] { "Check the valve", "Pump restarted" }, again.Templates.Select(t => t.CommentTextValue));

                var chart = new YTChart();
                new ScopeProject().AddMember(chart);
                // The command takes the path of the template's file and adds a comment with its
                // text.
                chart.GetCommands().Single(c => c.Name == "AddTemplateComment").Execute(again.Templates[1].ReferencedModel.FilePath);
                Assert.Equal("Pump restarted", Assert.Single(chart.SubMember.OfType<Comment>()).CommentStartValue);

                // A template deleted in the window loses its file.
                again.Templates[0].DeleteConfirmend();
                Assert.Equal(new[] { "Pump restarted" }, new TemplateWindowVM().Templates.Select(t => t.CommentTextValue));
            }
            finally
            {
                ScopeProjectBase.ScopeUserSettingsFolder = settings;
            }
        }
    }

    /// <summary>The marker table's Copy command: the whole table, or the rows selected.</summary>
    [Collection("Scope client")]
    public class MarkerTableViewTests
    {
        [Fact]
        public void CopyGivesTheWholeTableOrTheSelectedRows()
        {
            using (var host = new ApiHost("10.1.1.17.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                // fLevel is recorded as 1.5, 2, 4 and 8.5, 500 apart. The markers below are built
                // at 400 and 1400.
                ApiExportVerb.Record(host, 500, new[] { "MAIN.fLevel:REAL64=1.5,2,4,8.5" });
                var table = ApiMarkersVerb.Build(host, 400, 1400);
                // The difference row is M2 − M1 = 4 − 1.5 = 2.5.
                Assert.Equal("Marker\tfLevel\r\nM1\t1.5\r\nM2\t4\r\nM2 - M1\t2.5\r\n", table.GetClipboardString(false));
                // With no row selected the selected-rows copy takes them all.
                Assert.Equal(table.GetClipboardString(false), table.GetClipboardString(true));
                // Row 2 is the difference row, so only it is copied, below the header.
                table.Rows[2].IsSelected = true;
                Assert.Equal("Marker\tfLevel\r\nM2 - M1\t2.5\r\n", table.GetClipboardString(true));
            }
        }
    }
}
