/*
 * Builds, for one slot of an EtherCAT device, the list of module types that the device description
 * allows in that slot, and relates it to the module chosen in the project configuration. The
 * constructor reads the slot type at index nSlot from the parameter manager's description data. It
 * resolves each module ident through LookupModuleType and records the one marked default.
 * SelectedModule matches the configured module ident against that list on every read. A configured
 * nonzero ident with no match is reported as an error.
 */
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    public class DMSlotType : DMReportable
    {
        private ParaDataManager paraManager;
        private DeviceTypeSlots deviceSlots;

        public DMSlotType(int nSlot, EtherCATSlaveSlot configSlot, ParaDataManager paraManager, ITcDriveReporter reporter) : base(reporter)
        {
            SlotId = nSlot;
            ConfigSlot = configSlot;
            this.paraManager = paraManager;
            if (paraManager != null && paraManager.EtherCatDevice != null && paraManager.EtherCatDevice.Slots != null)
                deviceSlots = paraManager.EtherCatDevice.Slots;
            ModuleList = new List<ModuleType>();
            if (configSlot != null && deviceSlots != null)
            {
                // SlotId indexes the description's slot array; when the array is too short no
                // modules are loaded, so any nonzero configured ident is reported below as
                // undefined.
                if (deviceSlots.Slot != null && deviceSlots.Slot.Length > this.SlotId)
                {
                    var slotGroupFromSlotType = deviceSlots.SlotGroupData != null
                        ? deviceSlots.SlotGroupData.FirstOrDefault(g => g.SlotGroup == configSlot.SlotGroup)
                        : null;
                    if (slotGroupFromSlotType != null)
                    {
                        SlotGroupName = Extra.GetCultureName(slotGroupFromSlotType.Name, paraManager.CurrentCulture.LCID);
                        // The group name comes from the matched description group in the current
                        // culture, while the id is parsed from the configured slot's own string.
                        SlotGroupId = Extra.ParseHexDecStringToInt(configSlot.SlotGroup);
                    }


                    SlotTypeInDescriptionFile = deviceSlots.Slot[nSlot];

                    foreach (var item in SlotTypeInDescriptionFile.ModuleItems)
                    {


                        if (item is SlotTypeModuleIdent)
                        {
                            SlotTypeModuleIdent slotModuleIdent = (SlotTypeModuleIdent) item;
                            bool bDefault = false;
                            if (slotModuleIdent.Default)
                            {
                                bDefault = slotModuleIdent.Default;
                            }
                            // Idents that LookupModuleType does not resolve are dropped; only
                            // resolved types can become DefaultModule, and if several items are
                            // marked default, the last resolved one wins.
                            uint nModuleIdent = Extra.ParseHexDecStringToUint(slotModuleIdent.Value);
                            ModuleType moduleType = paraManager?.LookupModuleType(nModuleIdent);
                            if (moduleType != null)
                            {
                                ModuleList.Add(moduleType);
                                if (bDefault)
                                    DefaultModule = moduleType;
                            }

                        }
                        else if (item is SlotTypeModuleClass)
                            throw new System.NotImplementedException("DMSlotType");



                    }
                }
                // check if configured module is in slot type (avoid exception if ident not found in modulelist)
                if (configSlot.Module != null && configSlot.Module.ModuleIdent != null && SelectedModule == null &&
                    Extra.ParseHexDecStringToUint(configSlot.Module.ModuleIdent)!=0)
                {
                    WriteReport(string.Format("Module '{0} (0x{1:X8})' for slot '{2}' is not defined in description file for device {3}",
                        configSlot.Module.Name, Extra.ParseHexDecStringToUint(configSlot.Module.ModuleIdent),
                        Extra.GetCultureName(configSlot.Name, paraManager.CurrentCulture.LCID), paraManager.GetProductRevString()), ReportType.Error, null);
                }
            }
        }

        public int SlotId { get; private set;}

        public int SlotGroupId { get; private set; }
        public string SlotGroupName { get; private set;}

        public EtherCATSlaveSlot ConfigSlot { get; private set; }
        public SlotType SlotTypeInDescriptionFile { get; private set; }

        public bool IsFixed
        {
            // True only when a module is configured and both MinInstances and MaxInstances parse
            // to exactly 1; empty limits give false.
            get { return ConfigSlot != null && ConfigSlot.Module != null &&!string.IsNullOrEmpty(ConfigSlot.MinInstances) && Extra.ParseHexDecStringToInt(ConfigSlot.MinInstances) == 1 &&!string.IsNullOrEmpty(ConfigSlot.MaxInstances) && Extra.ParseHexDecStringToInt(ConfigSlot.MaxInstances) == 1; }
        }

        public void RemoveModuleType(int moduleIndex)
        {
        }

        public ModuleType DefaultModule { get; private set; }

        public ModuleType SelectedModule
        {
            get {
                // Recomputed on each read, so it follows later changes to ConfigSlot.Module.
                // Idents are compared as parsed numbers, so different text for the same value
                // still matches; an empty ModuleList gives null.
                if (ConfigSlot.Module != null && ConfigSlot.Module.ModuleIdent != null)
                {
                    return ModuleList.FirstOrDefault(m => m.Type != null && Extra.ParseHexDecStringToUint(m.Type.ModuleIdent) == Extra.ParseHexDecStringToUint(ConfigSlot.Module.ModuleIdent));
                }
                return null;
            }
        }

        public List<ModuleType> ModuleList { get; private set; }




        #region EAP
        public void SetSlotGroupSlotNrAndCo(int curSlotGroupId, NameType[] targetSlotGroupNames, int nSlot)
        {
            // Renumbers the slot and its group without rebuilding ModuleList, DefaultModule or
            // SlotTypeInDescriptionFile, which keep reflecting the slot index used at
            // construction.
            SlotId = nSlot;
            SlotGroupId = curSlotGroupId;
            string targetSlotGroupName = Extra.GetCultureName(targetSlotGroupNames, paraManager.CurrentCulture.LCID);
            SlotGroupName = targetSlotGroupName;
        }
        #endregion EAP
    }
}
