namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Contains a collection of MonitoredItemNotification.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfMonitoredItemNotification", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="MonitoredItemNotification")]
    public class MonitoredItemNotificationCollection : System.Collections.Generic.List<MonitoredItemNotification>, System.ICloneable
    {
        
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public MonitoredItemNotificationCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with an initial capacity,
        /// </summary>
        public MonitoredItemNotificationCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified set of values.
        /// </summary>
        public MonitoredItemNotificationCollection(System.Collections.Generic.IEnumerable<MonitoredItemNotification> collection) : 
                base(collection)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator MonitoredItemNotificationCollection(MonitoredItemNotification[] values)
        {
            // Null input yields an empty collection, never null, so the implicit conversion is
            // always safe to enumerate.
            if (values != null)
            {
                // The new list holds the same element references as the array; only the list
                // itself is new.
                return new MonitoredItemNotificationCollection(values);
            }
            return new MonitoredItemNotificationCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator MonitoredItemNotification[](MonitoredItemNotificationCollection values)
        {
            // Unlike the implicit conversion, null maps back to null here, so an
            // array-to-collection-to-array round trip turns null into an empty array.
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
            // Presizing to the current count means the copy loop never reallocates the backing
            // array.
            MonitoredItemNotificationCollection clone = new MonitoredItemNotificationCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast assumes TypeUtils.Clone returns an object of the element type; cloning
                // every element is what makes this a deep copy.
                clone.Add((MonitoredItemNotification)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion
    }
}
