/*
 * Piecewise-linear lookup over a table of x and y points held by CharacteristicBase: Evaluate maps
 * x to y, and EvaluateInverse runs the same interpolation with the vectors swapped to map y back
 * to x. Both go through the static LinInterpolate, which finds the bracketing segment with
 * FindIndex. Inside the table it interpolates within that segment; outside it holds the end value
 * or extends the first or last segment.
 */
using System.Linq;

namespace Privalix.TcDriveCommon.LinAlg
{
    public class CharacteristicCurve : CharacteristicBase, System.IEquatable<CharacteristicCurve>
    {
        public CharacteristicCurve(Vector x, Vector y) : base(x, y, orderByX: true)
        {
        }

        public bool Equals(CharacteristicCurve other)
        {
            return base.Equals(other);
        }

        public int NrOfPoints => x.Length;

        public double Evaluate(double value, OutsideRangeEval outsideRange = OutsideRangeEval.Linear)
        {
            return LinInterpolate(value, this.xVec, this.yVec, outsideRange);
        }

        public double EvaluateInverse(double value, OutsideRangeEval outsideRange = OutsideRangeEval.Linear)
        {
            // Passes yVec as the search axis and xVec as the values, so the segment is located
            // within the y values.
            return LinInterpolate(value, this.yVec, this.xVec, outsideRange);
        }

        public static double LinInterpolate(double value, Vector x, Vector y, OutsideRangeEval outsideRange = OutsideRangeEval.Linear)
        {
            if (x.Size != y.Size) {
                throw new Exceptions.SizeException("The two vectors of a characteristic curve must be of the same size.");
            }
            // A negative index is handled as left of the table, and an index of Size-1 or more as
            // right of it or on the last point; otherwise index and index+1 bracket the value.
            int index = FindIndex(x, value);
            if ((index < 0) && (outsideRange == OutsideRangeEval.Constant)) {
                return y[0];
            }
            else if ((index < 0) && (outsideRange == OutsideRangeEval.Linear)) {
                // Extrapolation to the left reuses the first segment between points 0 and 1, so
                // the table needs at least two points.
                return LinEval(0, 1, x, y, value);
            }
            if (index < x.Size - 1) {
                return LinEval(index, index + 1, x, y, value);
            }
            else {
                // With x=[0,1,2], y=[0,10,20] and value 3, Constant returns 20, while Linear
                // extends the segment through (1,10) and (2,20) to 30. Any other mode falls back
                // to the same extrapolation as Linear.
                switch (outsideRange) {
                    case OutsideRangeEval.Constant:
                        return y.Last();
                    case OutsideRangeEval.Linear:
                        return LinEval(x.Size - 2, x.Size - 1, x, y, value);
                    default:
                        return LinEval(x.Size - 2, x.Size - 1, x, y, value);
                }
            }
        }
    }
}
