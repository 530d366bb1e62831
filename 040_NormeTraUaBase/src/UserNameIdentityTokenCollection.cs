using System;

namespace NormeTra.UaBase
{
	#region UserNameIdentityTokenCollection Class
	#if !NET_1_1 && !NET_1_0
	[System.Runtime.Serialization.CollectionDataContract(Name="ListOfUserNameIdentityToken", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="UserNameIdentityToken")]
	#endif
	public class UserNameIdentityTokenCollection : System.Collections.Generic.List<UserNameIdentityToken>, ICloneable
	{
		#region Public Constructors
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public UserNameIdentityTokenCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public UserNameIdentityTokenCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified collection.
		/// </summary>
		public UserNameIdentityTokenCollection(System.Collections.Generic.IEnumerable<UserNameIdentityToken> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator UserNameIdentityTokenCollection(UserNameIdentityToken[] values)
		{
			if (values != null)
			{
				return new UserNameIdentityTokenCollection(values);
			}
			
			return new UserNameIdentityTokenCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator UserNameIdentityToken[](UserNameIdentityTokenCollection values)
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
			UserNameIdentityTokenCollection clone = new UserNameIdentityTokenCollection(Count);

			foreach (UserNameIdentityToken element in this)
			{
				clone.Add((UserNameIdentityToken)TypeUtils.Clone(element));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}
