namespace Privalix.TcDriveCommon.Systems
{
    using Privalix.TcDriveCommon.Culture;
    using Privalix.TcDriveCommon.Exceptions;
    using Privalix.TcDriveCommon.Interfaces;
    using Privalix.TcDriveCommon.LinAlg;
    using Privalix.TcDriveCommon.Unit;
    using System;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// The base class for all parameter classes.
    /// </summary>
    public abstract class Parameter : IXmlSerializable, IHasProjectGuid
    {
        private ParameterDefinition definition;
        private string usedUnit;

        /// <summary>
        /// Read in the base constructor before the subclass constructor runs, so overrides must not
        /// depend on subclass fields.
        /// </summary>
        protected abstract bool ParameterUsesUnits { get; }

        public abstract void SetXmlValue(string xml);

        protected Parameter(ParameterDefinition definition)
        {
            this.definition = definition;
            if (ParameterUsesUnits)
            {
                // The preferred unit is picked from the definition once, when the parameter is
                // built.
                this.usedUnit = UnitHelper.GetPreferredUnit(this.Unit, definition.PreferredUnits);
            }
            else
            {
                usedUnit = null;
            }
        }

        /// <summary>
        /// Returns the associated parameter definition
        /// </summary>
        public ParameterDefinition Definition
        {
            get { return definition; }
        }

        /// <summary>
        /// Returns null for a parameter type that has no case here.
        /// </summary>
        public static Parameter CreateParameter(ParameterDefinition definition)
        {
            Parameter param = null;

            switch (definition.paramType)
            {
                case ParameterDefinition.ParameterType.FLOATING_POINT: param = new DoubleParameter(definition); break;
                case ParameterDefinition.ParameterType.FLOATING_POINT_VECTOR: param = new DoubleArrayParameter(definition); break;
                case ParameterDefinition.ParameterType.TEXT: param = new TextParameter(definition); break;
                case ParameterDefinition.ParameterType.ENUMERATION: param = new EnumParameter(definition); break;
                case ParameterDefinition.ParameterType.INTERGER: param = new IntegerParameter(definition); break;
                case ParameterDefinition.ParameterType.PATH: param = new PathParameter(definition); break;
                case ParameterDefinition.ParameterType.IPARAMETER_COLLECTION_SUMMARY: param = new CollectionSummaryParameter(definition); break;
                case ParameterDefinition.ParameterType.PARSE_VALUE_UNIT: param = new ParseValueParameter(definition); break;
                case ParameterDefinition.ParameterType.PARSE_VALUE_UNIT_ENUM: param = new ParseValueEnumParameter(definition); break;
                case ParameterDefinition.ParameterType.PARSE_FUNCTION_UNIT: param = new ParseFunctionParameter(definition); break;
                case ParameterDefinition.ParameterType.PARAMETER_BLOCK: param = new ParameterBlockParameter(definition); break;
            }
            return param;
        }
        
        /// <summary>
        /// Gets the unit for the parameter. If no unit is defined returns a unitless unit. Property is constant.
        /// </summary>
        public Unit Unit
        {
            get
            {
                // A new Unit is built on every call, so changes made to the returned object are
                // not kept.
                Unit unit = UnitHelper.GetUnitFromUnitType(Definition.unit);
                if (usedUnit != null)
                {
                    unit.SetUnitEnumWithDisplayText(usedUnit);
                }
                return unit;
            }
        }

        /// <summary>
        /// Gets or sets the used unit with string text.
        /// </summary>
        public string UsedUnit
        {
            // Ignored for parameter types without units, so UsedUnit stays null for them.
            set
            {
                if (ParameterUsesUnits)
                {
                    usedUnit = value;
                }
            }
            get
            {
                return usedUnit;
            }
        }

