using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Helper
{
    /// <summary>
    /// a boundary curve represented by x and y data
    /// </summary>
    public class BoundaryCurves
    {
        /// <summary>
        /// initializes a new boundary curve pair (one for nominal, one for max)
        /// </summary>
        /// <param name="nom">curve for nominal rating, x,y</param>
        /// <param name="max">curve for maximum rating, x,y</param>
        /// <param name="extendTo4quadrant">if true the given values are extended to all four quadrants by mirroring</param>
        /// <param name="extendCounterClockwise">if true the quadrants are mirrored clock wise, otherwise counter clock wise</param>
        public BoundaryCurves(
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> nom,
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> max,
            bool extendTo4quadrant = false,
            bool extendCounterClockwise = true,
            bool restrictCurvesByMax = true
        )
        {
            // The nominal curve is clipped before any mirroring, so the mirrored quadrants inherit
            // the clipped shape. If either curve is null, the clipping step is skipped.
            if(restrictCurvesByMax && nom != null && max != null)
            {
                nom = RestrictCurveByMaxCurve(nom.Item1, nom.Item2, max);
            }
            if(!extendTo4quadrant)
            {
                this.NominalCurve = nom;
                this.MaximalCurve = max;
            } else
            {
                // Both curves are mirrored in the same direction, so the nominal and maximal
                // curves stay aligned quadrant by quadrant.
                this.NominalCurve = Make4QuadrantCurve(nom, extendCounterClockwise);
                this.MaximalCurve = Make4QuadrantCurve(max, extendCounterClockwise);
            }
        }

        /// <summary>
        /// initializes a new boundary curve pair (one for nominal, one for max)
        /// </summary>
        /// <param name="nomMot">curve for nominal rating (motor), x,y</param>
        /// <param name="nomGen">curve for nominal rating (generator), x,y</param>
        /// <param name="maxMot">curve for maximum rating (motor), x, y</param>
        /// <param name="maxGen">curve for maximum rating (generator), x, y</param>
        /// <param name="extendTo4quadrant">if true the given values are extended to all four quadrants by mirroring</param>
        /// <param name="extendCounterClockwise">if true the quadrants are mirrored clock wise, otherwise counter clock wise</param>
        public BoundaryCurves(
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> nomMot,
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> nomGen,
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> maxMot,
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> maxGen,
            bool extendTo4quadrant = false,
            bool extendCounterClockwise = true,
            bool restrictCurvesByMax = true
        )
        {
            // Without the 4-quadrant extension only the motor curves are kept, and nomGen and
            // maxGen are ignored.
            if (!extendTo4quadrant)
            {
                if (restrictCurvesByMax && nomMot != null && maxMot != null)
                {
                    nomMot = RestrictCurveByMaxCurve(nomMot.Item1, nomMot.Item2, maxMot);
                }
                this.NominalCurve = nomMot;
                this.MaximalCurve = maxMot;
            }
            else
            {
                if (restrictCurvesByMax && nomMot!= null && maxMot != null)
                {
                    nomMot = RestrictCurveByMaxCurve(nomMot.Item1, nomMot.Item2, maxMot);
                }
                // The generator pair is clipped on its own against maxGen, independently of the
                // motor pair.
                if (restrictCurvesByMax && nomGen != null && maxGen != null)
                {
                    nomGen = RestrictCurveByMaxCurve(nomGen.Item1, nomGen.Item2, maxGen);
                }
                // The motor and generator curves may differ in length, so the result has
                // 2*(nMot+nGen) points per axis.
                this.NominalCurve = Make4QuadrantCurve(nomMot, nomGen, extendCounterClockwise);
                this.MaximalCurve = Make4QuadrantCurve(maxMot, maxGen, extendCounterClockwise);
            }
        }

        /// <summary>
        /// nominal curve pair
        /// </summary>
        public Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> NominalCurve { get; set; }

        /// <summary>
        /// maximal curve pair
        /// </summary>
        public Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> MaximalCurve { get; set; }

        /// <summary>
        /// make a 4 quadrant curve from a 1 quadrant curve by mirroring 
        /// </summary>
        /// <param name="u">1st quadrant curve vector pair</param>
        /// <param name="dataIsCounterClockWise">flag whether the curve is in 1st quadrant or in 4th. The second flag determines the mirroring direction accordingly</param>
        /// <returns>4 quadrant curve</returns>
        public static Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> Make4QuadrantCurve(
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> u, bool dataIsCounterClockWise = true)
        {
            return Make4QuadrantCurve(u.Item1, u.Item2, dataIsCounterClockWise);
        }

        /// <summary>
        /// make a 4 quadrant curve from a 1 quadrant curve by mirroring 
        /// </summary>
        /// <param name="xIn">1st quadrant curve vector </param>
        /// <param name="yIn">1st quadrant curve vector </param>
        /// <param name="dataIsCounterClockWise">flag whether the curve is in 1st quadrant or in 4th. The second flag determines the mirroring direction accordingly</param>
        /// <returns>4 quadrant curve</returns>
        public static Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> Make4QuadrantCurve(
            Privalix.TcDriveCommon.LinAlg.Vector xIn, Privalix.TcDriveCommon.LinAlg.Vector yIn, bool dataIsCounterClockWise = true)
        {
            // The axis whose values change sign in quadrants two and four depends on the
            // direction. Counter-clockwise flips y there, clockwise flips x.
            if(dataIsCounterClockWise)
            {
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(Extend4Quadrant(xIn, false), Extend4Quadrant(yIn, true));
            } else
            {
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(Extend4Quadrant(xIn, true), Extend4Quadrant(yIn, false));
            }
        }

        /// <summary>
        /// caluclates three curves for display
        /// </summary>
        /// <param name="xIn">1st quadrant curve vector </param>
        /// <param name="yIn1">1st quadrant curve vector mirrored around x </param>
        /// <param name="yIn2">1st quadrant curve vector mirrored around y = 0 and x = 0 </param>
        /// <param name="dataIsCounterClockWise">flag whether the curve is in 1st quadrant or in 4th. The second flag determines the mirroring direction accordingly</param>
        /// <returns>4 quadrant curve triple</returns>
        public static Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> Make4QuadrantCurveTriple(
            Privalix.TcDriveCommon.LinAlg.Vector xIn, Privalix.TcDriveCommon.LinAlg.Vector yIn1, Privalix.TcDriveCommon.LinAlg.Vector yIn2, bool dataIsCounterClockWise = true)
        {
            if (dataIsCounterClockWise)
            {
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(
                    Extend4Quadrant(xIn, false),  Extend4Quadrant(yIn1, true), Extend4Quadrant(yIn2, true));
            }
            else
            {
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(
                    Extend4Quadrant(xIn, true), Extend4Quadrant(yIn1, false), Extend4Quadrant(yIn2, false));
            }
        }

        /// <summary>
        /// Output has 4n points in four blocks of n. Block 0 is the input and block 2 is its
        /// negation. Blocks 1 and 3 run the input in reverse, so the closed outline is traced
        /// without a jump. Example: x = [1,2,3] with XAxisClockWise false gives
        /// [1,2,3,-3,-2,-1,-1,-2,-3,3,2,1].
        /// </summary>
        private static Privalix.TcDriveCommon.LinAlg.Vector Extend4Quadrant(Privalix.TcDriveCommon.LinAlg.Vector xIn, bool XAxisClockWise)
        {
            var n = xIn.Length;
            double x;
            double y;
            Privalix.TcDriveCommon.LinAlg.Vector res = new Privalix.TcDriveCommon.LinAlg.Vector(n * 4);

            for (int i = 0; i < n; ++i)
            {
                x = xIn[i];
                // Reading from the end gives the reversed order used by blocks 1 and 3.
                y = xIn[(n - 1) - i];
                res[i] = x;
                // Block 2 is always negated, whatever the direction.
                res[i + 2 * n] = -x;
                if (XAxisClockWise)
                {
                    // When XAxisClockWise is true, block 1 keeps its sign and block 3 is negated.
                    // Otherwise the signs are swapped.
                    res[i + n] = y;
                    res[i + 3 * n] = -y;
                }
                else
                {
                    res[i + n] = -y;
                    res[i + 3 * n] = y;
                }
            }

            return res;
        }

        /// <summary>
        /// make a 4 quadrant curve from a 1 quadrant curve by mirroring 
        /// </summary>
        /// <param name="uMot">1st quadrant motor curve vector pair</param>
        /// <param name="uGen">1st quadrant generator curve vector pair</param>
        /// <param name="dataIsCounterClockWise">flag whether the curve is in 1st quadrant or in 4th. The second flag determines the mirroring direction accordingly. Use true for data in 1st quadrant (i.e. standard case)</param>
        /// <returns>4 quadrant curve</returns>
        public static Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> Make4QuadrantCurve(
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> uMot,
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> uGen,
            bool dataIsCounterClockWise = true)
        {
            return Make4QuadrantCurve(uMot.Item1, uMot.Item2, uGen.Item1, uGen.Item2, dataIsCounterClockWise);
        }

        /// <summary>
        /// make a 4 quadrant curve from a 1 quadrant curve by mirroring 
        /// </summary>
        /// <param name="xMotIn">1st quadrant motor curve vector x component</param>
        /// <param name="yMotIn">1st quadrant motor curve vector y component</param>
        /// <param name="xGenIn">1st quadrant generator curve vector x component</param>
        /// <param name="yGenIn">1st quadrant generator curve vector y component</param>
        /// <param name="dataIsCounterClockWise">flag whether the curve is in 1st quadrant or in 4th. The second flag determines the mirroring direction accordingly. Use true for data in 1st quadrant (i.e. standard case)</param>
        /// <returns>4 quadrant curve</returns>
        public static Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> Make4QuadrantCurve(
            Privalix.TcDriveCommon.LinAlg.Vector xMotIn, Privalix.TcDriveCommon.LinAlg.Vector yMotIn,
            Privalix.TcDriveCommon.LinAlg.Vector xGenIn, Privalix.TcDriveCommon.LinAlg.Vector yGenIn,
            bool dataIsCounterClockWise = true)
        {
            if (dataIsCounterClockWise)
            {
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(
                    Extend4Quadrant(xMotIn, xGenIn, false), Extend4Quadrant(yMotIn, yGenIn, true));
            }
            else
            {
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(
                    Extend4Quadrant(xMotIn, xGenIn, true), Extend4Quadrant(yMotIn, yGenIn, false));
            }
        }

        /// <summary>
        /// caluclates three curves for display
        /// </summary>
        /// <param name="xMotIn">1st quadrant motor curve vector x component</param>
        /// <param name="yMotIn1">1st quadrant motor curve vector y component mirrored around x axis </param>
        /// <param name="yMotIn2">1st quadrant motor curve vector y component mirrored around y axis around x axis </param>
        /// <param name="xGenIn">1st quadrant generator curve vector x component</param>
        /// <param name="yGenIn1">1st quadrant generator curve vector y component mirrored around x axis </param>
        /// <param name="yGenIn2">1st quadrant generator curve vector y component mirrored around y axis around x axis </param>
        /// <param name="dataIsCounterClockWise">flag whether the curve is in 1st quadrant or in 4th. The second flag determines the mirroring direction accordingly. Use true for data in 1st quadrant (i.e. standard case)</param>
        /// <returns>4 quadrant curve</returns>
        public static Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> Make4QuadrantCurveTriple(
            Privalix.TcDriveCommon.LinAlg.Vector xMotIn, Privalix.TcDriveCommon.LinAlg.Vector yMotIn1, Privalix.TcDriveCommon.LinAlg.Vector yMotIn2,
            Privalix.TcDriveCommon.LinAlg.Vector xGenIn, Privalix.TcDriveCommon.LinAlg.Vector yGenIn1, Privalix.TcDriveCommon.LinAlg.Vector yGenIn2,
            bool dataIsCounterClockWise = true)
        {
            if (dataIsCounterClockWise)
            {
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(
                    Extend4Quadrant(xMotIn, xGenIn, false), Extend4Quadrant(yMotIn1, yGenIn1, true), Extend4Quadrant(yMotIn2, yGenIn2, true));
            }
            else
            {
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(
                    Extend4Quadrant(xMotIn, xGenIn, true), Extend4Quadrant(yMotIn1, yGenIn1, false), Extend4Quadrant(yMotIn2, yGenIn2, false));
            }
        }

        /// <param name="xMot">x component of the 1st quadrant motor curve vector</param>
        /// <param name="xGen">x component of the 1st quadrant generator curve vector</param>
        /// <param name="XAxisClockWise">flag whether the curve is in 1st quadrant (false) or in 4th (true). The second flag determines the mirroring direction accordingly</param>
        /// <returns>x components of the 4 quadrant curve</returns>
        private static Privalix.TcDriveCommon.LinAlg.Vector Extend4Quadrant(Privalix.TcDriveCommon.LinAlg.Vector xMot, Privalix.TcDriveCommon.LinAlg.Vector xGen, bool XAxisClockWise)
        {
            var nMot = xMot.Length;
            var nGen = xGen.Length;
            double x;
            // Layout is [mot, reversed gen, -mot, reversed gen with the opposite sign]. Each half
            // is nMot+nGen long, which is why the offset is nMot+nGen.
            Privalix.TcDriveCommon.LinAlg.Vector res = new Privalix.TcDriveCommon.LinAlg.Vector(nMot * 2 + 2 * nGen);

            for (int i = 0; i < nMot; ++i)
            {
                x = xMot[i];
                res[i] = x;
                res[i + nMot + nGen] = -x;
            }

            for (int i = nMot; i < nMot + nGen; ++i)
            {
                // Walks xGen from its last element to its first, so the generator branch connects
                // back from the far end of the motor branch.
                x = xGen[nGen - 1 - (i - nMot)];
                if (XAxisClockWise)
                {
                    res[i] = x;
                    res[i + nMot + nGen] = -x;
                }
                else
                {
                    res[i] = -x;
                    res[i + nMot + nGen] = x;
                }
            }
            return res;
        }

        /// <summary>
        /// given a torque, determine the corresponding value from a curve. Used to read out motor s/m curves
        /// </summary>
        /// <param name="yVal">y coordinate to check</param>
        /// <param name="curve">e.g. S1-HR curve tuple</param>
        /// <returns>x coordinate where the horizontal line meets the curve</returns>
        public static double RestrictHorizontalLineByCurve(double yVal, Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> curve)
        {
            // Assumes the curve's x values end at their largest value. A test line from 0 to 110 %
            // of that value is used so it reaches past the curve's end.
            double maxXRng = curve.Item1.Last();
            Privalix.TcDriveCommon.LinAlg.Vector intersection = Privalix.TcDriveCommon.LinAlg.Vector.calcIntersection(
                new double[2] { 0.0, maxXRng * 1.1 }, new Privalix.TcDriveCommon.LinAlg.Vector(2, yVal),
                curve.Item1, curve.Item2);
            // If the horizontal line never meets the curve, the curve's full x range is returned.
            if(intersection == null)
            {
                return maxXRng;
            }
            else
            {
                return intersection[0];
            }

        }

        /// <summary>
        /// Restricts an input curve in such a way that it stays below the max curve that is passed as reference.
        /// The resulting curve replaces the input curve with x and y components shortened from the index on when 
        /// the reference is crossed. x and y indices that fall behind the crossing are sorted out
        /// </summary>
        /// <param name="x">input curve x component</param>
        /// <param name="y">input curve y component</param>
        /// <param name="maxCurve">max curve according to which the input is restricted</param>
        /// <returns>two restricted output vectors, x and y</returns>
        public static Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> RestrictCurveByMaxCurve(
            Privalix.TcDriveCommon.LinAlg.Vector x, 
            Privalix.TcDriveCommon.LinAlg.Vector y,
            Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector> maxCurve)
        {
            int preRangeNdx, postRangeNdx;

            // preRangeNdx and postRangeNdx are used to splice the input curve and the max curve
            // together at the crossing.
            Privalix.TcDriveCommon.LinAlg.Vector crossPoint = Privalix.TcDriveCommon.LinAlg.Vector.calcIntersection(
                x, y,
                maxCurve.Item1, maxCurve.Item2,
                out preRangeNdx, out postRangeNdx);

            if(crossPoint == null)
            {
                // With no crossing, the input lies entirely above or entirely below the max curve.
                // Only the peak y values are compared, and if the input's peak is higher the max
                // curve is returned in place of the input.
                if(y[y.max()] > maxCurve.Item2[maxCurve.Item2.max()])
                {
                    return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(maxCurve.Item1, maxCurve.Item2);
                }
                return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(x, y);
            }

            Privalix.TcDriveCommon.LinAlg.Vector r1 = null;
            Privalix.TcDriveCommon.LinAlg.Vector r2 = null;

            List<Privalix.TcDriveCommon.LinAlg.Vector> tmp = new List<Privalix.TcDriveCommon.LinAlg.Vector>();
            // The result is the input up to the crossing, then the crossing point, then the rest
            // of the max curve. Past the crossing the max curve is the limit.
            tmp.Add(x.slice(0, preRangeNdx));
            tmp.Add(new Privalix.TcDriveCommon.LinAlg.Vector(new double[1] { crossPoint[0] }));
            // This slice starts just after postRangeNdx, so the max-curve point before the
            // crossing is not repeated. The -1 end argument is passed to slice as given.
            tmp.Add(maxCurve.Item1.slice(postRangeNdx + 1, -1));

            r1 = Privalix.TcDriveCommon.LinAlg.Vector.StackVectors(tmp);

            tmp = new List<Privalix.TcDriveCommon.LinAlg.Vector>();
            // The y parts are built with the same slice bounds as the x parts, so r1 and r2 stay
            // the same length.
            tmp.Add(y.slice(0, preRangeNdx));
            tmp.Add(new Privalix.TcDriveCommon.LinAlg.Vector(new double[1] { crossPoint[1] }));
            tmp.Add(maxCurve.Item2.slice(postRangeNdx + 1, -1));

            r2 = Privalix.TcDriveCommon.LinAlg.Vector.StackVectors(tmp);

            return new Tuple<Privalix.TcDriveCommon.LinAlg.Vector, Privalix.TcDriveCommon.LinAlg.Vector>(r1, r2);
        }
    }
}
