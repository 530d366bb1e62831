using System;

namespace NormeTra.UaBase
{
	#region CreateSessionResponseCollection Class
	#if !NET_1_1 && !NET_1_0
	[System.Runtime.Serialization.CollectionDataContract(Name="ListOfCreateSessionResponse", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="CreateSessionResponse")]
	#endif
	public class CreateSessionResponseCollection : System.Collections.Generic.List<CreateSessionResponse>, ICloneable
	{
		#region Public Constructors
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public CreateSessionResponseCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public CreateSessionResponseCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified collection.
		/// </summary>
		public CreateSessionResponseCollection(System.Collections.Generic.IEnumerable<CreateSessionResponse> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator CreateSessionResponseCollection(CreateSessionResponse[] values)
		{
			if (values != null)
			{
				return new CreateSessionResponseCollection(values);
			}
			
			return new CreateSessionResponseCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator CreateSessionResponse[](CreateSessionResponseCollection values)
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
			CreateSessionResponseCollection clone = new CreateSessionResponseCollection(Count);

			foreach (CreateSessionResponse element in this)
			{
				clone.Add((CreateSessionResponse)TypeUtils.Clone(element));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}
