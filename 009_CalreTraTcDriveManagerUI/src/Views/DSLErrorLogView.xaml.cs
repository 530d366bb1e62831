namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DSLErrorLogView.xaml
    /// </summary>
    public partial class DSLErrorLogView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; named elements and event hooks exist only
        /// after it returns.
        /// </summary>
        public DSLErrorLogView()
        {
            InitializeComponent();
        }
    }
}
