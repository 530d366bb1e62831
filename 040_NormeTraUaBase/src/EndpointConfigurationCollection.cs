/*
 * Keeps endpoint configurations in a list that data contract serialization writes under the list
 * and item names in its attribute. Arrays convert to it implicitly and back explicitly, and Clone
 * copies it element by element through TypeUtils.Clone.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace NormeTra.UaBase
{	
	[CollectionDataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", Name="ListOfEndpointConfiguration", ItemName="EndpointConfiguration")]
	public class EndpointConfigurationCollection : List<NormeTra.UaSchema.EndpointConfiguration>, ICloneable
	{
		#region Constructors
		public EndpointConfigurationCollection() {}

		public EndpointConfigurationCollection(int capacity) : base(capacity) {}

		public EndpointConfigurationCollection(IEnumerable<NormeTra.UaSchema.EndpointConfiguration> collection) : base(collection) {}
		#endregion
		
		#region Static Operators
		public static implicit operator EndpointConfigurationCollection(NormeTra.UaSchema.EndpointConfiguration[] values)
		{
			// A null array becomes an empty collection, never null.
			if (values != null)
			{
				return new EndpointConfigurationCollection(values);
			}
			
			return new EndpointConfigurationCollection();
		}

		public static explicit operator NormeTra.UaSchema.EndpointConfiguration[](EndpointConfigurationCollection values)
		{
			if (values != null)
			{
				// ToArray gives a new array, but the elements in it are the same objects as in the
				// list.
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
			EndpointConfigurationCollection clone = new EndpointConfigurationCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each copy is cast back to EndpointConfiguration, so a result of another type
				// throws InvalidCastException.
				clone.Add((NormeTra.UaSchema.EndpointConfiguration)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
}
