/*
 * A parameter editor row that shows a combo box in place of the text box. The items are copied
 * once from the given list. Choosing a different entry writes the text to the parameter block
 * under the property name of the parameter definition found for this row's name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using Privalix.TcDriveCommon.Systems;

using TcDriveManagerLib = CalreTra.TcDriveManagerLib;
using TcDrivesBase = CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MDEditorComboViewModel : MDEditorViewModel
    {
        private ObservableCollection<string> comboboxItems;
        private string selectedComboBoxItem;

        public MDEditorComboViewModel(string name, string description, List<string> items, string selectedItem
             , IParameterBlock paraBlock, int configLevel = 0)
            : base(name, description, "", "", null, DriveUnitGroup.Normal)
        {
            TextBoxVisibility = Visibility.Collapsed;
            this.paraBlock = paraBlock;
            // paraBlock must be non-null, because the definition is looked up through it. A null
            // definition only disables the write-back in the setter.
            paraDef = paraBlock.GetParameterDefinition(name);
            comboboxItems = new ObservableCollection<string>();
            foreach (var s in items)
            {
                comboboxItems.Add(s);
            }

            // The initial selection is written to the field directly, so construction neither
            // writes to the parameter block nor raises a change notification.
            selectedComboBoxItem = selectedItem;

            ConfigLevel = configLevel;
        }

        public override Visibility ComboBoxVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public override ObservableCollection<string> ComboboxItems
        {
            get { return comboboxItems; }
        }

        public override string SelectedComboBoxItem
        {
            get { return selectedComboBoxItem; }
            set
            {
                // The block is written only when SetProperty reports a real change and both the
                // block and the definition exist.
                if (SetProperty(ref selectedComboBoxItem, value))
                {
                    if (paraBlock != null && paraDef != null)
                        paraBlock.SetTextParameter(paraDef.propertyName, selectedComboBoxItem);
                }
            }
        }
    }
}
