using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of MdnsDiscoveryConfigurations.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMdnsDiscoveryConfiguration", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MdnsDiscoveryConfiguration")]
	public class MdnsDiscoveryConfigurationCollection : List<MdnsDiscoveryConfiguration>, ICloneable
	{
		#region Public Methods

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public MdnsDiscoveryConfigurationCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity. 
		/// </summary>
		public MdnsDiscoveryConfigurationCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public MdnsDiscoveryConfigurationCollection(IEnumerable<MdnsDiscoveryConfiguration> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MdnsDiscoveryConfigurationCollection(MdnsDiscoveryConfiguration[] values)
		{
			// A null array becomes an empty collection rather than null, so implicit conversion
			// never yields null. The reverse operator does not mirror this.
			if (values != null)
			{
				// The list copies the element references, so items stay shared with the source
				// array.
				return new MdnsDiscoveryConfigurationCollection(values);
			}
		
			return new MdnsDiscoveryConfigurationCollection();
		}
		
		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MdnsDiscoveryConfiguration[](MdnsDiscoveryConfigurationCollection values)
		{
			if (values != null)
			{
				// ToArray builds a new array, but the items in it are the same objects the
				// collection holds.
				return values.ToArray();
			}
		
			// A null collection gives back a null array, not an empty one.
			return null;
		}

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Presizing to Count means the list never has to grow while the copy loop adds items.
			MdnsDiscoveryConfigurationCollection clone = new MdnsDiscoveryConfigurationCollection(this.Count);
		
			for (int ii = 0; ii < this.Count; ii++)
			{
				// The cast throws InvalidCastException if TypeUtils.Clone returns an object of
				// another type.
				clone.Add((MdnsDiscoveryConfiguration)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
			}
		
			return clone;
		}
		#endregion
		#endregion		
	}
}
