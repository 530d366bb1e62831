/*
 * Hosts the unit dictionary editor in a window and tells the contained editor control which tab to
 * show.
 */
using System.Windows;
using System.Windows.Controls;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// Interaction logic for UnitDicitonaryEditorWindow.xaml
    /// </summary>
    public partial class UnitDicitonaryEditorWindow : Window
    {


        public UnitDicitonaryEditorWindow(DictionaryTabs selectedTab)
        {
            this.InitializeComponent();
            // This call must follow InitializeComponent, because unitEditorUC is created there.
            this.unitEditorUC.RefreshTabSelection(selectedTab);
        }
    }
}
