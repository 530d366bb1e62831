namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ImportDriveExView.xaml
    /// </summary>
    public partial class ImportDriveExView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public ImportDriveExView()
        {
            InitializeComponent();
        }
    }
}
