/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for PositonCtrlView.xaml
    /// </summary>
    public partial class PositonCtrlView : UserControl
    {
        public PositonCtrlView()
        {
            InitializeComponent();
        }
    }
}
