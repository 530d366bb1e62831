/*
 * Code-behind for a WPF user control whose content is defined entirely in its XAML markup.
 */
namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ScaledValueUnitSelectorV.xaml
    /// </summary>
    public partial class ScaledValueUnitSelectorV : UserControl
    {
        #region Constructor
        public ScaledValueUnitSelectorV()
        {
            // Builds the element tree from the XAML; without this call the control shows nothing.
            this.InitializeComponent();
        }
        #endregion
    }
}
