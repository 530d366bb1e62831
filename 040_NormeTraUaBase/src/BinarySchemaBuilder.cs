/*
 * Translates type definitions in both directions between an OPC binary type dictionary, the
 * XML-serializable TypeDictionary, and the generic data type model of structures, unions,
 * optional-field lists, enumerations and simple types. All state lives in m_types, a map from
 * qualified name to binary type description. SetDictionary fills it from two embedded schemas and
 * then from a caller's dictionary. AddStructure and AddEnumeration convert generic definitions
 * into descriptions and add them, registering any nested types they meet along the way.
 * NewTypeFromDictionary goes the other way, rebuilding a generic type from an m_types entry and
 * recursing through the types of its fields. GetDictionary exports the entries in NamespaceUri,
 * placing each type after the types of that namespace it uses; the parameterless and
 * namespace-only constructors leave m_types empty until SetDictionary or an Add method fills it.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Creates and modifies binary schemas.
    /// </summary>
    public class BinarySchemaBuilder
    {
        #region Constructors
        /// <summary>
        /// Namespace of the primitive binary-schema types such as Int32, CharArray and Bit.
        /// GetBinaryTypeName, IsSimpleType and the mask-field handling compare type names against
        /// it.
        /// </summary>
        private const string BinarySchemaNamespaceUri = "http://opcfoundation.org/BinarySchema/";
        /// <summary>
        /// Namespace of the built-in types such as NodeId and Variant. GetDictionary also writes it
        /// as the one import directive of the exported dictionary.
        /// </summary>
        private const string BuiltInTypesNamespaceUri = "http://opcfoundation.org/UA/";

        /// <summary>
        /// Initializes an empty builder.
        /// </summary>
        public BinarySchemaBuilder()
        {
            // Keys are qualified names, so two types with the same local name in different
            // namespaces are kept apart.
            m_types = new Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription>();
        }

        /// <summary>
        /// Creates a new dictionary for a custom namespace.
        /// </summary>
        public BinarySchemaBuilder(string namespaceUri)
            : this()
        {
            // Only the target namespace is set and nothing is indexed, so even the standard types
            // are absent until SetDictionary runs.
            NamespaceUri = namespaceUri;
        }

        /// <summary>
        /// Initializes the builder with a binary schema.
        /// </summary>
        public BinarySchemaBuilder(byte[] dictionary)
            : this()
        {
            // The bytes must hold the XML form of a TypeDictionary. A deserialization failure
            // propagates out of the constructor, and the using block disposes the stream either
            // way.
            using (MemoryStream istrm = new MemoryStream(dictionary))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(NormeTra.OpcBinary.TypeDictionary));
                NormeTra.OpcBinary.TypeDictionary typeDictionary = (NormeTra.OpcBinary.TypeDictionary)serializer.Deserialize(istrm);
                // The builder adopts the schema's own target namespace, so a later GetDictionary
                // writes back types in that same namespace.
                NamespaceUri = typeDictionary.TargetNamespace;
                SetDictionary(typeDictionary);
            }
        }

        /// <summary>
        /// Initializes the builder with a binary schema.
        /// </summary>
        public BinarySchemaBuilder(NormeTra.OpcBinary.TypeDictionary dictionary)
            : this()
        {
            // Taking the namespace from the dictionary makes GetDictionary export types in the
            // namespace that was loaded.
            NamespaceUri = dictionary.TargetNamespace;
            SetDictionary(dictionary);
        }

        /// <summary>
        /// Finds the types that the specified type depends on.
        /// </summary>
        private void FindDependentTypes(
            string namespaceUri,
            NormeTra.OpcBinary.TypeDescription type,
            List<NormeTra.OpcBinary.TypeDescription> types,
            Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> foundTypes)
        {
            // Only structured types have fields that can reference other types. Enumerations and
            // any other kind of description end the recursion here.
            NormeTra.OpcBinary.StructuredType complexType = type as NormeTra.OpcBinary.StructuredType;

            if (complexType != null && complexType.Field != null)
            {
                foreach (NormeTra.OpcBinary.FieldType field in complexType.Field)
                {
                    // Fields whose type lives in another namespace, such as primitive and built-in
                    // types, are not exported and are skipped.
                    if (field.TypeName != null && namespaceUri == field.TypeName.Namespace)
                    {
                        // Recording the name in foundTypes before recursing does two things. A
                        // type reached from two places is visited once, and a cycle of references
                        // cannot recurse forever.
                        if (!foundTypes.ContainsKey(field.TypeName))
                        {
                            NormeTra.OpcBinary.TypeDescription fieldType = null;

                            // A name in the namespace that m_types does not hold is skipped
                            // silently. The exported dictionary can then reference a type it does
                            // not define.
                            if (m_types.TryGetValue(field.TypeName, out fieldType))
                            {
                                foundTypes.Add(field.TypeName, fieldType);
                                // The recursion appends a type's own dependencies first and only
                                // then the type, which is a post-order walk. Example: if A has a
                                // field of type B and B has a field of type C, the list grows C,
                                // then B, and the caller appends A last.
                                FindDependentTypes(namespaceUri, fieldType, types, foundTypes);
                                types.Add(fieldType);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a built-in type to the name used in the binary schema. Fixed-size primitives,
        /// DateTime, Guid and ByteString keep their enum name in the binary-schema namespace,
        /// String becomes CharArray there, and any other value keeps its enum name in the built-in
        /// namespace. Example: Int32 gives Int32 in the binary-schema namespace, while NodeId gives
        /// NodeId in the built-in namespace.
        /// </summary>
        private static XmlQualifiedName GetBinaryTypeName(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean:
                case BuiltInType.SByte:
                case BuiltInType.Byte:
                case BuiltInType.Int16:
                case BuiltInType.UInt16:
                case BuiltInType.Int32:
                case BuiltInType.UInt32:
                case BuiltInType.Int64:
                case BuiltInType.UInt64:
                case BuiltInType.Float:
                case BuiltInType.Double:
                case BuiltInType.DateTime:
                case BuiltInType.Guid:
                case BuiltInType.ByteString:
                {
                    // type.ToString() yields the enum member name, and that name is what the
                    // schema field carries as its type.
                    return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri);
                }

                case BuiltInType.String:
                {
                    // CharArray is the binary-schema name written for strings.
                    // NewSimpleTypeFromDictionary maps both CharArray and String back to
                    // BuiltInType.String.
                    return new XmlQualifiedName("CharArray", BinarySchemaNamespaceUri);
                }
            }

            return new XmlQualifiedName(type.ToString(), BuiltInTypesNamespaceUri);
        }

        /// <summary>
        /// Adds the fields for an array.
        /// </summary>
        private string AddLengthField(
            GenericStructureDataTypeField definition,
            List<NormeTra.OpcBinary.FieldType> fields,
            int valueRank,
            string switchField,
            long switchValue)
        { 
            // Writes the field or fields that carry an array's size, ahead of the value field, and
            // returns the name the value field must use as its LengthField. AddField calls this
            // only when ValueRank is 0 or more, so this first branch is reached with 0.
            if (valueRank <= 0)
            {
                // Rank 0 writes a UInt32 DimensionCount, then a UInt32 Dimensions array sized by
                // it, and the value field is sized by Dimensions. Example: field Data gives
                // DataDimensionCount, then DataDimensions with LengthField DataDimensionCount, and
                // Data gets LengthField DataDimensions.
                NormeTra.OpcBinary.FieldType countField = new NormeTra.OpcBinary.FieldType();
                countField.Name = definition.Name + "DimensionCount";
                countField.TypeName = GetBinaryTypeName(BuiltInType.UInt32);

                NormeTra.OpcBinary.FieldType arrayField = new NormeTra.OpcBinary.FieldType();
                arrayField.Name = definition.Name + "Dimensions";
                arrayField.TypeName = GetBinaryTypeName(BuiltInType.UInt32);
                arrayField.LengthField = countField.Name;
                
                // The length fields get the same switch field and switch value as the value field.
                // In a union or an optional-field list they are then present exactly when the
                // value is.
                if (!String.IsNullOrEmpty(switchField))
                {
                    countField.SwitchField = switchField;
                    countField.SwitchValue = (uint)switchValue;
                    countField.SwitchValueSpecified = true;

                    arrayField.SwitchField = switchField;
                    arrayField.SwitchValue = (uint)switchValue;
                    arrayField.SwitchValueSpecified = true;
                }

                fields.Add(countField);
                fields.Add(arrayField);
                return arrayField.Name;
            }

            // A one-dimensional array needs only an element count. Example: field Items gives one
            // UInt32 field ItemsCount, and Items gets LengthField ItemsCount.
            if (valueRank == 1)
            {
                NormeTra.OpcBinary.FieldType countField = new NormeTra.OpcBinary.FieldType();
                countField.Name = definition.Name + "Count";
                countField.TypeName = GetBinaryTypeName(BuiltInType.UInt32);

                if (!String.IsNullOrEmpty(switchField))
                {
                    countField.SwitchField = switchField;
                    countField.SwitchValue = (uint)switchValue;
                    countField.SwitchValueSpecified = true;
                }

                fields.Add(countField);
                return countField.Name;
            }

            // A rank above 1 writes one fixed-length UInt32 array holding one length per
            // dimension. Example: field Matrix with ValueRank 2 gives MatrixDimensions with Length
            // 2, and Matrix gets LengthField MatrixDimensions.
            NormeTra.OpcBinary.FieldType dimensionField = new NormeTra.OpcBinary.FieldType();
            dimensionField.Name = definition.Name + "Dimensions";
            dimensionField.TypeName = GetBinaryTypeName(BuiltInType.UInt32);
            dimensionField.Length = (uint)valueRank;
            dimensionField.LengthSpecified = true;

            if (!String.IsNullOrEmpty(switchField))
            {
                dimensionField.SwitchField = switchField;
                dimensionField.SwitchValue = (uint)switchValue;
                dimensionField.SwitchValueSpecified = true;
            }

            fields.Add(dimensionField);
            return dimensionField.Name;
        }
        
        /// <summary>
        /// Creates a field for the specified definition.
        /// </summary>
        private NormeTra.OpcBinary.FieldType AddField(
            GenericStructureDataTypeField definition,
            List<NormeTra.OpcBinary.FieldType> fields,
            XmlQualifiedName typeName,
            string switchField,
            long switchValue)
        {
            // Builds the schema field for one member. Any length fields are appended to the list
            // first, so they sit immediately before the value field, which is the order
            // NewStructureTypeFromDictionary requires when it reads a LengthField back.
            NormeTra.OpcBinary.FieldType field = new NormeTra.OpcBinary.FieldType();
            field.Name = definition.Name;
            field.TypeName = typeName;

            // A negative ValueRank is a scalar and gets no length field. Zero and above are arrays
            // of some shape.
            if (definition.ValueRank >= 0)
            {
                // The returned name is the last length field added, which is the one that sizes
                // the value field.
                field.LengthField = AddLengthField(definition, fields, definition.ValueRank, switchField, switchValue);
            }

            // The switch field and value mark a union member, where the value is its switch value.
            // They also mark an optional member, where the callers pass 1 to mean its mask bit is
            // set.
            if (!String.IsNullOrEmpty(switchField))
            {
                field.SwitchField = switchField;
                field.SwitchValue = (uint)switchValue;
                field.SwitchValueSpecified = true;
            }

            fields.Add(field);
            return field;
        }
 
        /// <summary>
        /// Converts a simple type and save the updated structure.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> types,
            List<NormeTra.OpcBinary.FieldType> fields,
            string switchField,
            long switchValue,
            GenericSimpleDataType fieldType)
        {
            // Simple types need no entry in types; the field just names the mapped primitive or
            // built-in type.
            AddField(definition, fields, GetBinaryTypeName(fieldType.BuiltInType), switchField, switchValue);
        }

        /// <summary>
        /// Converts an enumeration type and save the updated structure.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> types,
            List<NormeTra.OpcBinary.FieldType> fields,
            string switchField,
            long switchValue,
            GenericEnumeratedDataType fieldType)
        {
            NormeTra.OpcBinary.TypeDescription description = null;

            // An enumeration already held under this qualified name is reused as it is, without
            // comparing values. The definition registered first under a name is therefore the one
            // exported.
            if (!types.TryGetValue(fieldType.Name, out description))
            {
                // create a new enumeration description.
                NormeTra.OpcBinary.EnumeratedType enumeration = new NormeTra.OpcBinary.EnumeratedType();

                // The description stores only the local name. The namespace comes from the m_types
                // key and, on export, from the dictionary's TargetNamespace.
                enumeration.Name = fieldType.Name.Name;
                
                List<NormeTra.OpcBinary.EnumeratedValue> values = new List<NormeTra.OpcBinary.EnumeratedValue>();
                
                foreach (GenericEnumeratedValue value in fieldType)
                {
                    // Every value is written with ValueSpecified set, so reading it back keeps the
                    // exact numbers rather than numbering by position.
                    values.Add(new NormeTra.OpcBinary.EnumeratedValue() { Name = value.Name, Value = value.Value, ValueSpecified = true });
                }

                enumeration.EnumeratedValue = values.ToArray();
                description = enumeration;

                // AddStructure passes m_types as types, so this nested type lands in m_types too.
                // It then appears in GetDictionary's output when its namespace is NamespaceUri,
                // ahead of the structures that use it.
                types.Add(fieldType.Name, description);
            }

            // The member field refers to the enumeration by its qualified name.
            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Converts a structure type and save the updated structure.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> types,
            List<NormeTra.OpcBinary.FieldType> fields,
            string switchField,
            long switchValue,
            GenericStructureDataType fieldType)
        {
            NormeTra.OpcBinary.TypeDescription description = null;

            // A nested structure that is not yet known is converted field by field through the
            // dispatching AddField overload. Its own nested types are therefore registered before
            // it is.
            if (!types.TryGetValue(fieldType.Name, out description))
            {
                // create a new structure description.
                NormeTra.OpcBinary.StructuredType structure = new NormeTra.OpcBinary.StructuredType();

                structure.Name = fieldType.Name.Name;

                List<NormeTra.OpcBinary.FieldType> fieldDescriptions = new List<NormeTra.OpcBinary.FieldType>();

                foreach (var field in fieldType)
                {
                    // Members of a nested plain structure carry no switch, hence null and 0.
                    AddField(field.Value, types, fieldDescriptions, null, 0);
                }

                structure.Field = fieldDescriptions.ToArray();
                description = structure;

                // The structure is registered only after all its members are built.
                types.Add(fieldType.Name, description);
            }

            // switchField and switchValue belong to the containing structure's field, not to the
            // nested type.
            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Converts a union type and save the updated structure.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> types,
            List<NormeTra.OpcBinary.FieldType> fields,
            string switchField,
            long switchValue,
            GenericUnionDataType fieldType)
        {
            NormeTra.OpcBinary.TypeDescription description = null;

            if (!types.TryGetValue(fieldType.Name, out description))
            {
                // create a new structure description.
                NormeTra.OpcBinary.StructuredType structure = new NormeTra.OpcBinary.StructuredType();

                structure.Name = fieldType.Name.Name;

                List<NormeTra.OpcBinary.FieldType> fieldDescriptions = new List<NormeTra.OpcBinary.FieldType>();

                // add the switch field.
                NormeTra.OpcBinary.FieldType switchFieldDescription = new NormeTra.OpcBinary.FieldType();

                // The nested union's schema starts with a UInt32 switch field named by
                // SwitchField. It is added before any member, and NewStructureTypeFromDictionary
                // takes the first field as the switch field when reading it back.
                switchFieldDescription.Name = fieldType.SwitchField;
                switchFieldDescription.TypeName = GetBinaryTypeName(BuiltInType.UInt32);
                fieldDescriptions.Add(switchFieldDescription);

                foreach (var field in fieldType)
                {
                    uint fieldSwitch = 0;

                    // Members for which TryGetSwitchValue fails are not written into the nested
                    // union's schema. Each member that is written is tied to the switch field with
                    // its switch value.
                    if (fieldType.TryGetSwitchValue(field.Key, out fieldSwitch))
                    {
                        AddField(field.Value, types, fieldDescriptions, switchFieldDescription.Name, fieldSwitch);
                    }
                }

                structure.Field = fieldDescriptions.ToArray();
                description = structure;
                types.Add(fieldType.Name, description);
            }

            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Converts an optional field list type and save the updated structure.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> types,
            List<NormeTra.OpcBinary.FieldType> fields,
            string switchField,
            long switchValue,
            GenericOptionalFieldListDataType fieldType)
        {
            NormeTra.OpcBinary.TypeDescription description = null;

            if (!types.TryGetValue(fieldType.Name, out description))
            {
                // create a new structure description.
                NormeTra.OpcBinary.StructuredType structure = new NormeTra.OpcBinary.StructuredType();

                structure.Name = fieldType.Name.Name;

                List<NormeTra.OpcBinary.FieldType> fieldDescriptions = new List<NormeTra.OpcBinary.FieldType>();

                // add the mask bits.
                foreach (string mask in fieldType.EncodingMaskFields)
                {
                    GenericStructureDataTypeField bitField = new GenericStructureDataTypeField();
                    bitField.Name = mask;
                    // The schema-level AddField does not read TypeDescription, so null is enough.
                    // A ValueRank of -1 keeps it from adding length fields.
                    bitField.TypeDescription = null;
                    bitField.ValueRank = -1;
                    AddField(bitField, fieldDescriptions, new XmlQualifiedName("Bit", BinarySchemaNamespaceUri), null, 0);
                }

                // add the fields.
                foreach (var field in fieldType)
                {
                    // Each member is tied to the mask field that GetEncodingMaskField returns for
                    // it, with switch value 1, meaning the member is present when that bit is set.
                    AddField(field.Value, types, fieldDescriptions, fieldType.GetEncodingMaskField(field.Key), 1);
                }

                structure.Field = fieldDescriptions.ToArray();
                description = structure;
                types.Add(fieldType.Name, description);
            }

            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Converts a field and save the updated structure.
        /// </summary>
        private void AddField(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> types,
            List<NormeTra.OpcBinary.FieldType> fields,
            string switchField,
            long switchValue)
        {
            // Picks the AddFieldToStructure overload from TypeClass and casts TypeDescription to
            // the matching generic type. A TypeClass not listed here adds no field at all.
            switch (definition.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericSimpleDataType)definition.TypeDescription);
                    break;
                }

                case GenericDataTypeClass.Enumerated:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericEnumeratedDataType)definition.TypeDescription);
                    break;
                }

                case GenericDataTypeClass.Union:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericUnionDataType)definition.TypeDescription);
                    break;
                }

                case GenericDataTypeClass.OptionalField:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericOptionalFieldListDataType)definition.TypeDescription);
                    break;
                }

                case GenericDataTypeClass.Structured:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericStructureDataType)definition.TypeDescription);
                    break;
                }
            }
        }

        /// <summary>
        /// Loads an embedded resource with the specified name from the assembly.
        /// </summary>
        private NormeTra.OpcBinary.TypeDictionary LoadDictionary(string resourceName, Assembly assembly)
        {
            // Without an assembly, Assembly.GetCallingAssembly supplies the one to search.
            // SetDictionary always passes the assembly that defines NodeId.
            if (assembly == null)
            {
                assembly = Assembly.GetCallingAssembly();
            }

            Stream istrm = null;

            foreach (string rname in assembly.GetManifestResourceNames())
            {
                // Matching is by case-insensitive suffix, so a short resource name finds a
                // resource whose full name has a namespace prefix. The first match in
                // GetManifestResourceNames order is used.
                if (rname.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    istrm = assembly.GetManifestResourceStream(rname);
                    break;
                }
            }

            // check if resource exists.
            if (istrm == null)
            {
                // A missing resource surfaces as FileNotFoundException carrying the requested
                // name.
                throw new FileNotFoundException("Could not find the embedded resource.", resourceName);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(NormeTra.OpcBinary.TypeDictionary));

            // The using block disposes the resource stream even when deserialization throws.
            using (istrm)
            {
                return (NormeTra.OpcBinary.TypeDictionary)serializer.Deserialize(istrm);
            }
        }

        /// <summary>
        /// Adds the types in the dictionary to m_types.
        /// </summary>
        private void IndexDictionary(NormeTra.OpcBinary.TypeDictionary dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            // A dictionary with no Items adds nothing.
            if (dictionary.Items != null)
            {
                foreach (NormeTra.OpcBinary.TypeDescription type in dictionary.Items)
                {
                    // Each type is keyed by its name in the dictionary's TargetNamespace. The
                    // indexer overwrites, so a later dictionary replaces an earlier entry with the
                    // same qualified name instead of throwing.
                    m_types[new XmlQualifiedName(type.Name, dictionary.TargetNamespace)] = type;
                }
            }
        }

        /// <summary>
        /// Creates a simple type from dictionary.
        /// </summary>
        private GenericSimpleDataType NewSimpleTypeFromDictionary(XmlQualifiedName typeName)
        {
            // Builds a simple type for a primitive name in the binary-schema namespace or a
            // built-in name in the built-in namespace, keeping typeName as its name. The names
            // accepted here must match IsSimpleType, because NewTypeFromDictionary calls this only
            // after IsSimpleType returns true.
            if (typeName.Namespace == BinarySchemaNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "Boolean":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Boolean };
                    }

                    case "SByte":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.SByte };
                    }

                    case "Byte":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Byte };
                    }

                    case "Int16":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int16 };
                    }

                    case "UInt16":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt16 };
                    }

                    case "Int32":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int32 };
                    }

                    case "UInt32":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt32 };
                    }

                    case "Int64":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int64 };
                    }

                    case "UInt64":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt64 };
                    }

                    case "Float":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Float };
                    }

                    case "Double":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Double };
                    }

                    // String and CharArray both map to BuiltInType.String. GetBinaryTypeName
                    // writes CharArray, and either spelling reads back as a string.
                    case "String":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.String };
                    }

                    case "CharArray":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.String };
                    }

                    case "ByteString":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ByteString };
                    }

                    case "Guid":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Guid };
                    }

                    case "DateTime":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.DateTime };
                    }
                }
            }

            if (typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "NodeId":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.NodeId };
                    }

                    case "ExpandedNodeId":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ExpandedNodeId };
                    }

                    case "QualifiedName":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.QualifiedName };
                    }

                    case "LocalizedText":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.LocalizedText };
                    }

                    case "StatusCode":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.StatusCode };
                    }

                    case "ExtensionObject":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ExtensionObject };
                    }

                    case "Variant":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Variant };
                    }

                    case "DiagnosticInfo":
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.DiagnosticInfo };
                    }
                }
            }

            // Any other name or namespace ends in ArgumentException.
            throw new ArgumentException("Type cannot be mapped to a simple type.", "type");
        }

        /// <summary>
        /// Checks if the type name is for one of the built-in data types.
        /// </summary>
        private bool IsSimpleType(XmlQualifiedName typeName)
        {
            // Uses the same name sets as NewSimpleTypeFromDictionary. If a name is added to one
            // switch but not the other, NewTypeFromDictionary either throws from
            // NewSimpleTypeFromDictionary or looks the name up in m_types instead.
            if (typeName.Namespace == BinarySchemaNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "Boolean":
                    case "SByte":
                    case "Byte":
                    case "Int16":
                    case "UInt16":
                    case "Int32":
                    case "UInt32":
                    case "Int64":
                    case "UInt64":
                    case "Float":
                    case "Double":
                    case "String":
                    case "CharArray":
                    case "ByteString":
                    case "Guid":
                    case "DateTime":
                    {
                        return true;
                    }
                }
            }

            if (typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "NodeId":
                    case "ExpandedNodeId":
                    case "QualifiedName":
                    case "LocalizedText":
                    case "StatusCode":
                    case "ExtensionObject":
                    case "Variant":
                    case "DiagnosticInfo":
                    {
                        return true;
                    }
                }
            }

            // Any other name is not simple, including Bit and every name in another namespace, and
            // the caller looks it up in m_types.
            return false;
        }

        /// <summary>
        /// Creates a field from the dictionary.
        /// </summary>
        private GenericStructureDataTypeField NewFieldFromComplexType(NormeTra.OpcBinary.StructuredType type, NormeTra.OpcBinary.FieldType field)
        {          
            // Converts one schema field into a generic field. Its type is resolved through
            // NewTypeFromDictionary, which recurses into nested structures and enumerations on
            // every call.
            GenericStructureDataTypeField definition = new GenericStructureDataTypeField();
            definition.Name = field.Name;
            definition.TypeDescription = NewTypeFromDictionary(field.TypeName);

            // Any field with a LengthField becomes a one-dimensional array, whatever the length
            // field is called. Fields without one keep GenericStructureDataTypeField's default
            // ValueRank.
            if (!String.IsNullOrEmpty(field.LengthField))
            {
                definition.ValueRank = 1;
            }

            return definition;
        }

        /// <summary>
        /// Creates a enumeration type from the dictionary.
        /// </summary>
        private GenericEnumeratedDataType NewEnumeratedTypeFromDictionary(XmlQualifiedName typeName, NormeTra.OpcBinary.EnumeratedType type)
        {
            GenericEnumeratedDataType definition = new GenericEnumeratedDataType();
            definition.Name = typeName;

            // Values are placed in two passes, so an implicit value never takes a number already
            // used by an explicit one, wherever the explicit ones appear in the list.
            if (type.EnumeratedValue != null)
            {
                // copy the values which have explicit values first.
                foreach (NormeTra.OpcBinary.EnumeratedValue value in type.EnumeratedValue)
                {
                    if (value.ValueSpecified)
                    {
                        definition.Add(value.Name, value.Value);
                    }
                }

                // Implicit numbering starts at the count of explicit values and skips numbers
                // already taken. Example: explicit A=0 and B=5 give counter 2, so implicit C gets
                // 2; for implicit D the loop finds 2 taken and D gets 3.
                int counter = definition.Count;

                // add enumeration values which have no values explicitly defined.
                foreach (NormeTra.OpcBinary.EnumeratedValue value in type.EnumeratedValue)
                {
                    if (!value.ValueSpecified)
                    {
                        string existingValueName = null;

                        // counter is not advanced after an add. The next implicit value finds the
                        // number just used and moves past it here.
                        while (definition.TryGetValue(counter, out existingValueName))
                        {
                            counter++;
                        }

                        definition.Add(value.Name, counter);
                    }
                }
            }

            return definition;
        }

        /// <summary>
        /// Creates a structure type from the dictionary.
        /// </summary>
        private GenericStructureDataType NewStructureTypeFromDictionary(XmlQualifiedName typeName, NormeTra.OpcBinary.TypeDescription sourceType)
        {
            // Decides whether a schema structure is an optional-field list, a union or a plain
            // structure, and rejects layouts this builder does not read. Length fields are dropped
            // and survive only as ValueRank 1 on the fields they size.
            NormeTra.OpcBinary.StructuredType type = sourceType as NormeTra.OpcBinary.StructuredType;
            
            if (type == null)
            {
                throw new ArgumentException("Type cannot be mapped to a complex type.", "type");
            }

            // A structure with no field array becomes an empty plain structure.
            if (type.Field == null)
            {
                return new GenericStructureDataType() { Name = typeName };
            }

            // find the mask fields.
            List<string> maskFields = new List<string>();
            List<int> maskLengths = new List<int>();

            // Mask fields are the unbroken run of Bit fields at the start. The first field of any
            // other type ends the run, so a Bit field later in the structure is treated as an
            // ordinary field.
            for (int ii = 0; ii < type.Field.Length; ii++)
            {
                var field = type.Field[ii];

                if (field.TypeName != new XmlQualifiedName("Bit", BinarySchemaNamespaceUri))
                {
                    break;
                }

                // A Bit field with Length above 1 records that many bits. An unset length, or a
                // length of 0 or 1, counts as one bit.
                if (field.LengthSpecified && field.Length > 1)
                {
                    maskLengths.Add((int)field.Length);
                }
                else
                {
                    maskLengths.Add(1);
                }

                maskFields.Add(field.Name);
            }

            bool isUnion = false;
            string switchField = null;

            // With no mask fields, the first field is the candidate switch field. The structure is
            // a union only if it has more than one field and every later field names a switch
            // field. Example: Switch, then A and B both switched on Switch, is a union; Count
            // followed by Items with LengthField Count has no switch fields and is a plain
            // structure.
            if (maskFields.Count == 0)
            {
                switchField = type.Field[0].Name;
                isUnion = type.Field.Length > 1;

                bool hasSwitchValues = false;

                for (int ii = 1; ii < type.Field.Length; ii++)
                {
                    var field = type.Field[ii];

                    if (String.IsNullOrEmpty(field.SwitchField))
                    {
                        isUnion = false;
                    }
                    else
                    {
                        hasSwitchValues = true;

                        // Only an unspecified or zero switch operand is accepted; any other
                        // operand rejects the whole type.
                        if (field.SwitchOperandSpecified && field.SwitchOperand != 0)
                        {
                            throw new ArgumentException(
                                String.Format("The switch operand '{2}' is not supported at this time. Type={0}, Field={1}", sourceType.Name, field.Name, field.SwitchOperand),
                                "description");
                        }

                        // Every switched field must switch on the first field, whose name was
                        // taken as switchField.
                        if (switchField != field.SwitchField)
                        {
                            throw new ArgumentException(
                                String.Format("The switch field for unions must be the first field. Type={0}, Field={1}", sourceType.Name, field.Name),
                                "description");
                        }
                    }
                }

                // Mixing switched and unswitched fields after the first one is rejected rather
                // than read as a plain structure.
                if (!isUnion)
                {
                    if (hasSwitchValues)
                    {
                        throw new ArgumentException(
                            String.Format("All fields in a union must have the swith field defined. Type={0}", sourceType.Name),
                            "description");
                    }
                }
            }

            List<string> fieldNames = new List<string>();
            List<string> lengthFields = new List<string>();
            
            // Validation starts after the mask fields. The loop rejects unsupported layouts and
            // collects the names of length fields so they can be left out of the generic type.
            for (int ii = maskFields.Count; ii < type.Field.Length; ii++)
            {
                var field = type.Field[ii];

                // A field with a fixed Length above zero is rejected.
                if (field.LengthSpecified && field.Length > 0)
                {
                    throw new ArgumentException(
                        String.Format("Fixed length fields not supported at this time. Type={0}, Field={1}", sourceType.Name, field.Name),
                        "description");
                }

                // Terminated fields are rejected too.
                if (field.Terminator != null && field.Terminator.Length > 0)
                {
                    throw new ArgumentException(
                        String.Format("Terminator fields not supported at this time. Type={0}, Field={1}", sourceType.Name, field.Name),
                        "description");
                }

                if (!String.IsNullOrEmpty(field.LengthField))
                {
                    // The length field must be the field just before this one, which is where
                    // AddLengthField places it. A sized field that comes first after the masks
                    // always fails this check.
                    if (fieldNames.Count == 0 || fieldNames[fieldNames.Count - 1] != field.LengthField)
                    {
                        throw new ArgumentException(
                            String.Format("The length field '{2}' does not immediately precede the field in the structure. Type={0}, Field={1}", sourceType.Name, field.Name, field.LengthField),
                            "description");
                    }

                    // Only the local type name is checked, so Int32 or UInt32 in any namespace
                    // passes.
                    if (type.Field[ii - 1].TypeName.Name != "Int32" && type.Field[ii - 1].TypeName.Name != "UInt32")
                    {
                        throw new ArgumentException(
                            String.Format("The length field '{2}' must be an Int32 or a UInt32 value. Type={0}, Field={1}", sourceType.Name, field.Name, field.LengthField),
                            "description");
                    }

                    // For the DimensionCount and Dimensions pair written for rank 0, Dimensions
                    // sizes the value and DimensionCount sizes Dimensions. Both names are
                    // collected here and both are dropped from the generic type.
                    lengthFields.Add(field.LengthField);
                }

                fieldNames.Add(field.Name);
            }

            // build a union.
            if (isUnion)
            {
                // Union members are all fields except length fields and the switch field itself.
                // The switch field's type is still resolved by NewFieldFromComplexType before it
                // is skipped, so that type must be resolvable.
                GenericUnionDataType union = new GenericUnionDataType();
                union.Name = typeName;
                union.SwitchField = switchField;

                foreach (NormeTra.OpcBinary.FieldType field in type.Field)
                {
                    if (lengthFields.Contains(field.Name))
                    {
                        continue;
                    }

                    GenericStructureDataTypeField member = NewFieldFromComplexType(type, field);

                    if (member.Name == union.SwitchField)
                    {
                        continue;
                    }

                    if (!String.IsNullOrEmpty(field.SwitchField))
                    {
                        // Two members with the same switch value are rejected. The check runs
                        // against SwitchTable before the member is added.
                        if (union.SwitchTable.ContainsKey(field.SwitchValue))
                        {
                            throw new ArgumentException(
                                String.Format("The switch value '{2}' is assigned to another field. Type={0}, Field={1}", sourceType.Name, field.Name, field.SwitchValue),
                                "description");
                        }
                    }

                    union.Add(member);

                    uint switchValue = 0;

                    // After Add, the switch value the union recorded for the member is compared
                    // with the schema's. It is replaced when they differ, so the schema's value is
                    // the one kept.
                    if (union.TryGetSwitchValue(field.Name, out switchValue))
                    {
                        if (field.SwitchValue != switchValue)
                        {
                            union.SetSwitchValue(field.Name, field.SwitchValue);
                        }
                    }
                }

                return union;
            }

            // build a structure with optional fields and save it.
            if (maskFields.Count > 0)
            {
                // The optional-field list keeps the mask names and their bit lengths in schema
                // order. Members are read from the fields after the mask run.
                GenericOptionalFieldListDataType optional = new GenericOptionalFieldListDataType();
                optional.Name = typeName;
                optional.EncodingMaskFields = maskFields;
                optional.EncodingMaskLengths = maskLengths;

                for (int ii = maskFields.Count; ii < type.Field.Length; ii++)
                {
                    var field = type.Field[ii];

                    if (lengthFields.Contains(field.Name))
                    {
                        continue;
                    }

                    GenericStructureDataTypeField member = NewFieldFromComplexType(type, field);

                    if (member.Name == optional.EncodingMaskField)
                    {
                        continue;
                    }

                    optional.Add(member);

                    // A member switched on one of the mask names is mapped to that mask's position
                    // in EncodingMaskIndex, and its schema switch value is not checked. A member
                    // with no switch field gets no index, and AddStructure writes it back without
                    // a switch.
                    if (!String.IsNullOrEmpty(field.SwitchField))
                    {
                        for (int jj = 0; jj < maskFields.Count; jj++)
                        {
                            if (maskFields[jj] == field.SwitchField)
                            {
                                optional.EncodingMaskIndex[field.Name] = jj;
                            }
                        }
                    }
                }

                return optional;
            }

            // build a standard structure and save it.
            GenericStructureDataType definition = new GenericStructureDataType();
            definition.Name = typeName;

            // A plain structure keeps every field except the length fields.
            foreach (NormeTra.OpcBinary.FieldType field in type.Field)
            {
                if (lengthFields.Contains(field.Name))
                {
                    continue;
                }

                GenericStructureDataTypeField member = NewFieldFromComplexType(type, field);

                definition.Add(member);
            }

            return definition;
        }
        #endregion

        #region Dictionary Members
        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        public NormeTra.OpcBinary.TypeDictionary GetDictionary()
        {
            // types collects the exported descriptions in output order. foundTypes marks names
            // already placed, so each type appears once even when several structures use it.
            List<NormeTra.OpcBinary.TypeDescription> types = new List<NormeTra.OpcBinary.TypeDescription>();
            Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> foundTypes = new Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription>();

            foreach (KeyValuePair<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> type in m_types)
            {
                // Only types in NamespaceUri are exported. Entries indexed from the embedded
                // schemas are left out unless they share that namespace.
                if (type.Key.Namespace == NamespaceUri && !foundTypes.ContainsKey(type.Key))
                {
                    foundTypes.Add(type.Key, type.Value);
                    // The type is marked found before its fields are walked and appended
                    // afterwards. This puts every in-namespace dependency ahead of the type that
                    // uses it.
                    FindDependentTypes(NamespaceUri, type.Value, types, foundTypes);
                    types.Add(type.Value);
                }
            }

            // References to built-in types are met by importing the built-in namespace rather than
            // copying those types. The import list holds just this one entry.
            NormeTra.OpcBinary.ImportDirective import = new NormeTra.OpcBinary.ImportDirective();
            import.Namespace = BuiltInTypesNamespaceUri;

            NormeTra.OpcBinary.TypeDictionary dictionary = new NormeTra.OpcBinary.TypeDictionary();
            // The target namespace is NamespaceUri, matching the filter above, so a builder
            // loading this output indexes the types under the same qualified names.
            dictionary.TargetNamespace = NamespaceUri;
            dictionary.DefaultByteOrderSpecified = true;
            // Byte order is fixed to little endian; a loaded dictionary's own byte order is not
            // kept.
            dictionary.DefaultByteOrder = NormeTra.OpcBinary.ByteOrder.LittleEndian;
            dictionary.Import = new NormeTra.OpcBinary.ImportDirective[] { import };
            dictionary.Items = types.ToArray();

            return dictionary;
        }

        /// <summary>
        /// Sets the dictionary.
        /// </summary>
        public void SetDictionary(NormeTra.OpcBinary.TypeDictionary dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            // m_types is cleared first, which discards types added earlier through AddStructure or
            // AddEnumeration. If a resource load fails afterwards, m_types is left without the
            // full set.
            m_types.Clear();

            // index the standard types found in the standard namespace.
            NormeTra.OpcBinary.TypeDictionary standardDictionary = LoadDictionary("OPCBinaryStandardTypes.bsd", typeof(NodeId).Assembly);
            // The embedded schemas come from the assembly that defines NodeId. The caller's
            // dictionary is indexed last, so it overrides any entry with the same qualified name.
            IndexDictionary(standardDictionary);

            // index the builtin types found in the builtin namespace.
            NormeTra.OpcBinary.TypeDictionary builtInDictionary = LoadDictionary("OPCBinaryBuiltInTypes.bsd", typeof(NodeId).Assembly);
            // Built-in types are indexed after the standard ones, so on a name clash between the
            // two the built-in entry wins.
            IndexDictionary(builtInDictionary);

            // index the dictionary.
            IndexDictionary(dictionary);
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Gets or sets the node id for the dictionary.
        /// </summary>
        /// <value>The dictionary id.</value>
        public NodeId DictionaryId { get; set; }

        /// <summary>
        /// The URI to use for the target namespace when writing the dictionary.
        /// </summary>
        public string NamespaceUri { get; private set; }

        /// <summary>
        /// Creates a dictionary description for a builtin or structure type.
        /// </summary>
        public GenericDataType NewTypeFromDictionary(XmlQualifiedName typeName)
        {
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            // Primitive and built-in names resolve straight to simple types without touching
            // m_types. Bit, and other names in these two namespaces, fall through to the m_types
            // lookup.
            if (typeName.Namespace == BinarySchemaNamespaceUri ||
                typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                if (IsSimpleType(typeName))
                {
                    return NewSimpleTypeFromDictionary(typeName);
                }
            }

            NormeTra.OpcBinary.TypeDescription description = null;

            // Any other name must already be indexed, through SetDictionary or the Add methods, or
            // ArgumentException is thrown.
            if (!m_types.TryGetValue(typeName, out description))
            {
                throw new ArgumentException("Type is not in the dictionary.", "typeName");
            }
            
            NormeTra.OpcBinary.StructuredType complexType = description as NormeTra.OpcBinary.StructuredType;

            // A structured description is classified as a union, an optional-field list or a plain
            // structure. Enumerations are rebuilt with their values, and any other kind of
            // description throws.
            if (complexType != null)
            {
                return NewStructureTypeFromDictionary(typeName, complexType);
            }

            NormeTra.OpcBinary.EnumeratedType enumeratedType = description as NormeTra.OpcBinary.EnumeratedType;

            if (enumeratedType != null)
            {
                return NewEnumeratedTypeFromDictionary(typeName, enumeratedType);
            }

            throw new ArgumentException("Type cannot be mapped to a generic type.", "typeName");
        }

        /// <summary>
        /// Returns true if the type has been defined in the dictionary.
        /// </summary>
        public bool TypeExists(XmlQualifiedName name)
        {
            // A null name reports false instead of throwing.
            if (name == null)
            {
                return false;
            }

            // Only m_types is checked. On a builder with no dictionary set and nothing added,
            // every name reports false, built-in ones included.
            return m_types.ContainsKey(name);
        }

        /// <summary>
        /// Adds an enumeration to the dictionary.
        /// </summary>
        public void AddEnumeration(GenericEnumeratedDataType definition)
        {
            // check for null.
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            // The qualified name becomes the key of the new entry, and its namespace decides
            // whether GetDictionary exports it.
            if (definition.Name == null || String.IsNullOrEmpty(definition.Name.Name))
            {
                throw new ArgumentException("The structure does not have a valid name.", "definition");
            }

            // check for type with same name.
            NormeTra.OpcBinary.TypeDescription existingDefinition = null;

            // A name already present is rejected rather than replaced. That includes names indexed
            // from the embedded schemas and nested types registered by an earlier AddStructure.
            if (m_types.TryGetValue(definition.Name, out existingDefinition))
            {
                throw new ArgumentException("A structure with the same name already exists.", "definition");
            }

            // create the enumeration definition.
            NormeTra.OpcBinary.EnumeratedType enumeration = new NormeTra.OpcBinary.EnumeratedType();

            // Only the local name is stored in the description; the namespace is carried by the
            // m_types key.
            enumeration.Name = definition.Name.Name;

            List<NormeTra.OpcBinary.EnumeratedValue> values = new List<NormeTra.OpcBinary.EnumeratedValue>();

            foreach (GenericEnumeratedValue value in definition)
            {
                // Every value is stored with ValueSpecified, so NewEnumeratedTypeFromDictionary
                // reads back the same numbers.
                values.Add(new NormeTra.OpcBinary.EnumeratedValue() { Name = value.Name, Value = value.Value, ValueSpecified = true });
            }

            enumeration.EnumeratedValue = values.ToArray();

            // save the type.
            m_types.Add(definition.Name, enumeration);
        }

        /// <summary>
        /// Adds a structure or union to the dictionary.
        /// </summary>
        public void AddStructure(GenericStructureDataType definition)
        {
            // check for null.
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            if (definition.Name == null || String.IsNullOrEmpty(definition.Name.Name))
            {
                throw new ArgumentException("The structure does not have a valid name.", "definition");
            }

            // check for type with same name.
            NormeTra.OpcBinary.TypeDescription existingDefinition = null;

            if (m_types.TryGetValue(definition.Name, out existingDefinition))
            {
                throw new ArgumentException("A structure with the same name already exists.", "definition");
            }

            // fields is filled in schema order: mask bits, then one Reserved padding field, then
            // the members with their length fields. This matches the leading Bit run that
            // NewStructureTypeFromDictionary looks for.
            List<NormeTra.OpcBinary.FieldType> fields = new List<NormeTra.OpcBinary.FieldType>();
            // These casts decide whether members are tied to the union's switch field, to mask
            // bits, or to nothing.
            GenericUnionDataType union = definition as GenericUnionDataType;
            GenericOptionalFieldListDataType optional = definition as GenericOptionalFieldListDataType;

            // create the structure definition.
            NormeTra.OpcBinary.StructuredType structure = new NormeTra.OpcBinary.StructuredType();
            structure.Name = definition.Name.Name;

            // add the mask fields to the view of a optional field list.
            if (optional != null && optional.EncodingMaskFields != null)
            {
                // maskBits totals the bits the mask fields take, so the padding can complete the
                // mask.
                int maskBits = 0;

                for (int ii = 0; ii < optional.EncodingMaskFields.Count; ii++)
                {
                    NormeTra.OpcBinary.FieldType maskField = new NormeTra.OpcBinary.FieldType();
                    maskField.Name = optional.EncodingMaskFields[ii];
                    maskField.TypeName = new XmlQualifiedName("Bit", BinarySchemaNamespaceUri);

                    // A length is written only when one is given and it is above 1. Otherwise the
                    // Bit field has no Length and counts as one bit.
                    if (optional.EncodingMaskLengths != null && optional.EncodingMaskLengths.Count > ii && optional.EncodingMaskLengths[ii] > 1)
                    {
                        maskField.LengthSpecified = true;
                        maskField.Length = (uint)optional.EncodingMaskLengths[ii];
                    }

                    // Example: masks of 1 and 4 bits add up to 5, leaving a 27-bit Reserved field.
                    maskBits += maskField.LengthSpecified ? (int)maskField.Length : 1;
                    fields.Add(maskField);
                }

                // add the padding for the mask fields.
                if (optional.EncodingMaskFields.Count > 0)
                {
                    // Padding is added only when there is at least one mask field. With none, no
                    // Bit fields are written at all.
                    NormeTra.OpcBinary.FieldType padding = new NormeTra.OpcBinary.FieldType();
                    padding.Name = "Reserved";
                    padding.TypeName = new XmlQualifiedName("Bit", BinarySchemaNamespaceUri);
                    // The mask bits and this padding together always fill 32 bits. For example, 3
                    // single-bit mask fields leave a Reserved field of 29 bits.
                    padding.Length = (uint)(32 - maskBits);
                    padding.LengthSpecified = true;
                    fields.Add(padding);
                }
            }

            foreach (KeyValuePair<string, GenericStructureDataTypeField> field in definition)
            {
                if (union != null)
                {
                    uint switchValue = 0;

                    // A union member with a switch value is tied to the union's switch field. A
                    // member without one falls through to the plain AddField at the bottom.
                    if (union.TryGetSwitchValue(field.Value.Name, out switchValue))
                    {
                        AddField(field.Value, m_types, fields, union.SwitchField, switchValue);
                        continue;
                    }
                }
                else if (optional != null)
                {
                    // The member named like EncodingMaskField is not written as a data field.
                    if (optional.EncodingMaskField == field.Value.Name)
                    {
                        continue;
                    }

                    int index = 0;

                    // A member with a mask index is tied to the mask field at that index, with
                    // switch value 1, meaning it is present when that bit is set.
                    if (optional.EncodingMaskIndex.TryGetValue(field.Value.Name, out index))
                    {
                        AddField(field.Value, m_types, fields, optional.EncodingMaskFields[index], 1);
                        continue;
                    }
                }

                // This plain call covers members of plain structures and members the switch or
                // mask tables do not cover.
                AddField(field.Value, m_types, fields, null, 0);
            }

            // The AddField calls above have already registered any nested types in m_types, before
            // this outer type is added.
            structure.Field = fields.ToArray();

            // save the type.
            m_types.Add(definition.Name, structure);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Holds every type the builder knows, keyed by qualified name: entries from the embedded
        /// schemas, from loaded dictionaries, from the Add methods, and the nested types those
        /// methods register. GetDictionary exports only the NamespaceUri subset.
        /// </summary>
        private Dictionary<XmlQualifiedName, NormeTra.OpcBinary.TypeDescription> m_types;
        #endregion
    }
}
