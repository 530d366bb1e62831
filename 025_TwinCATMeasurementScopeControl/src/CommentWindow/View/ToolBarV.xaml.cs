using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    /// <summary>
    /// The tool bar of the comment window (its view model is <see cref="ToolBarVM"/>).
    /// </summary>
    public partial class ToolBarV : UserControl
    {
        public ToolBarV()
        {
            InitializeComponent();
        }
    }
}
