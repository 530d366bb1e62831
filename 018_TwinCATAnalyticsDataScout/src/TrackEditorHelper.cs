/*
 * Converts symbol descriptions into this program's Variable trees and provides helpers for the
 * track editor that consume them. There are two sources: TcIoTSymbol objects, and SymbolInfo
 * collections built from target-browser XML. Each symbol is mapped to a DataType through the
 * shared TypeManager.Instance singleton. Nodes become ContainerVariable, ArrayVariable or plain
 * Variable, recursing through sub-symbols. Other helpers flatten or clone those trees, read image
 * metadata from type properties, compare structures, and pick types compatible with a set of
 * children. The rest store type ids in XML, derive common parent names from dotted paths, and make
 * names unique.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using TwinCAT.IoT.Communication;
using TwinCAT.IoT.Communication.Stream;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.Scope2.Tools;
using TwinCAT.TargetBrowser.Utilities;
using DataTypeCategory = TwinCAT.TargetBrowser.Definition.DataTypeCategory;
using SymbolInfo = TwinCAT.Measurement.Scope.API.SymbolInfo;

namespace TwinCAT.Analytics.DataScout
{
    public static class TrackEditorHelper
    {
        public static void ParseTBXml(string xml, out SymbolInfoCollection symbols)
        {
            // Symbols stays null when the document has no root or no Symbols element, so callers
            // must check it.
            symbols = null;
            // Used when there is no DataTypes element, so symbols are still built against an empty
            // type set.
            var types = TypeInfoCollection.Empty;

            var xDoc = XDocument.Parse(xml);

            var xRoot = xDoc.Root;
            if (xRoot != null)
            {
                var targetDefinitions = new TargetDefinitionCollection(xRoot);

                // DataTypes is read before Symbols because the symbol collection needs the types;
                // if several DataTypes elements exist, only the last one is kept.
                foreach (var xDataTypes in xRoot.Elements("DataTypes"))
                {
                    types = new TypeInfoCollection(xDataTypes);
                }

                // Likewise only the last Symbols element survives.
                foreach (var xSymbols in xRoot.Elements("Symbols"))
                {
                    symbols = new SymbolInfoCollection(xSymbols, targetDefinitions, types);
                }
            }
        }

        /// <summary>
        /// Produces one Variable per top-level symbol, in input order, with nesting handled by
        /// ParseVariable.
        /// </summary>
        public static List<Variable> ParseVariables(IEnumerable<TcIoTSymbol> symbols, bool fullName)
        {
            var variables = new List<Variable>();
            foreach (var symbol in symbols)
            {
                variables.Add(ParseVariable(symbol, fullName));
            }

            return variables;
        }

        /// <summary>
        /// The type is chosen with priority WSTRING, then STRING, then struct, then the element
        /// type code. The 256 default length only matters for non-string symbols.
        /// </summary>
        public static Variable ParseVariable(TcIoTSymbol symbol, bool fullName)
        {
            symbol.GetTypeInformation(out var dims, out var length, out bool isStruct, out bool isString, out bool isWString, out var elementTypeCode);
            DataType type;
            uint stringLength = 256;

            if (isWString)
            {
                type = TypeManager.Instance.GetWStringType();
                // The reported length is in bytes and a wide character takes two, so a length of
                // 162 gives 81 characters.
                stringLength = (uint)length / 2;
            }
            else if (isString)
            {
                type = TypeManager.Instance.GetStringType();
                stringLength = (uint)length;
            }
            else if (isStruct)
            {
                type = TypeManager.Instance.GetStructType();
            }
            else
            {
                type = TypeManager.Instance.GetSingleType(elementTypeCode);
            }

            //normal variable
            if (!isStruct && dims.TotalElementCount == 0)
            {
                // Only non-struct symbols with no array elements become plain leaves; structs and
                // arrays fall through to a container.
                if (fullName)
                {
                    return new Variable(symbol.Name, type, stringLength);
                }
                return new Variable(symbol.ShortName, type, stringLength);
            }

            //container
            var container = fullName ? new ContainerVariable(symbol.Name, type, symbol.DataType, stringLength, !isStruct) : new ContainerVariable(symbol.ShortName, type, symbol.DataType, stringLength, !isStruct);

            // For this source the container's last argument is true for arrays (not struct). Each
            // sub-symbol is converted recursively with the same naming mode.
            foreach (var subSymbol in symbol.SubSymbols)
            {
                var subVariable = ParseVariable(subSymbol, fullName);
                container.AddVariable(subVariable);
            }
            return container;
        }

        /// <summary>
        /// Image-typed symbols are skipped together with all their children. Symbols without
        /// sub-symbols become Variables and the rest become ContainerVariables.
        /// </summary>
        public static List<Variable> ParseVariables(IEnumerable<SymbolInfo> symbols, bool fullName)
        {
            var variables = new List<Variable>();
            foreach (var symbol in symbols)
            {
                if (!DataTypeConverter.IsImage(symbol.TypeInfo.ScopeType))
                {
                    if (symbol.SubSymbols.Count == 0)
                    {
                        // primitive
                        var type = TypeManager.Instance.GetDataType(symbol);
                        var variable = fullName ? new Variable(symbol.Name, type, symbol.TypeInfo.StringLength) : new Variable(symbol.ShortName(), type, symbol.TypeInfo.StringLength);
                        variables.Add(variable);
                    }
                    else
                    {
                        //complex variable
                        var type = TypeManager.Instance.GetDataType(symbol);
                        // Here the container's last argument is true when the type category is
                        // Struct.
                        var container = fullName ? new ContainerVariable(symbol.Name, type, symbol.TypeInfo.Name, symbol.TypeInfo.StringLength, symbol.TypeInfo.Category == DataTypeCategory.Struct) : new ContainerVariable(symbol.ShortName(), type, symbol.TypeInfo.Name, symbol.TypeInfo.StringLength, symbol.TypeInfo.Category == DataTypeCategory.Struct);

                        foreach (var subSymbol in symbol.SubSymbols)
                        {
                            ParseVariable(subSymbol, container, fullName);
                        }

                        variables.Add(container);
                    }
                }
            }
            return variables;
        }

        /// <summary>
        /// Same per-node rules as the public overload, but results are attached to the given parent
        /// instead of a list.
        /// </summary>
        private static void ParseVariable(SymbolInfo symbol, ContainerVariable parent, bool fullName)
        {
            if (!DataTypeConverter.IsImage(symbol.TypeInfo.ScopeType))
            {
                if (symbol.SubSymbols.Count == 0)
                {
                    var dataType = TypeManager.Instance.GetDataType(symbol);
                    var variable = fullName ? new Variable(symbol.Name, dataType, symbol.TypeInfo.StringLength) : new Variable(symbol.ShortName(), dataType, symbol.TypeInfo.StringLength);
                    parent.AddVariable(variable);
                }
                else
                {
                    //complex variable
                    var type = TypeManager.Instance.GetDataType(symbol);
                    var container = fullName ? new ContainerVariable(symbol.Name, type, symbol.TypeInfo.Name, symbol.TypeInfo.StringLength, symbol.TypeInfo.Category == DataTypeCategory.Struct) : new ContainerVariable(symbol.ShortName(), type, symbol.TypeInfo.Name, symbol.TypeInfo.StringLength, symbol.TypeInfo.Category == DataTypeCategory.Struct);

                    foreach (var subSymbol in symbol.SubSymbols)
                    {
                        ParseVariable(subSymbol, container, fullName);
                    }

                    // The container is added to its parent only after all of its children have
                    // been attached.
                    parent.AddVariable(container);
                }
            }
        }

        /// <summary>
        /// Uses the same type selection as ParseVariable, but always returns one flat ArrayVariable
        /// sized by the total element count instead of walking sub-symbols.
        /// </summary>
        public static Variable ParseArrayVariable(TcIoTSymbol symbol, bool fullName)
        {
            symbol.GetTypeInformation(out var dims, out var length, out bool isStruct, out bool isString, out bool isWString, out var elementTypeCode);
            DataType type;
            uint stringLength = 256;

            if (isWString)
            {
                type = TypeManager.Instance.GetWStringType();
                stringLength = (uint)length / 2;
            }
            else if (isString)
            {
                type = TypeManager.Instance.GetStringType();
                stringLength = (uint)length;
            }
            else if (isStruct)
            {
                type = TypeManager.Instance.GetStructType();
            }
            else
            {
                type = TypeManager.Instance.GetSingleType(elementTypeCode);
            }

            return new ArrayVariable(fullName ? symbol.Name : symbol.ShortName, (uint)dims.TotalElementCount, 0, type, stringLength);
        }

        /// <summary>
        /// Returns only leaf symbols, in depth-first order; symbols that have children are not
        /// included themselves.
        /// </summary>
        public static List<SymbolInfo> FlattenSymbols(IEnumerable<SymbolInfo> symbols)
        {
            var variables = new List<SymbolInfo>();
            foreach (var symbol in symbols)
            {
                FlattenSymbols(symbol, ref variables);
            }

            return variables;
        }

        /// <summary>
        /// Appends into the caller's single list, so the order follows the recursion.
        /// </summary>
        private static void FlattenSymbols(SymbolInfo symbol, ref List<SymbolInfo> symbols)
        {
            if (symbol.SubSymbols.Count == 0)
            {
                symbols.Add(symbol);
            }
            else
            {
                foreach (var subSymbol in symbol.SubSymbols)
                {
                    FlattenSymbols(subSymbol, ref symbols);
                }
            }
        }

        /// <summary>
        /// Unlike the SymbolInfo overload, this one keeps containers too, listing each node before
        /// its sub-variables (pre-order).
        /// </summary>
        public static List<Variable> FlattenSymbols(IEnumerable<Variable> symbols)
        {
            var variables = new List<Variable>();
            foreach (var symbol in symbols)
            {
                FlattenSymbols(symbol, ref variables);
            }

            return variables;
        }

        private static void FlattenSymbols(Variable symbol, ref List<Variable> symbols)
        {
            symbols.Add(symbol);

            if (symbol is ContainerVariable container)
            {
                foreach (var sub in container.SubVariables)
                {
                    FlattenSymbols(sub, ref symbols);
                }
            }
        }

        /// <summary>
        /// Each element is cloned through Clone and cast with as, so an item whose clone is not a
        /// Variable becomes null in the result.
        /// </summary>
        public static List<Variable> CloneVariables(IEnumerable<Variable> variables)
        {
            var x = new List<Variable>();
            foreach (var v in variables)
            {
                x.Add(v.Clone() as Variable);
            }

            return x;
        }

        /// <summary>
        /// ArrayLength is the default length, and a parseable BmpSize property replaces it.
        /// imageInfo stays null unless at least one recognised property parses.
        /// </summary>
        public static void ParseArrayInfo(SymbolInfo symbol, out uint arrayLength, out ImageSize imageInfo, out bool isImage, out DataType baseType)
        {
            imageInfo = null;
            // For example, ArrayLength 100 with BmpSize "921600" ends with arrayLength 921600 and
            // DataSize 921600.
            arrayLength = (uint)symbol.TypeInfo.ArrayLength; ;
            baseType = TypeManager.Instance.GetDataType(symbol);
            isImage = DataTypeConverter.IsImage(symbol.TypeInfo.ScopeType);
            foreach (var info in symbol.TypeInfo.PropertyInformation)
            {
                // Values that fail to parse are ignored without error, and later duplicates of a
                // property overwrite earlier ones.
                if (info.Name == "BmpSize" && ulong.TryParse(info.Value, out var size))
                {
                    if (imageInfo == null)
                    {
                        imageInfo = new ImageSize();
                    }

                    imageInfo.DataSize = size;
                    arrayLength = (uint)size;
                }
                else if (info.Name == "Width" && uint.TryParse(info.Value, out var width))
                {
                    if (imageInfo == null)
                    {
                        imageInfo = new ImageSize();
                    }

                    imageInfo.ImageWidth = width;
                }
                else if (info.Name == "Height" && uint.TryParse(info.Value, out var height))
                {
                    if (imageInfo == null)
                    {
                        imageInfo = new ImageSize();
                    }

                    imageInfo.ImageHeight = height;
                }
                else if (info.Name == "Channels" && int.TryParse(info.Value, out var channels))
                {
                    if (imageInfo == null)
                    {
                        imageInfo = new ImageSize();
                    }

                    imageInfo.Channels = channels;
                }
                else if (info.Name == "ElementType" && int.TryParse(info.Value, out var elementType))
                {
                    if (imageInfo == null)
                    {
                        imageInfo = new ImageSize();
                    }

                    imageInfo.ElementType = elementType;
                }

            }
        }

        /// <summary>
        /// True only for a one-dimensional array with positive length whose scope type is neither
        /// VOID nor STRING_VAR.
        /// </summary>
        public static bool IsSingleArray(SymbolInfo symbol)
        {
            if (symbol.TypeInfo.ArrayLength > 0 && symbol.TypeInfo.ArrayInfos.Count == 1 && symbol.TypeInfo.ScopeType != Scope2DataType.VOID && symbol.TypeInfo.ScopeType != Scope2DataType.STRING_VAR)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires equal counts and that every item in container has an EqualShort match somewhere
        /// in other. Matches are not paired one-to-one, so repeated items can match the same
        /// counterpart.
        /// </summary>
        public static bool EqualStructure(IEnumerable<Variable> container, IEnumerable<Variable> other)
        {
            if (other.Count() == container.Count())
            {
                foreach (var trackVariable in container)
                {
                    // Both sequences may be enumerated many times here, once per item of
                    // container.
                    if (!other.Any(x => trackVariable.EqualShort(x)))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns every registered type that Compatible accepts for all distinct child types, in
        /// TypeManager.Instance.Types order.
        /// </summary>
        public static IEnumerable<DataType> BiggerTypes(IEnumerable<DataType> childTypes)
        {
            var list = new List<DataType>();

            if (childTypes.Any())
            {
                var enumerable = childTypes.Distinct();
                foreach (var type in TypeManager.Instance.Types)
                {
                    // With children Int16 and Int32, only types whose Compatible returns true for
                    // both are kept.
                    if (enumerable.All(x => type.Compatible(x)))
                    {
                        list.Add(type);
                    }
                }
            }
            else
            {
                // With no child types there is no constraint, so every registered type is
                // returned.
                foreach (var type in TypeManager.Instance.Types)
                {
                    list.Add(type);
                }
            }

            return list;
        }

        /// <summary>
        /// Stores the numeric type id from TypeManager as the element's text, which ReadDataTypeXml
        /// reverses.
        /// </summary>
        public static void WriteDataTypeXml(string name, DataType value, XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteValue(TypeManager.Instance.GetTypeId(value));
            writer.WriteEndElement();
        }

        /// <summary>
        /// The reader must be positioned on the element written by WriteDataTypeXml. A non-integer
        /// value gives null rather than an exception.
        /// </summary>
        public static DataType ReadDataTypeXml(string name, XmlReader reader)
        {
            // ReadElementString consumes the whole element and moves the reader past it.
            var typeId = reader.ReadElementString();
            if (int.TryParse(typeId, out int id))
            {
                return TypeManager.Instance.GetDataType(id);
            }
            return null;
        }

        /// <summary>
        /// Uses the full dotted names of all symbols to find their shared parent segment.
        /// </summary>
        public static string FindParentName(SymbolInfoCollection symbols)
        {
            return FindParentName(symbols.Select(s => s.Name).ToArray());
        }

        public static string FindParentName(DataElement element)
        {
            // When the element has no Variables, its own name is used alone.
            return FindParentName(element.Variables?.Select(x => x.Name)?.ToArray() ?? new [] {element.Name});
        }

        /// <summary>
        /// Drops the first level dot-separated segments but always keeps at least the last one. For
        /// "A.B.C.D", level 1 gives "B.C.D" and levels 3 or more give "D".
        /// </summary>
        public static string CutStartingLevel(string variableName, int level)
        {
            if (level <= 0)
            {
                return variableName;
            }

            // Leading dots are removed only when cutting, so level 0 or below returns the name
            // untouched.
            variableName = variableName.TrimStart('.');
            if (string.IsNullOrEmpty(variableName))
            {
                return "Variable";
            }

            var split = StringWorker.Split(variableName, ".");

            // When no more than the last segment would remain, only that last segment is returned.
            if (split.Length <= level + 1)
            {
                return split[split.Length - 1];
            }

            return string.Join(".", split.Skip(level));
        }

        /// <summary>
        /// Counts the leading segments shared by all names, never counting a name's last segment.
        /// For example, "A.B.x" and "A.B.y" give 2. No names, or any null or empty name, give 0.
        /// </summary>
        public static int FindEqualParentNames(params string[] names)
        {
            if (names.Length == 0)
            {
                return 0;
            }

            var splitted = new List<string[]>();
            foreach (var variableName in names)
            {
                if (string.IsNullOrEmpty(variableName))
                {
                    return 0;
                }

                var trimmed = variableName.TrimStart('.');
                var split = StringWorker.Split(trimmed, ".");
                splitted.Add(split);
            }

            // Each level first reads the first name's segment. A name with too few segments ends
            // the scan before a deeper index is read.
            for (var level = 0; level < int.MaxValue; level++)
            {
                var last = splitted[0][level];

                foreach (var split in splitted)
                {
                    if (split.Length <= level + 1 || last != split[level])
                    {
                        return level;
                    }
                }

            }

            return 0;
        }

        /// <summary>
        /// Returns the deepest segment that all names share at the same level, leaving out each
        /// name's last segment. For example, "A.B.x" and "A.B.y" give "B".
        /// </summary>
        public static string FindParentName(params string[] names)
        {
            var splitted = new List<string[]>();
            foreach (var s in names)
            {
                var trimmed = s.TrimStart('.');
                var split = StringWorker.Split(trimmed, ".");
                splitted.Add(split);
            }

            // Fallback result when the names share no parent segment, including when no names are
            // given.
            var parent = "Variables";
            for (int level = 0; level < int.MaxValue; level++)
            {
                string nameAtLevel = null;
                bool name = false;
                foreach (var split in splitted)
                {
                    if (split.Length <= level + 1)
                    {
                        break;
                    }

                    if (nameAtLevel == null)
                    {
                        nameAtLevel = split[level];
                        name = true;
                    }
                    else if (nameAtLevel != split[level])
                    {
                        name = false;
                        break;
                    }
                }

                if (!name)
                {
                    break;
                }

                // Kept as the current answer; the loop ends at the first level that does not
                // agree.
                parent = nameAtLevel;
            }

            return parent;
        }

        /// <summary>
        /// Removes square brackets and spaces, so "Arr[1] x" becomes "Arr1x".
        /// </summary>
        public static void CheckNameValidity(ref string newName)
        {
            var invalids = new[] { "[", "]", " " };
            foreach (var invalid in invalids)
            {
                newName = newName.Replace(invalid, "");
            }
        }

        /// <summary>
        /// The name is cleaned first and stays unchanged unless it collides with an existing title.
        /// </summary>
        public static void CheckNameValidity(IEnumerable<string> titles, ref string newName)
        {
            CheckNameValidity(ref newName);

            if (titles.Contains(newName))
            {
                // A trailing "_<number>" suffix is dropped before renumbering, so "Speed_3" is
                // renumbered from "Speed".
                if (newName.Contains("_") && int.TryParse(newName.Split('_').Last(), out var number))
                {
                    var split = newName.Split('_');
                    split = split.Take(split.Length - 1).ToArray();
                    newName = string.Join("_", split);
                }

                newName = newName.TrimEnd(' ');


                var original = newName;
                var count = 1;
                // Counts up from 1 until a free name is found. With titles {"Speed", "Speed_1"},
                // the input "Speed_1" becomes "Speed_2".
                while (titles.Contains(newName))
                {
                    newName = original + "_" + count;
                    count++;
                }
            }
        }
    }
}
