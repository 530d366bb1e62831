using System;

namespace NormeTra.UaBase
{
	#region AnonymousIdentityTokenCollection Class
	#if !NET_1_1 && !NET_1_0
	[System.Runtime.Serialization.CollectionDataContract(Name="ListOfAnonymousIdentityToken", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AnonymousIdentityToken")]
	#endif
	public class AnonymousIdentityTokenCollection : System.Collections.Generic.List<AnonymousIdentityToken>, ICloneable
	{
		#region Public Constructors
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public AnonymousIdentityTokenCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public AnonymousIdentityTokenCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with the specified collection.
		/// </summary>
		public AnonymousIdentityTokenCollection(System.Collections.Generic.IEnumerable<AnonymousIdentityToken> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator AnonymousIdentityTokenCollection(AnonymousIdentityToken[] values)
		{
			if (values != null)
			{
				return new AnonymousIdentityTokenCollection(values);
			}
			
			return new AnonymousIdentityTokenCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator AnonymousIdentityToken[](AnonymousIdentityTokenCollection values)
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
			AnonymousIdentityTokenCollection clone = new AnonymousIdentityTokenCollection(Count);

			foreach (AnonymousIdentityToken element in this)
			{
				clone.Add((AnonymousIdentityToken)TypeUtils.Clone(element));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}
