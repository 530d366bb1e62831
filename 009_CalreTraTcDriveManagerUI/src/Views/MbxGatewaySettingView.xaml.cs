/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace CalreTra.TcDriveManagerUI.Views
{
    public partial class MbxGatewaySettingView : UserControl
    {
        public MbxGatewaySettingView()
        {
            InitializeComponent();
        }
    }
}
