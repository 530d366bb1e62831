#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaBase
{
    #region ResponseHeaderCollection Class

    ///<summary>
    /// A collection of ResponseHeader objects.
    ///</summary>
    [CollectionDataContract(Name = "ListOfResponseHeader", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ResponseHeader")]
    public class ResponseHeaderCollection : List<ResponseHeader>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ResponseHeaderCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ResponseHeaderCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ResponseHeaderCollection(IEnumerable<ResponseHeader> collection) : base(collection) { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ResponseHeaderCollection(ResponseHeader[] values)
        {
            // A null array yields an empty collection, not null, so callers can use the result
            // directly.
            if (values != null)
            {
                // The array's elements are copied into a new list; later edits to the array are
                // not reflected here.
                return new ResponseHeaderCollection(values);
            }
            
            return new ResponseHeaderCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ResponseHeader[](ResponseHeaderCollection values)
        {
            // The reverse conversion keeps null as null, so a null collection produces a null
            // array rather than an empty one.
            if (values != null)
            {
                // The array is new but holds the same element references as the collection.
                return values.ToArray();
            }

            return null;
        }
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {   
            // The capacity is preset to Count, so adding the copies never triggers a regrow.
            ResponseHeaderCollection clone = new ResponseHeaderCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Elements are cloned one by one in index order; the cast requires TypeUtils.Clone
                // to return a ResponseHeader.
                clone.Add((ResponseHeader)TypeUtils.Clone(this[ii]));    
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
