/*
 * Code-behind for a WPF user control; all content comes from the XAML, which InitializeComponent
 * loads at construction.
 */
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
    /// <summary>
    /// Interaktionslogik für CommentTemplateTitleView.xaml
    /// </summary>
    public partial class CommentTemplateTitleView : UserControl
    {
        public CommentTemplateTitleView()
        {
            InitializeComponent();
        }
    }
}
