/*
 * Code-behind for a WPF user control that adds no logic beyond loading its XAML-declared layout.
 */
using System.Windows.Controls;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// Interaction logic for TerminalValueUserUnitSelectorV.xaml
    /// </summary>
    public partial class TerminalValueUserUnitSelectorV : UserControl
    {
        public TerminalValueUserUnitSelectorV()
        {
            // Builds the XAML-declared content so the control can be shown.
            InitializeComponent();
        }
    }
}
