/*
 * Code-behind for an editor control that holds back the first mouse press on its text box and
 * reports that box's focus to the view model. An unfocused txtTextBox swallows the press and takes
 * focus instead, and focus changes are copied into DMComplexEditorViewModel.IsValueGotFocus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DMComplexEditorView.xaml
    /// </summary>
    public partial class DMComplexEditorView : UserControl
    {
        public DMComplexEditorView()
        {
            // Building an EventTrigger before InitializeComponent loads Microsoft.Xaml.Behaviors
            // before the markup is parsed.
            dummyCodeInclSystemWindowsInteractivity();
            InitializeComponent();
        }

        private void dummyCodeInclSystemWindowsInteractivity()
        {
            new Microsoft.Xaml.Behaviors.EventTrigger();
        }

        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            if (!txtTextBox.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                txtTextBox.Focus();
            }
        }

        private void KeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is UIElement ue && DataContext is DMComplexEditorViewModel dev)
            {
                dev.IsValueGotFocus = ue.IsKeyboardFocused;
            }
        }
    }
}
