/*
 * Maps each article type to a translation key and returns that key translated for a culture, after
 * passing the culture through CultureHelperBase.CheckCulture.
 */
using System.Collections.Generic;
using Privalix.TcDriveCommon.Culture;
using System.Globalization;

namespace CalreTra.TcDriveBase.Models
{
    public static class ArticleType
    {

        /// <summary>
        /// Keys are not always the enum names: Gearbox maps to "GearBox" and Feedback maps to
        /// "FeedbackSystem".
        /// </summary>
        private static readonly Dictionary<ArticleTypeEnum, string> translation = new Dictionary<ArticleTypeEnum, string> {
                { ArticleTypeEnum.Motor,"Motor"},
                { ArticleTypeEnum.Drive,"Drive"},
                { ArticleTypeEnum.Gearbox,"GearBox"},
                { ArticleTypeEnum.Cable,"Cable"},
                { ArticleTypeEnum.BrakeResistance,"BrakeResistance"},
                { ArticleTypeEnum.Accessory,"Accessory"},
                { ArticleTypeEnum.Feedback ,"FeedbackSystem"}};


        static public string getName(ArticleTypeEnum artType, CultureInfo cult=null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            // The dictionary indexer throws KeyNotFoundException for any ArticleTypeEnum value
            // that has no entry above.
            return CultureHelperBasic.Inst.GetTranslation(translation[artType],cult);
        }
    }
}
