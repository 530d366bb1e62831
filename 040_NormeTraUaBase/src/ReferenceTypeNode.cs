#region Using Directives
using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;

using NormeTra.UaBase;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaBase
{
    #region ReferenceTypeNodeCollection Class
    #if (!OPCUA_EXCLUDE_ReferenceTypeNodeCollection)
    /// <summary>
    /// A collection of ReferenceTypeNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReferenceTypeNode", Namespace = Namespaces.OpcUaXsd, ItemName = "ReferenceTypeNode")]
    public class ReferenceTypeNodeCollection : List<ReferenceTypeNode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReferenceTypeNodeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ReferenceTypeNodeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ReferenceTypeNodeCollection(IEnumerable<ReferenceTypeNode> collection) : base(collection) {}
        #endregion

        #region Public Static Functions
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReferenceTypeNodeCollection(ReferenceTypeNode[] values)
        {
            if (values != null) return new ReferenceTypeNodeCollection(values);
            return new ReferenceTypeNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReferenceTypeNode[](ReferenceTypeNodeCollection values)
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
            ReferenceTypeNodeCollection clone = new ReferenceTypeNodeCollection(this.Count);

        	for (int ii = 0; ii < this.Count; ii++)
        	{
        		clone.Add((ReferenceTypeNode)TypeUtils.Clone(this[ii]));
        	}

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region MethodNodeCollection Class
    #if (!OPCUA_EXCLUDE_MethodNodeCollection)
    /// <summary>
    /// A collection of MethodNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMethodNode", Namespace = Namespaces.OpcUaXsd, ItemName = "MethodNode")]
    public class MethodNodeCollection : List<MethodNode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public MethodNodeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public MethodNodeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public MethodNodeCollection(IEnumerable<MethodNode> collection) : base(collection) {}
        #endregion

        #region Public Static Functions
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator MethodNodeCollection(MethodNode[] values)
        {
            if (values != null) return new MethodNodeCollection(values);
            return new MethodNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator MethodNode[](MethodNodeCollection values)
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
            MethodNodeCollection clone = new MethodNodeCollection(this.Count);

        	for (int ii = 0; ii < this.Count; ii++)
        	{
        		clone.Add((MethodNode)TypeUtils.Clone(this[ii]));
        	}

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ViewNodeCollection Class
    #if (!OPCUA_EXCLUDE_ViewNodeCollection)
    /// <summary>
    /// A collection of ViewNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfViewNode", Namespace = Namespaces.OpcUaXsd, ItemName = "ViewNode")]
    public class ViewNodeCollection : List<ViewNode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ViewNodeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ViewNodeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ViewNodeCollection(IEnumerable<ViewNode> collection) : base(collection) {}
        #endregion

        #region Public Static Functions
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ViewNodeCollection(ViewNode[] values)
        {
            if (values != null) return new ViewNodeCollection(values);
            return new ViewNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ViewNode[](ViewNodeCollection values)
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
            ViewNodeCollection clone = new ViewNodeCollection(this.Count);

        	for (int ii = 0; ii < this.Count; ii++)
        	{
        		clone.Add((ViewNode)TypeUtils.Clone(this[ii]));
        	}

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
