using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for BrakeSettingView.xaml
    /// </summary>
    public partial class BrakeSettingView : UserControl
    {
        public BrakeSettingView()
        {
            // Builds the brake settings layout from XAML; keep it the first statement here.
            InitializeComponent();
        }
    }
}
