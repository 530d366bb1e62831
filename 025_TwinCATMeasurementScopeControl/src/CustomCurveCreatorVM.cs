/*
 * Builds an in-memory DataScout project with one chart, so a curve can be created and exported as
 * files. The constructor stores the export folder and starts Load. Load builds the data pool,
 * chart, axis group, a channel that reads a generated CustomSequence, and its styles on a worker
 * thread. When the await completes, Load publishes Project and ChartPanel. Export needs that
 * Project and its DataPool, and writes one file per entry of the inherited Sequences into the
 * folder derived from ExportParentFolder. Both methods hold Loading true while they work.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Measurement.Scope.API.Model;


    public class CustomCurveCreatorVM : CurveCreatorVM
    {
        private string _exportParentFolder;

        public CustomCurveCreatorVM(string folderPath)
        {
            this.LegendModifiable = true;
            this.ExportParentFolder = folderPath;
            // Load is async void, so the constructor returns before the chart exists, and Project
            // and ChartPanel are assigned later. Because Load is virtual, an override runs before
            // a derived class's constructor body has run.
            this.Load();
        }

        public string ExportParentFolder
        {
            get => _exportParentFolder;
            set
            {
                if (_exportParentFolder != value)
                {
                    _exportParentFolder = value;
                    OnExportParentFolderChanged();
                }
            }
        }

        private void OnExportParentFolderChanged()
        {
            base.RaisePropertyChanged(nameof(this.ExportParentFolder));
        }

        protected virtual async void Load()
        {
            this.Loading = true;

            // These instances are replaced at the start of the worker lambda, so they are never
            // published. After the await, only a null fusionChart tells success from failure.
            var newProject = new DataScoutProject();
            YIFusionChart fusionChart = new YIFusionChart();
            fusionChart.EnabledSpacingFunction = false;

            await Task.Run(() =>
            {
                try
                {
                    newProject = new DataScoutProject();
                    newProject.SuppressMessages = true;
                    // The curve's sequence joins the project's data pool, which Export reads.
                    newProject.AddMember(new DataPool());
                    fusionChart = new YIFusionChart();
                    fusionChart.EnabledSpacingFunction = false;
                    newProject.AddMember(fusionChart);
                    var axisGroup = new FusionAxisGroup();
                    fusionChart.AddMember(axisGroup);
                    var createdChannel = new FusionChannel();
                    var interpreter = new AcquisitionInterpreter();
                    interpreter.Acquisition = new CustomSequence(0.0d, 1000);
                    createdChannel.AddMember(interpreter);
                    var channelStyle = new ChannelStyle();
                    var seriesStyle = new SeriesStyle();
                    createdChannel.AddMember(channelStyle);
                    channelStyle.AddMember(seriesStyle);
                    // The default channel colour is adjusted against the chart's colour before the
                    // channel joins the axis group.
                    UpdateChannelColor(fusionChart, createdChannel);
                    axisGroup.AddMember(createdChannel);
                    this.CheckMinLineWidth(createdChannel);
                    // Gives the chart its style, which its view reads (as a record validates its charts).
                    fusionChart.Validate();
                }
                catch(Exception)
                {
                    // Any exception while building is discarded, and a null chart is the only
                    // failure signal left for the code after the await.
                    fusionChart = null;
                }
            });

            // This runs after the worker finishes, on the context captured at the await. Project
            // and ChartPanel are set only when building succeeded, and a failure raises an error
            // message instead.
            if (fusionChart == null)
            {
                this.Loading = false;
                base.RaiseMessage("Unable to load chart for curve creator.", ControlBaseModels.MessageType.Error, false);
                return;
            }
            this.Project = newProject;
            this.ChartPanel = new ChartPanel(fusionChart, ScopeUserSettings.Instance.GeneralOptions.GraphicLibrary, null);
            this.Loading = false;
        }

        /// <summary>
        /// Only a channel still showing Plum is recoloured. A chart colour whose HSP value is under
        /// 125 gives Chartreuse, otherwise Green. For example, a black chart (value 0) gives
        /// Chartreuse, and a white chart (about 255) gives Green.
        /// </summary>
        private void UpdateChannelColor(YIFusionChart fusionChart, FusionChannel createdChannel)
        {
            if (createdChannel.DisplayColor == System.Drawing.Color.Plum)
            {
                if (fusionChart.DisplayColor.GetHSPValue() < 125.0d)
                {
                    createdChannel.DisplayColor = System.Drawing.Color.Chartreuse;
                }
                else
                {
                    createdChannel.DisplayColor = System.Drawing.Color.Green;
                }
            }

        }

        /// <summary>
        /// Raises a thin line to exactly 2: a width of 1.0 becomes 2.0 and a width of 3.0 is kept.
        /// Nothing happens when there is no style or no SeriesStyle.
        /// </summary>
        private void CheckMinLineWidth(FusionChannel createdChannel)
        {
            var seriesStyle = createdChannel.Style?.FirstOrDefault<SeriesStyle>();
            if (seriesStyle != null && seriesStyle.LineWidth < 2.0f)
            {
                seriesStyle.LineWidth = 2.0f;
            }
        }

        /// <summary>
        /// Returns true once the folder exists, at least one sequence is present and a sample time
        /// was chosen, even if no single file was written. Each file that is written adds an export
        /// entry with its TAS path. The finally block resets Loading on every return and on any
        /// exception.
        /// </summary>
        protected override bool Export()
        {
            try
            {
                this.Loading = true;
                if (this.Project != null && this.Project.DataPool != null)
                {
                    this._AskExportOnlyVisible(typeof(ScopeProject));
                    // Any() is checked first, so no sample time is asked for when there are no
                    // sequences.
                    if (Sequences.Any() && this._TrySelectExportSampleTime(out uint sampleTime))
                    {
                        string parentFolder = FindFolderPath(this.ExportParentFolder);
                        // If the folder is missing, nothing is written and the method falls
                        // through to return false.
                        if (Directory.Exists(parentFolder))
                        {
                            foreach (Sequence sequence in this.Sequences)
                            {
                                var fileExport = new IotFileSequenceData();
                                string fileName = sequence.NewDataAlyFilePath(parentFolder);

                                if (sequence.ExportToAlyFile(fileName, sampleTime))
                                {
                                    fileExport.TasFile = sequence.GetTasPath(fileName, false);
                                    this.AddExport(fileExport);
                                }
                            }
                            return true;
                        }
                    }
                }
                return false;
            }
            finally
            {
                this.Loading = false;
            }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        protected override bool Override()
        {
            return false;
        }
    }
}
