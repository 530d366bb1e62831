/*
 * WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    public partial class CommentGroupV : UserControl
    {
        public CommentGroupV()
        {
            InitializeComponent();
        }
    }
}
