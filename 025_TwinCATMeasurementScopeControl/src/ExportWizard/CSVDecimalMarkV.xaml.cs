/*
 * WPF user control code-behind; the constructor builds the XAML-defined visual tree and the class
 * adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for CSVDecimalMarkV.xaml
    /// </summary>
    public partial class CSVDecimalMarkV : UserControl
    {
        public CSVDecimalMarkV()
        {
            InitializeComponent();
        }
    }
}
