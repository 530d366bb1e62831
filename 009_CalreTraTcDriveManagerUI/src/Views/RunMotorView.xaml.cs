/*
 * WPF user control whose constructor builds content declared in XAML.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// RunMotorView.xaml 的交互逻辑
    /// </summary>
    public partial class RunMotorView : UserControl
    {
        public RunMotorView()
        {
            // Loads the markup before the control is displayed.
            InitializeComponent();
        }
    }
}
