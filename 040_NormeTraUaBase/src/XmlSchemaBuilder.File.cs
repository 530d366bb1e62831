using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A class that builds and XML schema for a structure type.
    /// </summary>
    public class XmlSchemaBuilder
    {
        #region Private Fields
        private const string XmlSchemaNamespaceUri = "http://www.w3.org/2001/XMLSchema";
        private const string BuiltInTypesNamespaceUri = "http://opcfoundation.org/UA/2008/02/Types.xsd";
        /// <summary>
        /// All known types keyed by qualified name: the built-in types from the base schema, the
        /// loaded dictionary, and every type added since.
        /// </summary>
        private Dictionary<XmlQualifiedName, XmlSchemaObject> m_types;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the id of the dictionary to generate.
        /// </summary>
        /// <value>The dictionary id.</value>
        public NodeId DictionaryId { get; set; }

        /// <summary>
        /// Gets the namespace URI for the types being generated.
        /// </summary>
        /// <value>The namespace URI.</value>
        public string NamespaceUri { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// NamespaceUri stays null with this constructor.
        /// </summary>
        internal XmlSchemaBuilder()
        {
            m_types = new Dictionary<XmlQualifiedName, XmlSchemaObject>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSchemaBuilder"/> class.
        /// </summary>
        /// <param name="namespaceUri">The namespace URI.</param>
        public XmlSchemaBuilder(string namespaceUri)
            : this()
        {
            NamespaceUri = namespaceUri;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSchemaBuilder"/> class.
        /// </summary>
        /// <param name="dictionary">The schema for the existing data type dictionary.</param>
        public XmlSchemaBuilder(byte[] dictionary)
        : this()
        {
            XmlSchema schema;

            using (MemoryStream istrm = new MemoryStream(dictionary))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are skipped and no resolver is set, so the reader does not fetch external
                // entities or documents while parsing.
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;

                using (XmlReader reader = XmlReader.Create(istrm, settings))
                {
                    // With no validation handler, schema errors are raised as exceptions rather
                    // than reported.
                    schema = XmlSchema.Read(reader, null);
                }

                // The namespace comes from the schema itself; SetDictionary then replaces m_types
                // with the built-in types plus this schema's types.
                NamespaceUri = schema.TargetNamespace;
                SetDictionary(schema);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSchemaBuilder"/> class.
        /// </summary>
        /// <param name="dictionary">The schema for the existing data type dictionary.</param>
        public XmlSchemaBuilder(XmlSchema dictionary)
        : this()
        {
            NamespaceUri = dictionary.TargetNamespace;
            SetDictionary(dictionary);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Walks only the elements that sit directly in a complex type's sequence and follows those
        /// whose type is in the given namespace and present in m_types. Results go into types in
        /// dependency order; foundTypes holds every name already collected.
        /// </summary>
        private void FindDependentTypes(
            string namespaceUri,
            XmlSchemaObject type,
            List<XmlSchemaObject> types,
            Dictionary<XmlQualifiedName, XmlSchemaObject> foundTypes)
        {
            XmlSchemaComplexType complexType = type as XmlSchemaComplexType;

            if (complexType != null)
            {
                if (complexType.Particle is XmlSchemaSequence)
                {
                    XmlSchemaSequence sequence = complexType.Particle as XmlSchemaSequence;

                    if (sequence != null)
                    {
                        foreach (XmlSchemaObject field in sequence.Items)
                        {
                            XmlSchemaElement element = field as XmlSchemaElement;

                            if (element != null)
                            {
                                if (element.SchemaTypeName != null && element.SchemaTypeName.Namespace == namespaceUri)
                                {
                                    if (!foundTypes.ContainsKey(element.SchemaTypeName))
                                    {
                                        XmlSchemaObject subType = null;

                                        if (m_types.TryGetValue(element.SchemaTypeName, out subType))
                                        {
                                            // The type is recorded before recursing so a type that
                                            // refers back to itself or to an ancestor stops the
                                            // recursion instead of looping.
                                            foundTypes.Add(element.SchemaTypeName, subType);
                                            FindDependentTypes(namespaceUri, subType, types, foundTypes);
                                            // Added after its own dependencies, so the list is in
                                            // dependency order: a type always follows the types
                                            // its elements use.
                                            types.Add(subType);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a BuiltInType into an XML type name.
        /// </summary>
        /// <param name="type">The built in type.</param>
        /// <returns>The XML type name</returns>
        private static XmlQualifiedName GetSimpleTypeName(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean: { return new XmlQualifiedName("boolean", XmlSchemaNamespaceUri); }
                case BuiltInType.SByte: { return new XmlQualifiedName("byte", XmlSchemaNamespaceUri); }
                case BuiltInType.Byte: { return new XmlQualifiedName("unsignedByte", XmlSchemaNamespaceUri); }
                case BuiltInType.Int16: { return new XmlQualifiedName("short", XmlSchemaNamespaceUri); }
                case BuiltInType.UInt16: { return new XmlQualifiedName("unsignedShort", XmlSchemaNamespaceUri); }
                case BuiltInType.Int32: { return new XmlQualifiedName("int", XmlSchemaNamespaceUri); }
                case BuiltInType.UInt32: { return new XmlQualifiedName("unsignedInt", XmlSchemaNamespaceUri); }
                case BuiltInType.Int64: { return new XmlQualifiedName("long", XmlSchemaNamespaceUri); }
                case BuiltInType.UInt64: { return new XmlQualifiedName("unsignedLong", XmlSchemaNamespaceUri); }
                case BuiltInType.Float: { return new XmlQualifiedName("float", XmlSchemaNamespaceUri); }
                case BuiltInType.Double: { return new XmlQualifiedName("double", XmlSchemaNamespaceUri); }
                case BuiltInType.DateTime: { return new XmlQualifiedName("dateTime", XmlSchemaNamespaceUri); }
                case BuiltInType.String: { return new XmlQualifiedName("string", XmlSchemaNamespaceUri); }
                case BuiltInType.ByteString: { return new XmlQualifiedName("base64Binary", XmlSchemaNamespaceUri); }
            }

            // Types without an XSD primitive are named after the enum member in the built-in types
            // namespace, e.g. BuiltInType.NodeId becomes NodeId there.
            return new XmlQualifiedName(type.ToString(), BuiltInTypesNamespaceUri);
        }

        /// <summary>
        /// Generates an XML type name for an value array of the specified type.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>
        /// The array type name.
        /// </returns>
        private static XmlQualifiedName GetArrayTypeName(XmlQualifiedName typeName)
        {
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            // check if the item type is contains an array type descriptor.
            if (typeName.Name.StartsWith("ListOf"))
            {
                // A name that already starts with ListOf is taken to be an array type and returned
                // unchanged.
                return typeName;
            }

            // check if the inner type is from the system namespace.
            if (typeName.Namespace == XmlSchemaNamespaceUri)
            {
                // XSD primitives map to the ListOf names in the built-in types namespace, e.g.
                // xs:int becomes ListOfInt32. An XSD type not in this table throws.
                switch (typeName.Name)
                {
                    case "boolean": { return new XmlQualifiedName("ListOfBoolean", BuiltInTypesNamespaceUri); }
                    case "byte": { return new XmlQualifiedName("ListOfSByte", BuiltInTypesNamespaceUri); }
                    case "unsignedByte": { return new XmlQualifiedName("ListOfByte", BuiltInTypesNamespaceUri); }
                    case "short": { return new XmlQualifiedName("ListOfInt16", BuiltInTypesNamespaceUri); }
                    case "unsignedShort": { return new XmlQualifiedName("ListOfUInt16", BuiltInTypesNamespaceUri); }
                    case "int": { return new XmlQualifiedName("ListOfInt32", BuiltInTypesNamespaceUri); }
                    case "unsignedInt": { return new XmlQualifiedName("ListOfUInt32", BuiltInTypesNamespaceUri); }
                    case "long": { return new XmlQualifiedName("ListOfInt64", BuiltInTypesNamespaceUri); }
                    case "unsignedLong": { return new XmlQualifiedName("ListOfUInt64", BuiltInTypesNamespaceUri); }
                    case "float": { return new XmlQualifiedName("ListOfFloat", BuiltInTypesNamespaceUri); }
                    case "double": { return new XmlQualifiedName("ListOfDouble", BuiltInTypesNamespaceUri); }
                    case "dateTime": { return new XmlQualifiedName("ListOfDateTime", BuiltInTypesNamespaceUri); }
                    case "string": { return new XmlQualifiedName("ListOfString", BuiltInTypesNamespaceUri); }
                    case "base64Binary": { return new XmlQualifiedName("ListOfByteString", BuiltInTypesNamespaceUri); }
                    default:
                    {
                        throw new ArgumentException("XML defined type is not supported.", "typeName");
                    }
                }
            }

            // must be a complex type.
            return new XmlQualifiedName("ListOf" + typeName.Name, typeName.Namespace);
        }

        /// <summary>
        /// Adds a field to the structure.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch value.</param>
        /// <returns>
        /// The new field type
        /// </returns>
        private XmlSchemaElement AddField(
            GenericStructureDataTypeField definition,
            List<XmlSchemaElement> fields,
            XmlQualifiedName typeName,
            string switchField,
            long switchValue)
        {
            XmlSchemaElement field = new XmlSchemaElement();
            // Every field is written as optional, at most once.
            field.MinOccurs = 0;
            field.MaxOccurs = 1;

            // set the name.
            field.Name = definition.Name;

            // use the simple type for the field by default.
            field.SchemaTypeName = typeName;

            // add a new array type if necessar.
            if (definition.ValueRank >= 0)
            {
                // Any non-negative ValueRank is written as a ListOf array type; only negative
                // ranks stay scalar.
                field.SchemaTypeName = GetArrayTypeName(typeName);

                // Only ListOf types in this builder's namespace are created here; ListOf types in
                // other namespaces are referenced by name only.
                if (field.SchemaTypeName.Namespace == this.NamespaceUri)
                {
                    XmlSchemaObject arrayType = null;

                    // Each array type is created once and reused by every later field of the same
                    // item type.
                    if (!m_types.TryGetValue(field.SchemaTypeName, out arrayType))
                    {
                        XmlSchemaComplexType array = new XmlSchemaComplexType();
                        array.Name = field.SchemaTypeName.Name;
                        XmlSchemaSequence sequence = new XmlSchemaSequence();
                        XmlSchemaElement element = new XmlSchemaElement();
                        // The array is a sequence of zero or more elements named after the item
                        // type, e.g. ListOfPoint holds Point elements.
                        element.Name = typeName.Name;
                        element.SchemaTypeName = typeName;
                        element.MinOccurs = 0;
                        element.MaxOccursString = "unbounded";
                        sequence.Items.Add(element);
                        array.Particle = sequence;

                        // Registered in m_types rather than the types argument so GetDictionary
                        // and FindDependentTypes can find it.
                        m_types.Add(field.SchemaTypeName, array);
                    }
                }
            }

            // add to list.
            fields.Add(field);

            return field;
        }

        /// <summary>
        /// Adds a field of a simple type to the structure.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="types">The types.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch value.</param>
        /// <param name="fieldType">Type of the field.</param>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue,
            GenericSimpleDataType fieldType)
        {
            AddField(definition, fields, GetSimpleTypeName(fieldType.BuiltInType), switchField, switchValue);
        }

        /// <summary>
        /// Adds a field of an enumerated type to the structure.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="types">The types.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch value.</param>
        /// <param name="fieldType">Type of the field.</param>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue,
            GenericEnumeratedDataType fieldType)
            {
                // define the type if if has not already been defined.
                XmlSchemaObject type = null;

                // The enumeration is defined once per qualified name; later fields of the same
                // type only reference it.
                if (!types.TryGetValue(fieldType.Name, out type))
                {
                    XmlSchemaSimpleType enumeratedType = new XmlSchemaSimpleType();
                    enumeratedType.Name = fieldType.Name.Name;
                    XmlSchemaSimpleTypeRestriction content = new XmlSchemaSimpleTypeRestriction();
                    content.BaseTypeName = new XmlQualifiedName("string", XmlSchemaNamespaceUri);

                    foreach (GenericEnumeratedValue value in fieldType)
                    {
                        XmlSchemaEnumerationFacet facet = new XmlSchemaEnumerationFacet();
                        facet.Value = String.Format("{0}_{1}", value.Name, value.Value);
                        content.Facets.Add(facet);
                    }

                    enumeratedType.Content = content;

                    types.Add(fieldType.Name, enumeratedType);
                }

            // add field.
            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Adds a field of an structure type to the structure.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="types">The types.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch value.</param>
        /// <param name="fieldType">Type of the field.</param>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue,
            GenericStructureDataType fieldType)
            {
                // define the type if if has not already been defined.
                XmlSchemaObject type = null;

                // The structure is defined once per qualified name, and its own fields are added
                // first through the same recursive path.
                if (!types.TryGetValue(fieldType.Name, out type))
                {
                    XmlSchemaComplexType structureType = new XmlSchemaComplexType();
                    structureType.Name = fieldType.Name.Name;
                    List<XmlSchemaElement> structureFields = new List<XmlSchemaElement>();

                    foreach (KeyValuePair<string, GenericStructureDataTypeField> field in fieldType)
                    {
                        AddField(field.Value, types, structureFields, null, 0L);
                    }

                    XmlSchemaSequence sequence = new XmlSchemaSequence();

                    foreach (XmlSchemaElement structureField in structureFields)
                    {
                        sequence.Items.Add(structureField);
                    }

                    structureType.Particle = sequence;
                    types.Add(fieldType.Name, structureType);
                }

            // add field.
            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Adds a field of an union type to the structure.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="types">The types.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch value.</param>
        /// <param name="fieldType">Type of the field.</param>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue,
            GenericUnionDataType fieldType)
            {
                // define the type if if has not already been defined.
                XmlSchemaObject type = null;

                if (!types.TryGetValue(fieldType.Name, out type))
                {
                    XmlSchemaComplexType unionType = new XmlSchemaComplexType();
                    unionType.Name = fieldType.Name.Name;
                    List<XmlSchemaElement> unionFields = new List<XmlSchemaElement>();

                    // The union's first field is its UInt32 switch field, so it is written first in
                    // the sequence, and the member elements go into one choice, as AddStructure
                    // writes a union.
                    foreach (KeyValuePair<string, GenericStructureDataTypeField> field in fieldType)
                    {
                        AddField(field.Value, types, unionFields, null, 0L);
                    }

                    XmlSchemaSequence sequence = new XmlSchemaSequence();
                    sequence.Items.Add(unionFields[0]);
                    XmlSchemaChoice choice = new XmlSchemaChoice();

                    for (int ii = 1; ii < unionFields.Count; ii++)
                    {
                        choice.Items.Add(unionFields[ii]);
                    }

                    sequence.Items.Add(choice);
                    unionType.Particle = sequence;
                    types.Add(fieldType.Name, unionType);
                }

            // add field.
            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Adds a field to the structure.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="types">The data types.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch value.</param>
        private void AddField(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue)
        {
            // A field whose type description matches none of these kinds adds no element.
            if (definition.TypeDescription is GenericSimpleDataType)
            {
                AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericSimpleDataType)definition.TypeDescription);
                return;
            }

            if (definition.TypeDescription is GenericEnumeratedDataType)
            {
                AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericEnumeratedDataType)definition.TypeDescription);
                return;
            }

            // GenericUnionDataType derives from GenericStructureDataType, so unions must be tested
            // before structures or they would be written as plain structures.
            if (definition.TypeDescription is GenericUnionDataType)
            {
                AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericUnionDataType)definition.TypeDescription);
                return;
            }

            if (definition.TypeDescription is GenericStructureDataType)
            {
                AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericStructureDataType)definition.TypeDescription);
                return;
            }
        }

        /// <summary>
        /// Loads a schema from the specified resource.
        /// </summary>
        /// <param name="resourceName">The name of a schema.</param>
        /// <param name="assembly">The assembly which contains the schema.</param>
        /// <returns>The schema.</returns>
        private XmlSchema LoadDictionary(string resourceName, Assembly assembly)
        {
            if (assembly == null)
            {
                // With no assembly given, the assembly that called this method is searched.
                assembly = Assembly.GetCallingAssembly();
            }

            Stream istrm = null;

            // find resource using the case insensitive comparison.
            foreach (string name in assembly.GetManifestResourceNames())
            {
                // Resource names are matched by suffix ignoring case, and the first match wins, so
                // a resource name that merely ends in resourceName is also found.
                if (name.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    istrm = assembly.GetManifestResourceStream(name);
                    break;
                }
            }

            // did not find a matching resource.
            if (istrm == null)
            {
                throw new FileNotFoundException("Could not find the embedded resource.", resourceName);
            }

            // load the schema.
            using (istrm)
            {
                // The stream is disposed once the schema has been read.
                return XmlSchema.Read(istrm, null);
            }
        }

        /// <summary>
        /// Indexes the dictionary.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        private void IndexDictionary(XmlSchema dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (dictionary.Items != null)
            {
                foreach (XmlSchemaObject type in dictionary.Items)
                {
                    XmlSchemaComplexType complexType = type as XmlSchemaComplexType;

                    if (complexType != null)
                    {
                        // The indexer overwrites, so a later item with the same qualified name
                        // replaces an earlier one. Items that are neither complex nor simple types
                        // are not indexed.
                        m_types[new XmlQualifiedName(complexType.Name, dictionary.TargetNamespace)] = type;
                    }

                    XmlSchemaSimpleType simpleType = type as XmlSchemaSimpleType;

                    if (simpleType != null)
                    {
                        m_types[new XmlQualifiedName(simpleType.Name, dictionary.TargetNamespace)] = type;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new field for a complex type.
        /// </summary>
        /// <param name="complexType">The complex type.</param>
        /// <param name="field">The field.</param>
        /// <returns>The new field</returns>
        private GenericStructureDataTypeField NewFieldForComplexType(XmlSchemaComplexType complexType, XmlSchemaElement field)
        {
            // construct the field.
            GenericStructureDataTypeField fieldDefinition = new GenericStructureDataTypeField()
            {
                Name = field.Name
            };

            // check if the array.
            string typeName = (field.SchemaTypeName != null)?field.SchemaTypeName.Name:"string";
            // An element with no type name is treated as xs:string.
            string typeNamespace = (field.SchemaTypeName != null) ? field.SchemaTypeName.Namespace : XmlSchemaNamespaceUri;
            // ListOf is six characters; stripping it gives the item type in the same namespace,
            // e.g. ListOfInt32 gives Int32, resolved through the built-in table.
            bool isArray = typeName.StartsWith("ListOf");

            if (isArray)
            {
                typeName = typeName.Substring(6);
            }

            // find the type.
            fieldDefinition.TypeDescription = NewTypeFromDictionary(new XmlQualifiedName(typeName, typeNamespace));

            // mark as array.
            if (isArray)
            {
                // Only array fields get a value rank set here; scalar fields keep the field's
                // default.
                fieldDefinition.ValueRank = 1;
            }

            // return the field.
            return fieldDefinition;
        }

        /// <summary>
        /// Creates a new simple type from a description in the dictionary.
        /// </summary>
        /// <param name="typeName">The name of the type.</param>
        /// <returns>A new generic simple data type.</returns>
        private GenericSimpleDataType NewSimpleTypeFromDictionary(XmlQualifiedName typeName)
        {
            if (typeName.Namespace == XmlSchemaNamespaceUri)
            {
                // XSD names are matched ignoring case, while names in the built-in namespace below
                // must match case exactly.
                switch (typeName.Name.ToLowerInvariant())
                {
                    case "boolean": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Boolean }; }
                    case "byte": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.SByte }; }
                    case "unsignedbyte": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Byte }; }
                    case "short": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int16 }; }
                    case "unsignedshort": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt16 }; }
                    case "int": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int32 }; }
                    case "unsignedint": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt32 }; }
                    case "long": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int64 }; }
                    case "unsignedlong": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt64 }; }
                    case "float": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Float }; }
                    case "double": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Double }; }
                    case "string": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.String }; }
                    case "base64binary": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ByteString }; }
                    case "datetime": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.DateTime }; }
                }
            }

            if (typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "Boolean": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Boolean }; }
                    case "SByte": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.SByte }; }
                    case "Byte": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Byte }; }
                    case "Int16": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int16 }; }
                    case "UInt16": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt16 }; }
                    case "Int32": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int32 }; }
                    case "UInt32": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt32 }; }
                    case "Int64": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int64 }; }
                    case "UInt64": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt64 }; }
                    case "Float": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Float }; }
                    case "Double": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Double }; }
                    case "String": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.String }; }
                    case "ByteString": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ByteString }; }
                    case "DateTime": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.DateTime }; }
                    case "Guid": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Guid }; }
                    case "Uuid": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Guid }; }
                    case "NodeId": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.NodeId }; }
                    case "ExpandedNodeId": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ExpandedNodeId }; }
                    case "QualifiedName": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.QualifiedName }; }
                    case "LocalizedText": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.LocalizedText }; }
                    case "StatusCode": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.StatusCode }; }
                    case "ExtensionObject": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ExtensionObject }; }
                    case "Variant": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Variant }; }
                }
            }

            // Null means the name is not a simple type; NewTypeFromDictionary then looks it up
            // among the indexed types.
            return null;
        }

        /// <summary>
        /// Creates a new structure type from a description in the dictionary.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="sourceType">The schema for the type.</param>
        /// <returns>The generic structure type</returns>
        private GenericStructureDataType NewStructureTypeFromDictionary(XmlQualifiedName typeName, XmlSchemaObject sourceType)
        {
            XmlSchemaComplexType complexType = sourceType as XmlSchemaComplexType;

            if (complexType == null)
            {
                throw new ArgumentException("Only complex types can be mapped to a structure type.", "sourceType");
            }

            // convert to a the appropriate structure type.
            GenericStructureDataType dataType = new GenericStructureDataType();
            XmlSchemaSequence sequence = complexType.Particle as XmlSchemaSequence;

            if (sequence == null)
            {
                throw new ArgumentException("Type cannot be mapped to a complex type.", "sourceType");
            }

            // union type is two fields and the second field is a choice.
            if (sequence.Items.Count >= 2)
            {
                // A choice as the second item of the sequence is what marks a union; any other
                // shape is read as a structure.
                XmlSchemaChoice choice = sequence.Items[1] as XmlSchemaChoice;

                if (choice != null)
                {
                    // create a union.
                    GenericUnionDataType unionType = new GenericUnionDataType();

                    for (int ii = 0; ii < choice.Items.Count; ii++)
                    {
                        XmlSchemaElement element = choice.Items[ii] as XmlSchemaElement;

                        if (element == null)
                        {
                            throw new ArgumentException(String.Format("Only elements can be members of choices. Type={0}", complexType.Name), "sourceType");
                        }

                        // id is one based.
                        unionType.SwitchTable[(uint)(ii + 1)] = element.Name;
                    }

                    // use the union instead of the structure.
                    dataType = unionType;
                }
            }

            // check for an OptionalFieldListType.
            foreach (XmlSchemaAttribute attribute in complexType.Attributes)
            {
                // An EncodingTable attribute turns the type into an optional-field list, even if
                // the sequence also looked like a union.
                if (attribute.Name == "EncodingTable")
                {
                    var optionFieldList = new GenericOptionalFieldListDataType();

                    // parse the encoding table which contains the name and bit masks.
                    string[] encodingMasks = attribute.FixedValue.Split(',');

                    foreach (string encodingMask in encodingMasks)
                    {
                        byte bitmask = 0;
                        string name = encodingMask;

                        // Only the last colon splits name from mask. An entry with no colon keeps
                        // its whole text as the name with mask 0, and a mask that is not a number
                        // from 0 to 255 also becomes 0.
                        int index = encodingMask.LastIndexOf(':');

                        if (index >= 0)
                        {
                            if (!byte.TryParse(encodingMask.Substring(index + 1), out bitmask))
                            {
                                bitmask = 0;
                            }

                            name = encodingMask.Substring(0, index);
                        }


                        // check for known field types.
                        optionFieldList.SetEncodingMask(name, bitmask);
                    }

                    // to to the optional field list instead of a structure.
                    dataType = optionFieldList;
                    // Only the first EncodingTable attribute is read.
                    break;
                }
            }

            // write the name.
            dataType.Name = typeName;

            // unions are inline fields.
            if (dataType.TypeClass != GenericDataTypeClass.Union)
            {
                for (int ii = 0; ii < sequence.Items.Count; ii++)
                {
                    XmlSchemaElement element = sequence.Items[ii] as XmlSchemaElement;

                    if (element == null)
                    {
                        throw new ArgumentException(String.Format("Only elements can be members of sequences. Type={0}", complexType.Name), "sourceType");
                    }

                    // ignore the encoding mask; it is generated automatically.
                    if (ii == 0 && dataType.TypeClass == GenericDataTypeClass.OptionalField)
                    {
                        continue;
                    }

                    GenericStructureDataTypeField field = NewFieldForComplexType(complexType, element);
                    dataType.Add(field);
                }
            }
            else
            {
                // A union must be exactly an element for the switch followed by one choice.
                if (sequence.Items.Count != 2)
                {
                    throw new ArgumentException(String.Format("Unions may only have two elements (switchfield + choice). Type={0}", complexType.Name), "sourceType");
                }

                XmlSchemaElement element = sequence.Items[0] as XmlSchemaElement;

                if (element != null)
                {
                    ((GenericUnionDataType)dataType).SwitchField = element.Name;
                }

                XmlSchemaChoice choice = sequence.Items[1] as XmlSchemaChoice;

                if (choice != null)
                {
                    for (int ii = 0; ii < choice.Items.Count; ii++)
                    {
                        element = choice.Items[ii] as XmlSchemaElement;

                        if (element == null)
                        {
                            throw new ArgumentException(String.Format("Only elements can be members of choices. Type={0}", complexType.Name), "sourceType");
                        }

                        GenericStructureDataTypeField field = NewFieldForComplexType(complexType, element);
                        dataType.Add(field);
                    }
                }
            }

            return dataType;
        }

        /// <summary>
        /// Creates a new enumerated type.
        /// </summary>
        /// <param name="typeName">The name of the type.</param>
        /// <param name="sourceType">The schema which contains the specification of the type.</param>
        /// <returns>The new enumerated type.</returns>
        private GenericEnumeratedDataType NewEnumeratedTypeFromDictionary(XmlQualifiedName typeName, XmlSchemaObject sourceType)
        {
            // convert to a the appropriate structure type.
            GenericEnumeratedDataType dataType = new GenericEnumeratedDataType();

            // write the name.
            dataType.Name = typeName;

            XmlSchemaSimpleType simpleType = sourceType as XmlSchemaSimpleType;

            if (simpleType == null)
            {
                throw new ArgumentException("Only simple types can be mapped to a enumerated type.", "sourceType");
            }

            XmlSchemaSimpleTypeRestriction restriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;

            if (restriction == null)
            {
                throw new ArgumentException("Only simple type restrictions can mapped to a enumerated type.", "sourceType");
            }

            // The base type must be exactly xs:string; the qualified-name comparison checks both
            // name and namespace.
            if (restriction.BaseTypeName != new XmlQualifiedName("string", XmlSchemaNamespaceUri))
            {
                throw new ArgumentException("Only simple type restrictions on strings can mapped to a enumerated type.", "sourceType");
            }

            int count = 0;

                foreach (XmlSchemaObject item in restriction.Facets)
                {
                    XmlSchemaEnumerationFacet enumeratedValue = item as XmlSchemaEnumerationFacet;

                    if (enumeratedValue != null)
                    {
                        // check for explicit numeric values.
                        int value = 0;

                    // Facets are written as Name_Number; the text after the last underscore is the
                    // value, e.g. "Red_2" gives Red = 2.
                    int delimiter = enumeratedValue.Value.LastIndexOf("_");

                    if (delimiter > 0)
                    {
                        if (!Int32.TryParse(enumeratedValue.Value.Substring(delimiter + 1), out value))
                        {
                            // A suffix that is not a number falls back to the facet's position,
                            // e.g. a third facet "Mode_x" gives Mode = 2.
                            value = count;
                        }
                    }

                    // add underlying type enumeration.
                    dataType.Add(
                        (delimiter > 0) ? enumeratedValue.Value.Substring(0, delimiter) : enumeratedValue.Value,
                        value);

                    // count counts only enumeration facets, so other facets do not shift the
                    // fallback positions.
                    count++;
                }
            }

            return dataType;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the schema with types in the target namespace.
        /// </summary>
        public XmlSchema GetDictionary()
        {
            List<XmlSchemaObject> types = new List<XmlSchemaObject>();
            Dictionary<XmlQualifiedName, XmlSchemaObject> foundTypes = new Dictionary<XmlQualifiedName, XmlSchemaObject>();

            foreach (KeyValuePair<XmlQualifiedName, XmlSchemaObject> definition in m_types)
            {
                // Only types in the target namespace are emitted; built-in types are referenced
                // through the ua prefix and not copied.
                if (definition.Key.Namespace == this.NamespaceUri && !foundTypes.ContainsKey(definition.Key))
                {
                    foundTypes.Add(definition.Key, definition.Value);
                    FindDependentTypes(NamespaceUri, definition.Value, types, foundTypes);
                    types.Add(definition.Value);
                }
            }
            
            XmlSchema schema = new XmlSchema();
            schema.TargetNamespace = this.NamespaceUri;
            // These prefixes are declared so qualified names serialize as xs:, ua: and tns: in the
            // written schema.
            schema.Namespaces.Add("xs", XmlSchemaNamespaceUri);
            schema.Namespaces.Add("ua", BuiltInTypesNamespaceUri);
            schema.Namespaces.Add("tns", NamespaceUri);
            foreach (XmlSchemaObject type in types)
            {
                schema.Items.Add(type);
            }

            return schema;
        }

        /// <summary>
        /// Sets the current dictionary.
        /// </summary>
        public void SetDictionary(XmlSchema dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            // reset the types.
            m_types.Clear();

            // The built-in type schema is read again from the resources of the assembly that
            // defines NodeId on every call, so m_types always holds the built-in types as well as
            // the dictionary's.
            XmlSchema baseSchema = LoadDictionary("Opc.Ua.Types.xsd", typeof(NodeId).Assembly);
            // The base schema is indexed first so that a type in the given dictionary with the
            // same qualified name replaces the base entry.
            IndexDictionary(baseSchema);        
            IndexDictionary(dictionary);
        }

        /// <summary>
        /// Creates a new type based on a description in the dictionary.
        /// </summary>
        /// <param name="typeName">The name of the type.</param>
        /// <returns>The new generic type definition.</returns>
        public GenericDataType NewTypeFromDictionary(XmlQualifiedName typeName)
        {
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            // handle simple types that are imported.
            if (typeName.Namespace == XmlSchemaNamespaceUri)
            {
                // Every XSD type must map to a simple type; there is no schema entry to fall back
                // on.
                GenericSimpleDataType simpleType = NewSimpleTypeFromDictionary(typeName);

                if (simpleType == null)
                {
                    throw new ArgumentException(String.Format("Type cannot be mapped to a simple type. Name={0}", typeName), "type");
                }

                return simpleType;
            }

            // handle built-in types.
            if (typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                // A built-in namespace name that is not a simple type, such as a structure from
                // the base schema, falls through to the m_types lookup.
                GenericSimpleDataType simpleType = NewSimpleTypeFromDictionary(typeName);

                if (simpleType != null)
                {
                    return simpleType;
                }
            }

            XmlSchemaObject type = null;

            // Throws for any name that was not indexed from the base schema or the dictionary and
            // was not added since.
            if (!m_types.TryGetValue(typeName, out type))
            {
                throw new ArgumentException("Type is not in the dictionary.", "typeName");
            }

            XmlSchemaComplexType complexType = type as XmlSchemaComplexType;

            if (complexType != null)
            {
                // Complex types become structures, unions or optional-field lists; simple types
                // below become enumerations.
                return NewStructureTypeFromDictionary(typeName, complexType);
            }

            XmlSchemaSimpleType simpleType2 = type as XmlSchemaSimpleType;

            if (simpleType2 != null)
            {
                return NewEnumeratedTypeFromDictionary(typeName, simpleType2);
            }

            throw new ArgumentException("Type cannot be mapped to a generic type.", "typeName");
        }

        /// <summary>
        /// Checks whether a type with the specified name exists in the dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// True if the type exists.
        /// </returns>
        public bool TypeExists(XmlQualifiedName name)
        {
            // A null name reports false instead of throwing.
            if (name == null)
            {
                return false;
            }

            return m_types.ContainsKey(name);
        }
        /// <summary>
        /// Adds an enumerated type to the dictionary.
        /// </summary>
        /// <param name="definition">The definition.</param>
        public void AddEnumeration(GenericEnumeratedDataType definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            if (definition.Name == null || String.IsNullOrEmpty(definition.Name.Name))
            {
                throw new ArgumentException("The structure does not have a valid name.", "definition");
            }

            XmlSchemaSimpleType enumeratedType = new XmlSchemaSimpleType();
            enumeratedType.Name = definition.Name.Name;

            XmlSchemaSimpleTypeRestriction content = new XmlSchemaSimpleTypeRestriction();
            content.BaseTypeName = new XmlQualifiedName("string", XmlSchemaNamespaceUri);

            foreach (GenericEnumeratedValue value in definition)
            {
                XmlSchemaEnumerationFacet facet = new XmlSchemaEnumerationFacet();

                // Every name gets its value appended, e.g. Red with value 2 becomes "Red_2", which
                // the reader splits at the last underscore back into Red = 2.
                facet.Value = String.Format("{0}_{1}", value.Name, value.Value);

                content.Facets.Add(facet);
            }

            enumeratedType.Content = content;
            // Dictionary.Add throws if a type with this qualified name is already present.
            m_types.Add(definition.Name, enumeratedType);
        }

        /// <summary>
        /// Adds a strucutre type to the dictionary.
        /// </summary>
        /// <param name="definition">The definition.</param>
        public void AddStructure(GenericStructureDataType definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            if (definition.Name == null || String.IsNullOrEmpty(definition.Name.Name))
            {
                throw new ArgumentException("The structure does not have a valid name.", "definition");
            }

            XmlSchemaObject type = null;

            // Names are compared including the namespace, so a type with the same local name in
            // another namespace is not a clash.
            if (m_types.TryGetValue(definition.Name, out type))
            {
                throw new ArgumentException("A structure with the same name already exists.", "definition");
            }

            XmlSchemaComplexType recordType = new XmlSchemaComplexType();
            recordType.Name = definition.Name.Name;
            List<XmlSchemaElement> fields = new List<XmlSchemaElement>();

            // add the encoding table for option field lists.
            GenericOptionalFieldListDataType optionFieldList = definition as GenericOptionalFieldListDataType;

            if (optionFieldList != null)
            {
                // Builds the Name:Mask list in EncodingMaskIndex order;
                // NewStructureTypeFromDictionary parses the same format back.
                StringBuilder encodingMask = new StringBuilder();

                foreach (KeyValuePair<string, int> pair in optionFieldList.EncodingMaskIndex)
                {
                    if (encodingMask.Length > 0)
                    {
                        encodingMask.Append(",");
                    }

                    encodingMask.Append(pair.Key);
                    encodingMask.Append(":");
                    encodingMask.Append(optionFieldList.GetEncodingMask(pair.Key));
                }

                XmlSchemaAttribute attribute = new XmlSchemaAttribute();
                attribute.Name = "EncodingTable";
                attribute.FixedValue = encodingMask.ToString();
                // The table is stored as the fixed value of an attribute on the complex type.
                recordType.Attributes.Add(attribute);
            }

             // add the fields.
            foreach (KeyValuePair<string, GenericStructureDataTypeField> field in definition)
            {
                // Nested types, enumerations and ListOf array types created for the fields go
                // straight into m_types, so GetDictionary emits them with this type.
                AddField(field.Value, m_types, fields, null, 0L);
            }

             // add the fields to the type.
            XmlSchemaSequence sequence = new XmlSchemaSequence();

            // for unions the switch ids are included as a simple type element.
            if (definition.TypeClass != GenericDataTypeClass.Union)
            {
                foreach (XmlSchemaElement field in fields)
                {
                    sequence.Items.Add(field);
                }
            }
            // for unions all non-switch fields are added to a choice.
            else
            {
                // A union definition needs at least one field. The first is written as the switch
                // element and the rest go into a single choice, the shape
                // NewStructureTypeFromDictionary expects when reading.
                sequence.Items.Add(fields[0]);
                XmlSchemaChoice choice = new XmlSchemaChoice();

                // skip the switch field.
                for (int ii = 1; ii < fields.Count; ii++)
                {
                    choice.Items.Add(fields[ii]);
                }

                sequence.Items.Add(choice);
            }

            // write to dictionary.
            recordType.Particle = sequence;
            // The type is registered only after its fields, so the types they need are already in
            // m_types.
            m_types.Add(definition.Name, recordType);
        }

        #endregion
    }
}
