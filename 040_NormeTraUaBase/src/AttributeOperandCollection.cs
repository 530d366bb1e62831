using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region AttributeOperandCollection Class
    /// <summary>
    /// A collection of AttributeOperand objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfAttributeOperand", Namespace=Namespaces.OpcUaXsd, ItemName="AttributeOperand")]
    public class AttributeOperandCollection : List<AttributeOperand>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public AttributeOperandCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public AttributeOperandCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public AttributeOperandCollection(IEnumerable<AttributeOperand> collection) : base (collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">An array to convert.</param>
        /// <returns>A collection of the specified values.</returns>
        public static implicit operator AttributeOperandCollection(AttributeOperand[] values)
        {
            // A null array gives an empty collection, so the implicit conversion never returns
            // null.
            if (values != null)
            {
                return new AttributeOperandCollection(values);
            }
 
            return new AttributeOperandCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">A collection to convert.</param>
        /// <returns>An array with all elements in the collection.</returns>
        public static explicit operator AttributeOperand[](AttributeOperandCollection values)
        {
            // A null collection gives a null array; this differs from the array-to-collection
            // direction, which returns an empty collection.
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
            // The capacity is preset to Count because the loop adds one clone per source item.
            AttributeOperandCollection clone = new AttributeOperandCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each AttributeOperand is cloned through TypeUtils.Clone, so the copy holds no
                // reference to the source items.
                clone.Add((AttributeOperand)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
