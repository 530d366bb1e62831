/*
 * Code-behind that only builds this WPF user control from its XAML.
 */
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    public partial class CommentHeaderV : UserControl
    {
        public CommentHeaderV()
        {
            InitializeComponent();
        }
    }
}
