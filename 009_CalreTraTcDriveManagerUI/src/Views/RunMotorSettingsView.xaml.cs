/*
 * Maps the function keys F1 to F4, F6 and F8 to motor commands on the bound view model. F1 to F4
 * jog the NC axis through the manual button whose hotkey matches, F6 stops the axis and F8 resets
 * it. When the hook flag is set, Loaded attaches a window message hook and registers the keys as
 * global hotkeys, and Unloaded removes them. A hotkey message calls HandleKeyDown and a WM_KEYUP
 * message calls HandleKeyUp. activeHookKeyCode holds the pressed key, so further presses are
 * ignored until it is released.
 */
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using UserControl = System.Windows.Controls.UserControl;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for RunMotorSettingsView.xaml
    /// </summary>
    public partial class RunMotorSettingsView : UserControl
    {
        private const int WM_KEYUP = 0x0101;
        private const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// Window handle from the presentation source, used for hotkey registration and mouse
        /// capture.
        /// </summary>
        private IntPtr _windowHandle;
        private HwndSource _source;
        /// <summary>
        /// Gates the hook and hotkey setup in Loaded and the teardown in Unloaded; while false,
        /// neither runs.
        /// </summary>
        private bool bActiveHook = false;
        /// <summary>
        /// Virtual key code of the key currently held, with 0 meaning none; it is set only when
        /// HandleKeyDown returns true and cleared on key-up.
        /// </summary>
        private int activeHookKeyCode = 0;
        private RunMotorSettingsViewModel vm;

        public RunMotorSettingsView()
        {
            InitializeComponent();
            this.DataContextChanged += RunMotorSettingsView_DataContextChanged;
            Loaded += RunMotorSettingsView_Loaded;
            Unloaded += RunMotorSettingsView_Unloaded;       
        }

        private void RunMotorSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            if (bActiveHook)
            {
                _source = PresentationSource.FromVisual(this) as HwndSource;
                _source?.AddHook(HwndHook);
                _windowHandle = _source.Handle;
                // All six keys share hotkey id 9000, so the WM_HOTKEY branch checks that id and
                // then reads the actual key from lParam.
                _ = HotKeyHelper.RegisterHotKey(_windowHandle, 9000, 0, (int)Keys.F1);
                _ = HotKeyHelper.RegisterHotKey(_windowHandle, 9000, 0, (int)Keys.F2);
                _ = HotKeyHelper.RegisterHotKey(_windowHandle, 9000, 0, (int)Keys.F3);
                _ = HotKeyHelper.RegisterHotKey(_windowHandle, 9000, 0, (int)Keys.F4);
                _ = HotKeyHelper.RegisterHotKey(_windowHandle, 9000, 0, (int)Keys.F6);
                _ = HotKeyHelper.RegisterHotKey(_windowHandle, 9000, 0, (int)Keys.F8);
            }
        }

        private void Hook_KeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            int vKeyUp = (int)e.KeyCode;
            // Only the release of the key recorded at key-down triggers the key-up action and
            // clears the held state.
            if (activeHookKeyCode == vKeyUp)
            {
                _ = HandleKeyUp(vKeyUp);
                activeHookKeyCode = 0;
            }

        }

        private async void Hook_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            // A key is acted on only while none is held, so auto-repeat or a second key does not
            // restart a command.
            if (IsVisible && activeHookKeyCode == 0)
            {
                var vKeyDown = (int)e.KeyCode;
                if (await HandleKeyDown(vKeyDown))
                {
                    activeHookKeyCode = vKeyDown;
                }
            }
        }

        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (IsVisible)
            {
                switch (msg)
                {
                    case WM_KEYUP:
                        var vKey = wParam.ToInt32();
                        // Accepts the same key set that was registered as hotkeys, so a release
                        // ends the action started by the press.
                        if ((vKey >= (int)Keys.F1 && vKey <= (int)Keys.F4) || vKey == (int)Keys.F6 || vKey == (int)Keys.F8)
                        {
                            handled = true;

                            _ = HandleKeyUp(vKey);
                            activeHookKeyCode = 0;
                            // Releases the mouse capture taken when the hotkey press arrived.
                            _ = HotKeyHelper.ReleaseCapture();
                        }
                        break;
                    case WM_HOTKEY:
                        if (wParam.ToInt32() == 9000)
                        {
                            // For WM_HOTKEY the high word of lParam carries the virtual key, e.g.
                            // lParam 0x00700000 gives 0x70, which is Keys.F1.
                            var vKeyDown = (int)lParam >> 16 & 0xFFFF;
                            if ((vKeyDown >= (int)Keys.F1 && vKeyDown <= (int)Keys.F4) || vKeyDown == (int)Keys.F6 || vKeyDown == (int)Keys.F8)
                            {
                                handled = true;
                                _ = HotKeyHelper.SetCapture((long)_windowHandle);
                                // The short-circuit skips HandleKeyDown while a key is held;
                                // .Result blocks the hook until the async handler finishes, so its
                                // bool is known before the key is recorded.
                                if (activeHookKeyCode == 0 && Task.Run(async () => await HandleKeyDown(vKeyDown)).Result)
                                {
                                    activeHookKeyCode = vKeyDown;
                                }
                            }
                        }
                        break;
                }
            }
            return IntPtr.Zero;
        }

        private void RunMotorSettingsView_Unloaded(object sender, RoutedEventArgs e) 
        {
            if (bActiveHook && _source != null)
            {
                _source.RemoveHook(HwndHook);
                // Unregisters by the shared id 9000 used for every key.
                HotKeyHelper.UnregisterHotKey(_windowHandle, 9000);
            }
        }

        private void RunMotorSettingsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A data context of another type leaves the previous view model in place.
            if (this.DataContext != null && this.DataContext is RunMotorSettingsViewModel)
            {
                vm = (RunMotorSettingsViewModel)this.DataContext;
            }
        }

        private async Task<bool> HandleKeyDown(int vKeyDown)
        {
            try
            {
                if (vm != null)
                {
                    //NC
                    if (vKeyDown >= (int)Keys.F1 && vKeyDown <= (int)Keys.F4 && vm.IsNcAxisEnabled)
                    {
                        ObservableCollection<DMNcManualButtonViewModel> vmNcManualButtonCol = vm.NcManualButtonCol;
                        // Returns true even without a button collection, so the key still counts
                        // as held and its release runs HandleKeyUp.
                        if (vmNcManualButtonCol == null) { return true; }

                        // Picks the first button whose hotkey code matches; if none matches,
                        // nothing starts but the press is still accepted.
                        DMNcManualButtonViewModel vmButton = vmNcManualButtonCol.FirstOrDefault(b => b.HotKey.KeyCode == vKeyDown);
                        vmButton?.StartNcAxisManuell();
                        return true;
                    }
                    if (vKeyDown == (int)Keys.F6)
                    {
                        // The pressed flag is set before the awaited stop, so the pressed state
                        // shows while the stop runs.
                        vm.IsStopPressed = true;
                        await vm.StopNcAxis();
                        return true;
                    }
                    if (vKeyDown == (int)Keys.F8)
                    {
                        vm.IsResetPressed = true;
                        await vm.ResetNcAxis();
                        return true;
                    }
                }
            }
            catch
            {
            }

            // Reached when vm is null, the key is not mapped, F1 to F4 arrive with the NC axis
            // disabled, or a call threw.
            return false;
        }

        private bool HandleKeyUp(int vKeyUp)
        {
            try
            {
                if (vm != null)
                {
                    //NC
                    if (vKeyUp >= (int)Keys.F1 && vKeyUp <= (int)Keys.F4 && vm.IsNcAxisEnabled)
                    {
                        ObservableCollection<DMNcManualButtonViewModel> vmNcManualButtonCol = vm.NcManualButtonCol;
                        if (vmNcManualButtonCol != null)
                        {
                            DMNcManualButtonViewModel vmButton = vmNcManualButtonCol.FirstOrDefault(b => b.HotKey.KeyCode == vKeyUp);
                            vmButton?.StopNcAxisManuell();
                        }
                        // After the button's manual move is stopped, an axis stop is requested
                        // whether or not a button matched; it is started but not awaited.
                        _ = vm.StopNcAxis();
                        return true;
                    }
                    if (vKeyUp == (int)Keys.F6)
                    {
                        // Clears the flag that HandleKeyDown set for F6.
                        vm.IsStopPressed = false;
                        return true;
                    }
                    if (vKeyUp == (int)Keys.F8)
                    {
                        vm.IsResetPressed = false;
                        return true;
                    }
                }

            }
            catch
            {
            }

            return false;
        }




    }
}
