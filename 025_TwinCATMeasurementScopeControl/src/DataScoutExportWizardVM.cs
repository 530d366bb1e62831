using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// The Data Scout export wizard (the view model of <see cref="ExportWindow"/>'s wizard view):
    /// its start page lists the track editor's export jobs; an export started there checks the
    /// track editor and opens the finish page with the sink of the chosen format. Create exports
    /// the track editor to the finish page's path as a new job, which the start page lists, and
    /// returns to it.
    /// </summary>
    public class DataScoutExportWizardVM : MainWizardViewVM
    {
        public DataScoutExportWizardVM(TrackEditor project)
        {
            Project = project;
            StartPage = new ExportStartPageVM("Exports", project);
            StartPage.StartNewExport += StartPage_StartNewExport;
            AddUserControl(StartPage);
            MenueVM.SelectedPoint = 0;
        }

        public TrackEditor Project { get; }

        public ExportStartPageVM StartPage { get; }

        /// <summary>The finish page of the export being prepared, null on the start page.</summary>
        public DataScoutFinishVM FinishPage { get; private set; }

        private void StartPage_StartNewExport(object sender, ExportFormat format)
        {
            if (!Project.CheckExportPossible(out string message))
            {
                InfoText = message;
                return;
            }
            RemoveUserControlRange(1);
            FinishPage = new DataScoutFinishVM("Finish", Project, format == ExportFormat.ADS5B61 ? new IotFileSinkConfiguration() : null) { IsReady = true };
            AddUserControl(FinishPage);
            // The start page never goes on with Next itself: it lets the wizard go on once.
            StartPage.IsReady = true;
            StartPage.CanNext = true;
            Next();
            StartPage.CanNext = false;
        }

        protected override bool createFollowingPage(int nextSelectionPage)
        {
            return nextSelectionPage == 1 && FinishPage != null;
        }

        protected override void Create()
        {
            if (FinishPage?.SinkConfig == null || string.IsNullOrEmpty(FinishPage.FilePath))
            {
                InfoText = "Choose the folder of the export.";
                return;
            }
            if (FinishPage.SinkConfig is IotFileSinkConfiguration iotSink)
            {
                iotSink.DestinationPath = FinishPage.FullPath;
                iotSink.AppendLayoutFolder = FinishPage.UseSymbolGuid;
            }
            Project.Export(FinishPage.SinkConfig);
            Back();
            RemoveUserControlRange(1);
            FinishPage = null;
        }
    }
}
