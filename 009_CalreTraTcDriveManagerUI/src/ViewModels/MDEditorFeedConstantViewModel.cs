/*
 * An editor row for a load's feed constant: a text box holds the value and an editable combo box
 * holds the unit, with the calculator turned off. The unit list is copied from the load's
 * FeedConstantUnits and rebuilt inside the ComboboxItems getter whenever the load's MoveStyle
 * differs from the one captured at construction. The selected unit is read from and written to the
 * load's FeedConstantUnit; a write triggers PostSetParaCallback with the row name and a change
 * notification.
 */
using System.Collections.ObjectModel;
using System.Windows;

using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

using TcDriveManagerLib = CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MDEditorFeedConstantViewModel : MDEditorViewModel
    {
        TcDriveManagerLib.InverterChannelTypeBlockLoad curload;
        MoveStyle curMoveStyle;
        private ObservableCollection<string> feedConstantUnits;

        public MDEditorFeedConstantViewModel(string name, string description, TcDriveManagerLib.InverterChannelTypeBlockLoad paraBlock)
            : base(name, description, paraBlock, 0, "", "", null, DriveUnitGroup.Normal)
        {
            // paraBlock and curload refer to the same load object. With a null load the move style
            // falls back to Linear and the unit list stays empty.
            this.paraBlock = curload = paraBlock;
            TextBoxVisibility = Visibility.Visible;
            curMoveStyle = curload == null ? MoveStyle.Linear : curload.MoveStyle;
            setComboBoxItems();
        }

        public override bool IsCalculatorSupported
        {
            get { return false; }
        }

        public override bool ShouldShowCalculator
        {
            get { return false; }
        }

        public override Visibility CalculatorVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public override Visibility EditableComboBoxVisibility
        {
            get { return Visibility.Visible; }
        }

        public override double ColDialogCalWidth
        {
            get { return 35.0; }
        }

        public override ObservableCollection<string> ComboboxItems
        {
            // curMoveStyle is set only in the constructor. Once the load's MoveStyle changes,
            // every read rebuilds the list. The new collection is stored in the field without a
            // change notification.
            get {
                if(curload != null)
                {
                    if(curload.MoveStyle != curMoveStyle)
                        setComboBoxItems();
                }
                return feedConstantUnits;
            }
            set
            {
                SetProperty(ref feedConstantUnits, value);
            }
        }

        public override string SelectedComboBoxItem
        {
            get
            {
                if (curload != null)
                    return curload.FeedConstantUnit;
                else
                    return null;
            }
            set
            {
                if (curload != null)
                {
                    // Assigning the current unit again does nothing, so the callback and the
                    // notification fire only on a real change. The notification follows the
                    // callback.
                    if(curload.FeedConstantUnit != value)
                    {
                        curload.FeedConstantUnit = value;
                        if (PostSetParaCallback != null)
                            PostSetParaCallback(Name);
                        OnPropertyChanged("SelectedComboBoxItem");
                    }
                }             
            }
        }

        private void setComboBoxItems()
        {
            // Each call replaces the collection instead of clearing it. Setting the selection
            // inside the loop assigns the load's own unit back to it, which the inequality check
            // above turns into a no-op.
            feedConstantUnits = new ObservableCollection<string>();
            if (curload != null)
            {
                foreach (var s in curload.FeedConstantUnits)
                {
                    feedConstantUnits.Add(s);
                    SelectedComboBoxItem = curload.FeedConstantUnit;
                }   
            }
        }
    }
}
