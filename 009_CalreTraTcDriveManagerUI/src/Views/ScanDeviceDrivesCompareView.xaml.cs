/*
 * WPF user control that constructs its visual content from the paired XAML markup.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// ScanDeviceDrivesCompareView.xaml 的交互逻辑
    /// </summary>
    public partial class ScanDeviceDrivesCompareView : UserControl
    {
        public ScanDeviceDrivesCompareView()
        {
            // Parses and applies the XAML, creating child controls and resources.
            InitializeComponent();
        }
    }
}
