#region Using Directives
using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaBase
{
    #region ReferenceNodeCollection Class
    #if (!OPCUA_EXCLUDE_ReferenceNodeCollection)
    /// <summary>
    /// A collection of ReferenceNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReferenceNode", Namespace = Namespaces.OpcUaXsd, ItemName = "ReferenceNode")]
    public class ReferenceNodeCollection : List<ReferenceNode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReferenceNodeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReferenceNodeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ReferenceNodeCollection(IEnumerable<ReferenceNode> collection) : base(collection) {}
        #endregion

        #region Public Static Functions
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReferenceNodeCollection(ReferenceNode[] values)
        {
            if (values != null) return new ReferenceNodeCollection(values);
            return new ReferenceNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReferenceNode[](ReferenceNodeCollection values)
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
            ReferenceNodeCollection clone = new ReferenceNodeCollection(this.Count);

        	for (int ii = 0; ii < this.Count; ii++)
        	{
        		clone.Add((ReferenceNode)TypeUtils.Clone(this[ii]));
        	}

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
