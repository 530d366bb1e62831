using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of SignatureData objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfSignatureData", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SignatureData")]
    public class SignatureDataCollection : List<SignatureData>, ICloneable
    {
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public SignatureDataCollection() {}
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>  
        public SignatureDataCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">Items to initialize the collection.</param>
        public SignatureDataCollection(IEnumerable<SignatureData> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>  
        public static implicit operator SignatureDataCollection(SignatureData[] values)
        {
            // A null array becomes an empty collection rather than null, so the implicit
            // conversion never yields null.
            if (values != null)
            {
                // The list constructor copies the elements, so later writes to the source array do
                // not show up in this collection.
                return new SignatureDataCollection(values);
            }
            
            return new SignatureDataCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator SignatureData[](SignatureDataCollection values)
        {
            if (values != null)
            {
                // ToArray returns a new array, so changes to it leave the collection untouched.
                return values.ToArray();
            }
            
            // Null stays null here, while the opposite conversion gives an empty collection. A
            // null array that goes round trip comes back as an empty array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
			// The capacity is preset to the source count so that filling the copy never has to
			// grow the list.
			SignatureDataCollection clone = new SignatureDataCollection(this.Count);
            
			for (int ii = 0; ii < this.Count; ii++)
            {
				// Each element is cloned separately, so the copy shares no item objects with the
				// source.
				clone.Add((SignatureData)TypeUtils.Clone(this[ii]));
            }
            
			return clone;
        }
    }
}
