/*
 * Finds the roots of real polynomials of degree two, three and four, each given as a float array
 * of coefficients in ascending power order (index k holds the coefficient of x^k); the leading
 * coefficient is a divisor and so must be nonzero. QuadRoots returns real parts in row 0 and
 * imaginary parts in row 1, one column per root, while CubicRoots and QuarticRoots return one row
 * per root with the real part in column 0 and the imaginary part in column 1. QuarticRoots turns
 * its input into a resolvent cubic, solves it with CubicRoots, and builds the four roots from
 * square roots of two of the resolvent's roots.
 */
using System;
using System.Linq;
using System.Numerics;

namespace TwinCAT.Measurement.FilterDesigner
{
    public class Roots
    {
        /// <summary>
        /// Determines the roots of a second order polynomial
        /// </summary>
        /// <param name="polyin">second order polynomial</param>
        /// <returns>roots</returns>
        public static float[,] QuadRoots(float[] polyin)
        {
            float[,] roots = new float[2, 2];
            float b, c, d;
            float tte;

            // b is half the sum of the roots, -a1/(2·a2), and c is their product, a0/a2, so the
            // roots are b ± sqrt(b² - c).
            b = -polyin[1] / polyin[2] / 2;
            c = polyin[0] / polyin[2];

            d = b * b - c;

            if (d > 0)
            {
                // The root of larger magnitude adds sqrt(d) with the sign of b to avoid
                // cancellation, and the other is the product c divided by it; for x² - 3x + 2, b =
                // 1.5, c = 2 and d = 0.25 give 2, then 2 / 2 = 1.
                if (b > 0)
                {
                    roots[0, 1] = (float)(Math.Sqrt((double)d) + b);
                    b = roots[0, 1];
                }
                else
                {
                    tte = (float)(-Math.Sqrt((double)d) + b);
                    roots[0, 1] = tte;
                    b = tte;
                }
                roots[0, 0] = c / b;
                roots[1, 0] = 0;
                roots[1, 1] = 0;
            }
            else
            {
                // A negative d gives b ± i·sqrt(-d), and d = 0 gives b twice; for x² + 2x + 5, b =
                // -1 and d = -4, so the roots are -1 ± 2i.
                tte = (float)Math.Sqrt((double)-d);
                d = tte;
                roots[1, 0] = tte;
                roots[1, 1] = -d;
                roots[0, 0] = b;
                roots[0, 1] = b;
            }
            return roots;
        }

