/*
 * Wraps a GearboxModel as an orderable article. Most properties forward directly to the model,
 * while the methods build the localized nominal-data table, choose the technical drawing and
 * drawing note, and order gearboxes for sorting. The shaft option in the order-code configuration
 * decides whether a feather-key measurement sheet is combined with the drawing and whether a note
 * about it is added. Articles read from XML start empty through the private constructor and are
 * then filled by ReadXml.
 */
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Windows.Media;
using System.Xml;
using CalreTra.TcDriveBase.Util;
using CalreTra.TcDriveBase.Models.OrderCode;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    public class Gearbox : Article<GearboxModel>, IComparable, IComparable<Gearbox>
    {
        /// <summary>
        /// Used only by createArticleFromXml, which fills the empty instance through ReadXml.
        /// </summary>
        private Gearbox()
		{
        }

        public Gearbox(GearboxModel model) : base(model, false)
        {
        }

        /// <summary>
        /// Only the general order code is used for the pool lookup; uniqueOrderCode plays no part
        /// here.
        /// </summary>
        protected override GearboxModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode)
        {
            return Helper.GearboxPoolExtra.Instance.LookupFromOrderCode(ordercode);
        }


        /// <summary>
        /// Builds parallel lists of definitions and values, adjusts both by the same index so they
        /// stay aligned, then copies the values into a ParameterCollection. Example: with no
        /// emergency torque, an IP class and a mass, the 10 base entries drop to 9, the IP class is
        /// inserted in front to make 10, and mass is appended to make 11.
        /// </summary>
        public override ParameterCollection GetNominalData(CultureInfo cult)
        {
            cult = CultureHelperBase.CheckCulture(cult);

            // The order here must match the data list below, since RemoveAt(5) relies on
            // torqueEmerg being the sixth entry in both.
            List<ParameterDefinition> parDef = new List<ParameterDefinition>
            {
                new DoubleParameterDefinition("ratio",					CultureHelperBasic.Inst.GetTranslation("GearRatio", cult),					UnitType.SCALAR,	"i", "",	null),
                new DoubleParameterDefinition("stagesNr",				CultureHelperBasic.Inst.GetTranslation("NumberofStages", cult),				UnitType.SCALAR,	"Z", "",	null),
                new DoubleParameterDefinition("efficiency",				CultureHelperBasic.Inst.GetTranslation("Efficiency", cult),					UnitType.SCALAR,		"η", "",	null),
                new DoubleParameterDefinition("torqueNom",				CultureHelperBasic.Inst.GetTranslation("TorqueNomOutput", cult),			UnitType.TORQUE,		"T", "2n",	null),
                new DoubleParameterDefinition("torqueMax",				CultureHelperBasic.Inst.GetTranslation("TorqueOutputMax", cult),			UnitType.TORQUE,		"T", "2max",null),
                new DoubleParameterDefinition("torqueEmerg",			CultureHelperBasic.Inst.GetTranslation("EmergencyOutputTorque", cult),		UnitType.TORQUE,		"T", "2emerg",null),
                new DoubleParameterDefinition("torqueNoLoadRun",		CultureHelperBasic.Inst.GetTranslation("TorqueNoLoadRunning", cult),		UnitType.TORQUE,		"T", "012",null),
                new DoubleParameterDefinition("inertia",				CultureHelperBasic.Inst.GetTranslation("InertiaMotorSide", cult),			UnitType.INERTIA,		"I", "1",	null),
                new DoubleParameterDefinition("speedNom",				CultureHelperBasic.Inst.GetTranslation("VelocityNomMotorSide", cult),		UnitType.ROT_VELOCITY,		"ω", "1nom",null),
                new DoubleParameterDefinition("speedMax",				CultureHelperBasic.Inst.GetTranslation("VelocityMaxMotorSide", cult),		UnitType.ROT_VELOCITY,		"ω", "1max",null)
            };

            // EmergencyStopTorque is not checked at load, so a null value is left out below.
            List<double> data = new List<double>
            {
                GearRatio.ValueInSI,
                NrOfGearStages,
                Efficiency.ValueInSI,
                NomOutTorque.ValueInSI,
                MaxOutTorque.ValueInSI,
                EmergencyStopTorque?.ValueInSI ?? 0,
                NoLoadRunningTorque.ValueInSI,
                InertiaMotorSide.ValueInSI,
                NomInputSpeed.ValueInSI,
                MaxInputSpeed.ValueInSI
            };

            // Done before the IP class insertion, which shifts every index by one; after it, index
            // 5 would no longer be the emergency torque.
            if (EmergencyStopTorque == null)
            {
                parDef.RemoveAt(5);
                data.RemoveAt(5);
            }

            bool IPClassSet = false;

            // A placeholder 0 goes into data so that the indexes still line up; the real IP class
            // value is written as text further down.
            if (Model.IPClass != IPClassEnumType.Undefined)
            {
                IPClassSet = true;
                data.Insert(0, 0);
                parDef.Insert(0, new TextParameterDefinition("IPclass", CultureHelperBasic.Inst.GetTranslation("ProtectionClass", cult), UnitType.SCALAR, "", ""));
            }

            if (Model.Mass != null)
            {
                parDef.Add(new DoubleParameterDefinition("mass", CultureHelperBasic.Inst.GetTranslation("Mass", cult), UnitType.MASS, "m", "", null));
                data.Add(Model.Mass.ValueInSI);
            }

            // The collection is created without values and is filled entry by entry below.
            ParameterCollection col = new ParameterCollection(parDef.ToArray(), (double[])null);

            // Index 0 holds either the IP class text or, when there is no IP class, the gear
            // ratio. It is set separately because only the IP class needs a text setter.
            if (IPClassSet)
            {
                Helper.IPClassEnumConverter conv = new Helper.IPClassEnumConverter();
                col.SetTextParameter(0, conv.ConvertTo(this.Model.IPClass, cult), null);        
            }
            else
            {
                col.SetParameter(0, data[0]);
            }

            // Starts at 1 because index 0 has already been set above.
            for (int i = 1; i < data.Count; i++)
            {
                col.SetParameter((uint)i, data[i]);
            }

            return col;
        }

        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            return new ArticleWithQuantity<Gearbox>(this, 1);
        }

        public string Vendor => Model.Vendor;

        public string DimensionSheetLink => Model.DimensionSheetLink;

        public string SizeType  => Model.SizeType;

        public string SeriesType => Model.SeriesType;

        public GearboxDesignType DesignType => Model.DesignType;

        public GearboxOutputGeometry OutputGeometry => Model.OutputGeometry;

        public MDDouble Efficiency => Model.Efficiency;

        public GearboxFlangeModel GetMotorSideFlange()
        {
            return Model.GetMotorSideFlange();
        }

        public MDDouble NomOutTorque => Model.NomOutTorque;

        public MDDouble MaxOutTorque => Model.MaxOutTorque;

        public MDDouble EmergencyStopTorque => Model.EmergencyStopTorque;

        public MDDouble NoLoadRunningTorque => Model.NoLoadRunningTorque;

        public MDDouble NomInputSpeed => Model.NomInputSpeed;

        public MDDouble MaxInputSpeed => Model.MaxInputSpeed;

        public MDDouble InertiaMotorSide => Model.InertiaMotorSide;

        public int NrOfGearStages => Model.NrOfGearStages;

        public MDDouble GearRatio => Model.GearRatio;

        public int GearRatioNumerator => Model.GearRatioNumerator;

        public int GearRatioDenominator => Model.GearRatioDenominator;

        public MDDouble Backlash => Model.Backlash;

        public MDDouble TorsionalRigidity => Model.TorsionalRigidity;

        //0 is hollow, 1 shaftStandard, 2 shaftWithFeatherKey
        public bool hasFeatherKey
        {
            // Returns true only when the shaft option exists in the configuration, is set, and
            // equals ShaftWithFeatherKey.
            get
            {
                // Checked first so GetParameter is never called for a configuration that lacks the
                // shaft option.
                if (!OrderCodeConfiguration.HasParameter(GearboxOrderCode.ShaftOptionName))
                    return false;

                int shaftDefinition = (int)OrderCodeConfiguration.GetParameter(GearboxOrderCode.ShaftOptionName);
                return OrderCodeConfiguration.ParameterIsSet(GearboxOrderCode.ShaftOptionName) && shaftDefinition == (int)ProductShaftType.ShaftWithFeatherKey;
            }
        }
        /// <summary>
        /// The feather-key measurement sheet is combined with the drawing only when a drawing was
        /// found. Otherwise the single drawing lookup result is rendered as it is.
        /// </summary>
        public override ImageSource GetTechnicalDrawing()
        {
            AddFilePool.AddFileSet drawing = AddFilePool.Instance.GetXamlFile(this.Model.DrawingID, DSType.Gearbox);
            if (hasFeatherKey && (drawing != null))
            {
                AddFilePool.AddFileSet measurements = AddFilePool.Instance.GetXamlFile(this.Model.MeasurementFeatherKeyID, DSType.Gearbox);
                return Util.AddFileUtil.GetStackedXamlPicture(drawing, measurements);
            }
            return Util.AddFileUtil.GetXamlPicture(drawing);
        }
        /// <summary>
        /// Builds the note from an order-code-prefixed tolerance text plus an optional feather-key
        /// remark, joined by " / ". With no matching prefix and no feather key, it returns the
        /// empty string.
        /// </summary>
        public override string GetDrawingNote(System.Globalization.CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            string additionalString = "";

            // The more specific prefix must be tested first, because "AG2250…" also starts with
            // "AG" and would otherwise take the general branch.
            if (OrderCode.StartsWith("AG2250"))
            {
                additionalString += string.Format((CultureHelperBasic.Inst.GetTranslation("ToleranceGeneral", cult)), "DIN ISO 2768 cL" );
            }
            else if (OrderCode.StartsWith("AG"))//should be default with more safely implemented vendors
            {
                additionalString += CultureHelperBasic.Inst.GetTranslation("ToleranceWittenstein", cult);
            }

            // When neither tolerance branch matched, the note begins with the separator " / ".
            if(hasFeatherKey)
            {
                additionalString += (" / " + CultureHelperBasic.Inst.GetTranslation("FeatherKeyDrawingNotToScale", cult));
            }
            return additionalString;
        }

        protected override DSType DataSheetType => DSType.Gearbox;
        #region Serializer-Methods
        /// <summary>
        /// XML deserialization entry point: creates an empty gearbox and lets the base class
        /// ReadXml populate it from the reader.
        /// </summary>
        public static Gearbox createArticleFromXml(XmlReader reader)
        {
            Gearbox retVal = new Gearbox();
            retVal.ReadXml(reader);
            return retVal;
        }
        #endregion Serializer-Methods
        #region implement IComparable

        /// <summary>
        /// A null gearbox sorts before any gearbox. Otherwise the order is fully delegated to
        /// GearboxModel.CompareTo.
        /// </summary>
        public int CompareTo(Gearbox cmp)
        {
            if (cmp == null)
            {
                return 1;
            }
            return this.Model.CompareTo(cmp.Model);
        }

        /// <summary>
        /// Null is allowed and passes through as a null Gearbox, so it returns 1. Any other type
        /// throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null && !(obj is Gearbox))
            {
                throw new ArgumentException("Object must be of type Gearbox");
            }
            return CompareTo(obj as Gearbox);
        }
        #endregion

    }

}
