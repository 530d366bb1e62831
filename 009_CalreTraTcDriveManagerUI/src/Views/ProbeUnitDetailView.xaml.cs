/*
 * WPF user control that builds its visual content from the companion XAML.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// ProbeUnitDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class ProbeUnitDetailView : UserControl
    {
        public ProbeUnitDetailView()
        {
            // Loads the markup; any later constructor code should follow this.
            InitializeComponent();
        }
    }
}
