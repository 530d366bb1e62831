/*
 * Code-behind for a WPF user control that adds no logic beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;


namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Interaction logic for DATPropertySelectorV.xaml
    /// </summary>
    public partial class DATPropertySelectorV : UserControl
    {
        public DATPropertySelectorV()
        {
            // Builds the XAML-declared elements; named children stay null until this call runs.
            InitializeComponent();
        }
    }
}
