using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels {
    /// <summary>
    /// This class shall encapsulate all common functions and properties for the
    /// handing of an Privalix.TcDriveManager.TcDriveManagerDialog object
    /// </summary>
    public class DMDialogVMBase : Privalix.TcDriveUICommon.ViewModels.ObservableObject, IDisposable {
        #region ctor

        public DMDialogVMBase() {
            // Commands are created once here and their setters are private, so derived view models
            // change button behaviour by overriding OnOkButton and OnContinueButton.
            OkButtonCommand = new RelayCommand(async (p) => await OnOkButton());
            ContinueButtonCommand = new RelayCommand(async (p) => await OnContinueButton());
        }

        #endregion

        /// <summary>
        /// Reference to dialog object
        /// </summary>
        public Window SelfAsDialog { get; set; }

        /// <summary>
        /// Return whether the ok and cancel buttons are visible. Currently they are only visible
        /// when an Privalix.TcDriveManager.TcDriveManagerDialog object exists
        /// </summary>
        /// <returns>Whether the ok and cancel buttons are visible</returns>
        public Visibility ButtonVisibility {
            get {
                // Buttons are hidden when this view model is used without a hosting dialog window.
                if (this.SelfAsDialog == null) {
                    return (Visibility.Collapsed);
                }
                return (Visibility.Visible);
            }
        }
        #region OK-Button
        /// <summary>
        /// Command for the Ok-button
        /// </summary>
        public ICommand OkButtonCommand { get; private set; }

        /// <summary>
        /// Function is called when the OkButton is pressed.
        /// </summary>
        internal virtual async Task OnOkButton() {
            if (SelfAsDialog != null) {
                // In WPF, setting DialogResult closes a window opened with ShowDialog and makes
                // that call return true. Without a window, OK does nothing here.
                SelfAsDialog.DialogResult = true;
            }
            // Awaiting an already finished task keeps the method async without any real wait, so
            // overrides can await their own work.
            await DMUtil.CompletedTask;
        }
        #endregion

        #region Continue-Button
        /// <summary>
        /// Command for the Continue-button
        /// </summary>
        public ICommand ContinueButtonCommand { get; private set; }

        /// <summary>
        /// Function is called when the Continue-button is pressed.
        /// </summary>
        internal virtual async Task OnContinueButton() {
            // The base class does nothing on Continue; derived dialogs that show the button
            // override this.
            await DMUtil.CompletedTask;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose() {
            // True tells overrides they are called from code, not a finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
        }
        #endregion

        #region Bind Properties

        /// <summary>
        /// Continue starts hidden; only dialogs that need it set this to true.
        /// </summary>
        private bool isContinueButtonVisible;

        /// <summary>
        /// Is ContinueButton visible or not
        /// </summary>
        public bool IsContinueButtonVisible {
            get {
                return isContinueButtonVisible;
            }
            set {
                SetProperty(ref isContinueButtonVisible, value);
            }
        }

        private bool isOkButtonVisible = true;
        
        /// <summary>
        /// Is OK-Button visible or not
        /// </summary>
        public bool IsOkButtonVisible {
            get {
                return isOkButtonVisible;
            }
            set {
                SetProperty(ref isOkButtonVisible, value);
            }
        }

        /// <summary>
        /// OK starts visible but disabled, so a derived view model has to enable it itself.
        /// </summary>
        private bool isOkEnabled;

        /// <summary>
        /// Is OK-Button enabled or not
        /// </summary>
        public bool IsOkButtonEnabled {
            get {
                return isOkEnabled;
            }
            set {
                SetProperty(ref isOkEnabled, value);
            }
        }

        private bool isCancelButtonVisible = true;

        /// <summary>
        /// Is Cancel-Button visible or not
        /// </summary>
        public bool IsCancelButtonVisible {
            get {
                return isCancelButtonVisible;
            }
            set {
                SetProperty(ref isCancelButtonVisible, value);
            }
        }

        private bool isCancelButtonEnabled = true;

        /// <summary>
        /// Is Cancel-Button enabled or not
        /// </summary>
        public bool IsCancelButtonEnabled {
            get {
                return isCancelButtonEnabled;
            }
            set {
                SetProperty(ref isCancelButtonEnabled, value);
            }
        }

        #endregion
    }
}
