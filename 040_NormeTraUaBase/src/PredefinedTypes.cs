using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	#region AggregateFilterResultCollection Class
	#if (!OPCUA_EXCLUDE_AggregateFilterResultCollection)

	/// <summary>
	/// A collection of AggregateFilterResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAggregateFilterResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AggregateFilterResult")]
	public class AggregateFilterResultCollection : System.Collections.Generic.List<AggregateFilterResult>, ICloneable
	{
		#region Constructors - [#REGION#]
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public AggregateFilterResultCollection()
		{
		}

		/// <summary>
		/// Initializes the collection with a capacity.
		/// </summary>
		public AggregateFilterResultCollection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public AggregateFilterResultCollection(System.Collections.Generic.IEnumerable<AggregateFilterResult> collection) : base(collection)
		{
		}
		#endregion
		
		#region Static Operators - [#REGION#]
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator AggregateFilterResultCollection(AggregateFilterResult[] values)
		{
			if (values != null)
			{
				return new AggregateFilterResultCollection(values);
			}

			return new AggregateFilterResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator AggregateFilterResult[](AggregateFilterResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			AggregateFilterResultCollection clone = new AggregateFilterResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((AggregateFilterResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endif
	#endregion
	
	#region MonitoringParametersCollection Class
	#if (!OPCUA_EXCLUDE_MonitoringParametersCollection)

	/// <summary>
	/// A collection of MonitoringParameters objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMonitoringParameters", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MonitoringParameters")]
	public class MonitoringParametersCollection : System.Collections.Generic.List<MonitoringParameters>, ICloneable
	{
		#region Constructors - [#REGION#]
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public MonitoringParametersCollection()
		{
		}

		/// <summary>
		/// Initializes the collection with a capacity.
		/// </summary>
		public MonitoringParametersCollection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public MonitoringParametersCollection(System.Collections.Generic.IEnumerable<MonitoringParameters> collection) : base(collection)
		{
		}
		#endregion
		
		#region Static Operators - [#REGION#]
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MonitoringParametersCollection(MonitoringParameters[] values)
		{
			if (values != null)
			{
				return new MonitoringParametersCollection(values);
			}

			return new MonitoringParametersCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MonitoringParameters[](MonitoringParametersCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			MonitoringParametersCollection clone = new MonitoringParametersCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((MonitoringParameters)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endif
	#endregion
	
	#region CreateMonitoredItemsRequestCollection Class
	#if (!OPCUA_EXCLUDE_CreateMonitoredItemsRequestCollection)

	/// <summary>
	/// A collection of CreateMonitoredItemsRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCreateMonitoredItemsRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateMonitoredItemsRequest")]
	public class CreateMonitoredItemsRequestCollection : System.Collections.Generic.List<CreateMonitoredItemsRequest>, ICloneable
	{
		#region Constructors - [#REGION#]
		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public CreateMonitoredItemsRequestCollection()
		{
		}

		/// <summary>
		/// Initializes the collection with a capacity.
		/// </summary>
		public CreateMonitoredItemsRequestCollection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public CreateMonitoredItemsRequestCollection(System.Collections.Generic.IEnumerable<CreateMonitoredItemsRequest> collection) : base(collection)
		{
		}
		#endregion
		
		#region Static Operators - [#REGION#]
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator CreateMonitoredItemsRequestCollection(CreateMonitoredItemsRequest[] values)
		{
			if (values != null)
			{
				return new CreateMonitoredItemsRequestCollection(values);
			}

			return new CreateMonitoredItemsRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator CreateMonitoredItemsRequest[](CreateMonitoredItemsRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			CreateMonitoredItemsRequestCollection clone = new CreateMonitoredItemsRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((CreateMonitoredItemsRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endif
	#endregion
}
