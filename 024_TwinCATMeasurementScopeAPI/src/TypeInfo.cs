/*
 * Turns a DataTypes XML description into TypeInfo objects and works out which scope data type each
 * one maps to. TypeInfoCollection builds one TypeInfo per DataType element, and each TypeInfo
 * reads its name, bit size, string flags, struct members (SubType), array dimensions and
 * properties. A set of BaseUnit, UnitTransformation and UserUnit properties becomes a
 * UnitConfiguration instead of property entries. After every type is loaded, the collection walks
 * each array type's BaseType through single-element arrays, single-member structs and aliases, so
 * that ScopeType can find a scope data type; ScopeType maps the BaseType text onto Scope2DataType
 * again on every read. ParseUnit also registers units in the shared UnitDictionary singleton, so
 * parsing has effects outside the TypeInfo.
 */
namespace TwinCAT.Measurement.Scope.API
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Linq;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.TargetBrowser.Utilities;
    using TwinCAT.TargetBrowser.Utilities.Units;
    using TwinCAT.TargetBrowser.Definition;
    /// <summary>
    /// Most values are fixed at construction; only BaseType can change afterwards, and
    /// TypeInfoCollection uses that to replace array element types with resolved ones.
    /// </summary>
    public class TypeInfo
    {
        public string Name { get; }
        public string BaseType { get; internal set; }
        /// <summary>
        /// This is computed on every read from BaseType and PropertyInformation, so it follows any
        /// later change to BaseType.
        /// </summary>
        public Scope2DataType ScopeType
        {
            get
            {
                return Scope2DataTypeFromString();
            }
        }
        public uint BitSize { get; }
        public DataTypeCategory Category { get; }
        /// <summary>
        /// For parsed arrays this is the product of the element counts of all dimensions, so 3 by 4
        /// gives 12; for non-arrays it is 0.
        /// </summary>
        public int ArrayLength { get; }
        /// <summary>
        /// This holds the lower bound of the first dimension only.
        /// </summary>
        public int ArrayStartIndex { get; }
        public uint StringLength { get; }
        public System.Collections.ObjectModel.ReadOnlyCollection<ArrayInfo> ArrayInfos
        {
            get
            {
                return _ArrayInfos.AsReadOnly();
            }
        }
        List<ArrayInfo> _ArrayInfos;
        /// <summary>
        /// Treats the array as one flat range starting at ArrayStartIndex; for 2 by 3 elements with
        /// a first lower bound of 1 it yields 1 through 6, not per-dimension index pairs.
        /// </summary>
        [Obsolete("Use MultiDimensionalArrayIndicees instead to support Array with more then 1 Dimension")]
        public IEnumerable<int> ArrayIndicees
        {
            get
            {
                for (int i = ArrayStartIndex; i < ArrayStartIndex + ArrayLength; i++)
                {
                    yield return i;
                }
            }
        }
        public IEnumerable<string> MultiDimensionalArrayIndicees
        {
            get
            {
                // With no dimensions, the recursion would index ArrayInfos[0] out of range, so an
                // empty sequence is returned instead.
                if(ArrayInfos.Count == 0)
                {
                    return Enumerable.Empty<string>();
                }
                return _GetMultiDimensionalArrayIndicees(0);
               
            }
        }

        /// <summary>
        /// Recursively yields comma-joined index tuples with the last dimension varying fastest.
        /// For example, dimensions {2 elements from 0} and {2 elements from 1} give "0,1", "0,2",
        /// "1,1", "1,2". The inner dimensions are enumerated again for each outer index, so the
        /// number of results is the product of the element counts, and any dimension with zero
        /// elements yields nothing at all.
        /// </summary>
        private IEnumerable<string> _GetMultiDimensionalArrayIndicees(int currentIndex)
        {
            ArrayInfo info = ArrayInfos[currentIndex];
            if(currentIndex == ArrayInfos.Count - 1)
            {
                for(int i = info.LowerBound; i < (info.LowerBound + info.ElementCount); i++)
                {
                   yield return i.ToString();
                }
            }
            else
            {
                for (int i = info.LowerBound; i < (info.LowerBound + info.ElementCount); i++)
                {
                    foreach (string element in _GetMultiDimensionalArrayIndicees(currentIndex + 1))
                    {
                        yield return $"{i},{element}";
                    }
                }
            }
        }
        
        internal UnitConfiguration UnitConfiguration { get; }
        public List<SubType> SubTypes { get; }
        public List<TypePropertyInfo> PropertyInformation { get; }

        /// <summary>
        /// Only the list of dimensions is created here; both public constructors chain to this one.
        /// </summary>
        private TypeInfo()
        {
            this._ArrayInfos = new List<ArrayInfo>();    
        }
        /// <summary>
        /// Builds a type by hand. A positive arrayLength adds a single dimension starting at 0, but
        /// Category stays whatever was passed in. BaseType "VOID" makes ScopeType resolve to VOID
        /// while PropertyInformation is still empty.
        /// </summary>
        public TypeInfo(string name, DataTypeCategory symbol = DataTypeCategory.Primitive,int arrayLength = 0, UnitConfiguration config = null) : this()
        {
            this.Name = name;
            this.Category = symbol;
            this.ArrayLength = arrayLength;
            if(this.ArrayLength > 0)
            {
                this._ArrayInfos.Add(new ArrayInfo(this.ArrayLength, 0));
            }
            
            this.UnitConfiguration = config;
            this.BaseType = "VOID";
            this.SubTypes = new List<SubType>();
            this.PropertyInformation = new List<TypePropertyInfo>();
            this.BitSize = 0;
        }
        /// <summary>
        /// Reads one DataType element. The category starts as Primitive and is then overwritten in
        /// this order: by the string flags, then by Struct when SubItem children exist, then by
        /// Array when ArrayInfo children exist.
        /// </summary>
        public TypeInfo(XElement element) : this()
        {
            this.SubTypes = new List<SubType>();
            this.PropertyInformation = new List<TypePropertyInfo>();
            this.Category = DataTypeCategory.Primitive;
            XElement nameNode = element.Element("Name");
            this.Name = nameNode?.Value?.ToString() ?? "";
            var bitSizeElement = element.Element("BitSize");
            if(bitSizeElement != null)
            {
                // A missing or unparseable value leaves w at 0, so BitSize becomes 0.
                uint.TryParse(bitSizeElement.Value, out var w);
                BitSize =  w;
            }
            if (nameNode != null)
            {
                var strAttr = nameNode.Attribute("StringType");
                if(strAttr != null && strAttr.Value == "true")
                {
                    this.Category = DataTypeCategory.String;
                    // The length is in bytes, so a BitSize of 648 gives 81; the wide variant below
                    // divides by 16, giving one count per two bytes.
                    StringLength = BitSize / 8;
                }else
                {
                    strAttr = nameNode.Attribute("WStringType");
                    if (strAttr != null && strAttr.Value == "true")
                    {
                        this.Category = DataTypeCategory.StringW;
                        StringLength = BitSize / 16;
                    }
                }
            }
            // Structs stop here. BaseType stays null and neither ArrayInfo nor Properties is read,
            // so a struct gets no dimensions, unit configuration or property entries.
            if(element.Elements("SubItem").Count() > 0)
            {
                Category = DataTypeCategory.Struct;
                foreach (var item in element.Elements("SubItem"))
                {
                    this.SubTypes.Add(new SubType(item));
                }
                return;
            }

            BaseType = element.Element("BaseType")?.Value;
            // An empty base or ITcUnknown makes the type its own base, and GetBaseType treats a
            // BaseType equal to the name as the end of an alias chain.
            if(string.IsNullOrEmpty(BaseType) || BaseType.Equals("ITcUnknown"))
            {
                this.BaseType = this.Name;
            }
            bool first = true;
            // The first dimension sets the Array category, seeds ArrayLength with 1 for the
            // running product and supplies ArrayStartIndex. A missing or unparseable Elements or
            // LBound counts as 0, and an element count of 0 makes the total length 0.
            foreach (var item in element.Elements("ArrayInfo"))
            {
                int nbelements = 0;
                int lbound = 0;
                if(Int32.TryParse(item.Element("Elements")?.Value, out int elementCount))
                {
                    nbelements = elementCount;
                }
                if (Int32.TryParse(item.Element("LBound")?.Value, out int lbnd))
                {
                    lbound = lbnd;
                }

                if (first)
                {
                    Category = DataTypeCategory.Array;
                    ArrayLength = 1;
                    ArrayStartIndex = lbound;
                    first = false;
                }

                ArrayInfo info = new ArrayInfo(nbelements, lbound);
                _ArrayInfos.Add(info);
                ArrayLength = ArrayLength * nbelements;
            }
            var Properties = element.Element("Properties");
            if (Properties != null)
            {
                string[] searchedProperties = { "BaseUnit", "UnitTransformation", "UserUnit" }; 
                    
                // Unit parsing is chosen when exactly three Name elements carry one of the three
                // unit names. Otherwise every Property with both a Name and a Value is kept,
                // skipping exact name-and-value duplicates. On the unit path PropertyInformation
                // stays empty, so the image check in ScopeType never sees those properties.
                if (Properties.Elements("Property")?.Elements("Name")?.Where((x) => searchedProperties.Contains(x.Value))?.Count() == 3)
                {
                    UnitConfiguration = ParseUnit(Properties);
                }
                else
                {
                    foreach (var Property in Properties.Elements("Property"))
                    {
                        var nameElement = Property.Element("Name");
                        var valueElement = Property.Element("Value");
                        if (nameElement != null && valueElement != null && !PropertyInformation.Any(x => x.Name == nameElement.Value && x.Value == valueElement.Value))
                        {
                            PropertyInformation.Add(new TypePropertyInfo(Property.Element("Name").Value, Property.Element("Value").Value));
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Fills a UnitConfiguration from the unit properties and records each unit in the shared
        /// UnitDictionary maps. The properties are reordered first so that BaseUnit is read before
        /// UnitTransformation and UserUnit, because those two branches compare against config.Unit
        /// and config.Transformation, which the earlier branches set.
        /// </summary>
        internal static UnitConfiguration ParseUnit(XElement property)
        {
            UnitConfiguration config = new UnitConfiguration();

            var sortedProperties = GetSortedProperties(property);
            
            foreach (var p in sortedProperties.Elements())
            {
                foreach (var child in p.Elements())
                {
                    if (child.Name == "Name")
                    {
                        if (child.Value == "BaseUnit")
                        {
                            // The property value is the text of the element right after the
                            // Name element, so Value must directly follow Name.
                            config.Unit = Unit.ReadBaseUnitAttribute(((XElement)child.NextNode).Value);
                            List<Unit> uList = new List<Unit>() { config.Unit };
                            // Registration is skipped when the base unit is already a key, so
                            // several types sharing a base unit do not add it twice at this point.
                            if (!UnitDictionary.Instance.SourceDict.ContainsKey(config.Unit.BaseUnit))
                                UnitDictionary.Instance.SourceDict.Add(config.Unit.BaseUnit, uList);
                        }
                        else if (child.Value == "UnitTransformation")
                        {
                            UnitTransformation transfo = UnitTransformation.ReadUnitTransformationAttribute(((XElement)child.NextNode).Value);
                            // When the transformation names a different base unit, a plain unit
                            // for that base replaces the one read from BaseUnit.
                            if (!config.Unit.BaseUnit.Equals(transfo.BaseUnit))
                                config.Unit = new Unit(transfo.BaseUnit, eUnitPrefix.none, 1.0, 0.0);
                            // A missing symbol is looked up from the base unit's numeric value
                            // formatted as hexadecimal text.
                            if (config.Unit.Symbol == null)
                                config.Unit.Symbol = Unit.GetSymbolFromEnumValues(string.Format("{0:X}", (int)config.Unit.BaseUnit));
                            config.Transformation = transfo;
                            List<Unit> uList = new List<Unit>() { config.Unit };
                            UnitDictionary.Instance.SourceDict.Add(config.Unit.BaseUnit, uList);
                            List<UnitTransformation> tList = new List<UnitTransformation>() { config.Transformation };
                            UnitDictionary.Instance.TransDict.Add(config.Transformation.BaseUnit, tList);
                        }
                        else if (child.Value == "UserUnit")
                        {
                            DerivedUnit userUnit = DerivedUnit.ReadUserUnitAttribute(((XElement)child.NextNode).Value);
                            // The unit is replaced only when the user unit's base matches neither
                            // the transformation's target nor the current base unit.
                            if (!config.Transformation.TargetUnit.Equals(userUnit.BaseUnit))
                            {
                                if (!config.Unit.BaseUnit.Equals(userUnit.BaseUnit))
                                    config.Unit = new Unit(config.UserUnit.BaseUnit, eUnitPrefix.none, 1.0, 0.0);
                            }
                            if (config.Unit.Symbol == null)
                                config.Unit.Symbol = Unit.GetSymbolFromEnumValues(string.Format("{0:X}", (int)config.Unit.BaseUnit));
                            config.UserUnit = userUnit;
                            List<Unit> uList = new List<Unit>() { config.Unit };
                            UnitDictionary.Instance.SourceDict.Add(config.Unit.BaseUnit, uList);
                            List<DerivedUnit> dList = new List<DerivedUnit>() { config.UserUnit };
                            UnitDictionary.Instance.UserDict.Add(config.UserUnit.BaseUnit, dList);
                        }
                    }
                }
            }
            return config;
        }
        /// <summary>
        /// Returns a copy of the Properties element that holds only the BaseUnit,
        /// UnitTransformation, UserUnit and TcScope properties, in that order and matched
        /// case-insensitively. All other properties are dropped, and when a name occurs more than
        /// once, the last occurrence wins.
        /// </summary>
        static XElement GetSortedProperties(XElement properties)
        {
            var sortedProperties = new XElement(properties);
            List<XElement> unitProperties = new List<XElement>();
            // The same placeholder fills all four slots, so each recognized name can be assigned
            // to its fixed index.
            var tmpProp = new XElement("X0");
            unitProperties.Add(tmpProp);
            unitProperties.Add(tmpProp);
            unitProperties.Add(tmpProp);
            unitProperties.Add(tmpProp);

            foreach (var p in properties.Elements())
            {
                foreach (var child in p.Elements())
                {
                    if (child.Name == "Name")
                    {
                        if (child.Value.ToLower() == "baseunit")
                        {
                            unitProperties[0] = child.Parent;
                        }
                        else if (child.Value.ToLower() == "unittransformation")
                        {
                            unitProperties[1] = child.Parent;
                        }
                        else if (child.Value.ToLower() == "userunit")
                        {
                            unitProperties[2] = child.Parent;
                        }
                        else if (child.Value.ToLower() == "tcscope")
                        {
                            unitProperties[3] = child.Parent;
                        }
                    }
                }
            }

            // List.Remove takes out only the first match per call, so four calls clear every slot
            // left unfilled while the filled slots keep their order; with only BaseUnit and
            // UserUnit present, the list becomes BaseUnit, UserUnit.
            unitProperties.Remove(tmpProp);
            unitProperties.Remove(tmpProp);
            unitProperties.Remove(tmpProp);
            unitProperties.Remove(tmpProp);
            // ToList takes a snapshot of the children so that removing them does not disturb the
            // enumeration, leaving the copy empty.
            foreach (var node in sortedProperties.Nodes().ToList())
            {
                node.Remove();
            }
            // The kept elements still have a parent in properties, so LINQ to XML adds clones of
            // them and the input element is left unchanged.
            foreach (var p in unitProperties)
            {
                sortedProperties.Add(p);
            }

            return sortedProperties;
        }
        /// <summary>
        /// Tries an exact Scope2DataType member name first (Enum.TryParse also accepts numeric
        /// text). If that fails, it tries the IEC and .NET type names in the table below, and then
        /// hands any other name to DataTypeConverter.
        /// </summary>
        private Scope2DataType Scope2DataTypeFromString()
        {
            Scope2DataType t = Scope2DataType.VOID;
            if (!Enum.TryParse(BaseType, out t))
            {
                switch (BaseType)
                {
                    case "BYTE":
                    case "Byte":
                    case "USINT":
                        t = Scope2DataType.UINT8;
                        break;
                    case "SINT":
                    case "SByte":
                        t = Scope2DataType.INT8;
                        break;
                    case "Int16":
                    case "INT":
                        t = Scope2DataType.INT16;
                        break;
                    case "DINT":
                    case "Int32":
                        t = Scope2DataType.INT32;
                        break;
                    case "LINT":
                    case "Int64":
                    case "FILETIME":
                    case "DCTIME":
                        t = Scope2DataType.INT64;
                        break;
                    case "UINT":
                    case "WORD":
                    case "UInt16":
                        t = Scope2DataType.UINT16;
                        break;
                    case "DATE":
                    case "TIME":
                    case "UDINT":
                    case "DWORD":
                    case "TOD":
                    case "UInt32":
                    case "TIME_OF_DAY":
                        t = Scope2DataType.UINT32;
                        break;
                    case "LWORD":
                    case "ULINT":
                    case "LTIME":
                    case "UInt64":
                        t = Scope2DataType.UINT64;
                        break;
                    case "REAL":
                    case "Real":
                    case "Single":
                        t = Scope2DataType.REAL32;
                        break;
                    case "LREAL":
                    case "Double":
                        t = Scope2DataType.REAL64;
                        break;
                    case "BOOL":
                    case "BOOLEAN":
                    case "Boolean":
                        t = Scope2DataType.BIT;
                        break;
                    case "ITcVnDisplayableImage":
                        t = Scope2DataType.IMAGE;
                        break;
                    case "STRING(255)":
                        t = Scope2DataType.STRING_255;
                        break;
                    default:
                        t = DataTypeConverter.FromString(BaseType);
                        break;
                }
            }
            // A Category property with the value SizeByteImage overrides any mapping and makes the
            // type an image.
            if (PropertyInformation.Any(x => x.Name != null && x.Value != null && x.Name.Equals("Category") && x.Value.Equals("SizeByteImage")))
            {
                t = Scope2DataType.IMAGE;
            }

            return t;
        }
    }

    /// <summary>
    /// Describes one struct member read from a SubItem element, with its offset converted from bits
    /// to bytes.
    /// </summary>
    public struct SubType
    {
        public string Name { get; internal set; }
        public string Type { get; internal set; }
        public uint Offs { get; }
        public SubType(XElement element)
        {
            this.Name = element.Element("Name")?.Value ?? "";
            this.Type = element.Element("Type")?.Value ?? "";
            var v = element.Element("BitOffs");
            if(v != null && UInt32.TryParse(v.Value, out uint val))
            {
                // Integer division truncates, so a BitOffs of 20 gives 2, and members at sub-byte
                // bit offsets report the offset of the byte that contains them.
                this.Offs = val / 8;
            }
            else
            {
                Offs = 0;
            }
        }

        public SubType(string Name, string Type, uint Offs = 0)
        {
            this.Name = Name;
            this.Type = Type;
            this.Offs = Offs;
        }
    }
    /// <summary>
    /// Holds types in load order. Lookups by name scan the list and take the first match, so with
    /// duplicate names the earliest entry wins.
    /// </summary>
    public class TypeInfoCollection : IEnumerable<TypeInfo>
    {
        List<TypeInfo> _Infos;
        /// <summary>
        /// Each read returns a new, independent empty collection.
        /// </summary>
        public static TypeInfoCollection Empty
        {
            get
            {
                return new TypeInfoCollection();
            }
        }
        private TypeInfoCollection()
        {
            this._Infos = new List<TypeInfo>();
        }

        public TypeInfoCollection(XElement TypesElement) : this()
        {
            // Only a DataTypes element is accepted, and only its direct DataType children become
            // entries; any other children are ignored.
            if (TypesElement.Name != "DataTypes")
                throw new InvalidOperationException("Name of Element should be 'DataTypes");

            foreach (var item in TypesElement.Elements().Where((x) => x.Name == "DataType"))
            {
                _Infos.Add(new TypeInfo(item));
            }

            UpdateInfos();
        }

        /// <summary>
        /// For each array type, BaseType is replaced repeatedly while it names a known type. A base
        /// array whose total length is 1 passes on its own BaseType, and a base struct with exactly
        /// one member passes on that member's type. For example, an array of a struct whose only
        /// member is REAL ends with BaseType REAL. After each step, if ScopeType still maps to
        /// VOID, the type named before the step is resolved through GetBaseType instead.
        /// </summary>
        void UpdateInfos()
        {
            foreach (var data in _Infos)
            {
                bool repeat;
                if (data.Category == DataTypeCategory.Array)
                {
                    do
                    {
                        repeat = false;
                        // A name the collection does not hold, such as a built-in type name, ends
                        // the walk.
                        if (this.ContainsKey(data.BaseType))
                        {
                            TypeInfo baseInfo = this[data.BaseType];
                            switch (baseInfo.Category)
                            {
                                case DataTypeCategory.Array:
                                    if (baseInfo.ArrayLength == 1)
                                    {
                                        data.BaseType = baseInfo.BaseType;
                                        repeat = true;
                                    }
                                    break;
                                case DataTypeCategory.Struct:
                                    if (baseInfo.SubTypes.Count == 1)
                                    {
                                        data.BaseType = baseInfo.SubTypes[0].Type;
                                        repeat = true;
                                    }
                                    break;
                                default:
                                    break;
                            }

                            if (data.ScopeType == Scope2DataType.VOID)
                            {
                                var baseByType = GetBaseType(baseInfo.Name);
                                if (baseByType != baseInfo)
                                {
                                    data.BaseType = baseByType.Name;
                                }
                            }
                        }
                    } while (repeat);
                }
            }
        }

        public TypeInfo this[string key]
        {
            get
            {
                // First throws InvalidOperationException when no type has that name; use
                // TryGetValue or ContainsKey to avoid the exception.
                return _Infos.First((x) => x.Name == key);
            }
        }
        public IEnumerable<string> Names
        {
            get
            {
                foreach (var item in _Infos)
                {
                    yield return item.Name;
                }
            }
        }

        public int Count
        {
            get
            {
                return _Infos.Count;
            }
        }

        public bool ContainsKey(string key)
        {
            return _Infos.Any((x) => x.Name == key);
        }

        public IEnumerator<TypeInfo> GetEnumerator()
        {
            return _Infos.GetEnumerator();
        }

        public bool TryGetValue(string key, out TypeInfo value)
        {
            // value is null when the name is absent, and with duplicate names it is the earliest
            // entry.
            value = _Infos.FirstOrDefault((x) => x.Name == key);
            return value != null;
        }

        /// <summary>
        /// returns the BaseType of the Variable. If the Type is an Alias type the TwinCAT will not pars it and will return the Alias name instead of the Basetype.
        /// This function will find the actual basetype for usercreated types
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public TypeInfo GetBaseType(string type, bool recursive = true)
        {
            // Returns null for an unknown name and otherwise at least the named type itself. Only
            // types whose ArrayLength is 0 follow their BaseType, and the walk stops at a BaseType
            // equal to the type's own name or at one not in the collection. For example, A based
            // on B and B based on INT, where INT is not listed, returns B. With recursive set to
            // false, only one step is taken.
            TypeInfo returnValue = null;
            var type1 = _Infos.FirstOrDefault((x) => x.Name == type);
            if (type1 != null)
            {
                returnValue = type1;
                if (type1.ArrayLength == 0)
                {
                    if (type1.BaseType != null && type1.BaseType != type)
                    {
                        var type2 = _Infos.FirstOrDefault((x) => x.Name == type1.BaseType);
                        if (type2 != null)
                        {
                            returnValue = type2;
                            if (recursive)
                            {
                                var type3 = GetBaseType(returnValue.Name, recursive);
                                if (type3 != null)
                                    returnValue = type3;
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
    /// <summary>
    /// Holds one name and value pair kept from a type's Properties element; both values are stored
    /// exactly as read.
    /// </summary>
    public class TypePropertyInfo
    {
        public TypePropertyInfo(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
