/*
 * Hosts the source-unit editor. It creates the view model, shares it with the XAML and the child
 * control, and turns tree selections into the unit the view model edits or deletes.
 */
using System.Windows;
using System.Windows.Controls;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// Interaction logic for SourceUnitEditorTab.xaml
    /// </summary>
    public partial class SourceUnitEditorTab : UserControl
    {
        SourceUnitsEditorViewModel sourceVM = null;
        public SourceUnitEditorTab()
        {
            // Set before InitializeComponent so bindings in the XAML resolve against it at load.
            sourceVM = new SourceUnitsEditorViewModel();
            this.DataContext = sourceVM;
            InitializeComponent();
            this.ChildControl.DataContext = this.DataContext;
        }
        private void treeView_Selected(object sender, RoutedEventArgs e)
        {
            if (this.treeView.SelectedItem is Unit)
            {
                sourceVM.SourceUnit = (Unit)this.treeView.SelectedItem;
                sourceVM.SourceUnitView = sourceVM.SourceUnit;
            }
            else if (this.treeView.SelectedItem is TerminalPresentationList)
            {
                // A device-type node selects its TerminalType for deletion but clears the detail
                // view.
                sourceVM.SourceUnit = ((TerminalPresentationList)this.treeView.SelectedItem).TerminalType;
                sourceVM.SourceUnitView = null;
            }
        }
    }
}
