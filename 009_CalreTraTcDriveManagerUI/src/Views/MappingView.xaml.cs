namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for MappingView.xaml
    /// </summary>
    public partial class MappingView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public MappingView()
        {
            InitializeComponent();
        }
    }
}
