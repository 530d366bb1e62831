/*
 * Computes how far test points can be scaled from the origin before they reach a closed boundary
 * curve, for both a nominal and a maximum curve. The constructor sorts each curve's points by
 * polar angle, so a lookup can find the two neighbours around any direction. The public overloads
 * choose the nominal or maximum data and pass it to one shared solver, which returns the smallest
 * scale factor over all test points.
 */
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.LinAlg;
using System;

namespace CalreTra.TcMotionDesignerUI.Helper
{
    public class SafetyFactorCalculator
    {
        /// <summary>
        /// Curve points are reordered by ascending polar angle, and the x, y and angle vectors
        /// share indices.
        /// </summary>
        private Vector nomX;
        private Vector nomY;
        private Vector nomAngle;
        private Vector maxX;
        private Vector maxY;
        private Vector maxAngle;
        public SafetyFactorCalculator(Tuple<Vector, Vector> nominalCurve, Tuple<Vector, Vector> maxCurve)
        {
            nomAngle = new Vector(nominalCurve.Item1);
            // Angle of each point seen from the origin, in the range -π to π from Math.Atan2.
            for (int i = 0; i < nomAngle.Size; i++)
            {
                nomAngle[i] = Math.Atan2(nominalCurve.Item2[i], nominalCurve.Item1[i]);
            }
            // Sorts the angles and applies the same index order to x and y, so all three stay
            // aligned.
            nomAngle.sort(out Vector sortedIndices);
            nomX = Vector.orderBy(nominalCurve.Item1, sortedIndices);
            nomY = Vector.orderBy(nominalCurve.Item2, sortedIndices);

            maxAngle = new Vector(maxCurve.Item1);
            for (int i = 0; i < maxAngle.Size; i++)
            {
                maxAngle[i] = Math.Atan2(maxCurve.Item2[i], maxCurve.Item1[i]);
            }
            sortedIndices = null;
            maxAngle.sort(out sortedIndices);
            maxX = Vector.orderBy(maxCurve.Item1, sortedIndices);
            maxY = Vector.orderBy(maxCurve.Item2, sortedIndices);
        }
        public double calcNomSafetyFactors(double x, double y)
        { 
            // Wraps the single point as one-element vectors.
            return calcNomSafetyFactors((Vector)new double[] { x }, (Vector)new double[] { y });
        }
        public double calcNomSafetyFactors( Vector x, Vector y)
        {
            return calcSafetyFactor(x, y, nomAngle, nomX, nomY);
        }
        public double calcMaxSafetyFactors(double x, double y)
        {
            return calcMaxSafetyFactors((Vector)new double[] { x }, (Vector)new double[] { y });
        }
        public double calcMaxSafetyFactors(Vector x, Vector y)
        {
            return calcSafetyFactor(x, y, maxAngle, maxX, maxY);
        }
        /// <summary>
        /// For each test point P, it finds t so that t times P lies on the chord between the two
        /// bracketing curve points, and it keeps the minimum. With no test points the result stays
        /// Double.MaxValue.
        /// </summary>
        private static double calcSafetyFactor(Vector xTest, Vector yTest, 
            Vector angleSource, Vector xSource, Vector ySource)
        {
            double testAngle;
            double returnValue = Double.MaxValue;
            double tmpFactor;
            Matrix equationsystem = new Matrix(2,2,0.0);
            Vector rhs = new Vector(2,0.0);
            for (int testPointIndex = 0; testPointIndex < xTest.Size; testPointIndex++)
            {
                testAngle = Math.Atan2(yTest[testPointIndex], xTest[testPointIndex]);
                // First curve point whose angle exceeds the test angle marks the right end of the
                // enclosing segment; a test angle above every curve angle wraps to the first point.
                Vector larger = angleSource.find(tmp => tmp > testAngle, 1, SearchDirection.FORWARD);
                int right = larger.Size > 0 ? (int)larger[0] : 0;
                int left = right - 1;
                if (left < 0)
                {
                    left = angleSource.Size - 1;
                }
                // The system solves s*(L-R) + t*P = L, that is t*P = (1-s)L + sR. Example:
                // L=(2,-1), R=(2,1) and P=(1,0) give s=0.5 and t=2, the crossing at (2,0).
                equationsystem[0, 0] = xSource[left] - xSource[right];
                equationsystem[1, 0] = ySource[left] - ySource[right];
                equationsystem[0, 1] = xTest[testPointIndex];
                equationsystem[1, 1] = yTest[testPointIndex];
                // A near-zero determinant means the test direction is parallel to the chord or the
                // test point is at the origin, so that point sets no limit.
                if (Math.Abs(equationsystem[0, 0] * equationsystem[1, 1] - equationsystem[1, 0] * equationsystem[0, 1]) < 0.00000001)
                {
                    tmpFactor = Double.MaxValue;
                }
                else
                {
                    rhs[0] = xSource[left];
                    rhs[1] = ySource[left];
                    // Element 1 of the solution is t.
                    tmpFactor =  Matrix.solveLinearEquation(equationsystem, rhs, LinearEquationSolver.LU_DECOMPOSITION)[1];
                }
                returnValue = Math.Min(returnValue, tmpFactor);

            }
            return returnValue;
        }
    }
}
