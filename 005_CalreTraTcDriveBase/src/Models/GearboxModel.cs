/*
 * Holds the catalog data of one gearbox and builds it from the database types. CreateGearbox
 * copies the general parameters, then the mechanical parameter set that matches the gearbox's
 * mechanical type. It returns null unless the required mechanical values and the flange key are
 * present. The model serves as its own culture expression, so its description is the database text
 * followed by rated torques, optional backlash and ratio. The drive-side flange is stored only as
 * a key and is looked up in the gearbox pool on request. Models sort by vendor, series, size,
 * ratio, then order code.
 */
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveBase.Models
{
    public class GearboxModel : ArticleModel, Privalix.TcDriveCommon.Culture.ICultureExpression, IComparable, IComparable<GearboxModel>
    {

        /// <summary>
        /// Key of the drive-side flange in the gearbox pool's flange dictionary. It is required by
        /// IsDataConsistent and resolved lazily by GetMotorSideFlange.
        /// </summary>
        string flangeKey = null;

        /// <summary>
        /// New models start in the develop release state with no mass. CreateGearbox then
        /// overwrites the release state from the database.
        /// </summary>
        public GearboxModel()
        {
            ReleaseState = ReleaseEnumType.develop;
            Mass = null;
        }

        /// <summary>
        /// Reads the first run of digits in the string as a code: 0 Collinear/Shaft, 1
        /// Collinear/Flange, 2 Angular/Shaft, 3 Angular/Flange. Example: "type2" gives 2, so
        /// Angular with Shaft output. A string without digits counts as 0. Any code above 3 leaves
        /// both enums at their defaults.
        /// </summary>
        private static void ParseGearboxDataEnums(string data, ref GearboxModel gb)
        {
            //only int part of data string
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(data.ToLower(), @"\d+");
            int dataInt = 0;
            if (m.Success)
            {
                dataInt = int.Parse(m.Value);
            }

            switch (dataInt)
            {
                case 0: //Collinear & Shaft
                    gb.DesignType = GearboxDesignType.Collinear;
                    gb.OutputGeometry = GearboxOutputGeometry.Shaft;
                    break;
                case 1: //Collinear & Flange
                    gb.DesignType = GearboxDesignType.Collinear;
                    gb.OutputGeometry = GearboxOutputGeometry.Flange;
                    break;
                case 2: //Angular & Shaft
                    gb.DesignType = GearboxDesignType.Angular;
                    gb.OutputGeometry = GearboxOutputGeometry.Shaft;
                    break;
                case 3: //Angular & Flange
                    gb.DesignType = GearboxDesignType.Angular;
                    gb.OutputGeometry = GearboxOutputGeometry.Flange;
                    break;
            }

            return;
        }

        /// <summary>
        /// Returns null when mechParams is null or when the consistency check fails. Only the first
        /// mechanical set whose GearboxType equals the gearbox's MechanicalGearboxType is used. If
        /// none matches, the mechanical values stay unset and the check rejects the gearbox.
        /// </summary>
        internal static GearboxModel CreateGearbox(GearboxType gb, string vendorName, MechanicalParametersetType[] mechParams, IReadOnlyDictionary<string, GearboxFlangeModel> flangeModelDict)
        {
            GearboxModel newGear = new GearboxModel();
            newGear.GeneralOrderCode = gb.OrderCode;
            newGear.Vendor = vendorName;
            newGear.SeriesType = gb.SeriesType;
            newGear.SizeType = gb.SizeType;
            newGear.ReleaseState = IArticleUtil.getLocalReleaseDefinition(gb.ReleaseDefinition);
            newGear.DataBaseArticleDescription = IArticleUtil.GetArticleDescription(gb.Name);

            foreach (GearboxParameterType param in gb.Parameter)
            {

                switch (param.Name)
                {

                    case GearboxDataNameType.AdditonalDescriptionNote:
                        newGear.ArticleNote = IArticleUtil.GetArticleAdditionalDescription(param.DataTable);
                        break;
                    case GearboxDataNameType.GearboxConstructionType:
                        ParseGearboxDataEnums(param.Data.Value, ref newGear);
                        break;
                    case GearboxDataNameType.Documentation:
                        newGear.Documentation = new DocumentationStorage(param.DataTable);
                        break;
                    case GearboxDataNameType.CADHyperlink:
                        newGear.StepModelLink = param.Data.Value;
                        break;
                    case GearboxDataNameType.CADFileID:
                        newGear.StepModelID = param.Data.Value;
                        break;
                    case GearboxDataNameType.DrawingHyperlink:
                        newGear.DimensionSheetLink = param.Data.Value;
                        break;
                    case GearboxDataNameType.ImageID:
                        newGear.PictureID = param.Data.Value;
                        break;
                    case GearboxDataNameType.MeasurementSheet:
                        newGear.DrawingID = param.Data.Value;
                        break;
                    case GearboxDataNameType.FeatherKeyMeasurementSheet:
                        newGear.MeasurementFeatherKeyID = param.Data.Value;
                        break;
                    case GearboxDataNameType.HygienicDesign:
                        // Only the exact string "1" marks hygienic design; any other value,
                        // including "true", gives false.
                        newGear.IsHygienicDesign = param.Data.Value == "1";
                        break;
                    case GearboxDataNameType.IPclass:
                        // The integer is cast to the enum without a range check, so an unknown
                        // number becomes an undefined enum value.
                        int res = int.Parse(param.Data.Value);

                        newGear.IPClass = (IPClassEnumType)res;
                        break;
                    // Mass in the general parameter list is ignored. Mass is taken only from the
                    // mechanical parameter set below.
                    case GearboxDataNameType.Mass:
                        break;
                }

            }

            if (mechParams == null)
                return null;

            MechanicalParametersetType mech = mechParams.FirstOrDefault(m => m.GearboxType == gb.MechanicalGearboxType);

            if (mech != null) { 
                foreach (GearboxParameterType param in mech.Parameter)
                {
                    switch (param.Name)
                    {
                        case GearboxDataNameType.Efficiency:
                            newGear.Efficiency = UnitUtil.CreateMDDouble(param.Data);
                            break;

                        case GearboxDataNameType.Backlash:
                            
                            newGear.Backlash = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.EmergencyStopTorque:
                            newGear.EmergencyStopTorque = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.GearRatioNumerator:
                            newGear.GearRatioNumerator = int.Parse(param.Data.Value);
                            break;
                        case GearboxDataNameType.GearRatioDenominator:
                            newGear.GearRatioDenominator = int.Parse(param.Data.Value);
                            break;
                        case GearboxDataNameType.InertiaDriveSide:
                            newGear.InertiaMotorSide = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.MaxInputSpeed:
                            newGear.MaxInputSpeed = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.MaxOutTorque:
                            newGear.MaxOutTorque = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.NomInputSpeed:
                            newGear.NomInputSpeed = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.NomOutTorque:
                            newGear.NomOutTorque = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.NrOfGearStages:
                            newGear.NrOfGearStages = int.Parse(param.Data.Value);
                            break;
                        case GearboxDataNameType.TorsionalRigidity:
                            newGear.TorsionalRigidity = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.NoLoadRunningTorque:
                            newGear.NoLoadRunningTorque = UnitUtil.CreateMDDouble(param.Data);
                            break;
                        case GearboxDataNameType.Mass:
                            newGear.Mass = UnitUtil.CreateMDDouble(param.Data);
                            break;

                    }//end switch

                }//end foreach

            }

            newGear.flangeKey = gb.DriveSideFlangeType;
            
            // Runs after both parameter passes and after flangeKey is set, because it checks
            // values from all three sources.
            if (!newGear.IsDataConsistent())
            {
                return null;
            }


            return newGear;
        }

        /// <summary>
        /// Requires efficiency, inertia, both speeds, all three required torques, the flange key,
        /// and non-zero ratio parts and stage count. Backlash, torsional rigidity, emergency stop
        /// torque and mass are optional. The non-zero denominator keeps GearRatio from dividing by
        /// zero.
        /// </summary>
        private bool IsDataConsistent()
        {
            bool ret = true;

            if (Efficiency == null || GearRatioDenominator == 0 || GearRatioNumerator == 0 || 
                InertiaMotorSide == null || MaxInputSpeed == null || MaxOutTorque == null || 
                flangeKey == null || NoLoadRunningTorque == null || NomInputSpeed == null || 
                NomOutTorque == null || NrOfGearStages == 0)
            {


                ret = false;
            }

            return ret;
        }

        public override string ToString()
        {
            return GeneralOrderCode;
        }

        //Not to be used directly! Use ArticleDescription instead
        private ICultureExpression DataBaseArticleDescription { get; set; }

        /// <summary>
        /// Returns the model itself, so callers get the composed text from GetDescriptionUnparsed
        /// rather than the plain database description.
        /// </summary>
        public override ICultureExpression ArticleDescription { get => this; }

        //this is used to speed DriveBaseUp (Pool) - saves ExtensionLoading - if not true, Extension Loading is done which is a lot slower.
        public override ArticleTypeEnum ArticleType { get => ArticleTypeEnum.Gearbox; }

        //overriding this saves ExtensionLoading - which is a lot slower.
        public override bool IsFromAppDataFolderImported {
            get => false;
        }
        public override IArticle CreateArticle()
        {
            return new Gearbox(this);
        }

        public string Vendor { get; private set; }
        public string MeasurementFeatherKeyID { get; private set; }
        public string DimensionSheetLink { get; private set; }
        public string SizeType { get; private set; }
        public string SeriesType { get; private set; }
        public GearboxDesignType DesignType { get; private set; }
        public GearboxOutputGeometry OutputGeometry { get; private set; }


        public MDDouble Efficiency { get; private set; }


        /// <summary>
        /// Resolves the key against the pool on every call. It returns null when the key is null or
        /// empty, or when the pool has no matching flange.
        /// </summary>
        public GearboxFlangeModel GetMotorSideFlange()
        {
            if (string.IsNullOrEmpty(flangeKey))
                return null;

            GearboxFlangeModel result = null;
            Helper.GearboxPoolExtra.Instance.FlangeModelDict.TryGetValue(flangeKey, out result);
            return result;
        }


        public IPClassEnumType IPClass { get; private set; }
        public bool IsHygienicDesign { get; private set; }

        public MDDouble Mass { get; private set; }
        public MDDouble NomOutTorque { get; set; }
        public MDDouble MaxOutTorque { get; set; }
        public MDDouble EmergencyStopTorque { get; set; }
        public MDDouble NoLoadRunningTorque { get; private set; }
        public MDDouble NomInputSpeed { get; private set; }
        public MDDouble MaxInputSpeed { get; private set; }
        public MDDouble InertiaMotorSide { get; private set; }
        public int NrOfGearStages { get; private set; }
        public MDDouble GearRatio
        {
            // Computed fresh on each access from the two integer parts. Example: numerator 10 over
            // denominator 3 gives about 3.333 as a scalar.
            get => new MDDouble((double)GearRatioNumerator / (double)GearRatioDenominator, new ScalarUnit());
        }

        public int GearRatioNumerator { get; private set; }
        public int GearRatioDenominator { get; private set; }
        public MDDouble Backlash { get; private set; }
        public MDDouble TorsionalRigidity { get; private set; }

        #region implement culture expression
        public string DescriptionUnparsed
        {
            // Uses the UI culture, so the text follows the current interface language rather than
            // a caller-given culture.
            get => GetDescriptionUnparsed(CultureHelperBase.UiCulture);
        }
        public string Description
        {
            get => Privalix.TcDriveCommon.Helper.LaTeXParser.parseDescriptionToSimpleString(DescriptionUnparsed);
        }


        /// <summary>
        /// Non-breaking spaces (char 160) keep each symbol, value and unit on one line. Backlash
        /// and emergency stop torque are not checked at load, so a missing backlash is left out here.
        /// The ratio uses F0, so 3.333 is shown as "i = 3".
        /// </summary>
        public string GetDescriptionUnparsed(CultureInfo cult)
        {
            cult = CultureHelperBase.CheckCulture(cult);

            char n = (char)160;
            StringBuilder desc = new StringBuilder();
            // The database description comes first. The technical data is then appended as
            // comma-separated fields using the M_n/M_b subscript notation, which Description and
            // GetDescription later convert to plain text.
            desc.Append(DataBaseArticleDescription.GetDescriptionUnparsed(cult));
            desc.Append(", M_n" + n.ToString() + "=" + n.ToString());
            // Torques print in SI with two decimals. Example: a nominal torque of 12.5 gives "M_n
            // = 12.50 Nm", with non-breaking spaces.
            desc.Append(String.Format("{0:F2}", NomOutTorque.ValueInSI));
            desc.Append(n.ToString() + "Nm");
            desc.Append(", M_b" + n.ToString() + "=" + n.ToString());
            desc.Append(String.Format("{0:F2}", MaxOutTorque.ValueInSI));
            desc.Append(n.ToString() + "Nm");
            if (Backlash != null)
            {
                desc.Append(", " + CultureHelperBasic.Inst.GetTranslation("Backlash", cult) + n.ToString() + "≤" + n.ToString());
                // Unlike the torques, backlash uses its value in its own unit, which is labelled
                // arcmin.
                desc.Append(String.Format("{0:F2}", Backlash.ValueInUnit));
                desc.Append(n.ToString() + "arcmin");
            }
            desc.Append(", i" + n.ToString() + "=" + n.ToString());
            desc.Append(String.Format("{0:F0}", GearRatio.ValueInSI));

            return desc.ToString();
        }

        public string GetDescription(CultureInfo cult)
        {
            return Privalix.TcDriveCommon.Helper.LaTeXParser.parseDescriptionToSimpleString(GetDescriptionUnparsed(cult));
        }

        #endregion
        #region implement IComparable

        /// <summary>
        /// A null model sorts first. The comparison goes by vendor, series type, size type, gear
        /// ratio and finally order code, and each later key is checked only when all earlier keys
        /// are equal. The string keys use culture-sensitive string CompareTo.
        /// </summary>
        public int CompareTo(GearboxModel cmp)
        {
            if (cmp == null)
            {
                return 1;
            }

            int res = Vendor.CompareTo(cmp.Vendor);
            if (res != 0)
            {
                return res;
            }

            res = SeriesType.CompareTo(cmp.SeriesType);
            if (res != 0)
            {
                return res;
            }

            res = SizeType.CompareTo(cmp.SizeType);
            if (res != 0)
            {
                return res;
            }

            res = GearRatio.CompareTo(cmp.GearRatio);
            if (res != 0)
            {
                return res;
            }

            return GeneralOrderCode.CompareTo(cmp.GeneralOrderCode);

        }

        /// <summary>
        /// Null passes through to the typed overload and returns 1. Any non-GearboxModel throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null && !(obj is GearboxModel))
            {
                throw new ArgumentException("Object must be of type GearboxModel");
            }
            return CompareTo(obj as GearboxModel);
        }
        #endregion
    }

}
