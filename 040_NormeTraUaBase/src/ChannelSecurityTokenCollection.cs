using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of ChannelSecurityTokens.
	/// </summary>
	[CollectionDataContract(Name = "ListOfChannelSecurityToken", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ChannelSecurityToken")]
	public class ChannelSecurityTokenCollection : List<ChannelSecurityToken>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ChannelSecurityTokenCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity. 
		/// </summary>
		public ChannelSecurityTokenCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public ChannelSecurityTokenCollection(IEnumerable<ChannelSecurityToken> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ChannelSecurityTokenCollection(ChannelSecurityToken[] values)
		{
			// A null array yields an empty collection. Implicit conversion never produces null.
			if (values != null)
			{
				// Token references are copied, not the tokens, so both containers share them.
				return new ChannelSecurityTokenCollection(values);
			}
		
			return new ChannelSecurityTokenCollection();
		}
		
		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ChannelSecurityToken[](ChannelSecurityTokenCollection values)
		{
			if (values != null)
			{
				// The new array holds the same token instances as the collection.
				return values.ToArray();
			}
		
			// Unlike the implicit operator, a null collection gives null, not an empty array.
			return null;
		}

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Presizing to Count means adding the copies never triggers a resize.
			ChannelSecurityTokenCollection clone = new ChannelSecurityTokenCollection(this.Count);
		
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each token is passed to TypeUtils.Clone. The cast throws InvalidCastException if
				// the returned object is not a ChannelSecurityToken.
				clone.Add((ChannelSecurityToken)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
			}
		
			return clone;
		}
		#endregion
		#endregion		
	}
}
