namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ImportDriveView.xaml
    /// </summary>
    public partial class ImportDriveView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public ImportDriveView()
        {
            InitializeComponent();
        }
    }
}
