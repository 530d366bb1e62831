/*
 * A modal WPF window that runs one piece of work supplied through a view model and closes itself
 * when that work ends. The view model becomes the DataContext. The Loaded handler strips the
 * system menu from the title bar, awaits the view model's DoWork and then closes. Every close asks
 * the view model to cancel. The static ShowDialog wraps a WorkDelegate in a ProgressWindowWorkVM
 * and blocks until the window has closed.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        #region Constants

        private const int GWL_STYLE = -16; //Win32 index of the window style
        private const int WS_SYSMENU = 0x80000; //Win32 window style flag for the system menu

        #endregion

        #region Fields
        private ProgressWindowVMBase vm;
        #endregion

        #region External Methods
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion // External Methods

        #region Constructor
        public ProgressWindow(ProgressWindowVMBase viewModel)
        {
            vm = viewModel;
            // DataContext is set before InitializeComponent so bindings created while the XAML
            // loads already resolve against the view model.
            this.DataContext = vm;

            InitializeComponent();
        }
        #endregion


        #region Overrides
        protected override void OnClosing(CancelEventArgs e)
        {
            // This runs on every close, including the one after the work completes;
            // ProgressWindowWorkVM has cleared its token source by then, so that late Cancel does
            // nothing. A close while work is running signals the token but does not wait for the
            // work.
            vm?.Cancel();
            base.OnClosing(e);
        }
        #endregion

        #region Event Handlers
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // Clearing WS_SYSMENU removes the title-bar menu and close button, so the title bar
            // offers no way to close the window while work runs.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);

            // ProgressWindowWorkVM.DoWork catches exceptions from the work, so the window closes
            // whether the work succeeded, failed or was cancelled.
            await vm.DoWork();

            this.Close();
        }
        #endregion // Event Handlers
        #region Public Methods
        public static bool? ShowDialog(string title, WorkDelegate work)
        {
            var vm = new ProgressWindowWorkVM(title, work);
            var window = new ProgressWindow(vm);
            return window.ShowDialog();
        }
        #endregion // Public Methods

        #region Embeded Types
        /// <summary>
        /// The work receives the view model so it can call ReportProgress. It also receives a token
        /// it must check itself for cancellation to take effect.
        /// </summary>
        public delegate void WorkDelegate(ProgressWindowVMBase worker, System.Threading.CancellationToken token);
        #endregion // Embedded Types
    }
}
