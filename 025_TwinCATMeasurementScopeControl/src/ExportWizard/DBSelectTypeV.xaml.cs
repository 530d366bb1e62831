/*
 * A WPF user control whose code-behind only loads its XAML-defined layout and adds no behaviour.
 */
namespace TwinCAT.Measurement.Scope.Control.ExportWizard
{
    #region Usings

    using System.Windows.Controls;

    #endregion

    public partial class DBSelectTypeV : UserControl
    {
        #region Constructor

        public DBSelectTypeV()
        {
            // Builds the visual tree declared in the matching XAML markup.
            this.InitializeComponent();
        }

        #endregion
    }
}
