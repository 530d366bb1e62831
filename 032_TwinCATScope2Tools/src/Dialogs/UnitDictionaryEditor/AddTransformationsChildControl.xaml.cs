/*
 * Code-behind for a WPF user control whose only work is loading its XAML-defined layout when it is
 * constructed.
 */
namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// UserControl for AddTransformationsChildControl.xaml 
    /// </summary>
    public partial class AddTransformationsChildControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddTransformationsChildControl()
        {
            // This call must happen in the constructor, because it creates the elements declared
            // in the XAML.
            this.InitializeComponent();
        }
    }
}
