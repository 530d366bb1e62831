using CalreTra.TcDriveManagerUI.Helper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.Views {
    /// <summary>
    /// Interaction logic for ImportDriveGroupView.xaml
    /// </summary>
    public partial class ImportDriveGroupView : UserControl {

        /// <summary>
        /// Helps selecting the correct list items
        /// </summary>
        private TreeGridListEventHelper eventHelper;

        /// <summary>
        /// All mouse and key handling is passed on to one helper bound to the tree grid list.
        /// </summary>
        public ImportDriveGroupView() {
            this.InitializeComponent();
            // The helper needs TreeGridList, which exists only after InitializeComponent, so this
            // order must stay.
            this.eventHelper = new TreeGridListEventHelper(this.TreeGridList);
        }

        /// <summary>
        /// Selects the treegridlist item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectItem(object sender, MouseButtonEventArgs e) {
            // Runs on PreviewMouseDown of every cell border and content control in
            // ItemCellsTemplate, so the row is selected before the cell itself handles the click.
            this.eventHelper.selectTreeGridListItem(sender as DependencyObject);
        }

        /// <summary>
        /// Selects the treegridlistitem and the textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectTextbox(object sender, InputEventArgs e) {
            // The cast yields null when the sender is not a TextBox; the helper receives that null
            // unchanged.
            this.eventHelper.selectTextBox(sender as TextBox);
        }

        /// <summary>
        /// Keydown on textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyDownTextbox(object sender, KeyEventArgs e) {
            // The event args are passed along so the helper can act on the pressed key.
            this.eventHelper.keyDownTextBox(sender as TextBox, e);
        }

        /// <summary>
        /// Keydown on combobox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyDownComboBox(object sender, KeyEventArgs e) {
            this.eventHelper.keyDownComboBox(sender as ComboBox, e);
        }

        /// <summary>
        /// Gives the helper the mouse event on a textbox so it can decide whether the click goes
        /// through.
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e) {
            this.eventHelper.selectivelyIgnoreMouseButtonTextBox(sender as TextBox, e);
        }

        /// <summary>
        /// Doubleclick on TreeGridListItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListItemMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // A sender that is not a TreeGridListItem reaches the helper as null.
            this.eventHelper.treeGridListItemDoubleClicked(sender as TreeGridListItem);
        }
    }
}
