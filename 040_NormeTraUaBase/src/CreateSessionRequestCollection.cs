using System;

namespace NormeTra.UaBase
{
	#region CreateSessionRequestCollection Class
	#if !NET_1_1 && !NET_1_0
	[System.Runtime.Serialization.CollectionDataContract(Name="ListOfCreateSessionRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="CreateSessionRequest")]
	#endif
	public class CreateSessionRequestCollection : System.Collections.Generic.List<CreateSessionRequest>, ICloneable
	{
		#region Public Constructors
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public CreateSessionRequestCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public CreateSessionRequestCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified collection.
		/// </summary>
		public CreateSessionRequestCollection(System.Collections.Generic.IEnumerable<CreateSessionRequest> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator CreateSessionRequestCollection(CreateSessionRequest[] values)
		{
			if (values != null)
			{
				return new CreateSessionRequestCollection(values);
			}
			
			return new CreateSessionRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator CreateSessionRequest[](CreateSessionRequestCollection values)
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
			CreateSessionRequestCollection clone = new CreateSessionRequestCollection(Count);

			foreach (CreateSessionRequest element in this)
			{
				clone.Add((CreateSessionRequest)TypeUtils.Clone(element));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}
