/*
 * Declares the shared contracts and enums for catalog articles. IArticle exposes order codes,
 * descriptions, nominal data and access to pictures, drawings, documentation, step files and ECAD
 * macros, and IArticleWithQuantity adds a count on top of a general article. Motor interfaces
 * stack PMSM, rotary and linear data on IMotorAddData, each also requiring IArticle and
 * IXmlSerializable. IArticleXmlReader splits XML loading into child-element,
 * order-code-configuration and finalization calls, and IArticleModel holds an article's general
 * data and creates IArticle instances from it.
 */
using System;
using System.Globalization;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using System.Xml;
using System.Xml.Serialization;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// The bit values combine with bitwise OR. INTERNALEXTERNAL is its own bit, 4, not INTERNAL |
    /// EXTERNAL, which is 3. NONE is 0, so test it by equality rather than with HasFlag.
    /// </summary>
    [Flags]
    public enum BrakeResistanceOption
    {
        NONE = 0,
        INTERNAL = 1,
        EXTERNAL = 2,
        INTERNALEXTERNAL = 4
    }

    public enum FlangeType
    {
        A_FLANGE = 0,
        B_FLANGE = 1
    }

    /// <summary>
    /// The composite members are unions of the single bits: AllPlanetary 3 = 1 | 2, AllAngle 12 = 4
    /// | 8, and ALL 15 covers all four. For example, (value &amp; AllAngle) != 0 matches either
    /// angle variant.
    /// </summary>
    [Flags]
    public enum GearboxConstructionType
    {
        PlanetaryFlange = 1,
        PlanetaryShaft = 2,
        AllPlanetary = 3,
        AngleFlange = 4,
        AngleShaft = 8,
        AllAngle = 12,
        ALL = 15
    }

    public interface IArticle
    {
        OrderCode.OrderCode OrderCodeConfiguration { get; }
        string OrderCode { get; }
        string GeneralOrderCode { get; }
        ArticleTypeEnum ArticleType { get; }
        IArticleModel GeneralModel { get; }
        ICultureExpression ArticleDescription { get; }
        ICultureExpression ArticleNote { get; }
        ReleaseEnumType ReleaseState { get; }
        bool IsFromAppDataFolderImported { get; }
		ParameterCollection GetNominalData(CultureInfo cult = null);
        /// <summary>
        /// Produces the quantity-carrying form of this article, whose GeneralArticle refers back to
        /// an article.
        /// </summary>
        IArticleWithQuantity CreateIArticleWithQuantity();
        bool HasPicture { get; }
        System.Windows.Media.ImageSource GetPicture(PictureFileType type = PictureFileType.Png);

        System.Windows.Media.ImageSource GetTechnicalDrawing();//Für den Hauptteil eine Zeichnung vorhanden
        string GetDrawingNote(CultureInfo cult = null);//Text zu der Zeichnung des Hauptteils
        bool HasDocumentation { get; }
        string StoreDocumentation(string filename, CultureInfo cult = null);
        string StoreDocumentationToDir(string dir, CultureInfo cult = null);
        string GetDocumentationHyperlink(CultureInfo cult);

        string StoreStepfile(string filename);
        string StoreStepfileToDir(string dir);
        bool HasStepfile { get; }
        string GetStepfileHyperlink();

        bool HasEcadMacro { get; }
        string GetEcadMacroHyperlink();
    }

    /// <summary>
    /// Usable wherever an IArticle is expected. Quantity is unsigned, so it cannot hold a negative
    /// count.
    /// </summary>
    public interface IArticleWithQuantity : IArticle
    {
        IArticle GeneralArticle { get; }
        uint Quantity { get; set; }


    }

    public enum ArticleTypeEnum
    {
        Motor,
        Drive,
        Gearbox,
        Cable,
        BrakeResistance,
        Accessory,
        Feedback
    }


    /// <summary>
    /// Visible only inside this assembly. It groups infeed, capacitance, chopper, bleeder and
    /// regenerator data behind one contract. Only mains supply type, mains voltage and chopper
    /// threshold are settable; the allowed and min/max values sit alongside them as read-only data.
    /// </summary>
    internal interface IDriveModule
        {
            MainSupplyType InfeedMainsSupply { get; set; }
            MDDouble InfeedMainsSupplyVoltage { get; set; }
            MDDouble InfeedDCLinkVoltage { get; }
            MDDouble CapacitanceStorableEnergy { get; }
            MDDouble ChopperThresholdVoltage { get; set; }

            DriveFunctionType Type { get; }
            bool isPowerSupply { get; }
            bool isCapacitance { get; }
            bool isAxisModule { get; }
            bool isChopper { get; }
            bool isBrakingModule { get; }
            bool isRegenerator { get; }
            MDDouble InfeedContCurrent { get; }
            MDDouble InfeedPeakCurrent { get; }
            MDDouble InfeedEfficiency { get; }
            MainSupplyType InfeedAllowedMainsSupply { get; }
            MDDouble InfeedAllowedMinSupplyVoltage { get; }
            MDDouble InfeedAllowedMaxSupplyVoltage { get; }
            MDDouble Capacitance { get; }
            MDDouble ChopperContPower { get; }
            MDDouble ChopperPeakPower { get; }
            MDDouble ChopperMinThresholdVoltage { get; }
            MDDouble ChopperMaxThresholdVoltage { get; }
            MDDouble ChopperEfficiency { get; }
            BrakeResistanceOption ChopperBrakeResistanceOption { get; }
            MDDouble BleederResistance { get; }
            MDDouble BleederContPower { get; }
            /// <summary>
            /// Unlike the other members, the duty cycle is passed as a plain double, not an
            /// MDDouble.
            /// </summary>
            MDDouble getBleederPeakPower(double dutyCycle);
            bool RegeneratorIsAllowedMainsSupply(MDDouble voltage, MainSupplyType supplytype);
            MDDouble MinimalSetableDCLinkVoltage { get; }
            MDDouble MaximalSetableDCLinkVoltage { get; }
        }


    /// <summary>
    /// Exposes separate motor models for the braked and unbraked variants.
    /// IHasPmsmMotorModelWithoutBrake below has a single model.
    /// </summary>
    public interface IHasPmsmMotorModelWithBrake
    {
        SynchronAcMotorModel PmsmMotorModelWithoutBrake { get; }
        SynchronAcMotorModel PmsmMotorModelWithBrake { get; }
    }


    public interface IHasPmsmMotorModelWithoutBrake
    {
        SynchronAcMotorModel PmsmMotorModel { get; }
    }

    /// <summary>
    /// Re-listing IArticle and IXmlSerializable is allowed even though IMotorAddData already brings
    /// them in. ShaftOption is read-only here, but settable in IRotaryPmsmAddData.
    /// </summary>
    internal interface IGetNomDataRotaryPmsm : IMotorAddData, IArticle, IXmlSerializable
    {
        SynchronAcMotorModel MotorModelWithoutBrake { get; }
        SynchronAcMotorModel MotorModelWithBrake { get; }
        PrivalixMotorShaft ShaftOption { get; }

    }

    public interface IMotorAddData : IArticle, IXmlSerializable
    {
        MotorAddDataModel BaseModel { get; }
    }



    public interface IPmsmMotorAddData : IMotorAddData, IArticle, IXmlSerializable
    {
        SynchronAcMotorModel MotorModel { get; }
    }

    public interface IRotaryMotorAddData : IMotorAddData, IArticle, IXmlSerializable
    { 
        RotaryMotorAddDataModel RotaryMotorModel { get; }

        MDDouble MotorLength { get; }
    }

    /// <summary>
    /// HasBrake is a nullable bool, so null is a third state distinct from false.
    /// </summary>
    public interface IRotaryPmsmAddData : IPmsmMotorAddData, IMotorAddData, IArticle, IXmlSerializable, IRotaryMotorAddData
    {
        bool? HasBrake { get; set; }

        bool HasFeatherKey { get; }

        PrivalixMotorShaft ShaftOption { get; set; }
    }

    public interface ILinearMotorAddData : IPmsmMotorAddData, IMotorAddData, IArticle, IXmlSerializable
    {
        MDDouble Mass { get; }
        MDDouble ForceStandstill { get; }
        MDDouble ForcePeak { get; }
        MDDouble VelocityRated { get; }
        MDDouble ForceRated { get; }
    }


    /// <summary>
    /// A value type, so assignment copies both fields. The attribute marks its public fields x and
    /// y for runtime serialization.
    /// </summary>
    [Serializable()]
    public struct MDDoublePair
    {
        public MDDouble x;
        public MDDouble y;
    };



    /// <summary>
    /// Both ReadOrderCodeConfig and FinalizeReadArticle receive the general and the unique order
    /// code. ModelIsInitialized and ReadOrderCode expose the reader's state after those calls.
    /// </summary>
    public interface IArticleXmlReader : IArticle
    {
        void ReadChildElements(XmlReader reader);
        void ReadOrderCodeConfig(XmlReader reader, string orderCode, string uniqueOrderCode);
        void FinalizeReadArticle(string orderCode, string uniqueOrderCode);
        bool ModelIsInitialized { get; }
        string ReadOrderCode { get; }
    }

    /// <summary>
    /// Mirrors IArticle's descriptive members plus UniqueOrderCode. CreateArticle turns the model
    /// into an IArticle, whose GeneralModel refers to a model again.
    /// </summary>
    public interface IArticleModel
    {

        string GeneralOrderCode { get; }
        string UniqueOrderCode { get; }

        ICultureExpression ArticleDescription { get; }

        ICultureExpression ArticleNote { get; }

        ArticleTypeEnum ArticleType { get; }

        ReleaseEnumType ReleaseState { get; }

        bool IsFromAppDataFolderImported { get; }

        IArticle CreateArticle();

    }



    public enum PicturePerspective { Orthogonal, Front }
    /// <summary>
    /// PictureFileType supplies GetPicture's default, Png.
    /// </summary>
    public enum PictureFileType { Png, Jpg }
}
