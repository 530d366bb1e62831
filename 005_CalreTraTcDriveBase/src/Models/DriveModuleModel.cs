/*
 * Turns one drive type entry of a drives data sheet into an article model. createDriveModule
 * parses the function flags, copies identifiers, links, usage, DC link limits and braking options,
 * then builds a sub-model for each function kind and a cabinet power loss calculator, passing the
 * half-built model to each. The static helpers read string, curve and value-tuple parameters, and
 * where both a drive type and a parameter set can hold a value, the drive type's non-empty value
 * wins. The finished model checks mains voltages and motor choke needs, tests drive group
 * membership through a bit mask, and sorts by vendor, drive group display name and order code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveBase.Util;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Unit;
using Math = System.Math;

namespace CalreTra.TcDriveBase.Models
{
    public class DriveModuleModel : ArticleModel, IArticleModel, IComparable, IComparable<DriveModuleModel>
    {
        /// <summary>
        /// Instances come only from createDriveModule; the function flags are fixed here, and every
        /// is* property below derives from them.
        /// </summary>
        private DriveModuleModel(DriveFunctionType type)
        {
            this.type = type;
            this.ReleaseState = ReleaseEnumType.noRelease;
            this.PossibleBrakingResistanceOption = BrakeResistanceOption.NONE;
        }

        internal static DriveModuleModel createDriveModule(DriveType t, string vendorName, DrivesDataSheet ds)
        {
            // The ModuleTypes value is parsed as an unsigned integer; if the entry is absent,
            // FirstOrDefault yields null and uint.Parse throws, so every drive type needs it.
            var converter = EnumerationFlag<DriveFunctionType>.FromValue(
                uint.Parse(
                    t.Parameter.Where(type => type.Name == DriveDataNameType.ModuleTypes).Select(type => type.Data.Value).FirstOrDefault()));

            // create drive model
            var m = new DriveModuleModel(converter);

            m.Vendor = vendorName;
            m.DriveGroupNameTmp = t.GroupType;

            //additional drive group names
            var p = t.Parameter.Where(data => data.Name == DriveDataNameType.AdditionalDriveGroups).FirstOrDefault();
            if (p != null && p.DataTable != null)
            {
                m.AdditionalDriveGroupNamesTmp = new List<string>();
                // Only the first table row is read, and the list stays null, not empty, when the
                // parameter or its table is absent.
                foreach (string driveGroupName in p.DataTable[0].item)
                {
                    m.AdditionalDriveGroupNamesTmp.Add(driveGroupName);
                }
            }
            else
                m.AdditionalDriveGroupNamesTmp = null;


            //Documentation
            p = t.Parameter.Where(data => data.Name == DriveDataNameType.Documentation).FirstOrDefault();
            if (p != null && p.DataTable != null)
            {
                m.Documentation = new DocumentationStorage(p.DataTable);
            }
            else
                m.Documentation = new DocumentationStorage();


            // Picture-IDs
            p = t.Parameter.Where(data => data.Name == DriveDataNameType.ImageID).FirstOrDefault();
            // The table must have exactly two rows of equal length, row 0 holding keys and row 1
            // the IDs; otherwise both picture IDs stay unset. A repeated key overwrites the
            // earlier ID, and keys other than "Iso" and "Front" are ignored.
            if (p != null && p.DataTable != null && p.DataTable.Length == 2 && p.DataTable[0].item.Length == p.DataTable[1].item.Length)
            {
                string[] keys = p.DataTable[0].item;
                string[] values = p.DataTable[1].item;
                for (int i = 0; i < keys.Length; ++i)
                {
                    if (keys[i] == "Iso")
                        m.PictureID = values[i];
                    if (keys[i] == "Front")
                        m.FrontalPictureID = values[i];
                }
            }

            // GetStringParam returns an empty string for an absent entry, so these links become
            // empty rather than null.
            m.DrawingID = GetStringParam(t, DriveDataNameType.MeasurementSheet);
            m.DimensionSheetLink = GetStringParam(t, DriveDataNameType.Dimensions);
            m.EplanLink = GetStringParam(t, DriveDataNameType.EPLANmacro);
            m.StepModelLink = GetStringParam(t, DriveDataNameType.CADdrawing);
            m.StepModelID = GetStringParam(t, DriveDataNameType.StepFileId);

            m.GeneralOrderCode = t.OrderCode;
            m.ReleaseState = IArticleUtil.getLocalReleaseDefinition(t.ReleaseDefinition);
            m.ArticleDescription = IArticleUtil.GetArticleDescription(t.Name);


            #region DriveUsage
            int usage = 0;
            string usageString = GetStringParam(t, DriveDataNameType.Usage);
            // A missing or non-numeric usage value, for example "abc", falls back to Internal.
            if (!string.IsNullOrEmpty(usageString) && int.TryParse(usageString, out usage))
                m.DriveUsage = UsageEnum.CreateUsageEnum((ArticleUsageEnumType)usage);
            else
                m.DriveUsage = UsageEnum.Internal;
            #endregion

            #region AllowedMaxNomDcLink AllowedMinNomDcLink
            // Only the PHASE_3_AC slot of each tuple is kept, and when the parameter is absent the
            // property stays null.
            var mddoubleVals = DriveModuleModel.GetMDDoubleParam(t, DriveDataNameType.MaximalNominalDCLinkVoltage);
            if (mddoubleVals != null)
                m.AllowedMaxNomDcLink = mddoubleVals[MainSupplyType.PHASE_3_AC];

            mddoubleVals = DriveModuleModel.GetMDDoubleParam(t, DriveDataNameType.MinimalNominalDCLinkVoltage);
            if (mddoubleVals != null)
                m.AllowedMinNomDcLink = mddoubleVals[MainSupplyType.PHASE_3_AC];
            #endregion

            var pBRVal = GetStringParam(t, DriveDataNameType.ChopperPossibleResistanceOption);
            if (!string.IsNullOrEmpty(pBRVal))
                m.PossibleBrakingResistanceOption = (BrakeResistanceOption)(int)uint.Parse(pBRVal);

            // Every sub-model is built whatever the function flags are. Each receives m, and the
            // infeed constructor reads m.isPowerSupply to decide whether to load real data, which
            // works because the flags are already set by the constructor.
            m.InfeedModule = new DriveInfeedModuleModel(m, t, ds);
            m.CapacitanceModule = new DriveCapacitanceModuleModel(m, t, ds);
            // One axis model type serves both the axis and the integrated-axis function, told
            // apart by the flag passed in.
            m.AxisModule = new DriveAxisModuleModel(m, t, ds, DriveFunctionType.AXIS_FUNCTION);
            m.ChopperModule = new DriveChopperModuleModel(m, t, ds);
            m.ResistanceModule = new DriveResistanceModuleModel(m, t, ds);
            m.RegeneratorModule = new DriveRegeneratorModuleModel(m, t, ds);
            m.CouplingModule = new DriveCouplingModuleModel(m, t, ds);
            m.IntegratedAxisModule = new DriveAxisModuleModel(m, t, ds, DriveFunctionType.INTEGRATED_AXIS_FUNCTION);

            m.CabinetPowerLossCalculator = CabinetPowerLoss.CraetePowerLoss(m, t, ds);

            return m;
        }

        /// <summary>
        /// Only sub-models whose function flag is set are asked to check themselves, and because
        /// &amp;&amp; short-circuits, once one check fails the later IsDataConsistent calls are
        /// skipped.
        /// </summary>
        private bool IsDataConsistent()
        {
            bool isConsistent = true;

            if (this.isPowerSupply)
                isConsistent = isConsistent && this.InfeedModule.IsDataConsistent(this.GeneralOrderCode);

            if (this.isCapacitance)
                isConsistent = isConsistent && this.CapacitanceModule.IsDataConsistent(this.GeneralOrderCode);

            if (this.isAxisModule)
                isConsistent = isConsistent && this.AxisModule.IsDataConsistent(this.GeneralOrderCode);

            if (this.isChopper)
                isConsistent = isConsistent && this.ChopperModule.IsDataConsistent(this.GeneralOrderCode);

            if (this.isBrakingModule)
                isConsistent = isConsistent && this.ResistanceModule.IsDataConsistent(this.GeneralOrderCode);
            if (this.isRegenerator)
                isConsistent = isConsistent && this.RegeneratorModule.IsDataConsistent(GeneralOrderCode);
            if (this.isCouplingModule)
                isConsistent = isConsistent && this.CouplingModule.IsDataConsistent(GeneralOrderCode);
            if (this.IsIntegratedAxisModule)
                isConsistent = isConsistent && this.IntegratedAxisModule.IsDataConsistent(GeneralOrderCode);


	        return isConsistent;
        }

        #region static methods
        /// <summary>
        /// Some traces: set "400" with type "" gives "400"; set "400" with type "480" gives "480";
        /// both empty give "". The drive type's non-empty value always wins, and the set is only a
        /// fallback.
        /// </summary>
        internal static string GetStringParam(DriveType t, DriveParameterType[] paramSet, DriveDataNameType dataname)
        {
            string dt = GetStringParam(paramSet, dataname);
            string ds = GetStringParam(t, dataname);
            if (dt == null || dt == "")
                return ds;
            if (ds != null && ds != "")
                return ds;
            return dt;
        }
        internal static string GetStringParam(DriveType t, DriveDataNameType dataname)
        {
            return GetStringParam(t.Parameter, dataname);
        }

        // read from array
        internal static string GetStringParam(DriveParameterType[] param, DriveDataNameType dataname)
        {
            // A null array, an absent entry and an entry without scalar Data all give an empty
            // string, never null.
            if (param == null)
                return "";
            DriveParameterType p = param.Where(type => type.Name == dataname).FirstOrDefault();
            if (p != null && p.Data != null)
                return p.Data.Value;
            else
                return "";
        }


        // get array as CharacteristicCurve
        internal static CharacteristicCurve GetParameterArrayData(DriveType t, DriveParameterType[] paramSet, DriveDataNameType param)
        {
            // The drive type is checked first, and the set is read only when the type has no
            // usable curve.
            var d = GetParameterArrayData(t, param);
            if (d == null)
            {
                d = GetParameterArrayData(paramSet, param);
            }
            return d;
        }

        // get array as CharacteristicCurve
        internal static CharacteristicCurve GetParameterArrayData(DriveType type, DriveDataNameType param)
        {
            DriveParameterType p = type.Parameter.Where(data => data.Name == param).FirstOrDefault();
            if (p == null || p.DataTable == null)
                return null;
            // A curve needs at least two table rows with items, and the first two rows are
            // converted to doubles and passed in that order.
            if (p.DataTable.Length < 2 || p.DataTable[0].item == null || p.DataTable[1].item == null)
                return null;

            return new CharacteristicCurve(
                p.DataTable[0].itemAsDouble,
                p.DataTable[1].itemAsDouble
                );
        }
        internal static CharacteristicCurve GetParameterArrayData(DriveParameterType[] paramSet, DriveDataNameType param)
        {
            DriveParameterType p = paramSet.Where(data => data.Name == param).FirstOrDefault();
            if (p == null || p.DataTable == null)
                return null;
            if (p.DataTable.Length < 2 || p.DataTable[0].item == null || p.DataTable[1].item == null)
                return null;

            return new CharacteristicCurve(
                p.DataTable[0].itemAsDouble,
                p.DataTable[1].itemAsDouble
                );
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated name, so paramNames must be distinct, and names with
        /// no data map to null values.
        /// </summary>
        internal static Dictionary<DriveDataNameType, DriveTuple<MDDouble>> GetMDDoubleParameters(IList<DriveDataNameType> paramNames, DriveParameterType[] paramSet = null)
        {
            Dictionary<DriveDataNameType, DriveTuple<MDDouble>> d = new Dictionary<DriveDataNameType, DriveTuple<MDDouble>>();

            foreach (var paramName in paramNames)
            {
                d.Add(paramName, GetMDDoubleParam(paramSet, paramName));
            }

            return d;
        }

        internal static Dictionary<DriveDataNameType, DriveTuple<MDDouble>> GetMDDoubleParameters(IList<DriveDataNameType> paramNames, DriveType t, DriveParameterType[] paramSet = null)
        {
            Dictionary<DriveDataNameType, DriveTuple<MDDouble>> d = new Dictionary<DriveDataNameType, DriveTuple<MDDouble>>();

            foreach (var paramName in paramNames)
            {
                d.Add(paramName, GetMDDoubleParam(t, paramSet, paramName));
            }

            return d;
        }

        /// <summary>
        /// This uses the same precedence as the string variant: a tuple from the drive type
        /// replaces one from the set, and the set is used only when the type has none.
        /// </summary>
        internal static DriveTuple<MDDouble> GetMDDoubleParam(DriveType t, DriveParameterType[] paramSet, DriveDataNameType dataname)
        {
            var dt = GetMDDoubleParam(paramSet, dataname);
            var md = GetMDDoubleParam(t, dataname);
            if (dt == null)
                return md;
            if (md != null)
                return md;
            return dt;
        }
        internal static DriveTuple<MDDouble> GetMDDoubleParam(DriveType t, DriveDataNameType dataname)
        {
            return GetMDDoubleParam(t.Parameter, dataname);
        }
        internal static DriveTuple<MDDouble> GetMDDoubleParam(DriveParameterType[] param, DriveDataNameType dataname)
        {
            // This returns null for a null array or an absent entry, where GetStringParam returns
            // an empty string.
            if (param == null)
                return null;
            DriveParameterType p = param.Where(type => type.Name == dataname).FirstOrDefault();
            if (p != null)
            {
                if (p.Data != null)
                {
                    // A scalar fills all three tuple slots with the same MDDouble, so a lookup by
                    // any supply type returns it.
                    MDDouble val = UnitUtil.CreateMDDouble(p.Data);
                    return new DriveTuple<MDDouble>(val, val, val);
                }
                else
                {
                    // Without scalar Data the first table row is used: its SI numerator and
                    // denominator give the unit, and its first three values fill the three slots.
                    // For example, [400, 230, 24] in volts gives 400 V, 230 V and 24 V. The row
                    // must hold at least three values.
                    Unit u = UnitUtil.GetUnitFromNumDenom(p.DataTable[0].unitSiNumerator, p.DataTable[0].unitSiDenominator);
                    var v = p.DataTable[0].itemAsDouble;
                    return new DriveTuple<MDDouble>(new MDDouble(v[0], u), new MDDouble(v[1], u), new MDDouble(v[2], u));
                }
            }
            else
                return null;
        }

        public override ArticleTypeEnum ArticleType { get { return ArticleTypeEnum.Drive; } }

        #endregion

        public override bool IsFromAppDataFolderImported { get { return false; } }
        public override IArticle CreateArticle()
        {
            return new DriveModule(this);
        }

        public string Vendor { get; set; }


        public string FrontalPictureID { get; private set; }
        public string EplanLink { get; set; }
        public string DimensionSheetLink { get; set; }

        public UsageEnum DriveUsage { get; private set; }

        internal string DriveGroupNameTmp { get; set; }
        internal List<string> AdditionalDriveGroupNamesTmp { get; set; }

        public uint DriveGroupIdx { get; internal set; }

        public bool IsInDriveGroup(uint idx)
        {
            // DriveGroupIdx is a bit mask: with 0b0110, an idx of 0b0100 gives true and 0b0001
            // gives false. A multi-bit idx asks whether the module belongs to any of those groups.
            return ((this.DriveGroupIdx & idx) != 0);
        }

        public IList<string> GetDriveGroupNames()
        {
            var names = new List<string>();
            // Collects the name of every drive group whose index shares a bit with this module's
            // mask.
            foreach (var dg in DriveGroup.GetAllDriveGroups())
            {
                if (IsInDriveGroup(dg.DriveGroupIdx))
                    names.Add(dg.Name);
            }
            return names;
        }

        public MDDouble AllowedMinNomDcLink { get; set; }
        public MDDouble AllowedMaxNomDcLink { get; set; }


        public bool CheckUmain(MDDouble umain, MainSupplyType supplyType)
        {
            // For single- and three-phase AC the mains value is multiplied by √2 before the DC
            // link comparison, so 400 V becomes about 565.7 V; other supply types are compared as
            // given.
            double uval = umain.ValueInSI;
            if(supplyType == MainSupplyType.PHASE_1_AC || supplyType == MainSupplyType.PHASE_3_AC)
            {
                uval = uval * Math.Sqrt(2);
            }
            // Both bounds are inclusive, and both properties must have been filled from the sheet,
            // because they are dereferenced here.
            bool dcl_consistent = uval >= this.AllowedMinNomDcLink.ValueInSI && uval <= this.AllowedMaxNomDcLink.ValueInSI;

            if(this.isPowerSupply && dcl_consistent)
            {
                // The infeed check runs only after the DC link check passes, and it receives the
                // original umain, not the multiplied value.
                dcl_consistent = this.InfeedModule.IsAllowedSupply(umain, supplyType);
            }
            return dcl_consistent;
        }

       
        public bool needsMotorChoke(double cableLength)
        {
            if (isAxisModule)
            {
                // Only the three-phase AC limit is consulted, and a limit of zero or less never
                // requires a choke. cableLength is compared with an SI value: with a limit of 50
                // and a length of 60 a choke is needed.
                var cableMax = AxisModule.getMotorChokeCableLength(MainSupplyType.PHASE_3_AC).ValueInSI;
                return cableMax > 0 && cableLength > cableMax;
            }
            return false;
        }

        public BrakeResistanceOption PossibleBrakingResistanceOption { get; private set; }

        public CabinetPowerLoss CabinetPowerLossCalculator { get; private set; }

        private DriveDeviceType deviceType;
        private bool deviceTypeSet;
        /// <summary>
        /// Write-once: the first assignment is stored, and every later one is silently ignored,
        /// even if it carries a different value.
        /// </summary>
        public DriveDeviceType DeviceType { get { return deviceType; } set { if (!deviceTypeSet) { deviceType = value; deviceTypeSet = true; } } }


        private readonly DriveFunctionType type;
        public DriveFunctionType Type { get { return type; } }

        /// <summary>
        /// Several of these flags can be true at once, since each tests one bit of the same value.
        /// </summary>
        public bool isPowerSupply { get { return this.type.HasFlag(DriveFunctionType.POWER_SUPPLY_FUNCTION); } }
        public DriveInfeedModuleModel InfeedModule { get; private set; }

        public bool isCapacitance { get { return this.type.HasFlag(DriveFunctionType.CAPACITANCE_FUNCTION); } }
        public DriveCapacitanceModuleModel CapacitanceModule { get; private set; }

        public bool isAxisModule { get { return this.type.HasFlag(DriveFunctionType.AXIS_FUNCTION); } }
        public DriveAxisModuleModel AxisModule { get; private set; }

        public bool isChopper { get { return this.type.HasFlag(DriveFunctionType.CHOPPER_FUNCTION); } }
        public DriveChopperModuleModel ChopperModule { get; private set; }

        public bool isBrakingModule { get { return this.type.HasFlag(DriveFunctionType.BRAKING_FUNCTION); } }
        public DriveResistanceModuleModel ResistanceModule { get; private set; }

        public bool isRegenerator { get { return this.type.HasFlag(DriveFunctionType.REGENERATOR_FUNCTION); } }
        public DriveRegeneratorModuleModel RegeneratorModule { get; private set; }
        public bool isCouplingModule { get { return this.type.HasFlag(DriveFunctionType.COUPLING_FUNCTION); } }
        public DriveCouplingModuleModel CouplingModule { get; private set; }

        public bool IsIntegratedAxisModule { get { return this.type.HasFlag(DriveFunctionType.INTEGRATED_AXIS_FUNCTION); } }
        public DriveAxisModuleModel IntegratedAxisModule { get; private set; }

        public int CompareTo(DriveModuleModel cmp)
        {
            // A null comparand sorts before this instance.
            if (cmp == null)
                return 1;
            int erg = this.Vendor.CompareTo(cmp.Vendor);
            if (erg != 0)
                return erg;

            // Drive group display names decide only when both modules have a non-zero group index;
            // otherwise the order falls through to the general order code.
            if (this.DriveGroupIdx != 0 && cmp.DriveGroupIdx != 0)
            {
                DriveGroup thisDg = DriveGroup.GetDriveGroup(this.DriveGroupIdx);
                DriveGroup cmpDg = DriveGroup.GetDriveGroup(cmp.DriveGroupIdx);
                erg = thisDg.DisplayName.CompareTo(cmpDg.DisplayName);
                if (erg != 0)
                    return erg;
            }

            return GeneralOrderCode.CompareTo(cmp.GeneralOrderCode);
        }

        public int CompareTo(object obj)
        {
            // A null argument passes through and yields 1, while a non-null object of any other
            // type throws.
            if (obj != null && !(obj is DriveModuleModel))
                throw new ArgumentException("Object must be of type DriveModuleModel");
            return CompareTo(obj as DriveModuleModel);
        }
    }
}
