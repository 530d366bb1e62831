namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for LinkWithIoItemView.xaml
    /// </summary>
    public partial class LinkWithIoItemView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public LinkWithIoItemView()
        {
            InitializeComponent();
        }
    }
}
