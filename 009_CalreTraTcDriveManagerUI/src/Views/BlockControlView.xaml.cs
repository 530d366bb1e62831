/*
 * Plain UserControl code-behind; InitializeComponent loads the XAML and creates the named elements
 * it declares.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für BlockControlView.xaml
    /// </summary>
    public partial class BlockControlView : UserControl
    {
        public BlockControlView()
        {
            InitializeComponent();
        }
    }
}
