/*
 * Code-behind for a user control; its constructor only loads the markup via InitializeComponent.
 */
namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ErrorReactionDriveHaltView.xaml
    /// </summary>
    public partial class ErrorReactionDriveHaltView : System.Windows.Controls.UserControl
    {
        public ErrorReactionDriveHaltView()
        {
            InitializeComponent();
        }
    }
}
