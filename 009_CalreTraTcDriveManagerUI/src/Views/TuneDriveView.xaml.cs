/*
 * Code-behind for a WPF user control that just loads its markup when constructed.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für TuneDriveView.xaml
    /// </summary>
    public partial class TuneDriveView : UserControl
    {
        public TuneDriveView()
        {
            InitializeComponent();
        }
    }
}
