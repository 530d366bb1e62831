/*
 * Code-behind for a wizard-page user control whose constructor only loads its XAML layout through
 * InitializeComponent and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// Interaction logic for TerminalValueTerminalSelectorV.xaml
    /// </summary>
    public partial class TerminalValueTerminalSelectorV : UserControl
    {
        public TerminalValueTerminalSelectorV()
        {
            InitializeComponent();
        }
    }
}
