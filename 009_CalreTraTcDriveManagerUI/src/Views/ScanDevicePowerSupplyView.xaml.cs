/*
 * WPF user control whose constructor loads the layout declared in its XAML file.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// ScanDevicePowerSupplyView.xaml 的交互逻辑
    /// </summary>
    public partial class ScanDevicePowerSupplyView : UserControl
    {
        public ScanDevicePowerSupplyView()
        {
            // Builds the element tree; removing it leaves the control empty.
            InitializeComponent();
        }
    }
}
