/*
 * Holds a unitless double, set directly or from an expression text. The text is parsed with the
 * given culture and then with each supported culture until one succeeds. It is then evaluated
 * against the project GUID.
 */
namespace Privalix.TcDriveCommon.Systems
{
    using Privalix.TcDriveCommon.FcnParse;
    using Privalix.TcDriveCommon.Unit;

    internal class DoubleParameter : Parameter
    {
        private double val;
        internal DoubleParameter(ParameterDefinition def) : base(def) { }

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
                val = value;
            }
        }

        public override int IntValue
        {
            get
            {
                // The cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
                return (int)val;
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
            ParseNode parseNode = null;
            ParseException firstError = null;
            try
            {
                parseNode = ParseNode.Parse(text, culture, true);
            }
            catch (ParseException ex)
            {
                firstError = ex;
            }
            // The supported cultures are tried only after the given culture fails, and the first
            // successful parse is used.
            if (parseNode == null)
            {
                foreach (System.Globalization.CultureInfo culInfo in Privalix.TcDriveCommon.Culture.CultureHelperBase.SupportedCultures)
                {
                    try
                    {
                        parseNode = ParseNode.Parse(text, culInfo, true);
                    }
                    catch (ParseException)
                    {
                        continue;
                    }
                    if (parseNode != null)
                        break;
                }
            }
            // If every culture fails, the parse error from the given culture is thrown.
            if (parseNode == null && firstError != null)
                throw firstError;
            // Only the evaluated number is stored, not the expression, so GetTextValue later
            // prints the plain number.
            val = parseNode.Evaluate(ProjectGUID);
        }

        public override object ObjectValue
        {
            get
            {
                return val;
            }
            set
            {
                // Through the base setter, doubles reach Value, ints reach IntValue and strings
                // reach SetTextValue; other types throw there.
                base.ObjectValue = value;
            }
        }

        public override void SetXmlValue(string xml)
        {
            // replace "," to "."
            xml = xml.Replace(',', '.');
            // Commas were turned into points first, so "1,5" reads as 1.5 in the invariant
            // culture. The replacement applies to every comma in the string.
            SetTextValue(xml, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
