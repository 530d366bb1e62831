namespace NormeTra.UaBase {
    
    
    /// <summary>
    ///CollectionDataType for EndpointUrlListDataType
    ///</summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfEndpointUrlListDataType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="EndpointUrlListDataType")]
    public class EndpointUrlListDataTypeCollection : System.Collections.Generic.List<EndpointUrlListDataType>, System.ICloneable
    {
        /// <summary>
        ///Initializes a new instance of the <see cref="EndpointUrlListDataTypeCollection"/> class.
        ///</summary>
        public EndpointUrlListDataTypeCollection()
        {
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="EndpointUrlListDataTypeCollection"/> class.
        ///</summary>
        /// <param name="capacity">The number of elements that the new list can initially store.</param>
        public EndpointUrlListDataTypeCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="EndpointUrlListDataTypeCollection"/> class.
        ///</summary>
        /// <param name="collection">The collection whose elements are copied to the new list.</param>
        public EndpointUrlListDataTypeCollection(System.Collections.Generic.IEnumerable<EndpointUrlListDataType> collection) : 
                base(collection)
        {
        }
        
        /// <summary>
        ///Implicit operator to convert array of EndpointUrlListDataType to EndpointUrlListDataTypeCollection.
        ///</summary>
        public static implicit operator EndpointUrlListDataTypeCollection(EndpointUrlListDataType[] values)
        {
            // A null array becomes an empty collection, not null, so code that takes the implicit
            // conversion can call Count or Add on the result without a null check.
            if (values != null)
            {
                // List copies the array's element references into its own storage, so later
                // resizing or reassigning slots in the source array does not change this
                // collection. The items themselves are shared with the array.
                return new EndpointUrlListDataTypeCollection(values);
            }
            else
            {
                // This is one half of an asymmetric round trip. Null converts to an empty
                // collection here, but the explicit operator below turns a null collection back
                // into null, so null never survives array to collection to array.
                return new EndpointUrlListDataTypeCollection();
            }
        }
        
        /// <summary>
        ///Explicit operator to convert a EndpointUrlListDataTypeCollection to an array of EndpointUrlListDataType.
        ///</summary>
        public static explicit operator EndpointUrlListDataType[](EndpointUrlListDataTypeCollection values)
        {
            // The result is the opposite of the implicit operator: a null collection yields a null
            // array, not an empty one, so callers must still handle null after converting back.
            if (values != null)
            {
                // ToArray allocates a new array of exactly Count elements; an empty collection
                // gives a zero-length array, not null.
                return values.ToArray();
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Clone exists for ICloneable. It returns a new list, and each element is passed through
        /// TypeUtils.Clone instead of copying the reference, so changing the clone's list or its
        /// items is meant not to touch this one.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count means the Add loop never grows the backing array. For 10 items,
            // one allocation of capacity 10 is made.
            EndpointUrlListDataTypeCollection clone = new EndpointUrlListDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast requires TypeUtils.Clone to return an EndpointUrlListDataType. Any
                // other non-null object throws InvalidCastException and no partial clone is
                // returned. The loop keeps the original order, so index ii in the clone matches
                // index ii here.
                clone.Add(((EndpointUrlListDataType)(TypeUtils.Clone(this[ii]))));
            }
            
            return clone;
        }
    }
    
    /// <summary>
    ///CollectionDataType for NetworkGroupDataType
    ///</summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfNetworkGroupDataType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NetworkGroupDataType")]
    public class NetworkGroupDataTypeCollection : System.Collections.Generic.List<NetworkGroupDataType>, System.ICloneable
    {
        /// <summary>
        ///Initializes a new instance of the <see cref="NetworkGroupDataTypeCollection"/> class.
        ///</summary>
        public NetworkGroupDataTypeCollection()
        {
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="NetworkGroupDataTypeCollection"/> class.
        ///</summary>
        /// <param name="capacity">The number of elements that the new list can initially store.</param>
        public NetworkGroupDataTypeCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="NetworkGroupDataTypeCollection"/> class.
        ///</summary>
        /// <param name="collection">The collection whose elements are copied to the new list.</param>
        public NetworkGroupDataTypeCollection(System.Collections.Generic.IEnumerable<NetworkGroupDataType> collection) : 
                base(collection)
        {
        }
        
        /// <summary>
        ///Implicit operator to convert array of NetworkGroupDataType to NetworkGroupDataTypeCollection.
        ///</summary>
        public static implicit operator NetworkGroupDataTypeCollection(NetworkGroupDataType[] values)
        {
            // Same null rule as the other collections: a null array gives an empty
            // NetworkGroupDataTypeCollection, never null.
            if (values != null)
            {
                return new NetworkGroupDataTypeCollection(values);
            }
            else
            {
                return new NetworkGroupDataTypeCollection();
            }
        }
        
        /// <summary>
        ///Explicit operator to convert a NetworkGroupDataTypeCollection to an array of NetworkGroupDataType.
        ///</summary>
        public static explicit operator NetworkGroupDataType[](NetworkGroupDataTypeCollection values)
        {
            // A null collection maps to a null array, so converting a null array in and back out
            // yields an empty array, not null.
            if (values != null)
            {
                return values.ToArray();
            }
            else
            {
                return null;
            }
        }
        
        public object Clone()
        {
            // The capacity equals the source Count, so a clone of an empty collection has capacity
            // 0 and the loop body never runs.
            NetworkGroupDataTypeCollection clone = new NetworkGroupDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The element order is preserved. If any item's clone is not a
                // NetworkGroupDataType, the cast throws and the half-built clone is discarded.
                clone.Add(((NetworkGroupDataType)(TypeUtils.Clone(this[ii]))));
            }
            
            return clone;
        }
    }
    
    /// <summary>
    ///CollectionDataType for SamplingIntervalDiagnosticsDataType
    ///</summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfSamplingIntervalDiagnosticsDataType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SamplingIntervalDiagnosticsDataType")]
    public class SamplingIntervalDiagnosticsDataTypeCollection : System.Collections.Generic.List<SamplingIntervalDiagnosticsDataType>, System.ICloneable
    {
        /// <summary>
        ///Initializes a new instance of the <see cref="SamplingIntervalDiagnosticsDataTypeCollection"/> class.
        ///</summary>
        public SamplingIntervalDiagnosticsDataTypeCollection()
        {
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="SamplingIntervalDiagnosticsDataTypeCollection"/> class.
        ///</summary>
        /// <param name="capacity">The number of elements that the new list can initially store.</param>
        public SamplingIntervalDiagnosticsDataTypeCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="SamplingIntervalDiagnosticsDataTypeCollection"/> class.
        ///</summary>
        /// <param name="collection">The collection whose elements are copied to the new list.</param>
        public SamplingIntervalDiagnosticsDataTypeCollection(System.Collections.Generic.IEnumerable<SamplingIntervalDiagnosticsDataType> collection) : 
                base(collection)
        {
        }
        
        /// <summary>
        ///Implicit operator to convert array of SamplingIntervalDiagnosticsDataType to SamplingIntervalDiagnosticsDataTypeCollection.
        ///</summary>
        public static implicit operator SamplingIntervalDiagnosticsDataTypeCollection(SamplingIntervalDiagnosticsDataType[] values)
        {
            // A null array is normalized to an empty collection here; serializers and callers then
            // see zero items rather than a missing list.
            if (values != null)
            {
                return new SamplingIntervalDiagnosticsDataTypeCollection(values);
            }
            else
            {
                return new SamplingIntervalDiagnosticsDataTypeCollection();
            }
        }
        
        /// <summary>
        ///Explicit operator to convert a SamplingIntervalDiagnosticsDataTypeCollection to an array of SamplingIntervalDiagnosticsDataType.
        ///</summary>
        public static explicit operator SamplingIntervalDiagnosticsDataType[](SamplingIntervalDiagnosticsDataTypeCollection values)
        {
            // Null is passed through as null rather than an empty array, unlike the opposite
            // conversion.
            if (values != null)
            {
                return values.ToArray();
            }
            else
            {
                return null;
            }
        }
        
        public object Clone()
        {
            SamplingIntervalDiagnosticsDataTypeCollection clone = new SamplingIntervalDiagnosticsDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each diagnostics entry goes through TypeUtils.Clone and must come back as
                // SamplingIntervalDiagnosticsDataType, or the cast throws.
                clone.Add(((SamplingIntervalDiagnosticsDataType)(TypeUtils.Clone(this[ii]))));
            }
            
            return clone;
        }
    }
    
    /// <summary>
    ///CollectionDataType for ServerDiagnosticsSummaryDataType
    ///</summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfServerDiagnosticsSummaryDataType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ServerDiagnosticsSummaryDataType")]
    public class ServerDiagnosticsSummaryDataTypeCollection : System.Collections.Generic.List<ServerDiagnosticsSummaryDataType>, System.ICloneable
    {
        /// <summary>
        ///Initializes a new instance of the <see cref="ServerDiagnosticsSummaryDataTypeCollection"/> class.
        ///</summary>
        public ServerDiagnosticsSummaryDataTypeCollection()
        {
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="ServerDiagnosticsSummaryDataTypeCollection"/> class.
        ///</summary>
        /// <param name="capacity">The number of elements that the new list can initially store.</param>
        public ServerDiagnosticsSummaryDataTypeCollection(int capacity) : 
                base(capacity)
        {
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="ServerDiagnosticsSummaryDataTypeCollection"/> class.
        ///</summary>
        /// <param name="collection">The collection whose elements are copied to the new list.</param>
        public ServerDiagnosticsSummaryDataTypeCollection(System.Collections.Generic.IEnumerable<ServerDiagnosticsSummaryDataType> collection) : 
                base(collection)
        {
        }
        
        /// <summary>
        ///Implicit operator to convert array of ServerDiagnosticsSummaryDataType to ServerDiagnosticsSummaryDataTypeCollection.
        ///</summary>
        public static implicit operator ServerDiagnosticsSummaryDataTypeCollection(ServerDiagnosticsSummaryDataType[] values)
        {
            // A null array yields an empty collection; only the reverse operator produces null.
            if (values != null)
            {
                return new ServerDiagnosticsSummaryDataTypeCollection(values);
            }
            else
            {
                return new ServerDiagnosticsSummaryDataTypeCollection();
            }
        }
        
        /// <summary>
        ///Explicit operator to convert a ServerDiagnosticsSummaryDataTypeCollection to an array of ServerDiagnosticsSummaryDataType.
        ///</summary>
        public static explicit operator ServerDiagnosticsSummaryDataType[](ServerDiagnosticsSummaryDataTypeCollection values)
        {
            // Because this conversion is explicit, a cast is needed to get an array back, while
            // the array to collection direction happens silently.
            if (values != null)
            {
                return values.ToArray();
            }
            else
            {
                return null;
            }
        }
        
        public object Clone()
        {
            ServerDiagnosticsSummaryDataTypeCollection clone = new ServerDiagnosticsSummaryDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // The order and count match the source. The cast fails if TypeUtils.Clone returns
                // another type for any item.
                clone.Add(((ServerDiagnosticsSummaryDataType)(TypeUtils.Clone(this[ii]))));
            }
            
            return clone;
        }
    }
}
