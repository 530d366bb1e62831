using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of Bytes.
    /// </summary>
    [CollectionDataContract(Name = "ListOfByte", Namespace = Namespaces.OpcUaXsd, ItemName="Byte")]
    public class ByteCollection : List<byte>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ByteCollection"/> class.
        /// </summary>
        public ByteCollection()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ByteCollection"/> class.
        /// </summary>
        public ByteCollection(IEnumerable<byte> values)
            : base(values)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ByteCollection"/> class.
        /// </summary>
        public ByteCollection(int capacity)
            : base(capacity)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Performs an implicit conversion from a byte array to <see cref="NormeTra.UaBase.ByteCollection"/>.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator ByteCollection(byte[] values)
        {
            // The CollectionDataContract names fix the serialized form as ListOfByte with Byte
            // items in Namespaces.OpcUaXsd, and changing them changes the XML. A null array
            // converts to an empty collection, so this conversion never yields null.
            if (values != null)
            {
                return new ByteCollection(values);             
            }

            return new ByteCollection();
        }
        
        /// <summary>
        /// Performs an explicit conversion from <see cref="NormeTra.UaBase.ByteCollection"/> to a byte array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator byte[](ByteCollection values)
        {
            // A null collection converts to an empty array rather than to null.
            if (values != null)
            {
                return values.ToArray();
            }

            return new byte[0];
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a new object that is a deep copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a deep copy of this instance.
        /// </returns>
        public object Clone()
        {
            // The copy holds its own list. Since byte is a value type, later changes to either one
            // do not affect the other.
            return new ByteCollection(this);
        }
        #endregion
    }
}
