/*
 * Holds no logic beyond building its UserControl from the compiled XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für AutotuningView.xaml
    /// </summary>
    public partial class AutotuningView : UserControl
    {
        public AutotuningView()
        {
            InitializeComponent();
        }
    }
}
