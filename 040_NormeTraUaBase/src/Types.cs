using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace NormeTra.UaBase
{
    #region EventFilter Collection Class
    /// <summary>
    /// A collection of EventFilter objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfEventFilter", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EventFilter")]
    public class EventFilterCollection : List<EventFilter>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public EventFilterCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public EventFilterCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public EventFilterCollection(IEnumerable<EventFilter> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator EventFilterCollection(EventFilter[] values)
        {
            // A null array becomes an empty collection, not null. A round trip from null through
            // this operator and back gives an empty array, never null.
            if (values != null)
            {
                // The constructor copies the array's elements into the list, so later changes to
                // the array do not reach the collection.
                return new EventFilterCollection(values);
            }

            return new EventFilterCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator EventFilter[](EventFilterCollection values)
        {
            // Unlike the implicit operator above, a null collection maps to null here, not to an
            // empty array.
            if (values != null)
            {
                // ToArray returns a new array, so writing to it leaves the collection unchanged.
                return values.ToArray();
            }

            return null;
        }

        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            // The capacity is set to Count so the clone fills without regrowing its backing store.
            var clone = new EventFilterCollection(Count);   
                
            for (int ii = 0; ii < Count; ii++)
            {
                // Each item is copied through TypeUtils.Clone and cast back, so the clone does not
                // share the list itself with the source.
                clone.Add((EventFilter)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
    #region AggregateConfiguration Collection Class
    /// <summary>
    /// A collection of AggregateConfiguration objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAggregateConfiguration", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AggregateConfiguration")]
    public class AggregateConfigurationCollection : List<AggregateConfiguration>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public AggregateConfigurationCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public AggregateConfigurationCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public AggregateConfigurationCollection(IEnumerable<AggregateConfiguration> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator AggregateConfigurationCollection(AggregateConfiguration[] values)
        {
            // As with the other collections, a null array gives an empty collection, while the
            // reverse operator gives null for null.
            if (values != null)
            {
                return new AggregateConfigurationCollection(values);
            }

            return new AggregateConfigurationCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator AggregateConfiguration[](AggregateConfigurationCollection values)
        {
            // A null collection becomes a null array. A non-null one becomes a fresh copy via
            // ToArray.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            var clone = new AggregateConfigurationCollection(Count);   
                
            for (int ii = 0; ii < Count; ii++)
            {
                // Items go through TypeUtils.Clone one by one, with capacity presized to Count
                // above.
                clone.Add((AggregateConfiguration)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
    #region AggregateFilter Collection Class
    /// <summary>
    /// A collection of AggregateFilter objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAggregateFilter", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AggregateFilter")]
    public class AggregateFilterCollection : List<AggregateFilter>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public AggregateFilterCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public AggregateFilterCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public AggregateFilterCollection(IEnumerable<AggregateFilter> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator AggregateFilterCollection(AggregateFilter[] values)
        {
            // A null array yields an empty collection rather than null.
            if (values != null)
            {
                return new AggregateFilterCollection(values);
            }

            return new AggregateFilterCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator AggregateFilter[](AggregateFilterCollection values)
        {
            // A null collection yields null, so the two conversions are not symmetric for null.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            var clone = new AggregateFilterCollection(Count);   
                
            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone and cast back to its item type.
                clone.Add((AggregateFilter)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region MonitoringFilterResult Class
    /// <summary>
    /// The result for a monitoring item filter.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class MonitoringFilterResult : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public MonitoringFilterResult()
        {
            Initialize();
        }
        
        /// <summary>
        /// DataContractSerializer does not run constructors, so this hook calls the same Initialize
        /// as the default constructor. That keeps both ways of creating an instance alike.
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
        /// The identifier for the data type.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            // These identifiers are virtual, so a subclass can report its own type and encoding
            // ids while reusing this class's logic.
            get { return DataTypeIds.MonitoringFilterResult; }
        }

        /// <summary>
        /// The identifier for the type when used with binary encodings.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.MonitoringFilterResult_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// The identifier for the type when used with XML encodings.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.MonitoringFilterResult_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the object using the specific encoder.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            // The push must be matched by the pop below, or the encoder's namespace stack is left
            // unbalanced for the fields that follow. No fields are written between the two calls.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object using the specified decoder.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            // The push and pop are kept paired here as in Encode. Nothing is read between them,
            // which matches the nothing that Encode writes.
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if the encodeable is equal to the current instance.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (object.ReferenceEquals(this, encodeable))
            {
                return true;
            }
                
            // The "as" cast yields null both for a null argument and for any other IEncodeable
            // type, so either case returns false. A subclass instance passes this cast.
            var value = encodeable as MonitoringFilterResult;
            
            if (value == null)
            {
                return false;
            }
            
            // No fields are compared, so any two MonitoringFilterResult instances count as equal.
            // That includes subclass instances, unless a subclass overrides this method.
            return true;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone keeps the runtime type, so the cast holds for subclasses too. The
            // copy is shallow, which is enough only while this class declares no fields.
            var clone = (MonitoringFilterResult)this.MemberwiseClone();
            return clone;
        }
        #endregion
    }
    #endregion

    #region MonitoringFilterResult Collection Class
    /// <summary>
    /// A collection of MonitoringFilterResult objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMonitoringFilterResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MonitoringFilterResult")]
    public class MonitoringFilterResultCollection : List<MonitoringFilterResult>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public MonitoringFilterResultCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public MonitoringFilterResultCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public MonitoringFilterResultCollection(IEnumerable<MonitoringFilterResult> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator MonitoringFilterResultCollection(MonitoringFilterResult[] values)
        {
            // A null array yields an empty collection. The explicit operator below maps null back
            // to null instead.
            if (values != null)
            {
                return new MonitoringFilterResultCollection(values);
            }

            return new MonitoringFilterResultCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator MonitoringFilterResult[](MonitoringFilterResultCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            var clone = new MonitoringFilterResultCollection(Count);   
                
            for (int ii = 0; ii < Count; ii++)
            {
                // The per-item copy ends up in MonitoringFilterResult.Clone only if
                // TypeUtils.Clone calls it. That method gives a shallow MemberwiseClone.
                clone.Add((MonitoringFilterResult)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
    #region EventFilterResult Collection Class
    /// <summary>
    /// A collection of EventFilterResult objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfEventFilterResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EventFilterResult")]
    public class EventFilterResultCollection : List<EventFilterResult>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public EventFilterResultCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public EventFilterResultCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public EventFilterResultCollection(IEnumerable<EventFilterResult> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator EventFilterResultCollection(EventFilterResult[] values)
        {
            // A null array yields an empty collection rather than null.
            if (values != null)
            {
                return new EventFilterResultCollection(values);
            }

            return new EventFilterResultCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator EventFilterResult[](EventFilterResultCollection values)
        {
            // A null collection yields null. A non-null one yields a new array copied from the
            // list.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary cref="ICloneable.Clone" />
        public object Clone()
        {
            var clone = new EventFilterResultCollection(Count);   
                
            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone and cast back, and the capacity
                // was presized to Count.
                clone.Add((EventFilterResult)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
