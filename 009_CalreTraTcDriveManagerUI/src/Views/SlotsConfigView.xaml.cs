using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for SlotsConfigView.xaml
    /// </summary>
    public partial class SlotsConfigView : UserControl
    {
        public SlotsConfigView()
        {
            // Loads the XAML; named elements are null until this has run.
            InitializeComponent();
        }
    }
}
