using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Specifies a constant value to use in an operator.
    /// </summary>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    public class LiteralOperand : FilterOperand , IFormattable
    {  
        #region Private Fields
        private Variant m_value;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public LiteralOperand() 
        {
            // Both construction and deserialization go through Initialize, so Value starts as
            // Variant.Null either way.
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            // Constructors are not run by DataContractSerializer; without this hook, Value would
            // not be reset to Variant.Null before the members are read.
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
            // Variant.Null is the value whenever the stream has no Value member, because the
            // member is optional.
            m_value = Variant.Null;
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// Value
        /// </summary>
        [DataMember(Name="Value", IsRequired=false, Order=1)]
        public Variant Value
        {
            get { return m_value;  }
            set { m_value = value; }
        }
        #endregion
        
        #region Overridden Methods
        /// <summary>
        /// Gets the id of the encoding used when an instance of this type is embedded in a message.
        /// </summary>
        /// <value>The type id.</value>
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.LiteralOperand; }
        }

        /// <summary>
        /// Gets the id used to identify the default binary encoding for this type.
        /// </summary>
        /// <value>The binary encoding id.</value>
        public override ExpandedNodeId BinaryEncodingId 
        {
            get { return ObjectIds.LiteralOperand_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Gets the id used to identify the default XML encoding for this type.
        /// </summary>
        /// <value>The xml encoding id.</value>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.LiteralOperand_Encoding_DefaultXml; }
        }

        
        /// <summary>
        /// Encodes the object in an Xml stream.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public override void Encode(IEncoder encoder)
        {
            // Base fields come first, matching the read order in Decode; changing one order
            // without the other corrupts decoding.
            base.Encode(encoder);
            
            // The push and pop must stay paired so this field is scoped to the type's namespace
            // without leaking into the caller's scope.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteVariant("Value", Value);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object from an Xml stream.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public override void Decode(IDecoder decoder)
        {
            // Read order mirrors Encode: base fields, then Value.
            base.Decode(decoder);
            
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            Value = decoder.ReadVariant("Value");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="encodeable">The object to compare to this instance.</param>
        public override bool IsEqual(IEncodeable encodeable)
        {
            // An identical reference is equal without any field comparison.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            LiteralOperand value = encodeable as LiteralOperand;
            
            // Null, or any object that is not a LiteralOperand, compares unequal.
            if (value == null)
            {
                return false;
            }

            // Base state must match as well as Value for the operands to be equal.
            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            // The Variants are compared with TypeUtils.IsEqual rather than with reference
            // equality.
            if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
            return true;
        }

       /// <summary>
       /// Makes a deep copy of the object.
       /// </summary>
       public override object Clone()
       {
            // base.Clone keeps the runtime type and copies the base fields; only Value is replaced
            // afterwards.
            LiteralOperand clone = (LiteralOperand)base.Clone();
            
            // The Variant is cloned through TypeUtils.Clone so that the copy does not keep the
            // same contained value as the source.
            clone.m_value = (Variant)TypeUtils.Clone(this.m_value);
            
            return clone;
        }

       /// <summary>
       /// Converts the value to a human readable string.
       /// </summary>
       public override string ToString()
       {
            return ToString(null, null);
       }
       
       /// <summary>
       /// Converts the value to a human readable string.
       /// </summary>
       /// <param name="format">The format.</param>
       /// <param name="formatProvider">A format provider. Can be null.</param>
       /// <returns>A human readable string.</returns>
       /// <exception cref="FormatException">If an unsupported format string is passed.</exception>
       public string ToString(string format, IFormatProvider formatProvider) 
       {
            // Any non-empty format throws FormatException; only null or empty is supported.
            if (!string.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            // The text is whatever the Variant's own ToString produces, and formatProvider is not
            // used.
            return m_value.ToString();
        }
        #endregion
    }

    #region LiteralOperandCollection Class
    /// <summary>
    /// A collection of LiteralOperand objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfLiteralOperand", Namespace=Namespaces.OpcUaXsd, ItemName="LiteralOperand")]
    public class LiteralOperandCollection : List<LiteralOperand>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public LiteralOperandCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public LiteralOperandCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public LiteralOperandCollection(IEnumerable<LiteralOperand> collection) : base (collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">An array to convert.</param>
        /// <returns>A collection of the specified values.</returns>
        public static implicit operator LiteralOperandCollection(LiteralOperand[] values)
        {
            // A null array converts to an empty collection, never to null.
            if (values != null)
            {
                return new LiteralOperandCollection(values);
            }
 
            return new LiteralOperandCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">A collection to convert.</param>
        /// <returns>An array with all elements in the collection.</returns>
        public static explicit operator LiteralOperand[](LiteralOperandCollection values)
        {
            // A null collection converts to a null array, the reverse of the null handling in the
            // implicit conversion.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The capacity matches the source count, since exactly Count items are added.
            LiteralOperandCollection clone = new LiteralOperandCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are deep-copied one by one, so editing the clone leaves the source
                // elements untouched.
                clone.Add((LiteralOperand)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
