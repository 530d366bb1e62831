/*
 * The wizard's export start page. It lists a project's export jobs, each wrapped in an
 * ExportJobVM, and keeps that list in step with the project's Exports collection through
 * CollectionChanged. The IoT file command raises StartNewExport with a format value for the
 * handler to act on. HistoryHasExports tells the view whether any job is listed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;
using TcAnalytics = TwinCAT.Analytics.DataScout;

namespace TwinCAT.Measurement.Scope.Control
{
    public class ExportStartPageVM : UserControlViewModelBase
    {
        private ObservableCollection<ExportJobVM> _exports;
        private TrackEditor _project;
        private bool _historyHasExports;
        private RelayCommand _exportCSVCommand;
        private RelayCommand _exportIotFileCommand;
        
        /// <summary>
        /// Carries the chosen export format to whatever starts the new export. The page does not
        /// start it itself.
        /// </summary>
        public event EventHandler<ExportFormat> StartNewExport;

        public ExportStartPageVM(string title, TrackEditor project)
            : base(title)
        {
            // The list must exist before Project is assigned, because OnProjectChanged fills it.
            _exports = new ObservableCollection<ExportJobVM>();
            Project = project;
            InitCommands();
            UseCreate = false;
            CanNext = false;
        }

        public ObservableCollection<ExportJobVM> Exports
        {
            get { return _exports; }
        }
        public TrackEditor Project
        {
            get { return _project; }
            set
            {
                if (_project != value)
                {
                    OnBeforeProjectChanged();
                    _project = value;
                    OnProjectChanged();
                }
            }
        }

        private void OnBeforeProjectChanged()
        {
            // The project's Exports is cast to INotifyCollectionChanged to reach its
            // CollectionChanged event. The cast throws if the collection does not implement that
            // interface.
            if (_project != null)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)_project.Exports).CollectionChanged -= Project_ExportsChanged;
            }
            RaisePropertyChanging("Project");
        }

        private void OnProjectChanged()
        {
            if (_project != null)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)_project.Exports).CollectionChanged += Project_ExportsChanged;
                // Wrappers are created for the jobs already present, because CollectionChanged
                // reports only later additions.
                foreach (ExportJob export in _project.Exports)
                {
                    Exports.Add(new ExportJobVM(export));
                    // Set inside the loop, so this becomes true only when at least one job exists.
                    HistoryHasExports = true;
                }
            }
            RaisePropertyChanged("Project");
        }

        public bool HistoryHasExports
        {
            get { return _historyHasExports; }
            set
            {
                if (_historyHasExports != value)
                {
                    _historyHasExports = value;
                    OnHistoryHasExportsChanged();
                }
            }
        }

        private void OnHistoryHasExportsChanged()
        {
            RaisePropertyChanged("HistoryHasExports");
        }

        public RelayCommand ExportCSVCommand
        {
            get { return _exportCSVCommand; }
        }

        public RelayCommand ExportIotFileCommand
        {
            get { return _exportIotFileCommand; }
        }

        private void InitCommands()
        {
            _exportIotFileCommand = new RelayCommand((x) =>
            {
                // The event is raised only when a project is set.
                if (Project != null)
                {
                    StartNewExport?.Invoke(this, ExportFormat.ADS5B61);
                }
            });
            _exportCSVCommand = new RelayCommand((x) =>
            {

            });
        }

        protected override void SaveCurrentState()
        {
        }

        private void Project_ExportsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // For Add, each new job gets its own wrapper, appended in arrival order.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (ExportJob export in e.NewItems.OfType<ExportJob>())
                {
                    Exports.Add(new ExportJobVM(export));
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (ExportJob export in e.OldItems.OfType<ExportJob>())
                {
                    // For Remove, the wrapper is found by reference equality with its job, and
                    // unknown jobs are skipped.
                    ExportJobVM? jobVM = Exports.FirstOrDefault(x => x.Model == export);
                    if (jobVM != null)
                    {
                        Exports.Remove(jobVM);
                    }
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // For Reset, ToArray takes a snapshot, because removing items from an
                // ObservableCollection while enumerating it throws.
                foreach (ExportJobVM jobVM in Exports.ToArray())
                {
                    Exports.Remove(jobVM);
                }
            }

            // This is recomputed after every change. Removing the last job, for example, turns it
            // false.
            HistoryHasExports = Exports.Count > 0;
        }
    }
}
