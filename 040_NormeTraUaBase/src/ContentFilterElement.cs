using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// An element in a content filter.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ContentFilterElement : IEncodeable, ICloneable, IFormattable
    {
        #region Private Fields
        private FilterOperator m_filterOperator;
        private ExtensionObjectCollection m_filterOperands;
        #endregion

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ContentFilterElement()
        {
            Initialize();
        }

        /// <summary>
        /// The data contract serializer runs no constructor, so this hook restores the defaults
        /// before members are read; without it an absent FilterOperands would leave the field null.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Equals is the default operator, both for a new element and for one deserialized
            // without a FilterOperator member.
            m_filterOperator = FilterOperator.Equals;
            m_filterOperands = new ExtensionObjectCollection();
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// The operator for the FilterOperands.
        /// </summary>
        [DataMember(Name = "FilterOperator", IsRequired = false, Order = 1)]
        public FilterOperator FilterOperator
        {
            get { return m_filterOperator; }
            set { m_filterOperator = value; }
        }

        /// <summary>
        /// A list of elements that serve as operands for the comparison specified by the FilterOperator parameter.
        /// </summary>
        [DataMember(Name = "FilterOperands", IsRequired = false, Order = 2)]
        public ExtensionObjectCollection FilterOperands
        {
            get
            {
                return m_filterOperands;
            }

            // Assigning null stores an empty collection instead, so FilterOperands is never null
            // after construction, deserialization or decoding.
            set
            {
                m_filterOperands = value;

                if (value == null)
                {
                    m_filterOperands = new ExtensionObjectCollection();
                }
            }
        }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// The identifier for the encoding node associated with the encodeable type.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ContentFilterElement; }
        }

        /// <summary>
        /// The identifier for the default binary encoding node associated with the encodeable type.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.ContentFilterElement_Encoding_DefaultBinary; }
        }
        
        /// <summary>
        /// The identifier for the default XML encoding node associated with the encodeable type.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ContentFilterElement_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the object.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            // The field names below are written inside the OPC UA XSD namespace; pushes and pops
            // must stay paired so that enclosing encodings keep their own namespace.
            encoder.PushNamespace(NormeTra.UaBase.Namespaces.OpcUaXsd);

            // The order of writes is the wire order and must match the reads in Decode.
            encoder.WriteEnumerated("FilterOperator", this.FilterOperator);
            encoder.WriteExtensionObjectArray("FilterOperands", this.FilterOperands);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(NormeTra.UaBase.Namespaces.OpcUaXsd);

            // The fields are read in the same order Encode writes them.
            this.FilterOperator = (FilterOperator)decoder.ReadEnumerated("FilterOperator", typeof(FilterOperator));
            // A null array from the decoder passes through the property setter and becomes an
            // empty collection.
            this.FilterOperands = decoder.ReadExtensionObjectArray("FilterOperands");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if two objects are equal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            // The same instance is equal to itself without comparing any fields.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ContentFilterElement value = encodeable as ContentFilterElement;

            // A null argument or any other type counts as not equal.
            if (value == null)
            {
                return false;
            }

            if (!NormeTra.UaBase.TypeUtils.IsEqual(m_filterOperator, value.m_filterOperator)) return false;
            // The operands are compared as a whole collection, so their order matters.
            if (!NormeTra.UaBase.TypeUtils.IsEqual(m_filterOperands, value.m_filterOperands)) return false;
            
            return true;
        }

        /// <summary>
        /// Deep clones the object.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone copies every field, UserData included, by reference; the fields
            // below are then replaced with deep copies.
            ContentFilterElement clone = (ContentFilterElement)this.MemberwiseClone();

            clone.m_filterOperator = (FilterOperator)NormeTra.UaBase.TypeUtils.Clone(m_filterOperator);
            // The operand collection is copied through TypeUtils.Clone so that the clone does not
            // share the list with the original.
            clone.m_filterOperands = (ExtensionObjectCollection)NormeTra.UaBase.TypeUtils.Clone(m_filterOperands);

            return clone;
        }
        /// <summary>
        /// User defined data.
        /// </summary>
        public object UserData { get; set; }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <param name="format">The format to use.</param>
        /// <param name="formatProvider">The format provider to use.</param>
        /// <returns>The string containing the term.</returns> 
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only the null or empty format is accepted; any other format throws rather than being
            // ignored.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            StringBuilder buffer = new StringBuilder();
            // The output takes the form "Operator(operand, operand)", for example "Equals(a, b)"
            // when both operands are FilterOperand bodies.
            buffer.Append(FilterOperator);
            buffer.Append("(");

            if (FilterOperands != null)
            {
                for (int ii = 0; ii < FilterOperands.Count; ii++)
                {
                    if (ii > 0)
                    {
                        buffer.Append(", ");
                    }

                    // get a better string to output
                    FilterOperand operand = FilterOperands[ii].Body as FilterOperand;

                    // An operand whose body is not a FilterOperand adds no text, but its separator
                    // is still written, so the output can show gaps such as "And(, x)".
                    if (operand != null)
                    {
                        buffer.Append(operand.ToString());
                    }
                }
            }

            buffer.Append(")");

            return buffer.ToString();
        }
        #endregion
    }
    
    #region ContentFilterCollection Class
    /// <summary>
    /// A collection of ContentFilter objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfContentFilter", Namespace = Namespaces.OpcUaXsd, ItemName = "ContentFilter")]
    public class ContentFilterCollection : List<ContentFilter>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ContentFilterCollection()
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ContentFilterCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ContentFilterCollection(IEnumerable<ContentFilter> collection) : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ContentFilterCollection(ContentFilter[] values)
        {
            // A null array becomes an empty collection rather than null.
            if (values != null)
            {
                return new ContentFilterCollection(values);
            }

            return new ContentFilterCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ContentFilter[](ContentFilterCollection values)
        {
            // A null collection converts back to a null array rather than an empty one.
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
            ContentFilterCollection clone = new ContentFilterCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each ContentFilter is copied through TypeUtils.Clone, so the clone shares no
                // items with the original.
                clone.Add((ContentFilter)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// The base type for the operands of a content filter element.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class FilterOperand : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public FilterOperand()
        {
            Initialize();
        }

        /// <summary>
        /// The data contract serializer runs no constructor, so this hook is the point where
        /// deserialized instances get initialized.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
        #endregion
        
        #region IEncodeable Members
        /// <summary>
        /// The identifier for the encoding node associated with the encodeable type.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.FilterOperand; }
        }

        /// <summary>
        /// The identifier for the default binary encoding node associated with the encodeable type.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.FilterOperand_Encoding_DefaultBinary; }
        }
        
        /// <summary>
        /// The identifier for the default XML encoding node associated with the encodeable type.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.FilterOperand_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the object.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            // No fields are written, but the namespace push and pop stay paired so that derived
            // types and enclosing encodings see a balanced stack.
            encoder.PushNamespace(NormeTra.UaBase.Namespaces.OpcUaXsd);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(NormeTra.UaBase.Namespaces.OpcUaXsd);

            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if two objects are equal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // With no fields of its own, any FilterOperand instance, including one of a derived
            // type, compares equal to this one.
            FilterOperand value = encodeable as FilterOperand;

            if (value == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deep clones the object.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone is a shallow copy, so UserData is shared with the original.
            FilterOperand clone = (FilterOperand)this.MemberwiseClone();

            return clone;
        }
        /// <summary>
        /// User defined data.
        /// </summary>
        public object UserData { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the number of operands for the specified filter operator.
        /// </summary>
        public static int GetOperandCount(FilterOperator filterOperator)
        {
            // An operator not listed below leaves the count at 0, so callers cannot tell an
            // unknown operator from one that takes no operands.
            int count = 0;

            switch (filterOperator)
            {
                case FilterOperator.IsNull:
                case FilterOperator.Not:
                case FilterOperator.InView:
                case FilterOperator.OfType:
                {
                    count = 1;
                    break;
                }

                case FilterOperator.Equals:
                case FilterOperator.GreaterThan:
                case FilterOperator.LessThan:
                case FilterOperator.GreaterThanOrEqual:
                case FilterOperator.LessThanOrEqual:
                case FilterOperator.Like:
                case FilterOperator.And:
                case FilterOperator.Or:
                case FilterOperator.Cast:
                case FilterOperator.BitwiseAnd:
                case FilterOperator.BitwiseOr:
                {
                    count = 2;
                    break;
                }

                case FilterOperator.Between:
                {
                    count = 3;
                    break;
                }

                // RelatedTo takes six operands, the most of any operator listed here.
                case FilterOperator.RelatedTo:
                {
                    count = 6;
                    break;
                }
                
                case FilterOperator.InList:
                {
                    // -1 marks a variable operand count rather than a fixed one, so callers must
                    // check for it before treating the value as a length.
                    count = -1;
                    break;
                }
            }
            
            return count;
        }
        #endregion
    }

    #region FilterOperandCollection Class
    /// <summary>
    /// A collection of FilterOperand objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfFilterOperand", Namespace = Namespaces.OpcUaXsd, ItemName = "FilterOperand")]
    public class FilterOperandCollection : List<FilterOperand>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public FilterOperandCollection()
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public FilterOperandCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public FilterOperandCollection(IEnumerable<FilterOperand> collection) : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator FilterOperandCollection(FilterOperand[] values)
        {
            // A null array becomes an empty collection rather than null.
            if (values != null)
            {
                return new FilterOperandCollection(values);
            }

            return new FilterOperandCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator FilterOperand[](FilterOperandCollection values)
        {
            // A null collection converts back to a null array rather than an empty one.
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
            FilterOperandCollection clone = new FilterOperandCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each operand is copied through its own Clone, which for the base type is only a
                // shallow memberwise copy.
                clone.Add((FilterOperand)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
