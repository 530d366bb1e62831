/*
 * User control whose code-behind only loads its paired XAML markup; it keeps no state and handles
 * no events.
 */
using System.Windows;
using System.Windows.Controls;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DMLabelView.xaml
    /// </summary>
    public partial class DMLabelView : UserControl
    {
        public DMLabelView()
        {
            InitializeComponent();
        }
    }
}
