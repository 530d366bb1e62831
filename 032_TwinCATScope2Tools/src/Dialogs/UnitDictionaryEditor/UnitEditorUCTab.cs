using System.Windows.Controls;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// The tabs of the unit dictionary editor: source units, transformations and user units.
    /// </summary>
    public class UnitEditorUCTab : TabControl
    {
        public UnitEditorUCTab()
        {
            Items.Add(new TabItem { Header = "Source Units", Content = new SourceUnitEditorTab() });
            Items.Add(new TabItem { Header = "Transformations", Content = new TransformationEditorTab() });
            Items.Add(new TabItem { Header = "User Units", Content = new UserUnitEditorTab() });
        }

        /// <summary>
        /// Shows the tab of the dictionary asked for; base units are edited among the source units.
        /// </summary>
        public void RefreshTabSelection(DictionaryTabs selectedTab)
        {
            switch (selectedTab)
            {
                case DictionaryTabs.BaseUnits:
                case DictionaryTabs.SourceUnits:
                    SelectedIndex = 0;
                    break;
                case DictionaryTabs.Transformations:
                    SelectedIndex = 1;
                    break;
                case DictionaryTabs.UserUnits:
                    SelectedIndex = 2;
                    break;
            }
        }
    }
}
