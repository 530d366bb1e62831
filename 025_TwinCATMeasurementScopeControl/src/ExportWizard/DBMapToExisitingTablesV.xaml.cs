/*
 * A WPF user control whose code-behind only loads its XAML-defined layout, with no logic of its
 * own.
 */
namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    #region Usings

    using System.Windows.Controls;

    #endregion

    public partial class DBMapToExisitingTablesV : UserControl
    {
        #region Constructor

        public DBMapToExisitingTablesV()
        {
            // Builds the visual tree declared in the matching XAML markup.
            this.InitializeComponent();
        }

        #endregion
    }
}
