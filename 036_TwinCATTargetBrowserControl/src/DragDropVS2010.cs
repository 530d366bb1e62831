/*
 * Runs an OLE drag operation that carries a text string, with this class acting as its own drop
 * source so that the native DoDragDrop loop calls back into QueryContinueDrag and GiveFeedback
 * while the mouse moves. The public DoDragDrop wraps the string in an OleDataObject, starts the
 * loop offering only the Copy effect, and returns the effect the loop reports.
 */
namespace TwinCAT.TargetBrowser.Control
{
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Forms;

    internal class DragDropVS2010 : Microsoft.VisualStudio.Shell.Interop.IDropSource
    {
        /// <summary>
        /// OLE status codes returned from the drop-source callbacks: cancel the drag, complete the
        /// drop, or let OLE draw its standard cursors.
        /// </summary>
        public const int DRAGDROP_S_CANCEL = 0x40101;
        public const int DRAGDROP_S_DROP = 0x40100;
        public const int DRAGDROP_S_USEDEFAULTCURSORS = 0x40102;

        [DllImport("ole32.dll", EntryPoint="DoDragDrop")]
        private static extern int DoDragDrop(Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject, Microsoft.VisualStudio.Shell.Interop.IDropSource dropSource, System.Windows.DragDropEffects allowedEffects, out System.Windows.DragDropEffects effect);

        /// <summary>
        /// Called by the OLE loop on each feedback step; it returns DRAGDROP_S_USEDEFAULTCURSORS
        /// whatever effect is passed, so OLE draws the cursors.
        /// </summary>
        public int GiveFeedback(uint dwEffect)
        {
            return DRAGDROP_S_USEDEFAULTCURSORS;
        }

        public int QueryContinueDrag(int fEscapePressed, uint grfKeyState)
        {
            // Escape wins over key state: once pressed, the drag is cancelled. Otherwise the drag
            // drops as soon as none of the key-state bits 0x1, 0x2 and 0x10 is set, and goes on
            // while any of them is.
            bool escapePressed = fEscapePressed != 0;
            System.Windows.DragAction @continue = System.Windows.DragAction.Continue;
            if (!escapePressed)
            {
                if (((grfKeyState & 1) == 0) && (((grfKeyState & 2) == 0) && ((grfKeyState & 0x10) == 0)))
                {
                    @continue = System.Windows.DragAction.Drop;
                }
            }
            else
            {
                @continue = System.Windows.DragAction.Cancel;
            }
            // 0 is S_OK, which tells the OLE loop to continue; Continue passes through the switch
            // unchanged.
            int result = 0;
            switch (@continue)
            {
                case System.Windows.DragAction.Drop:
                    result = DRAGDROP_S_DROP;
                    break;

                case System.Windows.DragAction.Cancel:
                    result = DRAGDROP_S_CANCEL;
                    break;
            }
            return result;
        }

        public System.Windows.DragDropEffects DoDragDrop(DependencyObject dragSource, string data, System.Windows.DragDropEffects allowedEffects)
        {
            OleDataObject dataObject = new OleDataObject();
            ((System.Windows.Forms.DataObject) dataObject).SetText(data);
            System.Windows.DragDropEffects effect = new System.Windows.DragDropEffects();
            // Only the Copy effect is offered to the loop, and the effect it writes back is
            // returned as is.
            DoDragDrop(dataObject, this, System.Windows.DragDropEffects.Copy, out effect);
            return effect;
        }
    }
}
