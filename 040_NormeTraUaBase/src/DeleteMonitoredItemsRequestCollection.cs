using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteMonitoredItemsRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteMonitoredItemsRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DeleteMonitoredItemsRequest")]
    public class DeleteMonitoredItemsRequestCollection : List<DeleteMonitoredItemsRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DeleteMonitoredItemsRequestCollection() {}
        
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        /// <param name="capacity"></param>
        public DeleteMonitoredItemsRequestCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection"></param>
        public DeleteMonitoredItemsRequestCollection(IEnumerable<DeleteMonitoredItemsRequest> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values"></param>
        public static implicit operator DeleteMonitoredItemsRequestCollection(DeleteMonitoredItemsRequest[] values)
        {
            // A null array converts to an empty collection rather than null, so callers can
            // enumerate the result without a null check.
            if (values != null)
            {
                // The list constructor copies the element references; the items themselves are
                // shared with the array, not cloned.
                return new DeleteMonitoredItemsRequestCollection(values);
            }
            
            return new DeleteMonitoredItemsRequestCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values"></param>
        public static explicit operator DeleteMonitoredItemsRequest[](DeleteMonitoredItemsRequestCollection values)
        {
            // The conversion is not symmetric: a null collection gives a null array, while a null
            // array gives an empty collection.
            if (values != null)
            {
                // ToArray copies references only, so changes to an item are visible through both
                // the array and the collection.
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
            // Presizing to Count avoids regrowth while the copies are added.
            DeleteMonitoredItemsRequestCollection clone = new DeleteMonitoredItemsRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each item goes through TypeUtils.Clone, so the copy does not share item objects
                // with this collection; a null entry is passed as it stands.
                clone.Add((DeleteMonitoredItemsRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
