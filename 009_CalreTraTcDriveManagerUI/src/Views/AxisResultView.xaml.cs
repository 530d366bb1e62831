/*
 * Code-behind for a user control holding a tree grid list. Each mouse and keyboard handler casts
 * its sender to the expected control type and passes it to one helper bound to that list, so
 * selection and editing behaviour lives in the helper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalreTra.TcDriveManagerUI.Helper;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for AxisMainResultView.xaml
    /// </summary>
    public partial class AxisMainResultView : UserControl
    {
        private TreeGridListEventHelper eventHelper;
        public AxisMainResultView()
        {
            InitializeComponent();
            // The helper is created after InitializeComponent, which assigns the named
            // TreeGridList element; before that call the element would still be null.
            eventHelper = new TreeGridListEventHelper(TreeGridList);
        }
        
        private void SelectItem(object sender, MouseButtonEventArgs e)
        {
            // The as cast gives null when the sender is not of the expected type, and that null is
            // passed on unchanged.
            eventHelper.selectTreeGridListItem(sender as DependencyObject);
        }

        private void SelectTextbox(object sender, InputEventArgs e)
        {
            eventHelper.selectTextBox(sender as TextBox);
        }
        
        private void KeyDownTextbox(object sender, KeyEventArgs e)
        {
            eventHelper.keyDownTextBox(sender as TextBox,e);
        }
        
        private void KeyDownComboBox(object sender, KeyEventArgs e)
        {
            eventHelper.keyDownComboBox(sender as ComboBox,e);
        }
        
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            eventHelper.selectivelyIgnoreMouseButtonTextBox(sender as TextBox,e);
        }
        
        private void ListItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            eventHelper.treeGridListItemDoubleClicked(sender as TreeGridListItem);
        }
    }
}
