/*
 * Code-behind for a WPF user control whose content comes only from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;


namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    /// <summary>
    /// Interaction logic for FormatSelectorV.xaml
    /// </summary>
    public partial class FormatSelectorV : UserControl
    {
        public FormatSelectorV()
        {
            // Creates the elements declared in XAML; anything referencing named children must
            // follow this call.
            InitializeComponent();
        }
    }
}
