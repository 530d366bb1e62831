/*
 * Defines the module-type enumeration and the drive-group registry for the drive model.
 * AddNewDriveGroup builds DriveGroup instances from drive data sheets and stores each one under
 * its type name and a single-bit index, which is either predefined or the next free bit. Static
 * lookups then find groups by name or index, reading the registry through properties that touch
 * DrivePoolExtra.Instance while it is still empty. UpdateDriveGroups must run with the drive list
 * before the chopper thresholds, module flags and brake options hold real values, and it clears
 * each group's cached motor groups so they are rebuilt lazily. DriveDeviceType.GetDriveDeviceType
 * turns a drive's function flags into one module type, using rules chosen by the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalreTra.TcDriveBase.Helper;
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// A fixed set of static module-type instances, each with a numeric value, a display name and a
    /// translation key passed to the base; GetDriveDeviceType picks one of them from function flags
    /// and a group.
    /// </summary>
    public class DriveDeviceType : EnumerationTranslation
    {
        public DriveDeviceType() { }
        private DriveDeviceType(uint value, string dispName, string translKey) : base(value, dispName, translKey) { }

        /// <summary>
        /// Values run 0x1 to 0xB in declaration order, one per instance, so each value identifies a
        /// single module type.
        /// </summary>
        public static readonly DriveDeviceType AXIS_MODULE = new DriveDeviceType(0x1, "AXIS_MODULE", "AxisModule");
        public static readonly DriveDeviceType SERVO_DRIVE = new DriveDeviceType(0x2, "SERVO_DRIVE", "CompactServoDrive");
        public static readonly DriveDeviceType POWER_SUPPLY_MODULE = new DriveDeviceType(0x3, "POWER_SUPPLY_MODULE", "PowerSupplyModule");
        public static readonly DriveDeviceType POWERSUPPLY_AXIS_MODULE = new DriveDeviceType(0x4, "POWERSUPPLY_AXIS_MODULE", "AxisPowerSupplyModule");
        public static readonly DriveDeviceType BRAKE_MODULE = new DriveDeviceType(0x5, "BRAKE_MODULE", "BrakeModule");
        public static readonly DriveDeviceType CHOPPER_MODULE = new DriveDeviceType(0x6, "CHOPPER_MODULE", "ChopperModule");
        public static readonly DriveDeviceType CAPACITANCE_MODULE = new DriveDeviceType(0x7, "CAPACITANCE_MODULE", "CapacitanceModule");
        public static readonly DriveDeviceType REGENERATOR_MODULE = new DriveDeviceType(0x8, "REGENERATOR_MODULE", "RegeneratorModule");
        public static readonly DriveDeviceType COUPLING_MODULE = new DriveDeviceType(0x9, "COUPLING_MODULE", "CoupleModule");
        public static readonly DriveDeviceType DISTRIBUTION_MODULE = new DriveDeviceType(0xA, "DISTRIBUTION_MODULE", "DistributionModule");
        public static readonly DriveDeviceType INTEGRATED_AXIS_MODULE = new DriveDeviceType(0xB, "INTEGRATED_AXIS_MODULE", "IntegratedAxisModule");
        /// <summary>
        /// The switch compares the group's index with single constants, so it only takes a named
        /// branch when DriveGroupIdx equals exactly one of them; any other index uses the base
        /// rules. Each branch checks flags in a fixed order, and the first match wins.
        /// </summary>
        public static DriveDeviceType GetDriveDeviceType(DriveFunctionType funcType, DriveGroup group)
        {
            switch (group.DriveGroupIdx)
            {
                case DriveGroup.AX8000idx:
                case DriveGroup.MDxxxxidx:
                    return GetAX8000DriveDeviceType(funcType);
                case DriveGroup.AX5000idx:
                    return GetAX5000DriveDeviceType(funcType);
                case DriveGroup.EL72x1idx:
                case DriveGroup.AMI8000idx:
                case DriveGroup.EL70xxidx:
                case DriveGroup.EL74xxidx:
                case DriveGroup.MO72xxidx:
                    return GetEL72DriveDeviceType(funcType);
                case DriveGroup.AMP8000idx:
                    return GetAMP8000DriveDeviceType(funcType);
                default:
                    return BaseDriveDeviceType(funcType);
            }
        }

        /// <summary>
        /// Order matters here: a drive with both AXIS_FUNCTION and POWER_SUPPLY_FUNCTION must hit
        /// the combined check first, or the axis check would return AXIS_MODULE. For example, flags
        /// AXIS|POWER_SUPPLY give POWERSUPPLY_AXIS_MODULE, and flags COUPLING|REGENERATOR give
        /// COUPLING_MODULE because coupling is tested first.
        /// </summary>
        private static DriveDeviceType GetAX8000DriveDeviceType(DriveFunctionType funcType)
        {

            if (funcType.HasFlag(DriveFunctionType.AXIS_FUNCTION) && funcType.HasFlag(DriveFunctionType.POWER_SUPPLY_FUNCTION)) return POWERSUPPLY_AXIS_MODULE;
            if (funcType.HasFlag(DriveFunctionType.AXIS_FUNCTION)) return AXIS_MODULE;
            if (funcType.HasFlag(DriveFunctionType.POWER_SUPPLY_FUNCTION)) return POWER_SUPPLY_MODULE;
            if (funcType.HasFlag(DriveFunctionType.COUPLING_FUNCTION)) return COUPLING_MODULE;
            if (funcType.HasFlag(DriveFunctionType.REGENERATOR_FUNCTION)) return REGENERATOR_MODULE;
            return CAPACITANCE_MODULE; //if nothing of that is true, the device is most probably a capacitor module.
        }
        /// <summary>
        /// Only the axis flag is tested, so every other flag combination, including an empty one,
        /// gives BRAKE_MODULE.
        /// </summary>
        private static DriveDeviceType GetAX5000DriveDeviceType(DriveFunctionType funcType)
        {
            if (funcType.HasFlag(DriveFunctionType.AXIS_FUNCTION)) return SERVO_DRIVE;
            return BRAKE_MODULE; //cause if it is not an axis function, it is a brake function.
        }
        /// <summary>
        /// The axis flag is tested first, so a drive with AXIS and CHOPPER flags gives AXIS_MODULE,
        /// not CHOPPER_MODULE. Flags that match none of the four checks give POWER_SUPPLY_MODULE.
        /// </summary>
        private static DriveDeviceType GetEL72DriveDeviceType(DriveFunctionType funcType)
        {
            //AXIS Modul hat sicher die eine oder andere ChopperKomponente
            if (funcType.HasFlag(DriveFunctionType.AXIS_FUNCTION)) return AXIS_MODULE;
            if (funcType.HasFlag(DriveFunctionType.BRAKING_FUNCTION)) return BRAKE_MODULE;
            if (funcType.HasFlag(DriveFunctionType.CHOPPER_FUNCTION)) return CHOPPER_MODULE;
            if (funcType.HasFlag(DriveFunctionType.INTEGRATED_AXIS_FUNCTION)) return INTEGRATED_AXIS_MODULE;

            //Standard
            return POWER_SUPPLY_MODULE;
        }
        /// <summary>
        /// The power-supply flag outranks the integrated-axis flag, and a drive with neither is
        /// treated as a distribution module.
        /// </summary>
        private static DriveDeviceType GetAMP8000DriveDeviceType(DriveFunctionType funcType)
        {
            if (funcType.HasFlag(DriveFunctionType.POWER_SUPPLY_FUNCTION)) return POWER_SUPPLY_MODULE;
            if (funcType.HasFlag(DriveFunctionType.INTEGRATED_AXIS_FUNCTION)) return INTEGRATED_AXIS_MODULE;
            return DISTRIBUTION_MODULE;
        }
        /// <summary>
        /// Used for any group index not listed in the switch. The checks run from axis to
        /// capacitance, and an empty flag set also gives CAPACITANCE_MODULE. BRAKING_FUNCTION maps
        /// to POWER_SUPPLY_MODULE here, unlike the EL72 rules.
        /// </summary>
        private static DriveDeviceType BaseDriveDeviceType(DriveFunctionType funcType)
        {
            //AXIS Modul hat sicher die eine oder andere ChopperKomponente
            if (funcType.HasFlag(DriveFunctionType.AXIS_FUNCTION)) return AXIS_MODULE;
            if (funcType.HasFlag(DriveFunctionType.POWER_SUPPLY_FUNCTION)) return POWER_SUPPLY_MODULE;
            if (funcType.HasFlag(DriveFunctionType.BRAKING_FUNCTION)) return POWER_SUPPLY_MODULE;
            if (funcType.HasFlag(DriveFunctionType.CHOPPER_FUNCTION)) return CHOPPER_MODULE;
            if (funcType.HasFlag(DriveFunctionType.REGENERATOR_FUNCTION)) return REGENERATOR_MODULE;
            if (funcType.HasFlag(DriveFunctionType.COUPLING_FUNCTION)) return COUPLING_MODULE;
            if (funcType.HasFlag(DriveFunctionType.CAPACITANCE_FUNCTION)) return CAPACITANCE_MODULE;

            return CAPACITANCE_MODULE;
        }

    }


    /// <summary>
    /// One drive group read from a data sheet, with its allowed supply ranges, chopper thresholds,
    /// module flags and connectable motors. The static part is the registry of every group, kept by
    /// name and by index.
    /// </summary>
    public class DriveGroup
    {
        /// <summary>
        /// Each constant is a single bit, so several groups can be combined into one mask;
        /// GetDriveGroupIdx(IList) builds such masks with bitwise OR.
        /// </summary>
        public const uint AX8000idx = 0x00000001;
        public const uint AX5000idx = 0x00000002;
        public const uint EL72x1idx = 0x00000004;
        public const uint AMP8000idx = 0x00000008;
        public const uint AMI8000idx = 0x00000010;
        public const uint EL70xxidx = 0x00000020;
        public const uint EL74xxidx = 0x00000040;
        public const uint MDxxxxidx = 0x00000080;
        public const uint MO72xxidx = 0x00000100;

        /// <summary>
        /// Known type names get these fixed indices in the constructor, and any other name gets the
        /// next free bit instead.
        /// </summary>
        private static Dictionary<string, uint> PredefinedGroupIdx = new Dictionary<string, uint>()
        {
            { "AX8000", AX8000idx },
            { "AX5000", AX5000idx },
            { "EL72x1", EL72x1idx },
            { "AMP8000", AMP8000idx },
            { "AMI8000", AMI8000idx },
            { "EL70xx", EL70xxidx },
            { "EL74xx", EL74xxidx },
            { "MDxxxx", MDxxxxidx },
            { "MO72xx", MO72xxidx },
        };

        /// <summary>
        /// Adds up the indices of all registered groups. Because each index is its own bit, the sum
        /// equals their OR; for example, groups 0x1, 0x4 and 0x200 give 0x205.
        /// </summary>
        public static uint AllIdx { get { 
             uint rtrn = 0;
            foreach (var kvp in Instances) rtrn += kvp.Value.DriveGroupIdx;
            return rtrn;
        } }
        

        /// <summary>
        /// Starts one bit above the highest predefined index, 0x100 &lt;&lt; 1 = 0x200. Each
        /// unknown group name takes the current value, and the value then shifts left, so the next
        /// one gets 0x400.
        /// </summary>
        private static uint NextFreeGroupIdx = MO72xxidx << 1;
        /// <summary>
        /// Created together with instancesIdx by the first AddNewDriveGroup call. The getter
        /// discards the DrivePoolExtra.Instance value and returns the field as it then stands,
        /// which can still be null.
        /// </summary>
        private static Dictionary2Way<string, DriveGroup> instances = null;
        private static Dictionary2Way<string, DriveGroup> Instances { get { if (instances == null) _ = DrivePoolExtra.Instance; return instances; } }


        /// <summary>
        /// Maps a group index back to its type name; GetDriveGroup(uint) chains it with Instances.
        /// </summary>
        private static Dictionary2Way<uint, string> instancesIdx = null;
        private static Dictionary2Way<uint, string> InstancesIdx { get { if (instancesIdx == null) _ = DrivePoolExtra.Instance; return instancesIdx; } }


        public uint DriveGroupIdx { get; private set; }
        public string Name { get; private set; }
        public string VendorName { get; private set; }
        public string Comment { get; private set; }
        public string DisplayName { get; private set; }
        /// <summary>
        /// These four flags are false until UpdateDriveGroups sets them from the drives belonging
        /// to this group.
        /// </summary>
        public bool HasInternalAxisModules { get; private set; }
        public bool HasExternalAxisModules { get; private set; }
        public bool HasInternalDriveModules { get; private set; }
        public bool HasExternalDriveModules { get; private set; }


        /// <summary>
        /// Per-supply tuples indexed by MainSupplyType, filled once in the constructor from the
        /// sheet's group parameters.
        /// </summary>
        private DriveTuple<MDDouble> allowedMinSupplyVoltage;
        public MDDouble GetAllowedMinSupplyVoltage(MainSupplyType t) { return allowedMinSupplyVoltage[t]; }
        private DriveTuple<MDDouble> allowedMaxSupplyVoltage;
        public MDDouble GetAllowedMaxSupplyVoltage(MainSupplyType t) { return allowedMaxSupplyVoltage[t]; }
        private MainSupplyType allowedMainsSupply;
        public MainSupplyType GetAllowedMainsSupply() { return allowedMainsSupply; }

        /// <summary>
        /// True only when t is among the allowed supplies and the voltage lies within the inclusive
        /// min–max range for t; for example, a range of 100–480 V accepts 400 and also accepts 480.
        /// </summary>
        public bool IsAllowedSupply(MainSupplyType t, double voltage) { return (allowedMainsSupply & t) != MainSupplyType.NONE && GetAllowedMinSupplyVoltage(t).ValueInSI <= voltage && GetAllowedMaxSupplyVoltage(t).ValueInSI >= voltage; }


        /// <summary>
        /// Unlike the supply ranges, these are assigned only in UpdateDriveGroups, so the threshold
        /// getters need that call to have run first.
        /// </summary>
        private DriveTuple<MDDouble> minimalChopperThreshold;
        public MDDouble GetMinThresholdVoltage(MainSupplyType t) { return minimalChopperThreshold[t]; }
        private DriveTuple<MDDouble> maximalChopperThreshold;
        public MDDouble GetMaxThresholdVoltage(MainSupplyType t) { return maximalChopperThreshold[t]; }


        /// <summary>
        /// Returns 50 V or 840 V when that value lies strictly inside the group's threshold range,
        /// checked in that order, and otherwise the midpoint. For example, a range of 600–850 V
        /// gives 840, and 600–700 gives 650. A group with no chopper keeps min at double.MaxValue
        /// and max at 0, so min becomes 0 and the result is 0 V.
        /// </summary>
        public MDDouble GetStandardThresholdVoltage(MainSupplyType t)
        {
            var min = GetMinThresholdVoltage(t);
            var max = GetMaxThresholdVoltage(t);
            if (min.ValueInSI < 50 && max.ValueInSI > 50) return new MDDouble(50, new VoltageUnit());
            if (min.ValueInSI < 840 && max.ValueInSI > 840) return new MDDouble(840, new VoltageUnit());
            if (min.ValueInSI > max.ValueInSI) min = max; //to prevent exception at incorrect groups...
            return (min + max) / 2;
        }

        /// <summary>
        /// Prefers three-phase AC, then single-phase AC, then DC, and throws when none of the three
        /// is allowed.
        /// </summary>
        public MainSupplyType StandardSupply
        {
            get
            {
                if (allowedMainsSupply.HasFlag(MainSupplyType.PHASE_3_AC)) return MainSupplyType.PHASE_3_AC;
                if (allowedMainsSupply.HasFlag(MainSupplyType.PHASE_1_AC)) return MainSupplyType.PHASE_1_AC;
                if (allowedMainsSupply.HasFlag(MainSupplyType.PHASE_1_DC)) return MainSupplyType.PHASE_1_DC;
                throw new NotImplementedException("Should not be possible. Missing MainSupply");
            }
        }

        /// <summary>
        /// Returns a preset voltage when IsAllowedSupply accepts it and the allowed maximum
        /// otherwise; for example, a three-phase range of 200–300 V rejects 400 and returns 300 V.
        /// </summary>
        public MDDouble GetStandardVoltage(MainSupplyType supply)
        {
            switch (supply)
            {
                case MainSupplyType.PHASE_3_AC: if (IsAllowedSupply(supply, 400)) return new MDDouble(400, new VoltageUnit()); return GetAllowedMaxSupplyVoltage(supply);
                case MainSupplyType.PHASE_1_AC: if (IsAllowedSupply(supply, 230)) return new MDDouble(230, new VoltageUnit()); return GetAllowedMaxSupplyVoltage(supply);
                case MainSupplyType.PHASE_1_DC: if (IsAllowedSupply(supply, 48)) return new MDDouble(48, new VoltageUnit()); return GetAllowedMaxSupplyVoltage(supply);
                default:
                    throw new NotImplementedException("Should not be possible. Missing MainSupply");
            }
        }

        /// <summary>
        /// The OR of the brake-resistance options of every drive in the group, set by
        /// UpdateDriveGroups.
        /// </summary>
        public BrakeResistanceOption PossibleBrakeResistanceConnection { get; private set; }


        /// <summary>
        /// Builds a new dictionary on each read. The constructor uses only its keys to ask
        /// DriveModuleModel for the group's min and max supply voltage.
        /// </summary>
        private static Dictionary<DriveDataNameType, DriveTuple<MDDouble>> MDDoubleParameters
        {
            get => new Dictionary<DriveDataNameType, DriveTuple<MDDouble>>()
            {
                { DriveDataNameType.GroupAllowedMinimalSupplyVoltage, new DriveTuple<MDDouble>(new MDDouble(0, new VoltageUnit())) },
                { DriveDataNameType.GroupAllowedMaximalSupplyVoltage, new DriveTuple<MDDouble>(new MDDouble(0, new VoltageUnit())) },
            };
        }

        private DriveGroupMotorTypeGroup rotaryMotorTypeGroup;
        /// <summary>
        /// Built on first read. It stays null if the motor pool is not loaded, because
        /// InitMotorDependentParameters then returns early.
        /// </summary>
        public DriveGroupMotorTypeGroup RotaryMotorTypeGroup { get { if (rotaryMotorTypeGroup == null) InitMotorDependentParameters(); return rotaryMotorTypeGroup; } }
        private DriveGroupMotorTypeGroup linearMotorTypeGroup;
        public DriveGroupMotorTypeGroup LinearMotorTypeGroup { get { if (linearMotorTypeGroup == null) InitMotorDependentParameters(); return linearMotorTypeGroup; } }

        public TreeSortedSet<string> ConnectableRotaryMotors { get => RotaryMotorTypeGroup.VendorSeriesSizeTree; }
        public TreeSortedSet<string> ConnectableLinearMotors { get => LinearMotorTypeGroup.VendorSeriesSizeTree; }
        /// <summary>
        /// Goes through RotaryMotorTypeGroup, which already runs the lazy initialization, and then
        /// reports whether the tree has at least one child.
        /// </summary>
        public bool CanConnectRotaryMotors { get { if (ConnectableRotaryMotors == null) InitMotorDependentParameters(); return ConnectableRotaryMotors.Children.Count > 0; } }
        public bool CanConnectLinearMotors { get { if (ConnectableLinearMotors == null) InitMotorDependentParameters(); return ConnectableLinearMotors.Children.Count > 0; } }

        /// <summary>
        /// Every motor that is not rotary is checked against the linear group.
        /// </summary>
        public bool CanConnectMotor(MotorAddDataModel motor)
        {
            if (motor.MovingStyle == MoveStyle.Rotary)
                return RotaryMotorTypeGroup.IsCompatibleMotorType(motor);
            return LinearMotorTypeGroup.IsCompatibleMotorType(motor);
        }

        /// <summary>
        /// Assigns both fields before the loop, so using the properties inside the loop does not
        /// re-enter this method. Manual-configuration motors are skipped. The standard motor types
        /// are accepted when the group has external axis modules, and PMSMDrive motors are accepted
        /// when the group has internal axis modules and the motor's integrated drive belongs to
        /// this same group index.
        /// </summary>
        private void InitMotorDependentParameters()
        {
            if (MotorAddendaPoolExtra.Instance == null) return;
            linearMotorTypeGroup = new DriveGroupMotorTypeGroup();
            rotaryMotorTypeGroup = new DriveGroupMotorTypeGroup();
            foreach (var p in MotorAddendaPoolExtra.Instance.ModelList)
            {
                if (p.MotorType == MotorTypeDefinition.ManuelConfig) continue;
                bool canBeUsed = false;
                if (HasExternalAxisModules)
                {
                    if (p.MotorType == MotorTypeDefinition.PMSMStandard ||
                        p.MotorType == MotorTypeDefinition.Standard ||
                        p.MotorType == MotorTypeDefinition.StandardPrivalix
                        ) canBeUsed = true;
                }
                if (HasInternalAxisModules && p.MotorType == MotorTypeDefinition.PMSMDrive)
                {
                    canBeUsed = canBeUsed || (p as RotaryPmsmDriveIncludedAddDataModel).IntegratedDriveModel.DriveGroupIdx == DriveGroupIdx;
                }
                if (canBeUsed)
                {
                    if (p.MovingStyle == MoveStyle.Rotary)
                    {
                        RotaryMotorTypeGroup.AddMotorDefinition(p);
                    }
                    else
                    { LinearMotorTypeGroup.AddMotorDefinition(p); }
                }
            }
        }

        /// <summary>
        /// Gives the display name followed by each supply range and the brake option, for example
        /// "Name DC: 24 V - 48 V 1p AC: - 3p AC: - BrakeRes: ...".
        /// </summary>
        public override string ToString()
        {
            StringBuilder strb = new StringBuilder(DisplayName);
            strb.Append(" DC: ").Append(DC_VoltageRange);
            strb.Append(" 1p AC: ").Append(AC1_VoltageRange);
            strb.Append(" 3p AC: ").Append(AC3_VoltageRange);
            strb.Append(" BrakeRes: ").Append(PossibleBrakeResistanceConnection);
            return strb.ToString();
        }

        /// <summary>
        /// Gives "min V - max V" in SI units when t shares a flag with the allowed supplies, and
        /// "-" otherwise.
        /// </summary>
        private string getVoltageRange(MainSupplyType t)
        {
            if ((GetAllowedMainsSupply() & t) > 0)
            {
                return GetAllowedMinSupplyVoltage(t).ValueInSI.ToString() + " V - " + GetAllowedMaxSupplyVoltage(t).ValueInSI.ToString() + " V";
            }
            else return "-";
        }

        public string DC_VoltageRange { get { return getVoltageRange(MainSupplyType.PHASE_1_DC); } }
        public string AC1_VoltageRange { get { return getVoltageRange(MainSupplyType.PHASE_1_AC); } }
        public string AC3_VoltageRange { get { return getVoltageRange(MainSupplyType.PHASE_3_AC); } }


        /// <summary>
        /// Copies the names from the sheet's group entry, assigns a predefined or newly allocated
        /// index, and then reads the supply ranges from the first parameter set whose
        /// DriveGroupType equals this name. int.Parse throws if the allowed-supply parameter is not
        /// an integer string.
        /// </summary>
        private DriveGroup(DrivesDataSheet ds, GroupType t)
        {
            Name = t.Type.Value;
            DisplayName = t.DisplayName.Value;
            Comment = t.Comment.Value;
            VendorName = ds.Vendor.DisplayName.Value;
            uint val;
            if (PredefinedGroupIdx.TryGetValue(Name, out val)) DriveGroupIdx = val;
            else
            {
                DriveGroupIdx = NextFreeGroupIdx;
                // Moves the free bit on, so two unknown names never share an index.
                NextFreeGroupIdx <<= 1;
            }

            //Parameter von Drive ableiten
            var list = MDDoubleParameters;
            var tmpParaDefs = ds.Parametersets.DriveGroupParameterset.Where(set => set.DriveGroupType == Name).Select(set => set.Parameter).FirstOrDefault();
            list = DriveModuleModel.GetMDDoubleParameters(list.Keys.ToList(), tmpParaDefs);
            allowedMainsSupply = (MainSupplyType)int.Parse(DriveModuleModel.GetStringParam(tmpParaDefs, DriveDataNameType.GroupAllowedSupply));
            allowedMaxSupplyVoltage = list[DriveDataNameType.GroupAllowedMaximalSupplyVoltage];
            allowedMinSupplyVoltage = list[DriveDataNameType.GroupAllowedMinimalSupplyVoltage];
        }



          /// <summary>
          /// Creates both registry dictionaries on the first call, even when the sheet has no
          /// groups, which makes IsInitialized true. A type name that is already registered is
          /// skipped, so the first sheet to name a group defines it. Returns only the names added
          /// by this call.
          /// </summary>
          public static List<string> AddNewDriveGroup(DrivesDataSheet ds)
        {
            var tmpLst = new List<string>();
            if (instances == null)
            {
                instances = new Dictionary2Way<string, DriveGroup>();
                instancesIdx = new Dictionary2Way<uint, string>();
            }
            //Not adding Virtual Device
            if (ds.DriveGroups == null)
            {
                return tmpLst;
            }
            foreach (var t in ds.DriveGroups)
            {
                DriveGroup tmp = null;
                if (!instances.TryGetValue(t.Type.Value, out tmp))
                {
                    var newGrp = new DriveGroup(ds, t);
                    instances.Add(t.Type.Value, newGrp);
                    instancesIdx.Add(newGrp.DriveGroupIdx, t.Type.Value);
                    tmpLst.Add(t.Type.Value);
                }
            }
            return tmpLst;
        }

        /// <summary>
        /// Each of these four methods returns a new list built from the registry. The three
        /// filtered ones read flags that only UpdateDriveGroups sets.
        /// </summary>
        public static IList<DriveGroup> GetAllDriveGroups()
        {
            return Instances.Values.ToList();
        }
        
        public static IList<DriveGroup> GetAllDriveGropusWithInternalAxisModules()
        {
            return Instances.Values.Where(g => g.HasInternalAxisModules).ToList();
        }
        public static IList<DriveGroup> GetAllDriveGropusWithExternalAxisModules()
        {
            return Instances.Values.Where(g => g.HasExternalAxisModules).ToList();
        }
        public static IList<DriveGroup> GetAllDriveGropusWithExternalDriveModules()
        {
            return Instances.Values.Where(g => g.HasExternalDriveModules).ToList();
        }

        /// <summary>
        /// Reads the field directly, so, unlike the Instances property, checking this never
        /// triggers a pool load.
        /// </summary>
        public static bool IsInitialized
        {
            get
            {
                return instances != null;
            }
        }

        /// <summary>
        /// A KeyNotFoundException thrown by the lookup is caught, so an unknown name gives null.
        /// </summary>
        public static DriveGroup GetDriveGroup(string name)
        {
            DriveGroup rtrn = null;
            try
            {
                rtrn = Instances[name];
            }
            catch (KeyNotFoundException) { }
            return rtrn;
        }

        /// <summary>
        /// Makes two lookups, index to name and then name to group; a miss in either one gives
        /// null.
        /// </summary>
        public static DriveGroup GetDriveGroup(uint idx)
        {
            DriveGroup rtrn = null;
            try
            {
                rtrn = Instances[InstancesIdx[idx]];
            }
            catch (KeyNotFoundException) { }
            return rtrn;
        }

        /// <summary>
        /// An unknown name gives 0, which matches no group bit.
        /// </summary>
        public static uint GetDriveGroupIdx(string name)
        {
            var tmp = DriveGroup.GetDriveGroup(name);
            if (tmp != null) return tmp.DriveGroupIdx;
            return 0x0;
        }

        /// <summary>
        /// ORs the index of each name into one mask; for example, names with indices 0x1 and 0x4
        /// give 0x5, and unknown names add nothing.
        /// </summary>
        public static uint GetDriveGroupIdx(IList<string> names)
        {
            uint rtrn = 0;
            foreach (var n in names) rtrn |= GetDriveGroupIdx(n);
            return rtrn;
        }

        /// <summary>
        /// Recomputes each group's derived state from the full drive list: module flags, the brake
        /// option and chopper threshold ranges. It also clears the cached motor groups so they are
        /// rebuilt with the new flags.
        /// </summary>
        public static void UpdateDriveGroups(IList<DriveModuleModel> drives)
        {
            //On any chance the drive configuration changes...
            // Runs while the drive pool loads, so the field is read, as AddNewDriveGroup does: the
            // property would load the pool again, without end when no sheet named a group.
            if (instances == null) return;
            foreach (var grp in instances.Values)
            {
                // Each of the three single supplies starts at double.MaxValue for the minimum and
                // 0 for the maximum, so the first chopper's values replace both.
                var chopperThrMins = new Dictionary<MainSupplyType, double>();
                var chopperThrMaxs = new Dictionary<MainSupplyType, double>();


                var validPowerSupply = MainSupplyType.PHASE_1_AC | MainSupplyType.PHASE_3_AC | MainSupplyType.PHASE_1_DC;
                foreach (MainSupplyType ms in Enum.GetValues(typeof(MainSupplyType)))
                {
                    // Keeps only the three single supply flags and leaves out NONE and the
                    // combined value.
                    if (!validPowerSupply.HasFlag(ms) || ms == MainSupplyType.NONE || ms == validPowerSupply) continue;
                    chopperThrMins.Add(ms, double.MaxValue);
                    chopperThrMaxs.Add(ms, 0);
                }

                //Reset
                grp.rotaryMotorTypeGroup = null;
                grp.linearMotorTypeGroup = null;
                grp.HasExternalAxisModules = false;
                grp.HasInternalAxisModules = false;
                grp.HasExternalDriveModules = false;
                grp.HasInternalDriveModules = false;
                var tmpBrakeRes = BrakeResistanceOption.NONE;

                //update
                foreach (var d in drives)
                {
                    // Drives outside this group's index are ignored; a drive that is neither
                    // external nor internal still adds its brake option and chopper values.
                    if (!d.IsInDriveGroup(grp.DriveGroupIdx)) continue;

                    if (d.DriveUsage == UsageEnum.External)
                    {
                        grp.HasExternalDriveModules = true;
                        grp.HasExternalAxisModules |= d.IsIntegratedAxisModule || d.isAxisModule;
                    }
                    else if (d.DriveUsage == UsageEnum.Internal)
                    {
                        grp.HasInternalDriveModules = true;
                        grp.HasInternalAxisModules |= d.IsIntegratedAxisModule || d.isAxisModule;
                    }
                    tmpBrakeRes |= d.PossibleBrakingResistanceOption;
                    if (d.isChopper)
                    {
                        foreach (MainSupplyType ms in Enum.GetValues(typeof(MainSupplyType)))
                        {
                            if (!validPowerSupply.HasFlag(ms) || ms == MainSupplyType.NONE || ms == validPowerSupply) continue;
                            // Takes the lowest minimum and the highest maximum over all choppers;
                            // for example, 3-phase ranges of 600–800 V and 650–850 V give 600–850
                            // V.
                            chopperThrMins[ms] = Math.Min(chopperThrMins[ms], d.ChopperModule.getMinThresholdVoltage(ms).ValueInSI);
                            chopperThrMaxs[ms] = Math.Max(chopperThrMaxs[ms], d.ChopperModule.getMaxThresholdVoltage(ms).ValueInSI);
                        }
                    }
                }
                // DriveTuple takes the values in the order DC, single-phase AC, three-phase AC.
                grp.minimalChopperThreshold = new DriveTuple<MDDouble>(new MDDouble(chopperThrMins[MainSupplyType.PHASE_1_DC], new VoltageUnit()), new MDDouble(chopperThrMins[MainSupplyType.PHASE_1_AC], new VoltageUnit()), new MDDouble(chopperThrMins[MainSupplyType.PHASE_3_AC], new VoltageUnit()));
                grp.maximalChopperThreshold = new DriveTuple<MDDouble>(new MDDouble(chopperThrMaxs[MainSupplyType.PHASE_1_DC], new VoltageUnit()), new MDDouble(chopperThrMaxs[MainSupplyType.PHASE_1_AC], new VoltageUnit()), new MDDouble(chopperThrMaxs[MainSupplyType.PHASE_3_AC], new VoltageUnit()));
                grp.PossibleBrakeResistanceConnection = tmpBrakeRes;
            }
        }

    }
}
