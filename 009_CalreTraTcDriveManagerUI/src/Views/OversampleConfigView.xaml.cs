/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for OversampleConfigView.xaml
    /// </summary>
    public partial class OversampleConfigView : UserControl
    {
        public OversampleConfigView()
        {
            InitializeComponent();
        }
    }
}
