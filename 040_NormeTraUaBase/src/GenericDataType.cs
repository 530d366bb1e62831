using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A enumerated data type where the fields are not pre-defined by the .NET stack.
    /// </summary>
    public class GenericEnumeratedDataType : GenericDataType, IEnumerable<GenericEnumeratedValue>
    {
        /// <summary>
        /// The type class of the data type.
        /// </summary>
        public override GenericDataTypeClass TypeClass
        {
            get { return GenericDataTypeClass.Enumerated; }
        }
        
        /// <summary>
        /// Returns the struct definition suitable for adding to a DataTypeDescription structure.
        /// </summary>
        public override DataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            EnumFieldCollection fields = new EnumFieldCollection();

            // Entries appear in insertion order, and the display name repeats the name.
            foreach (GenericEnumeratedValue value in m_values)
            {
                fields.Add(new EnumField()
                {
                    Value        = value.Value,
                    Name         = value.Name,
                    DisplayName  = new LocalizedText(value.Name)
                });
            }

            return new EnumDefinitionSettings() { Fields = fields };
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public GenericEnumeratedDataType()
        {
            m_values = new List<GenericEnumeratedValue>();
        }
 
        #region Public Members

        /// <summary>
        /// Gets the number of name-value pairs.
        /// </summary>
        public int Count
        {
            get { return m_values.Count; }
        }

        /// <summary>
        /// Gets the value corresponding to the name.
        /// </summary>
        public bool TryGetValue(string name, out int value)
        {
            // A miss gives -1, which can also be a stored value, so callers must rely on the
            // return value.
            value = -1;

            for (int ii = 0; ii < m_values.Count; ii++)
            {
                if (m_values[ii].Name == name)
                {
                    value = m_values[ii].Value;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the name corresponding to the value.
        /// </summary>
        public bool TryGetValue(int value, out string name)
        {
            name = null;

            for (int ii = 0; ii < m_values.Count; ii++)
            {
                if (m_values[ii].Value == value)
                {
                    name = m_values[ii].Name;
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Gets the value corresponding to the name.
        /// </summary>
        public int this[string name]
        {
            get
            {
                for (int ii = 0; ii < m_values.Count; ii++)
                {
                    if (m_values[ii].Name == name)
                    {
                        return m_values[ii].Value;
                    }
                }

                // Unlike TryGetValue, a missing name throws rather than giving -1.
                throw new KeyNotFoundException();
            }
        }

        /// <summary>
        /// Gets the name corresponding to the value.
        /// </summary>
        public string this[int value]
        {
            get
            {
                for (int ii = 0; ii < m_values.Count; ii++)
                {
                    if (m_values[ii].Value == value)
                    {
                        return m_values[ii].Name;
                    }
                }

                throw new KeyNotFoundException();
            }
        }

        /// <summary>
        /// Adds a new value to the data type.
        /// </summary>
        public void Add(string name, int value)
        {
            if (name == null) throw new ArgumentNullException("name");

            // Only names must be unique. Two names may share a value, and lookups by value then
            // return the name added first.
            for (int ii = 0; ii < m_values.Count; ii++)
            {
                if (m_values[ii].Name == name)
                {
                    throw new ArgumentException("A value with the same name already exists.", "name");
                }
            }

            m_values.Add(new GenericEnumeratedValue()
            {
                Name = name,
                Value = value
            });
        }

        /// <summary>
        /// Removes the name value pair with the specified name.
        /// </summary>
        public bool Remove(string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            for (int ii = 0; ii < m_values.Count; ii++)
            {
                if (m_values[ii].Name == name)
                {
                    m_values.RemoveAt(ii);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Private Enumerator
        private class Enumerator : IEnumerator<GenericEnumeratedValue>
        {
            IEnumerator<GenericEnumeratedValue> m_enumerator;
            GenericEnumeratedDataType m_list; 
            public Enumerator(GenericEnumeratedDataType list)
            {
                m_list = list;
                // The cast boxes the struct enumerator of List once, so MoveNext and Current act
                // on the same instance. Changing the values during enumeration makes MoveNext
                // throw InvalidOperationException.
                m_enumerator = (IEnumerator<GenericEnumeratedValue>)m_list.m_values.GetEnumerator();
            }

            public void Dispose()
            {
                m_enumerator.Dispose();
            }

            // Current
            public GenericEnumeratedValue Current
            {
                get { return m_enumerator.Current; }
            }
            
            // Object.Current
            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }
            
            // MoveNext
            public bool MoveNext()
            {
                return m_enumerator.MoveNext();
            }

            // Reset
            public void Reset()
            {
                m_enumerator.Reset();
            }
        }        
        #endregion   

        #region Private Fields
        private List<GenericEnumeratedValue> m_values;
        #endregion

        #region IEnumerable<GenericEnumeratedValue> Members
        /// <summary cref="IEnumerable.GetEnumerator" />        
        public IEnumerator<GenericEnumeratedValue> GetEnumerator()
        {
            return new Enumerator(this); 
        }
        #endregion

        #region IEnumerable Members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator(this); 
        }
        #endregion

        #region IFormattable Members

        /// <summary>
        /// Converts the value to a human readable string.
        /// </summary>
        /// <param name="format">Specifies the format to use.</param>
        /// <param name="formatProvider">Provides access to culture specific data.</param>
        /// <remarks>
        /// Supported formats:  G - General format. Outputs the fields as a embedded enclosure.
        /// </remarks>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            // Two values give {A=1|B=2} and no values give {}. format and formatProvider are not
            // used.
            StringBuilder builder = new StringBuilder();
            
            builder.Append("{");
            bool hasInsert = false;

            foreach (GenericEnumeratedValue value in m_values)
            {
                if (hasInsert)
                {
                    builder.Append("|");
                }
                else
                {
                    hasInsert = true;
                }   

                builder.Append(value.Name);
                builder.Append("=");
                builder.Append(value.Value);
            }

            builder.Append("}");
            return builder.ToString();
        }

        #endregion
    }

    #region GenericStructureDataTypeField Class

    /// <summary>
    /// A field within a structured data type.
    /// </summary>
    public class GenericStructureDataTypeField : IFormattable
    {
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public GenericStructureDataTypeField()
        {
            // A field is scalar unless ValueRank is changed.
            ValueRank = ValueRanks.Scalar;
        }

        /// <summary>
        /// The name of the field.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// The array dimensions.
        /// </summary>
        /// <value>The value rank.</value>
        public int ValueRank { get; set; }

        /// <summary>
        /// The description of the data type.
        /// </summary>
        /// <value>The type description.</value>
        public GenericDataType TypeDescription { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is optional.
        /// </summary>
        /// <value><c>true</c> if this instance is optional; otherwise, <c>false</c>.</value>
        public bool IsOptional { get; internal set; }

        /// <summary>
        /// Information used for affine transform while writing the value of the field when the schema type and CLR type do not match.
        /// </summary>
        public object SchemaInfo { get; set; }

        /// <summary cref="object.ToString" />
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Converts the value to a human readable string.
        /// </summary>
        /// <param name="format">Specifies the format to use.</param>
        /// <param name="formatProvider">Provides access to culture specific data.</param>
        /// <remarks>
        /// Supported formats:  
        /// G - General format. prints the type only.
        /// </remarks>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            // Only the type is printed, and the owning structure adds the field name.
            if (TypeDescription != null)
            {
                return TypeDescription.ToString();
            }

            return String.Empty;
        }
    }
    #endregion

    #region GenericStructureDataType Class

    /// <summary>
    /// A structured data type where the fields are not pre-defined by the .NET stack.
    /// </summary>
    public class GenericStructureDataType : GenericDataType, IEnumerable<KeyValuePair<string, GenericStructureDataTypeField>>
    {
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public GenericStructureDataType()
        {
            // The map gives lookup by name and the list keeps field order. Every name in the list
            // must be a key of the map, and Add, Rename and Remove update both.
            m_map = new Dictionary<string, GenericStructureDataTypeField>();
            m_fields = new List<string>();
        }
        #endregion

        #region Public Properties  
        /// <summary>
        /// The NodeId for the encoding for WSDL services.
        /// </summary>
        /// <value>The XML encoding nodeid.</value>
        public ExpandedNodeId XmlEncodingNodeId { get; set; }

        /// <summary>
        /// The NodeId for the encoding for Binary services.
        /// </summary>
        /// <value>The binary encoding nodeid.</value>
        public ExpandedNodeId BinaryEncodingNodeId { get; set; }


        /// <summary>
        /// The type class of the data type.
        /// </summary>
        public override GenericDataTypeClass TypeClass
        {
            get { return GenericDataTypeClass.Structured; }
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Gets the number of fields.
        /// </summary>
        public int Count
        {
            get { return m_fields.Count; }
        }

        /// <summary>
        /// Gets the ordered list of field names.
        /// </summary>
        public IList<string> Fields
        {
            get { return m_fields; }
        }

        /// <summary>
        /// Gets the value corresponding to the name.
        /// </summary>
        public bool TryGetValue(string name, out GenericStructureDataTypeField value)
        {  
            return m_map.TryGetValue(name, out value);
        }

        /// <summary>
        /// Gets the value corresponding to the name.
        /// </summary>
        public GenericStructureDataTypeField this[string key]
        {
            get { return m_map[key]; }
            set
            {
                // A new key is appended to the ordered field list as well as to the map.
                if (!m_map.ContainsKey(key)) m_fields.Add(key);
                m_map[key] = value;
            }
        }

        /// <summary>
        /// Gets the value by index.
        /// </summary>
        public GenericStructureDataTypeField this[int index]
        {
             // The index is a position in Fields, and an index out of range throws
             // ArgumentOutOfRangeException.
             get { return m_map[m_fields[index]]; }
             set { m_map[m_fields[index]] = value; }
        }
      
        /// <summary>
        /// Adds a new field to the structure.
        /// </summary>
        public virtual void Add(GenericStructureDataTypeField value)
        {
            if (value == null) throw new ArgumentNullException("value");

            // Names are compared with ordinal, case-sensitive rules. A null name cannot be a
            // dictionary key, so it is rejected here.
            if (value.Name == null || m_map.ContainsKey(value.Name))
            {
                throw new ArgumentException("Field name is invalid or already exists.", "value");
            }

            // Both checks run before either collection changes, so a rejected field leaves the
            // structure untouched.
            m_map.Add(value.Name, value);
            m_fields.Add(value.Name);
        }
        
        /// <summary>
        /// Renames a field.
        /// </summary>
        /// <param name="oldName">The old name.</param>
        /// <param name="newName">The new name.</param>
        /// <exception cref="ArgumentNullException">Thrown when a argument is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the new name already exists.</exception>
        protected void Rename(string oldName, string newName)
        {
            if (oldName == null) throw new ArgumentNullException("oldName");
            if (newName == null) throw new ArgumentNullException("newName");

            if (oldName == newName)
            {
                return;
            }

            // This is checked before oldName is looked up, so it throws even when oldName does not
            // exist. Otherwise an unknown oldName does nothing.
            if (m_map.ContainsKey(newName))
            {
                throw new ArgumentException("Name already exists.", "newName");
            }

            GenericStructureDataTypeField field = null;

            if (m_map.TryGetValue(oldName, out field))
            {
                m_map.Remove(oldName);
                m_map[newName] = field;
                // Keeps the field's own Name equal to its key, since DataTypeDefinition takes the
                // name from the field.
                field.Name = newName;

                // The name keeps its position in the list, so renaming does not change field
                // order.
                for (int ii = 0; ii < m_fields.Count; ii++)
                {
                    if (m_fields[ii] == oldName)
                    {
                        m_fields[ii] = newName;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the name value pair with the specified name.
        /// </summary>
        public bool Remove(string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            if (m_map.Remove(name))
            {
                for (int ii = 0; ii < m_fields.Count; ii++)
                {
                    if (m_fields[ii] == name)
                    {
                        m_fields.RemoveAt(ii);
                        break;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the field at the index.
        /// </summary>
        public void RemoveAt(int ii)
        {
            // An index outside the list throws ArgumentOutOfRangeException before anything is
            // removed.
            if (m_map.Remove(m_fields[ii]))
            {
                m_fields.RemoveAt(ii);
            }
        }
        #endregion

        #region Private Enumerator
        private class Enumerator : IEnumerator<KeyValuePair<string,GenericStructureDataTypeField>>
        {
            IEnumerator<string> m_enumerator;
            GenericStructureDataType m_list; 
            public Enumerator(GenericStructureDataType list)
            {
                m_list = list;
                m_enumerator = (IEnumerator<string>)m_list.m_fields.GetEnumerator();
            }

            public void Dispose()
            {
                m_enumerator.Dispose();
            }

            // Current
            public KeyValuePair<string,GenericStructureDataTypeField> Current
            {
                get 
                {
                    string @field = m_enumerator.Current;
                    // Order comes from the name list, and each value is looked up in the map on
                    // every read of Current.
                    return new KeyValuePair<string,GenericStructureDataTypeField>(@field, m_list.m_map[@field]);                
                }
            }
            
            // Object.Current
            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }
            
            // MoveNext
            public bool MoveNext()
            {
                return m_enumerator.MoveNext();
            }

            // Reset
            public void Reset()
            {
                m_enumerator.Reset();
            }
        }        
        #endregion
        
        #region Private Fields
        private Dictionary<string,GenericStructureDataTypeField> m_map;
        private List<string> m_fields;
        #endregion

        #region IEnumerable<KeyValuePair<string,GenericStructureDataTypeField>> Members
        /// <summary cref="IEnumerable.GetEnumerator" />        
        public IEnumerator<KeyValuePair<string,GenericStructureDataTypeField>> GetEnumerator()
        {
            return new Enumerator(this); 
        }
        #endregion

        #region IEnumerable Members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator(this); 
        }
        #endregion

        #region IFormattable Members

        /// <summary>
        /// Converts the value to a human readable string.
        /// </summary>
        /// <param name="format">Specifies the format to use.</param>
        /// <param name="formatProvider">Provides access to culture specific data.</param>
        /// <remarks>
        /// Supported formats:  
        /// G - General format. Outputs the fields as a embedded enclosure.
        /// </remarks>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            StringBuilder builder = new StringBuilder();
            
            builder.Append("{");
            bool hasInsert = false;
            
            foreach (KeyValuePair<string,GenericStructureDataTypeField> field in m_map)
            {  
                if (hasInsert)
                {
                    builder.Append("|");
                }
                else
                {
                    hasInsert = true;
                }   

                builder.Append(field.Key);
                builder.Append(":");
                builder.Append(field.Value);                
            }

            builder.Append("}");
            return builder.ToString();
        }
        #endregion

        #region Builtin Data Types for the namespaceUris
        /// <summary cref="ComplexDataType.DataTypeDefinition" />
        public override DataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            StructureFieldDataTypeCollection fields = new StructureFieldDataTypeCollection();

            foreach (string name in m_fields)
            {
                // Fields appear in list order. Each field needs a TypeDescription, because a
                // missing one throws NullReferenceException, while a null DataTypeId gives a null
                // DataType.
                GenericStructureDataTypeField field = m_map[name];

                fields.Add(new StructureFieldDataType()
                {
                    Name       = field.Name,
                    DataType   = (field.TypeDescription.DataTypeId == null) ? null : field.TypeDescription.DataTypeId.ToNodeId(namespaceUris),
                    ValueRank  = field.ValueRank,
                    IsOptional = field.IsOptional
                });
            }
            
            return new StructureDefinitionSettings() { Fields = fields };
        }
        #endregion      
    }
    #endregion
    
    #region GenericUnionDataType Class

    /// <summary>
    /// A union data type where the fields are not pre-defined by the .NET stack.
    /// </summary>
    public class GenericUnionDataType : GenericStructureDataType
    {
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public GenericUnionDataType()
        {
            m_table = new Dictionary<uint,string>();
            // With no fields yet, the setter creates the UInt32 switch field at position 0.
            // Renaming it to its own name is then a no-op.
            SwitchField = "SwitchField";
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The type class of the data type.
        /// </summary>
        public override GenericDataTypeClass TypeClass
        {
            get { return GenericDataTypeClass.Union; }
        }

        /// <summary>
        /// The name of the field that indicates which field holds the value.
        /// </summary>
        public string SwitchField
        {
            get
            {
                // Null only when every field, the switch included, has been removed.
                if (Count > 0)
                {
                    return Fields[0];
                }

                return null;
            }

            set
            {
                // add the switch field if it does not exist.
                if (Count < 1)
                {
                    GenericStructureDataTypeField switchField = new GenericStructureDataTypeField();
                    switchField.Name = "SwitchField";
                    switchField.TypeDescription = new GenericSimpleDataType() { Name = new XmlQualifiedName("UInt32", "http://opcfoundation.org/UA/"), BuiltInType = BuiltInType.UInt32 };
                    // Add is virtual, so this goes through the union override, and because Count
                    // becomes 1 the switch field stays out of the switch table.
                    Add(switchField);
                }

                // Whatever field sits at position 0 is renamed, so the switch is always the first
                // field. A null value throws in Rename, and a name already used by another field
                // throws ArgumentException.
                Rename(Fields[0], value);
            }
        }

        /// <summary>
        /// The mapping between switch values and fields.
        /// </summary>
        internal IDictionary<uint,string> SwitchTable
        {
            get { return m_table; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Tries to get the switch value associated with a field.
        /// </summary>
        public bool TryGetSwitchValue(string fieldName, out uint value)
        {
            // Returns 0 on a miss. Add never assigns 0, but SetSwitchValue can.
            value = 0;
            if (fieldName == null) throw new ArgumentNullException("fieldName");

            foreach (KeyValuePair<uint,string> field in SwitchTable)
            {
                if (field.Value == fieldName)
                {
                    value = field.Key;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries to get the field associated with a switch value.
        /// </summary>
        public bool TryGetSwitchField(uint value, out string fieldName)
        {
            return SwitchTable.TryGetValue(value, out fieldName);
        }

        /// <summary>
        /// Sets the switch value associated with a field.
        /// </summary>
        public void SetSwitchValue(string fieldName, uint value)
        {
            foreach (KeyValuePair<uint,string> field in SwitchTable)
            {
                if (field.Value == fieldName)
                {
                    // Each field keeps at most one switch value. Breaking right after the removal
                    // is needed because continuing to enumerate a modified Dictionary throws
                    // InvalidOperationException.
                    SwitchTable.Remove(field);
                    break;
                }
            }
            
            // Assigning through the indexer replaces any field already mapped to this value, which
            // then has no switch value. The name is not checked against Fields.
            SwitchTable[value] = fieldName;
        }

        /// <summary>
        /// Adds a new field and assigns it the next switch value.
        /// </summary>
        public override void Add(GenericStructureDataTypeField value)
        {
            base.Add(value);

            // The first field added is the switch itself and gets no switch value. Every later
            // field gets the new count minus one, so with SwitchField, A and B the table holds 1:A
            // and 2:B, and this method never assigns 0.
            if (Count != 1)
            {
                SwitchTable[(uint)Count-1] = value.Name;
            }
        }
        #endregion

        #region IFormattable Members

        /// <summary>
        /// Converts the value to a human readable string.
        /// </summary>
        /// <param name="format">Specifies the format to use.</param>
        /// <param name="formatProvider">Provides access to culture specific data.</param>
        /// <remarks>
        /// Supported formats:  
        /// G - General format. Outputs the fields as a embedded enclosure.
        /// </remarks>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            StringBuilder builder = new StringBuilder();
            
            builder.Append("{");
            builder.Append("Switch:");
            builder.Append(SwitchField);
            builder.Append("{");
            bool hasInsert = false;
            
            // Produces for example {Switch:SwitchField{1:A|2:B}}, with entries in dictionary
            // order.
            foreach (KeyValuePair<uint,string> field in m_table)
            {  
                if (hasInsert)
                {
                    builder.Append("|");
                }
                else
                {
                    hasInsert = true;
                }   

                builder.Append(field.Key);
                builder.Append(":");
                builder.Append(field.Value);                
            }

            builder.Append("}");
            builder.Append("}");
            return builder.ToString();
        }
        #endregion

        #region Overridden Members

        /// <summary cref="ComplexDataType.DataTypeDefinition" />
        public override DataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            StructureDefinitionSettings definition = base.DataTypeDefinition(namespaceUris) as StructureDefinitionSettings;

            StructureFieldDataTypeCollection fields = definition.Fields;
            // Drops the switch field, which the constructor places at index 0. With no fields
            // left, RemoveAt throws.
            fields.RemoveAt(0);
            definition.Fields = fields;

            definition.Type = StructureType.Union;

            return definition;
        }
        #endregion

        #region Private Fields
        private Dictionary<uint,string> m_table;
        #endregion
    }
    #endregion
    
    #region GenericOptionalFieldListDataType Class

    /// <summary>
    /// A structured data type with optional fields.
    /// </summary>
    public class GenericOptionalFieldListDataType : GenericStructureDataType
    {
        #region Private Constants
        private const string s_EncodingMaskField = "EncodingMask";        
        #endregion
        
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public GenericOptionalFieldListDataType()
        {
            m_index = new Dictionary<string, int>();

            // The mask is added with plain Add, so it sits at position 0, never enters the index
            // and is always reported as encoded.
            GenericStructureDataTypeField field = new GenericStructureDataTypeField();
            field.Name = EncodingMaskField;
            field.TypeDescription = new GenericSimpleDataType() { Name = new XmlQualifiedName("UInt32", "http://opcfoundation.org/UA/"), BuiltInType = BuiltInType.UInt32 };
                        
            Add(field);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The name of the bitmask field used to indicate which optional fields have been encoded.
        /// </summary>
        /// <value>The name of the encoding mask field.</value>
        public string EncodingMaskField
        {
            get { return s_EncodingMaskField; }
        }

        /// <summary>
        /// Gets the type class.
        /// </summary>
        /// <value>The type class.</value>
        public override GenericDataTypeClass TypeClass
        {
            get { return GenericDataTypeClass.OptionalField; }
        }

        /// <summary>
        /// The names of the fields used to indicate which encoding mask a field belongs to.
        /// </summary>
        /// <value>The encoding mask fields.</value>
        public IList<string> EncodingMaskFields { get; set; }

        /// <summary>
        /// The length of each field.
        /// </summary>
        /// <value>The encoding mask lengths.</value>
        public IList<int> EncodingMaskLengths { get; set; }

        /// <summary>
        /// The index of each optionally encoded field.
        /// </summary>
        public IDictionary<string, int> EncodingMaskIndex
        {
            get { return m_index;  }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the optional.
        /// </summary>
        /// <param name="value">The value.</param>
        public void AddOptional(GenericStructureDataTypeField value)
        {
            Add(value);
            value.IsOptional = true;
            // The field is added first and then given the next bit, which is the number of fields
            // already in the index, so the first optional field gets bit 0 and the second gets bit
            // 1. Once 32 fields are indexed, SetEncodingMask throws after the field has already
            // joined the structure.
            SetEncodingMask(value.Name, (byte)m_index.Count);
        }

        /// <summary>
        /// Determines whether the specified field is encoded using an encoding mask field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>
        ///   <c>true</c> if the field is optional; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFieldOptional(string fieldName)
        {
            // Optional means having an index entry while the lengths list exists. A null fieldName
            // throws ArgumentNullException from the dictionary.
            if (EncodingMaskLengths != null && m_index.ContainsKey(fieldName))
            {
                return true;
            }
            
            return false;
        } 
        
        /// <summary>
        /// Determines whether the specified field is encoded based on the encoding mask.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="encodingMask">The encoding mask.</param>
        /// <returns>
        ///   <c>true</c> if the field is encoded; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown when the fieldName argument is null.</exception>
        public bool IsFieldEncoded(string fieldName, long encodingMask)
        {
            if (fieldName == null) throw new ArgumentNullException("fieldName");

            int index = 0;

            if (EncodingMaskLengths != null && m_index.TryGetValue(fieldName, out index))
            {   
                int bitNumber = 0;

                // The bit number is the sum of the lengths of all entries before the field's own.
                // With lengths [1,1,1] and index 2 the bit is 2, so the field is encoded when
                // encodingMask has 0x4 set.
                for (int ii = 0; ii < index; ii++)
                {
                    bitNumber += EncodingMaskLengths[ii];
                }

                // The shift is done on a 32-bit int, so C# uses only the low five bits of
                // bitNumber, and the byte overload of SetEncodingMask keeps positions below 32.
                // Bit 31 gives a negative int that is sign-extended to long and still tests bit 31
                // of the mask.
                return ((1 << bitNumber) & encodingMask) != 0;
            }

            // A field with no encoding-mask entry, such as the mask field itself, is treated as
            // encoded.
            return true;
        }

        /// <summary>
        /// Sets the name of the field that holds the encoding mask for a specific field
        /// without changing the bit position within the mask.
        /// </summary>
        public void SetEncodingMask(string fieldName, string encodingMaskFieldName)
        {
            if (fieldName == null) throw new ArgumentNullException("fieldName");
            if (encodingMaskFieldName == null) throw new ArgumentNullException("encodingMaskFieldName");

            if (EncodingMaskFields != null)
            {
                // An existing mask field name is reused, so several fields can share one entry and
                // therefore one bit.
                for (int ii = 0; ii < EncodingMaskFields.Count; ii++)
                {
                    if (encodingMaskFieldName == EncodingMaskFields[ii])
                    {
                        EncodingMaskIndex[fieldName] = ii;
                        return;
                    }
                }
            }

            // Both lists are created together and are read as parallel lists with the same
            // indexes.
            if (EncodingMaskFields == null)
            {
                EncodingMaskFields = new List<string>();
                EncodingMaskLengths = new List<int>();
            }

            // A new entry is one bit wide and appended at the end, so its bit is the sum of all
            // earlier lengths.
            EncodingMaskFields.Add(encodingMaskFieldName);
            EncodingMaskLengths.Add(1);
            EncodingMaskIndex[fieldName] = EncodingMaskFields.Count - 1;
        }
        
        /// <summary>
        /// Sets the bit associated with a specific field without changing the encoding mask field
        /// if the active encoding mask field already used to cover the bit position.
        /// </summary>
        public void SetEncodingMask(string fieldName, byte bitPosition)
        {
            if (fieldName == null) throw new ArgumentNullException("fieldName");
            // The mask field is a UInt32, so only bits 0 to 31 exist.
            if (bitPosition >= 32) throw new ArgumentOutOfRangeException("bitPosition");

            int offset = 0;

            if (EncodingMaskLengths != null)
            {
                // Walks the cumulative entry lengths. The first entry whose end passes bitPosition
                // covers that bit. With lengths [1,1,1] and bitPosition 1, the offsets run 1 then
                // 2, so the field maps to index 1.
                for (int ii = 0; ii < EncodingMaskLengths.Count; ii++)
                {
                    offset += EncodingMaskLengths[ii];

                    if (offset > bitPosition)
                    {
                        EncodingMaskIndex[fieldName] = ii; 
                        return;
                    }
                }
            }

            if (EncodingMaskFields == null)
            {
                EncodingMaskFields = new List<string>();
                EncodingMaskLengths = new List<int>();
            }

            // No entry covers the bit yet, so one-bit entries named after their position are
            // appended until it is covered, and the last one belongs to the field. Starting from
            // empty lists with bitPosition 2, this adds Bit0, Bit1 and Bit2 and maps the field to
            // index 2.
            while (offset <= bitPosition)
            {
                EncodingMaskFields.Add("Bit" + offset);
                EncodingMaskLengths.Add(1);
                offset++;
            }

            EncodingMaskIndex[fieldName] = EncodingMaskFields.Count - 1;
        }

        /// <summary>
        /// Gets the encoding mask bit position for the specified field.
        /// </summary>
        public int GetEncodingMask(string fieldName)
        {
            if (fieldName == null) throw new ArgumentNullException("fieldName");

            int index = 0;

            if (EncodingMaskIndex.TryGetValue(fieldName, out index))
            {
                // Returns the first bit of the field's entry, or -1 when the field has no entry or
                // its index lies outside the lengths. With lengths [1,2,1] and index 2 the result
                // is 3.
                if (EncodingMaskLengths != null && index >= 0 && index < EncodingMaskLengths.Count)
                {
                    byte offset = 0;

                    for (int ii = 0; ii < index; ii++)
                    {
                        offset += (byte)EncodingMaskLengths[ii];
                    }

                    return offset;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets the name of the encoding mask field associated with the specified field.
        /// </summary>
        public string GetEncodingMaskField(string fieldName)
        {
            if (fieldName == null) throw new ArgumentNullException("fieldName");

            int index = 0;

            if (EncodingMaskIndex.TryGetValue(fieldName, out index))
            {
                // Null when the field has no entry or its index lies outside the names.
                if (EncodingMaskFields != null && index >= 0 && index < EncodingMaskFields.Count)
                {
                    return EncodingMaskFields[index];
                }
            }

            return null;
        }
        #endregion

        #region IFormattable Members

        /// <summary>
        /// Converts the value to a human readable string.
        /// </summary>
        /// <param name="format">Specifies the format to use.</param>
        /// <param name="formatProvider">Provides access to culture specific data.</param>
        /// <remarks>
        /// Supported formats:  
        /// G - General format. Outputs the fields as a embedded enclosure.
        /// </remarks>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            StringBuilder builder = new StringBuilder();
            
            builder.Append("{");
            bool hasInsert = false;
            
            // Goes through the ordered enumerator, so the EncodingMask field is printed first.
            foreach (KeyValuePair<string, GenericStructureDataTypeField> field in this)
            {  
                if (hasInsert)
                {
                    builder.Append("|");
                }
                else
                {
                    hasInsert = true;
                }   

                builder.Append(field.Key);
                builder.Append(":");
                builder.Append(field.Value);                
            }

            builder.Append("}");
            return builder.ToString();
        }

        /// <summary>
        /// Returns the struct definition suitable for adding to a DataTypeDescription structure.
        /// </summary>
        public override DataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            StructureDefinitionSettings definition = base.DataTypeDefinition(namespaceUris) as StructureDefinitionSettings;

            StructureFieldDataTypeCollection fields = definition.Fields;
            // Drops the encoding mask field at index 0, since a structure with optional fields
            // carries its mask implicitly and the definition lists only the data fields.
            fields.RemoveAt(0);
            definition.Fields = fields;

            definition.Type = StructureType.StructureWithOptionalFields;

            return definition;
        }
        #endregion
  
        #region Private Fields
        private Dictionary<string, int> m_index;
        #endregion
    }
    #endregion
}
