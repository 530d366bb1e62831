/*
 * Code-behind that relays keyboard state into the FieldWeakeningCtrlViewModel's Mode object: it
 * copies an element's keyboard focus into Mode.IsKeyboardFocused and turns a Ctrl+Return chord
 * into a download request.
 */
using CalreTra.TcDriveManagerUI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for FieldWeakeningCtrlView.xaml
    /// </summary>
    public partial class FieldWeakeningCtrlView : System.Windows.Controls.UserControl
    {
        public FieldWeakeningCtrlView()
        {
            InitializeComponent();
        }

        private void KeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Does nothing unless the sender is a UIElement and the DataContext is a
            // FieldWeakeningCtrlViewModel.
            if (sender is UIElement && DataContext != null && DataContext is FieldWeakeningCtrlViewModel)
            {
                ((FieldWeakeningCtrlViewModel)DataContext).Mode.IsKeyboardFocused = ((UIElement)sender).IsKeyboardFocused;
            }
        }

        private void KeyDownComboBox(object sender, KeyEventArgs e)
        {
            if (DataContext != null && DataContext is FieldWeakeningCtrlViewModel)
            {
                FieldWeakeningCtrlViewModel vm = (FieldWeakeningCtrlViewModel)DataContext;
                if(e.Key == Key.Return)
                {
                    // Return pressed while Ctrl is held counts only when the sender is a ComboBox;
                    // the flag is set first, then change notification is raised.
                    if (sender is ComboBox && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                    {
                        vm.Mode.RequestDownloadFired = true;
                        vm.Mode.RaisePropertyChanged("RequestDownloadFired");
                    }
                }
                else if ((e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) && Keyboard.IsKeyDown(Key.Return))
                {
                    // Ctrl pressed while Return is already down; this branch does not check the
                    // sender type.
                    vm.Mode.RequestDownloadFired = true;
                    vm.Mode.RaisePropertyChanged("RequestDownloadFired");
                }
            }            
        }
    }
}
