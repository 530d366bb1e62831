namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// UserControl for AddUserUnitsChildControl.xaml
    /// </summary>
    public partial class AddUserUnitsChildControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddUserUnitsChildControl()
        {
            // Loads AddUserUnitsChildControl.xaml, which declares no child elements, so the
            // control stays empty.
            this.InitializeComponent();
        }
    }
}
