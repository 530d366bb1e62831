using System.Collections.ObjectModel;
using System.ComponentModel;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// A group of a manual data sheet: one editor row per item of its parameter collection. A change of a
    /// row is passed on through <see cref="PropertyChangedEventHandler"/>.
    /// </summary>
    public class GroupedManualInputDataViewModel : ObservableObject
    {
        private bool headerVisible = true;
        private string info;
        protected ManualDataSheetParameterCollection manualDataSheetParaCol;

        public GroupedManualInputDataViewModel(ManualDataSheetItemGroup group, ManualDataSheetParameterCollection manualDataSheetParaCol, MDEditorViewModel.DriveUnitGroup driveUnitGroup)
        {
            Group = group;
            ManualDataSheetParaCol = manualDataSheetParaCol;
            DriveUnitGroup = driveUnitGroup;
            MDEditors = new ObservableCollection<MDEditorViewModel>();
        }

        /// <summary>Raised when a row of the group changes.</summary>
        public event PropertyChangedEventHandler PropertyChangedEventHandler;

        public ManualDataSheetItemGroup Group { get; }
        public ManualDataSheetParameterCollection ManualDataSheetParaCol { get { return manualDataSheetParaCol; } protected set { manualDataSheetParaCol = value; } }
        public MDEditorViewModel.DriveUnitGroup DriveUnitGroup { get; }
        public ObservableCollection<MDEditorViewModel> MDEditors { get; }
        public string GroupName => Group.ToString();

        /// <summary>Why the group's input is not valid; empty or null when it is.</summary>
        public string Info
        {
            get { return info; }
            set { SetProperty(ref info, value); }
        }

        public bool HeaderVisible
        {
            get { return headerVisible; }
            set { SetProperty(ref headerVisible, value); }
        }

        /// <summary>Builds one row per item of the collection.</summary>
        internal virtual void RefreshView()
        {
            foreach (var editor in MDEditors)
                editor.PropertyChanged -= Editor_PropertyChanged;
            MDEditors.Clear();
            if (ManualDataSheetParaCol == null)
                return;
            foreach (var item in ManualDataSheetParaCol.ItemWrappers)
            {
                var editor = MDEditorViewModel.createEditor(item.ParaDef, ManualDataSheetParaCol, item.ConfigMode, item.ParaDef.unit, DriveUnitGroup);
                editor.Comment = item.Comment;
                editor.PropertyChanged += Editor_PropertyChanged;
                MDEditors.Add(editor);
            }
        }

        /// <summary>Each editable row (config mode 0) must hold a value above 0; a failing row shows why.</summary>
        internal virtual bool Validate(bool bSilentValidation = false)
        {
            bool valid = true;
            foreach (var editor in MDEditors)
            {
                if (editor.ConfigLevel != 0)
                    continue;
                if (editor.IsText ? string.IsNullOrEmpty(editor.DisplayValue) : editor.ValueInSI <= double.Epsilon)
                {
                    valid = false;
                    if (!bSilentValidation)
                        editor.ErrorInfo = editor.IsText ? Strings.Value_should_not_be_empty : Strings.Value_should_be_greater_than_0;
                }
                else if (!bSilentValidation)
                {
                    editor.ErrorInfo = string.Empty;
                }
            }
            return valid;
        }

        protected void Editor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler?.Invoke(sender, e);
        }
    }
}
