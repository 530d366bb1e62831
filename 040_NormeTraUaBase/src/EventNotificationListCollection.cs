namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Contains a collection of EventNotificationList.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfEventNotificationList", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="EventNotificationList")]
    public class EventNotificationListCollection : System.Collections.Generic.List<EventNotificationList>, System.ICloneable
    {
        
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public EventNotificationListCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with an initial capacity,
        /// </summary>
        public EventNotificationListCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified set of values.
        /// </summary>
        public EventNotificationListCollection(System.Collections.Generic.IEnumerable<EventNotificationList> collection) : 
                base(collection)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator EventNotificationListCollection(EventNotificationList[] values)
        {
            // A null array is turned into an empty collection, so the implicit conversion never
            // hands back null.
            if (values != null)
            {
                // Element references are copied from the array, not the elements themselves, so
                // both share the same EventNotificationList objects.
                return new EventNotificationListCollection(values);
            }
            return new EventNotificationListCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator EventNotificationList[](EventNotificationListCollection values)
        {
            // Null stays null in this direction, which makes the two conversions asymmetric: null
            // array to collection and back gives an empty array.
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
            // The clone is created with capacity equal to Count so adding all elements needs no
            // resizing.
            EventNotificationListCollection clone = new EventNotificationListCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element goes through TypeUtils.Clone, so the copy shares no
                // EventNotificationList objects with the original.
                clone.Add((EventNotificationList)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion
    }
}
