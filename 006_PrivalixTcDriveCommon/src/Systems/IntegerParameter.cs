/*
 * Holds a unitless integer, set directly or from an expression text. The text is parsed in one
 * culture, evaluated, and the result is truncated to int.
 */
using Privalix.TcDriveCommon.FcnParse;

namespace Privalix.TcDriveCommon.Systems
{
    internal class IntegerParameter : Parameter
    {
        private int val;
        internal IntegerParameter(ParameterDefinition def) : base(def) { }

        protected override bool ParameterUsesUnits
        {
            get { return false; }
        }

        public override double Value
        {
            get
            {
                return val;
            }
            set
            {
                // The cast truncates toward zero, so 3.9 stores 3.
                val = (int)value;
            }
        }

        public override int IntValue
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
            }
        }

        public override string GetTextValue(System.Globalization.CultureInfo culture = null)
        {
            culture = culture == null ? System.Globalization.CultureInfo.CurrentCulture : culture;
            return val.ToString(culture.NumberFormat);
        }

        public override void SetTextValue(string text, System.Globalization.CultureInfo culture = null)
        {
            culture = culture == null ? System.Globalization.CultureInfo.CurrentCulture : culture; ;

            // There is no fallback to other cultures, so a parse error reaches the caller and the
            // old value stays.
            ParseNode parseNode = ParseNode.Parse(text, culture, true);
            val = (int)parseNode.Evaluate(ProjectGUID);
        }

        public override object ObjectValue
        {
            get
            {
                return val;
            }
            set
            {
                base.ObjectValue = value;
            }
        }

        public override void SetXmlValue(string xml)
        {
            // No culture is passed, so XML values are parsed in the current culture.
            SetTextValue(xml);
        }
    }
}
