/*
 * Code-behind for a WPF user control whose constructor just builds the visual tree from its XAML
 * markup, so its layout and behaviour are defined in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// UserControl for AddSourceUnitsChildControl.xaml 
    /// </summary>
    public partial class AddSourceUnitsChildControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddSourceUnitsChildControl()
        {
            // InitializeComponent loads the XAML and creates its named elements; without this call
            // the control shows nothing.
            this.InitializeComponent();
        }


        private void IOTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
