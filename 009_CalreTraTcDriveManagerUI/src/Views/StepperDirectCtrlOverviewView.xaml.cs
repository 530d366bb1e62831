/*
 * WPF user control whose code-behind does nothing but build its markup-defined content in the
 * constructor.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for StepperDirectCtrlOverviewView.xaml
    /// </summary>
    public partial class StepperDirectCtrlOverviewView : UserControl
    {
        public StepperDirectCtrlOverviewView()
        {
            InitializeComponent();
        }
    }
}
