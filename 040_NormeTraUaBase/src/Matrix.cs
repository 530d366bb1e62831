using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A multi-dimensional array: its elements flattened in row order and its dimensions.
    /// </summary>
    public class Matrix : ICloneable
    {
        public Matrix(Array value, BuiltInType builtInType)
        {
            m_builtInType = builtInType;
            m_dimensions = new int[value.Rank];

            for (int ii = 0; ii < value.Rank; ii++) m_dimensions[ii] = value.GetLength(ii);

            Array elements = TypeUtils.CreateArray(builtInType, value.Length);
            int index = 0;
            // foreach walks a multi-dimensional array with the last index fastest, so the copy is
            // in row order. For a 2x3 array the order is [0,0], [0,1], [0,2], [1,0].
            foreach (object element in value) elements.SetValue(element, index++);
            m_elements = elements;
        }

        public Matrix(Array elements, BuiltInType builtInType, params int[] dimensions)
        {
            // The arrays are stored, not copied. Elements.Length must equal the product of the
            // dimensions for ToArray to place every element.
            m_elements = elements;
            m_builtInType = builtInType;
            m_dimensions = dimensions;
        }

        public Array Elements { get { return m_elements; } }

        public int[] Dimensions { get { return m_dimensions; } }

        public BuiltInType BuiltInType { get { return m_builtInType; } }

        /// <summary>Returns the elements as a multi-dimensional array.</summary>
        public Array ToArray()
        {
            // The element type comes from the runtime type of the elements array, not from
            // BuiltInType.
            Array array = Array.CreateInstance(m_elements.GetType().GetElementType(), m_dimensions);
            int[] indices = new int[m_dimensions.Length];

            for (int ii = 0; ii < m_elements.Length; ii++)
            {
                int rest = ii;

                // Splits the flat index starting from the last dimension. With dimensions {2,3},
                // index 4 gives 4 % 3 = 1 with rest 1, then 1 % 2 = 1, so the element goes to
                // [1,1].
                for (int jj = m_dimensions.Length - 1; jj >= 0; jj--)
                {
                    indices[jj] = rest % m_dimensions[jj];
                    rest /= m_dimensions[jj];
                }

                array.SetValue(m_elements.GetValue(ii), indices);
            }

            return array;
        }

        public override bool Equals(object obj)
        {
            Matrix other = obj as Matrix;
            if (other == null || other.m_builtInType != m_builtInType) return false;
            if (!TypeUtils.IsEqual(m_dimensions, other.m_dimensions)) return false;
            return TypeUtils.IsEqual(m_elements, other.m_elements);
        }

        /// <summary>
        /// Uses only values that Equals also compares, so equal matrices hash alike.
        /// </summary>
        public override int GetHashCode() { return m_elements.Length ^ (int)m_builtInType; }

        public object Clone()
        {
            return new Matrix((Array)TypeUtils.Clone(m_elements), m_builtInType, (int[])m_dimensions.Clone());
        }

        private Array m_elements;
        private int[] m_dimensions;
        private BuiltInType m_builtInType;
    }
}
