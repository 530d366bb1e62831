/*
 * Code-behind for a WPF user control; its constructor loads the XAML-defined content and no other
 * behaviour is added.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for CSVOptionsSelectorV.xaml
    /// </summary>
    public partial class CSVOptionsSelectorV : UserControl
    {
        public CSVOptionsSelectorV()
        {
            InitializeComponent();
        }
    }
}
