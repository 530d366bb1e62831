/*
 * UserControl code-behind whose constructor builds the visual tree from its XAML and does nothing
 * more.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for BLDCFeedbackConfigView.xaml
    /// </summary>
    public partial class BLDCFeedbackConfigView : UserControl
    {
        public BLDCFeedbackConfigView()
        {
            InitializeComponent();
        }
    }
}
