/*
 * Code-behind for a WPF user control that only builds its XAML-defined content at construction and
 * adds no logic.
 */
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.ViewModels;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for SelectBrakeResistorView.xaml
    /// </summary>
    public partial class SelectBrakeResistorView : UserControl
    {
        public SelectBrakeResistorView()
        {
            InitializeComponent();
        }

    }
}
