namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for LinkWithNcItemView.xaml
    /// </summary>
    public partial class LinkWithNcItemView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here.
        /// </summary>
        public LinkWithNcItemView()
        {
            InitializeComponent();
        }
    }
}
