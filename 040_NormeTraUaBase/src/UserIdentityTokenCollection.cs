using System;

namespace NormeTra.UaBase
{
	#region UserIdentityTokenCollection Class
	#if !NET_1_1 && !NET_1_0
	[System.Runtime.Serialization.CollectionDataContract(Name="ListOfUserIdentityToken", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="UserIdentityToken")]
	#endif
	public class UserIdentityTokenCollection : System.Collections.Generic.List<UserIdentityToken>, ICloneable
	{
		#region Public Constructors
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public UserIdentityTokenCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public UserIdentityTokenCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified collection.
		/// </summary>
		public UserIdentityTokenCollection(System.Collections.Generic.IEnumerable<UserIdentityToken> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator UserIdentityTokenCollection(UserIdentityToken[] values)
		{
			if (values != null)
			{
				return new UserIdentityTokenCollection(values);
			}
			
			return new UserIdentityTokenCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator UserIdentityToken[](UserIdentityTokenCollection values)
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
			UserIdentityTokenCollection clone = new UserIdentityTokenCollection(Count);

			foreach (UserIdentityToken element in this)
			{
				clone.Add((UserIdentityToken)TypeUtils.Clone(element));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}
