/*
 * Code-behind for a WPF user control that adds no behaviour beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// Interaction logic for PrefixSelectorV.xaml
    /// </summary>
    public partial class PrefixSelectorV : UserControl
    {
        public PrefixSelectorV()
        {
            // Builds the XAML-defined elements; without it the control would stay empty.
            InitializeComponent();
        }
    }
}
