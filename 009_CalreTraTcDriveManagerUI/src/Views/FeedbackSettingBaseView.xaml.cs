/*
 * Code-behind for a user control; the constructor just loads markup via InitializeComponent.
 */
namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for FeedbackSettingBaseView.xaml
    /// </summary>
    public partial class FeedbackSettingBaseView : System.Windows.Controls.UserControl
    {
        public FeedbackSettingBaseView()
        {
            InitializeComponent();
        }
    }
}
