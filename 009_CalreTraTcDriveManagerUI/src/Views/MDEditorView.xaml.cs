/*
 * Code-behind for a text box that edits the Formula of an MDEditorViewModel taken from the
 * DataContext. When the box gains focus, by mouse or keyboard, it shows the view model's formula
 * and selects all of it. When it is left, its text is copied back to Formula. Pressing Return
 * moves focus to the next control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.ViewModels;


namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for MDEditorView.xaml
    /// </summary>
    public partial class MDEditorView : UserControl
    {
        public MDEditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Yields the DataContext as MDEditorViewModel, or null when it is unset or of another
        /// type, so handlers can return early.
        /// </summary>
        MDEditorViewModel ViewModel 
        { 
            get
            {
                if (DataContext != null && DataContext is MDEditorViewModel)
                {
                    return (MDEditorViewModel)DataContext;
                }
                return null;
            } 
        }

        private void LeaveTextbox(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            // Copies the text back as typed, so an empty box sets Formula to an empty string.
            ViewModel.Formula = txtTextBox.Text; 
        }

        private void SelectTextbox(object sender, MouseButtonEventArgs e)
        {
            // A null or empty Formula leaves the current text in place rather than clearing it,
            // and the text is still selected.
            if (ViewModel != null && !String.IsNullOrEmpty(ViewModel.Formula))
            {
                txtTextBox.Text = ViewModel.Formula; 
            }
            txtTextBox.SelectAll();
        }

        private void SelectTextbox(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ViewModel != null && !String.IsNullOrEmpty(ViewModel.Formula))
            {
                txtTextBox.Text = ViewModel.Formula;
            }
            txtTextBox.SelectAll();
        }

        /// <summary>
        /// Swallowing the first click only hands over focus, so the click does not move the caret
        /// and undo the select-all.
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            if (!txtTextBox.IsKeyboardFocusWithin)
            {
                // If the text box is not yet focused, give it the focus and
                // stop further processing of this click event.
                e.Handled = true;
                txtTextBox.Focus();
            }
        }

        private void KeyUpTextbox(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var request = new TraversalRequest(FocusNavigationDirection.Next);
                // Wrapped lets focus cycle back to the first element when this box is last in the
                // tab order.
                request.Wrapped = true;
                txtTextBox.MoveFocus(request);
            }
        }
    }
}
