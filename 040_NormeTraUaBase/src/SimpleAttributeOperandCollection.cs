using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region SimpleAttributeOperandCollection Class
    /// <summary>
    /// A collection of SimpleAttributeOperand objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfSimpleAttributeOperand", Namespace=Namespaces.OpcUaXsd, ItemName="SimpleAttributeOperand")]
    public class SimpleAttributeOperandCollection : List<SimpleAttributeOperand>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SimpleAttributeOperandCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public SimpleAttributeOperandCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public SimpleAttributeOperandCollection(IEnumerable<SimpleAttributeOperand> collection) : base (collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">An array to convert.</param>
        /// <returns>A collection of the specified values.</returns>
        public static implicit operator SimpleAttributeOperandCollection(SimpleAttributeOperand[] values)
        {
            // Null input becomes an empty collection rather than null.
            if (values != null)
            {
                return new SimpleAttributeOperandCollection(values);
            }
 
            return new SimpleAttributeOperandCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">A collection to convert.</param>
        /// <returns>An array with all elements in the collection.</returns>
        public static explicit operator SimpleAttributeOperand[](SimpleAttributeOperandCollection values)
        {
            // A null collection converts to null, not to an empty array, unlike the conversion in
            // the other direction.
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
            // The capacity matches the number of items the loop will add.
            SimpleAttributeOperandCollection clone = new SimpleAttributeOperandCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each SimpleAttributeOperand is cloned via TypeUtils.Clone, so the result is a
                // deep copy rather than a list of the same references.
                clone.Add((SimpleAttributeOperand)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
