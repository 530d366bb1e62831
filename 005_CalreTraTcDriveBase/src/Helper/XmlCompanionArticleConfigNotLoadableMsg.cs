/*
 * Builds a one-line message about an article whose configuration could not be loaded. It reads
 * translated site type, quoted site, translated article type and quoted order code, for example
 * SiteType "S", Site "A1", ArticleType "T", OrderCode "X7" gives "<S translated> 'A1': <T
 * translated> 'X7'".
 */
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using System.Globalization;


namespace CalreTra.TcDriveBase.Helper
{
    public class XmlCompanionArticleConfigNotLoadableMsg : IXmlReaderCompanionMessage
    {
        /// <summary>
        /// Only the order code comes from the constructor. The other three properties start null
        /// and are left for the caller to set before the message is formatted.
        /// </summary>
        public XmlCompanionArticleConfigNotLoadableMsg(string orderCode)
        {
            OrderCode = orderCode;
            ArticleType = null;
            Site = null;
            SiteType = null;
        }

        public string OrderCode { get; set; }

        public string ArticleType { get; set; }

        public string Site { get; set; }

        public string SiteType { get; set; }

        public override string ToString()
        {
            return ToString(null);
        }

        public string ToString(CultureInfo cult)
        {
            return CultureHelperBasic.Inst.GetTranslation(SiteType, cult) + " '" + Site + "': " + CultureHelperBasic.Inst.GetTranslation(ArticleType, cult) + " '" + OrderCode + "'";
        }
    }
}
