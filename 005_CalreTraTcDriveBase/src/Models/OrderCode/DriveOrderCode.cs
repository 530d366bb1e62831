using System;

using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;


namespace CalreTra.TcDriveBase.Models.OrderCode
{
    /// <summary>
    /// A class defines a specific drive order code.
    /// </summary>
    public class DriveOrderCode : OrderCode
    {
        /// <summary>
        /// For subclasses that supply their own parameter definitions; the general code of the
        /// module is passed to the base unchanged.
        /// </summary>
        protected DriveOrderCode (ParameterDefinition[] paramDef, DriveModuleModel mod) : base(paramDef, mod.GeneralOrderCode, mod)
        {

        }

        
        /// <summary>
        /// Factory function to be used to create the right orderCode-type for the given <b>mod</b>.  
        /// </summary>
        /// <param name="mod">A given DriveModule configuration.</param>
        public static DriveOrderCode CreateDriveOrderCode(DriveModuleModel mod)
        {
            // Dispatches on the prefix of the general code; anything unrecognized gets the plain
            // drive code without parameters.
            var fullOrderCode = mod.GeneralOrderCode;
            if (fullOrderCode.StartsWith("AX5"))
            {
                return new DriveAX5xxxOrderCode(mod);
            }

            // MD8 codes share the AX8 class, which handles their wildcard rules itself.
            if (fullOrderCode.StartsWith("AX8") || fullOrderCode.StartsWith("MD8"))
            {
                return new DriveAX8xxxOrderCode(mod);
            }

            return new DriveOrderCode(mod);
        }

        /// <summary>
        /// Create a special order-code for a drive
        /// </summary>
        private DriveOrderCode(DriveModuleModel mod) : base(createParameterDefinition(mod.GeneralOrderCode), mod.GeneralOrderCode, mod)
        {

        }

        /// <summary>
        /// The DriveModel of the "ArticleModel"
        /// </summary>
        internal DriveModuleModel DriveArticleModel
        {
            // Null when the stored article model is not a DriveModuleModel.
            get { return this.ArticleModel as DriveModuleModel; }
        }

        private static ParameterDefinition[] createParameterDefinition(string orderCode)
        {
            // currently only AX-modules have additional parameters 
            return new ParameterDefinition[0];
        }


        public override string ToString()
        {
            // Without parameters there is no wildcard to fill, so the general code is returned as
            // it stands.
            return GeneralOrderCode;
        }


        protected override string AdditionalDescriptionUnparsed(System.Globalization.CultureInfo cult = null)
        {
            return "";
        }

        protected override void checkParameter(uint idx)
        {
            //no OrderCode-members in this general case  
        }

        /// <summary>
        /// Automatically setting all variables/parameters of some complete OrderCode configuration string.
        /// 
        /// This function sets parameters or params of additional hardware in mounting/install kit lines. 
        /// The combination of hardware must be defined yet in the code AND there muste exist unique combinations for the order code lines. (...otherwise you loose some combis...)
        /// </summary>
        public override bool SetConfigurationFromOrderCode(string orderCode)
        {
            // Only the base parsing applies; no wildcard positions are handled here.
            if (base.SetConfigurationFromOrderCode(orderCode) == true)
            {
                return true;
            }

            return false;
        }
    }
}
