using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of OpenSecureChannelResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfOpenSecureChannelResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="OpenSecureChannelResponse")]
    public class OpenSecureChannelResponseCollection : List<OpenSecureChannelResponse>, ICloneable
    {
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public OpenSecureChannelResponseCollection() {}
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>  
        public OpenSecureChannelResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">Items to initialize the collection.</param>
        public OpenSecureChannelResponseCollection(IEnumerable<OpenSecureChannelResponse> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>  
        public static implicit operator OpenSecureChannelResponseCollection(OpenSecureChannelResponse[] values)
        {
            // A null array becomes an empty collection rather than null, so callers never get null
            // from this conversion and can iterate the result directly.
            if (values != null)
            {
                // The list constructor copies the elements, so later writes to the source array do
                // not show up in this collection.
                return new OpenSecureChannelResponseCollection(values);
            }
            
            return new OpenSecureChannelResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator OpenSecureChannelResponse[](OpenSecureChannelResponseCollection values)
        {
            if (values != null)
            {
                // ToArray returns a new array, so changes to it leave the collection untouched.
                return values.ToArray();
            }
            
            // Unlike the array-to-collection conversion, null stays null here. A null array
            // converted to a collection and back therefore comes out as an empty array, not null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
			// The capacity is preset to the source count so that filling the copy never has to
			// grow the list.
			OpenSecureChannelResponseCollection clone = new OpenSecureChannelResponseCollection(this.Count);
            
			for (int ii = 0; ii < this.Count; ii++)
            {
				// Each element is cloned on its own, so the copy shares no item objects with the
				// source.
				clone.Add((OpenSecureChannelResponse)TypeUtils.Clone(this[ii]));
            }
            
			return clone;
        }
    }
}
