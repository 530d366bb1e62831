namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Contains a collection of StatusChangeNotification.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfStatusChangeNotification", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="StatusChangeNotification")]
    public class StatusChangeNotificationCollection : System.Collections.Generic.List<StatusChangeNotification>, System.ICloneable
    {
        
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public StatusChangeNotificationCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with an initial capacity,
        /// </summary>
        public StatusChangeNotificationCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified set of values.
        /// </summary>
        public StatusChangeNotificationCollection(System.Collections.Generic.IEnumerable<StatusChangeNotification> collection) : 
                base(collection)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator StatusChangeNotificationCollection(StatusChangeNotification[] values)
        {
            // A null array maps to an empty collection, so the implicit conversion's result is
            // always enumerable.
            if (values != null)
            {
                // This copies references only; array and collection share the same
                // StatusChangeNotification objects.
                return new StatusChangeNotificationCollection(values);
            }
            return new StatusChangeNotificationCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator StatusChangeNotification[](StatusChangeNotificationCollection values)
        {
            // Null is passed through as null here, unlike the implicit conversion, so null array
            // to collection and back yields an empty array.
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
            // Capacity is fixed at the current count up front, so the copy loop never resizes the
            // list.
            StatusChangeNotificationCollection clone = new StatusChangeNotificationCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Cloning each element through TypeUtils.Clone keeps the copy from sharing
                // StatusChangeNotification objects with the source.
                clone.Add((StatusChangeNotification)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion
    }
}
