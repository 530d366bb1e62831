/*
 * WPF user control whose constructor loads its XAML-defined content, with no further logic in the
 * code-behind.
 */
using CalreTra.TcDriveManagerUI.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for StartuplistPresettingView.xaml
    /// </summary>
    public partial class StartuplistPresettingView : UserControl
    {
        public StartuplistPresettingView()
        {
            // Builds the element tree from the markup; named elements can only be reached after
            // this call returns.
            InitializeComponent();
        }

        private void SelectItem(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
