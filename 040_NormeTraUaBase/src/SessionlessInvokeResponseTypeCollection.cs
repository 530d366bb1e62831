/*
 * Holds SessionlessInvokeResponseType values as a list with a fixed XML list contract. It converts
 * the list to and from arrays and copies it by cloning each item through TypeUtils.Clone.
 */
#region Using Directives

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace NormeTra.UaBase
{
    #region SessionlessInvokeResponseTypeCollection Class
    /// <summary>
    /// The serialized names come from Name and ItemName: a ListOfSessionlessInvokeResponseType
    /// element holding one SessionlessInvokeResponseType element per item.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfSessionlessInvokeResponseType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SessionlessInvokeResponseType")]
    public class SessionlessInvokeResponseTypeCollection : List<SessionlessInvokeResponseType>, ICloneable
    {
        #region Public Methods
        
        public SessionlessInvokeResponseTypeCollection() {}
        
        /// <summary>
        /// The base List constructor throws ArgumentOutOfRangeException for a negative capacity.
        /// </summary>
        public SessionlessInvokeResponseTypeCollection(int capacity) : base(capacity) {}
        
        public SessionlessInvokeResponseTypeCollection(IEnumerable<SessionlessInvokeResponseType> collection) : base(collection) {}

        #endregion
        
        #region Static Operators
        
        public static implicit operator SessionlessInvokeResponseTypeCollection(SessionlessInvokeResponseType[] values)
        {
            if (values != null)
            {
                // The List constructor copies the array into the collection's own storage, so
                // later changes to the array's slots do not show in the collection.
                return new SessionlessInvokeResponseTypeCollection(values);
            }
            
            return new SessionlessInvokeResponseTypeCollection();
        }

        public static explicit operator SessionlessInvokeResponseType[](SessionlessInvokeResponseTypeCollection values)
        {
            if (values != null)
            {
                // ToArray builds a new array on every call, so replacing its slots leaves the
                // collection unchanged.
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
            SessionlessInvokeResponseTypeCollection clone = new SessionlessInvokeResponseTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast throws InvalidCastException if TypeUtils.Clone returns an object that
                // is not a SessionlessInvokeResponseType.
                clone.Add((SessionlessInvokeResponseType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
}
