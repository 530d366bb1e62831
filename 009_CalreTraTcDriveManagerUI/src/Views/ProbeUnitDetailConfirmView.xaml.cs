/*
 * WPF user control whose constructor instantiates the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// ProbeUnitDetailConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class ProbeUnitDetailConfirmView : UserControl
    {
        public ProbeUnitDetailConfirmView()
        {
            // Builds the XAML-declared elements and connects their named fields.
            InitializeComponent();
        }
    }
}
