/*
 * Holds a unit-bearing function expression in one variable, whose name comes from the definition.
 * Text is parsed with that name as the only declared parameter. XML is read as a serialized node,
 * or, when that throws an XmlException, as text in a fixed list of cultures.
 */
namespace Privalix.TcDriveCommon.Systems
{
    using Privalix.TcDriveCommon.FcnParse;
    using Privalix.TcDriveCommon.Unit;
    using System.Collections.Generic;
    using System.Xml;

    internal class ParseFunctionParameter : Parameter
    {
        /// <summary>
        /// A number node by default, so GetTextValue and WriteXml work before any value is set.
        /// </summary>
        private ParseNode parseNode = new NumberNode(0, 1);

        internal ParseFunctionParameter(ParameterDefinition def)
            : base(def)
        {
        }

        protected override bool ParameterUsesUnits
        {
            get { return true; }
        }

        private ParseFunctionParameterDefinition ParamDef
         {
            get { return Definition as ParseFunctionParameterDefinition; }
        }

        private List<string> ParseParameter 
        {
            // A new one-element list is built on every read, holding only the definition's
            // variable name.
            get { return new List<string>() {ParamDef.Parameter}; }
        }

        public override void SetTextValue(string text, System.Globalization.CultureInfo culture = null)
        {
            // A parse error propagates, and the previous expression stays in place.
            parseNode = ParseNode.Parse(text, ParseParameter, culture, true);
        }

        public override string GetTextValue(System.Globalization.CultureInfo culture = null)
        {
            return parseNode.ToString(culture);
        }

        public override object ObjectValue
        {
            get
            {
                return parseNode;
            }
            set
            {
                // Only a ParseNode is stored here; any other type goes to the base setter.
                if (value is ParseNode)
                {
                    parseNode = value as ParseNode;
                    return;
                }
                base.ObjectValue = value;
            }
        }

        public override void SetXmlValue(string xml)
        {
            try
            {
                // Only an XmlException leads to the text fallback; other exceptions from
                // GetFromXml reach the caller.
                ObjectValue = ParseNode.GetFromXml(xml);
            }
            catch (XmlException)
            {
                List<System.Globalization.CultureInfo> cultureList = new List<System.Globalization.CultureInfo>();
                cultureList.Add(System.Globalization.CultureInfo.InvariantCulture);
                cultureList.Add(System.Globalization.CultureInfo.GetCultureInfo("en-US"));
                cultureList.Add(System.Globalization.CultureInfo.GetCultureInfo("de-DE"));

                // The cultures are tried in the order invariant, en-US, de-DE, and the first that
                // parses wins. If none parses, the loop ends without an error and the previous
                // expression is kept.
                foreach (var culture in cultureList)
                {
                    try
                    {
                        SetTextValue(xml, culture);
                        break;
                    }
                    catch (ParseException)
                    {
                        continue;
                    }
                }
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("PropertyName", Definition.propertyName);
            writer.WriteStartElement("Value");
            // The node element is named after its runtime type, inside the Value element that
            // GetFromXml reads back.
            writer.WriteStartElement(parseNode.GetType().Name);
            parseNode.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
            if (ParameterUsesUnits)
            {
                writer.WriteElementString("Unit", UsedUnit);
            }
        }
    }
}
