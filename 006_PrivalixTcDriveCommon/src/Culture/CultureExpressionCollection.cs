/*
 * Joins the texts of several culture expressions into one. Each child is asked for its unparsed
 * text in the same culture, and the results are appended in list order with no separator. Only the
 * joined text goes through LaTeXParser, not each part on its own.
 */
using Privalix.TcDriveCommon.Helper;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Privalix.TcDriveCommon.Culture
{
    public class CultureExpressionCollection : ICultureExpression
    {
        private IList<ICultureExpression> expressions;

        public CultureExpressionCollection(IList<ICultureExpression> expressions)
        {
            this.expressions = expressions;
        }

        public string DescriptionUnparsed => GetDescriptionUnparsed(CultureHelperBase.UiCulture);

        public string Description => LaTeXParser.parseDescriptionToSimpleString(DescriptionUnparsed);

        public string GetDescriptionUnparsed(CultureInfo cult)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            StringBuilder description = new StringBuilder();

            // An empty list yields an empty string; each child applies its own fallbacks for the
            // culture.
            foreach (var expr in expressions)
            {
                description.Append(expr.GetDescriptionUnparsed(cult));
            }

            return description.ToString();
        }

        public string GetDescription(CultureInfo cult)
        {
            return LaTeXParser.parseDescriptionToSimpleString(GetDescriptionUnparsed(cult));
        }
    }
}
