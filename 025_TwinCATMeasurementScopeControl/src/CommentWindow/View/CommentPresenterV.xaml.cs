/*
 * Plain WPF user control code-behind with no logic.
 */
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    public partial class CommentPresenterV : UserControl
    {
        public CommentPresenterV()
        {
            // Skipping this leaves the control without its XAML content.
            InitializeComponent();
        }
    }
}
