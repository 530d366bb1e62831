/*
 * Holds a unitless vector of doubles set from an expression text. The text is parsed and evaluated
 * as a matrix, and its first column becomes the vector. Parsing tries the given culture first,
 * falling back to the current culture when none is given, and then each supported culture in turn.
 */
namespace Privalix.TcDriveCommon.Systems
{
    using Privalix.TcDriveCommon.Culture;
    using Privalix.TcDriveCommon.FcnParse;
    using Privalix.TcDriveCommon.LinAlg;

    internal class DoubleArrayParameter : Parameter
    {
        private Vector vec;

        internal DoubleArrayParameter(ParameterDefinition def)
            : base(def)
        {
            // Gives the parameter a vector from the start, so GetTextValue and VectorValue work
            // before any value is set.
            vec = new Vector(1, 0.0);
        }

        protected override bool ParameterUsesUnits
        {
            get { return false; }
        }

        public override string GetTextValue(System.Globalization.CultureInfo culture = null)
        {
            culture = culture == null ? System.Globalization.CultureInfo.CurrentCulture : culture;
            return vec.ToString(culture.NumberFormat);
        }


        public override void SetTextValue(string text, System.Globalization.CultureInfo culture = null)
        {
            culture = culture == null ? System.Globalization.CultureInfo.CurrentCulture : culture;
            ParseNode parseNode = null;
            ParseException parseError = null;
            try
            {
                parseNode = ParseNode.Parse(text, culture, true);
            }
            catch (ParseException ex)
            {
                parseError = ex;
            }
            // The supported cultures are tried only after the given culture fails, in their listed
            // order. The first that parses wins, and their parse errors are swallowed.
            if (parseNode == null)
            {
                foreach (System.Globalization.CultureInfo culInfo in CultureHelperBase.SupportedCultures)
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
            // If no culture parses the text, the parse error from the given culture is thrown.
            if (parseNode == null && parseError != null)
                throw parseError;
            // Only column 0 of the evaluated matrix is kept, so any further columns are dropped.
            vec = parseNode.EvaluateMatrix().col(0);
        }

        public override Vector VectorValue
        {
            get
            {
                return vec;
            }
            set
            {
                vec = value;
            }
        }

        public override object ObjectValue
        {
            get
            {
                return vec;
            }
            set
            {
                // A Vector is stored as the given reference. Other types go to the base setter,
                // where strings reach SetTextValue.
                if (value is Vector)
                {
                    vec = value as Vector;
                    return;
                }
                base.ObjectValue = value;
            }
        }

        public override void SetXmlValue(string xml)
        {
            // No culture is passed, so XML values are parsed with the current culture first and
            // then with the supported cultures.
            SetTextValue(xml);
        }
    }
}
