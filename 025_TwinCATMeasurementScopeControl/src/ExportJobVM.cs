/*
 * Wraps one Data Scout export job for display. It shows a cancel command with a CanBeCanceled flag
 * and a list of info lines: start time, destination for IoT file sinks, and an error line. Setting
 * Model subscribes to the job's events and to its sink's PropertyChanged, and the previous job's
 * handlers are removed first. SinkChanging and SinkChanged move the sink subscription when the
 * sink is replaced. Each event refreshes only the part of the display it affects.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.Scope2.Tools;
using TcAnalytics = TwinCAT.Analytics.DataScout;

namespace TwinCAT.Measurement.Scope.Control
{
    public class ExportJobVM : ModelBase
    {
        private ObservableCollection<ModelBase> _infoElements;
        private TcAnalytics.ExportJob _model;
        private RelayCommand _cancelCommand;
        private bool _canBeCanceled;
        /// <summary>
        /// This text is the key that UpdateErrorInfo uses to find the single error line again.
        /// </summary>
        private const string _errorInfoDescription = "Error Info";

        public ExportJobVM(TcAnalytics.ExportJob model)
        {
            // The collection must exist before Model is assigned, because OnModelChanged clears
            // and fills it.
            _infoElements = new ObservableCollection<ModelBase>();
            Model = model;
            InitCommands();
        }

        public ObservableCollection<ModelBase> InfoElements
        {
            get { return _infoElements; }
        }

        public TcAnalytics.ExportJob Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    OnBeforeModelChanged();
                    _model = value;
                    OnModelChanged();
                }
            }
        }

        /// <summary>
        /// This unhooks the old job and its sink, so a replaced job can no longer change this view
        /// model.
        /// </summary>
        private void OnBeforeModelChanged()
        {
            if (_model != null)
            {
                _model.CancelTokenSourceChanged -= Model_CancelTokenSourceChanged;
                _model.StateChanged -= Model_StateChanged;
                _model.SinkChanged -= Model_SinkChanged;
                _model.SinkChanging -= Model_SinkChanging;
                _model.FailedMessageChanged -= Model_FailedMessageChanged;
                if (_model.Sink != null)
                {
                    _model.Sink.PropertyChanged -= Sink_PropertyChanged;
                }
            }
            RaisePropertyChanging("Model");
        }

        private void OnModelChanged()
        {
            if (_model != null)
            {
                _model.CancelTokenSourceChanged += Model_CancelTokenSourceChanged;
                _model.StateChanged += Model_StateChanged;
                _model.SinkChanged += Model_SinkChanged;
                _model.SinkChanging += Model_SinkChanging;
                _model.FailedMessageChanged += Model_FailedMessageChanged;
                if (_model.Sink != null)
                {
                    _model.Sink.PropertyChanged += Sink_PropertyChanged;
                }

                // The job's events report only later changes, so state and info lines are filled
                // here once for the current values.
                UpdateCanCancel();
                UpdateInfos();
            }
            RaisePropertyChanged("Model");
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand; }
            set
            {
                if (_cancelCommand != value)
                {
                    _cancelCommand = value;
                    OnCancelCommandChanged();
                }
            }
        }

        private void OnCancelCommandChanged()
        {
            RaisePropertyChanged("CancelCommand");
        }

        public bool CanBeCanceled
        {
            get { return _canBeCanceled; }
            set
            {
                if (_canBeCanceled != value)
                {
                    _canBeCanceled = value;
                    OnCanBeCanceledChanged();
                }
            }
        }

        private void OnCanBeCanceledChanged()
        {
            RaisePropertyChanged("CanBeCanceled");
        }

        private void InitCommands()
        {
            CancelCommand = new RelayCommand(x =>
            {
                if (Model != null)
                {
                    Model.CancelExport();
                    // The flag drops at once instead of waiting for the job's events. A later
                    // UpdateCanCancel would find cancellation already requested anyway.
                    CanBeCanceled = false;
                }
            });
        }

        /// <summary>
        /// A job can be cancelled only with a token source that is not cancelled yet and a state
        /// before Finished, which relies on the enum order of ExportState.
        /// </summary>
        private void UpdateCanCancel()
        {
            if (Model?.CancelTokenSource != null)
            {
                CanBeCanceled = !Model.CancelTokenSource.IsCancellationRequested && Model.State < TcAnalytics.ExportState.Finished;
            }
            else
            {
                CanBeCanceled = false;
            }
        }

        private void UpdateInfos()
        {
            // The list is rebuilt from scratch. The error line is added back by UpdateErrorInfo at
            // the end.
            _infoElements.Clear();
            if (Model != null)
            {
                // ToFileTime gives the file-time value that DateToDMYHMSF formats, the same
                // extension the finish page uses for project times.
                TextInfoElementVM startInfo = new TextInfoElementVM("Start time", Model.ExportStart.ToFileTime().DateToDMYHMSF());
                _infoElements.Add(startInfo);
                if (Model.Sink != null)
                {
                    // Only IoT file sinks add a Destination line. Other sinks leave only the start
                    // time and possibly an error line.
                    if (Model.Sink is IotFileSinkConfiguration sinkConfiguration)
                    {
                        // The line shows DestinationPath until ExportedFolder has non-blank text.
                        // After that it shows ExportedFolder.
                        TextInfoElementVM destinationInfo = new TextInfoElementVM("Destination", sinkConfiguration.DestinationPath);
                        // NOTE: The sink will set "ExportedFolder" after the export process finished
                        if (!string.IsNullOrWhiteSpace(sinkConfiguration.ExportedFolder))
                        { destinationInfo.Text = sinkConfiguration.ExportedFolder; }
                        _infoElements.Add(destinationInfo);
                    }
                }
                UpdateErrorInfo();
            }
        }

        /// <summary>
        /// Only one error line exists, found by its description; it is added or updated while the
        /// state is Error and removed for any other state.
        /// </summary>
        private void UpdateErrorInfo()
        {
            if (Model != null)
            {
                // The search matches on the fixed description, so at most the first matching line
                // is reused.
                TextInfoElementVM? errorInfo = InfoElements.OfType<TextInfoElementVM>().FirstOrDefault(x => x.Description == _errorInfoDescription);
                if (Model.State == TcAnalytics.ExportState.Error)
                {
                    if (errorInfo == null)
                    {
                        // NOTE: This information is highlighted
                        errorInfo = new TextInfoElementVM(_errorInfoDescription, Model.FailedMessage, true);
                        _infoElements.Add(errorInfo);
                    }
                    else
                    {
                        // An existing error line is updated in place, so its position in the list
                        // is kept.
                        errorInfo.Text = Model.FailedMessage;
                    }
                }
                else
                {
                    if (errorInfo != null)
                    { _infoElements.Remove(errorInfo); }
                }
            }
        }

        #region EventHandler ****************************

        private void Model_CancelTokenSourceChanged(object sender, EventArgs e)
        {
            // A new token source can change whether cancelling is still possible.
            UpdateCanCancel();
        }

        private void Model_StateChanged(object sender, EventArgs e)
        {
            // A state change can both end cancellability and enter or leave Error, so both parts
            // are refreshed.
            UpdateCanCancel();
            UpdateErrorInfo();
        }

        private void Model_SinkChanged(object sender, EventArgs e)
        {
            // SinkChanging has already unhooked the old sink, so subscribing the new one here
            // keeps exactly one sink subscribed.
            if (Model?.Sink != null)
            {
                Model.Sink.PropertyChanged += Sink_PropertyChanged;
            }
            // A new sink can change the Destination line, so the whole list is rebuilt.
            UpdateInfos();
        }

        private void Model_FailedMessageChanged(object sender, EventArgs e)
        {
            // The error line is touched only while the state is Error.
            UpdateErrorInfo();
        }

        private void Model_SinkChanging(object sender, EventArgs e)
        {
            // Runs before the job swaps its sink, while Model.Sink still refers to the old sink.
            if (Model?.Sink != null)
            {
                Model.Sink.PropertyChanged -= Sink_PropertyChanged;
            }
        }

        private void Sink_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ExportedFolder matters here. Other sink properties are ignored.
            if (e.PropertyName == "ExportedFolder")
            {
                TextInfoElementVM? destinationInfo = InfoElements.OfType<TextInfoElementVM>().FirstOrDefault(x => x.Description == "Destination");
                // Without a Destination line, for example with a non-IoT sink, nothing is updated.
                if (destinationInfo != null)
                {
                    if (Model?.Sink is IotFileSinkConfiguration sinkConfiguration)
                    {
                        // If ExportedFolder becomes blank again, the line falls back to
                        // DestinationPath.
                        if (string.IsNullOrWhiteSpace(sinkConfiguration.ExportedFolder))
                        { destinationInfo.Text = sinkConfiguration.DestinationPath; }
                        else
                        { destinationInfo.Text = sinkConfiguration.ExportedFolder; }
                    }
                }
            }
        }
        #endregion // EventHandler
    }
}
