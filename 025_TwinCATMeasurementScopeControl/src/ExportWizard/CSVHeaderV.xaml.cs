/*
 * Code-behind with no logic: the constructor only calls InitializeComponent to load the control's
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for CSVHeaderV.xaml
    /// </summary>
    public partial class CSVHeaderV : UserControl
    {
        public CSVHeaderV()
        {
            InitializeComponent();
        }
    }
}
