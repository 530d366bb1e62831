/*
 * Builds the slot settings page for the current drive tree node by grouping the SlotsManager's
 * slots into SlotGroupViewModel items. Init takes the manager from TcLogic and hides the page when
 * the manager is missing or empty. RefreshView and changes to the channel filter rebuild the
 * groups through UpdateList. UpdateList filters slots by the channel of the selected node.
 * EnableEdit is pushed to every group, both when groups are created and whenever it changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class SlotsConfigViewModel : ConnectivityBaseViewModel
    {
        public SlotsConfigViewModel() 
            : this(null)
        {
        }

        public SlotsConfigViewModel(DMBaseViewModel parentVM)
            :
            base(parentVM, Culture.Strings.Slots_settings)
        {
        }

        SlotsManager slotsManager;

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            // A new empty collection replaces any earlier one on each Init, so UpdateList and
            // EnableEdit always have a list to work on.
            SlotGroupVMs = new ObservableCollection<SlotGroupViewModel>();
            if (DrvLogic != null && TcLogic != null)
            {
                slotsManager = TcLogic.SlotsManager;
            }
            Visibility = (slotsManager != null && slotsManager.IsEmpty == false) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The AutoUpload mode leaves the list as it is. Any other mode rebuilds it, and an
        /// exception from the rebuild is reported as false instead of thrown.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            bool bRet = false;
            bool bError = false;
            try
            {
                if (eRequestMode != TcDMRefreshMode.AutoUpload)
                { 
                    UpdateList();
                }
                bRet = true;
            }
            catch
            {
                bError = true;
            }
            if (bError)
            {
                bRet = await Task.FromResult(false);
            }
            return bRet;
        }

        /// <summary>
        /// Rebuilds all groups from scratch, so the SlotViewModels and their selections are created
        /// anew from the current slot configuration.
        /// </summary>
        void UpdateList()
        {
            if (TcLogic != null)
            {
                slotsManager = TcLogic.SlotsManager;
                SlotGroupVMs.Clear();
                if (slotsManager != null)
                {
                    int iChannel = 0;
                    if (DrvTree is DMInverterChannelType)
                    {
                        iChannel = (DrvTree as DMInverterChannelType).ChnId;
                    }

                    foreach (var slot in slotsManager.Slots)
                    {
                        // Slots with no ident list, or whose idents all parse to zero, are never
                        // shown.
                        if (slot.ConfigSlot.ModuleIdent != null)
                        {
                            var id = slot.ConfigSlot.ModuleIdent.FirstOrDefault(m => m.ParseHexDecStringToInt() != 0);
                            if (id != null)
                            {
                                bool bShow = false;
                                if (IsShowOnlyCurrentChannelItems)
                                {
                                    // Slot group ids are one-based for channels, so channel 0
                                    // shows group 1. Group 0 belongs to the device node, and any
                                    // other node type shows nothing while the filter is on.
                                    if (DrvTree is DMInverterChannelType)
                                    {
                                        bShow = (iChannel + 1) == slot.SlotGroupId ? true : false;
                                    }
                                    else if (DrvTree is DMInverterTypeDevice)
                                    {
                                        bShow = slot.SlotGroupId == 0 ? true : false;
                                    }
                                }
                                else
                                {
                                    bShow = true;
                                }
                                if (bShow)
                                {
                                    // Groups appear in the order their first visible slot is met
                                    // and take the current edit flag when created.
                                    var grp = SlotGroupVMs.FirstOrDefault(g => g.SlotGroupId == slot.SlotGroupId);
                                    if (grp == null)
                                    {
                                        grp = new SlotGroupViewModel()
                                        {
                                            SlotGroupName = slot.SlotGroupName,
                                            SlotGroupId = slot.SlotGroupId,
                                            IsEnabled = enableEdit,
                                        };
                                        SlotGroupVMs.Add(grp);
                                    }
                                    grp.SlotVMs.Add(new SlotViewModel(slot, slotsManager));
                                }
                            }
                        }
                    }
                }
                if (SlotGroupVMs.Count > 0)
                {
                    // Only the first group starts expanded.
                    SlotGroupVMs[0].IsExpandedItem = true;
                }
            }
        }
        protected override void IsShowOnlyCurrentChannelItemsChanged()
        {
            UpdateList();
        }

        public ObservableCollection<SlotGroupViewModel> SlotGroupVMs { get; private set;}

        bool enableEdit;

        public bool EnableEdit
        {
            get { return enableEdit; }
            set
            {
                // Groups are updated only when the value actually changes.
                if (SetProperty(ref enableEdit, value))
                {
                    if (SlotGroupVMs != null)
                    {
                        foreach (var svm in SlotGroupVMs)
                        {
                            svm.IsEnabled = enableEdit;
                        }
                    }
                }
            }
        }


    }
}
