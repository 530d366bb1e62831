/*
 * Holds AddReferencesRequest items in a list that data contract serialization writes as
 * ListOfAddReferencesRequest, with one AddReferencesRequest element per item. It converts to and
 * from plain arrays, and Clone copies it element by element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace NormeTra.UaBase
{
	#region AddReferencesRequestCollection Class
	/// <summary>
	/// A collection of AddReferencesRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddReferencesRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AddReferencesRequest")]
	public class AddReferencesRequestCollection : List<AddReferencesRequest>, ICloneable
	{
		#region Constructors
		public AddReferencesRequestCollection() {}

		public AddReferencesRequestCollection(int capacity) : base(capacity) {}

		public AddReferencesRequestCollection(IEnumerable<AddReferencesRequest> collection) : base(collection) {}
		#endregion

		#region Static Operators
		public static implicit operator AddReferencesRequestCollection(AddReferencesRequest[] values)
		{
			// A null array becomes an empty collection, never null, so callers can iterate the
			// result without a check.
			if (values != null)
			{
				return new AddReferencesRequestCollection(values);
			}

			return new AddReferencesRequestCollection();
		}

		public static explicit operator AddReferencesRequest[](AddReferencesRequestCollection values)
		{
			// Unlike the implicit direction, a null collection maps back to a null array.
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
			// Capacity is preset to Count so adding the copies does not regrow the list.
			AddReferencesRequestCollection clone = new AddReferencesRequestCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				clone.Add((AddReferencesRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
