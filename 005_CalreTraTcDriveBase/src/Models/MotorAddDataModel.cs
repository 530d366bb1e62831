/*
 * Defines the cooling, hygienic design and brake enumerations used by motor addendum data, and the
 * abstract base model that all motor addendum models share. The static factory CreateMotorAddData
 * reads the motor type parameter first to pick a concrete subclass, then copies the common header
 * fields and walks every parameter to fill the shared properties. It then hands off to the
 * subclass's InitializeModel and keeps the model only if IsDataConsistent accepts it. Lookup
 * helpers return drawing ids, lengths and masses per feedback or configuration, and models order
 * by vendor, series, size and order code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Util;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Possible cooling types of a motor according
    /// to the xml data export
    /// </summary>
    public class MotorCoolingDefEnum : Enumeration
    {
        /// <summary>
        /// These values match the numeric codes that Enumeration.FromValue reads from the
        /// CoolingOption parameter.
        /// </summary>
        public const uint ConvectionCoolingValue = 0x00;
        public const uint FanCoolingValue = 0x01;
        public const uint WaterCoolingValue = 0x02;

        public MotorCoolingDefEnum()
        {
        }

        private MotorCoolingDefEnum(uint value, string dispname)
            : base(value, dispname)
        {
        }

        #region Instances

        /// <summary>
        /// The display names serve as translation keys; LinearPmsmAddData translates
        /// Cooling.DisplayName.
        /// </summary>
        public static readonly MotorCoolingDefEnum ConvectionCooling = new MotorCoolingDefEnum(ConvectionCoolingValue, "CoolingConvection");
        public static readonly MotorCoolingDefEnum FanCooling = new MotorCoolingDefEnum(FanCoolingValue, "CoolingFan");
        public static readonly MotorCoolingDefEnum WaterCooling = new MotorCoolingDefEnum(WaterCoolingValue, "CoolingWater");

        #endregion Instances
    }

    /// <summary>
    /// Possible Types regarding the hygenic design of the motor
    /// According to the data sheet
    /// </summary>
    public class HygienicDesignEnum : Enumeration
    {
        public const uint NoHygienicDesignValue = 0x00;
        public const uint HygienicDesignStainlessSteelValue = 0x01;
        public const uint HygienicDesignAnodisedAluValue = 0x02;
        /// <summary>
        /// 0x03 is the bitwise combination of the stainless steel (0x01) and anodised aluminium
        /// (0x02) values.
        /// </summary>
        public const uint HygienicDesignAllValue = 0x03;

        public HygienicDesignEnum()
        {
        }

        public HygienicDesignEnum(uint value, string dispname)
            : base(value, dispname)
        {
        }

        #region Instances

        public static readonly HygienicDesignEnum NoHygienicDesign = new HygienicDesignEnum(NoHygienicDesignValue, "HygienicDesignNone");
        public static readonly HygienicDesignEnum HygienicDesignStainlessSteel = new HygienicDesignEnum(HygienicDesignStainlessSteelValue, "HygienicDesignStainless");
        public static readonly HygienicDesignEnum HygienicDesignAnodisedAlu = new HygienicDesignEnum(HygienicDesignAnodisedAluValue, "HygienicDesignAnodised");
        public static readonly HygienicDesignEnum HygienicDesignAll = new HygienicDesignEnum(HygienicDesignAllValue, "HygienicDesign");
        #endregion Instances
    }

    /// <summary>
    /// possible types of a brake that could be included in a motor
    /// </summary>
    public class BrakeDefEnum : EnumerationFlagTranslation<BrakeDefEnum>
    {
        /// <summary>
        /// Values are single bits starting at 0x01, so they can be combined, for example 0x03 for
        /// both.
        /// </summary>
        public const uint NoBrakeValue = 0x01;
        public const uint HoldingBrakeValue = 0x02;

        public BrakeDefEnum()
        {
        }

        private BrakeDefEnum(uint value, string dispName, string cultKey)
            : base(value, dispName, cultKey)
        {
        }

        #region Instances

        public static readonly BrakeDefEnum NoBrake = new BrakeDefEnum(NoBrakeValue, "NoBrake", "NoBrake");
        public static readonly BrakeDefEnum HoldingBrake = new BrakeDefEnum(HoldingBrakeValue, "HoldingBrake", "HoldingBrake");

        #endregion Instances

        #region Overridden Base Members

        /// <summary>
        /// Creates instances for values that have no named instance, such as combined flags; these
        /// get no culture key.
        /// </summary>
        public override EnumerationBaseFlag CreateEnumerationFlag(uint value, string dispName)
        {
            return new BrakeDefEnum(value, dispName, null);
        }

        #endregion Overridden Base Members
    }

    /// <summary>
    /// Model for all Article kind Motors. Ironless-Servomotors, LinearMotor, StepperMotors
    /// are derived from this type
    /// </summary>
    public abstract class MotorAddDataModel : ArticleModel, IArticleModel, ICultureExpression,
        System.IComparable, System.IComparable<MotorAddDataModel>
    {
        #region Constructor

        /// <summary>
        /// Defaults apply when the export omits the matching parameters: released state and
        /// convection cooling.
        /// </summary>
        protected MotorAddDataModel()
            : base()
        {
            ReleaseState = ReleaseEnumType.release;
            Cooling = MotorCoolingDefEnum.ConvectionCooling;
        }

        internal static MotorAddDataModel CreateMotorAddData(MotorAddendumType data, string vendorName)
        {
            MotorAddDataModel motor = null;

            // Without a MotorType parameter the concrete class cannot be chosen, so null is
            // returned.
            MotorAddendumParameterType paraset = data.Parameter.Where(x => x.Name == MotorAddendumDataNameType.MotorType).FirstOrDefault();
            if (paraset == null)
            {
                return motor;
            }

            // The value is parsed as an integer and cast. Malformed text throws, and an integer
            // that matches none of the cases below falls to the default branch and yields null.
            MotorTypeDefinition type = (MotorTypeDefinition)int.Parse(paraset.Data.Value);

            switch (type)
            {
                case MotorTypeDefinition.RotaryPmsmMotor:
                    motor = new RotaryPmsmAddDataModel();
                    break;
                case MotorTypeDefinition.RotaryPmsmMotorWithDriveElectronics:
                    motor = new RotaryPmsmDriveIncludedAddDataModel();
                    break;
                case MotorTypeDefinition.LinearPmsm:
                    motor = new LinearPmsmAddDataModel();
                    break;
                case MotorTypeDefinition.RotaryStepper:
                    motor = new RotaryStepperAddDataModel();
                    break;
                case MotorTypeDefinition.LinearActuator:
                    motor = new LinearActuatorAddDataModel();
                    break;
                default:
                    return motor;
            }

            // Header fields from the addendum element are set before the parameters are walked.
            motor.MotorType = type;
            motor.Vendor = vendorName;
            motor.SeriesType = data.SeriesType;
            motor.SizeType = data.SizeType;
            // The release state from the data replaces the constructor default.
            motor.ReleaseState = IArticleUtil.getLocalReleaseDefinition(data.ReleaseDefinition);
            motor.DataBaseArticleDescription = IArticleUtil.GetArticleDescription(data.Name);

            // Each parameter is dispatched by name, and names without a case are ignored. Parse
            // calls throw on malformed values, which aborts creation of this motor.
            foreach (var item in data.Parameter)
            {
                switch (item.Name)
                {
                    case MotorAddendumDataNameType.MotorType:
                        // already processed
                        break;
                    case MotorAddendumDataNameType.BrakeOption:
                        // Parsed as a flag value, so the code may combine several brake bits.
                        motor.BrakeOptions = EnumerationFlag<BrakeDefEnum>.FromValue(uint.Parse(item.Data.Value));
                        break;
                    case MotorAddendumDataNameType.CoolingOption:
                        // Replaces the convection default set in the constructor.
                        motor.Cooling = Enumeration.FromValue<MotorCoolingDefEnum>(uint.Parse(item.Data.Value));
                        break;
                    case MotorAddendumDataNameType.HygienicDesign:
                        motor.hygienicDesign = Enumeration.FromValue<HygienicDesignEnum>(uint.Parse(item.Data.Value));
                        break;
                    case MotorAddendumDataNameType.StepFile:
                        motor.StepDefinition = new MotorStepUtil(item.DataTable);
                        break;
                    case MotorAddendumDataNameType.Documentation:
                        motor.Documentation = new DocumentationStorage(item.DataTable);
                        break;
                    case MotorAddendumDataNameType.ImageID:
                        motor.PictureID = item.Data.Value;
                        break;
                    case MotorAddendumDataNameType.MeasurementSheet:
                        // Only a two-row table is used: row 0 holds feedback type codes and row 1
                        // the drawing id at the same index. Any other shape is skipped.
                        if (item.DataTable != null && item.DataTable.Length == 2)
                        {
                            int[] feedbackType = item.DataTable[0].itemAsInt;
                            for (int i = 0; i < feedbackType.Length; i++)
                            {
                                FeedbackDict.FeedbackEnum fbk = FeedbackDict.FeedbackEnum.None;
                                // Code 0 maps to the set of feedbacks using two motor connectors
                                // and 1 to those using one; other codes map to None.
                                if (feedbackType[i] == 0)
                                {
                                    fbk = FeedbackDict.FeedbacksWithTwoMotorConnector;
                                }
                                else if (feedbackType[i] == 1)
                                {
                                    fbk = FeedbackDict.FeedbacksWithOneMotorConnector;
                                }
                                // Dictionary.Add throws on a repeated key, so two codes that
                                // resolve to the same feedback value abort creation.
                                motor.drawingIdDict.Add(fbk, item.DataTable[1].item[i]);
                            }
                        }
                        break;
                    case MotorAddendumDataNameType.FeatherKeyMeasurementSheet:
                        motor.MeasurementFeatherKeyID = item.Data.Value;
                        break;
                    case MotorAddendumDataNameType.Price:
                        // Price is parsed with the invariant culture, so the decimal separator is
                        // always a point, whatever the machine's culture.
                        motor.Price = double.Parse(item.Data.Value, CultureInfo.InvariantCulture);
                        break;
                    case MotorAddendumDataNameType.MotorLength:
                        // Row 0 holds configuration codes and row 1 the lengths at the same index.
                        // Lengths are stored with a distance unit, and a repeated configuration
                        // code throws.
                        int[] configLength = item.DataTable[0].itemAsInt;
                        double[] lengths = item.DataTable[1].itemAsDouble;
                        for (int i = 0; i < item.DataTable[0].item.Length; i++)
                        {
                            motor.MotorLength.Add((MotorAddDataConfigEnum)configLength[i], new MDDouble(lengths[i], new DistanceUnit()));
                        }
                        break;
                    // Uses the same two-row layout as MotorLength, stored with a mass unit.
                    case MotorAddendumDataNameType.MotorMass:
                        int[] configMass = item.DataTable[0].itemAsInt;
                        double[] masses = item.DataTable[1].itemAsDouble;
                        for (int i = 0; i < item.DataTable[0].item.Length; i++)
                        {
                            motor.MotorMass.Add((MotorAddDataConfigEnum)configMass[i], new MDDouble(masses[i], new MassUnit()));
                        }
                        break;
                    case MotorAddendumDataNameType.ElectricalMotorType:
                        // A fresh dictionary replaces any earlier one, so only the last
                        // ElectricalMotorModel parameter is kept.
                        motor.ElectricalMotorModel = new Dictionary<MotorAddDataConfigEnum, string>();
                        int[] configEDS = item.DataTable[0].itemAsInt;
                        string[] EDSs = item.DataTable[1].item;
                        for (int i = 0; i < item.DataTable[0].item.Length; i++)
                        {
                            motor.ElectricalMotorModel.Add((MotorAddDataConfigEnum)configEDS[i], EDSs[i]);
                        }
                        break;
                    case MotorAddendumDataNameType.PossibleFeedbacks:
                        motor.PossibleFeedbacks = (FeedbackDict.FeedbackEnum)int.Parse(item.Data.Value);
                        break;
                    case MotorAddendumDataNameType.Shaftoption:
                        // Shaft option and IP class parsing are delegated to the subclass
                        // overrides.
                        motor.SetParameterShaftOption(item);
                        break;
                    case MotorAddendumDataNameType.IPclass:
                        motor.SetParameterIPclass(item);
                        break;
                }
            }

            // Subclass initialization runs after all common parameters are read, so they are
            // already set when it runs.
            motor.InitializeModel(data);

            // A model that fails the subclass's consistency check is discarded and null is
            // returned, as for unknown types.
            return motor.IsDataConsistent() ? motor : null;
        }

        /// <summary>
        /// Check if this motor data base model can be added to the tree view
        /// or it has to be filtered out
        /// </summary>
        /// <param name="vendor">the allowed vender</param>
        /// <param name="series">the allowed series</param>
        /// <param name="size">the allowed size</param>
        /// <returns></returns>
        public virtual bool CheckVendor(List<string> vendor, List<string> series, List<string> size)
        {
            // A missing list rejects the model; otherwise vendor, series and size must all appear
            // in their lists. Example: if vendor and series are allowed but the size is not in the
            // size list, the result is false.
            if (vendor == null || series == null || size == null) return false;

            return vendor.Contains(Vendor)
                && series.Contains(SeriesType)
                && size.Contains(SizeType);
        }

        protected abstract void SetParameterShaftOption(MotorAddendumParameterType param);
        protected abstract void SetParameterIPclass(MotorAddendumParameterType param);
        protected abstract void InitializeModel(MotorAddendumType data);
        protected abstract bool IsDataConsistent();

        #endregion Constructor

        #region Overridden Base Members

        public override ArticleTypeEnum ArticleType
        {
            get
            {
                return ArticleTypeEnum.Motor;
            }
        }

        public override bool IsFromAppDataFolderImported
        {
            get
            {
                return false;
            }
        }

        public abstract override IArticle CreateArticle();

        #endregion Overridden Base Members

        #region Public Members

#pragma warning disable 1591

        // Description
        protected ICultureExpression DataBaseArticleDescription
        {
            // Set by the factory from the addendum name and readable by subclasses.
            get;
            private set;
        }

        /// <summary>
        /// Two-way map between motor types and their display keys, filled once by the static
        /// constructor so lookups work in both directions.
        /// </summary>
        public static readonly Dictionary2Way<MotorTypeDefinition, string> MotorTypeTranslation;

        static MotorAddDataModel()
        {
            Dictionary2Way<MotorTypeDefinition, string> dict = new Dictionary2Way<MotorTypeDefinition, string>();
            dict.Add(MotorTypeDefinition.RotaryPmsmMotor, "Servomotor");
            dict.Add(MotorTypeDefinition.RotaryPmsmMotorWithDriveElectronics, "DistributedServoDriveSystem");
            dict.Add(MotorTypeDefinition.LinearPmsm, "LinearMotor");
            dict.Add(MotorTypeDefinition.RotaryStepper, "StepperMotor");
            dict.Add(MotorTypeDefinition.LinearActuator, "ElectricCylinder");
            MotorTypeTranslation = dict;
        }

        public string SeriesType { get; private set; }

        public string SizeType { get; private set; }

        public string Vendor { get; private set; }

        public MotorTypeDefinition MotorType { get; private set; }

        public abstract MoveStyle MovingStyle
        {
            get;
        }

        public abstract SynchronAcMotorModel GetPmsmMotorDSModel(bool withBrake = false);

        //Brake options
        public BrakeDefEnum BrakeOptions { get; private set; }
        public bool BrakePossible
        {
            // Compares against NoBrake (0x01) using the flag base's ordering, so a HoldingBrake
            // value (0x02) counts as brake possible.
            get { return BrakeOptions > BrakeDefEnum.NoBrake; }
        }

        public MotorCoolingDefEnum Cooling { get; private set; }
        public bool IsForcedCooling
        {
            // Only fan cooling counts as forced; water cooling does not.
            get { return Cooling == MotorCoolingDefEnum.FanCooling; }
        }

        //Different Design
        HygienicDesignEnum hygienicDesign = HygienicDesignEnum.NoHygienicDesign;
        public HygienicDesignEnum HygienicDesign
        {
            get { return hygienicDesign; }
        }
        /// <summary>
        /// CADHyperlink with Brake
        /// </summary>
        public string CADHyperlinkWithBrake { get;private set; }
        /// <summary>
        /// CADHyperlink without Brake
        /// </summary>
        public string CADHyperlinkWithoutBrake { get; private set; }



        /// <summary>
        /// hold reference for 3D Data Export to STP or by exporting an assembly to STEP or by some excel tools
        /// </summary>
        private MotorStepUtil stepDefinition = new MotorStepUtil();
        /// <summary>
        /// Starts as an empty MotorStepUtil, so it is non-null even when the export has no StepFile
        /// parameter.
        /// </summary>
        public MotorStepUtil StepDefinition { get { return stepDefinition; } private set { stepDefinition = value; } }

        /// <summary>
        /// Maps feedback sets to measurement drawing ids, filled from the MeasurementSheet
        /// parameter.
        /// </summary>
        private Dictionary<FeedbackDict.FeedbackEnum, string> drawingIdDict = new Dictionary<FeedbackDict.FeedbackEnum, string>();

        /// <summary>
        /// Returns the first entry, in the dictionary's enumeration order, whose key shares at
        /// least one bit with fdbk. With no match it falls back to DrawingID.
        /// </summary>
        public string GetDrawingID(FeedbackDict.FeedbackEnum fdbk)
        {
            foreach (var item in drawingIdDict)
            {
                if ((item.Key & fdbk) != 0)
                {
                    return item.Value;
                }
            }
            return DrawingID;
        }
        public override string DrawingID
        {
            // The first stored drawing id, or an empty string when no measurement sheet was read.
            get { return drawingIdDict.Count > 0 ? drawingIdDict.FirstOrDefault().Value : ""; }
        }

        public string MeasurementFeatherKeyID { get; private set; }

        public double Price { get; private set; }

        // Dictionaries for different motor lengths / motor masses as a function of shaft options, fixing options and IP classes
        public MDDouble GetMotorLength(MotorAddDataConfigEnum x)
        {
            // TryGetValue leaves null when the configuration has no entry, so callers get null
            // rather than an exception.
            MDDouble outMDDouble = null;
            MotorLength.TryGetValue(x, out outMDDouble);
            return outMDDouble;
        }
        public MDDouble GetMotorMass(MotorAddDataConfigEnum x)
        {
            MDDouble outMDDouble = null;
            MotorMass.TryGetValue(x, out outMDDouble);
            return outMDDouble;
        }
        /// <summary>
        /// Filled by the MotorLength and MotorMass parameters, keyed by configuration.
        /// </summary>
        private Dictionary<MotorAddDataConfigEnum, MDDouble> MotorLength = new Dictionary<MotorAddDataConfigEnum, MDDouble>();
        private Dictionary<MotorAddDataConfigEnum, MDDouble> MotorMass = new Dictionary<MotorAddDataConfigEnum, MDDouble>();

        public FeedbackDict.FeedbackEnum PossibleFeedbacks { get; private set; }

        public IDictionary<MotorAddDataConfigEnum, string> ElectricalMotorModel { get; private set; }
        #endregion Public Members

        #region Implementation of IArticle

        public string DescriptionUnparsed
        {
            // Uses the UI culture; GetDescription takes an explicit culture instead.
            get { return GetDescriptionUnparsed(CultureHelperBase.UiCulture); }
        }

        public string Description
        {
            // Turns the LaTeX markup of the raw description into plain text.
            get { return LaTeXParser.parseDescriptionToSimpleString(DescriptionUnparsed); }
        }

        public override ICultureExpression ArticleDescription
        {
            // The model itself implements ICultureExpression, so it serves as its own localized
            // description.
            get { return this; }
        }

        public string GetDescription(CultureInfo cult)
        {
            return LaTeXParser.parseDescriptionToSimpleString(GetDescriptionUnparsed(cult));
        }

        public abstract string GetDescriptionUnparsed(System.Globalization.CultureInfo culture);

        #endregion Implementation of IArticle

        #region Implementation of IComparable

        public int CompareTo(MotorAddDataModel cmp)
        {
            // A null comparand sorts before this model. Otherwise vendor, series and size are
            // compared in that order, and the general order code decides ties. Example: equal
            // vendors with series "A" and "B" return a negative value without looking at size.
            if (cmp == null) return 1;

            int i = Vendor.CompareTo(cmp.Vendor);
            if (i != 0) return i;
            i = SeriesType.CompareTo(cmp.SeriesType);
            if (i != 0) return i;
            i = SizeType.CompareTo(cmp.SizeType);
            if (i != 0) return i;
            return GeneralOrderCode.CompareTo(cmp.GeneralOrderCode);
        }

        /// <summary>
        /// Generic version of <see cref="CompareTo(MotorAddDataModel)"/> for .net collections to be ordered
        /// according to the <see cref="System.IComparable"/>-Interface.
        /// </summary>
        /// <param name="obj">Another instance of the same type MotorAddDataModel</param>
        /// <returns>0 for equality and -1 or +1 for sorting order</returns>
        public int CompareTo(Object obj)
        {
            // Null is allowed and passed on, so it compares as 1; any other type that is not a
            // MotorAddDataModel throws ArgumentException.
            if (obj != null && !(obj is MotorAddDataModel))
            {
                throw new ArgumentException("Object must be of type MotorAddDataModel");
            }
            return CompareTo(obj as MotorAddDataModel);
        }

        #endregion Implementation of IComparable
    }
} // namespace CalreTra.TcDriveBase.Models
