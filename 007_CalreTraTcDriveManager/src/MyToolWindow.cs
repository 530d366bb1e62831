using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace CalreTra.TcDriveManager
{
    /// <summary>The drive manager's tool window.</summary>
    [Guid(GuidList.guidToolWindowPersistanceString)]
    public class MyToolWindow : ToolWindowPane
    {
        /// <summary>
        /// The title resource is used both as the caption and as the only content shown.
        /// </summary>
        public MyToolWindow() : base(null)
        {
            Caption = Resources.ToolWindowTitle;
            Content = new System.Windows.Controls.TextBlock { Text = Resources.ToolWindowTitle };
        }
    }
}
