/*
 * Holds a unit-bearing parameter whose value is either a parsed expression or a collection
 * summary, never both, because each setter that stores one clears the other. Value evaluates
 * whichever is present and caches the result until the content or the used unit changes.
 * SetXmlValue tells the forms apart by trying an expression first, then a document whose single
 * child is Collection, then plain text. WriteXml emits the element names that SetXmlValue looks
 * for, so stored XML reads back the same way.
 */
namespace Privalix.TcDriveCommon.Systems
{
    using Privalix.TcDriveCommon.FcnParse;
    using Privalix.TcDriveCommon.Unit;
    using System.Xml;

    /// <summary>
    /// Special case for parameters that implement <see cref="IParamCollectionSummary"/>.
    /// Values can also be given in their original format, they work like a combination of <see cref="TextParameter"/> and a collection summary.
    /// </summary>
    internal class CollectionSummaryParameter : Parameter
    {
        /// <summary>
        /// Only meaningful while parseNode is null, since every getter checks parseNode first.
        /// </summary>
        private IParamCollectionSummary paramSummary;

        private string lastUsedUnit;
        private double cachedValue;
        /// <summary>
        /// Starts as a number node, so a new parameter reads, prints and writes as an expression
        /// before any value is set.
        /// </summary>
        private ParseNode parseNode = new NumberNode(0, 1);
        /// <summary>
        /// Starts true so the first read of Value evaluates instead of returning the default
        /// cachedValue of zero.
        /// </summary>
        private bool isChanged = true;

        internal CollectionSummaryParameter(ParameterDefinition def)
            : base(def)
        {
        }

        protected override bool ParameterUsesUnits
        {
            get { return true; }
        }

        private CollectionSummaryParameterDefinition paramDef
        {
            get { return Definition as CollectionSummaryParameterDefinition; }
        }

        public override double Value
        {
            // The cache is rebuilt when the content changed, on the first read, or when UsedUnit
            // differs from the unit seen at the last read. Reading twice in one unit evaluates
            // once; switching the used unit between reads evaluates again.
            get
            {
                // evaluate collection summary
                if (isChanged || lastUsedUnit == null || lastUsedUnit != UsedUnit)
                {
                    if (parseNode != null)
                    {
                        // convert value to current unit and return value
                        cachedValue = Unit.ConvertToSI(parseNode.Evaluate(ProjectGUID));
                    }
                    else
                    {
                        // The summary result is taken as it comes, with no unit conversion, unlike
                        // the expression branch.
                        cachedValue = paramSummary.Evaluate();
                    }
                }

                isChanged = false;
                lastUsedUnit = UsedUnit;
                return cachedValue;
            }
            set
            {
                 isChanged = false;
                lastUsedUnit = UsedUnit;
                cachedValue = value;

                // The cache already holds the SI value, so the next read skips evaluation. The
                // stored node holds the value converted into the used unit, and any summary is
                // dropped.
                parseNode = new NumberNode(Unit.ConvertFromSI(value));
                paramSummary = null;
            }
        }

        public override void SetTextValue(string text, System.Globalization.CultureInfo culture = null)
        {
            isChanged = true;
            // Going through ObjectValue clears any summary. A text that does not parse throws from
            // ParseNode.Parse and leaves the previous content in place.
            ObjectValue = ParseNode.Parse(text, culture, true);
        }

        public override string GetTextValue(System.Globalization.CultureInfo culture = null)
        {
            if (parseNode != null)
            {
                return parseNode.ToString(culture);
            }
            else
            {
                // A summary prints as its evaluated sum with two decimals, not as its contents.
                return "sum = " + paramSummary.Evaluate().ToString("F2");
            }
        }

        public override object ObjectValue
        {
            get
            {
                if (parseNode != null)
                {
                    return parseNode;
                }
                else
                {
                    return paramSummary;
                }
            }
            set
            {
                // Marking the content changed forces the next Value read to evaluate. Types other
                // than a node or a summary fall through to the base setter.
                isChanged = true;
                if (value is ParseNode)
                {
                    parseNode = value as ParseNode;
                    paramSummary = null;
                    return;
                }
                if (value is IParamCollectionSummary)
                {
                    paramSummary = value as IParamCollectionSummary;
                    parseNode = null;
                    return;
                }

                base.ObjectValue = value;
            }
        }

        public override void SetXmlValue(string xml)
        {
            isChanged = true;
            // first test for parseNode because string could be just a value or expression
            ParseNode fromXml = null;
            // Any exception from GetFromXml counts as "not an expression", so the later forms are
            // still tried.
            try
            {
                fromXml = ParseNode.GetFromXml(xml);
            }
            catch (System.Exception )
            {  // not a parseNode
                fromXml = null;
            }
            if (fromXml != null)
            {
                ObjectValue = fromXml;
                return;
            }

            // then test for collection
            try
            {
                XmlDocument pbDoc = new XmlDocument();
                pbDoc.LoadXml(xml);
                // A load failure, another root name, or a summary that fails to read all fall
                // through to text parsing.
                if (pbDoc.ChildNodes.Count == 1 && pbDoc.ChildNodes[0].Name == "Collection")   // could be a value
                {
                    IParamCollectionSummary paramColl = paramDef.CreateCollectionSummary();
                    paramColl.ReadFromXml(xml);
                    // The summary is bound to this parameter's definition after reading and before
                    // it is stored.
                    paramColl.InitParamCollection(paramDef);
                    ObjectValue = paramColl;
                    return;
                }
            }
            catch (System.Exception )
            { /* not a collection, eval as text parameters */}
            
            // The raw string is parsed in the invariant culture, and a parse error here is not
            // caught.
            SetTextValue(xml, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("PropertyName", Definition.propertyName);
            writer.WriteStartElement("Value");
            if (parseNode != null)
            {
                // The element is named after the node's runtime type, the form GetFromXml is tried
                // on first when reading.
                writer.WriteStartElement(parseNode.GetType().Name);
                parseNode.WriteXml(writer);
                writer.WriteEndElement();
            }
            else
            {
                // Items that are not IXmlSerializable are written as empty elements that carry
                // only their type name.
                writer.WriteStartElement("Collection");
                foreach (var item in paramSummary.Collection)
                {
                    writer.WriteStartElement(item.GetType().Name);
                    if (item is System.Xml.Serialization.IXmlSerializable)
                    {
                        ((System.Xml.Serialization.IXmlSerializable)item).WriteXml(writer);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // Always true for this class, so a Unit element with the used unit follows the value.
            if (ParameterUsesUnits)
            {
                writer.WriteElementString("Unit", UsedUnit);
            }
        }
    }
}
