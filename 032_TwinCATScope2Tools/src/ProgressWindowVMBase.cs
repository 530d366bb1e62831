/*
 * Base view model for the progress window. It holds a title, a progress value with its text, and a
 * cancel command, each raising change notification only when the value changes. Derived classes
 * supply the work through DoWork and its cancellation through Cancel. The command routes to
 * Cancel, and ProgressWindow also calls Cancel when closing. ReportProgress keeps Progress and
 * ProgressText in step for code that drives the bar.
 */
using System;
using System.Windows.Input;

namespace TwinCAT.Scope2.Tools
{
    public abstract class ProgressWindowVMBase : TwinCAT.Measurement.ControlBaseModels.ModelBase
    {
        #region Fields
        private string _Title;
        private int _Progress;
        private string _ProgressText;
        private ICommand _CancelClicked;
        #endregion

        #region Constructor

        protected ProgressWindowVMBase()
        {
        }
        #endregion


        #region Properties
        #region Title
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                    OnTitleChanged();
                }
            }
        }

        private void OnTitleChanged()
        {
            RaisePropertyChanged("Title");
        }
        #endregion // Title

        #region Progress
        public int Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                if (_Progress != value)
                {
                    _Progress = value;
                    OnProgressChanged();
                }
            }
        }

        private void OnProgressChanged()
        {
            RaisePropertyChanged("Progress");
        }
        #endregion // Progress

        #region ProgressText
        public string ProgressText
        {
            get
            {
                return _ProgressText;
            }
            set
            {
                if (_ProgressText != value)
                {
                    _ProgressText = value;
                    OnProgressTextChanged();
                }
            }
        }

        private void OnProgressTextChanged()
        {
            RaisePropertyChanged("ProgressText");
        }
        #endregion // ProgressText

        #region CancelClicked
        /// <summary>
        /// The command is created on first read and reused, so every binding gets the same
        /// instance. It wraps OnCancelClicked.
        /// </summary>
        public ICommand CancelClicked
        {
            get
            {
                if (_CancelClicked == null)
                {
                    _CancelClicked = new TwinCAT.Measurement.ControlBaseModels.RelayCommand(OnCancelClicked);
                }
                return _CancelClicked;
            }
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private void OnCancelClicked(Object args)
        {
            Cancel();
        }
        #endregion // CancelClicked
        #endregion // Properties


        #region Methods
        /// <summary>
        /// The cancel command and window closing can call this before DoWork starts or after it
        /// ends, so implementations must tolerate those calls.
        /// </summary>
        public abstract void Cancel();

        /// <summary>
        /// Completion of the returned task is the window's cue to close.
        /// </summary>
        public abstract System.Threading.Tasks.Task DoWork();

        /// <summary>
        /// There is no clamping: 42 gives "42%" and 150 gives "150%". Setting Progress directly
        /// instead would leave ProgressText unchanged.
        /// </summary>
        public void ReportProgress(int progress)
        {
            Progress = progress;
            ProgressText = string.Format("{0}%",Progress);
        }
        #endregion // Methods
    }
}
