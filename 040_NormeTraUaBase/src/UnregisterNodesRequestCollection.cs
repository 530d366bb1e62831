/*
 * Wraps UnregisterNodesRequest items in a list for data contract serialization under the names in
 * its attribute. Conversions move data between arrays and the collection, and Clone produces a new
 * list whose elements each come from TypeUtils.Clone.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace NormeTra.UaBase
{	
	[CollectionDataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", Name="ListOfUnregisterNodesRequest", ItemName="UnregisterNodesRequest")]
	public class UnregisterNodesRequestCollection : List<NormeTra.UaBase.UnregisterNodesRequest>, ICloneable
	{
		#region Constructors
		public UnregisterNodesRequestCollection() {}

		public UnregisterNodesRequestCollection(int capacity) : base(capacity) {}

		public UnregisterNodesRequestCollection(IEnumerable<NormeTra.UaBase.UnregisterNodesRequest> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
		public static implicit operator UnregisterNodesRequestCollection(UnregisterNodesRequest[] values)
		{
			// Null input is normalized to an empty collection, so the implicit conversion never
			// returns null.
			if (values != null)
			{
				return new UnregisterNodesRequestCollection(values);
			}
			
			return new UnregisterNodesRequestCollection();
		}

		/// <summary>
		/// Unlike the implicit conversion, this one returns null for a null collection instead of
		/// an empty array.
		/// </summary>
		public static explicit operator UnregisterNodesRequest[](UnregisterNodesRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion
		
		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			UnregisterNodesRequestCollection clone = new UnregisterNodesRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Elements keep their order, since index ii is read and appended in turn.
				clone.Add((UnregisterNodesRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
}
