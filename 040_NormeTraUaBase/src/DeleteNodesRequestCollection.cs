/*
 * Stores DeleteNodesRequest items in a list that serializes as ListOfDeleteNodesRequest, with
 * conversions from and to arrays and an element-wise Clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace NormeTra.UaBase
{
	#region DeleteNodesRequestCollection Class
	/// <summary>
	/// A collection of DeleteNodesRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfDeleteNodesRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="DeleteNodesRequest")]
	public class DeleteNodesRequestCollection : List<DeleteNodesRequest>, ICloneable
	{
		#region Constructors
		public DeleteNodesRequestCollection() {}

		public DeleteNodesRequestCollection(int capacity) : base(capacity) {}

		public DeleteNodesRequestCollection(IEnumerable<DeleteNodesRequest> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// This implicit conversion never returns null: a null array produces an empty collection.
		/// </summary>
		public static implicit operator DeleteNodesRequestCollection(DeleteNodesRequest[] values)
		{
			if (values != null)
			{
				return new DeleteNodesRequestCollection(values);
			}

			return new DeleteNodesRequestCollection();
		}

		public static explicit operator DeleteNodesRequest[](DeleteNodesRequestCollection values)
		{
			// Null passes through as null, so an empty collection and a null one give different
			// results: an empty array versus null.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}
		#endregion
		
		#region ICloneable Members

		public object Clone()
		{
			DeleteNodesRequestCollection clone = new DeleteNodesRequestCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				// The cast throws at runtime if TypeUtils.Clone returns anything other than a
				// DeleteNodesRequest. Each copy lands at the same index as its source.
				clone.Add((DeleteNodesRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
