using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of RegisterServer2Requests.
	/// </summary>
	[CollectionDataContract(Name = "ListOfRegisterServer2Request", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "RegisterServer2Request")]
	public class RegisterServer2RequestCollection : List<RegisterServer2Request>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public RegisterServer2RequestCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity. 
		/// </summary>
		public RegisterServer2RequestCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public RegisterServer2RequestCollection(IEnumerable<RegisterServer2Request> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator RegisterServer2RequestCollection(RegisterServer2Request[] values)
		{
			// A null array becomes an empty collection, never null. Callers can enumerate the
			// result without a null check.
			if (values != null)
			{
				// Only the references are copied, so the requests are shared with the array.
				return new RegisterServer2RequestCollection(values);
			}
		
			return new RegisterServer2RequestCollection();
		}
		
		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator RegisterServer2Request[](RegisterServer2RequestCollection values)
		{
			if (values != null)
			{
				// The array is new, but its items are the collection's own request objects.
				return values.ToArray();
			}
		
			// This keeps null as null, unlike the implicit conversion, which turns a null array
			// into an empty collection.
			return null;
		}

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Capacity is set to the source Count, so adding the cloned items causes no
			// reallocation.
			RegisterServer2RequestCollection clone = new RegisterServer2RequestCollection(this.Count);
		
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each item goes through TypeUtils.Clone and is cast back. A result of another
				// type throws InvalidCastException.
				clone.Add((RegisterServer2Request)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
			}
		
			return clone;
		}
		#endregion
		#endregion		
	}
}
