/*
 * Code-behind that only loads the XAML markup for a UserControl and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für AdvancedTuningView.xaml
    /// </summary>
    public partial class AdvancedTuningView : UserControl
    {
        public AdvancedTuningView()
        {
            InitializeComponent();
        }
    }
}
