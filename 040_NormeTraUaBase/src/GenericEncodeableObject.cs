/*
 * Holds and serializes a structured value whose field layout comes from a GenericStructureDataType
 * supplied at run time rather than from a compiled class. The type definition and a parallel
 * Variant array, one slot per definition field, are the shared state. SetType sizes that array and
 * fills defaults, and the indexers check and store values. Encode and Decode walk the definition
 * field by field through EncodeField and DecodeField. Union and optional-field types reserve slot
 * 0 for the switch value or encoding mask, and the setters update that slot whenever a later field
 * is set.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A generic implementation of an encodeable type.
    /// </summary>
    public class GenericEncodeableObject : EncodeableObject, IFormattable
    {
        #region Constructors
        /// <summary>
        /// Initializes an unknown structure.
        /// </summary>
        public GenericEncodeableObject()
        {
            // Passing null leaves both the definition and the value array null, so Encode and
            // Decode do only the base work and ToString returns "(unknown)" until SetType is
            // called with a real definition.
            SetType(null);
        }

        /// <summary>
        /// Initializes the structure with a data type.
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        public GenericEncodeableObject(GenericDataType dataType)
        {
            // A missing definition is rejected here rather than producing an unknown structure;
            // use the parameterless constructor for that.
            if (dataType == null)
            {
                throw new ArgumentNullException("dataType");
            }

            // Structured, Union and OptionalField definitions are accepted. Any other type class
            // is rejected before the cast below, which needs a GenericStructureDataType.
            if (dataType.TypeClass != GenericDataTypeClass.Structured && dataType.TypeClass != GenericDataTypeClass.Union && dataType.TypeClass != GenericDataTypeClass.OptionalField)
            {
                throw new ArgumentException("Only structures and unions can be used to initialize the object.", "dataType");
            }

            // SetType allocates the value slots and fills defaults, so a freshly built object is
            // ready to encode without setting any field.
            SetType((GenericStructureDataType)dataType);
        }
        #endregion

        #region EncodeableObject Properties
        /// <summary>
        /// Gets the type id for the encodeable type.
        /// </summary>
        public override ExpandedNodeId TypeId
        {
            get
            { 
                // With no definition there are no encoding ids, and callers get null rather than
                // an exception.
                if (m_typeDefinition == null)
                {
                    return null;
                }
                return m_typeDefinition.DataTypeId;
            }
        }

        /// <summary>
        /// Gets the binary encoding id for the encodeable type.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get
            { 
                if (m_typeDefinition == null)
                {
                    return null;
                }
                return m_typeDefinition.BinaryEncodingNodeId;
            }
        }

        /// <summary>
        /// Gets the XML encoding id for the encodeable type.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get 
            { 
                if (m_typeDefinition == null)
                {
                    return null;
                }
                return m_typeDefinition.XmlEncodingNodeId;
            }
        }
        #endregion

        #region EncodeableObject Methods
        /// <summary>
        /// Encodes the object using the specified encoder.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public override void Encode(IEncoder encoder)
        {
            // The base encoding runs before any field is written, and it also runs for an object
            // without a definition.
            base.Encode(encoder);
            
            // check if nothing more needs to be encoded.
            if (TypeDefinition == null)
            {
                return;
            }

            // Any failure in this block is logged as a warning and rethrown, so the caller knows
            // that the encoder's output is incomplete.
            try
            {                
                if (m_values == null && TypeDefinition.Count >= m_values.Length)
                {
                    throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode structure with missing values. Expected={0} Actual={1}", TypeDefinition.Count, (m_values != null)?m_values.Length:0);
                }

                // Each of the three layouts writes a different subset of m_values, and every
                // branch passes slots by reference so EncodeField can store a default it
                // substitutes for a null scalar.
                if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                {
                    // The constructor and SetType admit only matching type classes, so a Union
                    // class means the definition is a GenericUnionDataType.
                    GenericUnionDataType unionDataType = (GenericUnionDataType)TypeDefinition;
                    // Slot 0 is the switch field. It is written first so the reader learns which
                    // member follows.
                    EncodeField(encoder, TypeDefinition[0], ref m_values[0]);

                    string fieldName = null;

                    // SwitchTable maps a switch value to a field name. For example, with a table
                    // of {1 → "A", 2 → "B"} and slot 0 holding 2, only field "B" is written after
                    // the switch. A switch value with no entry, such as the 0 that SetType stores,
                    // writes the switch alone.
                    if (unionDataType.SwitchTable.TryGetValue(m_values[0].ToUInt32(), out fieldName))
                    {
                        // The first field whose name matches the selected name is written, and the
                        // loop stops after one match.
                        for (int ii = 0; ii < TypeDefinition.Count; ii++)
                        {
                            if (fieldName == TypeDefinition[ii].Name)
                            {
                                EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                                break;
                            }
                        }
                    }
                }
                else if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                {   
                    // An OptionalField class is paired with a GenericOptionalFieldListDataType,
                    // and this cast depends on that pairing.
                    GenericOptionalFieldListDataType optionalFieldDataType = (GenericOptionalFieldListDataType)TypeDefinition;
                    // Every definition field needs a slot, including the mask in slot 0, because
                    // indexes below run up to Count - 1.
                    if (m_values == null || optionalFieldDataType.Count != m_values.Length)
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode optional field structure without an entry for each possible value.");
                    }

                    // write the encoding mask.
                    uint encodingMask = m_values[0].ToUInt32();
                    // The mask written is whatever slot 0 holds. It is not rebuilt from which
                    // slots have values, so a set bit with a null value still causes that field to
                    // be written.
                    encoder.WriteUInt32(optionalFieldDataType.EncodingMaskField, encodingMask);

                    // The loop starts at 1 so the mask slot is not written twice. A field is
                    // written only when IsFieldEncoded accepts its name under this mask, and any
                    // other field is left out even if it has a value.
                    for (int ii = 1; ii < TypeDefinition.Count; ii++)
                    {
                        if (optionalFieldDataType.IsFieldEncoded(TypeDefinition[ii].Name, encodingMask))
                        {
                            EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                        }
                    }
                }
                else
                {
                    // A plain structure writes every field in definition order, and the reader
                    // must read them in the same order.
                    for (int ii = 0; ii < TypeDefinition.Count; ii++)
                    {
                        EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                    }
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Warning(e, "Error encoding Type:{0}.", TypeDefinition.Name);
                throw;
            }
        }

        /// <summary>
        /// Decodes the object using the specified decoder.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public override void Decode(IDecoder decoder)
        {
            // This mirrors Encode: base first, then nothing more when no definition is set.
            base.Decode(decoder);

            // check if nothing more needs to be decoded.
            if (TypeDefinition == null)
            {
                return;
            }

            // A fresh array replaces the old values, including the defaults SetType filled. Union
            // members that are not selected and optional fields that are absent stay as default
            // Variants.
            m_values = new Variant[TypeDefinition.Count];

            if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
            {
                GenericUnionDataType unionDataType = (GenericUnionDataType)TypeDefinition;
                // The switch is read first because its value decides which single member follows
                // in the stream.
                DecodeField(decoder, TypeDefinition[0], ref m_values[0]);

                string fieldName = null;

                // The lookup is the same one Encode performs. A switch value missing from
                // SwitchTable leaves every member slot empty.
                if (unionDataType.SwitchTable.TryGetValue(m_values[0].ToUInt32(), out fieldName))
                {
                    for (int ii = 0; ii < TypeDefinition.Count; ii++)
                    {
                        if (fieldName == TypeDefinition[ii].Name)
                        {
                            DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                            break;
                        }
                    }
                }
            } 
            else if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
            {
                // Reading follows the Encode layout: mask, then only the fields the mask accepts.
                GenericOptionalFieldListDataType optionalFieldDataType = (GenericOptionalFieldListDataType)TypeDefinition;

                // read the encoding mask.
                uint encodingMask = decoder.ReadUInt32(optionalFieldDataType.EncodingMaskField);
                // The mask is kept in slot 0 as a UInt32 Variant, so EncodingMask, IsEqual and a
                // later Encode see the mask that was read.
                m_values[0] = encodingMask;
                
                // Field 0 is the mask itself, so field reading starts at 1. IsFieldEncoded makes
                // the same choice Encode made when writing.
                for (int ii = 1; ii < TypeDefinition.Count; ii++)
                {
                    if (optionalFieldDataType.IsFieldEncoded(TypeDefinition[ii].Name, encodingMask))
                    {
                        DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                    }
                }
            }
            else
            {
                // Every field is read in definition order, and each DecodeField call fills its
                // slot.
                for (int ii = 0; ii < TypeDefinition.Count; ii++)
                {
                    DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                }
            }
        }

        /// <summary>
        /// Checks if the encodeable objects are the same.
        /// </summary>
        /// <param name="encodeable">The encodeable on which compare to.</param>
        /// <returns>
        /// Returns <c>true</c> if the encodeable objects are the same; otherwise, returns <c>false</c>.
        /// </returns>
        public override bool IsEqual(IEncodeable encodeable)
        {
            // Any other IEncodeable type, and null, makes the cast fail, and the comparison then
            // returns false.
            GenericEncodeableObject encodeableObject = encodeable as GenericEncodeableObject;

            if (Object.ReferenceEquals(encodeableObject, null))
            {
                return false;
            }

            // An object with no values equals another object with no values, whatever their type
            // definitions are.
            if (m_values == null || m_values.Length == 0)
            {
                return Object.ReferenceEquals(encodeableObject.m_values, null) || encodeableObject.m_values.Length == 0;
            }

            // Reached only when this object has values. A null m_values on the other object means
            // the objects differ.
            if (encodeableObject.m_values == null || m_values.Length != encodeableObject.m_values.Length)
            {
                return false;
            }

            // Definitions match by name. When either is null or the names differ, they must be the
            // same reference, which leaves only the case where both are null.
            if (TypeDefinition == null || encodeableObject.TypeDefinition == null || TypeDefinition.Name != encodeableObject.TypeDefinition.Name)
            {
                if (!Object.ReferenceEquals(TypeDefinition, encodeableObject.TypeDefinition))
                {
                    return false;
                }
            }

            // A union compares its switch first, then only the members that switch can select.
            GenericUnionDataType unionDataType = TypeDefinition as GenericUnionDataType;
            if (unionDataType != null)
            {
                // Different switch values mean different unions, even if the stored member slots
                // happen to match.
                if (!TypeUtils.IsEqual((object)m_values[0], (object)encodeableObject.m_values[0]))
                {
                    return false;
                }

                // The switch is widened to Int64 so it can be compared with the uint switch value
                // of each member below.
                long actualSwitchValue = m_values[0].ToInt64();
               
                // check all fields.
                for (int ii = 1; ii < m_values.Length; ii++)
                {
                    uint switchValue = 0;
                    
                    // A member with a switch value that differs from the active one is skipped.
                    // For example, with the active switch 2, a member mapped to 1 is ignored. A
                    // member for which TryGetSwitchValue fails is always compared.
                    if (unionDataType.TryGetSwitchValue(unionDataType[ii].Name, out switchValue))
                    {
                        // skip fields not indicated in switch.
                        if (switchValue != actualSwitchValue)
                        {
                            continue;
                        }
                    }
                    
                    // Members are compared position by position with TypeUtils.IsEqual, which
                    // works on the boxed values.
                    if (!TypeUtils.IsEqual((object)m_values[ii], (object)encodeableObject.m_values[ii]))
                    {
                        return false;
                    }                   
                }

                return true;
            }

            // Optional-field structures compare their masks first and then only the fields present
            // under that mask.
            GenericOptionalFieldListDataType optionalFieldDataType = TypeDefinition as GenericOptionalFieldListDataType;
            if (optionalFieldDataType != null)
            {
                if (!TypeUtils.IsEqual((object)m_values[0], (object)encodeableObject.m_values[0]))
                {
                    return false;
                }

                // Once the masks are known to be equal, one mask decides which fields to compare
                // for both objects.
                long actualEncodingMask = m_values[0].ToInt64();
               
                // check all fields.
                for (int ii = 1; ii < m_values.Length; ii++)
                {
                    // skip fields with clear bits in encoding mask.
                    if (optionalFieldDataType.IsFieldEncoded(optionalFieldDataType[ii].Name, actualEncodingMask))
                    {
                        // Only fields the mask accepts are compared, so stale values in absent
                        // fields do not affect equality.
                        if (!TypeUtils.IsEqual((object)m_values[ii], (object)encodeableObject.m_values[ii]))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            // A plain structure, or two objects with no definition, compares every slot in order,
            // and the lengths were already checked to be equal.
            for (int ii = 0; ii < m_values.Length; ii++)
            {
                if (!TypeUtils.IsEqual((object)m_values[ii], (object)encodeableObject.m_values[ii]))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the type definition.
        /// </summary>
        public GenericStructureDataType TypeDefinition
        {
            // The getter returns the live definition object, so changes made to it reach this
            // object's encoding.
            get { return m_typeDefinition; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the data type of the structure.
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        public void SetType(GenericStructureDataType dataType)
        {
            // Changing the type discards every stored value, because slot positions belong to the
            // old definition.
            m_typeDefinition = dataType;
            m_values = null;

            if (m_typeDefinition != null)
            {
                // Each of the three structure classes gets one slot per definition field. Any
                // other class leaves m_values null.
                switch (m_typeDefinition.TypeClass)
                {
                    case GenericDataTypeClass.Structured:
                    {
                        m_values = new Variant[m_typeDefinition.Count];
                        break;
                    }

                    case GenericDataTypeClass.Union:
                    {
                        m_values = new Variant[m_typeDefinition.Count];
                        break;
                    }

                    case GenericDataTypeClass.OptionalField:
                    {
                        m_values = new Variant[m_typeDefinition.Count];
                        break;
                    }
                }

                // In a plain structure each field gets a default from AddFieldDefaultValue. Array
                // fields and nested unions or optional-field structures stay as null Variants.
                if (m_typeDefinition.TypeClass == GenericDataTypeClass.Structured)
                {
                    for (int ii = 0; ii < m_values.Length; ii++)
                    {
                        GenericStructureDataTypeField field = m_typeDefinition[ii];
                        AddFieldDefaultValue(field, ii);
                    }
                }
                else if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                {   
                    // The constructor and the switch above make this cast valid whenever the class
                    // is OptionalField.
                    GenericOptionalFieldListDataType optionalFieldDataType = dataType as GenericOptionalFieldListDataType;
                    // The mask starts at 0, so no optional field counts as present until an
                    // indexer sets its bit.
                    m_values[0] = new Variant((uint)0);

                    for (int ii = 1; ii < m_values.Length; ii++)
                    {
                        GenericStructureDataTypeField field = m_typeDefinition[ii];

                        // Mandatory fields get defaults so they can be encoded at once. Optional
                        // fields stay null, matching their clear bits in the mask.
                        if (!optionalFieldDataType.IsFieldOptional(field.Name))
                        {
                            AddFieldDefaultValue(field, ii);
                        }
                    }
                }
                else if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                {
                    // A new union selects switch 0, and its members start null. Until a member is
                    // set, Encode writes only the switch unless SwitchTable maps 0.
                    m_values[0] = new Variant((uint)0);
                }
            }
        }

        /// <summary>
        /// Tries to get the value of a field.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value was found; false otherwise.</returns>
        public bool TryGetFieldValue(string name, out Variant value)
        {
            // The out value is Variant.Null on every failure path, so callers can use it without
            // checking the result first.
            value = Variant.Null;

            if (TypeDefinition != null)
            {
                // A name's position in Fields is taken as its slot index in m_values.
                for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                {
                    if (TypeDefinition.Fields[ii] == name)
                    {
                        // A known name without a matching slot counts as not found rather than
                        // raising an exception, and the search stops at the first match.
                        if (m_values == null || m_values.Length <= ii)
                        {
                            break;
                        }

                        value = m_values[ii];
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the switch value for a union.
        /// </summary>
        public uint SwitchValue
        {
            get 
            { 
                // A missing definition or a non-union raises NotSupportedException instead of
                // returning a value.
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.Union)
                {
                    throw new NotSupportedException("Only Unions have switch fields.");
                }

                // An empty value array reads as switch 0.
                if (m_values.Length > 0)
                {
                    return m_values[0].ToUInt32();
                }

                return 0;
            }
            set
            { 
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.Union)
                {
                    throw new NotSupportedException("Only Unions have switch fields.");
                }

                // This writes the switch without touching member slots, so it can select a member
                // whose slot is still null. The member is then skipped by Encode only if
                // SwitchTable has no entry for the new value.
                m_values[0] = value;
            }
        }

        /// <summary>
        /// Gets or sets the encoding mask.
        /// </summary>
        public uint EncodingMask
        {
            get 
            {
                // The mask can only be read or written on optional-field structures.
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.OptionalField)
                {
                    throw new NotSupportedException("Only Structires with Optional Fields have encoding masks.");
                }

                // An empty value array reads as mask 0.
                if (m_values.Length > 0)
                {
                    return m_values[0].ToUInt32();
                }

                return 0;
            }
            set
            { 
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.OptionalField)
                {
                    throw new NotSupportedException("Only Structires with Optional Fields have encoding masks.");
                }

                // Setting the mask does not change field values. A bit set for a field with a null
                // value makes Encode write that field, and a null simple scalar is then written as
                // its type's default.
                m_values[0] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the specified field.
        /// </summary>
        /// <param name="name">The field name.</param>
        /// <returns>The value.</returns>
        public Variant this[string name]
        {
            get 
            {
                // Looks up the slot by the field's position in Fields, the same way
                // TryGetFieldValue does.
                if (TypeDefinition != null)
                {
                    for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                    {
                        if (TypeDefinition.Fields[ii] == name)
                        {
                            if (m_values == null || m_values.Length <= ii)
                            {
                                break;
                            }

                            return m_values[ii];
                        }
                    }
                }

                // An unknown name, a missing definition or a missing slot all throw
                // KeyNotFoundException, unlike TryGetFieldValue, which returns false.
                throw new KeyNotFoundException();
            }

            set
            {
                if (TypeDefinition != null)
                {
                    for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                    {
                        if (TypeDefinition.Fields[ii] == name)
                        {
                            // Naming field 0 of a union or optional-field structure sets the
                            // switch or mask directly, converted to UInt32, and skips the type
                            // check.
                            if (ii == 0)
                            {
                                if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                                {
                                    // must update the encoding mask when fields of optional type fields are set.
                                    m_values[0] = value.ToUInt32();
                                    return;
                                }
                                else if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                                {
                                    // must update the switch value when fields of union type fields are set.
                                    m_values[0] = value.ToUInt32();
                                    return;
                                }
                            }

                            // Other fields must pass CheckDataType. A wrong built-in type, or a
                            // scalar given for an array field or the reverse, raises
                            // InvalidCastException and leaves the slot unchanged.
                            if (!CheckDataType(m_typeDefinition[ii].TypeDescription, m_typeDefinition[ii].ValueRank, ref value))
                            {
                                throw new InvalidCastException("The value is not the correct type for the field.");
                            }

                            // When the slot array is shorter than the name's index, the value is
                            // not stored and the setter returns without an error.
                            if (m_values != null && m_values.Length > ii)
                            {
                                m_values[ii] = value;

                                // Storing a value also updates slot 0 so the encoded form matches
                                // what was set.
                                if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                                {
                                    GenericOptionalFieldListDataType dataType = TypeDefinition as GenericOptionalFieldListDataType;

                                    // Only fields the definition marks optional change the mask,
                                    // and mandatory fields are always written.
                                    if (dataType.IsFieldOptional(name))
                                    {
                                        // must update the encoding mask when fields of optional type fields are set.
                                        uint encodingMask = m_values[0].ToUInt32();
                                        // The bit position comes from EncodingMaskIndex. For
                                        // example, with index 2 and mask 1, the bit mask becomes 4
                                        // and the new mask 5. Bits are only set here, never
                                        // cleared, so clearing one goes through EncodingMask.
                                        uint bitMask = 1;
                                        bitMask <<= dataType.EncodingMaskIndex[name];
                                        encodingMask |= bitMask;
                                        m_values[0] = encodingMask;
                                    }
                                }
                                else if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                                {
                                    // Setting a union member also selects it by storing that
                                    // member's switch value in slot 0.
                                    GenericUnionDataType union = TypeDefinition as GenericUnionDataType;

                                    uint switchValue;
                                    // The result of TryGetSwitchValue is ignored, so whatever it
                                    // leaves in switchValue becomes the new switch.
                                    union.TryGetSwitchValue(name, out switchValue);
                                    m_values[0] = new Variant(switchValue);
                                }
                            }

                            return;
                        }
                    }
                }

                // Reached only when no field has the given name or there is no definition.
                throw new KeyNotFoundException();
            }
        }

        /// <summary>
        /// Gets or sets the value of the specified field.
        /// </summary>
        /// <param name="ii">The index of the field value.</param>
        /// <returns>The value.</returns>
        public Variant this[int ii]
        {
            get 
            {
                // Only the upper bound is checked against the value array. There is no name
                // lookup, so the index is the slot position.
                if (m_values != null && m_values.Length > ii)
                {
                    return m_values[ii];
                }

                throw new KeyNotFoundException();
            }

            set
            {
                // Setting needs a slot and a definition field at this index, otherwise the setter
                // throws KeyNotFoundException.
                if (m_values != null && m_values.Length > ii && m_typeDefinition != null && m_typeDefinition.Count > ii)
                {
                    // Index 0 of a union or optional-field structure writes the switch or mask
                    // straight into slot 0 and returns without a type check.
                    if (ii == 0)
                    {
                        if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                        {
                            // must update the encoding mask when fields of optional type fields are set.
                            m_values[0] = value.ToInt64();
                            return;
                        }
                        else if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                        {
                            // must update the encoding mask when fields of union type fields are set.
                            m_values[0] = value.ToUInt32();
                            return;
                        }
                    }

                    // This is the same type check as the name indexer, using the definition field
                    // at this position.
                    if (!CheckDataType(m_typeDefinition[ii].TypeDescription, m_typeDefinition[ii].ValueRank, ref value))
                    {
                        throw new InvalidCastException("The value is not the correct type for the field.");
                    }

                    // The value is stored before the mask or switch is updated, so slot 0 changes
                    // only after the check has passed.
                    m_values[ii] = value;

                    if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                    {
                        GenericOptionalFieldListDataType dataType = TypeDefinition as GenericOptionalFieldListDataType;

                        // The field's name is looked up in EncodingMaskIndex to find its bit,
                        // which is OR-ed into the mask in the same way as in the name indexer.
                        if (dataType.IsFieldOptional(dataType[ii].Name))
                        {
                            // must update the encoding mask when fields of optional type fields are set.
                            uint encodingMask = m_values[0].ToUInt32();
                            uint bitMask = 1;
                            bitMask <<= dataType.EncodingMaskIndex[dataType[ii].Name];
                            encodingMask |= bitMask;
                            m_values[0] = encodingMask;
                        }
                    }
                    else if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                    {
                        // Setting a member by position selects it, the same as setting it by name.
                        GenericUnionDataType union = TypeDefinition as GenericUnionDataType;
                        GenericStructureDataTypeField field = TypeDefinition[ii];

                        uint switchValue;
                        union.TryGetSwitchValue(field.Name, out switchValue);
                        m_values[0] = new Variant(switchValue);
                    }

                    return;
                }

                // Reached when the index has no slot, no definition field, or no definition at
                // all.
                throw new KeyNotFoundException();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks if the value is the correct type for the field.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="valueRank">The value rank.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private bool CheckDataType(GenericDataType type, int valueRank, ref Variant value)
        {
            // The accepted Variant depends on the field's type class. Any class that is not
            // handled below is rejected.
            if (type.TypeClass == GenericDataTypeClass.Simple)
            {
                GenericSimpleDataType simpleType = (GenericSimpleDataType)type;

                // A field declared as Variant accepts any value and any rank.
                if (simpleType.BuiltInType == BuiltInType.Variant)
                {
                    return true;
                }

                // A scalar ByteString is accepted for a one-dimensional Byte field. EncodeField
                // also allows this, and the byte[] inside can be written as a byte array.
                if (value.DataType == BuiltInType.ByteString && value.ValueRank == ValueRanks.Scalar && simpleType.BuiltInType == BuiltInType.Byte && valueRank == ValueRanks.OneDimension)
                {
                    return true;
                }

                // Otherwise the built-in type must match exactly, and no widening or conversion is
                // attempted.
                if (value.DataType != simpleType.BuiltInType)
                {
                    return false;
                }

                // A value rank of 0 or more requires an array, and a negative rank requires a
                // scalar. For example, rank -1 with an Int32[] is rejected.
                if (value.IsArray && valueRank < 0 ||
                    !value.IsArray && valueRank >= 0)
                {
                    return false;
                }
                
                return true;
            }

            // Enumerated fields carry their values as Int32, either scalar or array to match the
            // rank.
            if (type.TypeClass == GenericDataTypeClass.Enumerated)
            {
                if (value.DataType != BuiltInType.Int32)
                {
                    return false;
                }

                if (value.IsArray && valueRank < 0 ||
                    !value.IsArray && valueRank >= 0)
                {
                    return false;
                }
                
                return true;
            }

            // Nested structures, unions and optional-field structures must arrive as
            // ExtensionObject Variants. What the body holds is checked only when encoding.
            if (type.TypeClass == GenericDataTypeClass.Structured || type.TypeClass == GenericDataTypeClass.Union || type.TypeClass == GenericDataTypeClass.OptionalField)
            {
                if (value.DataType != BuiltInType.ExtensionObject)
                {
                    return false;
                }

                if (value.IsArray && valueRank < 0 ||
                    !value.IsArray && valueRank >= 0)
                {
                    return false;
                }
               
                return true;
            }

            // Type classes not listed above accept no value.
            return false;
        }

        /// <summary>
        /// Checks if the value supplied is a byte array for a bytestring.
        /// </summary>
        /// <param name="field">The field definition.</param>
        /// <param name="value">The value to set.</param>
        /// <returns>True if the value is a bytestring; false otherwise.</returns>
        private bool IsByteArrayAsByteString(GenericStructureDataTypeField field, ref Variant value)
        {
            // Only simple field types can take this form, so any other field type description
            // gives false.
            GenericSimpleDataType field_type = field.TypeDescription as GenericSimpleDataType;

            if (field_type != null)
            {
                // All four conditions are needed: a Byte element type, a one-dimensional field,
                // and a scalar ByteString value.
                if (field_type.BuiltInType == BuiltInType.Byte &&
                    field.ValueRank == ValueRanks.OneDimension &&
                    value.ValueRank == ValueRanks.Scalar &&
                    value.DataType == BuiltInType.ByteString)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Encodes the specified field.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        private void EncodeField(IEncoder encoder, GenericStructureDataTypeField field, ref Variant value)
        {
            // Rank checks come first. A null value passes both of them and is handled by type
            // below.
            if (field.ValueRank < 0 && !value.IsNull && value.IsArray)
            {
                throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} is not a scalar.", field.Name);
            }

            // The one scalar allowed for an array field is a ByteString given for a
            // one-dimensional Byte field.
            if (field.ValueRank >= 0 && !value.IsNull && !value.IsArray && !IsByteArrayAsByteString(field, ref value))
            {
                throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} is not an array.", field.Name);
            }

            // The write call is chosen by the field's declared type class, not by the type the
            // Variant holds.
            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                {
                    GenericSimpleDataType fieldType = (GenericSimpleDataType)field.TypeDescription;

                    // A non-null value must match the declared built-in type, unless the field is
                    // Variant or the value is the ByteString form for byte arrays.
                    if (!value.IsNull && value.DataType != fieldType.BuiltInType && fieldType.BuiltInType != BuiltInType.Variant && !IsByteArrayAsByteString(field, ref value))
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an simple type.", field.Name);
                    }

                    // A negative value rank means a scalar, so a single Write call is made.
                    // Otherwise the matching array writer is used.
                    if (field.ValueRank < 0)
                    {
                        // A null scalar is replaced by the type's default, and because value is
                        // passed by reference the default is also stored back in the object's
                        // slot.
                        if (value.IsNull)
                        {
                            value = TypeUtils.GetDefaultValue(fieldType.BuiltInType);
                        }

                        // Each case unboxes value.Value to the CLR type paired with its
                        // BuiltInType. A built-in type that is not listed writes nothing for this
                        // field.
                        switch (fieldType.BuiltInType)
                        {
                            case BuiltInType.Boolean: { encoder.WriteBoolean(field.Name, (bool)value.Value); break; }
                            case BuiltInType.SByte: { encoder.WriteSByte(field.Name, (sbyte)value.Value); break; }
                            case BuiltInType.Byte: { encoder.WriteByte(field.Name, (byte)value.Value); break; }
                            case BuiltInType.Int16: { encoder.WriteInt16(field.Name, (Int16)value.Value); break; }
                            case BuiltInType.UInt16: { encoder.WriteUInt16(field.Name, (UInt16)value.Value); break; }
                            case BuiltInType.Int32: { encoder.WriteInt32(field.Name, (Int32)value.Value); break; }
                            case BuiltInType.UInt32: { encoder.WriteUInt32(field.Name, (UInt32)value.Value); break; }
                            case BuiltInType.Int64: { encoder.WriteInt64(field.Name, (Int64)value.Value); break; }
                            case BuiltInType.UInt64: { encoder.WriteUInt64(field.Name, (UInt64)value.Value); break; }
                            case BuiltInType.Float: { encoder.WriteFloat(field.Name, (float)value.Value); break; }
                            case BuiltInType.Double: { encoder.WriteDouble(field.Name, (double)value.Value); break; }
                            case BuiltInType.String: { encoder.WriteString(field.Name, (string)value.Value); break; }
                            case BuiltInType.ByteString: { encoder.WriteByteString(field.Name, (byte[])value.Value); break; }
                            case BuiltInType.DateTime: { encoder.WriteDateTime(field.Name, (DateTime)value.Value); break; }
                            case BuiltInType.Guid: { encoder.WriteGuid(field.Name, (Uuid)value.Value); break; }
                            case BuiltInType.NodeId: { encoder.WriteNodeId(field.Name, (NodeId)value.Value); break; }
                            case BuiltInType.ExpandedNodeId: { encoder.WriteExpandedNodeId(field.Name, (ExpandedNodeId)value.Value); break; }
                            case BuiltInType.QualifiedName: { encoder.WriteQualifiedName(field.Name, (QualifiedName)value.Value); break; }
                            case BuiltInType.LocalizedText: { encoder.WriteLocalizedText(field.Name, (LocalizedText)value.Value); break; }
                            case BuiltInType.StatusCode: { encoder.WriteStatusCode(field.Name, (StatusCode)value.Value); break; }
                            case BuiltInType.ExtensionObject: { encoder.WriteExtensionObject(field.Name, (ExtensionObject)value.Value); break; }
                            case BuiltInType.XmlElement: { encoder.WriteXmlElement(field.Name, (XmlElement)value.Value); break; }
                            case BuiltInType.Variant: { encoder.WriteVariant(field.Name, value); break; }
                        }
                    }
                    else
                    {
                        // Null array values are not replaced here, so the casts pass a null list
                        // to the array writers.
                        switch (fieldType.BuiltInType)
                        {
                            case BuiltInType.Boolean: { encoder.WriteBooleanArray(field.Name, (IList<bool>)value.Value); break; }
                            case BuiltInType.SByte: { encoder.WriteSByteArray(field.Name, (IList<sbyte>)value.Value); break; }
                            // The ByteString form reaches this case as a byte[], which the cast
                            // accepts as an IList<byte>.
                            case BuiltInType.Byte: { encoder.WriteByteArray(field.Name, (IList<byte>)value.Value); break; }
                            case BuiltInType.Int16: { encoder.WriteInt16Array(field.Name, (IList<Int16>)value.Value); break; }
                            case BuiltInType.UInt16: { encoder.WriteUInt16Array(field.Name, (IList<UInt16>)value.Value); break; }
                            case BuiltInType.Int32: { encoder.WriteInt32Array(field.Name, (IList<Int32>)value.Value); break; }
                            case BuiltInType.UInt32: { encoder.WriteUInt32Array(field.Name, (IList<UInt32>)value.Value); break; }
                            case BuiltInType.Int64: { encoder.WriteInt64Array(field.Name, (IList<Int64>)value.Value); break; }
                            case BuiltInType.UInt64: { encoder.WriteUInt64Array(field.Name, (IList<UInt64>)value.Value); break; }
                            case BuiltInType.Float: { encoder.WriteFloatArray(field.Name, (IList<float>)value.Value); break; }
                            case BuiltInType.Double: { encoder.WriteDoubleArray(field.Name, (IList<double>)value.Value); break; }
                            case BuiltInType.String: { encoder.WriteStringArray(field.Name, (IList<string>)value.Value); break; }
                            case BuiltInType.ByteString: { encoder.WriteByteStringArray(field.Name, (IList<byte[]>)value.Value); break; }
                            case BuiltInType.DateTime: { encoder.WriteDateTimeArray(field.Name, (IList<DateTime>)value.Value); break; }
                            case BuiltInType.Guid: { encoder.WriteGuidArray(field.Name, (IList<Uuid>)value.Value); break; }
                            case BuiltInType.NodeId: { encoder.WriteNodeIdArray(field.Name, (IList<NodeId>)value.Value); break; }
                            case BuiltInType.ExpandedNodeId: { encoder.WriteExpandedNodeIdArray(field.Name, (IList<ExpandedNodeId>)value.Value); break; }
                            case BuiltInType.QualifiedName: { encoder.WriteQualifiedNameArray(field.Name, (IList<QualifiedName>)value.Value); break; }
                            case BuiltInType.LocalizedText: { encoder.WriteLocalizedTextArray(field.Name, (IList<LocalizedText>)value.Value); break; }
                            case BuiltInType.StatusCode: { encoder.WriteStatusCodeArray(field.Name, (IList<StatusCode>)value.Value); break; }
                            case BuiltInType.ExtensionObject: { encoder.WriteExtensionObjectArray(field.Name, (IList<ExtensionObject>)value.Value); break; }
                            case BuiltInType.XmlElement: { encoder.WriteXmlElementArray(field.Name, (IList<XmlElement>)value.Value); break; }
                            case BuiltInType.Variant: { encoder.WriteVariantArray(field.Name, (IList<Variant>)value.Value); break; }
                        }
                    }

                    break;
                }
                
                case GenericDataTypeClass.Enumerated:
                {
                    // For a null enumeration, value.ArrayLength decides between a scalar 0 and a
                    // null Int32 array, rather than the field's value rank.
                    if (value.IsNull)
                    {
                        if (value.ArrayLength < 0)
                        {
                            encoder.WriteInt32(field.Name, 0);
                        }
                        else
                        {
                            encoder.WriteInt32Array(field.Name, null);
                        }

                        break;
                    }

                    // A non-null enumeration must already be Int32. Symbols and other integer
                    // types are not converted.
                    if (value.DataType != BuiltInType.Int32)
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name);
                    }

                    // ArrayLength below zero is treated as a scalar. Otherwise the value is cast
                    // to an int list for the array writer.
                    if (value.ArrayLength < 0)
                    {
                        encoder.WriteInt32(field.Name, (int)value.Value);
                    }
                    else
                    {
                        encoder.WriteInt32Array(field.Name, (IList<int>)value.Value);
                    }

                    break;
                }
                    
                case GenericDataTypeClass.Structured:
                case GenericDataTypeClass.Union:
                case GenericDataTypeClass.OptionalField:
                {
                    // The nested definition is passed to the encoder so it can write the body with
                    // the right layout.
                    GenericStructureDataType fieldType = (GenericStructureDataType)field.TypeDescription;

                    // A null nested value is still written, as a null structure or a null array,
                    // so the field keeps its place in the stream.
                    if (value.IsNull)
                    {
                        if (field.ValueRank < 0)
                        {
                            encoder.WriteGenericEncodeable(field.Name, null, fieldType);
                        }
                        else
                        {
                            encoder.WriteGenericEncodeableArray(field.Name, null, fieldType);
                        }

                        break;
                    }

                    // Nested values must be ExtensionObjects. Any other Variant type is an
                    // encoding error.
                    if (value.DataType != BuiltInType.ExtensionObject)
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                    }

                    // A scalar nested value must be an ExtensionObject whose body is a
                    // GenericEncodeableObject, not one already encoded to binary or XML.
                    if (value.ArrayLength < 0)
                    {
                        ExtensionObject extension = (ExtensionObject)value.Value;

                        // This rejects an ExtensionObject that holds encoded bytes, an XML body,
                        // or another IEncodeable type.
                        if (extension.Encoding != ExtensionObjectEncoding.EncodeableObject || !(extension.Body is GenericEncodeableObject))
                        {
                            throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                        }

                        encoder.WriteGenericEncodeable(field.Name, (GenericEncodeableObject)extension.Body, fieldType);
                    }
                    else
                    {
                        // An array must be readable as GenericEncodeableObject[]. GetValue returns
                        // the supplied null default when it is not, and that null is raised as an
                        // encoding error.
                        IList<GenericEncodeableObject> values = value.GetValue<GenericEncodeableObject[]>(null);

                        if (values == null)
                        {
                            throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                        }

                        encoder.WriteGenericEncodeableArray(field.Name, values, fieldType);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Decodes the specified field.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        private void DecodeField(IDecoder decoder, GenericStructureDataTypeField field, ref Variant value)
        {
            // The read call is chosen by the declared type class. An unlisted class or built-in
            // type leaves value as it was, which after Decode's allocation is a default Variant.
            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                {
                    GenericSimpleDataType fieldType = (GenericSimpleDataType)field.TypeDescription;

                    // A negative value rank reads one scalar. Otherwise an array is read and
                    // wrapped by the Variant constructor for IEnumerable of its element type.
                    if (field.ValueRank < 0)
                    {
                        switch (fieldType.BuiltInType)
                        {
                            case BuiltInType.Boolean: { value = decoder.ReadBoolean(field.Name); break; }
                            case BuiltInType.SByte: { value = decoder.ReadSByte(field.Name); break; }
                            case BuiltInType.Byte: { value = decoder.ReadByte(field.Name); break; }
                            case BuiltInType.Int16: { value = decoder.ReadInt16(field.Name); break; }
                            case BuiltInType.UInt16: { value = decoder.ReadUInt16(field.Name); break; }
                            case BuiltInType.Int32: { value = decoder.ReadInt32(field.Name); break; }
                            case BuiltInType.UInt32: { value = decoder.ReadUInt32(field.Name); break; }
                            case BuiltInType.Int64: { value = decoder.ReadInt64(field.Name); break; }
                            case BuiltInType.UInt64: { value = decoder.ReadUInt64(field.Name); break; }
                            case BuiltInType.Float: { value = decoder.ReadFloat(field.Name); break; }
                            case BuiltInType.Double: { value = decoder.ReadDouble(field.Name); break; }
                            case BuiltInType.String: { value = decoder.ReadString(field.Name); break; }
                            case BuiltInType.ByteString: { value = decoder.ReadByteString(field.Name); break; }
                            case BuiltInType.DateTime: { value = decoder.ReadDateTime(field.Name); break; }
                            case BuiltInType.Guid: { value = decoder.ReadGuid(field.Name); break; }
                            case BuiltInType.NodeId: { value = decoder.ReadNodeId(field.Name); break; }
                            case BuiltInType.ExpandedNodeId: { value = decoder.ReadExpandedNodeId(field.Name); break; }
                            case BuiltInType.QualifiedName: { value = decoder.ReadQualifiedName(field.Name); break; }
                            case BuiltInType.LocalizedText: { value = decoder.ReadLocalizedText(field.Name); break; }
                            case BuiltInType.StatusCode: { value = decoder.ReadStatusCode(field.Name); break; }
                            case BuiltInType.ExtensionObject: { value = decoder.ReadExtensionObject(field.Name); break; }
                            case BuiltInType.XmlElement: { value = decoder.ReadXmlElement(field.Name); break; }
                            case BuiltInType.Variant: { value = decoder.ReadVariant(field.Name); break; }
                        }
                    }
                    else
                    {
                        // Each reader's result is cast to IEnumerable<T> so the Variant
                        // constructor that takes a sequence is chosen.
                        switch (fieldType.BuiltInType)
                        {
                            case BuiltInType.Boolean: { value = new Variant((IEnumerable<bool>)decoder.ReadBooleanArray(field.Name)); break; }
                            case BuiltInType.SByte: { value = new Variant((IEnumerable<sbyte>)decoder.ReadSByteArray(field.Name)); break; }
                            case BuiltInType.Byte: { value = new Variant((IEnumerable<byte>)decoder.ReadByteArray(field.Name)); break; }
                            case BuiltInType.Int16: { value = new Variant((IEnumerable<Int16>)decoder.ReadInt16Array(field.Name)); break; }
                            case BuiltInType.UInt16: { value = new Variant((IEnumerable<UInt16>)decoder.ReadUInt16Array(field.Name)); break; }
                            case BuiltInType.Int32: { value = new Variant((IEnumerable<Int32>)decoder.ReadInt32Array(field.Name)); break; }
                            case BuiltInType.UInt32: { value = new Variant((IEnumerable<UInt32>)decoder.ReadUInt32Array(field.Name)); break; }
                            case BuiltInType.Int64: { value = new Variant((IEnumerable<Int64>)decoder.ReadInt64Array(field.Name)); break; }
                            case BuiltInType.UInt64: { value = new Variant((IEnumerable<UInt64>)decoder.ReadUInt64Array(field.Name)); break; }
                            case BuiltInType.Float: { value = new Variant((IEnumerable<float>)decoder.ReadFloatArray(field.Name)); break; }
                            case BuiltInType.Double: { value = new Variant((IEnumerable<double>)decoder.ReadDoubleArray(field.Name)); break; }
                            case BuiltInType.String: { value = new Variant((IEnumerable<string>)decoder.ReadStringArray(field.Name)); break; }
                            case BuiltInType.ByteString: { value = new Variant((IEnumerable<byte[]>)decoder.ReadByteStringArray(field.Name)); break; }
                            case BuiltInType.DateTime: { value = new Variant((IEnumerable<DateTime>)decoder.ReadDateTimeArray(field.Name)); break; }
                            case BuiltInType.Guid: { value = new Variant((IEnumerable<Uuid>)decoder.ReadGuidArray(field.Name)); break; }
                            case BuiltInType.NodeId: { value = new Variant((IEnumerable<NodeId>)decoder.ReadNodeIdArray(field.Name)); break; }
                            case BuiltInType.ExpandedNodeId: { value = new Variant((IEnumerable<ExpandedNodeId>)decoder.ReadExpandedNodeIdArray(field.Name)); break; }
                            case BuiltInType.QualifiedName: { value = new Variant((IEnumerable<QualifiedName>)decoder.ReadQualifiedNameArray(field.Name)); break; }
                            case BuiltInType.LocalizedText: { value = new Variant((IEnumerable<LocalizedText>)decoder.ReadLocalizedTextArray(field.Name)); break; }
                            case BuiltInType.StatusCode: { value = new Variant((IEnumerable<StatusCode>)decoder.ReadStatusCodeArray(field.Name)); break; }
                            case BuiltInType.ExtensionObject: { value = new Variant((IEnumerable<ExtensionObject>)decoder.ReadExtensionObjectArray(field.Name)); break; }
                            case BuiltInType.XmlElement: { value = new Variant((IEnumerable<XmlElement>)decoder.ReadXmlElementArray(field.Name)); break; }
                            case BuiltInType.Variant: { value = new Variant((IEnumerable<Variant>)decoder.ReadVariantArray(field.Name)); break; }
                        }
                    }

                    break;
                }
                
                // Enumerations are read as bare Int32 values, and no check is made against the
                // enumeration's defined values.
                case GenericDataTypeClass.Enumerated:
                {
                    if (field.ValueRank < 0)
                    {
                        value = decoder.ReadInt32(field.Name);
                    }
                    else
                    {
                        value = new Variant((IEnumerable<int>)decoder.ReadInt32Array(field.Name));
                    }

                    break;
                }
                    
                case GenericDataTypeClass.Structured:
                case GenericDataTypeClass.Union:
                case GenericDataTypeClass.OptionalField:
                {
                    // Nested structures are read with their own definition, so the nested object
                    // gets that layout and the same Decode logic runs inside it.
                    if (field.ValueRank < 0)
                    {
                        value = new Variant(decoder.ReadGenericEncodeable(field.Name, (GenericStructureDataType)field.TypeDescription));
                    }
                    else
                    {
                        // The decoder returns an untyped Array. It is cast to IEncodeable[] so the
                        // elements can be wrapped as IEncodeable values.
                        Array values = decoder.ReadGenericEncodeableArray(field.Name, (GenericStructureDataType)field.TypeDescription);
                        value = new Variant((IEnumerable<IEncodeable>)(IEncodeable[])values);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Adds the field definition to the internal data structures.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="index">The field index within the type definition.</param>
        private void AddFieldDefaultValue(GenericStructureDataTypeField field, int index)
        {
            // Only scalars get defaults. Array fields, and any class not listed below, leave their
            // slot null.
            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                {
                    GenericSimpleDataType fieldType = (GenericSimpleDataType)field.TypeDescription;

                    // TypeUtils.GetDefaultValue supplies the default for the field's built-in
                    // type.
                    if (field.ValueRank < 0)
                    {
                        m_values[index] = TypeUtils.GetDefaultValue(fieldType.BuiltInType);
                    }

                    break;
                }
                
                case GenericDataTypeClass.Enumerated:
                {
                    if (field.ValueRank < 0)
                    {
                        // An enumeration starts at integer 0, matching the value EncodeField
                        // writes for a null scalar enumeration.
                        m_values[index] = new Variant(0);
                    }

                    break;
                }

                // Only plain structured fields get a nested default object. Nested unions and
                // optional-field structures stay null.
                case GenericDataTypeClass.Structured:
                {
                    GenericStructureDataType fieldType = (GenericStructureDataType)field.TypeDescription;

                    // The nested object is built from the field's definition, which calls SetType
                    // and fills its own defaults in turn, down the whole chain of nested plain
                    // structures.
                    if (field.ValueRank < 0)
                    {
                        GenericEncodeableObject value = new GenericEncodeableObject(fieldType);
                        m_values[index] = new Variant((IEncodeable)value);
                    }

                    break;
                }
            }
        }
        #endregion

        #region IFormattable Methods
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The string uses no format and no provider. The two-argument overload ignores both in
            // any case.
            return ToString(null, null);
        }

        /// <summary>
        /// Formats the value using the specified format.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>A formatted string value.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // An object built without a definition shows as "(unknown)" rather than an empty pair
            // of braces.
            if (m_typeDefinition == null)
            {
                return "(unknown)";
            }

            // The result has the form {Name=value|Name=value}. For example, an enumeration field
            // Mode holding a known symbol and an Int32 Count of 3 give {Mode=Auto|Count=3}.
            StringBuilder buffer = new StringBuilder();
            buffer.Append("{");

            // Every definition field is listed, including the switch or mask slot and union
            // members that are not selected.
            for (int ii = 0; ii < m_typeDefinition.Count; ii++)
            {
                if (ii > 0)
                {
                    buffer.Append("|");
                }

                buffer.Append(m_typeDefinition[ii].Name);
                buffer.Append("=");

                // A field without a slot shows as "Name=" with nothing after it.
                if (m_values != null && m_values.Length > ii)
                {
                    // Int32 values of enumerated fields are shown by symbol when the enumeration
                    // defines one.
                    if (m_values[ii].DataType == BuiltInType.Int32 && m_typeDefinition[ii].TypeDescription.TypeClass == GenericDataTypeClass.Enumerated)
                    {
                        GenericEnumeratedDataType enumeratedDescription = (GenericEnumeratedDataType)m_typeDefinition[ii].TypeDescription;

                        // Enumeration arrays are written as a nested {a|b} list with one symbol or
                        // number per element, in the same style as the outer braces.
                        if (m_typeDefinition[ii].ValueRank >= 0 && m_values[ii].IsArray)
                        {
                            int[] values = (int[])m_values[ii].Value;

                            buffer.Append("{");

                            for (int jj = 0; jj < values.Length; jj++)
                            {
                                if (jj > 0)
                                {
                                    buffer.Append("|");
                                }

                                string symbol = null;

                                // A number with no defined symbol is written as the plain integer.
                                if (enumeratedDescription.TryGetValue(values[jj], out symbol))
                                {
                                    buffer.Append(symbol);
                                }
                                else
                                {
                                    buffer.Append(values[jj]);
                                }
                            }

                            buffer.Append("}");
                        }
                        else
                        {
                            string symbol = null;

                            if (enumeratedDescription.TryGetValue((int)m_values[ii].Value, out symbol))
                            {
                                buffer.Append(symbol);
                            }
                            else
                            {
                                // For a scalar without a symbol, the Variant itself is appended,
                                // using its own string form.
                                buffer.Append(m_values[ii]);
                            }
                        }
                    }
                    else
                    { 
                        // Every other value is appended through the Variant's own string form.
                        buffer.Append(m_values[ii]);
                    }
                }
            }

            // The closing brace matches the one opened at the start, even when there are no
            // fields.
            buffer.Append("}");
            return buffer.ToString();
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The definition that sets the slot count, the field order and the meaning of slot 0. It
        /// is changed only through SetType.
        /// </summary>
        private GenericStructureDataType m_typeDefinition;
        /// <summary>
        /// There is one slot per definition field, at the same index. For unions and optional-field
        /// structures, slot 0 holds the switch value or encoding mask as a Variant.
        /// </summary>
        private Variant[] m_values;
        #endregion
    }
}
