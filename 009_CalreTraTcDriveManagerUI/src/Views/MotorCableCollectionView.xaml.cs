/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.Views
{
    /// <summary>
    /// Interaction logic for MotorCableCollectionView.xaml
    /// </summary>
    public partial class MotorCableCollectionView : UserControl
    {
        public MotorCableCollectionView()
        {
            InitializeComponent();
        }
    }
}
