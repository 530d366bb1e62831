using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of Booleans.
    /// </summary>
    [CollectionDataContract(Name = "ListOfBoolean", Namespace = Namespaces.OpcUaXsd, ItemName="Boolean")]
    public class BooleanCollection : List<bool>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanCollection"/> class.
        /// </summary>
        public BooleanCollection()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanCollection"/> class.
        /// </summary>
        public BooleanCollection(IEnumerable<bool> values)
            : base(values)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanCollection"/> class.
        /// </summary>
        public BooleanCollection(int capacity)
            : base(capacity)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Performs an implicit conversion from a bool array to <see cref="NormeTra.UaBase.BooleanCollection"/>.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator BooleanCollection(bool[] values)
        {
            // The CollectionDataContract names fix the serialized form as ListOfBoolean with
            // Boolean items in Namespaces.OpcUaXsd, and changing them changes the XML. A null
            // array converts to an empty collection, so this conversion never yields null.
            if (values != null)
            {
                return new BooleanCollection(values);             
            }

            return new BooleanCollection();
        }
        
        /// <summary>
        /// Performs an explicit conversion from <see cref="NormeTra.UaBase.BooleanCollection"/> to a bool array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator bool[](BooleanCollection values)
        {
            // A null collection converts to an empty array rather than to null.
            if (values != null)
            {
                return values.ToArray();
            }

            return new bool[0];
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
            // The copy holds its own list. Since bool is a value type, later changes to either one
            // do not affect the other.
            return new BooleanCollection(this);
        }
        #endregion
    }
}
