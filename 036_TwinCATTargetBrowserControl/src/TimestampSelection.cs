/*
 * Handler signature receiving a TimestampSelectionUC and returning nothing to the caller.
 */
using System.Windows.Forms;

namespace TwinCAT.TargetBrowser.Control
{
    public delegate void TimestampSelectionEventHandler(TimestampSelectionUC selection);
}
