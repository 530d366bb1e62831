/*
 * Code-behind for a user control; its constructor only loads the markup via InitializeComponent.
 */
namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ElectronicNameplateTableView.xaml
    /// </summary>
    public partial class ElectronicNameplateTableView : System.Windows.Controls.UserControl
    {
        public ElectronicNameplateTableView()
        {
            InitializeComponent();
        }
    }
}