        /// <summary>
        /// The parameter value converted to a double value. Depending on how the parameter was set the
        /// value has different values: <br />
        /// - Getter/setter: The value is set and read in SI units.<br />
        /// - Normal value: Uses this value. No automatic unit conversion.<br />
        /// - Enumerations: Returns the index of the enumeration value.
        /// </summary>
        public virtual double Value
        {
            get { throw new Exceptions.NotImplementedException(); }
            set { throw new Exceptions.NotImplementedException(); }
        }

        /// <summary>
        /// The parameter value converted to a integer value.
        /// </summary>
        public virtual int IntValue
        {
            get { throw new Exceptions.NotImplementedException(); }
            set { throw new Exceptions.NotImplementedException(); }
        }

        /// <summary>
        /// Sets the value with a text.<br />
        /// - Getter/setter: The text is parsed and evaluated and set in SI units.<br />
        /// - Normal value: Parses the text and calculates the value, data has to be convertible in the related data type.
        ///   No automatic unit conversion.<br />
        /// - Enumerations: Parses the string for a representing enumeration string and sets the value.
        /// </summary>
        /// <param name="text">Text representing value.</param>
        /// <param name="culture"></param>
        public virtual void SetTextValue(string text, System.Globalization.CultureInfo culture = null)
        {
            throw new Exceptions.NotImplementedException();
        }

        /// <summary>
        /// Gets the value as text. Converts all supported parameter block values into their text representation.
        /// </summary>
        /// <param name="culture">The culture to use for formatting</param>
        /// <returns>String representing value.</returns>
        public virtual string GetTextValue(System.Globalization.CultureInfo culture = null)
        {
            throw new Exceptions.NotImplementedException();
        }

        /// <summary>
        /// Vector representation of double data.
        /// </summary>
        public virtual Vector VectorValue
        {
            get { throw new Exceptions.NotImplementedException(); }
            set { throw new Exceptions.NotImplementedException(); }
        }

        /// <summary>
        /// Interface to set and get any parameter value.
        /// </summary>
        public virtual object ObjectValue
        {
            get { throw new Exceptions.NotImplementedException(); }
            set
            {
                // Only double and int go through IConvertible. A string is IConvertible too, so it
                // is kept out of this branch to reach SetTextValue.
                if (value is IConvertible && !(value is string))
                {
                    IConvertible convert = value as IConvertible;
                    {
                        if (convert.GetTypeCode() == TypeCode.Double)
                        {
                            // The value goes to Value, so for unit-aware subclasses it is taken as
                            // SI.
                            Value = convert.ToDouble(null);
                            return;
                        }
                        if (convert.GetTypeCode() == TypeCode.Int32)
                        {
                            IntValue = convert.ToInt32(null);
                            return;
                        }
                    }
                }
                else
                {
                    if (value is string)
                    {
                        SetTextValue((string)value);
                        return;
                    }
                    if (value is Vector)
                    {
                        VectorValue = value as Vector;
                        return;
                    }
                }
                // Any other type, other numbers such as float or long too, throws NotImplementedException.
                throw new Exceptions.NotImplementedException();
            }
        }

        /// <summary>
        /// Project guid is needed for parsing parameter blocks.
        /// </summary>
        public Guid ProjectGUID
        {
            get { return projectGUID; }
            set { projectGUID = value; }
        }
        /// <summary>
        /// Used by Evaluate to resolve references; it stays Guid.Empty until the owner sets it.
        /// </summary>
        private Guid projectGUID = Guid.Empty;

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Not used yet. No implementation at the moment.
        /// </summary>
        /// <param name="reader"></param>
        public virtual void ReadXml(XmlReader reader)
        {
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("PropertyName", definition.propertyName);
            writer.WriteElementString("Value", GetXmlValue());
            if (ParameterUsesUnits)
            {
                writer.WriteElementString("Unit", usedUnit);
            }
        }

        protected virtual string GetXmlValue()
        {
            // Invariant culture makes saved files independent of the machine's locale.
            return GetTextValue(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
