using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of Doubles.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDouble", Namespace = Namespaces.OpcUaXsd, ItemName="Double")]
    public class DoubleCollection : List<double>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleCollection"/> class.
        /// </summary>
        public DoubleCollection()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleCollection"/> class.
        /// </summary>
        public DoubleCollection(IEnumerable<double> values)
            : base(values)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleCollection"/> class.
        /// </summary>
        public DoubleCollection(int capacity)
            : base(capacity)
        {
        }
        #endregion
        
        #region Public Operators
        /// <summary>
        /// Performs an implicit conversion from a double array to <see cref="NormeTra.UaBase.DoubleCollection"/>.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator DoubleCollection(double[] values)
        {
            // The CollectionDataContract names fix the serialized form as ListOfDouble with Double
            // items in Namespaces.OpcUaXsd, and changing them changes the XML. A null array
            // converts to an empty collection, so this conversion never yields null.
            if (values != null)
            {
                return new DoubleCollection(values);             
            }

            return new DoubleCollection();
        }
        
        /// <summary>
        /// Performs an explicit conversion from <see cref="NormeTra.UaBase.DoubleCollection"/> to a double array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator double[](DoubleCollection values)
        {
            // A null collection converts to an empty array rather than to null.
            if (values != null)
            {
                return values.ToArray();
            }

            return new double[0];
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
            // The copy holds its own list. Since double is a value type, later changes to either
            // one do not affect the other.
            return new DoubleCollection(this);
        }
        #endregion
    }
}
