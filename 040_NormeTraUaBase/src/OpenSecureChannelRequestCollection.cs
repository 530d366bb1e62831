using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of OpenSecureChannelRequests.
	/// </summary>
	[CollectionDataContract(Name = "ListOfOpenSecureChannelRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "OpenSecureChannelRequest")]
	public class OpenSecureChannelRequestCollection : List<OpenSecureChannelRequest>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public OpenSecureChannelRequestCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity. 
		/// </summary>
		public OpenSecureChannelRequestCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public OpenSecureChannelRequestCollection(IEnumerable<OpenSecureChannelRequest> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator OpenSecureChannelRequestCollection(OpenSecureChannelRequest[] values)
		{
			// A null array becomes an empty collection, so callers of the implicit conversion
			// never get null.
			if (values != null)
			{
				// The list copies the array's references, so the requests themselves are shared.
				return new OpenSecureChannelRequestCollection(values);
			}
		
			return new OpenSecureChannelRequestCollection();
		}
		
		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator OpenSecureChannelRequest[](OpenSecureChannelRequestCollection values)
		{
			if (values != null)
			{
				// ToArray allocates a new array, but the request objects in it are not copied.
				return values.ToArray();
			}
		
			// Null maps to null here, which does not match the implicit operator's empty result.
			return null;
		}

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Capacity equals the source Count, so the loop fills the list without reallocating.
			OpenSecureChannelRequestCollection clone = new OpenSecureChannelRequestCollection(this.Count);
		
			for (int ii = 0; ii < this.Count; ii++)
			{
				// The result of TypeUtils.Clone is cast back, and any other type throws
				// InvalidCastException.
				clone.Add((OpenSecureChannelRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
			}
		
			return clone;
		}
		#endregion
		#endregion		
	}
}