        /// <summary>
        /// Determines the roots of a third order polynomial using Cardan's solving for cubic equations
        /// independent signs according to Mathematica and Tartaglia (http://de.wikipedia.org/wiki/Cardanische_Formeln)
        /// </summary>
        /// <param name="polyin">third order polynomial</param>
        /// <returns>roots</returns>
        public static float[,] CubicRoots(float[] polyin)
        {
            float P, Q, D;
            float[,] roots = new float[3, 2];

            // P and Q are the coefficients of the depressed cubic t³ + Pt + Q under x = t -
            // a2/(3·a3), and the sign of D selects the branch below.
            P = (float)((3 * polyin[1] / polyin[3] - Math.Pow((polyin[2] / polyin[3]), 2)) / 3);
            Q = (float)((2 * Math.Pow((polyin[2] / polyin[3]), 3) - 9 * polyin[2] * polyin[1] / Math.Pow(polyin[3], 2) + 27 * polyin[0] / polyin[3]) / 27);

            D = (float)(Math.Pow(Q, 2) / 4 + Math.Pow(P, 3) / 27);

            if (P == 0 & Q == 0 & D == 0)
            {
                // Triple root -cbrt(a0/a3). Math.Pow returns NaN for a negative base with a
                // fractional exponent, so the root of the magnitude is taken and the sign is restored.
                roots[0, 0] = (float)(Math.Pow(Math.Abs(polyin[0] / polyin[3]), (double)1 / 3) * (-Math.Sign(polyin[0] / polyin[3])));//u
                if (float.IsNaN(roots[0, 0]))
                {
                    throw new System.InvalidOperationException("root of negative is NaN");
                }
                roots[1, 0] = roots[0, 0];
                roots[2, 0] = roots[0, 0];
            }
            else if (D > 0.0000000001)
            {
                // One real root and a conjugate pair: u and v are real cube roots of -Q/2 ±
                // sqrt(D), with signs handled by hand because Math.Pow gives NaN for a negative
                // base. For x³ - 1, Q = -1 and D = 0.25, so u = 1, v = 0, giving 1 and -0.5 ±
                // 0.866i.
                float u, v, tte;
                tte = (float)((-1 * Q / 2) + Math.Sqrt((double)D));
                u = (float)(Math.Sign(tte) * Math.Pow(Math.Abs(tte), (double)1 / 3));
                tte = (float)((-1 * Q / 2) - Math.Sqrt((double)D));
                v = (float)Math.Pow(Math.Abs(tte), (double)1 / 3);
                if (tte < 0)
                {
                    v = -v;
                }

                roots[0, 0] = (float)(u + v - polyin[2] / (3 * polyin[3]));//first root (real)
                roots[1, 0] = (float)((-1 * (u + v) / 2 - polyin[2] / (3 * polyin[3])));//second root
                roots[1, 1] = (float)((u - v) * Math.Sqrt(3) / 2);//second root
                roots[2, 0] = (float)((-1 * (u + v) / 2 - polyin[2] / (3 * polyin[3])));//third root
                roots[2, 1] = (float)(-1 * (u - v) * Math.Sqrt(3) / 2);//third root
            }
            else
            {

                // Three real roots found trigonometrically, with g = sqrt(-P³/27) and u = cbrt(g);
                // the imaginary columns keep their default zero. For x³ - x, P = -1 and Q = 0, so
                // u ≈ 0.577 and alpha = π/2, giving 1, -1 and 0.
                float u, g, alpha, cubR, cubS, eta;

                g = (float)(Math.Sqrt(Math.Pow(Q, 2) / 4 - D));
                u = (float)(Math.Pow(g, (double)1 / 3));
                alpha = (float)Math.Acos((double)(-1 * (Q / (2 * g))));

                cubR = u * (-1);
                cubS = (float)(Math.Cos((double)alpha / 3));
                eta = (float)(Math.Sqrt(3) * Math.Sin((double)alpha / 3));
                // P now holds the shift -a2/(3·a3) that undoes the substitution.
                P = (float)(polyin[2] / (3 * polyin[3]) * (-1)); ;

                roots[0, 0] = (float)(2 * u * Math.Cos((double)alpha / 3) - polyin[2] / (3 * polyin[3]));
                roots[1, 0] = (float)(cubR * (cubS + eta) + P);
                roots[2, 0] = (float)(cubR * (cubS - eta) + P);

            }
            return roots;
        }

