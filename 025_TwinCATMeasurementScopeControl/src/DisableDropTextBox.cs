using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control
{
    // NOTE: Deactivate Drag and Drop in TextBox, resulting in only moving on Toggle List Item
    internal class DisableDropTextBox : TextBox
    {
        /// <summary>
        /// Leaving Handled false on every drag event lets drags pass through to the surrounding
        /// list item, so dropping onto the text box moves the item and inserts no text.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            e.Handled = false;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            e.Handled = false;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            e.Handled = false;
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            e.Handled = false;
        }
    }
}
