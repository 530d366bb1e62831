/*
 * WPF user control whose code-behind does nothing beyond loading its XAML-declared layout in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for CSVInterpolationV.xaml
    /// </summary>
    public partial class CSVInterpolationV : UserControl
    {
        public CSVInterpolationV()
        {
            InitializeComponent();
        }
    }
}
