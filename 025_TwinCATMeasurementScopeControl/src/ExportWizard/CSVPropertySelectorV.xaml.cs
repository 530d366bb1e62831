/*
 * A WPF user control whose code-behind only loads its XAML-defined layout, with no logic of its
 * own.
 */
namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    #region Usings

    using System.Windows.Controls;

    #endregion

    public partial class CSVPropertySelectorV : UserControl
    {
        #region Constructor

        public CSVPropertySelectorV()
        {
            // InitializeComponent builds the controls declared in the XAML; without it the control
            // would show nothing.
            this.InitializeComponent();
        }

        #endregion
    }
}
