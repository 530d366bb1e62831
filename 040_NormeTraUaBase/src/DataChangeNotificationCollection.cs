namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Contains a collection of DataChangeNotification.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfDataChangeNotification", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="DataChangeNotification")]
    public class DataChangeNotificationCollection : System.Collections.Generic.List<DataChangeNotification>, System.ICloneable
    {
        
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DataChangeNotificationCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with an initial capacity,
        /// </summary>
        public DataChangeNotificationCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified set of values.
        /// </summary>
        public DataChangeNotificationCollection(System.Collections.Generic.IEnumerable<DataChangeNotification> collection) : 
                base(collection)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator DataChangeNotificationCollection(DataChangeNotification[] values)
        {
            // A null array becomes an empty collection rather than null, so callers that assign
            // from a decoded array can enumerate the result without a null check.
            if (values != null)
            {
                // The list copies the array's references, so the array and the collection share
                // the same notification objects; changing one element is seen through both.
                return new DataChangeNotificationCollection(values);
            }
            return new DataChangeNotificationCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator DataChangeNotification[](DataChangeNotificationCollection values)
        {
            // This direction keeps null as null, so converting a null array to a collection and
            // back yields an empty array, not null.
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
            // Capacity is set to the current count so the loop below adds every element without
            // the list growing.
            DataChangeNotificationCollection clone = new DataChangeNotificationCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is cloned through TypeUtils.Clone, which makes the copy deep; a
                // plain constructor copy would share the elements with the original.
                clone.Add((DataChangeNotification)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion
    }
}
