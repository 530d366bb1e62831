/*
 * WPF user control; its constructor builds the visual tree declared in the matching XAML file.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// PowerSupplyRegeneratorBlockDiagramView.xaml 的交互逻辑
    /// </summary>
    public partial class PowerSupplyRegeneratorBlockDiagramView : UserControl
    {
        public PowerSupplyRegeneratorBlockDiagramView()
        {
            // Must run first in the constructor so the declared controls exist before use.
            InitializeComponent();
        }
    }
}
