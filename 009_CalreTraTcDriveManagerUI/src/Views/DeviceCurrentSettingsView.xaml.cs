/*
 * User control with an empty code-behind apart from loading its paired XAML markup; it holds no
 * fields or event handlers.
 */
using System.Windows;
using System.Windows.Controls;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DeviceCurrentSettingsView.xaml
    /// </summary>
    public partial class DeviceCurrentSettingsView : UserControl
    {
        public DeviceCurrentSettingsView()
        {
            InitializeComponent();
        }
    }
}
