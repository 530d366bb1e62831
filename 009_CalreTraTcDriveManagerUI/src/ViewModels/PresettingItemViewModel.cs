/*
 * Wraps one presetting entry for display as a tree row. Init copies the text fields of a
 * ParaViewModel, builds child rows for its sub-items, and derives the action, acknowledgement and
 * link text from the PresettingItem. Child rows are created without a PresettingItem, so they
 * carry no action and no link text, and they cannot be acknowledged. The acknowledge command
 * toggles IsSeleted on the underlying item and mirrors the result into IsAcknowledged. IsExpanded
 * raises a dedicated event besides the usual property change, and ExpandKey, the copied Index,
 * identifies the row.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PresettingItemViewModel : ObservableObject, IExpandableViewModel, ITree
    {
        /// <summary>
        /// The model item behind this row. It is null for child rows built from ParaViewModel
        /// sub-items, which disables acknowledging them.
        /// </summary>
        private PresettingItem presettingItem;
        private bool hasAction;
        private bool isAcknowledged;
        private ICommand setIsAcknowledgedCommand;
        public bool HasComment { get; set; }
        public string Comment { get; set; }
        public string DisplayIndex { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
        public string SetValue { get; set; }
        public string Unit { get; set; }
        public ParaViewModel ParaVM { get; private set; }
        public string PresettingActionText { get; private set; }
        public bool HasAction
        {
            get { return hasAction; }
            set { SetProperty(ref hasAction, value); }
        }
        public bool IsAcknowledged
        {
            get { return isAcknowledged; }
            set { SetProperty(ref isAcknowledged, value); }
        }
        public ICommand SetIsAcknowledgedCommand
        {
            get
            {
                if (setIsAcknowledgedCommand == null)
                {
                    // Created on first read and reused afterwards, so bindings always get the same
                    // command instance.
                    setIsAcknowledgedCommand = new RelayCommand(p => SetIsAcknowledged());
                }
                return setIsAcknowledgedCommand;
            }
        }
        
        public string LinkWith { get; private set; }
        public List<PresettingItemViewModel> ItemViewModels { get; private set; }
        public PresettingItemViewModel()
        {
            
        }
        /// <summary>
        /// paraViewModel must be non-null. Its text fields are copied into auto-properties here, so
        /// later changes to them are not reflected, while ParaVM keeps the reference itself.
        /// </summary>
        public void Init(PresettingItem presettingItem, ParaViewModel paraViewModel)
        {
            this.presettingItem = presettingItem;
            ParaVM = paraViewModel;
            HasComment = paraViewModel.HasComment;
            Comment = paraViewModel.Comment;
            DisplayIndex = paraViewModel.DisplayIndex;
            Index = paraViewModel.Index;
            Name = paraViewModel.Name;
            SetValue = paraViewModel.SetValue;
            Unit = paraViewModel.Unit;

            if (paraViewModel.HasItems==true)
            {
                // An existing list is kept, so calling Init a second time appends the new children
                // after the ones already present.
                if (ItemViewModels == null)
                {
                    ItemViewModels = new List<PresettingItemViewModel>();
                }
                foreach (var item in paraViewModel.ParaViewModelItems)
                {
                    PresettingItemViewModel presettingItemViewModel = new PresettingItemViewModel();
                    // Children receive a null PresettingItem. They still recurse through their own
                    // sub-items but skip the action block below.
                    presettingItemViewModel.Init(null, item);
                    ItemViewModels.Add(presettingItemViewModel);
                }
            }
            if (presettingItem != null)
            {
                // Any action other than NoChange counts as an action. The text shown is the enum
                // member name, for example Add or Delete.
                HasAction = presettingItem.Action!=PrecesstingActionOption.NoChange;
                PresettingActionText = HasAction ? presettingItem.Action.ToString() : string.Empty;
                IsAcknowledged = presettingItem.IsSeleted;
                if (presettingItem is ProcessDataItemPresetting)
                {
                    ProcessDataItemPresetting processDataItemPresetting = (ProcessDataItemPresetting)presettingItem;
                    // The link text depends on the action. NoChange, Add and Modify show LinkWith;
                    // Delete shows LinkWithToRemove; Replace shows both, for example "A => B". A
                    // link whose integer value is 500 is shown as empty.
                    if (processDataItemPresetting.Action == PrecesstingActionOption.NoChange ||
                        processDataItemPresetting.Action == PrecesstingActionOption.Add ||
                        processDataItemPresetting.Action == PrecesstingActionOption.Modify
                        )
                    {
                        LinkWith = (int)processDataItemPresetting.LinkWith == 500 ? string.Empty : processDataItemPresetting.LinkWith.ToString();
                    }
                    else if (processDataItemPresetting.Action == PrecesstingActionOption.Delete)
                    {
                        LinkWith = (int)processDataItemPresetting.LinkWithToRemove == 500 ? string.Empty : processDataItemPresetting.LinkWithToRemove.ToString();
                    }
                    else if (processDataItemPresetting.Action == PrecesstingActionOption.Replace)
                    {
                        // Replace sets the text only when neither side equals 500. Otherwise
                        // LinkWith keeps its earlier value, which is null after a first Init.
                        if ((int)processDataItemPresetting.LinkWith != 500 && (int)processDataItemPresetting.LinkWithToRemove != 500)
                        {
                            LinkWith = string.Format("{0} => {1}", processDataItemPresetting.LinkWith, processDataItemPresetting.LinkWithToRemove);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keys the expansion state by the parameter index copied in Init. The property is virtual,
        /// so subclasses can supply another key.
        /// </summary>
        public virtual string ExpandKey { get { return Index; } }
        public void OnIsExpandedChanged()
        {
            if (this.IsExpandedPropertyChanged != null)
            {
                IsExpandedPropertyChanged(this, new PropertyChangedEventArgs("IsExpanded"));
            }
        }
        bool isExpanded;
        [Browsable(false)]
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // SetProperty returns true only on a real change, so the extra event fires once
                // per change and not on repeated writes of the same value.
                if (SetProperty(ref isExpanded, value))
                {
                    OnIsExpandedChanged();
                }
            }
        }
        public event PropertyChangedEventHandler IsExpandedPropertyChanged;
        public IEnumerable GetItems()
        {
            // Returns null rather than an empty sequence for leaf rows, including rows initialised
            // from a parameter without items.
            if (ItemViewModels == null || ItemViewModels.Count <= 0)
            {
                return null;
            }
            return ItemViewModels;
        }
        private void SetIsAcknowledged()
        {
            // Toggles rather than sets, so each execution of the command flips the state. It does
            // nothing for child rows.
            if (presettingItem != null)
            {
                presettingItem.IsSeleted = !presettingItem.IsSeleted;
                IsAcknowledged = presettingItem.IsSeleted;
            }
        }

    }
}
