using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Defines attributes associated with an element operand.
    /// </summary>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    public class ElementOperand : FilterOperand , IFormattable
    {  
        #region Private Fields
        private uint m_index;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public ElementOperand() 
        {
            // The parameterless constructor and the deserialization hook share one Initialize so
            // both paths start from the same defaults.
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so without this hook a
            // deserialized instance would skip Initialize and keep whatever state the runtime
            // gives it.
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
            // Zero is the default index whenever the stream carries no Index member, since the
            // DataMember is not required.
            m_index = (uint)0;
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// Index
        /// </summary>
        [DataMember(Name="Index", IsRequired=false, Order=1)]
        public uint Index
        {
            get { return m_index;  }
            set { m_index = value; }
        }
        #endregion
        
        #region Overridden Methods
        /// <summary>
        /// Gets the id of the encoding used when an instance of this type is embedded in a message.
        /// </summary>
        /// <value>The type id.</value>
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ElementOperand; }
        }

        /// <summary>
        /// Gets the id used to identify the default binary encoding for this type.
        /// </summary>
        /// <value>The binary encoding id.</value>
        public override ExpandedNodeId BinaryEncodingId 
        {
            get { return ObjectIds.ElementOperand_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Gets the id used to identify the default XML encoding for this type.
        /// </summary>
        /// <value>The xml encoding id.</value>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ElementOperand_Encoding_DefaultXml; }
        }

        
        /// <summary>
        /// Encodes the object in an Xml stream.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public override void Encode(IEncoder encoder)
        {
            // The base fields are written first and Decode reads them first too; the two orders
            // must match or every field after the base part is misread.
            base.Encode(encoder);
            
            // The namespace is pushed only around this type's own field so the base class keeps
            // its own namespace scope; each push must be paired with a pop.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteUInt32("Index", Index);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object from an Xml stream.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public override void Decode(IDecoder decoder)
        {
            // Must read in exactly the order Encode wrote: base fields, then Index.
            base.Decode(decoder);
            
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            Index = decoder.ReadUInt32("Index");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="encodeable">The object to compare to this instance.</param>
        public override bool IsEqual(IEncodeable encodeable)
        {
            // The same reference is equal without comparing fields, which also covers comparing an
            // instance with itself.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ElementOperand value = encodeable as ElementOperand;
            
            // Null, or any object that is not an ElementOperand, is never equal.
            if (value == null)
            {
                return false;
            }

            // Base fields are compared before Index, so two operands with equal indexes but
            // different base state are not equal.
            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_index, value.m_index)) return false;
            return true;
        }

       /// <summary>
       /// Makes a deep copy of the object.
       /// </summary>
       public override object Clone()
       {
            // base.Clone creates the copy, so the runtime type and the base fields are carried
            // over before Index is set.
            ElementOperand clone = (ElementOperand)base.Clone();
            
            clone.m_index = (uint)TypeUtils.Clone(this.m_index);
            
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
            StringBuilder buffer = new StringBuilder();

            // Only a null or empty format is accepted; any other format string throws instead of
            // being ignored.
            if (!string.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            // The index is shown in brackets with the invariant culture, so 3 always prints as
            // "[3]" whatever the formatProvider passed in.
            buffer.AppendFormat(CultureInfo.InvariantCulture, "[{0}]", Index);

            return buffer.ToString();
        }
        #endregion
    }

    #region ElementOperandCollection Class
    /// <summary>
    /// A collection of ElementOperand objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfElementOperand", Namespace=Namespaces.OpcUaXsd, ItemName="ElementOperand")]
    public class ElementOperandCollection : List<ElementOperand>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ElementOperandCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ElementOperandCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ElementOperandCollection(IEnumerable<ElementOperand> collection) : base (collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">An array to convert.</param>
        /// <returns>A collection of the specified values.</returns>
        public static implicit operator ElementOperandCollection(ElementOperand[] values)
        {
            // A null array becomes an empty collection rather than null, so callers of the
            // implicit conversion never get null back.
            if (values != null)
            {
                return new ElementOperandCollection(values);
            }
 
            return new ElementOperandCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">A collection to convert.</param>
        /// <returns>An array with all elements in the collection.</returns>
        public static explicit operator ElementOperand[](ElementOperandCollection values)
        {
            // Unlike the array-to-collection conversion, a null collection yields null here, so
            // the two conversions are not symmetric on null.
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
            // The capacity is preset to the source count because the loop adds exactly that many
            // items.
            ElementOperandCollection clone = new ElementOperandCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is cloned through TypeUtils.Clone, so the copy shares no
                // ElementOperand instances with the source.
                clone.Add((ElementOperand)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
