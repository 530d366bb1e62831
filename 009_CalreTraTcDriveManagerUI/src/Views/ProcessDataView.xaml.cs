/*
 * WPF user control whose constructor loads the layout from its XAML file.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// ProcessDataView.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessDataView : UserControl
    {
        public ProcessDataView()
        {
            // Creates the declared elements and attaches their XAML event handlers.
            InitializeComponent();
        }
    }
}
