using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteMonitoredItemsResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteMonitoredItemsResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DeleteMonitoredItemsResponse")]
    public class DeleteMonitoredItemsResponseCollection : List<DeleteMonitoredItemsResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DeleteMonitoredItemsResponseCollection() {}
        
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        /// <param name="capacity"></param>
        public DeleteMonitoredItemsResponseCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection"></param>
        public DeleteMonitoredItemsResponseCollection(IEnumerable<DeleteMonitoredItemsResponse> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values"></param>
        public static implicit operator DeleteMonitoredItemsResponseCollection(DeleteMonitoredItemsResponse[] values)
        {
            // A null array yields an empty collection, never null, so the result is always safe to
            // enumerate.
            if (values != null)
            {
                // Only references are copied here; the responses themselves are the same objects
                // as in the array.
                return new DeleteMonitoredItemsResponseCollection(values);
            }
            
            return new DeleteMonitoredItemsResponseCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values"></param>
        public static explicit operator DeleteMonitoredItemsResponse[](DeleteMonitoredItemsResponseCollection values)
        {
            // Round trips differ on null: collection to array keeps null, array to collection
            // turns null into an empty list.
            if (values != null)
            {
                // The array is new, but its elements are the same response objects held by the
                // collection.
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
            // Capacity is set to Count up front so the list never resizes during the copy loop.
            DeleteMonitoredItemsResponseCollection clone = new DeleteMonitoredItemsResponseCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Per-item cloning through TypeUtils makes the copy deep; a plain list copy would
                // share each response with the original.
                clone.Add((DeleteMonitoredItemsResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
