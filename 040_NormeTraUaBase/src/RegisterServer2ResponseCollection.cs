using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of RegisterServer2Responses.
	/// </summary>
	[CollectionDataContract(Name = "ListOfRegisterServer2Response", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "RegisterServer2Response")]
	public class RegisterServer2ResponseCollection : List<RegisterServer2Response>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public RegisterServer2ResponseCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity. 
		/// </summary>
		public RegisterServer2ResponseCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public RegisterServer2ResponseCollection(IEnumerable<RegisterServer2Response> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator RegisterServer2ResponseCollection(RegisterServer2Response[] values)
		{
			// A null array maps to an empty collection, so this conversion never returns null.
			if (values != null)
			{
				// The elements are copied by reference, so both the array and the collection point
				// to the same responses.
				return new RegisterServer2ResponseCollection(values);
			}
		
			return new RegisterServer2ResponseCollection();
		}
		
		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator RegisterServer2Response[](RegisterServer2ResponseCollection values)
		{
			if (values != null)
			{
				// A fresh array is returned, but it holds the same response objects.
				return values.ToArray();
			}
		
			// Null is preserved in this direction, so a round trip from null gives an empty
			// collection and then an empty array.
			return null;
		}

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Sizing the list up front to Count avoids regrowth during the loop.
			RegisterServer2ResponseCollection clone = new RegisterServer2ResponseCollection(this.Count);
		
			for (int ii = 0; ii < this.Count; ii++)
			{
				// TypeUtils.Clone returns object, so the result is cast back. A different runtime
				// type throws InvalidCastException.
				clone.Add((RegisterServer2Response)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
			}
		
			return clone;
		}
		#endregion
		#endregion		
	}
}
