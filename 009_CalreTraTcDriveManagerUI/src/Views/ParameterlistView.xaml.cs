/*
 * Code-behind for a parameter list view: it passes selection, keyboard, mouse and double-click
 * events from the markup to one TreeGridListEventHelper tied to the TreeGridList, and on load puts
 * the cursor in the search box with its text selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.Helper;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ParameterlistView.xaml
    /// </summary>
    public partial class ParameterlistView : UserControl
    {
        private TreeGridListEventHelper eventHelper;

        public ParameterlistView()
        {
            this.InitializeComponent();
            // The helper is created after InitializeComponent because TreeGridList exists only
            // once the markup has been loaded.
            this.eventHelper = new TreeGridListEventHelper(this.TreeGridList);
            this.Loaded += ParameterlistView_Loaded;
        }

        private void ParameterlistView_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus followed by SelectAll lets the first keystroke replace any existing search
            // text.
            this.txtSearch.Focus();
            this.txtSearch.SelectAll();
        }

        private void SelectItem(object sender, MouseButtonEventArgs e)
        {
            // The sender is cast with as, so a sender of another type reaches the helper as null.
            this.eventHelper.selectTreeGridListItem(sender as DependencyObject);
        }

        private void SelectTextbox(object sender, InputEventArgs e)
        {
            this.eventHelper.selectTextBox(sender as TextBox);
        }

        private void KeyDownTextbox(object sender, KeyEventArgs e)
        {
            this.eventHelper.keyDownTextBox(sender as TextBox, e);
        }

        private void KeyDownComboBox(object sender, KeyEventArgs e)
        {
            this.eventHelper.keyDownComboBox(sender as ComboBox, e);
        }

        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            this.eventHelper.selectivelyIgnoreMouseButtonTextBox(sender as TextBox, e);
        }

        private void ListItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.eventHelper.treeGridListItemDoubleClicked(sender as TreeGridListItem);
        }
    }
}
