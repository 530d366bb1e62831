/*
 * WPF user control whose constructor loads the XAML-defined layout; the code-behind holds no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaktionslogik für VelocityCtrlFilterView.xaml
    /// </summary>
    public partial class VelocityCtrlFilterView : UserControl
    {
        public VelocityCtrlFilterView()
        {
            InitializeComponent();
        }
    }
}
