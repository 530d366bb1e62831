/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout when constructed.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for StepperDirectControlView.xaml
    /// </summary>
    public partial class StepperDirectControlView : UserControl
    {
        public StepperDirectControlView()
        {
            InitializeComponent();
        }
    }
}
