/*
 * Bilinear lookup table over a grid: x and y are sorted axis vectors, and zMat holds one z value
 * per (x, y) grid point, with rows following x and columns following y. CreateCharacteristicPlane
 * builds that grid from three flat arrays of triples through PrepareValues and GetVector. Evaluate
 * pulls an input point onto the nearest grid cell, interpolates along x on two y lines, and then
 * interpolates between them along y.
 */
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.LinAlg
{
    public class CharacteristicPlane : CharacteristicBase, System.IEquatable<CharacteristicPlane>
    {
        private Matrix zMat;

        /// <summary>
        /// The base is built with orderByX false; this constructor only checks that z has one row
        /// per x entry and one column per y entry.
        /// </summary>
        public CharacteristicPlane(Vector x, Vector y, Matrix z) : base(x, y, orderByX: false)
        {
            if ((x.Size != z.NrRows) || (y.Size != z.NrCols)) {
                throw new Exceptions.SizeException(string.Format("Wrong sizes in characteristic plane generation. Matrix must be of size [{0},{1}]", x.Size, y.Size));
            }
            zMat = z;
        }

        /// <summary>
        /// All input vectors must have the same size!
        /// </summary>
        public static CharacteristicPlane CreateCharacteristicPlane(double[] x, double[] y, double[] z, double xScaling = 1, double yScaling = 1, double zScaling = 1)
        {
            var xyz = PrepareValues(x, y, z, xScaling, yScaling, zScaling);
            return new CharacteristicPlane(xyz.Item1, xyz.Item2, xyz.Item3);
        }




        /// <summary>
        /// Aim: x and y vector rise without duplicate values. A Matrix built of the z data.
        /// </summary>
        protected static System.Tuple<Vector, Vector, Matrix> PrepareValues(double[] x, double[] y, double[] z, double xScaling, double yScaling, double zScaling)
        {
            if ((x.Length != y.Length) || (x.Length != z.Length)) {
                throw new Exceptions.SizeException("All Sizes must be of the same size");
            }
            Dictionary<double, int> xIdx, yIdx;
            Vector xVec = GetVector(x, out xIdx);
            Vector yVec = GetVector(y, out yIdx);

            // The product check demands that the distinct x values times the distinct y values
            // equal the number of triples, i.e. a full grid. Example: x=[1,1,2,2], y=[5,6,5,6],
            // z=[a,b,c,d] gives xVec=[1,2], yVec=[5,6] and zMat rows [a,b] and [c,d]. A repeated
            // (x,y) pair overwrites the earlier z, and if the count still matches, some cell keeps
            // its initial 0.
            if ((xIdx.Count * yIdx.Count) != x.Length) {
                throw new Exceptions.SizeException("It seems that the sizes are not right.");
            }
            Matrix zMat = new Matrix(xVec.Length, yVec.Length, 0);
            for (int i = 0; i < x.Length; i++) {
                // Lookups use exact double equality on the dictionary keys, which matches because
                // the keys come from these same array values.
                zMat[xIdx[x[i]], yIdx[y[i]]] = z[i];
            }
            // Scaling is applied only after the matrix is filled, so the index dictionaries refer
            // to the unscaled values.
            return new System.Tuple<Vector, Vector, Matrix>(xVec.mult(xScaling), yVec.mult(yScaling), zMat.mult(zScaling));
        }
        /// <summary>
        /// Aim of this method: Filter duplicate values and sort them. 
        /// Create a value-versus-index mapping the calling function can use to create a matrix.
        /// </summary>
        private static Vector GetVector(double[] tmp, out Dictionary<double, int> idx)
        {
            // SortedSet drops duplicates and orders ascending, so each distinct value's index in
            // the dictionary equals its position in the returned vector.
            var xSet = new SortedSet<double>();

            foreach (var item in tmp) {
                xSet.Add(item);
            }
            idx = new Dictionary<double, int>();
            int cnt = 0;
            foreach (var item in xSet) {
                idx.Add(item, cnt);
                cnt++;
            }
            return new Vector(xSet.ToArray());
        }


        /// <summary>
        /// Eval characteristic diagram
        /// </summary>
        public double Evaluate(double xValIn, double yValIn)
        {
            // Out-of-range handling is fixed to Constant here, so a point outside the grid is
            // moved onto the nearest edge and gets the edge value rather than an extrapolated one.
            var outsideRange = OutsideRangeEval.Constant;
            double xVal = xValIn;
            double yVal = yValIn;
            int xInd = FindIndex(this.xVec, xVal);
            int yInd = FindIndex(this.yVec, yVal);

            if (xInd < 0) {
                if (outsideRange == OutsideRangeEval.Constant)
                    xVal = xVec[0];
                // Index clamping keeps xInd and xInd+1 inside the axis, which needs at least two
                // points per axis; the upper branch also catches a value on the last point.
                xInd = 0;
            }
            else if (xInd >= xVec.Size - 1) {
                if (outsideRange == OutsideRangeEval.Constant)
                    xVal = xVec.Last();
                xInd = xVec.Size - 2;
            }
            if (yInd < 0) {
                if (outsideRange == OutsideRangeEval.Constant)
                    yVal = yVec[0];
                yInd = 0;
            }
            else if (yInd >= yVec.Size - 1)
            {
                if (outsideRange == OutsideRangeEval.Constant)
                    yVal = yVec.Last();
                yInd = yVec.Size - 2;
            }

            double x1 = xVec[xInd];
            double x2 = xVec[xInd + 1];
            // These two values are z interpolated along x on the lower and upper y grid lines of
            // the cell; the return line interpolates between them along y.
            double y12 = LinEval(x1, x2, zMat[xInd, yInd], zMat[xInd + 1, yInd], xVal);  //interpolate along x; at pos. y
            double y22 = LinEval(x1, x2, zMat[xInd, yInd + 1], zMat[xInd + 1, yInd + 1], xVal);//interpolate along x; at pos. (y+1) 

            return LinEval(yVec[yInd], y[yInd + 1], y12, y22, yVal);
        }


        /// <summary>
        /// Returns a new Matrix built from zMat rather than the field itself.
        /// </summary>
        public Matrix z => new Matrix(zMat);


        public override bool Equals(object obj) => Equals(obj as CharacteristicPlane);

        public bool Equals(CharacteristicPlane other)
        {
            return base.Equals(other) && zMat.Equals(other.zMat);
        }

        public override int GetHashCode()
        {
            // Combines the base hash with the matrix hash weighted by 761; it goes through the z
            // property, so each call builds a new Matrix.
            return base.GetHashCode() + 761 * z.GetHashCode();
        }
    }
}
