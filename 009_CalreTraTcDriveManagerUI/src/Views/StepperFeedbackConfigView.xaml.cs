/*
 * Code-behind of a WPF user control; construction loads the XAML layout, and no other logic is
 * present.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for StepperFeedbackConfigView.xaml
    /// </summary>
    public partial class StepperFeedbackConfigView : UserControl
    {
        public StepperFeedbackConfigView()
        {
            InitializeComponent();
        }
    }
}
