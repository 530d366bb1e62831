namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for InverterChnPageView.xaml
    /// </summary>
    public partial class InverterChnPageView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public InverterChnPageView()
        {
            InitializeComponent();
        }
    }
}
