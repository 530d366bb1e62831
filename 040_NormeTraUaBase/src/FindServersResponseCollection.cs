/*
 * Holds FindServersResponse values as a list with a fixed XML list contract. It converts the list
 * to and from arrays and builds copies by passing each item through TypeUtils.Clone.
 */
#region Using Directives

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace NormeTra.UaBase
{
    #region FindServersResponseCollection Class
    /// <summary>
    /// Name and ItemName set the serialized element names, so the XML shows
    /// ListOfFindServersResponse wrapping FindServersResponse items whatever the class is called.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfFindServersResponse", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="FindServersResponse")]
    public class FindServersResponseCollection : List<FindServersResponse>, ICloneable
    {
        #region Public Methods
        
        public FindServersResponseCollection() {}
        
        public FindServersResponseCollection(int capacity) : base(capacity) {}
        
        /// <summary>
        /// A null sequence makes the base List constructor throw ArgumentNullException, unlike the
        /// array conversion below, which accepts null.
        /// </summary>
        public FindServersResponseCollection(IEnumerable<FindServersResponse> collection) : base(collection) {}

        #endregion
        
        #region Static Operators
        
        public static implicit operator FindServersResponseCollection(FindServersResponse[] values)
        {
            if (values != null)
            {
                return new FindServersResponseCollection(values);
            }
            
            return new FindServersResponseCollection();
        }

        public static explicit operator FindServersResponse[](FindServersResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Makes a deep copy of the collection.
        /// </summary>
        /// <returns>Returns a deep copy of the collection.</returns>
        public object Clone()
        {
            // Sizing the clone to Count up front means the Add calls below never grow its storage.
            // A three-item list gets capacity 3 and then exactly three adds.
            FindServersResponseCollection clone = new FindServersResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each cloned item is cast back to the element type, and the cast throws
                // InvalidCastException if TypeUtils.Clone returns some other type. Items keep
                // their original order.
                clone.Add((FindServersResponse)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
}
