using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of CloseSecureChannelRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCloseSecureChannelRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="CloseSecureChannelRequest")]
    public class CloseSecureChannelRequestCollection : List<CloseSecureChannelRequest>, ICloneable
    {
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public CloseSecureChannelRequestCollection() {}
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>  
        public CloseSecureChannelRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">Items to initialize the collection.</param>
        public CloseSecureChannelRequestCollection(IEnumerable<CloseSecureChannelRequest> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>  
        public static implicit operator CloseSecureChannelRequestCollection(CloseSecureChannelRequest[] values)
        {
            // A null array becomes an empty collection rather than null, so the implicit
            // conversion never hands callers a null list.
            if (values != null)
            {
                // The list constructor copies the elements, so later writes to the source array do
                // not show up in this collection.
                return new CloseSecureChannelRequestCollection(values);
            }
            
            return new CloseSecureChannelRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator CloseSecureChannelRequest[](CloseSecureChannelRequestCollection values)
        {
            if (values != null)
            {
                // ToArray returns a new array, so changes to it leave the collection untouched.
                return values.ToArray();
            }
            
            // Null is kept as null here, while the opposite conversion turns null into an empty
            // collection. A round trip of a null array therefore gives an empty array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
			// The capacity is preset to the source count so that adding the cloned items never has
			// to grow the list.
			CloseSecureChannelRequestCollection clone = new CloseSecureChannelRequestCollection(this.Count);
            
			for (int ii = 0; ii < this.Count; ii++)
            {
				// Each item is cloned on its own, so editing the copy's items does not change the
				// source collection.
				clone.Add((CloseSecureChannelRequest)TypeUtils.Clone(this[ii]));
            }
            
			return clone;
        }
    }
}
