/*
 * Holds SessionlessInvokeRequestType values as a list that serializes under a fixed XML list
 * contract. It converts the list to and from arrays and copies it by cloning each item through
 * TypeUtils.Clone into a new list of the same size.
 */
#region Using Directives

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace NormeTra.UaBase
{
    #region SessionlessInvokeRequestTypeCollection Class
    /// <summary>
    /// The serializer uses these names instead of the class name, giving a
    /// ListOfSessionlessInvokeRequestType element with one SessionlessInvokeRequestType element per
    /// item.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfSessionlessInvokeRequestType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SessionlessInvokeRequestType")]
    public class SessionlessInvokeRequestTypeCollection : List<SessionlessInvokeRequestType>, ICloneable
    {
        #region Public Methods
        
        public SessionlessInvokeRequestTypeCollection() {}
        
        public SessionlessInvokeRequestTypeCollection(int capacity) : base(capacity) {}
        
        public SessionlessInvokeRequestTypeCollection(IEnumerable<SessionlessInvokeRequestType> collection) : base(collection) {}

        #endregion
        
        #region Static Operators
        
        public static implicit operator SessionlessInvokeRequestTypeCollection(SessionlessInvokeRequestType[] values)
        {
            // A null array yields an empty collection, so an implicit conversion from an array
            // never produces null.
            if (values != null)
            {
                return new SessionlessInvokeRequestTypeCollection(values);
            }
            
            return new SessionlessInvokeRequestTypeCollection();
        }

        public static explicit operator SessionlessInvokeRequestType[](SessionlessInvokeRequestTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            // Unlike the implicit conversion, a null collection maps to a null array, so callers
            // of this cast must still check for null.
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
            SessionlessInvokeRequestTypeCollection clone = new SessionlessInvokeRequestTypeCollection(this.Count);

            // Items are cloned in index order. For two items, the clone gets capacity 2, then
            // clones of item 0 and item 1, in that order.
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SessionlessInvokeRequestType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
}
