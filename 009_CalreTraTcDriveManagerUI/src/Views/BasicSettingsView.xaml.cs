/*
 * Creates a UserControl from its XAML markup; it declares no fields, handlers or state.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für BasicSettingsView.xaml
    /// </summary>
    public partial class BasicSettingsView : UserControl
    {
        public BasicSettingsView()
        {
            InitializeComponent();
        }
    }
}
