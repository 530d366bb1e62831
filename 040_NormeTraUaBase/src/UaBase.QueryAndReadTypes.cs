using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
	 
namespace NormeTra.UaBase
{   
    /// <summary>
    /// A collection of QueryNextResponse structures.
    /// </summary>
    /// <remarks>
    /// The base UA binary encoding for this complex value is specified in Part 6, clause 5.2.7.
    /// </remarks>
    [CollectionDataContract(Name = "ListOfQueryNextResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="QueryNextResponse")]
    public class QueryNextResponseCollection : List<QueryNextResponse>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public QueryNextResponseCollection() {}

        /// <summary>
        /// Initializes the collection with an intial capacity.
        /// </summary>
        public QueryNextResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public QueryNextResponseCollection(IEnumerable<QueryNextResponse> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator QueryNextResponseCollection(QueryNextResponse[] values)
        {
            // A null array becomes an empty collection rather than null, so an implicit conversion
            // never gives null to callers that iterate it.
            if (values != null)
            {
                return new QueryNextResponseCollection(values);
            }
        
            return new QueryNextResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator QueryNextResponse[](QueryNextResponseCollection values)
        {
            // Unlike the implicit conversion, null maps back to null here, so a null collection
            // and an empty one stay distinct as arrays.
            if (values != null)
            {
                // ToArray copies the element references into a new array; later changes to the
                // list do not resize or reorder the array.
                return values.ToArray();
            }
        
            return null;
        }
        #endregion
        
        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presized to Count so the loop adds without regrowing; an empty source gives an empty
            // clone with capacity zero.
            QueryNextResponseCollection clone = new QueryNextResponseCollection(this.Count);
        
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone rather than added by reference,
                // which makes the result a deep copy as the summary says; the cast needs the
                // returned object to be a QueryNextResponse.
                clone.Add((QueryNextResponse)TypeUtils.Clone(this[ii]));
            }
        
            return clone;
        }
        #endregion
        
    }
    
    /// <summary>
    /// A collection of ReadRequest structures.
    /// </summary>
    /// <remarks>
    /// The base UA binary encoding for this complex value is specified in Part 6, clause 5.2.7.
    /// </remarks>
    [CollectionDataContract(Name = "ListOfReadRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ReadRequest")]
    public class ReadRequestCollection : List<ReadRequest>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ReadRequestCollection() {}

        /// <summary>
        /// Initializes the collection with an intial capacity.
        /// </summary>
        public ReadRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ReadRequestCollection(IEnumerable<ReadRequest> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReadRequestCollection(ReadRequest[] values)
        {
            // Same null handling as the other collections: a null array gives an empty list, never
            // null.
            if (values != null)
            {
                return new ReadRequestCollection(values);
            }
        
            return new ReadRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReadRequest[](ReadRequestCollection values)
        {
            // Null stays null in this direction, so the round trip array to collection to array is
            // not symmetric for null.
            if (values != null)
            {
                return values.ToArray();
            }
        
            return null;
        }
        #endregion
        
        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ReadRequestCollection clone = new ReadRequestCollection(this.Count);
        
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are copied one by one with TypeUtils.Clone so the clone and the source
                // share no ReadRequest instances.
                clone.Add((ReadRequest)TypeUtils.Clone(this[ii]));
            }
        
            return clone;
        }
        #endregion
        
    }
    
    /// <summary>
    /// A collection of ReadResponse structures.
    /// </summary>
    /// <remarks>
    /// The base UA binary encoding for this complex value is specified in Part 6, clause 5.2.7.
    /// </remarks>
    [CollectionDataContract(Name = "ListOfReadResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ReadResponse")]
    public class ReadResponseCollection : List<ReadResponse>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ReadResponseCollection() {}

        /// <summary>
        /// Initializes the collection with an intial capacity.
        /// </summary>
        public ReadResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ReadResponseCollection(IEnumerable<ReadResponse> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReadResponseCollection(ReadResponse[] values)
        {
            // A null array yields an empty collection.
            if (values != null)
            {
                return new ReadResponseCollection(values);
            }
        
            return new ReadResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReadResponse[](ReadResponseCollection values)
        {
            // A null collection yields a null array.
            if (values != null)
            {
                return values.ToArray();
            }
        
            return null;
        }
        #endregion
        
        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ReadResponseCollection clone = new ReadResponseCollection(this.Count);
        
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each ReadResponse is copied via TypeUtils.Clone, keeping source order, so
                // clone[i] corresponds to this[i].
                clone.Add((ReadResponse)TypeUtils.Clone(this[ii]));
            }
        
            return clone;
        }
        #endregion
        
    }

    #region HistoryReadDetails DataType
    /// <summary>
    /// The Details to HistoryRead Call.
    /// </summary>
    /// <remarks>
    /// This object is an abstract base type for structures used in the History Read Service.
    /// </remarks>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class HistoryReadDetails : IEncodeable, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public HistoryReadDetails()
        {
            Initialize();
        }
        
        /// <summary>
        /// WCF's DataContractSerializer does not run constructors, so this hook runs Initialize
        /// before members are read and gives deserialized objects the same starting state as the
        /// default constructor.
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
        
        #region Public Properties
            
        /// <summary>
        /// The identifier for the DataType.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            // Virtual so each concrete details type reports its own DataType id; encoders use it
            // to tag the body inside an extension object.
            get { return DataTypeIds.HistoryReadDetails; }
        }
        
        /// <summary>
        /// The identifier for the object encoded in a binary file.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            // Binary encoding id written on the wire ahead of the body; a subclass that keeps the
            // base value would be decoded as the base type.
            get { return ObjectIds.HistoryReadDetails_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// The identifier for the object encoded in a xml file.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.HistoryReadDetails_Encoding_DefaultXml; }
        }
        #endregion
        
        #region IEncodeable Methods
        /// <summary>
        /// Encodes the object in the specified encoder.
        /// </summary>
        /// <param name="encoder">The encoder to use.</param>
        public virtual void Encode(IEncoder encoder)
        {
            // The push and pop are kept with no fields between them so subclasses have a pattern
            // to follow; an override writes its own fields inside its own push and pop of the same
            // namespace.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object in the specified decoder.
        /// </summary>
        /// <param name="decoder">The decoder to use.</param>
        public virtual void Decode(IDecoder decoder)
        {
            // Must mirror Encode exactly: the decoder reads in the order the encoder wrote, so any
            // field added to one side has to be added to the other in the same position.
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if two objects have the same values.
        /// </summary>
        /// <param name="encodeable">The object to compare tow with.</param>
        /// <returns>True if the objects have the same values.</returns>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            // Same reference, including both null, short-circuits to true before any cast or field
            // comparison.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // The "as" cast accepts any subclass instance, so this base check treats two different
            // detail types as equal; overrides are expected to compare their own fields and type.
            HistoryReadDetails value = encodeable as HistoryReadDetails;
            
            // Null or an encodeable of an unrelated type is never equal.
            if (value == null)
            {
                return false;
            }
                        
            // No fields are declared here, so any HistoryReadDetails counts as equal to any other.
            return true;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Makes a deep copy of structure.
        /// </summary>
        public virtual object Clone()
	    {
            // MemberwiseClone copies every field of the runtime type, so a subclass that calls
            // base.Clone() gets an object of its own type; this base has no fields, so the shallow
            // copy is already complete.
            HistoryReadDetails clone = (HistoryReadDetails)base.MemberwiseClone();

		    return clone;
	    }
        #endregion
    }
    #endregion
}
