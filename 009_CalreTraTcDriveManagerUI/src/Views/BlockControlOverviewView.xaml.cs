/*
 * Code-behind for a UserControl: the constructor loads the compiled markup, and all content lives
 * in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für BlockControlOverviewView.xaml
    /// </summary>
    public partial class BlockControlOverviewView : UserControl
    {
        public BlockControlOverviewView()
        {
            InitializeComponent();
        }
    }
}
