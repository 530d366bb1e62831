/*
 * Builds the editable view of configuration slots, where each slot offers a list of allowed
 * modules and a selection that writes straight back into the slot's configuration. SlotViewModel
 * fills its list and its initial selection once, in Init, from the slot's module list and the
 * module already configured. Setting SetlectedModuleName resolves the name to a module ident
 * through a shared name-to-ident dictionary. It then rewrites the slot's module entry and its Rx
 * and Tx PDOs, and saves through the SlotsManager when one was given. SlotGroupViewModel gathers
 * slot view models under one group id, with expand and enable flags for the UI.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class SlotViewModel: ObservableObject
    {
        /// <summary>
        /// The slot whose ConfigSlot is read in Init and changed by each later selection.
        /// </summary>
        DMSlotType slot;
        public DMSlotType Slot { get { return slot; } }
        string name;
        string selName;
        uint? selModuleIdent;

        /// <summary>
        /// Maps each display string in ModuleNames to its module ident; the optional "None" entry
        /// maps to null.
        /// </summary>
        Dictionary<string, uint?> moduleNameIdentDic = new Dictionary<string, uint?>();

        /// <summary>
        /// Null when the one-argument constructor is used; selections then still change the slot
        /// but nothing is saved.
        /// </summary>
        SlotsManager slotsManager;

        public SlotViewModel(DMSlotType slot)
        {
            Init(slot);
        }

        public SlotViewModel(DMSlotType slot, SlotsManager slotsManager)
        {
            this.slotsManager = slotsManager;
            Init(slot);
        }
         

        /// <summary>
        /// Any exception while reading the slot is swallowed, so the view model keeps whatever
        /// Name, list entries and selection were set before the failure.
        /// </summary>
        void Init(DMSlotType slot)
        {
            IsChangeable = false;
            this.slot = slot;
            ModuleNames = new ObservableCollection<string>();
            if (slot != null)
            {
                try
                {

                    Name = Extra.GetCultureName(slot.ConfigSlot.Name.ToArray(),1033);
                    if (slot.ConfigSlot.Module != null && slot.ConfigSlot.Module.ModuleIdent != null)
                    {
                        selModuleIdent = slot.ConfigSlot.Module.ModuleIdent.ParseHexDecStringToUint();
                    }
                    // True only when both MinInstances and MaxInstances are present and each
                    // parses to 1.
                    var bMinMax1 = string.IsNullOrEmpty(slot.ConfigSlot.MinInstances) == false
                        && slot.ConfigSlot.MinInstances.ParseHexDecStringToInt() == 1
                        && string.IsNullOrEmpty(slot.ConfigSlot.MaxInstances) == false
                        && slot.ConfigSlot.MaxInstances.ParseHexDecStringToInt() == 1;
                    if (slot.ModuleList != null)
                    {
                        // The slot can be changed when it offers several modules or its instance
                        // range is not exactly 1 to 1; for example, one module with min 1 and max
                        // 1 gives false.
                        IsChangeable = (slot.ModuleList.Count > 1) | !bMinMax1;
                        if (slot.ConfigSlot.MinInstances.ParseHexDecStringToInt() == 0)
                        {
                            // A minimum of zero instances allows an empty slot, so "None" is
                            // offered first and selecting it clears the module.
                            var noneName = "None";
                            ModuleNames.Add(noneName);
                            moduleNameIdentDic.Add(noneName, null);
                        }
                        foreach (var module in slot.ModuleList)
                        {
                            var mi = module.Type.ModuleIdent.ParseHexDecStringToUint();
                            // The label carries the ident as eight uppercase hex digits; ident 26
                            // gives "Name (0x0000001A)", which keeps labels distinct when module
                            // names repeat.
                            var transportName = string.Format("{0} (0x{1:X8})", module.Type.Value, mi);
                            ModuleNames.Add(transportName);
                            // A duplicate label makes Add throw, which ends Init through the empty
                            // catch.
                            moduleNameIdentDic.Add(transportName, mi);
                        }
                    }
                    // With no matching ident, the default pair has a null Key, so nothing is shown
                    // as selected; a null ident picks "None" when it exists.
                    var v = moduleNameIdentDic.FirstOrDefault(d => d.Value == selModuleIdent);
                    selName = v.Key;
                }
                catch (Exception)
                {
                }
            }
        }

        public bool IsChangeable { get; private set; }

        public string Name
        {
            get { return name; }
            set 
            {
                SetProperty(ref name, value);
            }
        }

        public ObservableCollection<string> ModuleNames { get; private set; }

        public string SetlectedModuleName
        {
            get { return selName; }
            set
            {
                // A null value (the list clearing its selection) is ignored, so the shown module
                // stays.
                if (value != null)
                {
                    selName = value;
                    TrySetSelectedModule();
                    OnPropertyChanged("SetlectedModuleName");
                }
            }
        }

        /// <summary>
        /// A name missing from the dictionary yields a null ident and so clears the slot's module,
        /// like "None". A known ident that matches no module in ModuleList changes nothing.
        /// </summary>
        void TrySetSelectedModule()
        {
            try
            {
                if(string.IsNullOrEmpty(selName))
                    return;
                var v = moduleNameIdentDic.FirstOrDefault(d => d.Key == selName);
                if (selModuleIdent != v.Value)
                {
                    selModuleIdent = v.Value;
                }                
                if (selModuleIdent != null)
                {
                    var selModule = slot.ModuleList.FirstOrDefault(m => m.Type != null && m.Type.ModuleIdent.ParseHexDecStringToUint() == selModuleIdent);
                    if (selModule != null)
                    {
                        if (slot.ConfigSlot.Module == null)
                        {
                            slot.ConfigSlot.Module = new EtherCATSlaveSlotModuleType();
                        }
                        // The ident is written back as a decimal string.
                        slot.ConfigSlot.Module.ModuleIdent = selModuleIdent.Value.ToString();
                        // Without a stored manager, a temporary one is used only to build the PDO
                        // lists.
                        var pdoManager = slotsManager ?? new SlotsManager(null);
                        slot.ConfigSlot.Module.RxPdo = pdoManager.GetPdos(slot, selModule, PdoTypeEnum.Rx);
                        slot.ConfigSlot.Module.TxPdo = pdoManager.GetPdos(slot, selModule, PdoTypeEnum.Tx);
                        if (slotsManager != null)
                        {
                            slotsManager.SaveSlotsConfig();
                        }
                    }
                }
                else
                {
                    slot.ConfigSlot.Module = null;
                    if (slotsManager != null)
                    {
                        slotsManager.SaveSlotsConfig();
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }


        public uint? SelectedModuleIdent
        {
            get { return selModuleIdent; }
        }
    }

    /// <summary>
    /// Created and filled by SlotsConfigViewModel, one per slot group id.
    /// </summary>
    public class SlotGroupViewModel : ObservableObject
    {
        public SlotGroupViewModel()
        {
            SlotVMs = new ObservableCollection<SlotViewModel>();
        }
        bool isExpandedItem;

        public bool IsExpandedItem
        {
            get { return isExpandedItem; }
            set { this.SetProperty(ref isExpandedItem, value); }
        }

        public string SlotGroupName { get; set; }
        public int SlotGroupId { get; set; }

        public ObservableCollection<SlotViewModel> SlotVMs { get; private set; }

        bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { this.SetProperty(ref isEnabled, value); }
        }

    }

}
