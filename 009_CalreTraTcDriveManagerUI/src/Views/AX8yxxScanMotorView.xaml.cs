using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for AX8yxxScanMotorView.xaml
    /// </summary>
    public partial class AX8yxxScanMotorView : UserControl
    {
        public AX8yxxScanMotorView()
        {
            // Builds the scan-motor layout from the XAML; elements are unavailable before this
            // call.
            InitializeComponent();
        }
    }
}
