/*
 * Sends mouse and keyboard events from the tree-grid list's rows, text boxes and combo boxes to
 * one TreeGridListEventHelper tied to the TreeGridList control. Each handler casts its sender to
 * the type the helper expects and passes it on, with the event args where keys or mouse buttons
 * matter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.Helper;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for StartuplistView2.xaml
    /// </summary>
    public partial class StartuplistView2 : UserControl
    {
        private TreeGridListEventHelper eventHelper;

        public StartuplistView2()
        {
            InitializeComponent();
            // The helper needs the named TreeGridList, which is set only inside
            // InitializeComponent, so this line must come after it.
            eventHelper = new TreeGridListEventHelper(TreeGridList);
        }

        private void SelectItem(object sender, MouseButtonEventArgs e)
        {
            eventHelper.selectTreeGridListItem(sender as DependencyObject);
        }

        private void SelectTextbox(object sender, InputEventArgs e)
        {
            eventHelper.selectTextBox(sender as TextBox);
        }

        private void KeyDownTextbox(object sender, KeyEventArgs e)
        {
            eventHelper.keyDownTextBox(sender as TextBox, e);
        }

        private void KeyDownComboBox(object sender, KeyEventArgs e)
        {
            eventHelper.keyDownComboBox(sender as ComboBox, e);
        }

        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // The args go along so the helper can act on this mouse event, not just on the text
            // box.
            eventHelper.selectivelyIgnoreMouseButtonTextBox(sender as TextBox, e);
        }

        private void ListItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            eventHelper.treeGridListItemDoubleClicked(sender as TreeGridListItem);
        }
    }
}
