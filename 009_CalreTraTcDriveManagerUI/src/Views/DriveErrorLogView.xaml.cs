/*
 * User control that keeps no state or handlers; its constructor only builds the visual tree
 * described by the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DriveErrorLogView.xaml
    /// </summary>
    public partial class DriveErrorLogView : UserControl
    {
        public DriveErrorLogView()
        {
            InitializeComponent();
        }
    }
}
