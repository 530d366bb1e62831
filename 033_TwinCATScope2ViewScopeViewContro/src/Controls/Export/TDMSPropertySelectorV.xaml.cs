/*
 * Code-behind for a WPF user control that defines nothing beyond what its XAML declares.
 */
using System.Windows;
using System.Windows.Controls;


namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Interaction logic for TDMSPropertySelectorV.xaml
    /// </summary>
    public partial class TDMSPropertySelectorV : UserControl
    {
        public TDMSPropertySelectorV()
        {
            // Loads the XAML-defined tree; named elements cannot be used before this call.
            InitializeComponent();
        }
    }
}