        /// <summary>
        /// Determines the roots of a fourth order polynomial using Euler-Ferrari
        /// deprecated sign for square root from eq-20
        /// subsequently added minus before Euler-Ferrari equationq
        /// </summary>
        /// <param name="polyin">fourth order polynomial</param>
        /// <returns>roots</returns>
        public static float[,] QuarticRoots(float[] polyin)
        {
            float[,] roots = new float[4, 2];
            // Normalising writes into the caller's array, which afterwards holds the monic
            // coefficients with polyin[4] equal to 1.
            polyin[0] = polyin[0] / polyin[4];
            polyin[1] = polyin[1] / polyin[4];
            polyin[2] = polyin[2] / polyin[4];
            polyin[3] = polyin[3] / polyin[4];
            polyin[4] = 1;

            float[] cubic = new float[4];
            // p, q and r are the coefficients of the depressed quartic t⁴ + pt² + qt + r under x =
            // t - a3/4.
            float p = polyin[2] - 3 * polyin[3] * polyin[3] / 8;
            float q = (float)(polyin[1] + Math.Pow(polyin[3], 3) / 8 - polyin[3] * polyin[2] / 2);
            float r = (float)(polyin[0] - 3 * Math.Pow(polyin[3], 4) / 256 + polyin[3] * polyin[3] * polyin[2] / 16 - polyin[3] * polyin[1] / 4);
            cubic[0] = 0;
            cubic[1] = 0;
            cubic[2] = 0;
            cubic[3] = 1;
            // The square roots of this resolvent's three roots, taken with product -q/8, sum to a
            // root t of the depressed quartic.
            cubic[2] = p / 2;
            cubic[1] = (p * p - 4 * r) / 16;
            cubic[0] = -q * q / 64;
            float[,] cubicR = CubicRoots(cubic);
            Complex y1 = new Complex();
            Complex y2 = new Complex();
            // The first loop sets y1 from the first non-NaN resolvent root and leaves i just past
            // it, so the second loop sets y2 from the next one; either stays zero if none is
            // found.
            int i = 0;
            for (; i < 3; i++)
            {
                if (!(float.IsNaN(cubicR[i, 0])))
                {
                    if (cubicR[i, 0] > 0 & cubicR[i, 1] == 0)
                    {
                        y1 = new Complex(Math.Sqrt(cubicR[i, 0]), 0);
                        i++;
                        break;
                    }
                    else
                    {
                        y1 = Complex.Sqrt(new Complex(cubicR[i, 0], cubicR[i, 1]));
                        i++;
                        break;
                    }
                }
            }
            for (; i < 3; i++)
            {
                if (!(float.IsNaN(cubicR[i, 0])))
                {
                    if (cubicR[i, 0] > 0 & cubicR[i, 1] == 0)
                    {
                        y2 = new Complex(Math.Sqrt(cubicR[i, 0]), 0);
                        break;
                    }
                    else
                    {
                        y2 = Complex.Sqrt(new Complex(cubicR[i, 0], cubicR[i, 1]));
                        break;
                    }
                }
            }

            // W is the third square root, chosen so that y1·y2·W = -q/8. The four sign patterns
            // with an even number of minus signs give the values of t, and subtracting c = a3/4
            // shifts them back to x.
            if (y1.Imaginary == 0 & y2.Imaginary == 0)
            {
                Complex W;
                if ((y1.Real != 0) & (y2.Real != 0))
                {
                    W = new Complex((-q / (8 * y1.Real * y2.Real)), 0);
                }
                else
                {
                    W = new Complex(0, 0);
                }
                Complex c;
                if (polyin[4] != 0)
                {
                    c = new Complex(polyin[3] / (4 * polyin[4]), 0);
                }
                else
                {
                    c = new Complex(0, 0);
                }
                roots[0, 0] = (float)(y1.Real + y2.Real + W.Real - c.Real);
                roots[1, 0] = (float)(y1.Real - y2.Real - W.Real - c.Real);
                roots[2, 0] = (float)(-y1.Real + y2.Real - W.Real - c.Real);
                roots[3, 0] = (float)(-y1.Real - y2.Real + W.Real - c.Real);
            }
            else
            {
                // When y1·y2 is zero, W is the square root of the third resolvent root, -p/2 minus
                // the other two, because the resolvent's roots sum to -p/2. For x⁴ - 1 the
                // resolvent roots are 0 and ±0.5i, so y1 = 0, y2 = 0.5 + 0.5i and W = 0.5 - 0.5i,
                // giving 1, -1, i and -i.
                Complex W = (Complex.Multiply(y1, y2) != Complex.Zero) ? Complex.Divide((Complex)(-q), 8 * Complex.Multiply(y1, y2)) : Complex.Sqrt(new Complex(-p / 2, 0) - y1 * y1 - y2 * y2);
                Complex c = new Complex(polyin[3] / (4 * polyin[4]), 0);
                roots[0, 0] = (float)((y1.Real + y2.Real + W.Real - c.Real));
                roots[0, 1] = (float)((y1.Imaginary + y2.Imaginary + W.Imaginary - c.Imaginary));
                roots[1, 0] = (float)((y1.Real - y2.Real - W.Real - c.Real));
                roots[1, 1] = (float)((y1.Imaginary - y2.Imaginary - W.Imaginary - c.Imaginary));
                roots[2, 0] = (float)((-y1.Real + y2.Real - W.Real - c.Real));
                roots[2, 1] = (float)((-y1.Imaginary + y2.Imaginary - W.Imaginary - c.Imaginary));
                roots[3, 0] = (float)((-y1.Real - y2.Real + W.Real - c.Real));
                roots[3, 1] = (float)((-y1.Imaginary - y2.Imaginary + W.Imaginary - c.Imaginary));
            }
            return roots;
        }

    }
}
