/*
 * WPF user control code-behind whose only job is loading the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// Interaction logic for UnscaledValueUnitSelectorV.xaml
    /// </summary>
    public partial class UnscaledValueUnitSelectorV : UserControl
    {
        public UnscaledValueUnitSelectorV()
        {
            // Creates the XAML-defined elements when the control is constructed.
            InitializeComponent();
        }
    }
}
