/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for MotorCharacteristicsCurveView.xaml
    /// </summary>
    public partial class MotorCharacteristicsCurveView : UserControl
    {
        public MotorCharacteristicsCurveView()
        {
            InitializeComponent();
        }
    }
}
