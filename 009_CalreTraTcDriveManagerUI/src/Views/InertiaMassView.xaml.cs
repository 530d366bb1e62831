namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for InertiaMassView.xaml
    /// </summary>
    public partial class InertiaMassView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public InertiaMassView()
        {
            InitializeComponent();
        }
    }
}
