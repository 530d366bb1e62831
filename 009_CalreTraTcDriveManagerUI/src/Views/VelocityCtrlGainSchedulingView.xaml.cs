/*
 * Code-behind of a WPF user control: construction builds the markup-defined content, and nothing
 * else happens here.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für VelocityCtrlGainSchedulingView.xaml
    /// </summary>
    public partial class VelocityCtrlGainSchedulingView : UserControl
    {
        public VelocityCtrlGainSchedulingView()
        {
            InitializeComponent();
        }
    }
}
