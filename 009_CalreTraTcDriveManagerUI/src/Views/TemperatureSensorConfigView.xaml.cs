/*
 * WPF user control whose code-behind only builds its XAML-defined content during construction.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for TemperatureSensorConfigView.xaml
    /// </summary>
    public partial class TemperatureSensorConfigView : UserControl
    {
        public TemperatureSensorConfigView()
        {
            InitializeComponent();
        }
    }
}
