/*
 * Wraps AddReferencesResponse items in a list serialized as ListOfAddReferencesResponse. Callers
 * can pass arrays where the collection is expected, and Clone copies it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace NormeTra.UaBase
{
	#region AddReferencesResponseCollection Class
	/// <summary>
	/// A collection of AddReferencesResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddReferencesResponse", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AddReferencesResponse")]
	public class AddReferencesResponseCollection : List<AddReferencesResponse>, ICloneable
	{
		#region Constructors
		public AddReferencesResponseCollection() {}

		public AddReferencesResponseCollection(int capacity) : base(capacity) {}

		public AddReferencesResponseCollection(IEnumerable<AddReferencesResponse> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converting a null array gives an empty collection rather than null; a non-null array is
		/// copied into the new list in order.
		/// </summary>
		public static implicit operator AddReferencesResponseCollection(AddReferencesResponse[] values)
		{
			if (values != null)
			{
				return new AddReferencesResponseCollection(values);
			}

			return new AddReferencesResponseCollection();
		}

		public static explicit operator AddReferencesResponse[](AddReferencesResponseCollection values)
		{
			// ToArray returns a new array, so later changes to the collection do not show in it; a
			// null collection yields null.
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
			AddReferencesResponseCollection clone = new AddReferencesResponseCollection(Count);

			// Elements are copied in index order, so the clone keeps the original ordering.
			for (int ii = 0; ii < Count; ii++)
			{
				clone.Add((AddReferencesResponse)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
