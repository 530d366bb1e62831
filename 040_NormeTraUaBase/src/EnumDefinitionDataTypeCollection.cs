using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of EnumDefinition objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfEnumDefinition", Namespace = Namespaces.OpcUaXsd, ItemName = "EnumDefinition")]
    public class EnumDefinitionDataTypeCollection : List<EnumDefinitionDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public EnumDefinitionDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public EnumDefinitionDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the values from the enumerator (performs a shallow copy).
        /// </summary>
        /// <param name="collection">A collection to copy into the new collection.</param>
        public EnumDefinitionDataTypeCollection(IEnumerable<EnumDefinitionDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator EnumDefinitionDataTypeCollection(EnumDefinitionDataType[] values)
        {
            // The copy is shallow: the new collection holds the same element references as the
            // array.
            if (values != null)
            {
                return new EnumDefinitionDataTypeCollection(values);
            }

            // A null array yields an empty collection rather than null, so the implicit conversion
            // never returns null.
            return new EnumDefinitionDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator EnumDefinitionDataType[](EnumDefinitionDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null maps to null here, so a null array converted to a collection and back comes out
            // as an empty array of length 0, not null.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is preset to Count so adding the copies never regrows the list.
            EnumDefinitionDataTypeCollection clone = new EnumDefinitionDataTypeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The cast throws InvalidCastException if the copy is not an
                // EnumDefinitionDataType.
                clone.Add((EnumDefinitionDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
