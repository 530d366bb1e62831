using Privalix.TcDriveCommon.Exceptions;

namespace Privalix.TcDriveCommon.LinAlg
{
    /// <summary>
    /// Base class for a characteristic curve.
    /// </summary>
    public class CharacteristicBase : System.IEquatable<CharacteristicBase>
    {
        /// <summary>
        /// Different actions if the value is outside of the specified range of the curve.
        /// </summary>
        public enum OutsideRangeEval { Constant = 1, Linear }

        /// <summary>
        /// Creates a new characteristic curve based on the x and y vectors.
        /// </summary>
        /// <param name="x">x-values of the curve</param>
        /// <param name="y">y-values of the curve</param>
        /// <param name="orderByX">if true then x and y will be ordered by the x values in ascending order, otherwise not.</param>
        /// <exception cref="SizeException">If <paramref name="orderByX"/> is true and the x and y vector do not have the same size.</exception>
        protected CharacteristicBase(Vector x, Vector y, bool orderByX = false)
        {
            if (orderByX)
            {
                // Sizes are checked only on this path; unordered input is stored without a size
                // check.
                if (x.Size != y.Size)
                        throw new SizeException("The two vectors of a characteristic curve must be of the same size.");

                Vector order;
                // The permutation from sorting x is applied to y below, so each y stays paired
                // with its x.
                xVec = x.sort(out order);
                yVec = y.orderBy(order);
            }
            else
            {
                // Stored as given; FindIndex expects x in ascending order.
                xVec = x;
                yVec = y;
            }
        }


        /// <summary>
        /// Searches for the lower index of the smallest interval that contains <paramref name="value"/>.
        /// </summary>
        /// <param name="v">Input vector in which the search should be performed.</param>
        /// <param name="value">Value to search for.</param>
        /// <returns>Index of the lower bound of the smallest interval that contains <paramref name="value"/>.</returns>
        protected static int FindIndex(Vector v, double value)
        {
            for (int ii = 0; ii < v.Size; ++ii)
            {
                // The first entry not below value closes the interval, so value 4 in [1, 3, 5]
                // gives 1. A value at or below v[0] gives -1, which callers must treat as below
                // the range.
                if (v[ii] >= value)
                    return ii-1;
            }
            // Only reached when value exceeds every entry, giving the last index; an empty vector
            // gives -1.
            return v.Size - 1;
        }


        /// <summary>
        /// Linear evaluation at value <paramref name="val"/> based on the point <paramref name="i"/> and <paramref name="j"/>
        /// given by (<paramref name="x"/>,<paramref name="y"/>)(<paramref name="i"/>) and (<paramref name="x"/>,<paramref name="y"/>)(<paramref name="j"/>)
        /// </summary>
        /// <param name="i">First point of the line.</param>
        /// <param name="j">Second point of the line.</param>
        /// <param name="x">x-Values for evaluation.</param>
        /// <param name="y">y-Values for evaluation.</param>
        /// <param name="val">Value to evaluate.</param>
        protected static double LinEval(int i, int j, Vector x, Vector y, double val)
        {
            // The slope is the same whichever point is i or j. Points (1,2) and (3,6) at val 2
            // give 2 * 1 + 2 = 4. Equal x values make the denominator zero and yield infinity or
            // NaN.
            return (y[i] - y[j]) / (x[i] - x[j]) * (val - x[i]) + y[i];
        }


        /// <summary>
        /// Linear evaluation at value <paramref name="val"/> based on the points
        /// (<paramref name="x1"/>,<paramref name="y1"/>) and (<paramref name="x2"/>,<paramref name="y2"/>).
        /// </summary>
        /// <param name="x1">First x-Value.</param>
        /// <param name="x2">Second x-Value.</param>
        /// <param name="y1">First y-Value.</param>
        /// <param name="y2">Second y-Value.</param>
        /// <param name="val">Value to evaluate.</param>
        protected static double LinEval(double x1, double x2, double y1, double y2, double val)
        {
            // Same formula as the index-based overload, taking the point coordinates directly.
            return (y1 - y2) / (x1 - x2) * (val - x1) + y1;
        }

        /// <summary>
        /// x-Values of the curve.
        /// </summary>
        public Vector x { get { return new Vector(xVec); } }

        /// <summary>
        /// y-Values of the curve.
        /// </summary>
        public Vector y { get { return new Vector(yVec); } }


        /// <param name="obj">Object to compare against.</param>
        /// <returns>True iff <paramref name="obj"/> is of type <see cref="CharacteristicBase"/> and if the x- and y-Vector are equal.</returns>
        public override bool Equals(object obj) => Equals(obj as CharacteristicBase);


        /// <param name="other">Characteristic curve to compare against.</param>
        /// <returns>True iff the x- and y-Vector are equal.</returns>
        public bool Equals(CharacteristicBase other) => other != null && x.Equals(other.x) && y.Equals(other.y);

        /// <inheritdoc />
        public override int GetHashCode() => 947 * x.GetHashCode() + 1523 * y.GetHashCode();

        /// <summary>
        /// X-Values of the curve.
        /// </summary>
        protected Vector xVec { get; private set; }

        /// <summary>
        /// y-Values of the curve.
        /// </summary>
        protected Vector yVec { get; private set; }
    }
}
