/*
 * UserControl code-behind with only a constructor; InitializeComponent must run first so elements
 * declared in XAML exist.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CalreTra.TcDriveManagerUI;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für BodePlotView.xaml
    /// </summary>
    public partial class BodePlotView : UserControl
    {
        public BodePlotView()
        {
            InitializeComponent();
        }
    }
}
