/*
 * Holds a numeric parameter that is either one entry of a named enumeration or a free expression.
 * A non-negative enumVal selects the entry at that position in the definition's ValueDict; a
 * negative enumVal means parseNode holds an expression instead. Text, XML and object setters all
 * decide between those two modes, and each marks the cached numeric value stale. Value then either
 * reads the enumeration's number directly or evaluates the expression and converts it to SI units,
 * recomputing only when the value changed or the used unit differs from the one last applied.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Privalix.TcDriveCommon.FcnParse;

namespace Privalix.TcDriveCommon.Systems
{
    class ParseValueEnumParameter : Parameter
    {
        /// <summary>
        /// Position in ValueDict's enumeration order, not a dictionary key; -1 means the expression
        /// mode.
        /// </summary>
        int enumVal;
        string lastUsedUnit;
        double cachedValue;
        /// <summary>
        /// Expression used when enumVal is negative; it is replaced whenever a ParseNode or numeric
        /// value is assigned.
        /// </summary>
        ParseNode parseNode = new NumberNode(0, 1);
        bool isChanged = true;

        public override double Value
        {
            get
            {
                // Recomputes on a first read, after any setter marked a change, or when UsedUnit
                // changed since the last evaluation.
                if (isChanged || lastUsedUnit == null || lastUsedUnit != UsedUnit)
                {
                    lastUsedUnit = UsedUnit;
                    isChanged = false;
                    // Enumeration entries are returned as stored without unit conversion; only
                    // evaluated expressions are converted to SI.
                    if (enumVal >= 0)
                        cachedValue = paramDef.ValueDict.ElementAt(enumVal).Value;
                    else
                        cachedValue = Unit.ConvertToSI(parseNode.Evaluate(ProjectGUID));
                }

                return cachedValue;
            }
            set
            {
                // The SI value is cached as is, and the stored node holds it converted back into
                // the current unit, so later text output shows the unit value.
                cachedValue = value;
                lastUsedUnit = UsedUnit;
                isChanged = false;
                enumVal = -1;
                parseNode = new NumberNode(Unit.ConvertFromSI(value));
            }
        }

        public override int IntValue
        {
            get
            {
                return enumVal;
            }
            set
            {
                isChanged = true;
                // Only the upper end is checked: a negative value is accepted and switches the
                // getters back to the expression in parseNode.
                if (paramDef.ValueDict.Count <= value)
                    throw new IndexOutOfRangeException("Cannot set the enumeration to the value " + value +
                                                       ". Value is out of range.");
                enumVal = value;
            }
        }

        public override void SetTextValue(string text, CultureInfo culture = null)
        {
            isChanged = true;
            // Exact key match comes first, then the substitute-text table, and only otherwise is
            // the text parsed as an expression.
            if (paramDef.ValueDict.ContainsKey(text))
                IntValue = paramDef.ValueDict.Keys.ToList().IndexOf(text);
            else
            {
                if (paramDef.SubstituteEnumTexts != null && paramDef.SubstituteEnumTexts.ContainsKey(text))
                {
                    // If the substitute's target is not a ValueDict key, IndexOf returns -1 and
                    // the parameter falls into expression mode with its old parseNode.
                    IntValue = paramDef.ValueDict.Keys.ToList().IndexOf(paramDef.SubstituteEnumTexts[text]);
                    return;
                }

                ObjectValue = ParseNode.Parse(text, culture, true);
            }
        }

        /// <summary>
        /// Returns the enumeration key text when an entry is selected; otherwise the expression
        /// formatted in the given culture.
        /// </summary>
        public override string GetTextValue(CultureInfo culture = null)
        {
            if (enumVal < 0)
                return parseNode.ToString(culture);
            return paramDef.ValueDict.ElementAt(enumVal).Key;
        }

        public override object ObjectValue
        {
            get
            {
                // Callers get a ParseNode in expression mode and a boxed int index in enumeration
                // mode.
                if (enumVal < 0)
                    return parseNode;
                return enumVal;
            }
            set
            {
                isChanged = true;
                enumVal = -1;
                // A non-ParseNode value is passed to the base setter after enumVal is already -1,
                // so the parameter stays in expression mode.
                if (value is ParseNode)
                    parseNode = value as ParseNode;
                else
                    base.ObjectValue = value;
            }
        }

        public override void SetXmlValue(string xml)
        {
            // The enumeration text is cut out by plain string search between the first <Enum> and
            // </Enum>, not by an XML parser.
            if (xml.Contains("<Enum>"))
            {
                int startIndex = xml.IndexOf("<Enum>") + "<Enum>".Length;
                int endIndex = xml.IndexOf("</Enum>");
                string enumText = xml.Substring(startIndex, endIndex - startIndex);
                if (paramDef.XmlDict != null)
                {
                    // XmlDict maps enum keys to their XML spelling, so this searches by value; a
                    // miss yields a default pair whose Key is null and the text is kept.
                    KeyValuePair<string, string> pair = paramDef.XmlDict.FirstOrDefault(x => x.Value == enumText);
                    if (pair.Key != null)
                        enumText = pair.Key;
                }

                if (paramDef.SubstituteEnumTexts != null && paramDef.SubstituteEnumTexts.ContainsKey(enumText))
                    enumText = paramDef.SubstituteEnumTexts[enumText];
                // A text that is not a key gives IndexOf -1, which IntValue accepts and which
                // selects expression mode.
                IntValue = paramDef.ValueDict.Keys.ToList().IndexOf(enumText);
                return;
            }

            ParseNode val = null;
            try
            {
                val = ParseNode.GetFromXml(xml);
            }
            catch (Exception)
            {
                // Any parse failure falls through to treating the whole XML string as plain text
                // below.
                val = null; //In case of legacy format
            }

            if (val != null)
            {
                ObjectValue = val;
                return;
            }

            // Invariant culture makes stored decimal separators independent of the user's locale.
            SetTextValue(xml, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes PropertyName, then a Value element holding either the expression node wrapped in
        /// an element named after its runtime type or an Enum element, then Unit.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("PropertyName", Definition.propertyName);
            writer.WriteStartElement("Value");
            if (enumVal < 0)
            {
                writer.WriteStartElement(parseNode.GetType().Name);
                parseNode.WriteXml(writer);
                writer.WriteEndElement();
            }
            else
            {
                var val = paramDef.ValueDict.ElementAt(enumVal).Key;
                string xmlval = null;
                // Keys without an XmlDict entry, or with no XmlDict at all, are written under
                // their own name.
                if (paramDef.XmlDict == null || !paramDef.XmlDict.TryGetValue(val, out xmlval))
                    xmlval = val;
                writer.WriteElementString("Enum", xmlval);
            }

            writer.WriteEndElement();
            // ParameterUsesUnits is always true here, so a Unit element is always written.
            if (ParameterUsesUnits)
                writer.WriteElementString("Unit", UsedUnit);
        }

        internal ParseValueEnumParameter(ParameterDefinition def) : base(def)
        {
        }

        protected override bool ParameterUsesUnits
        {
            get { return true; }
        }

        private ParseValueEnumParameterDefinition paramDef
        {
            // Uses an as-cast, so a definition of another type gives null and the first member
            // that touches it throws.
            get { return Definition as ParseValueEnumParameterDefinition; }
        }
    }
}
