/*
 * Serializes a selection of target symbols, the data types they depend on and the recording
 * details into one XML string. ExportInfo drives the run: it checks the model's selected records,
 * flattens the given symbols into a list, gathers every data type reachable from them, and writes
 * TargetInfo, DataTypes and Symbols in that order under one root element. The Write helpers each
 * emit one element and its children into the shared XmlWriter. When no data type object is
 * available, the name helpers split a textual type name into namespace, pointer depth, reference
 * flag and bare name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace TwinCAT.TargetBrowser.Control
{
    internal class SymbolExportInfoProvider
    {
        /// <summary>
        /// Its model is checked for invalid records, and it appends its own content to every
        /// written symbol.
        /// </summary>
        Definition.ITargetBrowserExtension _ext;

        /// <summary>
        /// Root element names for data type and symbol entries.
        /// </summary>
        internal const string XML_SYMBOL_ROOT = "Symbol";
        internal const string XML_DATATYPE_ROOT = "DataType";
        private const string XML_NAME = "Name";
        private const string XML_BITSIZE = "BitSize";
        private const string XML_RETURN_BITSIZE = "ReturnBitSize";
        private const string XML_BITOFFSET = "BitOffs";
        private const string XML_SUBITEM = "SubItem";
        private const string XML_TYPE = "Type";
        private const string XML_BASETYPE = "BaseType";
        private const string XML_RETURN_TYPE = "ReturnType";
        private const string XML_ARRAYINFO = "ArrayInfo";
        private const string XML_ARRAYINFO_LBOUND = "LBound";
        private const string XML_ARRAYINFO_ELEMENTS = "Elements";
        private const string XML_ENUMINFO = "EnumInfo";
        private const string XML_ENUMINFO_TEXT = "Text";
        private const string XML_ENUMINFO_VALUE = "Enum";
        private const string XML_METHODPARA = "Parameter";
        private const string XML_COMMENT = "Comment";
        private const string XML_FORMAT = "Format";
        private const string XML_PROPERTIES = "Properties";
        private const string XML_PROPERTY = "Property";
        private const string XML_PROPERTY_NAME = "Name";
        private const string XML_PROPERTY_VALUE = "Value";
        private const string XML_RELATIONS = "Relations";
        private const string XML_METHOD = "Method";
        private const string XML_EXTENDSTYPE = "ExtendsType";
        private const string XML_FUNCTIONPOINTER = "FunctionPointer";
        private const string XML_HIDES = "Hides";
        private const string XML_ATRB_CNAME = "CName";
        private const string XML_ATRB_GUID = "GUID";
        private const string XML_ATRB_GLOBAL = "GlobalType";
        private const string XML_ATRB_IECBASE = "IecBaseType";
        private const string XML_ATRB_SIGNED = "SignedValue";
        private const string XML_ATRB_FLOATINGPOINT = "FloatingPoint";
        private const string XML_ATRB_NAMESPACE = "Namespace";
        private const string XML_ATRB_BITTYPE = "BitType";
        private const string XML_ATRB_HIDETYPE = "HideType";
        private const string XML_ATRB_HIDESUBITEMS = "HideSubItems";
        private const string XML_ATRB_IECDECLARATION = "IecDeclaration";
        private const string XML_ATRB_IECDECLARATIONX64 = "IecDeclarationX64";
        private const string XML_ATRB_TCBASETYPE = "TcBaseType";
        private const string XML_ATRB_AUTODELETETYPE = "AutoDeleteType";
        private const string XML_ATRB_POINTERTO = "PointerTo";
        private const string XML_ATRB_REFERENCETO = "ReferenceTo";
        private const string XML_ATRB_STRINGTYPE = "StringType";
        private const string XML_ATRB_WSTRINGTYPE = "WStringType";

        /// <summary>
        /// Written as the GUID attribute of the BaseType element for Custom data types, which get
        /// no base type name.
        /// </summary>
        private const string BASEGUIDSTR = "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF";

        /// <summary>
        /// Writer settings shared by every export. Indentation is on, and NewLineHandling.None
        /// leaves line breaks inside text and comments exactly as given instead of normalizing or
        /// entitizing them.
        /// </summary>
        private XmlWriterSettings _settings = new XmlWriterSettings();
        public SymbolExportInfoProvider(Definition.ITargetBrowserExtension ext)
        {
            this._ext = ext;
            _settings.Indent = true;
            _settings.NewLineHandling = NewLineHandling.None;
        }

        public Definition.ITargetBrowserExtension Extension
        {
            get
            {
                return this._ext;
            }
        }

        /// <summary>
        /// Runs only when the model implements ITargetBrowserExtensionModelHist. Any selected
        /// record carrying a tag named State with value Invalid aborts the export with an
        /// ApplicationException. Null records and null tag lists are skipped, and when no records
        /// are selected nothing is checked.
        /// </summary>
        private void ValidateRecords()
        {
            TwinCAT.TargetBrowser.Definition.ITargetBrowserExtensionModelHist TBModel = _ext.Model as TwinCAT.TargetBrowser.Definition.ITargetBrowserExtensionModelHist;
            if (TBModel != null)
            {
                if (TBModel.SelectedRecords != null && TBModel.SelectedRecords.Count > 0)
                {
                    foreach (TargetBrowser.Definition.Record rec in TBModel.SelectedRecords)
                    {
                        if (rec != null && rec.Tags != null)
                        {
                            foreach (var tag in rec.Tags)
                            {
                                if (tag.Name == "State")
                                {
                                    if (tag.Value == "Invalid")
                                        throw new ApplicationException("Not all records are not valid right now... wait a few seconds and try again.");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validation runs before the writer is created, so an invalid record throws without
        /// producing output. The flattened symbol list is built first because both the DataTypes
        /// and the Symbols sections are derived from it; a null symbols array yields empty
        /// DataTypes and Symbols elements. Flush must come before ToString, or buffered output
        /// would be missing from the returned string.
        /// </summary>
        public string ExportInfo(string _targetInfo, List<RecordVM> recs,  params Definition.ISymbol[] symbols)
        {
            ValidateRecords();
            StringBuilder tb = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(tb, _settings);
            writer.WriteStartElement("TargetBrowserExportInfo");
            List<Definition.ISymbol> ssymbols = new List<TargetBrowser.Definition.ISymbol>();
            if (symbols != null)
            {
                foreach(TargetBrowser.Definition.ISymbol sym in symbols)
                {
                    AddSymbols(sym, ssymbols);
                }
            }
            CreateTargetInfo(writer, _targetInfo, recs);
            CreateDatatypeInfos(writer, TypesToExport(ssymbols));
            CreateSymbolsInfos(writer, ssymbols);
            writer.WriteEndElement();
            writer.Flush();
            return tb.ToString();
        }

        /// <summary>
        /// WriteRaw copies the address string into the output without escaping, so it must already
        /// be valid XML content. The records follow it inside the same TargetInfo element, whose
        /// TargetId attribute is written as 0.
        /// </summary>
        private void CreateTargetInfo(XmlWriter writer,string address, List<RecordVM> recs)
        {
            writer.WriteStartElement("TargetInfo");
            writer.WriteAttributeString("TargetId", System.Xml.XmlConvert.ToString(0));
            writer.WriteRaw(address);
            WriteRecords(writer, recs);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Depth-first walk that registers a type under its name. It then follows the base type for
        /// Alias, Reference, Redefine, Enum, Array and Struct, and the member types for Struct and
        /// Union; other categories are stored without following anything. Two different types with
        /// the same name keep only the first one reached. For example, a Struct whose two members
        /// are both INT adds the struct and INT once each.
        /// </summary>
        private void TypesToExport(Definition.IDataType datatype, ref Dictionary<string, Definition.IDataType> types)
        {
            if (datatype != null)
            {
                // Checking the name before descending also ends the recursion for types that refer
                // back to themselves through members or base types.
                if (types.ContainsKey(datatype.Name))
                {
                    return;
                }
                types[datatype.Name] = datatype;
                switch (datatype.Category)
                {
                    case Definition.DataTypeCategory.Alias:
                        if (datatype.BaseType != null)
                        {
                            TypesToExport(datatype.BaseType, ref types);
                        }
                        break;
                    case Definition.DataTypeCategory.Reference:
                        if (datatype.BaseType != null)
                        {
                            TypesToExport(datatype.BaseType, ref types);
                        }
                        break;
                    case Definition.DataTypeCategory.Redefine:
                        if (datatype.BaseType != null)
                        {
                            TypesToExport(datatype.BaseType, ref types);
                        }
                        break;
                    case Definition.DataTypeCategory.Enum:
                        if (datatype.BaseType != null)
                        {
                            TypesToExport(datatype.BaseType, ref types);
                        }
                        break;
                    case Definition.DataTypeCategory.Array:
                        if (datatype.BaseType != null)
                        {
                            TypesToExport(datatype.BaseType, ref types);
                        }
                        break;
                    case Definition.DataTypeCategory.Struct:
                        if (datatype.BaseType != null)
                        {
                            TypesToExport(datatype.BaseType, ref types);
                        }
                        foreach (Definition.ISubItemInfo param in datatype.SubItemInfos)
                        {
                            if (param.DataType != null)
                            {
                                TypesToExport(param.DataType, ref types);
                            }
                        }
                        break;
                    case Definition.DataTypeCategory.Union:
                        foreach (TargetBrowser.Definition.ISubItemInfo union in datatype.SubItemInfos)
                        {
                            if (union.DataType != null)
                            {
                                TypesToExport(union.DataType, ref types);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Seeds the walk from each symbol's data type; symbols without one contribute nothing. The
        /// shared dictionary removes duplicates across symbols.
        /// </summary>
        private Dictionary<string,Definition.IDataType> TypesToExport(List<TargetBrowser.Definition.ISymbol> symbols)
        {
            Dictionary<string, Definition.IDataType> types = new Dictionary<string, TargetBrowser.Definition.IDataType>();
            foreach (TargetBrowser.Definition.ISymbol sym in symbols)
            {
                if (sym.DataType != null)
                {
                    TypesToExport(sym.DataType, ref types);
                }
            }
            return types;
        }
    
        /// <summary>
        /// Writes one DataType element per collected type; an empty dictionary gives an empty
        /// DataTypes element.
        /// </summary>
        private void CreateDatatypeInfos(XmlWriter writer,Dictionary<string,Definition.IDataType> types)
        {
            writer.WriteStartElement("DataTypes");
            foreach (KeyValuePair<string,Definition.IDataType> kv in types)
            {
                WriteDataType(writer, kv.Value);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes nothing when the base type object has an empty name, or when there is no object
        /// and basetypeName is empty. With an object, its Namespace, IsPointer and IsReference
        /// supply the attributes, and PointerTo is written as 1 when set. Without an object, the
        /// attributes are parsed from basetypeName. For example, POINTER TO POINTER TO Lib.T gives
        /// PointerTo 2, no Namespace attribute because pointer names count as global, and the text
        /// T.
        /// </summary>
        private void WriteBaseType(XmlWriter writer, Definition.IDataType basetype, string basetypeName)
        {
            if (basetype != null && string.IsNullOrEmpty(basetype.Name))
            {
                return;
            }
            else if (basetype == null && string.IsNullOrEmpty(basetypeName))
            {
                return;
            }
            writer.WriteStartElement(XML_BASETYPE);
            if (basetype != null)
            {
                if (!string.IsNullOrEmpty(basetype.Namespace))
                {
                    writer.WriteAttributeString(XML_ATRB_NAMESPACE, basetype.Namespace);
                }
                if (basetype.IsPointer)
                {
                    writer.WriteAttributeString(XML_ATRB_POINTERTO, XmlConvert.ToString(1));
                }
                if (basetype.IsReference)
                {
                    writer.WriteAttributeString(XML_ATRB_REFERENCETO, XmlConvert.ToString(true));
                }
                writer.WriteString(RemovePtrRefFromName(basetype.Name));
            }
            else
            {
                
                string ns = GetNamespace(basetypeName);
                if (!string.IsNullOrEmpty(ns))
                {
                    writer.WriteAttributeString(XML_ATRB_NAMESPACE, ns);
                }
                int ptrlvl = PointerLvl(basetypeName);
                if (ptrlvl > 0)
                {
                    writer.WriteAttributeString(XML_ATRB_POINTERTO, ptrlvl.ToString());
                }
                if (IsReferenceTypeName(basetypeName))
                {
                    writer.WriteAttributeString(XML_ATRB_REFERENCETO, "True");
                }
                writer.WriteString(GetName(basetypeName));
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes Name (with BitType, StringType or WStringType and Namespace attributes) and
        /// BitSize, then content chosen by category. Custom gets a BaseType carrying only the fixed
        /// GUID; Alias, Redefine and Reference get just their base type. Enum and Array add one
        /// EnumInfo per value or one ArrayInfo per dimension after the base type. Struct writes its
        /// base type and a SubItem per member, while Union writes its members through WriteField
        /// with no base type. A null type writes nothing.
        /// </summary>
        private void WriteDataType(XmlWriter writer,TwinCAT.TargetBrowser.Definition.IDataType datatype)
        {
            if (datatype == null)
            {
                return;
            }
            Definition.DataTypeCategory cat = datatype.Category;
            writer.WriteStartElement(XML_DATATYPE_ROOT);
            writer.WriteStartElement(XML_NAME);
            if (datatype.IsBitType)
            {
                writer.WriteAttributeString(XML_ATRB_BITTYPE, XmlConvert.ToString(true));
            }
            if (cat == Definition.DataTypeCategory.String)
            {
                writer.WriteAttributeString(XML_ATRB_STRINGTYPE, XmlConvert.ToString(true));
            }
            else if (cat == Definition.DataTypeCategory.StringW)
            {
                writer.WriteAttributeString(XML_ATRB_WSTRINGTYPE, XmlConvert.ToString(true));
            }
            if (!string.IsNullOrEmpty(datatype.Namespace))
            {
                writer.WriteAttributeString(XML_ATRB_NAMESPACE, datatype.Namespace);
            }

            writer.WriteString(datatype.Name);
            writer.WriteEndElement();

            writer.WriteElementString(XML_BITSIZE, XmlConvert.ToString(datatype.BitSize));

            if (cat == Definition.DataTypeCategory.Custom)
            {
                writer.WriteStartElement(XML_BASETYPE);
                writer.WriteAttributeString(XML_ATRB_GUID, BASEGUIDSTR);
                writer.WriteEndElement();
            }
            else if (datatype.Category == Definition.DataTypeCategory.Alias)
            {
                WriteBaseType(writer, datatype.BaseType, datatype.BaseTypeName);
            }
            else if (cat == Definition.DataTypeCategory.Redefine)
            {
                WriteBaseType(writer, datatype.BaseType, datatype.BaseTypeName);
            }
            else if (cat == Definition.DataTypeCategory.Reference)
            {
                WriteBaseType(writer, datatype.BaseType, datatype.BaseTypeName);
            }
            else if (cat == Definition.DataTypeCategory.Enum)
            {
                WriteBaseType(writer, datatype.BaseType, datatype.BaseTypeName);
                if (datatype.EnumInfos != null)
                {
                    foreach (Definition.IEnumInfo e in datatype.EnumInfos)
                    {
                        WriteEnumInfo(writer, e);
                    }
                }
            }
            else if (cat == Definition.DataTypeCategory.Array)
            {
                WriteBaseType(writer, datatype.BaseType, datatype.BaseTypeName);
                if (datatype.ArrayInfos != null)
                {
                    foreach (Definition.IArrayInfo dim in datatype.ArrayInfos)
                    {
                        WriteArrayInfo(writer, dim);
                    }
                }
            }
            else if (cat == Definition.DataTypeCategory.Struct)
            {
                WriteBaseType(writer, datatype.BaseType, datatype.BaseTypeName);

                if (datatype.SubItemInfos != null)
                {
                    foreach (Definition.ISubItemInfo m in datatype.SubItemInfos)
                    {
                        WriteSubItem(writer, m);
                    }
                }
            }
            else if (cat == Definition.DataTypeCategory.Union)
            {
                if (datatype.SubItemInfos != null)
                {
                    foreach (Definition.ISubItemInfo field in datatype.SubItemInfos)
                    {
                        WriteField(writer, field);
                    }
                }
            }
            // Properties is written only when there is at least one entry, so types without
            // properties carry no empty Properties element. Methods follow for every category.
            if (datatype.Properties != null && datatype.Properties.Count > 0)
            {
                WriteAttributes(writer, datatype.Properties);
            }

            if (datatype.MethodInfos != null)
            {
                foreach (Definition.IMethodInfo m in datatype.MethodInfos)
                {
                    WriteMethodInfo(writer, m);
                }
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// The parameter's type is known only by its text, so namespace, pointer depth, reference
        /// flag and bare name are all parsed from TypeName. Size is treated as bytes and multiplied
        /// by 8 for BitSize, so a 4-byte parameter gives 32.
        /// </summary>
        private void WriteMethodParaInfo(XmlWriter writer,Definition.IMethodParamInfo para)
        {
            writer.WriteStartElement(XML_METHODPARA);

            writer.WriteElementString(XML_NAME, para.Name);

            if (para != null && para.Comment != null && !string.IsNullOrEmpty(para.Comment))
            {
                writer.WriteStartElement(XML_COMMENT);
                writer.WriteCData(para.Comment);
                writer.WriteEndElement();
            }

            string typeNamespace = GetNamespace(para.TypeName);

            writer.WriteStartElement(XML_TYPE);
            if (!string.IsNullOrEmpty(typeNamespace))
            {
                writer.WriteAttributeString(XML_ATRB_NAMESPACE, typeNamespace);
            }
            int ptrlvl = PointerLvl(para.TypeName);
            if (ptrlvl > 0)
            {
                writer.WriteAttributeString(XML_ATRB_POINTERTO, ptrlvl.ToString());
            }
            if (IsReferenceTypeName(para.TypeName))
            {
                writer.WriteAttributeString(XML_ATRB_REFERENCETO, "True");
            }
            writer.WriteString(GetName(para.TypeName));
            writer.WriteEndElement();

            writer.WriteElementString(XML_BITSIZE, XmlConvert.ToString(para.Size * 8));
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes Name, an optional CDATA Comment, and ReturnType parsed from the return type text
        /// the same way as parameter types. ReturnBitSize is ReturnTypeSize times 8, and one
        /// Parameter element follows per parameter, in order.
        /// </summary>
        private void WriteMethodInfo(XmlWriter writer, Definition.IMethodInfo Method)
        {
            
            writer.WriteStartElement(XML_METHOD);
            writer.WriteElementString(XML_NAME, Method.Name);
            if (!string.IsNullOrEmpty(Method.Comment))
            {
                writer.WriteStartElement(XML_COMMENT);
                writer.WriteCData(Method.Comment);
                writer.WriteEndElement();
            }
            writer.WriteStartElement(XML_RETURN_TYPE);

            string typeNamespace = GetNamespace(Method.ReturnType);

            if (!string.IsNullOrEmpty(typeNamespace))
            {
                writer.WriteAttributeString(XML_ATRB_NAMESPACE, typeNamespace);
            }
            int ptrlvl = PointerLvl(Method.ReturnType);
            if (ptrlvl > 0)
            {
                writer.WriteAttributeString(XML_ATRB_POINTERTO, ptrlvl.ToString());
            }
            if (IsReferenceTypeName(Method.ReturnType))
            {
                writer.WriteAttributeString(XML_ATRB_REFERENCETO, "True");
            }
            writer.WriteString(GetName(Method.ReturnType));

            writer.WriteEndElement();
            writer.WriteElementString(XML_RETURN_BITSIZE, XmlConvert.ToString(Method.ReturnTypeSize * 8));
            if (Method.ParameterInfos != null)
            {
                foreach (Definition.IMethodParamInfo para in Method.ParameterInfos)
                {
                    WriteMethodParaInfo(writer,para);
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each dimension is written on its own; a dimension with lower bound 1 and 10 elements
        /// becomes LBound 1 and Elements 10.
        /// </summary>
        private void WriteArrayInfo(XmlWriter writer, Definition.IArrayInfo dim)
        {
            writer.WriteStartElement(XML_ARRAYINFO);
            writer.WriteElementString(XML_ARRAYINFO_LBOUND, XmlConvert.ToString(dim.LowerBound));
            writer.WriteElementString(XML_ARRAYINFO_ELEMENTS, XmlConvert.ToString(dim.ElementCount));
            writer.WriteEndElement();
        }
        /// <summary>
        /// Text is always written. The Enum value element is written only when the value is
        /// non-null and Convert.ToInt32 accepts it, so a value outside the Int32 range, or of a
        /// type it cannot convert, leaves the entry with Text alone.
        /// </summary>
        private void WriteEnumInfo(XmlWriter writer, Definition.IEnumInfo e)
        {
            writer.WriteStartElement(XML_ENUMINFO);
            writer.WriteElementString(XML_ENUMINFO_TEXT, e.Name);
            if (e.Value != null)
            {
                try
                {
                    writer.WriteElementString(XML_ENUMINFO_VALUE, Convert.ToInt32(e.Value).ToString());
                }
                catch (Exception)
                {
 
                }
            }
            writer.WriteEndElement();
        }
  
        /// <summary>
        /// Returns the text before the last dot, so Lib.Sub.MyType gives Lib.Sub. It returns an
        /// empty string for null, for names with no dot or a dot only at position 0, and for array,
        /// string, pointer or reference names, which are treated as global.
        /// </summary>
        private string GetNamespace(string fullName)
        {
            if (fullName == null)
                return "";
            if (IsGlobalTypeName(fullName))
            {
                return "";
            }
            int li = fullName.LastIndexOf('.');
            if (li > 0)
            {
                return RemovePtrRefFromName(fullName.Substring(0, li));
            }
            return "";
        }
        /// <summary>
        /// A name counts as global when it looks like an array, string, pointer or reference
        /// declaration, and such names get no namespace.
        /// </summary>
        private bool IsGlobalTypeName(string name)
        {
            return IsArrayTypeName(name) || 
                IsStringTypeName(name) || 
                IsPointerTypeName(name) || 
                IsReferenceTypeName(name);
        }
        private bool IsPointerTypeName(string name)
        {
            return name.Contains("POINTER TO");
        }
        private bool IsReferenceTypeName(string name)
        {
            return name.Contains("REFERENCE TO");
        }
        /// <summary>
        /// All three markers are required, so ARRAY [0..9] OF INT matches while a name merely
        /// containing ARRAY does not.
        /// </summary>
        private bool IsArrayTypeName(string name)
        {
            return name.Contains("ARRAY ") && name.Contains("..") && name.Contains(" OF ");
        }
        /// <summary>
        /// A substring test, so STRING(80) and WSTRING both match.
        /// </summary>
        private bool IsStringTypeName(string name)
        {
            return name.Contains("STRING") || name.Contains("WSTRING");
        }
        /// <summary>
        /// Counts occurrences of POINTER TO followed by a space, each search starting one character
        /// after the previous hit. POINTER TO POINTER TO INT gives 2, and a name without the prefix
        /// gives 0.
        /// </summary>
        private int PointerLvl(string fullName)
        {
            int ret = 0;
            for (int pidx = fullName.IndexOf("POINTER TO "); pidx >= 0; pidx = fullName.IndexOf("POINTER TO ", pidx + 1))
            {
                ret++;
            }
            return ret;
        }
        /// <summary>
        /// Takes the part after the last dot (array names are kept whole) and strips
        /// pointer/reference prefixes, e.g. "POINTER TO Lib.MyType" gives "MyType".
        /// </summary>
        private string GetName(string fullName)
        {
            if (fullName == null)
                return "";
            int li = fullName.LastIndexOf('.');
            if (li > 0 && !IsArrayTypeName(fullName))
            {
                return RemovePtrRefFromName(fullName.Substring(li + 1));
            }
            else
            {
                return RemovePtrRefFromName(fullName);
            }
        }
        /// <summary>
        /// Deletes every POINTER TO and REFERENCE TO prefix together with its trailing space,
        /// wherever it occurs, so POINTER TO POINTER TO INT becomes INT.
        /// </summary>
        private string RemovePtrRefFromName(string name)
        {
            return  name.
                Replace("POINTER TO ", "").
                Replace("REFERENCE TO ", "");
        }
        /// <summary>
        /// Writes one struct member as Name, Type, an optional CDATA Comment, BitSize and BitOffs.
        /// The Type namespace and text come from the member's data type object when there is one;
        /// otherwise they are parsed from TypeName. PointerTo and ReferenceTo come from the
        /// member's IsPointer and IsReference flags, with PointerTo written as 1.
        /// </summary>
        private void WriteSubItem(System.Xml.XmlWriter writer, Definition.ISubItemInfo m)
        {
            writer.WriteStartElement(XML_SUBITEM);
            writer.WriteElementString(XML_NAME, m.Name);
            writer.WriteStartElement(XML_TYPE);

            if (m.DataType != null)
            {
                if (!string.IsNullOrEmpty(m.DataType.Namespace))
                {
                    writer.WriteAttributeString(XML_ATRB_NAMESPACE, m.DataType.Namespace);
                }
            }
            else
            {
                string ns = GetNamespace(m.TypeName);
                if (!string.IsNullOrEmpty(ns))
                {
                    writer.WriteAttributeString(XML_ATRB_NAMESPACE, ns);
                }
            }
           
            if (m.IsPointer)
            {
                writer.WriteAttributeString(XML_ATRB_POINTERTO, XmlConvert.ToString(1));
            }
            if (m.IsReference)
            {
                writer.WriteAttributeString(XML_ATRB_REFERENCETO, XmlConvert.ToString(true));
            }

            if (m.DataType != null)
            {
                writer.WriteString(RemovePtrRefFromName(m.DataType.Name));
            }
            else
            {
                writer.WriteString(GetName(m.TypeName));
            }

            writer.WriteEndElement();

            if (!string.IsNullOrEmpty(m.Comment))
            {
                writer.WriteStartElement(XML_COMMENT);
                writer.WriteCData(m.Comment);
                writer.WriteEndElement();
            }
            writer.WriteElementString(XML_BITSIZE, XmlConvert.ToString(m.BitSize));
            writer.WriteElementString(XML_BITOFFSET, XmlConvert.ToString(m.BitOffset));

            writer.WriteEndElement();
        }
        /// <summary>
        /// Handles Type the same way as WriteSubItem but for union members. Only Name, Type and an
        /// optional Comment are written, with no BitSize or BitOffs.
        /// </summary>
        private void WriteField(System.Xml.XmlWriter writer, Definition.ISubItemInfo f)
        {
            writer.WriteStartElement(XML_SUBITEM);
            writer.WriteElementString(XML_NAME, f.Name);
            
            writer.WriteStartElement(XML_TYPE);

            if (f.DataType != null)
            {
                if (!string.IsNullOrEmpty(f.DataType.Namespace))
                {
                    writer.WriteAttributeString(XML_ATRB_NAMESPACE, f.DataType.Namespace);
                }
            }
            else
            {
                string ns = GetNamespace(f.TypeName);
                if (!string.IsNullOrEmpty(ns))
                {
                    writer.WriteAttributeString(XML_ATRB_NAMESPACE, ns);
                }
            }
            if (f.IsPointer)
            {
                writer.WriteAttributeString(XML_ATRB_POINTERTO, XmlConvert.ToString(1));
            }
            if (f.IsReference)
            {
                writer.WriteAttributeString(XML_ATRB_REFERENCETO, XmlConvert.ToString(true));
            }

            if (f.DataType != null)
            {
                writer.WriteString(RemovePtrRefFromName(f.DataType.Name));
            }
            else
            {
                writer.WriteString(GetName(f.TypeName));
            }

            writer.WriteEndElement();

            if (!string.IsNullOrEmpty(f.Comment))
            {
                writer.WriteStartElement(XML_COMMENT);
                writer.WriteCData(f.Comment);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
        /// <summary>
        /// Flattens symbols into the export list. A symbol whose ByteSize or BitSize is negative is
        /// not added itself; its sub-symbols are examined recursively, in order, instead. Any other
        /// symbol is added as is, without descending into its children. Null symbols and null
        /// sub-symbol lists are skipped, and duplicates are not removed, so a symbol passed twice
        /// is exported twice.
        /// </summary>
        private void AddSymbols(Definition.ISymbol sym, List<Definition.ISymbol> symbols)
        {
            if (symbols == null)
            {
                return;
            }
            if (sym != null)
            {
                if (sym.ByteSize < 0 || sym.BitSize < 0)
                {
                    ReadOnlyCollection<TargetBrowser.Definition.ISymbol> subSymbols = sym.SubSymbols;
                    if (subSymbols != null)
                        foreach (Definition.ISymbol subsym in subSymbols)
                        {
                            AddSymbols(subsym, symbols);
                        }
                }
                else
                {
                    symbols.Add(sym);
                }
            }
        }
        /// <summary>
        /// Writes one Symbol per list entry, in list order; a null list writes no Symbols element
        /// at all.
        /// </summary>
        private void CreateSymbolsInfos(XmlWriter writer, List<Definition.ISymbol> symbols)
        {
            if (symbols == null)
            {
                return;
            }
            writer.WriteStartElement("Symbols");
            for (int i = 0; i < symbols.Count; i++)
            {
                WriteSymbol(writer, i, symbols[i]);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the symbol's InstancePath as Name, followed by BaseType, BitSize, Comment, a
        /// Properties element and whatever the extension appends, all inside one Symbol element.
        /// The BaseType namespace and text come from the data type object when there is one,
        /// otherwise from parsing TypeName.
        /// </summary>
        private void WriteSymbol(XmlWriter writer, int TargetId, Definition.ISymbol symbol)
        {
            writer.WriteStartElement(XML_SYMBOL_ROOT);
            writer.WriteAttributeString("TargetId", System.Xml.XmlConvert.ToString(0));
            writer.WriteElementString(XML_NAME, symbol.InstancePath);

            writer.WriteStartElement(XML_BASETYPE);

            if (symbol.DataType != null)
            {
                if (!string.IsNullOrEmpty(symbol.DataType.Namespace))
                {
                    writer.WriteAttributeString(XML_ATRB_NAMESPACE, symbol.DataType.Namespace);
                }
            }
            else
            {
                string typeNamespace = GetNamespace(symbol.TypeName);
                if (!string.IsNullOrEmpty(typeNamespace))
                {
                    writer.WriteAttributeString(XML_ATRB_NAMESPACE, typeNamespace);
                }
            }

            if (symbol.IsPointer)
            {
                writer.WriteAttributeString(XML_ATRB_POINTERTO, XmlConvert.ToString(1));
            }
            if (symbol.IsReference)
            {
                writer.WriteAttributeString(XML_ATRB_REFERENCETO, XmlConvert.ToString(true));
            }

            if (symbol.DataType != null)
            {
                writer.WriteString(RemovePtrRefFromName(symbol.DataType.Name));
            }
            else
            {
                writer.WriteString(GetName(symbol.TypeName));
            }
            
            writer.WriteEndElement();

            writer.WriteElementString(XML_BITSIZE, XmlConvert.ToString(symbol.BitSize));
            writer.WriteElementString(XML_COMMENT, symbol.Comment);

            // properties
            Dictionary<string, Definition.IProperty> atrbs = new Dictionary<string, TargetBrowser.Definition.IProperty>();
            // Collects properties from the symbol and then from each ancestor up the Parent chain.
            // A name already collected is not replaced, so the nearest definition wins: if the
            // symbol has Unit = mm and its parent Unit = m, only Unit = mm is written.
            var attributes = symbol.Properties;
            if (attributes != null)
            {
                if (attributes.Count > 0)
                {
                    foreach (TargetBrowser.Definition.IProperty atrb in attributes)
                    {
                        if (atrb != null && !atrbs.ContainsKey(atrb.Name))
                        {
                            atrbs.Add(atrb.Name, atrb);
                        }
                    }
                }
            }
            Definition.ISymbol parent = symbol.Parent;
            while (parent != null)
            {
                attributes = parent.Properties;
                if (attributes != null)
                {
                    if (attributes.Count > 0)
                    {
                        foreach (TargetBrowser.Definition.IProperty atrb in attributes)
                        {
                            if (atrb != null && !atrbs.ContainsKey(atrb.Name))
                            {
                                atrbs.Add(atrb.Name, atrb);
                            }
                        }
                    }
                }
                parent = parent.Parent;
            }
            // This overload writes a Properties element even when nothing was collected, so every
            // Symbol has one.
            WriteAttributes(writer, atrbs);
            // The extension writes into the still-open Symbol element, after Properties and before
            // the element is closed.
            _ext.AddSymbolProperties(writer,symbol);
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// Used for data type properties. Entries are written in collection order, and repeated
        /// names are all kept.
        /// </summary>
        private void WriteAttributes(XmlWriter writer, ReadOnlyCollection<Definition.IProperty> attributes)
        {
            if (writer == null || attributes == null)
            {
                return;
            }
            writer.WriteStartElement(XML_PROPERTIES);
            foreach (Definition.IProperty atrb in attributes)
            {
                WriteAttribute(writer, atrb);
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Used for the merged symbol properties, whose names are already unique.
        /// </summary>
        private void WriteAttributes(XmlWriter writer, Dictionary<string,Definition.IProperty> attributes)
        {
            if (writer == null || attributes == null)
            {
                return;
            }
            writer.WriteStartElement(XML_PROPERTIES);
            foreach (Definition.IProperty atrb in attributes.Values)
            {
                WriteAttribute(writer, atrb);
            }
            writer.WriteEndElement();
        }
        private void WriteAttribute(XmlWriter writer, Definition.IProperty atrb)
        {
            writer.WriteStartElement(XML_PROPERTY);
            writer.WriteElementString(XML_PROPERTY_NAME, atrb.Name);
            writer.WriteElementString(XML_PROPERTY_VALUE, atrb.Value);
            writer.WriteEndElement();
        }
        /// <summary>
        /// A Records element is written only when there is at least one record; null entries are
        /// skipped by WriteRecord.
        /// </summary>
        private void WriteRecords(XmlWriter writer, List<RecordVM> recs)
        {
            if (recs != null && recs.Count > 0)
            {
                writer.WriteStartElement("Records");
                foreach (RecordVM rec in recs)
                {
                    WriteRecord(writer, rec);
                }
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Start and end times are written as Windows file times via ToFileTime, which converts to
        /// UTC and counts 100-nanosecond intervals from the file time epoch. The record's time
        /// range selections and tags follow.
        /// </summary>
        private void WriteRecord(XmlWriter writer, RecordVM rec)
        {
            if (rec != null)
            {
                writer.WriteStartElement("Record");
                writer.WriteElementString("Id", rec.ID.ToString());
                writer.WriteElementString("Alias", rec.Alias);
                writer.WriteElementString("StartTime", rec.RecTimeRange.StartTime.ToFileTime().ToString());
                writer.WriteElementString("EndTime", rec.RecTimeRange.EndTime.ToFileTime().ToString());
                WriteTimeRangeSelection(writer, rec);
                WriteTags(writer, rec.Tags);
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// The Tags element appears only for a non-empty list; null tags inside it are skipped.
        /// </summary>
        private void WriteTags(XmlWriter writer, ObservableCollection<RecordTagVM> tags)
        {
            if (tags != null && tags.Count > 0)
            {
                writer.WriteStartElement("Tags");
                foreach (RecordTagVM tag in tags)
                {
                    WriteTag(writer, tag);
                }
                writer.WriteEndElement();
            }
        }
        private void WriteTag(XmlWriter writer, RecordTagVM tag)
        {
            if (tag != null)
            {
                writer.WriteStartElement("Tag");
                writer.WriteElementString("Name", tag.Name);
                writer.WriteElementString("Value", tag.Value);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Selections use the same file time encoding as the record times. TimeRangeSelections is
        /// omitted when the record has none, and null selections are skipped.
        /// </summary>
        private void WriteTimeRangeSelection(XmlWriter writer, RecordVM rec)
        {
            if (rec.Selections != null && rec.Selections.Count > 0)
            {
                writer.WriteStartElement("TimeRangeSelections");
                foreach (RngSelectionElementVM sel in rec.Selections)
                {
                    WriteTimeRangeSelectionElement(writer, sel);
                }
                writer.WriteEndElement();
            }
        }
        private void WriteTimeRangeSelectionElement(XmlWriter writer, RngSelectionElementVM sel)
        {
            if (sel != null)
            {
                writer.WriteStartElement("TimeRangeSelection");
                writer.WriteElementString("StartTime", sel.StartTime.ToFileTime().ToString());
                writer.WriteElementString("EndTime", sel.EndTime.ToFileTime().ToString());
                writer.WriteEndElement();
            }
        }
    }
}
