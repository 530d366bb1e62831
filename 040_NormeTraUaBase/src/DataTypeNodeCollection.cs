#region Using Directives
using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaBase
{
    #region DataTypeNodeCollection Class
    #if (!OPCUA_EXCLUDE_DataTypeNodeCollection)
    /// <summary>
    /// A collection of DataTypeNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDataTypeNode", Namespace = Namespaces.OpcUaXsd, ItemName = "DataTypeNode")]
    public class DataTypeNodeCollection : List<DataTypeNode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DataTypeNodeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public DataTypeNodeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public DataTypeNodeCollection(IEnumerable<DataTypeNode> collection) : base(collection) {}
        #endregion

        #region Public Static Functions
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator DataTypeNodeCollection(DataTypeNode[] values)
        {
            if (values != null) return new DataTypeNodeCollection(values);
            return new DataTypeNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator DataTypeNode[](DataTypeNodeCollection values)
        {
            if (values != null) return values.ToArray();
            return null;
        }
        #endregion
        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            DataTypeNodeCollection clone = new DataTypeNodeCollection(this.Count);

        	for (int ii = 0; ii < this.Count; ii++)
        	{
        		clone.Add((DataTypeNode)TypeUtils.Clone(this[ii]));
        	}

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
