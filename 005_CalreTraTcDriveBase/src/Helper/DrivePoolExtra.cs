/*
 * Builds and queries the in-memory list of drive module models parsed from drive data sheets, and
 * tracks which drive function flags and device types occur among them. GetModels turns one sheet
 * into models, merges their function types into a running union and registers a drive group for
 * that sheet. EndingFillModelList then resolves each model's temporary group names into a numeric
 * group index, assigns its device type and updates the groups from the finished list. The query
 * methods filter modelList by group index, function-type flags, DC link voltage range, usage and
 * deprecation. Their overloads default null type and usage to ALL/All and turn group names into
 * one index before delegating.
 */
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Helper
{

    /// <summary>
    /// Helper / Extra class for <see cref="DrivePool"/>.
    /// </summary>
    public class DrivePoolExtra : PoolExtra<DrivePoolExtra, DriveModuleModel, DrivesDataSheet, DrivePool, DriveParameterType>
    {
        /// <summary>
        /// Parsed <see cref="DriveModuleModel"/> for each drive module in <see cref="DrivesDataSheet"/> 
        /// </summary>
        protected override List<DriveModuleModel> GetModels(DrivesDataSheet ds)
        {
            List<DriveModuleModel> list = new List<DriveModuleModel>();
            // A sheet with no drives yields an empty list, but its drive group is still registered
            // further down.
            if(ds.Drives != null)
            {
                foreach (var drive in ds.Drives)
                {
                    // The vendor display name is read from the sheet for every drive, so a sheet
                    // with drives needs Vendor and DisplayName set; a null result from
                    // createDriveModule is skipped.
                    DriveModuleModel model = DriveModuleModel.createDriveModule(drive, ds.Vendor.DisplayName.Value, ds);
                    if (model != null)
                    {
                        list.Add(model);

                        // The union starts null, so the first accepted model seeds it from its
                        // type's value and later models OR their type in; e.g. an axis model
                        // followed by a power-supply model leaves both flags set, accumulated
                        // across every sheet this instance parses.
                        if(presentDriveFunctions == null)
                        {
                            presentDriveFunctions = DriveFunctionType.FromValue(model.Type.Value); 
                        }
                        else
                        {
                            presentDriveFunctions |= model.Type;
                        }
                    }
                }
            }

            // Runs once per sheet, whether or not any model was created from it.
            DriveGroup.AddNewDriveGroup(ds);

            return list;
        }

        /// <summary>
        /// Works on the whole modelList, so the group indices it computes are only complete once
        /// all sheets are parsed.
        /// </summary>
        protected override void EndingFillModelList()
        {
            foreach (DriveModuleModel driveModuleModel in modelList)
            {
                var main = DriveGroup.GetDriveGroup(driveModuleModel.DriveGroupNameTmp);
                driveModuleModel.DriveGroupNameTmp = null;
                // The temporary name is cleared and the index reset to 0, so a model whose main
                // group name is not found ends with index 0 plus any additional groups.
                driveModuleModel.DriveGroupIdx = 0;
                if (main != null)
                {
                    driveModuleModel.DriveGroupIdx = main.DriveGroupIdx;
                }
                // Additional group indices are added to the main one; e.g. main index 1 and one
                // additional group with index 4 give DriveGroupIdx 5. Unknown additional names add
                // nothing.
                if (driveModuleModel.AdditionalDriveGroupNamesTmp != null)
                {
                    foreach (var add in driveModuleModel.AdditionalDriveGroupNamesTmp)
                    {
                        var xAdd = DriveGroup.GetDriveGroup(add);
                        if (xAdd != null)
                        {
                            driveModuleModel.DriveGroupIdx += xAdd.DriveGroupIdx;
                        }
                    }
                }

                // The device type depends on the model's function type and its main group, which
                // may be null here.
                var devType = DriveDeviceType.GetDriveDeviceType(driveModuleModel.Type, main);
                driveModuleModel.DeviceType = devType;
                // Being a SortedSet, repeated device types are stored once.
                presentDriveDeviceTypes.Add(devType);
            }
            // Called after the loop so the groups see every model with its final index.
            DriveGroup.UpdateDriveGroups(modelList);
        }

        /// <summary>
        /// <see cref="DrivePool"/>
        /// </summary>
        protected override DrivePool BasePool { get => DrivePool.Instance; }


        /// <summary>
        /// Returns a <see cref="TreeSortedSet{String}"/> with 
        /// all vendors, series and sizes in the pool, that are parsed into our system.
        /// </summary>
        public TreeSortedSet<string> GetVendorSeriesSizeTree()
        {
            // Each drive group adds a two-level path, vendor name then group name, under the root,
            // so groups of one vendor share a vendor node.
            TreeSortedSet<string> treeSortedSet = new TreeSortedSet<string>("FOO");
            foreach (var grp in DriveGroup.GetAllDriveGroups())
            {
                treeSortedSet.InsertInheritanceList(new List<string> { grp.VendorName, grp.Name });
            }
            return treeSortedSet;
        }

        /// <summary>
        /// Returns a <see cref="TreeSortedSet{String}"/> with 
        /// all vendors, series and sizes in the pool,
        /// that are combinable with external drive modules
        /// </summary>
        public TreeSortedSet<string> GetVendorSeriesSizeTreeWithExternalArticle()
        {
            TreeSortedSet<string> treeSortedSet = new TreeSortedSet<string>("FOO");
            // Same shape as GetVendorSeriesSizeTree, but only groups returned by
            // GetAllDriveGropusWithExternalDriveModules are inserted.
            foreach (var grp in DriveGroup.GetAllDriveGropusWithExternalDriveModules())
            {
                treeSortedSet.InsertInheritanceList(new List<string> { grp.VendorName, grp.Name });
            }
            return treeSortedSet;
        }

        /// <summary>
        /// Filled only in EndingFillModelList and never cleared in this class.
        /// </summary>
        readonly SortedSet<DriveDeviceType> presentDriveDeviceTypes = new SortedSet<DriveDeviceType>();

        /// <summary>
        /// Stays null if no sheet produced a model.
        /// </summary>
        private DriveFunctionType presentDriveFunctions = null;

        public DriveFunctionType PresentDriveFunctions
        {
            get { return presentDriveFunctions; }
        }
        public SortedSet<DriveDeviceType> PresentDriveDeviceTypes
        {
            get { return presentDriveDeviceTypes; }
        }

        /// <summary>
        /// Returns <see cref="List{DriveModuleModel}"/> of all models
        /// in the pool in the given <see cref="DriveGroup"/>
        /// </summary>
        public List<DriveModuleModel> GetAxisModule(uint grpIdx, MDDouble mainsSupply, MainSupplyType supplyType)
        {
            // A module qualifies if it is in the group, carries the axis flag and is not
            // deprecated; if it also carries the power-supply flag, its infeed module must allow
            // the given mains supply.
            return modelList
                .Where(d => d.IsInDriveGroup(grpIdx) && (d.Type & DriveFunctionType.AXIS_FUNCTION).Value > 0 && IsNotDeprecated(d) && ((d.Type & DriveFunctionType.POWER_SUPPLY_FUNCTION).Value == 0 || d.InfeedModule.IsAllowedSupply(mainsSupply, supplyType)))
                .ToList();
        }

        /// <summary>
        /// Device type is matched by equality, unlike the flag-overlap checks of the type filters.
        /// </summary>
        public List<DriveModuleModel> GetDriveDevice(uint groupIndex, DriveDeviceType deviceType)
        {
            return modelList
                .Where(d => d.IsInDriveGroup(groupIndex) && d.DeviceType == deviceType && IsNotDeprecated(d))
                .ToList();
        }

        /// <summary>
        /// Wraps the single group name in a list and uses the list overload.
        /// </summary>
        public List<DriveModuleModel> GetCompatibleAxisModules(string motorOrderCode, string groupFilter)
        {
            return GetCompatibleAxisModules(motorOrderCode, new List<string> { groupFilter });
        }

        /// <summary>
        /// Gibt eine neue <see cref="List{DriveModuleModel}"/> mit kompatiblen <see cref="DriveModuleModel"/> zurück
        /// </summary>
        /// <param name="motorOrderCode">Motor Orer Code<see cref="string"/></param>
        /// <param name="groupFilter"></param>
        /// <returns><see cref="List{DriveModuleModel}"/></returns>
        public List<DriveModuleModel> GetCompatibleAxisModules(string motorOrderCode, List<string> groupFilter = null)
        {
            // if no filter is presest we take all groups, use ALL group for this 
            uint driveGroupIdx = groupFilter != null ? DriveGroup.GetDriveGroupIdx(groupFilter) : DriveGroup.AllIdx;
            // The group names are already reduced to one index here; a null filter selects AllIdx.
            return GetCompatibleAxisModules(motorOrderCode, driveGroupIdx);
        }

        /// <summary>
        /// Returns a <see cref="List{DriveModuleModel}"/><br/>
        /// Models will be filtered by:
        /// <list type="bullet">
        /// <item> Drive group</item>
        /// <item> isAxis flag</item>
        /// </list>
        /// 
        /// </summary>
        /// 
        /// <param name="motorOrderCode">Order code of motor</param>
        /// <param name="driveGroupIdx">Drive group index</param>
        /// 
        /// <returns></returns>
        public List<DriveModuleModel> GetCompatibleAxisModules(string motorOrderCode, 
            uint? driveGroupIdx = null)
        {           
            // A missing index widens the search to all groups.
            if(driveGroupIdx == null) { driveGroupIdx = DriveGroup.AllIdx; }
            return modelList
                .Where(d => d.isAxisModule
                    && d.IsInDriveGroup((uint)driveGroupIdx)
                    && IsNotDeprecated(d))
                .ToList();
        }

        public List<DriveModuleModel> GetCompatibleAxisModules(string motorOrderCode, uint driveGroupIdx,
            MDDouble mainsSupply, MainSupplyType supplyType)
        {

            // Same filter as the nullable-index overload, plus the infeed supply check used by
            // GetAxisModule for modules that also supply power.
            return modelList
                    .Where(d => d.isAxisModule
                        && d.IsInDriveGroup(driveGroupIdx)
                        && IsNotDeprecated(d)
                        &&
                        ((d.Type & DriveFunctionType.POWER_SUPPLY_FUNCTION).Value == 0 ||
                        d.InfeedModule.IsAllowedSupply(mainsSupply, supplyType)))
                    .ToList();
        }

        public IList<DriveModuleModel> ExternalDriveModules
        {
            get
            {
                // Builds a new list on every read, keeping models whose usage has the External
                // flag.
                return ModelList.Where(c => c.DriveUsage.HasFlag(UsageEnum.External)).ToList();
            }
        }

        public List<DriveModuleModel> GetPowerSupply(uint? g = null)
        {
            // Without a group the search covers all groups.
            if (g == null) { g = DriveGroup.AllIdx; }
            return GetCompatibleDriveModules((uint)g, DriveFunctionType.POWER_SUPPLY_FUNCTION);
        }
        public List<DriveModuleModel> GetCompatibleDriveModules(string groupFilter, DriveFunctionType type = null, DriveFunctionType excludedType = null, UsageEnum usage = null)
        {
            // Null type and usage become ALL and All before the list overload is called.
            if (type == null) { type = DriveFunctionType.ALL; }
            if (usage == null) { usage = UsageEnum.All; }
            return GetCompatibleDriveModules(new List<string> { groupFilter }, type, excludedType: excludedType, usage: usage);
        }
        public List<DriveModuleModel> GetCompatibleDriveModules(string groupFilter, DriveFunctionType type, double dcLinkVoltage, DriveModule excludedType = null, UsageEnum usage = null)
        {
            // Delegates to the list overload that also filters by DC link voltage.
            if (type == null) { type = DriveFunctionType.ALL; }
            if (usage == null) { usage = UsageEnum.All; }
            return GetCompatibleDriveModules(new List<string> { groupFilter }, type, dcLinkVoltage, excludedType: excludedType, usage: usage);
        }


        public List<DriveModuleModel> GetCompatibleDriveModules(List<string> groupFilter = null, DriveFunctionType type = null,
            DriveFunctionType excludedType = null, UsageEnum usage = null)
        {
            if (type == null)
            {
                type = DriveFunctionType.ALL;
            }
            if (usage == null)
            {
                usage = UsageEnum.All;
            }
            // Several group names are combined into one index by DriveGroup; null means all
            // groups.
            uint driveGroupIdx = groupFilter != null ? DriveGroup.GetDriveGroupIdx(groupFilter) : DriveGroup.AllIdx;

            return GetCompatibleDriveModules(driveGroupIdx, type, excludedType, usage);
        }

        public List<DriveModuleModel> GetCompatibleDriveModules(List<string> groupFilter, DriveFunctionType type, 
            double dcLinkVoltage, DriveModule excludedType = null, UsageEnum usage = null)
        {
            if (type == null)
            {
                type = DriveFunctionType.ALL;
            }
            if (usage == null)
            {
                usage = UsageEnum.All;
            }
            uint driveGroupIdx = groupFilter != null ? DriveGroup.GetDriveGroupIdx(groupFilter) : DriveGroup.AllIdx;

            return GetCompatibleDriveModules(driveGroupIdx, type, dcLinkVoltage, usage);
        }

        public List<DriveModuleModel> GetCompatibleDriveModules(uint drvGrp, DriveFunctionType typ = null, 
            DriveFunctionType excludedType = null, UsageEnum usage = null)
        {
            // Only usage gets a default here; a null typ means no type filter at all.
            if (usage == null)
            {
                usage = UsageEnum.All;
            }
            return modelList
            .Where(d =>
            {
                if (d.IsInDriveGroup(drvGrp))
                {
                    // A type matches on any shared flag, so a module with axis and power-supply
                    // flags passes a filter of axis alone.
                    if (typ == null || (d.Type & typ).Value > 0)
                    {
                        // One shared flag with the excluded type is enough to reject the module.
                        if (excludedType == null || (d.Type & excludedType).Value == 0)
                        {
                            // The check runs on the requested usage against the module's usage, so
                            // All admits every module while a narrower usage admits only modules
                            // whose usage it covers.
                            if (((UsageEnum)usage).HasFlag(d.DriveUsage))
                            {
                                return IsNotDeprecated(d);
                            }
                        }
                    }
                }
                return false;
            }).ToList();
        }

        public List<DriveModuleModel> GetCompatibleDriveModules(uint g, DriveFunctionType typ, double dcLinkVoltage, UsageEnum usage = null)
        {
            if (usage == null)
            {
                usage = UsageEnum.All;
            }
            // No type is excluded in this overload.
            return GetCompatibleDriveModules(g, typ, null, dcLinkVoltage, usage);
        }

        public List<DriveModuleModel> GetCompatibleDriveModules(uint drvGrp, DriveFunctionType includedType,
            DriveFunctionType excludedTypes, double dcLinkVoltage, UsageEnum usage = null)
        {
            if (usage == null)
            {
                usage = UsageEnum.All;
            }
            return modelList
            .Where(d =>
            {
                if (d.IsInDriveGroup(drvGrp))
                {
                    if (includedType == null || (d.Type & includedType).Value > 0)
                    {
                        if (excludedTypes == null || (d.Type & excludedTypes).Value == 0)
                        {
                            // The voltage must lie inside the module's allowed nominal DC link
                            // range, bounds included; e.g. 560 passes for a range of 400 to 750
                            // but 800 does not.
                            if ((d.AllowedMaxNomDcLink.ValueInSI >= dcLinkVoltage && d.AllowedMinNomDcLink.ValueInSI <= dcLinkVoltage))
                            {
                                if (((UsageEnum)usage).HasFlag(d.DriveUsage))
                                {
                                    return IsNotDeprecated(d);
                                }
                            }
                        }
                    }
                }
                return false;
            }).ToList();
        }

        public List<DriveModuleModel> GetCompatibleInfeedModules(uint drvGrp, DriveFunctionType excludedTypes, double dcLinkVoltage, 
            MainSupplyType supply, UsageEnum usage = null)
        {
            if (usage == null)
            {
                usage = UsageEnum.All;
            }
            // Infeed modules must be power supplies, share no flag with excludedTypes, accept the
            // DC link voltage and allow at least one of the requested mains supply flags.
            return modelList
            .Where(d => d.IsInDriveGroup(drvGrp)
            && d.isPowerSupply
            && (d.Type & excludedTypes).Value == 0
            && d.AllowedMaxNomDcLink.ValueInSI >= dcLinkVoltage
            && d.AllowedMinNomDcLink.ValueInSI <= dcLinkVoltage
            && (d.InfeedModule.getAllowedMainsSupply() & supply) != MainSupplyType.NONE
            && ((UsageEnum)usage).HasFlag(d.DriveUsage)
            && IsNotDeprecated(d)).ToList();
        }

        /// <summary>
        /// Convert a <see cref="IEnumerable{DriveModuleModel}"/> into 
        /// a list of <see cref="DriveModule"/>
        /// </summary>
        public static List<DriveModule> ConvertToDriveModuleList(IEnumerable<DriveModuleModel> list)
        {
            // A null input gives null rather than an empty list; an empty input gives an empty
            // list.
            if (list == null)
            {
                return null;
            }

            List<DriveModule> ret = new List<DriveModule>();
            foreach (var item in list)
            {
                ret.Add(new DriveModule(item));
            }
            return ret;
        }

        public static List<DriveModule> ConvertToDriveModuleList(IEnumerable<IArticleModel> list)
        {
            if (list == null)
            {
                return null;
            }

            List<DriveModule> ret = new List<DriveModule>();
            foreach (var item in list)
            {
                // Items that are not DriveModuleModel are dropped without notice, so the result
                // can be shorter than the input.
                if (item is DriveModuleModel m)
                {
                    ret.Add(new DriveModule(m));
                }
            }
            return ret;
        }
    }
}
