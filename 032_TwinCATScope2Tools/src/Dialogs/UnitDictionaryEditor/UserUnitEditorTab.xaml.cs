/*
 * Creates the user unit editor's view model and gives that same instance to the inner ChildControl
 * once the XAML has loaded it.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    public partial class UserUnitEditorTab : UserControl
    {
        public UserUnitEditorTab()
        {
            this.DataContext = new UserUnitEditorViewModel();
            InitializeComponent();
            this.ChildControl.DataContext = this.DataContext;
        }
    }
}
