using System;
using System.Windows;
using System.Windows.Controls;
namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages
{
    /// <summary>
    /// UserControl for ValueType chooser
    /// </summary>
    public partial class ValueTypeChooserV : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ValueTypeChooserV()
        {
            // InitializeComponent loads the markup from ValueTypeChooserV.xaml; the x:Name
            // UC_ValueTypeChooser field exists only after this call.
            InitializeComponent();

        }
    }
}
