/*
 * WPF user control whose constructor builds its content from the paired XAML markup.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// PowerSupplyInfeedBlockDiagramView.xaml 的交互逻辑
    /// </summary>
    public partial class PowerSupplyInfeedBlockDiagramView : UserControl
    {
        public PowerSupplyInfeedBlockDiagramView()
        {
            // Loads the XAML, so named elements are usable only after this call.
            InitializeComponent();
        }
    }
}
