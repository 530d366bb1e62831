namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Contains a collection of EventFieldList.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfEventFieldList", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="EventFieldList")]
    public class EventFieldListCollection : System.Collections.Generic.List<EventFieldList>, System.ICloneable
    {
        
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public EventFieldListCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with an initial capacity,
        /// </summary>
        public EventFieldListCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified set of values.
        /// </summary>
        public EventFieldListCollection(System.Collections.Generic.IEnumerable<EventFieldList> collection) : 
                base(collection)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator EventFieldListCollection(EventFieldList[] values)
        {
            // Null input produces an empty collection, so code using the implicit conversion can
            // always enumerate the result.
            if (values != null)
            {
                // Only the references are copied; the array and the collection point at the same
                // EventFieldList objects.
                return new EventFieldListCollection(values);
            }
            return new EventFieldListCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator EventFieldList[](EventFieldListCollection values)
        {
            // A null collection converts to a null array, while a null array converts to an empty
            // collection, so round trips are not symmetric.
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
            // Capacity equals the current count, so filling the clone below causes no
            // reallocation.
            EventFieldListCollection clone = new EventFieldListCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are cloned one by one through TypeUtils.Clone; this per-element copy is
                // what makes the result deep.
                clone.Add((EventFieldList)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion
    }
}
