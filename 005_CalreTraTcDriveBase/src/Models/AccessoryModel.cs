/*
 * Defines the accessory kinds as value/name pairs with a two-way map to the group-type strings
 * found in accessory definitions, and the abstract base model that builds a concrete accessory
 * model from such a definition. CreateAccessoryModel looks up the definition's group type in that
 * map and creates the matching subclass. It then copies the shared parameters (order code, release
 * state, description, documentation, picture, step file, mass) and lets the subclass read its own
 * data through InitializeModel. A model that fails IsDataConsistent is rejected. Models sort first
 * by accessory kind value, then by order code.
 */
using System;
using System.Globalization;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.Resources;
using System.Collections.Generic;
using CalreTra.TcDriveBase.Util;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Enumeration für die einzelnen Zubehör-Arten.
    /// </summary>
    public class AccessoryTypeEnum : Privalix.TcDriveCommon.Helper.Enumeration
    {
        /// <summary>
        /// Each kind pairs a const uint, which CreateAccessoryModel can use as a switch case label,
        /// with a static instance holding the same value; the two must stay equal.
        /// </summary>
        public const uint DriveAccessoryValue = 0;
        public static readonly AccessoryTypeEnum DriveAccessory = new AccessoryTypeEnum(DriveAccessoryValue, "DriveAccessory");

        public const uint DCLinkAccessoryValue = 1;
        public static readonly AccessoryTypeEnum DCLinkAccessory = new AccessoryTypeEnum(DCLinkAccessoryValue, "DCLinkAccessory");

        public const uint MotorChokeValue = 2;
        public static readonly AccessoryTypeEnum MotorChoke = new AccessoryTypeEnum(MotorChokeValue, "MotorChoke");

        public const uint CableAccessoryValue = 3;
        public static readonly AccessoryTypeEnum CableAccessory = new AccessoryTypeEnum(CableAccessoryValue, "CableAccessory");

        public const uint LinearMotorSecondaryPartValue = 4;
        /// <summary>
        /// nameof gives the display name "LinearMotorSecondaryPart", the same string this kind uses
        /// as its group type in Enum2GroupType.
        /// </summary>
        public static readonly AccessoryTypeEnum LinearMotorSecondaryPart = new AccessoryTypeEnum(LinearMotorSecondaryPartValue, nameof(LinearMotorSecondaryPart));

        public const uint BrakeResistanceAccessoryValue = 5;
        public static readonly AccessoryTypeEnum BrakeResistanceAccessory = new AccessoryTypeEnum(BrakeResistanceAccessoryValue, "BrakeResistanceAccessory");

        public const uint MotorAccessoryValue = 6;
        public static readonly AccessoryTypeEnum MotorAccessory = new AccessoryTypeEnum(MotorAccessoryValue, "MotorAccessory");

        /// <summary>
        /// CreateAccessoryModel reads this map in reverse, from group-type string to value, so a
        /// definition whose group string is not listed here yields no model.
        /// </summary>
        public static Privalix.TcDriveCommon.Collections.Dictionary2Way<uint, string> Enum2GroupType =
            new Privalix.TcDriveCommon.Collections.Dictionary2Way<uint, string>(
                new Dictionary<uint, string> {
                    { DriveAccessory.Value, "AccessoriesDrive"},
                    { DCLinkAccessory.Value, "AccessoriesDCLink"},
                    { MotorChoke.Value, "MotorChoke"},
                    { CableAccessory.Value, "AccessoriesCable"},
                    { LinearMotorSecondaryPart.Value, nameof(LinearMotorSecondaryPart)},
                    { BrakeResistanceAccessory.Value, "AccessoriesBrakeResistance"},
                    { MotorAccessory.Value, "AccessoriesMotor"}
                });

        public AccessoryTypeEnum() { }
        /// <summary>
        /// Used by the static instances above to set each value and display name.
        /// </summary>
        private AccessoryTypeEnum(uint value, string dispName) : base(value, dispName) { }
    }

    /// <summary>
    /// Basisklasse für alle Zubehörmodelle.
    /// </summary>
    public abstract class AccessoryModel : ArticleModel, IArticleModel, IComparable, IComparable<AccessoryModel>
    {
        /// <summary>
        /// Each subclass fixes its kind here; CompareTo uses its value as the primary sort key.
        /// </summary>
        public abstract AccessoryTypeEnum AccType { get; }

        #region AccessoryModel factory methods

        /// <summary>
        /// Standard-Konstruktor für Zubehörmodell.
        /// </summary>
        protected AccessoryModel()
            : base()
        {
            // This is only the initial value: CreateAccessoryModel overwrites it from the
            // definition's release definition.
            this.ReleaseState = ReleaseEnumType.release;
        }
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Masse des Zubehöres.
        /// </summary>
        private MDDouble mass;
        /// <summary>
        /// Assigned only by CreateAccessoryModel, and only when the definition has a Mass
        /// parameter; otherwise the field keeps its default.
        /// </summary>
        public MDDouble Mass
        {
            get { return mass; }
        }

        /// <summary>
        /// Typ des Artikels (Antrieb, Verbindungs- oder Zubehörkomponente).
        /// </summary>
        public override ArticleTypeEnum ArticleType
        {
            get { return ArticleTypeEnum.Accessory; }
        }

        /// <summary>
        /// Bestimmt, ob das Accessory-Modell vom AppData-Ordner importiert wurde.
        /// </summary>
        public override bool IsFromAppDataFolderImported
        {
            // Accessory models report false here.
            get { return false; }
        }
        #endregion

        #region AccessoryModel methods

        /// <summary>
        /// Erzeugt das Zubehörmodell anhand der übergebenen Zubehörelementdefiniton.
        /// </summary>
        /// <param name="type">Zubehörelementdefiniton, mit deren Hilfe das Zubehörmodell erstellt werden soll.</param>
        internal static AccessoryModel CreateAccessoryModel(AccessoryType type)
        {
            AccessoryModel model = null;
            // Starts at 0, which equals DriveAccessoryValue, but the switch only runs when
            // TryGetKey succeeds, so a failed lookup cannot produce a drive accessory.
            uint accEnumValue = 0;
            if (AccessoryTypeEnum.Enum2GroupType.TryGetKey(type.GroupType, out accEnumValue))
            {
                // Every value in Enum2GroupType has a case here; a value added to the map without
                // a case would leave model null.
                switch (accEnumValue)
                {
    #region Group - AccessoriesDrive
                    case AccessoryTypeEnum.DriveAccessoryValue:
                        model = new DriveAccessoryModel();
                        break;
    #endregion

    #region Group - AccessoriesDCLink
                    case AccessoryTypeEnum.DCLinkAccessoryValue:
                        model = new DcLinkAccessoryModel();
                        break;
    #endregion

    #region Group - MotorChoke
                    case AccessoryTypeEnum.MotorChokeValue:
                        model = new MotorChokeModel();
                        break;
    #endregion

                    case AccessoryTypeEnum.BrakeResistanceAccessoryValue:
                        model = new BrakeResistanceAccessoryModel();
                        break;

    #region Group - AccessoriesCable
                    case AccessoryTypeEnum.CableAccessoryValue:
                        model = new CableAccessoryModel();
                        break;
    #endregion

    #region Group - LinearMotorSecondaryPart
                    case AccessoryTypeEnum.LinearMotorSecondaryPartValue:
                        model = new LinearMotorSecondaryPartModel();
                        break;
    #endregion
                    case AccessoryTypeEnum.MotorAccessoryValue:
                        model = new MotorAccessoryModel();
                        break;
                }
            }

            // An unknown group type ends here, so callers must handle a null result.
            if (model == null)
            {
                return null;
            }

            model.GeneralOrderCode = type.OrderCode;
            model.ReleaseState = IArticleUtil.getLocalReleaseDefinition(type.ReleaseDefinition);
            model.ArticleDescription = IArticleUtil.GetArticleDescription(type.Name);
            // Starts as empty documentation and is replaced only if a Documentation parameter
            // follows.
            model.Documentation = new DocumentationStorage();
            // Parameters are applied in order, so a repeated name overwrites the earlier value;
            // names not handled here are ignored at this stage and left to InitializeModel.
            foreach (AccessoryParameterType parameter in type.Parameter)
            {
                switch (parameter.Name)
                {
    #region General
                    case AccessoryDataNameType.AdditonalDescriptionNote:
                        model.ArticleNote = IArticleUtil.GetArticleAdditionalDescription(parameter.DataTable);
                        break;

                    case AccessoryDataNameType.ImageID:
                        model.PictureID = parameter.Data.Value;
                        break;

                    case AccessoryDataNameType.StepFile:
                        model.StepModelLink = parameter.Data.Value;
                        break;
                    case AccessoryDataNameType.StepFileId:
                        model.StepModelID = parameter.Data.Value;
                        break;
                    case AccessoryDataNameType.MeasurementSheet:
                        model.DrawingID = parameter.Data.Value;
                        break;
                    case AccessoryDataNameType.Documentation:
                        model.Documentation = new DocumentationStorage(parameter.DataTable);
                        break;
                    case AccessoryDataNameType.Mass:
                        // Parsed with the invariant culture, so "12.5" reads as 12.5 under any UI
                        // culture; text that is not a number throws FormatException out of
                        // CreateAccessoryModel.
                        model.mass = new MDDouble(double.Parse(parameter.Data.Value, CultureInfo.InvariantCulture), new MassUnit());
                        break;
    #endregion
                }
            }

            // Runs after the shared fields are set, so the subclass can read them, and before the
            // consistency check that judges the finished model.
            model.InitializeModel(type);

            // A model that fails its check is discarded rather than returned partly filled.
            if (!model.IsDataConsistent())
            {
                return null;
            }

            return model;
        }

        protected abstract bool IsDataConsistent();
        protected abstract void InitializeModel(AccessoryType type);

        /// <summary>
        /// Erzeugt einen neuen Zubehörartikel anhand des Zubehörmodells.
        /// </summary>
        public override IArticle CreateArticle()
        {
            return new Accessory(this);
        }

        /// <summary>
        /// Diese Funktion führt einen Vergleich der momentanen mit dem aktuell
        /// übergebenen Instanz und gibt einen ganzzahligen Wert in Abhängigkeit
        /// des Ergebnisses zurück.
        /// ACHTUNG! Mit -1 wird dargestellt, dass die aktuelle Instanz kleiner
        /// als die übergebene ist. 0 bedeutet Gleichheit und 1 zeigt an, dass
        /// die aktuelle Instanz größer als die übergebene ist. 
        /// </summary>
        /// <param name="cmp">Zu vergleichendes Objekt</param>
        public int CompareTo(AccessoryModel cmp)
        {
            // A null argument sorts before every model.
            if (cmp == null)
            {
                return 1;
            }

            // Kinds compare by value: a MotorChoke (2) sorts before a CableAccessory (3) whatever
            // their order codes.
            int result = AccType.Value.CompareTo(cmp.AccType.Value);
            if (result != 0)
            {
                return result;
            }

            // Only models of the same kind reach this point, where the order code decides.
            return this.GeneralOrderCode.CompareTo(cmp.GeneralOrderCode);
        }

        /// <summary>
        /// Vergleicht das Objekt mit der aktuellen Instanz.
        /// </summary>
        /// <param name="obj">Objekt, das mit der aktuellen Instanz verglichen werden soll.</param>
        public int CompareTo(object obj)
        {
            // Null is passed on to the typed overload, which returns 1; any other non-accessory
            // object throws.
            if (obj != null && !(obj is AccessoryModel))
                throw new ArgumentException("Object must be of type AccessoryModel");
            return this.CompareTo(obj as AccessoryModel);
        }
        #endregion

    }
}
