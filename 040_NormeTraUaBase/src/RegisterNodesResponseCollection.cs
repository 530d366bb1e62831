/*
 * Holds RegisterNodesResponse items in a list that data contract serialization reads and writes as
 * ListOfRegisterNodesResponse, with one RegisterNodesResponse element per item. Callers can assign
 * an array directly, cast back to an array, or take a copy through Clone.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace NormeTra.UaBase
{	
	/// <summary>
	/// Changing Name or ItemName changes the serialized element names.
	/// </summary>
	[CollectionDataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", Name="ListOfRegisterNodesResponse", ItemName="RegisterNodesResponse")]
	public class RegisterNodesResponseCollection : List<NormeTra.UaBase.RegisterNodesResponse>, ICloneable
	{
		#region Constructors
		public RegisterNodesResponseCollection() {}

		public RegisterNodesResponseCollection(int capacity) : base(capacity) {}

		public RegisterNodesResponseCollection(IEnumerable<NormeTra.UaBase.RegisterNodesResponse> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
		public static implicit operator RegisterNodesResponseCollection(RegisterNodesResponse[] values)
		{
			if (values != null)
			{
				return new RegisterNodesResponseCollection(values);
			}
			
			return new RegisterNodesResponseCollection();
		}

		public static explicit operator RegisterNodesResponse[](RegisterNodesResponseCollection values)
		{
			if (values != null)
			{
				// Only a null collection maps to null; an empty one gives an empty array.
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
			// Passing Count as capacity lets the loop add every copy without the list regrowing.
			RegisterNodesResponseCollection clone = new RegisterNodesResponseCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((RegisterNodesResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
}
