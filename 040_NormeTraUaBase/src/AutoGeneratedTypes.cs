#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace NormeTra.UaBase
{
    #region TranslateBrowsePathsToNodeIdsRequestCollection Class
	/// <summary>
	/// A collection of TranslateBrowsePathsToNodeIdsRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfTranslateBrowsePathsToNodeIdsRequest", Namespace = Namespaces.OpcUaXsd, ItemName="TranslateBrowsePathsToNodeIdsRequest")]
	#if NET_4_5
	#pragma warning disable 1591
	#endif
	public class TranslateBrowsePathsToNodeIdsRequestCollection : List<TranslateBrowsePathsToNodeIdsRequest>, ICloneable
	{
		#region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
		public TranslateBrowsePathsToNodeIdsRequestCollection() {}
		
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
		public TranslateBrowsePathsToNodeIdsRequestCollection(int capacity) : base(capacity) {}
		
        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
		public TranslateBrowsePathsToNodeIdsRequestCollection(IEnumerable<TranslateBrowsePathsToNodeIdsRequest> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
		public static implicit operator TranslateBrowsePathsToNodeIdsRequestCollection(TranslateBrowsePathsToNodeIdsRequest[] values)
		{
			if (values != null)
			{
				return new TranslateBrowsePathsToNodeIdsRequestCollection(values);
			}
			
			return new TranslateBrowsePathsToNodeIdsRequestCollection();
		}
		
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
		public static explicit operator TranslateBrowsePathsToNodeIdsRequest[](TranslateBrowsePathsToNodeIdsRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion

		#region ICloneable Methods

        /// <inheritdoc />
		public object Clone()
		{
			var clone = new TranslateBrowsePathsToNodeIdsRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((TranslateBrowsePathsToNodeIdsRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#if NET_4_5
	#pragma warning restore 1591
	#endif
	#endregion
	
	#region TranslateBrowsePathsToNodeIdsResponseCollection Class
	/// <summary>
	/// A collection of TranslateBrowsePathsToNodeIdsResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfTranslateBrowsePathsToNodeIdsResponse", Namespace = Namespaces.OpcUaXsd, ItemName="TranslateBrowsePathsToNodeIdsResponse")]
	#if NET_4_5
	#pragma warning disable 1591
	#endif
	public class TranslateBrowsePathsToNodeIdsResponseCollection : List<TranslateBrowsePathsToNodeIdsResponse>, ICloneable
	{
		#region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
		public TranslateBrowsePathsToNodeIdsResponseCollection() {}
		
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
		public TranslateBrowsePathsToNodeIdsResponseCollection(int capacity) : base(capacity) {}
		
        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
		public TranslateBrowsePathsToNodeIdsResponseCollection(IEnumerable<TranslateBrowsePathsToNodeIdsResponse> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
		public static implicit operator TranslateBrowsePathsToNodeIdsResponseCollection(TranslateBrowsePathsToNodeIdsResponse[] values)
		{
			if (values != null)
			{
				return new TranslateBrowsePathsToNodeIdsResponseCollection(values);
			}

			return new TranslateBrowsePathsToNodeIdsResponseCollection();
		}
		
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
		public static explicit operator TranslateBrowsePathsToNodeIdsResponse[](TranslateBrowsePathsToNodeIdsResponseCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion

		#region ICloneable Methods

        /// <inheritdoc />
		public object Clone()
		{
			var clone = new TranslateBrowsePathsToNodeIdsResponseCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((TranslateBrowsePathsToNodeIdsResponse)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#if NET_4_5
	#pragma warning restore 1591
	#endif
	#endregion
	
	#region RegisterNodesRequestCollection Class
	/// <summary>
	/// A collection of RegisterNodesRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfRegisterNodesRequest", Namespace = Namespaces.OpcUaXsd, ItemName="RegisterNodesRequest")]
	#if NET_4_5
	#pragma warning disable 1591
	#endif
	public class RegisterNodesRequestCollection : List<RegisterNodesRequest>, ICloneable
	{
		#region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
		public RegisterNodesRequestCollection() {}
		
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
		public RegisterNodesRequestCollection(int capacity) : base(capacity) {}
		
        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
		public RegisterNodesRequestCollection(IEnumerable<RegisterNodesRequest> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
		public static implicit operator RegisterNodesRequestCollection(RegisterNodesRequest[] values)
		{
			if (values != null)
			{
				return new RegisterNodesRequestCollection(values);
			}

			return new RegisterNodesRequestCollection();
		}
		
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
		public static explicit operator RegisterNodesRequest[](RegisterNodesRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion

		#region ICloneable Methods

        /// <inheritdoc />
		public object Clone()
		{
			var clone = new RegisterNodesRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((RegisterNodesRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#if NET_4_5
	#pragma warning restore 1591
	#endif
	#endregion

}
