namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Contains a collection of HistoryEventFieldList.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfHistoryEventFieldList", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="HistoryEventFieldList")]
    public class HistoryEventFieldListCollection : System.Collections.Generic.List<HistoryEventFieldList>, System.ICloneable
    {
        
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public HistoryEventFieldListCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with an initial capacity,
        /// </summary>
        public HistoryEventFieldListCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified set of values.
        /// </summary>
        public HistoryEventFieldListCollection(System.Collections.Generic.IEnumerable<HistoryEventFieldList> collection) : 
                base(collection)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator HistoryEventFieldListCollection(HistoryEventFieldList[] values)
        {
            // When the array is null an empty collection is returned, never null.
            if (values != null)
            {
                // The collection takes the array's element references, so edits to an element are
                // visible through both.
                return new HistoryEventFieldListCollection(values);
            }
            return new HistoryEventFieldListCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator HistoryEventFieldList[](HistoryEventFieldListCollection values)
        {
            // A null collection gives back a null array; together with the implicit conversion,
            // null array to collection and back ends as an empty array.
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
            // Presized to Count so the loop adds every element without growing the list.
            HistoryEventFieldListCollection clone = new HistoryEventFieldListCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // TypeUtils.Clone copies each element, so changing the clone's entries does not
                // affect the original's.
                clone.Add((HistoryEventFieldList)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion
    }
}
