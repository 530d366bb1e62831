/*
 * WPF user control whose code-behind only loads its XAML-defined layout in the constructor.
 */
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary> 
    /// Interaktionslogik für VelocityCtrlObserverView.xaml
    /// </summary>
    public partial class VelocityCtrlObserverView : UserControl
    {
        public VelocityCtrlObserverView()
        {
            InitializeComponent();
        }
    }
}
