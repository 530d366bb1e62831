/*
 * Maps string keys to XAML vector symbols stored in the TcDriveManager2UI assembly and hands them
 * to view models as WPF ImageSource objects. The constructor passes two tables to PictureDbBase,
 * which performs the actual lookup: the key-to-resource table and the culture substitution table.
 * The static GetXamlPic and PictureNames reach that base through the Inst accessor, which casts
 * whatever GetInstance returns for this type. Callers can pass the PicKey_ constants, but several
 * entries are registered under literal keys with no constant, so code using those must repeat the
 * exact spelling.
 */
using Privalix.TcDriveUICommon.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.Resources
{
    /// <summary>
    /// A databank for the images used in this module by the view models.
    /// </summary>
    public class PictureDb : PictureDbBase
    {
        #region PictureKeys

        /// <summary>
        /// Each constant's value is the exact dictionary key used in Pictures, so changing a value
        /// changes what every caller has to look up.
        /// </summary>
        internal const string PicKey_Advanced = "Advanced";

        internal const string PicKey_Connectivity = "Connectivity";

        internal const string PicKey_Diagnostics = "Diagnostics";

        /// <summary>
        /// Some key texts contain spaces, such as "Run motor", and must still match the table entry
        /// character for character.
        /// </summary>
        internal const string PicKey_Run_Motor = "Run motor";

        internal const string PicKey_Scaling = "Scaling";

        internal const string PicKey_Basic_settings = "Basic settings";

        internal const string PicKey_Tune_drive = "Tune drive";

        internal const string PicKey_Block_diagram = "Block diagram";

        internal const string PicKey_Power_supply_settigns = "Power supply settings";

        internal const string PicKey_Device_info = "Device info";

        internal const string PicKey_Brake_resistor_settings = "Brake resistor settings";

        internal const string PicKey_disable = "disable";

        internal const string PicKey_picture = "picture";

        internal const string PicKey_TcIoSymbol = "TcIoSymbol";

        internal const string PicKey_TcMotionSymbol = "TcMotionSymbol";

        internal const string PicKey_Check = "Check";

        internal const string PicKey_errorSymbol = "errorSymbol";

        internal const string PicKey_warningSymbol = "warningSymbol";

        internal const string PicKey_undefinedSymbol = "undefinedSymbol";

        #endregion

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="PictureDb"/> class.
        /// </summary>
        protected PictureDb()
            : base(Pictures(), Substitutes())
        { }

        #endregion

        #region Outer API

        /// <summary>
        /// Gets an image from the db by a given name.
        /// </summary>
        /// <param name="name">The filter for the images to select.</param>
        /// <returns>An image used by the view models.</returns>
        public static ImageSource GetXamlPic(string name)
        {
            // Resolves the name through the instance returned by Inst. What happens for an unknown
            // name is decided by PictureDbBase, not here.
            return Inst.GetPictureInternal(name);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets an instance of the picture database (singleton).
        /// </summary>
        private static PictureDb Inst { get { return GetInstance(typeof(PictureDb)) as PictureDb; } }

        /// <summary>
        /// Get the picture names from the picture database.
        /// </summary>
        public static IList<string> PictureNames { get { return Inst.PictureNamesInternal; } }

        #endregion

        #region Hard linked resouces

        /// <summary>
        /// Defines all the content of this database (build hard linked from all the pic stuff).
        /// </summary>
        /// <remarks>
        /// Use this example for demonstration:
        ///     <see cref="PictureDbBase.PicStruct"/>
        ///     <see cref="PictureDbBase.Animation"/>
        /// </remarks>
        /// <returns>A <see cref="Dictionary{T,TU}"/> of pictures and animations with all the properties to access/play them.</returns>
        private static Dictionary<string, PictureDbBase.PicStruct> Pictures()
        {
            // Each PicStruct pairs a pack URI of a XAML file inside the TcDriveManager2UI assembly
            // with a second string that PictureDbBase uses alongside it. The key is what callers
            // pass to GetXamlPic. Several keys share one resource: Tune drive and Block diagram
            // both point to tunedriveSymbol, and inertiaCalculator and inertiaMassCalcSymbol point
            // to the same inertia entry. The collection initializer throws ArgumentException on a
            // duplicate key, so adding an existing key makes building the table fail. For
            // TcIoSymbol, TcMotionSymbol and undefinedSymbol, the constant also serves as the
            // second string, so changing its value changes both.
            return new Dictionary<string, PictureDbBase.PicStruct> 
            {
                { PicKey_Advanced, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/advancedSymbol.xaml", "advancedSymbol")},
                { PicKey_Connectivity, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/connectionSymbol.xaml", "connectionSymbol") },
                { PicKey_Diagnostics, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/diagnosticSymbol.xaml", "diagnosticSymbol")},
                { PicKey_Run_Motor, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/motorSymbol.xaml", "motorSymbol")},
                { PicKey_Scaling, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/motorScalingSymbol.xaml", "motorScalingSymbol")},
                { PicKey_picture, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/pictureSymbol.xaml", "pictureSymbol")},
                { PicKey_Basic_settings, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/settingsSymbol.xaml", "settingsSymbol")},
                { PicKey_Tune_drive, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/tunedriveSymbol.xaml", "tunedriveSymbol")},
                { PicKey_Block_diagram, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/tunedriveSymbol.xaml", "tunedriveSymbol")},
                { PicKey_Power_supply_settigns, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/powersupplySymbol.xaml", "powersupplySymbol")},
                { PicKey_Device_info, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/informationSymbol.xaml", "informationSymbol")},
                { PicKey_Brake_resistor_settings, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/brakeresistorSymbol.xaml", "brakeresistorSymbol")},
                { PicKey_disable, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/disableSymbol.xaml", "disableSymbol")},
                { PicKey_TcIoSymbol, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/TcIoSymbol.xaml", PicKey_TcIoSymbol)},
                { PicKey_TcMotionSymbol, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/TcMotionSymbol.xaml", PicKey_TcMotionSymbol)},
                { PicKey_Check, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/CheckSymbol.xaml", "checkSymbol")},
                { "VisibilitySymbol", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/visibilitySymbol.xaml", "visibilitySymbolPicture")},
                { "VisibilityWhiteSymbol", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/visibilitySymbolWhite.xaml", "visibilitySymbolWhitePicture")},
                { "RefreshSymbol", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/refreshSymbol.xaml", "refreshSymbol")},
                { "RefreshSymbolWhite", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/refreshSymbolWhite.xaml", "refreshSymbolWhite")},
                { PicKey_undefinedSymbol, new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/undefinedSymbol.xaml", PicKey_undefinedSymbol)},
                { "inertiaCalculator", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/inertiaMassCalcSymbol.xaml", "inertiaMassCalcSymbolPicture") },
                { "inertiaMassCalcSymbol", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/inertiaMassCalcSymbol.xaml", "inertiaMassCalcSymbolPicture") },
                { "SS1wSTO", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/Safety/AX8xxx/SS1wSTO.xaml", "SS1wSTO")},
                { "SS2wSOS", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/Safety/AX8xxx/SS2wSOS.xaml", "SS2wSOS")},
                { "SLS", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/Safety/AX8xxx/SLS.xaml", "SLS")},
                { "SSM", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/Safety/AX8xxx/SSM.xaml", "SSM")},
                { "SSR", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/Safety/AX8xxx/SSR.xaml", "SSR")},
                { "SLP", new PictureDbBase.PicStruct("/TcDriveManager2UI;component/Resources/symbols/Safety/AX8xxx/SLP.xaml", "SLP")}
            };
        }



        /// <summary>
        /// Method to define substitute-cultures to use the same language key for similar cultures.<br/>
        ///   For example: en-GB, en-AU ... can be substituted with en-US<br/>
        ///                de-CH, de-ZA ... can substituted with de-DE<br/>
        /// </summary>
        /// <returns>A list of substituted culture's.</returns>
        private static Dictionary<string, string> Substitutes()
        {
            // Maps a culture name to a key string handed to PictureDbBase as its substitution
            // table. Only en-US and de-DE are listed; how other cultures fall back is left to the
            // base class.
            return new Dictionary<string, string>
                {
                    { "en-US", "cultureLCID1033" },
                    { "de-DE", "cultureLCID1031" }
                };
        }

        #endregion
    }
}
