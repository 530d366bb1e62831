using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	#region FindServersOnNetworkRequestCollection Class
	#if !NET_1_1 && !NET_1_0 && !NETCF_1_0 && !NET_STANDARD
	[System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfFindServersOnNetworkRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="FindServersOnNetworkRequest")]
	#endif
	public class FindServersOnNetworkRequestCollection : List<FindServersOnNetworkRequest>, ICloneable
	{
		#region Public Methods
		/// <remarks>
		/// Initializes an empty collection.
		/// </remarks>
		public FindServersOnNetworkRequestCollection() {}

		/// <remarks>
		/// Initializes the collection with the specified capacity.
		/// </remarks>
		public FindServersOnNetworkRequestCollection(int capacity) : base(capacity) {}

		/// <remarks>
		/// Initializes the collection with the values from another collection.
		/// </remarks>
		public FindServersOnNetworkRequestCollection(IEnumerable<FindServersOnNetworkRequest> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <remarks>
		/// Converts an array to a collection.
		/// </remarks>
		public static implicit operator FindServersOnNetworkRequestCollection(FindServersOnNetworkRequest[] values)
		{
			if (values != null)
			{
				return new FindServersOnNetworkRequestCollection(values);
			}
			
			return new FindServersOnNetworkRequestCollection();
		}

		/// <remarks>
		/// Converts a collection to an array.
		/// </remarks>
		public static explicit operator FindServersOnNetworkRequest[](FindServersOnNetworkRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion

		#region ICloneable Members
		/// <remarks>
		/// Creates a deep copy of the collection.
		/// </remarks>
		public object Clone()
		{
			FindServersOnNetworkRequestCollection clone = new FindServersOnNetworkRequestCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((FindServersOnNetworkRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion

	#region FindServersOnNetworkResponseCollection Class
	#if !NET_1_1 && !NET_1_0 && !NETCF_1_0 && !NET_STANDARD
	[System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfFindServersOnNetworkResponse", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="FindServersOnNetworkResponse")]
	#endif
	public class FindServersOnNetworkResponseCollection : List<FindServersOnNetworkResponse>, ICloneable
	{
		#region Public Methods
		/// <remarks>
		/// Initializes an empty collection.
		/// </remarks>
		public FindServersOnNetworkResponseCollection() {}

		/// <remarks>
		/// Initializes the collection with the specified capacity.
		/// </remarks>
		public FindServersOnNetworkResponseCollection(int capacity) : base(capacity) {}

		/// <remarks>
		/// Initializes the collection with the values from another collection.
		/// </remarks>
		public FindServersOnNetworkResponseCollection(IEnumerable<FindServersOnNetworkResponse> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <remarks>
		/// Converts an array to a collection.
		/// </remarks>
		public static implicit operator FindServersOnNetworkResponseCollection(FindServersOnNetworkResponse[] values)
		{
			if (values != null)
			{
				return new FindServersOnNetworkResponseCollection(values);
			}
			
			return new FindServersOnNetworkResponseCollection();
		}

		/// <remarks>
		/// Converts a collection to an array.
		/// </remarks>
		public static explicit operator FindServersOnNetworkResponse[](FindServersOnNetworkResponseCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion

		#region ICloneable Members
		/// <remarks>
		/// Creates a deep copy of the collection.
		/// </remarks>
		public object Clone()
		{
			FindServersOnNetworkResponseCollection clone = new FindServersOnNetworkResponseCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((FindServersOnNetworkResponse)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
