/*
 * Holds the filter selections shared by connectivity pages: a parameter visibility option, a slot
 * or module filter, a group filter, a parameter-set filter and a current-channel toggle. Each
 * setter passes the new value through SetProperty and, only when that call returns true, invokes a
 * protected virtual hook that is empty here so derived view models can re-filter their content.
 * The constructor sets the page name, collapses the current-channel control and starts the slot
 * filter at its "All" default. SlotUIVisibleFilter builds a display label, and TextValueFilter
 * pairs a label with an optional integer.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using System;

namespace CalreTra.TcDriveManagerUI.ViewModels
{   
    public class ConnectivityBaseViewModel : DMBaseWithPagesViewModel
    {        
        private CalreTra.TcDriveManagerLib.DriveLogic.ParaUIVisibleFilterOption seletedParaUIVisibleFilter;
        private SlotUIVisibleFilter seletedSlotVMFilter;
        private TextValueFilter selectedGroupFilter = null;
        private TextValueFilter selectedParaSetFilter = null;
        /// <summary>
        /// Shared default instances with the "--- All ---" label and a null value; only the slot
        /// default is assigned by this class, while the group and parameter-set defaults stay
        /// available to derived classes and both backing fields start as null.
        /// </summary>
        protected readonly SlotUIVisibleFilter DefaultSlotVMFilter = new SlotUIVisibleFilter() { SetlectedModuleName = "--- All ---", SelectedModuleIdent = null };
        protected readonly TextValueFilter DefaultGroupVMFilter = new TextValueFilter() { Text = "--- All ---", Enum = null };
        protected readonly TextValueFilter DefaultParasetFilter = new TextValueFilter() { Text = "--- All ---", Enum = null };
        /// <summary>
        /// Starts true even though the control showing it begins collapsed.
        /// </summary>
        private bool isShowOnlyCurrentChannelParas = true;
        public ConnectivityBaseViewModel(DMBaseViewModel parentVM, string name)
            : base(parentVM)
        {
            Name = name;
            // This auto-property raises no change notification, unlike the filter properties
            // below.
            ShowCurrentChnItemsVisibility = System.Windows.Visibility.Collapsed;
            seletedSlotVMFilter = DefaultSlotVMFilter;
        }

        /// <summary>
        /// Only forwards to the base, so derived overrides can call base.Init first and then build
        /// their pages.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
        }
                
        public System.Windows.Visibility ShowCurrentChnItemsVisibility { get; set; }     
        public bool IsShowOnlyCurrentChannelItems
        {
            get => isShowOnlyCurrentChannelParas;
            set
            {
                // The change hook runs only when SetProperty returns true, so assigning the
                // current value again does not trigger re-filtering.
                if (SetProperty(ref isShowOnlyCurrentChannelParas, value, nameof(IsShowOnlyCurrentChannelItems)))
                {
                    IsShowOnlyCurrentChannelItemsChanged();
                }
            }
        }
        /// <summary>
        /// Empty by default; each hook below follows the same pattern for its own property.
        /// </summary>
        protected virtual void IsShowOnlyCurrentChannelItemsChanged() { }
        public DriveLogic.ParaUIVisibleFilterOption SeletedParaUIVisibleFilter
        {
            get => seletedParaUIVisibleFilter;
            set
            {
                if (SetProperty(ref seletedParaUIVisibleFilter, value, nameof(SeletedParaUIVisibleFilter)))
                {
                    IsSeletedParaUIVisibleFilterChanged();
                }
            }
        }
        protected virtual void IsSeletedParaUIVisibleFilterChanged() { }
        public SlotUIVisibleFilter SeletedSlotVMFilter
        {
            get => seletedSlotVMFilter;
            set
            {
                if (SetProperty(ref seletedSlotVMFilter, value, nameof(SeletedSlotVMFilter)))
                {
                    IsSeletedSlotVMFilterChanged();
                }
            }
        }
        protected virtual void IsSeletedSlotVMFilterChanged() { }
        public TextValueFilter SelectedGroupFilter
        {
            get => selectedGroupFilter;
            set
            {
                if (SetProperty(ref selectedGroupFilter, value, nameof(SelectedGroupFilter)))
                {
                    IsSeletedGroupVMFilterChanged();
                }
            }
        }
        protected virtual void IsSeletedGroupVMFilterChanged() { }
        public TextValueFilter SelectedParaSetFilter
        {
            get => selectedParaSetFilter;
            set
            {
                if (SetProperty(ref selectedParaSetFilter, value, nameof(SelectedParaSetFilter)))
                {
                    IsSeletedParaSetChanged();
                }
            }
        }
        protected virtual void IsSeletedParaSetChanged() { }        
    }
    public class SlotUIVisibleFilter
    {
        public string SlotName { get; set; }
        public string SetlectedModuleName { get; set; }
        public uint? SelectedModuleIdent { get; set; }

        /// <summary>
        /// Concatenates module name and slot, skipping null or empty parts: module "M" with slot
        /// "S1" gives "M (S1)", slot alone gives " (S1)" with a leading space, and the default slot
        /// filter gives "--- All ---".
        /// </summary>
        public string FilterName
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                if(!string.IsNullOrEmpty(SetlectedModuleName))
                {
                    sb.Append(SetlectedModuleName);
                }
                if(!string.IsNullOrEmpty(SlotName))
                {
                    sb.Append(string.Format(" ({0})", SlotName));
                }
                return sb.ToString();
            }
        }
    }
    public class TextValueFilter
    {
        public string Text { get; set; }
        public int? Enum { get; set; }
    }
}
