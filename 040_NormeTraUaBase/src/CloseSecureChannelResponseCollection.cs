using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of CloseSecureChannelResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCloseSecureChannelResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="CloseSecureChannelResponse")]
    public class CloseSecureChannelResponseCollection : List<CloseSecureChannelResponse>, ICloneable
    {
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public CloseSecureChannelResponseCollection() {}
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>  
        public CloseSecureChannelResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">Items to initialize the collection.</param>
        public CloseSecureChannelResponseCollection(IEnumerable<CloseSecureChannelResponse> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>  
        public static implicit operator CloseSecureChannelResponseCollection(CloseSecureChannelResponse[] values)
        {
            // A null array becomes an empty collection rather than null, so callers of the
            // implicit conversion can use the result without a null check.
            if (values != null)
            {
                // The list constructor copies the elements, so later writes to the source array do
                // not show up in this collection.
                return new CloseSecureChannelResponseCollection(values);
            }
            
            return new CloseSecureChannelResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator CloseSecureChannelResponse[](CloseSecureChannelResponseCollection values)
        {
            if (values != null)
            {
                // ToArray returns a new array, so changes to it leave the collection untouched.
                return values.ToArray();
            }
            
            // Null is kept as null here, while the opposite conversion turns null into an empty
            // collection. Converting a null array to a collection and back yields an empty array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
			// The capacity is preset to the source count, so the copy is sized once and never
			// grows while it is filled.
			CloseSecureChannelResponseCollection clone = new CloseSecureChannelResponseCollection(this.Count);
            
			for (int ii = 0; ii < this.Count; ii++)
            {
				// Each element is cloned on its own, so the copy and the source share no item
				// objects.
				clone.Add((CloseSecureChannelResponse)TypeUtils.Clone(this[ii]));
            }
            
			return clone;
        }
    }
}
