/*
 * Builds brake-resistor article models from data-sheet parameter arrays and answers sizing
 * questions about them. Both factory methods create an empty instance and fill it through
 * SetParameter, which maps each named parameter to a property. When an overload curve is present,
 * SetParameter also builds a BrakeResistanceFosterModel from it. The factories then return null if
 * the consistency check is requested and fails. getPeakPower combines nominal power, the overload
 * curve and the DC-link voltage limit. isCompatibleDrive tests a drive order code against a stored
 * pattern, and the CompareTo pair orders models by nominal power, then by order code.
 */
using System;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.LinAlg;
using System.Text.RegularExpressions;
using CalreTra.TcDriveBase.Util;

namespace CalreTra.TcDriveBase.Models
{
    public class BrakeResistanceModel: ArticleModel, IArticleModel, IComparable, IComparable<BrakeResistanceModel>
    {
        /// <summary>
        /// Used as a regular-expression pattern by isCompatibleDrive; while it is empty, no drive
        /// is compatible, and a model with External usage fails IsDataConsistent.
        /// </summary>
        private string compatibleDrive = "";

        /// <summary>
        /// ReleaseState starts as release; createBrakeResistanceModel overwrites it, while
        /// CreateBrakeResistanceModelFromParameters keeps it.
        /// </summary>
        private BrakeResistanceModel()
            : base()
        { ReleaseState = ReleaseEnumType.release; }
        /// <summary>
        /// Callers must handle null: with checkDataConsistent set, a missing required value or a
        /// poor thermal-model fit rejects the model.
        /// </summary>
        public static BrakeResistanceModel createBrakeResistanceModel(BrakeResistanceType type, bool checkDataConsistent = true)
        {
            BrakeResistanceModel model = new BrakeResistanceModel();
            
            model.GeneralOrderCode = type.OrderCode;
            model.ReleaseState = IArticleUtil.getLocalReleaseDefinition(type.ReleaseDefinition);
            model.ArticleDescription = IArticleUtil.GetArticleDescription(type.Name);

            // Parameters absent from the array leave their properties null.
            SetParameter(ref model, type.Parameter);

            if(checkDataConsistent && !model.IsDataConsistent()) { return null; }
            return model;
        }

        public static BrakeResistanceModel CreateBrakeResistanceModelFromParameters(BrakeResistanceParameterType[] paras, bool checkDataConsistent)
        {
            BrakeResistanceModel model = null;
            // A null or empty array gives null before any model is built, whatever
            // checkDataConsistent says.
            if(paras == null || paras.Length == 0)  { return null; }
            model = new BrakeResistanceModel();
            SetParameter(ref model, paras);
            if(checkDataConsistent && !model.IsDataConsistent()) { return null; }
            return model;
        }

        /// <summary>
        /// The model reference is never reassigned. Entries whose Name repeats overwrite earlier
        /// ones, and names without a case are ignored.
        /// </summary>
        private static void SetParameter(ref BrakeResistanceModel model, BrakeResistanceParameterType[] paras)
        {
            if(model == null || paras == null || paras.Length == 0) { return; }
            foreach(BrakeResistanceParameterType curr in paras)
            {
                switch(curr.Name)
                {
                    case BrakeResistanceDataNameType.ImageID:
                        model.PictureID = curr.Data.Value; break;
                    case BrakeResistanceDataNameType.DrawingID:
                        model.DrawingID = curr.Data.Value; break;
                    case BrakeResistanceDataNameType.StepFile:
                        model.StepModelLink = curr.Data.Value; break;
                    case BrakeResistanceDataNameType.StepFileId:
                        model.StepModelID = curr.Data.Value; break;
                    case BrakeResistanceDataNameType.IPclass:
                        // int.Parse throws on non-integer text, and the cast accepts any integer,
                        // even one with no named enum member.
                        int ipclass = int.Parse(curr.Data.Value);
                        model.IPClass = (IPClassEnumType)ipclass;
                        break;
                    case BrakeResistanceDataNameType.Usage:
                        int usage = int.Parse(curr.Data.Value);
                        model.BrakeResistanceUsage = UsageEnum.CreateUsageEnum((ArticleUsageEnumType)usage);
                        break;
                    case BrakeResistanceDataNameType.CompatibleDrive:
                        model.compatibleDrive = curr.Data.Value;
                        break;
                    case BrakeResistanceDataNameType.Resistance:
                        model.Resistance = UnitUtil.CreateMDDouble(curr.Data); break;
                    case BrakeResistanceDataNameType.MaxDCLinkVoltage:
                        model.MaxDCLinkVoltage = UnitUtil.CreateMDDouble(curr.Data); break;
                    case BrakeResistanceDataNameType.NominalPower:
                        model.NominalPower = UnitUtil.CreateMDDouble(curr.Data); break;
                    case BrakeResistanceDataNameType.Weight:
                        model.Mass = UnitUtil.CreateMDDouble(curr.Data);
                        break;
                    case BrakeResistanceDataNameType.OverloadFactor:
                        // continue moves on to the next parameter; OverloadFactors then stays
                        // null, which makes the model inconsistent.
                        if(curr.DataTable == null) { continue; }
                        // Table row 0 gives the curve's x values, which getPeakPower feeds with
                        // the duty cycle, and row 1 gives the overload factors.
                        model.OverloadFactors = new CharacteristicCurve((Vector)curr.DataTable[0].itemAsDouble, (Vector)curr.DataTable[1].itemAsDouble);
                        break;
                    case BrakeResistanceDataNameType.OverloadBaseTime:
                        model.OverloadBaseTime = UnitUtil.CreateMDDouble(curr.Data);
                        break;
                    case BrakeResistanceDataNameType.CableLength:
                        model.CableLength = UnitUtil.CreateMDDouble(curr.Data);
                        break;
                    case BrakeResistanceDataNameType.Documentation:
                        model.Documentation = new DocumentationStorage(curr.DataTable);
                        break;
                }
            }
            // Runs after the loop, so OverloadBaseTime is known whatever the parameter order.
            if(model.OverloadFactors != null)
            {
                //If no base time is explicitly specified take 120 seconds
                double peakPower_BaseTime = 120;
                // A base time of zero or less counts as unspecified, so the 120 s default stays.
                if(model.OverloadBaseTime != null && model.OverloadBaseTime.ValueInSI > double.Epsilon)
                {
                    peakPower_BaseTime = model.OverloadBaseTime.ValueInSI;
                }
                model.FosterModel = BrakeResistanceFosterModel.CreateFosterModel(model.OverloadFactors, peakPower_BaseTime);
            }
        }

