using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of Floats.
    /// </summary>
    [CollectionDataContract(Name = "ListOfFloat", Namespace = Namespaces.OpcUaXsd, ItemName="Float")]
    public class FloatCollection : List<float>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FloatCollection"/> class.
        /// </summary>
        public FloatCollection()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FloatCollection"/> class.
        /// </summary>
        public FloatCollection(IEnumerable<float> values)
            : base(values)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FloatCollection"/> class.
        /// </summary>
        public FloatCollection(int capacity)
            : base(capacity)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Performs an implicit conversion from a float array to <see cref="NormeTra.UaBase.FloatCollection"/>.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator FloatCollection(float[] values)
        {
            // The CollectionDataContract names fix the serialized form as ListOfFloat with Float
            // items in Namespaces.OpcUaXsd, and changing them changes the XML. A null array
            // converts to an empty collection, so this conversion never yields null.
            if (values != null)
            {
                return new FloatCollection(values);             
            }

            return new FloatCollection();
        }
        
        /// <summary>
        /// Performs an explicit conversion from <see cref="NormeTra.UaBase.FloatCollection"/> to a float array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator float[](FloatCollection values)
        {
            // A null collection converts to an empty array rather than to null.
            if (values != null)
            {
                return values.ToArray();
            }

            return new float[0];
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
            // The copy holds its own list. Since float is a value type, later changes to either
            // one do not affect the other.
            return new FloatCollection(this);
        }
        #endregion
    }
}
