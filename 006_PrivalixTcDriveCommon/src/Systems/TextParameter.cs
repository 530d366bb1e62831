/*
 * Stores a parameter as an unconverted, unitless string, returned unchanged regardless of culture.
 * Text and XML input are both kept verbatim, and a null object value is replaced by an empty
 * string before reaching the base setter.
 */
using System.Globalization;

namespace Privalix.TcDriveCommon.Systems
{
    public class TextParameter : Parameter
    {
        private string textValue;

        public override string GetTextValue(CultureInfo culture = null)
        {
            return textValue;
        }

        public override void SetTextValue(string text, CultureInfo culture = null)
        {
            textValue = text;
        }

        public override object ObjectValue
        {
            get
            {
                return textValue;
            }
            set {
                if (value == null) {
                    value = "";
                }
                base.ObjectValue = value;
            }
        }

        public override void SetXmlValue(string xml)
        {
            // The raw XML string itself becomes the text value, without any parsing.
            SetTextValue(xml, null);
        }

        internal TextParameter(ParameterDefinition def) : base(def)
        {
        }

        protected override bool ParameterUsesUnits
        {
            get
            {
                // Text values carry no unit, unlike the numeric parameters.
                return false;
            }
        }
    }
}
