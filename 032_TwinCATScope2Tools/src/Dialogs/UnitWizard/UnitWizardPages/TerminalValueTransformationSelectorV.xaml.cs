/*
 * Code-behind for a wizard-page user control that only loads its XAML layout in the constructor,
 * with no event handlers or state here.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// Interaction logic for TerminalValueTransformationSelectorV.xaml
    /// </summary>
    public partial class TerminalValueTransformationSelectorV : UserControl
    {
        public TerminalValueTransformationSelectorV()
        {
            InitializeComponent();
        }
    }
}
