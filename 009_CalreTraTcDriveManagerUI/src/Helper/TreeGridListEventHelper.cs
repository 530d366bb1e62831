namespace CalreTra.TcDriveManagerUI.Helper
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;
    /// <summary>
    /// Class with helperfunctions for the TreeGridList mouse events
    /// </summary>
    public class TreeGridListEventHelper
    {
        /// <summary>
        /// Instance of the TreeGridList
        /// </summary>
        private TreeGridList treeGridList;

        /// <summary>
        /// Cache value of a Textbox Value.
        /// </summary>
        private string tmpValue = string.Empty;

        /// <summary>
        /// Initializes a new instance of the TreeGridListEventHelper class.
        /// </summary>
        /// <param name="treeGridList">the TreeGridList to link the events.</param>
        public TreeGridListEventHelper(TreeGridList treeGridList)
        {
            this.treeGridList = treeGridList;
        }

        /// <summary>
        /// Mouse click event to select a treeGridListItem
        /// </summary>
        /// <param name="sender">DependencyObject of the mouse event.</param>
        public void selectTreeGridListItem(DependencyObject sender)
        {
            TreeGridListItem item = FindVisualElement.getParentByType<TreeGridListItem>(sender);
            if (item != null)
            {
                // Any prior selection is cleared first so a click leaves exactly this row
                // selected.
                if (item != null && item.Node != null && item.Node.Tree != null && item.Node.Tree.SelectedItems != null)
                {
                    item.Node.Tree.SelectedItems.Clear();
                }

                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Mouse event to select a TreeGridListItem and expand/collabse if it is expandable
        /// </summary>
        /// <param name="sender">TreeGridListItem</param>
        public void treeGridListItemDoubleClicked(TreeGridListItem sender)
        {
            // Node is dereferenced without a null check, so a sender without a Node throws here.
            if (sender != null && sender.Node.IsExpandable)
            {
                sender.Node.IsExpanded = !sender.Node.IsExpanded;
            }
        }

        /// <summary>
        /// Keyboard event to select the Textbox
        /// </summary>
        /// <param name="sender">Textbox</param>
        public void selectTextBox(TextBox sender)
        {
            if (sender != null)
            {
                // select TreeGirdListItem of the Textbox.
                this.selectTreeGridListItem(sender);

                // Cache textbox value.
                this.tmpValue = sender.Text;

                // focus text
                sender.SelectAll();
            }
        }

        /// <summary>
        /// Mouse event to get the focus on the textbox
        /// </summary>
        /// <param name="sender">Textbox</param>
        /// <param name="e">InputEventArgs to check if  the textbox has no focus</param>
        public void selectivelyIgnoreMouseButtonTextBox(TextBox sender, InputEventArgs e)
        {
            // Only the first click into an unfocused box is swallowed; once it has keyboard focus,
            // clicks behave normally so the caret can be placed.
            if (sender != null && !sender.IsKeyboardFocusWithin)
            {
                // mark handled to prevent SelectTextBox and set focus
                e.Handled = true;
                sender.Focus();
            }
        }

        /// <summary>
        /// Keyboard event to escape/cancel, confirm, or naviagte between the textboxes
        /// </summary>
        /// <param name="sender">Textbox</param>
        /// <param name="e">KeyEventArgs</param>
        public void keyDownTextBox(TextBox sender, KeyEventArgs e)
        {
            // Return commits in place; Escape and Tab both move focus on to the next editable row,
            // Escape after restoring the cached text.
            if (sender != null && ((e.Key == Key.Escape) || (e.Key == Key.Return) || (e.Key == Key.Tab)))
            {
                if (e.Key == Key.Escape)
                {
                    // reset and mark handled
                    sender.Text = this.tmpValue;
                    e.Handled = true;
                }

                if (e.Key == Key.Return)
                {
                    // get visual element binding to force update source even though RETURN is handled
                    BindingExpression expr = sender.GetBindingExpression(TextBox.TextProperty);
                    if (expr != null)
                    {
                        // Pushing the binding explicitly commits the value even when the binding
                        // updates only on lost focus, since Return does not move focus.
                        expr.UpdateSource();
                    }
                }
                else
                {
                    // previous call is asynch - setNewFocus will be started
                    this.setNewFocus(sender);
                }
            }
        }

        /// <summary>
        /// Keyboard event to escape/cancel, confirm, or naviagte between the combobox
        /// </summary>
        /// <param name="sender">combobox sender.</param>
        /// <param name="e">InputEventArgs.</param>
        public void keyDownComboBox(ComboBox sender, KeyEventArgs e)
        {
            // Return is not intercepted for combo boxes so the control can still use it to confirm
            // its drop-down choice.
            if (sender != null && ((e.Key == Key.Escape) || (e.Key == Key.Tab)))
            {
                // previous call is asynch - setNewFocus will be started
                this.setNewFocus(sender);
            }
        }

        /// <summary>
        /// Method to check, if their is another element to focus.
        /// </summary>
        /// <param name="sender">TextBox or ComboBox as Control to focus</param>
        private void setNewFocus(DependencyObject sender)
        {
            // get parent treeGridListItem
            DependencyObject senderParent = FindVisualElement.getParentByType<TreeGridListItem>(sender);
            TreeGridListItem currentTreeItem = senderParent as TreeGridListItem;

            if (currentTreeItem != null)
            {
                bool isReachedItem = false;
                // Rows are visited in visual-tree order; the first row after the current one
                // holding a combo box or text box receives focus.
                foreach (var childTreeGridListItem in FindVisualElement.getAllChildrenByType<TreeGridListItem>(this.treeGridList))
                {
                    // Check if the new focus is the next items
                    if (childTreeGridListItem.Equals(currentTreeItem))
                    {
                        isReachedItem = true;
                    }
                    else if (isReachedItem)
                    {
                        var combobox = FindVisualElement.getChildByType<ComboBox>(childTreeGridListItem);
                        var textbox = FindVisualElement.getChildByType<TextBox>(childTreeGridListItem);
                        // Rows without an editor are skipped; only a row with a target changes
                        // selection.
                        if (combobox != null || textbox != null)
                        {

                            //Deselect the current TreeGridListItem
                            if (childTreeGridListItem.Node.Tree != null && childTreeGridListItem.Node.Tree.SelectedItems != null)
                            {
                                childTreeGridListItem.Node.Tree.SelectedItems.Clear();
                            }
                            // Select the new TreeGridListItem
                            childTreeGridListItem.IsSelected = true;
                        }
                        // The combo box wins when a row holds both kinds of editor.
                        if (combobox != null)
                        {
                            // newTreeViewItem.Focus since it's async, it allows e.Handled = false to run
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(delegate ()
                            {
                                combobox.Focus();
                                Keyboard.Focus(combobox);
                            }));
                        }
                        else if (textbox != null)
                        {
                            // newTreeViewItem.Focus since it's async, it allows e.Handled = false to run
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate ()
                            {
                                textbox.Focus();
                                Keyboard.Focus(textbox);
                            }));
                        }

                        // The search stops at the first editable row; rows without an editor fall
                        // through to the next one.
                        if (combobox != null || textbox != null)
                        {
                            return;
                        }
                    }
                }

                // When no later editable row exists, focus returns to the current row so it does
                // not leave the list.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(delegate ()
                {
                    currentTreeItem.Focus();
                    Keyboard.Focus(currentTreeItem);
                }));
            }
        }
    }
}
