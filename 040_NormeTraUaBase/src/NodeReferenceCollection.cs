using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of NodeReference objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfNodeReference", Namespace = Namespaces.OpcUaXsd, ItemName = "NodeReference")]
    public class NodeReferenceCollection : List<NodeReference>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public NodeReferenceCollection()
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public NodeReferenceCollection(int capacity) : base(capacity)
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public NodeReferenceCollection(IEnumerable<NodeReference> collection) : base(collection)
        {
        }
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator NodeReferenceCollection(NodeReference[] values)
        {
            // A null array becomes an empty collection rather than null, so callers converting
            // from arrays never have to test the result for null.
            if (values != null)
            {
                return new NodeReferenceCollection(values);
            }
            
            return new NodeReferenceCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NodeReference[](NodeReferenceCollection values)
        {
            // Unlike the implicit conversion from an array, a null collection converts back to a
            // null array, so the two conversions are not symmetric.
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
            // The capacity is preset to the current count, so adding the copied items never forces
            // the list to grow.
            NodeReferenceCollection clone = new NodeReferenceCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each item is copied through TypeUtils.Clone, so the clone shares no
                // NodeReference instances with the original.
                clone.Add((NodeReference)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
