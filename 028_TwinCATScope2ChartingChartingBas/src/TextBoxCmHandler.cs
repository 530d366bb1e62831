/*
 * Gives a WinForms TextBox a context menu with Undo, Cut, Copy, Paste, Delete and Select All. The
 * constructor builds the ContextMenuStrip, wires each item's Click handler and assigns the menu to
 * the textbox. It also stores the textbox, and every handler then acts on that stored textbox.
 * Creating an instance is all that is needed, because the textbox's menu and event wiring keep the
 * handlers reachable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// This class adds a copy, select all and undo, and cut context menu to the given textbox.
    /// On instanciation, the context menu is added.
    /// </summary>
    internal class TextBoxCmHandler
    {
        internal TextBoxCmHandler(System.Windows.Forms.TextBox textBox)
        {
            connectedTextBox = textBox;

            contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.Items.Add("Undo").Click += this.UndoItem_Click;
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            contextMenuStrip.Items.Add("Cut").Click += this.CutItem_Click;
            contextMenuStrip.Items.Add("Copy").Click += this.CopyItem_Click;
            contextMenuStrip.Items.Add("Paste").Click += this.PasteItem_Click;
            contextMenuStrip.Items.Add("Delete").Click += this.DeleteItem_Click;
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            contextMenuStrip.Items.Add("Select All").Click += this.SelectAllItem_Click;
            textBox.ContextMenuStrip = contextMenuStrip;
        }

        private ContextMenuStrip contextMenuStrip { get; set; }
        private TextBox connectedTextBox { get; set; }

        private void SelectAllItem_Click(object sender, EventArgs e)
        {
            connectedTextBox.SelectAll();
        }

        private void DeleteItem_Click(object sender, EventArgs e)
        {
            // The selection is read before Text is replaced, because assigning Text resets the
            // selection.
            int start = connectedTextBox.SelectionStart;
            int length = connectedTextBox.SelectionLength;
            //Delete the selected texcct, not the world!

            connectedTextBox.Text = connectedTextBox.Text.Remove(start, length);
            // Puts the caret back where the removed text started instead of leaving it wherever
            // the Text assignment moved it.
            connectedTextBox.SelectionStart = start;
        }

        private void PasteItem_Click(object sender, EventArgs e)
        {
            connectedTextBox.Paste();
        }

        private void CopyItem_Click(object sender, EventArgs e)
        {
            connectedTextBox.Copy();
        }

        private void CutItem_Click(object sender, EventArgs e)
        {
            connectedTextBox.Cut();
        }

        private void UndoItem_Click(object sender, EventArgs e)
        {
            connectedTextBox.Undo();
        }
    }
}
