/*
 * WPF user control whose constructor instantiates its XAML-declared layout and elements.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// SafetySettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SafetySettingView : UserControl
    {
        public SafetySettingView()
        {
            // Named XAML elements are null until this call completes.
            InitializeComponent();
        }
    }
}
