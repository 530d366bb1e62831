/*
 * WPF user control with no code-behind logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    public partial class CommentTitleView : UserControl
    {
        public CommentTitleView()
        {
            InitializeComponent();
        }
    }
}
