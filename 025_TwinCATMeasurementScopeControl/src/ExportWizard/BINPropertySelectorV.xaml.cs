/*
 * Code-behind for a WPF user control whose constructor just loads its XAML-defined content,
 * holding no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    /// <summary>
    /// Interaction logic for BINPropertySelectorV.xaml
    /// </summary>
    public partial class BINPropertySelectorV : UserControl
    {
        public BINPropertySelectorV()
        {
            InitializeComponent();
        }
    }
}
