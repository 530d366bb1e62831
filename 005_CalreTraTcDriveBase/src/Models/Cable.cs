/*
 * Defines the cable categories, the cable data model built from a CableType definition, and the
 * Cable article that wraps it. createCableModel reads each named parameter into the model and
 * rejects a model whose number of compatible-end patterns does not fit its category. Those
 * patterns are regular expressions that IsCompatible tests against component order codes. A Cable
 * has a fixed length from the model when its order code configuration has no parameters; otherwise
 * the length is configurable and stored in that configuration. Models sort by category value and
 * then by general order code, and articles sort by their models.
 */
using System;
using Privalix.TcDriveCommon.Culture;
using System.Xml;
using System.Linq;
using Privalix.TcDriveCommon.Systems;
using System.Text.RegularExpressions;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;
using System.Collections.Generic;
using CalreTra.TcDriveBase.Models.OrderCode;
using CalreTra.TcDriveBase.Util;
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// The numeric values do not follow declaration order: HybridCable is 8, so sorting by value
    /// puts it after SensorCable (7).
    /// </summary>
    public class CableTypeEnum : Enumeration
    {
        public static readonly CableTypeEnum MotorCable = new CableTypeEnum(1, "MotorCable");
        public static readonly CableTypeEnum FeedbackCable = new CableTypeEnum(2, "FeedbackCable");
        public static readonly CableTypeEnum BrakingResistorCable = new CableTypeEnum(3, "BrakingResistorCable");
        public static readonly CableTypeEnum ForcedCoolingPowerCable = new CableTypeEnum(4, "ForcedCoolingPowerCable");
        public static readonly CableTypeEnum HybridCable = new CableTypeEnum(8, "HybridCable");

        public static readonly CableTypeEnum EtherCATcable = new CableTypeEnum(5, "EtherCATcable");
        public static readonly CableTypeEnum PowerCable = new CableTypeEnum(6, "PowerCable");
        public static readonly CableTypeEnum SensorCable = new CableTypeEnum(7, "SensorCable");

        public CableTypeEnum()
        {
        }
        private CableTypeEnum(uint value, string dispName)
            : base(value, dispName)
        {
        }
    }


    public class CableModel : ArticleModel, IArticleModel, IComparable, IComparable<CableModel>
    {
        /// <summary>
        /// Defaults are no release, a fixed length of 0 and no maximal length; createCableModel
        /// overwrites whatever the parameters supply.
        /// </summary>
        private CableModel()
        {
            ReleaseState = ReleaseEnumType.noRelease;
            FixedLength = 0;
            MaximalLength = null;
        }
        /// <summary>
        /// Null unless a PossibleCableLengths parameter with exactly one data row is present.
        /// </summary>
        private List<Double> possibleCableLengths;
        /// <summary>
        /// Filled by both CompatibleEndA and CompatibleEndB parameters, in the order they appear;
        /// each entry is a regular expression for order codes.
        /// </summary>
        private List<string> compatibleEnds = new List<string>();

        /// <summary>
        /// Needs exactly two end patterns, and each must match at least one of the two codes. For
        /// ends "A" and "B" with codes "xA" and "yB", both patterns find a match and the result is
        /// true. A single code that matches both patterns also satisfies both checks.
        /// </summary>
        public bool IsCompatible(string orderCode1, string orderCode2)
        {
            if (compatibleEnds.Count != 2)
            {
                return false;
            }
            bool ret = true;
            foreach (var regexStr in compatibleEnds)
            {
                ret = ret && (checkCompatibilty(regexStr, orderCode1) || checkCompatibilty(regexStr, orderCode2));
            }
            return ret;
        }
        /// <summary>
        /// True if any end pattern matches the single order code; an empty pattern list gives
        /// false.
        /// </summary>
        public bool IsCompatible(String orderCode)
        {
            bool ret = false;
            foreach (var regexStr in compatibleEnds)
            {
                ret |= checkCompatibilty(regexStr, orderCode);
            }
            return ret;
        }

        private static bool checkCompatibilty(string compatibleRegex, string orderCode)
        {
            // Unanchored match: the pattern may occur anywhere in the order code.
            return Regex.Match(orderCode, compatibleRegex).Success;
        }
        /// <summary>
        /// Parameters are applied in order, so a repeated name overwrites the earlier value. The
        /// end patterns are the exception: they accumulate. Returns null instead of a model when
        /// IsDataConsistent fails.
        /// </summary>
        internal static CableModel createCableModel(CableType type)
        {
            CableModel ret = new CableModel();
            ret.GeneralOrderCode = type.OrderCode;
            ret.ReleaseState = type.ReleaseDefinition.getLocalReleaseDefinition();
            ret.ArticleDescription = IArticleUtil.GetArticleDescription(type.Name);
            ret.ArticleNote = null;

            foreach (var param in type.Parameter)
            {
                switch (param.Name)
                {
                    case CableDataNameType.AdditonalDescriptionNote:
                        {
                            ret.ArticleNote = IArticleUtil.GetArticleAdditionalDescription(param.DataTable);
                        }
                        break;
                    case CableDataNameType.ImageID:
                        {
                            ret.PictureID = param.Data.Value;
                        }
                        break;
                    case CableDataNameType.CableLength:
                        {
                            // Int32.Parse throws on text that is not an integer, so a fractional
                            // fixed length cannot be read here.
                            ret.FixedLength = Int32.Parse(param.Data.Value);
                        }
                        break;
                    case CableDataNameType.PossibleCableLengths:
                        {
                            if (null != param.DataTable && param.DataTable.Length == 1)
                            {
                                //there is a list of cablelengths
                                ret.possibleCableLengths = new List<double>(param.DataTable[0].itemAsDouble);
                            }
                        }
                        break;
                    case CableDataNameType.MaxCableLength:
                        {
                            ret.MaximalLength = UnitUtil.CreateMDDouble(param.Data);
                        }
                        break;
                    case CableDataNameType.CableType:
                        {
                            // The stored number is turned into the CableTypeEnum with that value;
                            // for example "3" gives BrakingResistorCable.
                            ret.CableType = CableTypeEnum.FromValue<CableTypeEnum>(UInt32.Parse(param.Data.Value));
                        }
                        break;
                    case CableDataNameType.CompatibleEndA:
                    case CableDataNameType.CompatibleEndB:
                        {
                            ret.compatibleEnds.Add(param.Data.Value);
                        }
                        break;
                    case CableDataNameType.Documentation:
                        {
                            ret.Documentation = new DocumentationStorage(param.DataTable);
                        }
                        break;
                    default:
                        break;
                }
            }
            // Ensures the note is never null; it is empty when no AdditonalDescriptionNote
            // parameter was given.
            if (null == ret.ArticleNote)
            {
                ret.ArticleNote = new Privalix.TcDriveCommon.Culture.CultureExpression();
            } 
            if (!ret.IsDataConsistent())
            {
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Motor, feedback and braking resistor cables need two end patterns, and forced cooling
        /// power cables need one. Every other category passes no matter how many patterns were
        /// read.
        /// </summary>
        private bool IsDataConsistent()
        {
            bool ret = true;
            if (CableType == CableTypeEnum.MotorCable  || CableType == CableTypeEnum.FeedbackCable || CableType == CableTypeEnum.BrakingResistorCable)
            {
                if (compatibleEnds.Count != 2)
                {
                    ret = false;
                }
            }
            else if (CableType == CableTypeEnum.ForcedCoolingPowerCable)
            {
                if (compatibleEnds.Count != 1)
                {
                    ret = false;
                }
            }
            return ret;
        }




        public override ArticleTypeEnum ArticleType
        {
            get
            {
                return ArticleTypeEnum.Cable;
            }
        }

        public override bool IsFromAppDataFolderImported
        {
            get
            {
                return false;
            }
        }

        public override IArticle CreateArticle()
        {
            return new Cable(this);
        }
        public int FixedLength { get; private set; }
        public IReadOnlyList<Double> PossibleCableLengths { get { return possibleCableLengths; } }
        public bool HasMaximalLength { get { return MaximalLength != null; } }
        public MDDouble MaximalLength { get; private set; }
        public CableTypeEnum CableType { get; private set; }

        /// <summary>
        /// A null comparand sorts before this model. Otherwise the category value decides first and
        /// the general order code breaks ties. For example, a MotorCable (1) comes before any
        /// FeedbackCable (2), whatever their order codes.
        /// </summary>
        public int CompareTo(CableModel cmp)
        {
            if (null == cmp)
            {
                return 1;
            }
            int typecmp = CableType.Value.CompareTo(cmp.CableType.Value);
            if (0 != typecmp)
            {
                return typecmp;
            }
            return GeneralOrderCode.CompareTo(cmp.GeneralOrderCode);
        }

        #region IComparable Members

        /// <summary>
        /// A null argument goes on to CompareTo(CableModel) and yields 1; any other type that is
        /// not a CableModel throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (null != obj && !(obj is CableModel))
            {
                throw new ArgumentException("Object must be of type CableModel");
            }
            return CompareTo(obj as CableModel);
        }
        #endregion
    }
    public class Cable : Article<CableModel>, IComparable, IComparable<Cable>
    {
        private Cable()
        {
        }
        public Cable(CableModel model)
            : base(model, false) {}
        protected override CableModel GetDataModelFromOrderCode(String ordercode, string uniqueOrderCode)
        {
            return CablePoolExtra.Instance.LookupFromOrderCode(ordercode);
        }

        /// <summary>
        /// Definitions and values are added in pairs so the two arrays stay index-aligned for
        /// ParameterCollection. A fixed-length cable adds its length in metres, and a model with a
        /// maximal length adds that value in SI units. With neither, the base nominal data is
        /// returned.
        /// </summary>
        public override Privalix.TcDriveCommon.Systems.ParameterCollection GetNominalData(System.Globalization.CultureInfo cult = null)
        {
            List<Privalix.TcDriveCommon.Systems.ParameterDefinition> actData = new List<ParameterDefinition>();
            List<double> values = new List<double>();
            if (HasFixedLength)
            {
                var length = new DoubleParameterDefinition("length", CultureHelperBasic.Inst.GetTranslation("CableLength", cult), UnitType.POSITION, "l", "",
                    new List<string> { "m" });
                actData.Add(length);
                values.Add(Length);
            }
            if (HasMaximalLength)
            {
                var length = new DoubleParameterDefinition("maxLength", CultureHelperBasic.Inst.GetTranslation("CableLengthMax", cult), UnitType.POSITION, "l", "max",
                    new List<string> { "m" });
                actData.Add(length);
                values.Add(MaximalLength.ValueInSI);
            }
            if (actData.Count > 0)
            {
                return new ParameterCollection(actData.ToArray(), values.ToArray());
            }
            return base.GetNominalData(cult);
        }
        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            return new ArticleWithQuantity<Cable>(this, 1);
        }
        /// <summary>
        /// A configuration without parameters means the length cannot be configured and is taken
        /// from the model instead.
        /// </summary>
        public bool HasFixedLength { get { return OrderCodeConfiguration.NrOfParameters == 0; } }
        public CableOrderCode CableOrderCodeConfiguration
        {
            get
            {
                return OrderCodeConfiguration as CableOrderCode;
            }
        }
        /// <summary>
        /// The setter stores the value in the "CableLength" configuration parameter and is refused
        /// for fixed-length cables.
        /// </summary>
        public double Length
        {
            get
            {
                if (HasFixedLength)
                {
                    return Model.FixedLength;
                }
                return CableOrderCodeConfiguration.CableLength;
            }
            set
            {
                if (HasFixedLength)
                {
                    throw new NotSupportedException("Cannot change length of cable with fixed length");
                }
                OrderCodeConfiguration.SetParameter("CableLength", value);
            }
        }
        /// <summary>
        /// A length of 0 is shown as "Configurable", and this includes a fixed length left at the
        /// default 0. Any other value is formatted by FormatDouble and suffixed with " m".
        /// </summary>
        public string CableLength
        {
            get
            {
                double l = Length;
                if (0 == l)
                {
                    return "Configurable";
                }
                return Privalix.TcDriveCommon.Culture.CultureHelperBase.FormatDouble(l, null) + " m";
            }
        }
        public CableTypeEnum CableType { get { return Model.CableType; } }
        public bool HasMaximalLength { get { return Model.MaximalLength != null; } }
        public MDDouble MaximalLength { get { return Model.MaximalLength; } }
        protected override DSType DataSheetType { get { return DSType.Cables; } }

        public static Cable createArticleFromXml(System.Xml.XmlReader reader)
        {
            Cable a = new Cable();
            a.ReadXml(reader);
            return a;
        }

        /// <summary>
        /// Quantity is chosen in this order: first a parseable Qty attribute on the element, then a
        /// positive CableLengthFromOldParameter from a CableOrderCode configuration, and finally 1.
        /// For example, no Qty attribute and an old length parameter of 5 give a quantity of 5.
        /// </summary>
        public static ArticleWithQuantity<Cable> CreateArticleWithQuantityFromXml(System.Xml.XmlReader reader)
        {
            Cable a = new Cable();
            bool hasQty = false;
            int qty = 1;
            // The attribute is read before ReadXml, while the reader is still on the element whose
            // attributes were just checked.
            if (reader.HasAttributes)
            {
                try
                {
                    // A missing or unparsable Qty counts as absent.
                    hasQty = int.TryParse(reader.GetAttribute("Qty"), out qty);
                }
                catch (Exception) { }
            }
            a.ReadXml(reader);
            if (hasQty)
            {
                return new ArticleWithQuantity<Cable>(a, qty);
            }
            if (a.OrderCodeConfiguration is CableOrderCode)
            {
                qty = (a.OrderCodeConfiguration as CableOrderCode).CableLengthFromOldParameter;
                if (qty > 0)
                {
                    return new ArticleWithQuantity<Cable>(a, qty);
                }
            }
            return new ArticleWithQuantity<Cable>(a, 1);
        }

        public int CompareTo(Cable cmp)
        {
            return Model.CompareTo(cmp.Model);
        }
        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (null != obj && !(obj is Cable))
            {
                throw new ArgumentException("Object must be of type Cable");
            }
            return CompareTo(obj as Cable);
        }
        #endregion
    }
}
