/*
 * Builds a read-only feedback article model from a feedback definition plus an optional set of
 * extra parameters. CreateFeedback copies the order code and release state from the definition. It
 * then runs SetParameter twice: first on the definition's own parameters, then on the extra ones,
 * so a value in the second pass replaces the first. SetParameter dispatches on each parameter name
 * into the model or into its nested absolute-position, resolver, BiSS, relative-position and
 * power-management objects. IsDataConsistent then checks that the values required by the chosen
 * interfaces and kind are present, and by default a model that fails this check is discarded as
 * null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Feedback article whose values can only be filled through CreateFeedback, apart from Kind,
    /// which has a public setter; instances sort by order code through both CompareTo overloads.
    /// </summary>
    public class FeedbackModel : IArticleModel, IComparable, IComparable<FeedbackModel>
    {
        /// <summary>
        /// Set only by CreateFeedback from the definition's OrderCode; it is the key used by
        /// ToString, UniqueOrderCode and both comparisons.
        /// </summary>
        public string GeneralOrderCode { get; private set; }
        /// <summary>
        /// Same value as GeneralOrderCode, so two models with equal general codes are not told
        /// apart by this property.
        /// </summary>
        public string UniqueOrderCode
        {
            get { return this.GeneralOrderCode; }
        }
        /// <summary>
        /// Returns the order code, which is null if the definition had none.
        /// </summary>
        public override string ToString()
        {
            return this.GeneralOrderCode;
        }
        /// <summary>
        /// Builds a new CultureExpression on every read, so changes made to a returned instance are
        /// not kept by the model.
        /// </summary>
        public ICultureExpression ArticleDescription
        {
            get { return new CultureExpression(); }
        }
        /// <summary>
        /// Same pattern as ArticleDescription: a fresh instance per read, nothing stored.
        /// </summary>
        public ICultureExpression ArticleNote
        {
            get { return new CultureExpression(); }
        }
        /// <summary>
        /// Fixed to Feedback regardless of the data the model was built from.
        /// </summary>
        public ArticleTypeEnum ArticleType
        {
            get { return ArticleTypeEnum.Feedback; }
        }
        /// <summary>
        /// Derived once in CreateFeedback by mapping the definition's ReleaseDefinition through
        /// IArticleUtil.
        /// </summary>
        public ReleaseEnumType ReleaseState { get; private set; }
        /// <summary>
        /// Constant false for every feedback model.
        /// </summary>
        public bool IsFromAppDataFolderImported
        {
            get { return false; }
        }
        /// <summary>
        /// Creates the article.
        /// </summary>
        /// <returns>IArticle.</returns>
        public IArticle CreateArticle()
        {
            // Always throws, so code handling IArticleModel values generically must not call
            // CreateArticle on a feedback model.
            throw new NotImplementedException("From FeedbackModel no Article class is defined");
        }
        /// <summary>
        /// Chooses the first parameter set whose ElectricFeedbackType equals the definition's and
        /// applies its parameters on top of the definition's own. If no set matches, the model is
        /// built from the definition alone. For example, with sets typed A, B, B and a definition
        /// typed B, only the first B set is used. A null array makes FirstOrDefault throw.
        /// </summary>
        public static FeedbackModel CreateFeedback(FeedbackType fb, FeedbackParametersetType[] paramsets)
        {
            var paramSet = paramsets.FirstOrDefault(m => m.ElectricFeedbackType == fb.ElectricFeedbackType);
            if (paramSet != null)
            {
                // The consistency check stays on here, so the result can be null.
                return CreateFeedback(fb, paramSet.Parameter);
            }
            // No matching set; the definition's own parameters must then hold every required
            // value.
            return CreateFeedback(fb);
        }
        /// <summary>
        /// Creates() the feedback type.
        /// </summary>
        /// <param name="fb">The feedback type conatining the static values.</param>
        /// <param name="parameters">list of all parameter set, optional</param>
        /// <returns>FeedbackModel.</returns>
        public static FeedbackModel CreateFeedback(FeedbackType fb, FeedbackParameterType[] parameters = null, bool checkDataConsstent = true)
        {
            // Starts with default enum values and null MDDouble values; the nested data objects
            // already exist through their field initialisers.
            FeedbackModel result = new FeedbackModel();

            result.GeneralOrderCode = fb.OrderCode;
            // ReleaseState is decided here and nowhere else.
            result.ReleaseState = IArticleUtil.getLocalReleaseDefinition(fb.ReleaseDefinition);

            // Definition parameters are applied first so they act as defaults. Interface values
            // set here also gate the BiSS parameters in the later pass.
            SetParameter(ref result, fb.Parameter);
            
            if (parameters != null)
            {
                // Second pass; plain MDDouble assignments here replace values from the first pass.
                // Enum values are replaced only when the new data parses.
                SetParameter(ref result, parameters);
            }
               
            // With checking on, an incomplete model is dropped and the caller gets null, so every
            // caller of CreateFeedback must handle a null result. Passing false returns the model
            // as built, even if incomplete.
            if (checkDataConsstent && !result.IsDataConsistent())
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Writes each recognised parameter into the model in array order. A name appearing twice
        /// is handled twice, and the later entry decides the value. mod is never reassigned; all
        /// writes go through its members.
        /// </summary>
        private static void SetParameter(ref FeedbackModel mod, FeedbackParameterType[] parameters)
        {
            // A null array is a no-op, which lets callers pass a definition without parameters.
            if (parameters == null)
            {
                return;
            }
            
            foreach (var param in parameters)
            {
                // Reset per parameter; only used as the out target of the numeric parses below.
                double val = 0;
                switch (param.Name)
                {
                    case FeedbackDataNameType.Kind:
                        // Kind
                        {
                            // Enum-valued parameters are parsed as invariant-culture doubles and
                            // then truncated to Int32 before the cast. For example, "1.9" becomes
                            // 1. Any integer is accepted as the enum value, defined member or not.
                            // When Data is null or does not parse, Kind keeps its previous value.
                            if (param.Data != null && double.TryParse(param.Data.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
                            {
                                // The double-to-int cast drops the fraction toward zero, so "-0.5"
                                // gives 0.
                                mod.Kind = (KindType)(Int32)val;
                            }
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionInterface:
                        //AbsolutePositionInterfaceType
                        {
                            // Same parse and truncate rule as Kind. The value set here is what the
                            // BiSS cases below and IsDataConsistent branch on.
                            if (param.Data != null && double.TryParse(param.Data.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
                            {
                                mod.AbsolutePositionInterface = (AbsolutePositionInterfaceType)(Int32)val;
                            }
                            break;
                        }
                    case FeedbackDataNameType.RelativePositionInterface:
                        // RelativePositionInterfaceType
                        {
                            // Same parse rule; the result decides whether IsDataConsistent
                            // requires relative-position data.
                            if (param.Data != null && double.TryParse(param.Data.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
                            {
                                mod.RelativePositionInterface = (RelativePositionInterfaceType)(Int32)val;
                            }
                            break;
                        }
                    case FeedbackDataNameType.MaxContinousOperationSpeed:
                        // MaxContinousOperationSpeed
                        {
                            // Assigned from CreateMDDouble without a null check on Data, so a
                            // later entry with the same name always overwrites this value with
                            // whatever CreateMDDouble returns.
                            mod.MaxContinousOperationSpeed = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.MaxTemperature:
                        // MaxTemperature 
                        {
                            // MaxTemperature and MaxContinousOperationSpeed are both required by
                            // IsDataConsistent for every model, whatever the interfaces.
                            mod.MaxTemperature = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_NumberOfClockCyclesForMultiPos:
                        //NumberOfClockCyclesForMultiPos
                        {
                            // AbsolutePositionData is created with the model, so this nested write
                            // cannot hit a null container.
                            mod.AbsolutePositionData.NumberOfClockCyclesForMultiPos = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_NumberOfClockCyclesForSinglePos:
                        //NumberOfClockCyclesForSinglePos
                        {
                            mod.AbsolutePositionData.NumberOfClockCyclesForSinglePos = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
           
                    case FeedbackDataNameType.AbsolutePositionData_ResolutionMultiPos:
                        //ResolutionMultiPos
                        {
                            // Required by IsDataConsistent for rotary absolute interfaces other
                            // than the resolver, the internal interface and the three BiSS ones.
                            // It also drives IsMultiTurn.
                            mod.AbsolutePositionData.ResolutionMultiPos = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_ResolutionSinglePos:
                        //ResolutionSinglePos
                        {
                            // Paired with ResolutionMultiPos in the rotary consistency rule; both
                            // must be present.
                            mod.AbsolutePositionData.ResolutionSinglePos = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_LinearResolution_Numerator:
                        //LinearResolutionNumerator
                        {
                            // Numerator and denominator are only required for linear feedback, and
                            // only for interfaces outside the internal and BiSS group.
                            mod.AbsolutePositionData.LinearResolutionNumerator = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_LinearResolution_Denominator:
                        //LinearResolutionDenominator
                        {
                            mod.AbsolutePositionData.LinearResolutionDenominator = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_Resolver_ExcitationFrequency:
                        //ExcitationFrequency
                        {
                            // Resolver is a nested object created with AbsolutePositionData, so it
                            // exists before any resolver parameter arrives.
                            mod.AbsolutePositionData.Resolver.ExcitationFrequency = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_Resolver_NumberOfPoles:
                        //NumberOfPoles
                        {
                            // One of the three resolver values that IsDataConsistent requires for
                            // a rotary resolver interface.
                            mod.AbsolutePositionData.Resolver.NumberOfPoles = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_Resolver_PhaseShift:
                        //PhaseShift
                        {
                            mod.AbsolutePositionData.Resolver.PhaseShift = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_Resolver_TransformationRatio:
                        //TransformationRatio
                        {
                            // Stored but not part of the resolver consistency rule, so a resolver
                            // model without it still passes.
                            mod.AbsolutePositionData.Resolver.TransformationRatio = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.RelativePositonData_ResolutionPerRotation:
                        //ResolutionPerRotation
                        {
                            // Required only when a relative interface is set and the kind is
                            // rotary.
                            mod.RelativePositionData.ResolutionPerRotation = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.RelativePositonData_LengthPerSignalPeriod:
                        //LengthPerSignalPeriod
                        {
                            // Required only when a relative interface is set and the kind is
                            // linear.
                            mod.RelativePositionData.LengthPerSignalPeriod = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.PowerManagement_DelayTimeAfterPowerUp:
                        //DelayTimeAfterPowerUp
                        {
                            // Stored only; no consistency rule reads it.
                            mod.PowerManagement.DelayTimeAfterPowerUp = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.PowerManagement_PowerSupply:
                        //PowerSupply
                        {
                            // Same parse and truncate rule as the other enum values; an unparsable
                            // value leaves the previous supply type.
                            if (param.Data != null && double.TryParse(param.Data.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
                            {
                                mod.PowerManagement.PowerSupply = (FeedbackPowerSupplyType)(Int32)val;
                            }
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_SensorMode_CrcPolynomial:
                        //CrcPolynomial
                        {
                            // BiSS values are kept only when the absolute interface is already one
                            // of the three BiSS types at the moment this entry is read. If this
                            // entry precedes the interface entry in the same array, and no earlier
                            // pass set it, the value is dropped. continue and break have the same
                            // effect here because nothing follows the switch.
                            if (mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item1BiSSB &&
                                    mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item6BiSSCunidirectional &&
                                    mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item5BiSSC)
                            {
                                continue;
                            }
                            // Reached only for BiSS interfaces; overwrites any earlier polynomial.
                            mod.AbsolutePositionData.BiSS.CrcPolynomial = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_SensorMode_DataLayout:
                        //DataLayout
                        {
                            // Same BiSS gate written as a positive test; a non-BiSS interface
                            // silently skips the entry.
                            if (mod.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item1BiSSB ||
                                    mod.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item6BiSSCunidirectional ||
                                    mod.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item5BiSSC)
                            {
                                // Besides the gate, the layout also needs parsable numeric data,
                                // else the previous layout stays.
                                if (param.Data != null && double.TryParse(param.Data.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
                                {
                                    mod.AbsolutePositionData.BiSS.DataLayout = (FeedbackDataLayoutType)(Int32)val;
                                }
                            }
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_SensorMode_InvertedCrc:
                        {
                            //InvertedCrc
                            if (mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item1BiSSB &&
                                    mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item6BiSSCunidirectional &&
                                    mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item5BiSSC)
                            {
                                continue;
                            }
                            // Stored through CreateMDDouble rather than parsed to an enum, unlike
                            // DataLayout.
                            mod.AbsolutePositionData.BiSS.InvertedCrc = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        }
                    case FeedbackDataNameType.AbsolutePositionData_SensorMode_MaxCalculationTime:
                        //MaxPostionCalculationTime
                        {
                            // Same gate and ordering dependency on AbsolutePositionInterface as
                            // the other BiSS values.
                            if (mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item1BiSSB &&
                                   mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item6BiSSCunidirectional &&
                                   mod.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item5BiSSC)
                            {
                                continue;
                            }

                            mod.AbsolutePositionData.BiSS.MaxPostionCalculationTime = UnitUtil.CreateMDDouble(param.Data);

                            break;

                        }
                    // Register-mode and sensor-mode clock speed both fall through to one target,
                    // so whichever of the two comes last in the parameter order wins.
                    case FeedbackDataNameType.AbsolutePositionData_RegisterMode_MaxClockSpeed:
                    //MaxClockSpeed
                    case FeedbackDataNameType.AbsolutePositionData_SensorMode_MaxClockSpeed:
                        {
                            // Non-BiSS interfaces ignore both clock-speed names.
                            if (mod.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item1BiSSB ||
                                    mod.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item6BiSSCunidirectional ||
                                    mod.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item5BiSSC)
                            {
                                mod.AbsolutePositionData.BiSS.MaxClockSpeed = UnitUtil.CreateMDDouble(param.Data);
                            }                            
                            break;
                        }

                    // Unrecognised names are ignored without error, so a misspelt or new name
                    // leaves its value unset.
                    default:
                        // other data are not supported
                        break;
                }
            }
        }
        /// <summary>
        /// Determines whether the model data are consistent.
        /// </summary>
        /// <returns><c>true</c> if the model data are consistent; otherwise, <c>false</c>.</returns>
        private bool IsDataConsistent()
        {
            // Each failing rule only clears the flag, so all rules are evaluated and there is no
            // early exit.
            bool result = true;
            // Absolute-position rules apply only when an absolute interface other than
            // Item0Nointerface is set.
            if (this.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface)
            {
                // Rotary and linear kinds have separate requirements; any other kind has no
                // absolute-position requirement.
                if (this.Kind == KindType.Item0Rotatory)
                {
                    // A resolver needs frequency, pole count and phase shift. For example, a
                    // rotary resolver with PhaseShift missing fails, and CreateFeedback then
                    // returns null.
                    if (AbsolutePositionInterface == AbsolutePositionInterfaceType.Item8Resolver)
                    {
                        if (AbsolutePositionData.Resolver.ExcitationFrequency == null ||
                            AbsolutePositionData.Resolver.NumberOfPoles == null ||
                            AbsolutePositionData.Resolver.PhaseShift == null)
                        {
                            result = false;
                        }
                    }
                    else if (AbsolutePositionInterface != AbsolutePositionInterfaceType.Item30Privalixinternal &&
                        AbsolutePositionInterface != AbsolutePositionInterfaceType.Item1BiSSB &&
                        AbsolutePositionInterface != AbsolutePositionInterfaceType.Item6BiSSCunidirectional &&
                        AbsolutePositionInterface != AbsolutePositionInterfaceType.Item5BiSSC &&
                        (AbsolutePositionData.ResolutionMultiPos == null || AbsolutePositionData.ResolutionSinglePos == null))
                    {
                        // Other rotary interfaces need both resolutions, except the internal
                        // interface and the three BiSS types, which are exempt.
                        result = false;                        
                    }
                }
                else if (this.Kind == KindType.Item1Linear &&
                    this.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item30Privalixinternal &&
                    this.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item1BiSSB &&
                    this.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item6BiSSCunidirectional &&
                    this.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item5BiSSC &&                
                    (AbsolutePositionData.LinearResolutionNumerator == null || AbsolutePositionData.LinearResolutionDenominator == null))
                {
                    // Linear feedback outside the exempt group needs both parts of the linear
                    // resolution.
                    result = false;                    
                }
            }
            // Relative-position rules apply only when a relative interface is set.
            if (this.RelativePositionInterface != RelativePositionInterfaceType.Item0Nointerface)
            {
                if (this.Kind == KindType.Item0Rotatory)
                {
                    // Rotary relative feedback needs a resolution per rotation.
                    if (this.RelativePositionData.ResolutionPerRotation == null)
                    {
                        result = false;
                    }
                }
                else
                {
                    // Linear relative feedback needs a signal period length; other kinds have no
                    // relative requirement.
                    if (this.Kind == KindType.Item1Linear)
                    {
                        if (this.RelativePositionData.LengthPerSignalPeriod == null)
                        {
                            result = false;
                        }
                    }
                }
            }
            // Speed and temperature are required for every model, including one with neither
            // interface set.
            if (this.MaxContinousOperationSpeed == null || this.MaxTemperature == null)
            {
                result = false;                
            }
            return result;
        }
        /// <summary>
        /// Gets the type of the kind feedback.
        /// </summary>
        /// <value>The type of the kind.</value>
        public KindType Kind { get; set; }
        /// <summary>
        /// Gets the maximum continous operation speed.
        /// </summary>
        /// <value>The maximum continous operation speed.</value>
        public MDDouble MaxContinousOperationSpeed { get; private set; }
      
        /// <summary>
        /// Gets the maximum temperature.
        /// The maxmimum temperature envelope for position feedback.
        /// </summary>
        /// <value>The maximum temperature.</value>
        public MDDouble MaxTemperature { get; private set; }

        /// <summary>
        /// Created with the model so SetParameter can write nested values straight away; there is
        /// no setter to replace it.
        /// </summary>
        private FeedbackAbsolutePositionData absolutePositionData = new FeedbackAbsolutePositionData();
        /// <summary>
        /// Gets a value indicating whether the feedback is multi-turn.
        /// </summary>
        /// <value><c>true</c> if multi-turn; otherwise, <c>false</c>.</value>
        public bool IsMultiTurn
        {
            // Multi-turn means a multi-position resolution above zero in SI units. For example, a
            // value of 0, or no value, gives false.
            get
            {
                return (this.AbsolutePositionData != null &&
                    this.AbsolutePositionData.ResolutionMultiPos != null &&
                    this.AbsolutePositionData.ResolutionMultiPos.ValueInSI > 0);
            }
        }
        /// <summary>
        /// Gets the type of the absolute position.
        /// </summary>
        /// <value>The type of the absolute position.</value>
        public AbsolutePositionInterfaceType AbsolutePositionInterface { get; private set; }
    
        /// <summary>
        /// Gets the type of the relative position interface.
        /// </summary>
        /// <value>The type of the relative position interface.</value>
        public RelativePositionInterfaceType RelativePositionInterface { get; private set; }
        /// <summary>
        /// Same eager creation as absolutePositionData, so RelativePositionData is never null.
        /// </summary>
        private FeedbackRelativePositionData relativePositionData = new FeedbackRelativePositionData();
        /// <summary>
        /// Exposes the one instance owned by the model; its setters are internal, so callers
        /// outside the assembly only read.
        /// </summary>
        public FeedbackAbsolutePositionData AbsolutePositionData
        {
            get { return this.absolutePositionData; }
        }
        public FeedbackRelativePositionData RelativePositionData
        {
            get { return this.relativePositionData; }
        }
        /// <summary>
        /// Created eagerly so the power-management cases in SetParameter can assign into it.
        /// </summary>
        private FeedbackPowerManagement powerManagement = new FeedbackPowerManagement();
        public FeedbackPowerManagement PowerManagement
        {
            get { return this.powerManagement; }
        }
        /// <summary>
        /// Gets the default parameter unit.
        /// </summary>
        /// <param name="dataname">The data name.</param>
        /// <param name="isRotary">Whether the feedback is rotary.</param>
        /// <returns>UnitFraction.</returns>
        public static UnitFraction GetDefaultParameterUnit(FeedbackDataNameType dataname, bool isRotary = true)
        {
            // Looks up the static parameter definition for the name; its data type decides the
            // unit for every name except continuous speed.
            var paramType = FeedbackParameterType.ParameterDefinition[dataname];
            var type = paramType.DataTyp;
            // Continuous speed has no single SI unit: linear feedback uses metre per second,
            // rotary uses revolution over none.
            if (dataname == FeedbackDataNameType.MaxContinousOperationSpeed)
            {
                if (!isRotary)
                {
                    return new UnitFraction(DataSheetDataUnitType.metre, DataSheetDataUnitType.second);
                }
                else
                {
                    return new UnitFraction(DataSheetDataUnitType.revolution, DataSheetDataUnitType.none);
                }
            }
            // Table-typed parameters get a unit of none over none.
            if (type is MultiDataTableType)
            {
                return new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none);
            }
            else
            {
                // Uses the first SI numerator and denominator unit of the data type, index 0.
                return new UnitFraction(type.GetUnitSiNumerator(0), type.GetUnitSiDenominator(0));
            }
        }

        /// <summary>
        /// A null argument sorts before this model, so returning 1 puts nulls first. The string
        /// comparison uses string.CompareTo and throws if this model's order code is null.
        /// </summary>
        public int CompareTo(FeedbackModel cmp)
        {
            if (cmp == null)
            {
                return 1;
            }
            return this.GeneralOrderCode.CompareTo(cmp.GeneralOrderCode);
        }

        /// <summary>
        /// Accepts null or another FeedbackModel; any other type throws ArgumentException, so
        /// mixing types in one sorted collection fails.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null && !(obj is FeedbackModel))
            {
                throw new ArgumentException("Object must be of type FeedbackModel");
            }
            return CompareTo(obj as FeedbackModel);
        }
    }
    /// <summary>
    /// Holds absolute-position values; the setters are internal, so only code in this assembly,
    /// such as SetParameter, fills them.
    /// </summary>
    public class FeedbackAbsolutePositionData
    {
        /// <summary>
        /// Gets the resolution multi.
        /// </summary>
        /// <value>The resolution multi.</value>
        public MDDouble ResolutionMultiPos { get; internal set; }
        /// <summary>
        /// Gets the resolution single pos.
        /// </summary>
        /// <value>The resolution single pos.</value>
        public MDDouble ResolutionSinglePos { get; internal set; }
        /// <summary>
        /// Gets the number of clock cycles for multi position.
        /// </summary>
        /// <value>The number of clock cycles for multi position.</value>
        public MDDouble NumberOfClockCyclesForMultiPos { get; internal set; }
        /// <summary>
        /// Gets the number of clock cycles single position.
        /// </summary>
        /// <value>The number of clock cycles single position.</value>
        public MDDouble NumberOfClockCyclesForSinglePos { get; internal set; }
        /// <summary>
        /// Created with the container so resolver values can be written without a null check.
        /// </summary>
        private FeedbackResolverDataType resolver = new FeedbackResolverDataType();
        public FeedbackResolverDataType Resolver
        {
            get { return this.resolver; }
        }      
        /// <summary>
        /// Created with the container; filled only when the feedback uses one of the three BiSS
        /// interfaces.
        /// </summary>
        private FeedbackBiSSDataType biss = new FeedbackBiSSDataType();
        public FeedbackBiSSDataType BiSS
        {
            get { return this.biss; }
        }
        /// <summary>
        /// Gets the linear resolution numerator.
        /// </summary>
        /// <value>The linear resolution numerator.</value>
        public MDDouble LinearResolutionNumerator { get; internal set; }
        /// <summary>
        /// Gets the linear resolution denominator.
        /// </summary>
        /// <value>The linear resolution denominator.</value>
        public MDDouble LinearResolutionDenominator { get; internal set; }  
    }
    /// <summary>
    /// Holds the relative-position values that IsDataConsistent checks per kind.
    /// </summary>
    public class FeedbackRelativePositionData
    {
        /// <summary>
        /// Gets the resolution per rotation.
        /// </summary>
        /// <value>The resolution per rotation.</value>
        public MDDouble ResolutionPerRotation { get; internal set; }
        /// <summary>
        /// Gets the length per signal period.
        /// </summary>
        /// <value>The length per signal period.</value>
        public MDDouble LengthPerSignalPeriod { get; internal set; }
    }
    /// <summary>
    /// Resolver values. Three of the four are required for a rotary resolver, TransformationRatio
    /// is not.
    /// </summary>
    public class FeedbackResolverDataType
    {
        /// <summary>
        /// Gets the excitation frequency.
        /// </summary>
        /// <value>The excitation frequency.</value>
        public MDDouble ExcitationFrequency { get; internal set; }
        /// <summary>
        /// Gets the number of lpoles.
        /// </summary>
        /// <value>The number of lpoles.</value>
        public MDDouble NumberOfPoles { get; internal set; }
        /// <summary>
        /// Gets the phase shift.
        /// </summary>
        /// <value>The phase shift.</value>
        public MDDouble PhaseShift { get; internal set; }
        /// <summary>
        /// Gets the transformation ratio.
        /// </summary>
        /// <value>The transformation ratio.</value>
        public MDDouble TransformationRatio { get; internal set; }
    }
    /// <summary>
    /// BiSS values that SetParameter fills only when the absolute interface is one of the three
    /// BiSS types; otherwise they stay at their defaults.
    /// </summary>
    public class FeedbackBiSSDataType
    {
        /// <summary>
        /// Gets the biss data layout.
        /// </summary>
        /// <value>The biss data layout.</value>
        public FeedbackDataLayoutType DataLayout { get; internal set; }
        /// <summary>
        /// Gets the biss crc.
        /// </summary>
        /// <value>The biss crc.</value>
        public MDDouble CrcPolynomial { get; internal set; }
        /// <summary>
        /// Gets the inverted CRC.
        /// </summary>
        /// <value>The inverted CRC.</value>
        public MDDouble InvertedCrc { get; internal set; }
        /// <summary>
        /// Gets the biss maximum clock speed.
        /// </summary>
        /// <value>The biss maximum clock speed.</value>
        public MDDouble MaxClockSpeed { get; internal set; }
        /// <summary>
        /// Gets the biss maximum calculation time.
        /// </summary>
        /// <value>The biss maximum calculation time.</value>
        public MDDouble MaxPostionCalculationTime { get; internal set; }
    }
    /// <summary>
    /// Class FeedbackPowerManagement.
    /// </summary>
    public class FeedbackPowerManagement
    {
        /// <summary>
        /// Gets the power supply.
        /// </summary>
        /// <value>The power supply.</value>
        public FeedbackPowerSupplyType PowerSupply { get; internal set; }
        /// <summary>
        /// Gets the delay time after power up.
        /// </summary>
        /// <value>The delay time after power up.</value>
        public MDDouble DelayTimeAfterPowerUp { get; internal set; }
    }
}