        public override ArticleTypeEnum ArticleType { get { return ArticleTypeEnum.BrakeResistance; } }
        public override bool IsFromAppDataFolderImported { get { return false; } }

        public override IArticle CreateArticle()
        {
            return new BrakeResistance(this);
        }

        public MDDouble Resistance { get; private set; }
        public MDDouble NominalPower { get; private set; }
        /// <summary>
        /// Example: 100 W nominal with an overload factor of 2.0 at this duty cycle gives 200 W; at
        /// 600 V across 100 Ω the voltage limit is 3600 W, so 200 W is returned. A dcLinkVoltage of
        /// zero or less skips the voltage limit.
        /// </summary>
        public MDDouble getPeakPower(double dutyCycle, double dcLinkVoltage)
        {
            MDDouble hardwarePower = NominalPower * (OverloadFactors == null ? 1 : OverloadFactors.Evaluate(dutyCycle));

            //the power is also limited by the DC link voltage => power <= U_DClink^2 / R
            double dcLinkPower = Resistance.ValueInSI == 0 ? 0 : ((dcLinkVoltage * dcLinkVoltage) / Resistance.ValueInSI);
            // With zero resistance, dcLinkPower is 0, so any positive voltage yields 0 W.
            if(dcLinkVoltage > 0) { return new MDDouble(Math.Min(hardwarePower.ValueInSI, dcLinkPower), new PowerUnit()); }
            else { return new MDDouble(hardwarePower.ValueInSI, new PowerUnit()); }
        }
        public CharacteristicCurve OverloadFactors { get; private set; }
        public MDDouble OverloadBaseTime { get; private set; }
        public BrakeResistanceFosterModel FosterModel { get; private set; }
        public MDDouble MaxDCLinkVoltage { get; private set; }
        public MDDouble CableLength { get; private set; }
        
        /// <summary>
        /// A null cable length and a length of zero or less both mean no cable.
        /// </summary>
        public bool HasCable
        {
            get 
            {
                return (CableLength!=null) && (CableLength.ValueInSI > 0); 
            }
        }

        public MDDouble Mass { get; private set; }
        public IPClassEnumType IPClass { get; private set; }
        public UsageEnum BrakeResistanceUsage { get; private set; }


        /// <summary>
        /// Required are resistance, nominal power, overload curve and maximum DC-link voltage, a
        /// pattern for External usage, and a Foster model whose QuadraticError is below 2.
        /// </summary>
        private bool IsDataConsistent()
        {
            bool ret = true;
            if(Resistance == null || NominalPower == null || OverloadFactors == null || MaxDCLinkVoltage==null || 
                (string.IsNullOrEmpty(compatibleDrive) && BrakeResistanceUsage==UsageEnum.External))
            {
                ret = false;
            }
            if (FosterModel == null)
                ret = false;
            else
            {
                if (FosterModel.QuadraticError >= 2)
                    ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Table-valued parameters carry no unit, so they get none/none; any other parameter gets
        /// the SI numerator and denominator of its first (index 0) entry.
        /// </summary>
        public static UnitFraction GetDefaultParameterUnit(BrakeResistanceDataNameType dataname)
        {
            IDataType dataType = BrakeResistanceParameterType.ParameterDefinition[dataname].DataTyp;
            if(dataType is MultiDataTableType)
            {
                return new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none);
            }
            else
            {
                return new UnitFraction(dataType.GetUnitSiNumerator(0), dataType.GetUnitSiDenominator(0));
            }
        }


        /// <summary>
        /// Regex.Match succeeds on a match anywhere in the code unless the pattern is anchored; for
        /// example, pattern "TC4" matches "XTC40". A null driveOrderCode makes Regex.Match throw.
        /// </summary>
        public bool isCompatibleDrive(string driveOrderCode)
        {
            if(string.IsNullOrEmpty(compatibleDrive)) { return false; }
            Match matchPattern = Regex.Match(driveOrderCode, compatibleDrive);
            return matchPattern.Success;
        }

        /// <summary>
        /// Ties on NominalPower fall back to GeneralOrderCode, so equal-power models still sort in
        /// a fixed order.
        /// </summary>
        public int CompareTo(BrakeResistanceModel cmp)
        {
            // A null value means that this object is greater.
            if(cmp == null) { return 1; }
            else
            {
                //compare powers
                int res = this.NominalPower.CompareTo(cmp.NominalPower);
                if(res != 0) { return res; }
                else { return this.GeneralOrderCode.CompareTo(cmp.GeneralOrderCode); }
            }
        }

        /// <summary>
        /// A null obj is forwarded and yields 1; any non-BrakeResistanceModel throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if(obj != null)
            {
                if(!(obj is BrakeResistanceModel))
                {
                    throw new ArgumentException("Object must be of type BrakeResistanceModel");
                }
            }
            return CompareTo(obj as BrakeResistanceModel);
        }

    }
}
