namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for Feedback2ModeView.xaml
    /// </summary>
    public partial class Feedback2ModeView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public Feedback2ModeView()
        {
            InitializeComponent();
        }
    }
}
