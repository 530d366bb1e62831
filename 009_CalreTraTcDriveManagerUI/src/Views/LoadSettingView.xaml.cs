namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for LoadSettingView.xaml
    /// </summary>
    public partial class LoadSettingView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public LoadSettingView()
        {
            InitializeComponent();
        }
    }
}
