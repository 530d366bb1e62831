using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.FcnParse;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Definition of ConfigParameters.
    /// </summary>
    public abstract class ParameterDefinition
    {
        /// <summary>
        /// internal property name for this parameter
        /// </summary>
        public readonly string propertyName;

        /// <summary>
        /// name of parameter
        /// </summary>
        public readonly string name;

        /// <summary>
        /// physical unit of parameter in SI
        /// </summary>
        public readonly UnitType unit;

        /// <summary>
        /// Datatype of the parameter.
        /// </summary>
        public readonly ParameterType paramType;
        /// <summary>
        /// Datatypes of the parameters
        /// </summary>
        public enum ParameterType { FLOATING_POINT, FLOATING_POINT_VECTOR, TEXT, ENUMERATION, INTERGER, PATH, IPARAMETER_COLLECTION_SUMMARY, PARSE_VALUE_UNIT, PARSE_VALUE_UNIT_ENUM, PARSE_FUNCTION_UNIT, PARAMETER_BLOCK };

        /// <summary>
        /// unit symbol (for xml files)
        /// </summary>
        public readonly string symbol;

        /// <summary>
        /// index in case of vector values
        /// </summary>
        public readonly string symbolIndex;

        /// <summary>
        /// Null means no preference is set. The definition keeps its own copy of the list given to
        /// the constructor, so later changes by the caller do not affect it.
        /// </summary>
        private List<string> preferredUnits = null;
        /// <summary>
        /// May return null; callers must check before enumerating.
        /// </summary>
        public IReadOnlyList<string> PreferredUnits
        {
            get { return preferredUnits; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="propertyName">internal property name</param>
        /// <param name="name">name of parameter</param>
        /// <param name="unit">physical unit of parameter in SI</param>
        /// <param name="symbol">unit symbol (for xml files)</param>
        /// <param name="symbolIndex">index in case of vector values</param>
        /// <param name="preferredUnits">unit to be used for display</param>
        public ParameterDefinition(string propertyName, string name, UnitType unit, 
                                   ParameterType paramType = ParameterType.FLOATING_POINT, 
                                   string symbol = "", string symbolIndex = "",
                                   IList<string> preferredUnits = null)
        {
            this.propertyName = propertyName;
            this.name = name;
            this.unit = unit;
            this.paramType = paramType;
            this.symbol = symbol;
            this.symbolIndex = symbolIndex;
            // The copy prevents the caller from changing the preferred units after construction.
            if (preferredUnits == null)
                this.preferredUnits = null;
            else
                this.preferredUnits = new List<string>(preferredUnits);
        }
    }
    

    /// <summary>
    /// Description for datatype double in ConfigParameters.
    /// </summary>
    public class DoubleParameterDefinition : ParameterDefinition
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="propertyName">internal property name</param>
        /// <param name="name">name of parameter</param>
        /// <param name="unit">physical unit of parameter in SI</param>
        /// <param name="symbol">unit symbol (for xml files)</param>
        /// <param name="symbolIndex">index in case of vector values</param>
        /// <param name="preferredUnits">unit to be used for display</param>
        public DoubleParameterDefinition(string propertyName, string name, UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "", IList<string> preferredUnits = null)
            : base(propertyName, name, type, ParameterType.FLOATING_POINT, symbol, symbolIndex, preferredUnits)
        {
        }
    }    

    /// <summary>
    /// Description for datatype double array in ConfigParameters.
    /// </summary>
    public class DoubleArrayParameterDefinition : ParameterDefinition
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="propertyName">internal property name</param>
        /// <param name="name">name of parameter</param>
        /// <param name="unit">physical unit of parameter in SI</param>
        /// <param name="symbol">unit symbol (for xml files)</param>
        /// <param name="symbolIndex">index in case of vector values</param>
        public DoubleArrayParameterDefinition(string propertyName, string name, UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "")
            : base(propertyName, name, type, ParameterType.FLOATING_POINT_VECTOR, symbol, symbolIndex)
        {
        }
    }

    /// <summary>
    /// Description for datatype enumeration in ConfigParameters.
    /// </summary>
    public class EnumParameterDefinition : ParameterDefinition
    {
        /// <summary>
        /// directory with mapping from enumtexts to xml strings
        /// </summary>
        public IDictionary<string, string> XmlDict { get; private set; }

        /// <summary>
        /// May be null when no substitutions were supplied.
        /// </summary>
        public IDictionary<string, string> SubstituteEnumTexts { get; private set; }

        /// <summary>
        /// List with texts for enumeration.
        /// </summary>
        public List<string> EnumTexts { get; private set; }

        /// <summary>
        /// Constructor for ParameterDefinition with enumeration parameter. If any enumeration text contains "%s" it will
        /// be replaced with the drive instance that the parameter collection belongs to.
        /// </summary>
        /// <param name="propertyName">Propery name to handle this parameter.</param>
        /// <param name="name">Name that has to be printed on GUI.</param>
        /// <param name="symbol">Symbol for unit.</param>
        /// <param name="symbolIndex">Index of symbol in case of array parameter.</param>
        /// <param name="enumTexts">List of allowed texts for enumaration.</param>
        /// <param name="xmlDict">dictionary to map enum text to xml values</param>
        public EnumParameterDefinition(string propertyName, string name, List<string> enumTexts, string symbol = "", string symbolIndex = "" ,
            Dictionary<string, string> enumTextSubs = null, Dictionary<string, string> xmlDict = null) :
            base(propertyName, name, UnitType.SCALAR, ParameterType.ENUMERATION, symbol, symbolIndex)
        {
            // The lists and dictionaries are stored by reference, so later changes by the caller
            // show through this definition.
            XmlDict = xmlDict;
            // The position of a text in this list is the enumeration value, and the setters report
            // their range from its count.
            EnumTexts = enumTexts;
            SubstituteEnumTexts = enumTextSubs;
        }

        /// <summary>
        /// Constructor for ParameterDefinition with enumeration parameter. If any enumeration text contains "%s" it will
        /// be replaced with the drive instance that the parameter collection belongs to.
        /// </summary>
        /// <param name="propertyName">Propery name to handle this parameter.</param>
        /// <param name="name">Name that has to be printed on GUI.</param>
        /// <param name="symbol">Symbol for unit.</param>
        /// <param name="symbolIndex">Index of symbol in case of array parameter.</param>
        /// <param name="enumTexts">List of allowed texts for enumaration.</param>
        /// <param name="xmlDict">dictionary to map enum text to xml values</param>
        public EnumParameterDefinition(string propertyName, string name, string[] enumTexts, string symbol = "", string symbolIndex = "",
                Dictionary<string, string> enumTextSubs = null, Dictionary<string, string> xmlDict = null)
            : this(propertyName, name, new List<string>(enumTexts), symbol, symbolIndex, enumTextSubs, xmlDict)
        {
        }
    }

    /// <summary>
    /// Description for datatype int in ConfigParameters.
    /// </summary>
    public class IntParameterDefinition : ParameterDefinition
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="propertyName">internal property name</param>
        /// <param name="name">name of parameter</param>
        /// <param name="unit">physical unit of parameter in SI</param>
        /// <param name="symbol">unit symbol (for xml files)</param>
        /// <param name="symbolIndex">index in case of vector values</param>
        public IntParameterDefinition(string propertyName, string name, UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "")
            : base(propertyName, name, type, ParameterType.INTERGER, symbol, symbolIndex)
        {
        }
    }

    /// <summary>
    /// Description for datatype text in ConfigParameters.
    /// </summary>
    public class TextParameterDefinition : ParameterDefinition
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="propertyName">internal property name</param>
        /// <param name="name">name of parameter</param>
        /// <param name="unit">physical unit of parameter in SI</param>
        /// <param name="symbol">unit symbol (for xml files)</param>
        /// <param name="symbolIndex">index in case of vector values</param>
        public TextParameterDefinition(string propertyName, string name, UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "")
            : base(propertyName, name, type, ParameterType.TEXT, symbol, symbolIndex)
        {
        }
    }

    /// <summary>
    /// Description for datatype text in ConfigParameters.
    /// </summary>
    public class PathParameterDefinition : ParameterDefinition
    {
        /// <summary>
        /// List of allowed file extensions for this path.
        /// </summary>
        public IReadOnlyList<string> FileExtensions { get; private set; }
        /// <summary>
        /// Wraps a single extension into a one-element list.
        /// </summary>
        public PathParameterDefinition(string propertyName, string name, string fileExtension, 
            UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "")
            : this(propertyName, name, new List<string> { fileExtension }, type, symbol, symbolIndex)
        {
        }

        /// <summary>
        /// The type, symbol and symbolIndex arguments are not passed to the base class; the base
        /// always receives SCALAR and empty symbols.
        /// </summary>
        public PathParameterDefinition(string propertyName, string name, List<string> fileExtensions, 
            UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "")
            : base(propertyName, name, UnitType.SCALAR, ParameterType.PATH)
        {
            // The list is stored by reference.
            FileExtensions = fileExtensions;
        }
    }

    /// <summary>
    /// Definition for a value entered as text with a unit.
    /// </summary>
    public class ParseValueParameterDefinition : ParameterDefinition
    {
        public ParseValueParameterDefinition(string propertyName, string name, UnitType type = UnitType.SCALAR,
            string symbol = "", string symbolIndex = "", IList<string> preferredUnits = null)
            : base(propertyName, name, type, ParameterType.PARSE_VALUE_UNIT, symbol, symbolIndex, preferredUnits)
        {
        }
    }

    /// <summary>
    /// Definition for a parameter that holds a summary object of a collection type.
    /// </summary>
    public class CollectionSummaryParameterDefinition : ParameterDefinition
    {
        public readonly Type CollectionType;
        public CollectionSummaryParameterDefinition(string propertyName, string name, Type collectionType, 
            UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "", IList<string> preferredUnits = null)
            : base(propertyName, name, type, ParameterType.IPARAMETER_COLLECTION_SUMMARY, symbol, symbolIndex, preferredUnits)
        {
            // Only types that implement IParamCollectionSummary are accepted; any other type, or
            // null, is stored as null.
            if (collectionType != null && typeof(IParamCollectionSummary).IsAssignableFrom(collectionType))
            {
                CollectionType = collectionType;
            }
            else
            {
                CollectionType = null;
            }
        }

        /// <summary>
        /// Throws NullReferenceException when CollectionType is null. Returns null when the type
        /// has no public parameterless constructor.
        /// </summary>
        public IParamCollectionSummary CreateCollectionSummary()
        {
            System.Reflection.ConstructorInfo con = CollectionType.GetConstructor(Type.EmptyTypes);
            if (con != null)
                return (IParamCollectionSummary)con.Invoke(Type.EmptyTypes);
            return null;
        }
    }

    /// <summary>
    /// Definition for a parsed value that can also be picked from named values.
    /// </summary>
    public class ParseValueEnumParameterDefinition : ParameterDefinition
    {
        /// <summary>
        /// Maps each selectable name to its SI value.
        /// </summary>
        public IReadOnlyDictionary<string, double> ValueDict { get; private set; }
        public IDictionary<string, string> XmlDict { get; private set; }
        public IDictionary<string, string> SubstituteEnumTexts { get; private set; }
        public ParseValueEnumParameterDefinition(string propertyName, string name, Dictionary<string, double> valueDict, 
            UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "", IList<string> preferredUnits = null,
            Dictionary<string, string> xmlDict = null, Dictionary<string, string> substituteTexts = null)
            : this(propertyName, name, new ReadOnlyDictionary<string, double>(valueDict), 
                  type, symbol, symbolIndex, preferredUnits, xmlDict, substituteTexts)
        {
        }

        public ParseValueEnumParameterDefinition(string propertyName, string name, IReadOnlyDictionary<string, double> valueDict,
            UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "", IList<string> preferredUnits = null,
            Dictionary<string, string> xmlDict = null, Dictionary<string, string> substituteTexts = null)
            : base(propertyName, name, type, ParameterType.PARSE_VALUE_UNIT_ENUM, symbol, symbolIndex, preferredUnits)
        {
            ValueDict = valueDict;
            XmlDict = xmlDict;
            SubstituteEnumTexts = substituteTexts;
        }
    }

    /// <summary>
    /// Definition for a function of one named variable with a unit.
    /// </summary>
    public class ParseFunctionParameterDefinition : ParameterDefinition
    {
        /// <summary>
        /// Name of the function's variable as passed to the constructor.
        /// </summary>
        public string Parameter { get; private set; }
        public ParseFunctionParameterDefinition(string propertyName, string name, 
            string parameter, UnitType type = UnitType.SCALAR, string symbol = "", string symbolIndex = "", IList<string> preferredUnits = null)
            : base(propertyName, name, type, ParameterType.PARSE_FUNCTION_UNIT, symbol, symbolIndex, preferredUnits)
        {
            Parameter = parameter;
        }
    }

    /// <summary>
    /// Definition for a nested block of parameters.
    /// </summary>
    public class ParameterBlockParameterDefinition : ParameterDefinition
    {
        public Type ParameterBlockType { get; private set; }

        public ParameterBlockParameterDefinition(
            string propertyName, 
            string name, 
            Type paramBlockType, 
            UnitType unitType = UnitType.SCALAR, 
            string symbol = "", 
            string symbolIndex = "", 
            IList<string> preferredUnits = null)
            : base(propertyName, name, unitType, ParameterType.PARAMETER_BLOCK, symbol, symbolIndex, preferredUnits)
        {
            // The type is not checked here; a type that does not implement
            // IParameterBlockEvaluatable fails only when the cast in CreateParameterBlock runs.
            ParameterBlockType = paramBlockType;
        }

        /// <summary>
        /// Creates a new block on every call. Returns null when the type has no public
        /// parameterless constructor, and throws when ParameterBlockType is null.
        /// </summary>
        public IParameterBlockEvaluatable CreateParameterBlock()
        {
            System.Reflection.ConstructorInfo con = ParameterBlockType.GetConstructor(Type.EmptyTypes);
            if (con != null)
                return (IParameterBlockEvaluatable)con.Invoke(Type.EmptyTypes);
            return null;
        }
    }
}
