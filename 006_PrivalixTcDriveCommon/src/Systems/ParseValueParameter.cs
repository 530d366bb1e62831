/*
 * Holds a numeric parameter whose value is an expression tree evaluated against the current
 * project and converted to SI units. Every setter either replaces the expression and marks it
 * changed, or stores a numeric value directly. Value evaluates lazily and caches the result until
 * the expression changes or the used unit differs from the one last applied. XML input is first
 * read as a serialized expression node and falls back to parsing the raw string as text.
 */
using System.Globalization;
using System.Xml;
using Privalix.TcDriveCommon.FcnParse;

namespace Privalix.TcDriveCommon.Systems
{
    class ParseValueParameter : Parameter
    {
        string lastUsedUnit;
        ParseNode parseNode = new NumberNode(0, 1);
        double cachedValue;
        bool isChanged = true;


        public override double Value
        {
            get
            {
                // Evaluation happens at most once per change or unit switch; repeated reads return
                // the cached SI value.
                if (isChanged || lastUsedUnit == null || lastUsedUnit != UsedUnit)
                {
                    lastUsedUnit = UsedUnit;
                    cachedValue = parseNode.Evaluate(ProjectGUID);
                    cachedValue = Unit.ConvertToSI(cachedValue);
                    isChanged = false;
                }

                return cachedValue;
            }
            set
            {
                isChanged = false;
                // The node stores the value in the current unit while the cache keeps the SI
                // value, so both stay consistent without re-evaluation.
                parseNode = new NumberNode(Unit.ConvertFromSI(value));
                cachedValue = value;
                lastUsedUnit = UsedUnit;
            }
        }

        public override int IntValue
        {
            get
            {
                // Casting truncates toward zero, so an SI value of 2.9 reads as 2 and -2.9 as -2.
                return (int)Value;
            }
            set
            {
                Value = value;
            }
        }

        public override void SetTextValue(string text, CultureInfo culture = null)
        {
            isChanged = true;
            // The parsed expression is only evaluated on the next Value read.
            parseNode = ParseNode.Parse(text, culture, true);
        }
        public override string GetTextValue(CultureInfo culture = null) => parseNode.ToString(culture);
        public override object ObjectValue
        {
            get { return parseNode; }
            set {
                isChanged = true;
                if (value is ParseNode)
                    parseNode = value as ParseNode;
                else
                    base.ObjectValue = value;
            }
        }

        public override void SetXmlValue(string xml)
        {
            try
            {
                ObjectValue = ParseNode.GetFromXml(xml);
            }
            catch (XmlException)
            {
                SetTextValue(xml,CultureInfo.InvariantCulture);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("PropertyName", Definition.propertyName);
            writer.WriteStartElement("Value");
            // Wraps the node in an element named after its runtime type.
            writer.WriteStartElement(parseNode.GetType().Name);
            parseNode.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
            if (ParameterUsesUnits)
                writer.WriteElementString("Unit", UsedUnit);
        }

        internal ParseValueParameter(ParameterDefinition def) : base(def)
        {
            // Replaces the initial NumberNode with the current-unit equivalent of SI zero and
            // fills the cache.
            Value = 0;
        }

        protected override bool ParameterUsesUnits
        {
            get { return true; }
        }
    }
}
