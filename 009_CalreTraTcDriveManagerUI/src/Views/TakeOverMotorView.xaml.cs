using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for TakeOverMotorView.xaml
    /// </summary>
    public partial class TakeOverMotorView : UserControl
    {
        public TakeOverMotorView()
        {
            // Loads the XAML; the view has no content without this call.
            InitializeComponent();
        }
    }
}
