/*
 * Holds FindServersRequest values as a list that the data contract serializer writes as an XML
 * list. It also converts the list to and from plain arrays and copies it item by item through
 * TypeUtils.Clone.
 */
#region Using Directives

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace NormeTra.UaBase
{
    #region FindServersRequestCollection Class
    /// <summary>
    /// The serializer takes its XML names from Name and ItemName, not from the class name. So each
    /// item is written as a FindServersRequest element inside ListOfFindServersRequest, and
    /// renaming the class leaves the wire format unchanged.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfFindServersRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="FindServersRequest")]
    public class FindServersRequestCollection : List<FindServersRequest>, ICloneable
    {
        #region Public Methods
        
        public FindServersRequestCollection() {}
        
        /// <summary>
        /// A negative capacity makes the base List constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public FindServersRequestCollection(int capacity) : base(capacity) {}
        
        public FindServersRequestCollection(IEnumerable<FindServersRequest> collection) : base(collection) {}

        #endregion
        
        #region Static Operators
        
        public static implicit operator FindServersRequestCollection(FindServersRequest[] values)
        {
            // A null array becomes an empty collection rather than null, so code assigning an
            // array to this type gets a usable list either way.
            if (values != null)
            {
                return new FindServersRequestCollection(values);
            }
            
            return new FindServersRequestCollection();
        }

        public static explicit operator FindServersRequest[](FindServersRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            // This direction keeps null as null, so null does not round-trip: null array to empty
            // collection to empty array.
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
            FindServersRequestCollection clone = new FindServersRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((FindServersRequest)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endregion
}
