/*
 * Holds a unit-bearing parameter whose value is either a parsed expression or a parameter block,
 * and each setter that stores one clears the other. Value evaluates whichever is present and
 * caches the result until the content or the used unit changes. SetXmlValue tries an expression
 * first, then any single-rooted document as a block, then plain text. WriteXml writes either a
 * node element or a block wrapped in an inner Value element.
 */
namespace Privalix.TcDriveCommon.Systems
{
    using Privalix.TcDriveCommon.FcnParse;
    using Privalix.TcDriveCommon.Unit;
    using System.Xml;
    
    /// <summary>
    /// Special case for parameters that implement <see cref="IParameterBlockEvaluatable"/>.
    /// Values can also be given in their original format, they work like a combination of <see cref="TextParameter"/> and a parameter block.
    /// </summary>
    public class ParameterBlockParameter : Parameter
    {
        /// <summary>
        /// Only meaningful while parseNode is null, since every getter checks parseNode first.
        /// </summary>
        private IParameterBlockEvaluatable paramBlock;

        private string lastUsedUnit;
        private double cachedValue;
        /// <summary>
        /// A default number node means a new parameter reads, prints and writes as an expression
        /// before any value is set.
        /// </summary>
        private ParseNode parseNode = new NumberNode(0, 1);
        /// <summary>
        /// Starts true so the first Value read evaluates rather than returning the default
        /// cachedValue of zero.
        /// </summary>
        private bool isChanged = true;

        internal ParameterBlockParameter(ParameterDefinition def)
            : base(def)
        {
        }

        protected override bool ParameterUsesUnits
        {
            get { return true; }
        }

        private ParameterBlockParameterDefinition ParamDef
        {
            get { return Definition as ParameterBlockParameterDefinition; }
        }

        public override double Value
        {
            // The cache is rebuilt when the content changed, on the first read, or when UsedUnit
            // differs from the unit seen at the last read. Two reads in the same unit evaluate
            // once; a unit switch in between evaluates again.
            get
            {
                // evaluate parameterblock
                if (isChanged || lastUsedUnit == null || lastUsedUnit != UsedUnit)
                {
                    if (parseNode != null)
                    {
                        // convert value to current unit and return value
                        cachedValue = Unit.ConvertToSI(parseNode.Evaluate(ProjectGUID));
                    }
                    else
                    {
                        // The block result is returned without unit conversion, unlike the
                        // expression branch.
                        cachedValue = paramBlock.Evaluate();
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

                // The cache already holds the SI value, so the next read needs no evaluation. The
                // new expression holds the value converted into the used unit, and any block is
                // dropped.
                parseNode = new NumberNode(Unit.ConvertFromSI(value));
                paramBlock = null;
            }
        }

        public override void SetTextValue(string text, System.Globalization.CultureInfo culture = null)
        {
            isChanged = true;
            // Routing through ObjectValue clears any block. A parse error propagates and leaves
            // the content as it was.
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
                // A block prints as its evaluated result with two decimals.
                return "eval = " + paramBlock.Evaluate().ToString("F2");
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
                    return paramBlock;
                }
            }
            set
            {
                // Marking the content changed forces the next Value read to evaluate. Types other
                // than a node or a block fall through to the base setter.
                isChanged = true;
                if (value is ParseNode)
                {
                    parseNode = value as ParseNode;
                    paramBlock = null;
                    return;
                }
                if (value is IParameterBlockEvaluatable)
                {
                    paramBlock = value as IParameterBlockEvaluatable;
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
            try
            {
                // Any exception here counts as "not an expression", so the block and text forms
                // are still tried.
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

            // then test for parameter block
            try
            {
                XmlDocument pbDoc = new XmlDocument();
                pbDoc.LoadXml(xml);
                // Any document with exactly one child node is taken as a block, whatever its name.
                // A load or read failure falls through to text parsing.
                if (pbDoc.ChildNodes.Count == 1)   // could be a value
                {
                    IParameterBlockEvaluatable paramBlockEval = ParamDef.CreateParameterBlock();
                    paramBlockEval.ReadFromXml(xml);
                    ObjectValue = paramBlockEval;
                    return;
                }
            }
            catch (System.Exception )
            { /* not a param block, eval as text parameters */}
            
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
                writer.WriteStartElement(parseNode.GetType().Name);
                parseNode.WriteXml(writer);
                writer.WriteEndElement();
            }
            else
            {
                // The block sits in an inner Value element inside the outer one, under an element
                // named after its runtime type.
                writer.WriteStartElement("Value");
                writer.WriteStartElement(paramBlock.GetType().Name);
                paramBlock.WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            if (ParameterUsesUnits)
            {
                writer.WriteElementString("Unit", UsedUnit);
            }
        }
    }
}
