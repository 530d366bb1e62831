#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaBase
{
    #region RequestHeaderCollection Class

    ///<summary>
    /// A collection of RequestHeader objects.
    ///</summary>
    [CollectionDataContract(Name = "ListOfRequestHeader", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "RequestHeader")]
    public class RequestHeaderCollection : List<RequestHeader>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public RequestHeaderCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public RequestHeaderCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public RequestHeaderCollection(IEnumerable<RequestHeader> collection) : base(collection) { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RequestHeaderCollection(RequestHeader[] values)
        {
            // A null array becomes an empty collection rather than null, so code that receives the
            // converted value can enumerate it without a null check.
            if (values != null)
            {
                // Copies the array's elements into a new list, so later changes to the array do
                // not show in the collection.
                return new RequestHeaderCollection(values);
            }
            
            return new RequestHeaderCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator RequestHeader[](RequestHeaderCollection values)
        {
            // Unlike the array-to-collection conversion, a null collection maps back to a null
            // array, so a round trip from null gives null again.
            if (values != null)
            {
                // Returns a new array of the same element references; resizing it does not affect
                // the collection.
                return values.ToArray();
            }

            return null;
        }
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {   
            // Sizing the clone to Count up front avoids regrowing the list while it fills.
            RequestHeaderCollection clone = new RequestHeaderCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element goes through TypeUtils.Clone, so the clone holds its own element
                // copies in the same order.
                clone.Add((RequestHeader)TypeUtils.Clone(this[ii]));    
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
