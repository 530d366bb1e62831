/*
 * Evaluates elliptic integrals and Jacobi elliptic functions. Rf computes the symmetric integral
 * R_F by duplication, CompleteIntegral wraps it into F(phi, k), and CompleteIntegralB gets the
 * complete integral from an arithmetic-geometric mean instead. Three routines return sn, cn, dn
 * and sn/cn in an EllipticFunctions value. Each uses an AGM followed by a descending transform,
 * but they take the parameter in different forms: JEllipticFunctionsB and JEllipticFunctionsC take
 * m, and JEllipticFunctions takes the complementary parameter. Jacobi_sd_cd_nd builds the dn
 * ratios from JEllipticFunctionsC, and the static fields are only read.
 */
using System;
using System.Numerics;

namespace TwinCAT.Measurement.FilterDesigner
{
    /// <summary>
    /// Summary description for Elliptic
    /// </summary>
    public class Elliptic
    {
        /// <summary>
        /// Rf rejects inputs whose pairwise sums fall below TINY or whose largest value exceeds
        /// BIG, stops iterating once the relative spread is within ERRTOL, and uses C1 to C4 as
        /// series coefficients; Jacobi_sd_cd_nd also returns BIG as an overflow value.
        /// </summary>
        static float TINY = (float)1.5e-38, BIG = (float)3.0e37, ERRTOL = (float)0.08, THIRD = (float)(1.0 / 3.0);
        static float C1 = (float)(1.0 / 24.0), C2 = (float)0.1, C3 = (float)(3.0 / 44.0), C4 = (float)(1.0 / 14.0);

        // Elliptic Integral of the first kind
        public static float Rf(float x, float y, float z)
        {

            // Invalid input returns 0, so a 0 result can mean rejection; the pairwise-sum test
            // allows at most one zero argument.
            if (Math.Min(Math.Min(x, y), z) < 0.0 || Math.Min(Math.Min(x + y, x + z), y + z) < TINY || Math.Max(Math.Max(x, y), z) > BIG)
            {
                return 0;
            }
       
            float alamb, avex, delx, dely, delz, e2, e3; 
            float xt, yt, zt;

            xt = x;
            yt = y;
            zt = z;

            // Each pass replaces every value by a quarter of (value + lambda), which keeps R_F
            // unchanged while shrinking the spread. Example: Rf(1,1,1) gives lambda 3, all values
            // stay 1, the deltas and e2, e3 are 0, and the result is 1.
            do
            {
                float sqrtx = (float)(Math.Sqrt(xt));
                float sqrty = (float)(Math.Sqrt(yt));
                float sqrtz = (float)(Math.Sqrt(zt));

                alamb = sqrtx * (sqrty + sqrtz) + sqrty * sqrtz;
                xt = (float)(0.25 * (xt + alamb));
                yt = (float)(0.25 * (yt + alamb));
                zt = (float)(0.25 * (zt + alamb));

                avex = (float)(THIRD * (xt + yt + zt));
                delx = (avex - xt) / avex;
                dely = (avex - yt) / avex;
                delz = (avex - zt) / avex;


            }
            while (Math.Max(Math.Max(Math.Abs(delx), Math.Abs(dely)), Math.Abs(delz)) > ERRTOL);

            e2 = delx * dely - delz * delz;
            e3 = delx * dely * delz;

            return ((float)(1.0 + (C1 * e2 - C2 - C3 * e3) * e2 + C4 * e3) / ((float)Math.Sqrt((double)avex)));

        }

        /// <summary>
        /// Incomplete integral of the first kind F(phi, k) = sin(phi) * R_F(cos²phi, 1 - k²
        /// sin²phi, 1); the second argument is written as (1 - sin(phi)*k)(1 + sin(phi)*k).
        /// </summary>
        public static float CompleteIntegral(float phi, float ak)
        {
            // With phi = pi/2 the first argument is about 0 and this gives the complete integral;
            // ak = 0 then gives Rf(0,1,1) = pi/2.
            float a = (float)Math.Sin(phi);
            return a * Rf((float)Math.Pow(Math.Cos(phi), 2),
            (float)((1.0 - a * ak) * (1.0 + a * ak)), 1);
        }

        /// <summary>
        /// Takes the modulus k, squares it to m, and returns pi over twice the AGM of 1 and sqrt(1
        /// - m), stopping when the half difference falls below 1e-15. Example: k = 0 breaks at i =
        /// 1 and returns pi/2.
        /// </summary>
        public static float CompleteIntegralB(float k)
        {
            int i;
            double[] AA = new double[100];
            double[] BB = new double[100];
            double[] CC = new double[100];
            k *= k;
            AA[0] = 1;
            BB[0] = System.Math.Sqrt(1 - k);
            CC[0] = System.Math.Sqrt(k);

            for (i = 1; i < 100; i++)
            {
                AA[i] = (AA[i - 1] + BB[i - 1]) / 2;
                BB[i] = System.Math.Sqrt(AA[i - 1] * BB[i - 1]);
                CC[i] = (AA[i - 1] - BB[i - 1]) / 2;
                if (CC[i] < 1.0E-15)
                {
                    break;
                }
            }
            return (float)(System.Math.PI / (2 * AA[i]));
        }

        /// <summary>
        /// k is used as the parameter m, since b starts at sqrt(1 - k).
        /// </summary>
        public static EllipticFunctions JEllipticFunctionsB(double u, double k)
        {

            EllipticFunctions my = new EllipticFunctions();
            int i;
            double[] a_n = new double[100];
            double[] b_n = new double[100];
            double[] c_n = new double[100];
            double[] phi_n = new double[100];

            a_n[0] = 1.0;
            b_n[0] = System.Math.Sqrt(1.0 - k);
            c_n[0] = k;

            for (i = 1; i < 100; i++)
            {
                a_n[i] = (a_n[i - 1] + b_n[i - 1]) / 2;
                b_n[i] = System.Math.Sqrt(a_n[i - 1] * b_n[i - 1]);
                c_n[i] = (a_n[i - 1] - b_n[i - 1]) / 2;
#pragma warning disable
                if (c_n[i] < 0.000000000001)
                {
                    break;
                }
            }

            // The descent starts from 2^i a_i u and averages each phi with asin(c_j sin phi_j /
            // a_j). Example: k = 0 stops at i = 1, so phi_1 = 2u and phi_0 = u, giving sin u, cos
            // u and dn = cos u / cos u = 1.
            phi_n[i] = System.Math.Pow(2, i) * a_n[i] * u;
        
            for (int j = i; j > 0; j--)
            {
                phi_n[j - 1] = 0.5 * (phi_n[j] + System.Math.Asin(c_n[j] * System.Math.Sin(phi_n[j]) / a_n[j]));
            }

            my.sn = System.Math.Sin(phi_n[0]);
            my.cn = System.Math.Cos(phi_n[0]);
            my.sc = my.sn / my.cn;
            my.dn = System.Math.Cos(phi_n[0]) / System.Math.Cos(phi_n[1] - phi_n[0]);

            return my;
        }


        public static EllipticFunctions JEllipticFunctions(float x, float mc)
        {
            EllipticFunctions my = new EllipticFunctions();

            float a = (float)0.0, c = (float)0.0, d = (float)0.0, e = (float)0.0, b;
            int kota = 0;
            bool bo;
            float sn, cn;
            float dn = (float)0.0;
            // sc holds pi/2 so that sin(sc - x) yields cos x; hpi is the 1/3 used in the sinh
            // series further down.
            float sc = (float)1.5707964;
            float hpi = (float)0.33333334;
            float[,] ee;
            ee = new float[2, 14];


            if (mc != 0)
            {
                // Negative mc: with e = 1 - mc, mc becomes -mc/e and x is scaled by sqrt(e). This
                // is undone after the descent by swapping cn and dn and dividing sn by sqrt(e).
                // Example: mc = -1 gives mc = 0.5 and x times sqrt 2.
                bo = (mc < 0);
                if (bo)
                {
                    //zeta transformation
                    e = 1 - mc;
                    mc = -mc / e;
                    e = (float)System.Math.Sqrt((double)e);
                    x = e * x;
                }
                dn = a = (float)1.0;

                // Stores a and sqrt(mc) per level in ee until they agree within CA relative to a,
                // for at most 13 levels; kota marks the last level stored.
                for (b = 0; b <= 12; b++)
                {
                    //Loop
                    kota = (int)b;
                    ee[0, (int)b] = a;
                    ee[1, (int)b] = mc = (float)System.Math.Sqrt((double)mc);
                    d = (a + mc) / 2;
                    if ((System.Math.Abs(a - mc)) <= CA * a)
                    {
                        break;
                    }
                    mc = a * mc;
                    a = d;
                }
                x = d * x;
                sn = (float)System.Math.Sin((double)x);
                cn = (float)System.Math.Sin(sc - x);

                // When sin x is exactly 0, sn and cn stay sin x and cos x and dn stays 1.
                // Otherwise the descent leaves d equal to cn/sn of the original argument, so
                // 1/sqrt(d² + 1) is |sn| and sin x supplies its sign.
                if (sn == 0)
                {
                }
                else
                {
                    a = cn / sn;
                    d = d * a;

                    for (b = kota; b >= 0; b--)
                    {
                        //Descending preodically transformation

                        c = ee[0, (int)b];
                        a = d * a;
                        d = dn * d;
                        dn = (ee[1, (int)b] + a) / (c + a);
                        a = d / c;

                    }

                    a = (float)(1.0 / System.Math.Sqrt((double)(d * d + 1.0)));

                    sn = sn < 0 ? -a : a;
                    cn = d * sn;
                }

                if (bo)
                {
                    //Inverse zeta transformation
                    a = dn;
                    dn = cn;
                    cn = a;
                    sn = sn / e;
                }
            }

            //Traditional mapping
            else
            {
                // mc = 0: cn = dn = sech x, and sn is tanh x; for |x| under 3 it is computed as
                // sech x times sin x plus an x³ and x⁷ correction standing in for sinh x.
                e = (float)System.Math.Exp((double)x);
                a = (float)1.0 / e;
                c = a + e;
                cn = dn = (float)2.0 / c;

                if (Math.Abs(x) < 3.0)
                {
                    e = x * x * x;
                    sn = (float)(cn * (e * (hpi + e * x * 3.96825396825 * 0.0001) + Math.Sin(x)));
                }
                else
                {
                    sn = (e - a) / c;
                }
            }
            my.sn = sn;
            my.cn = cn;
            my.dn = dn;
            my.sc = sn / cn;
            return my;
        }

        static double CA = 0.0003;

        /// <summary>
        /// If dn is exactly 0, all three outputs become BIG instead of dividing.
        /// </summary>
        public static void Jacobi_sd_cd_nd(double u, double x, out double sd, out double cd, out double nd)
        {

            double sn, cn, dn;
            JEllipticFunctionsC(u, x, out sn, out cn, out dn);
            if (dn == 0)
            {
                sd = Elliptic.BIG;
                cd = Elliptic.BIG;
                nd = Elliptic.BIG;
                return;
            }

            sd = sn / dn;
            cd = cn / dn;
            nd = 1.0 / dn;
        }

        /// <summary>
        /// x is the parameter m. The AGM runs at most 8 steps (9 stored levels) until CC/AA is
        /// within tol, then descends from phi = 2^n AA_n u, with c counting 2^n. The returned value
        /// also carries sn/cn when cn is nonzero.
        /// </summary>
        public static EllipticFunctions JEllipticFunctionsC(double u, double x, out double sn, out double cn, out double dn)
        {
            EllipticFunctions my = new EllipticFunctions();
            double a, c, b, phi, t;
            double tol = 1.1102230246251565e-16;
            double[] AA = new double[9];
            double[] CC = new double[9];
            int ii;

            if ((x < 0) || (x > 1))
            {
                sn = 0;
                cn = 0;
                dn = 0;
            }

            if ((x < 1e-9))
            {
                t = System.Math.Sin(u);
                b = System.Math.Cos(u);
                a = 0.25 * x * (u - t * b);
                sn = t - a * b;
                cn = b + a * t;
                dn = 1 - 0.5 * x * t * t;
            }

            if (x >= 1 - 1e-10)
            {
                a = 0.25 * (1 - x);
                b = System.Math.Cosh(u);
                t = System.Math.Tanh(u);
                phi = 1 / b;
                c = b * System.Math.Sinh(u);
                sn = t + a * (c - u) / (b * b);
                a *= t * phi;
                cn = phi - a * (c - u);
                dn = phi + a * (c + u);

            }
            // The AGM path runs for every x after the branches above, and its values are the ones
            // sn, cn and dn hold on return.
            AA[0] = 1.0;
            b = System.Math.Sqrt(1.0 - x);
            CC[0] = System.Math.Sqrt(x);
            c = 1.0;
            ii = 0;
            while (System.Math.Abs(CC[ii] / AA[ii]) > tol)
            {
                if (ii > 7)
                {
                    break;
                }
                a = AA[ii];
                ii += 1;
                CC[ii] = (a - b) / 2.0;
                t = System.Math.Sqrt(a * b);
                AA[ii] = (a + b) / 2.0;
                b = t;
                c *= 2.0;
            }
            phi = c * AA[ii] * u;
            do
            {
                t = CC[ii] * System.Math.Sin(phi) / AA[ii];
                b = phi;
                phi = (System.Math.Asin(t) + phi) / 2.0;
                ii -= 1;
            } while (ii > 0);
            sn = System.Math.Sin(phi);
            t = System.Math.Cos(phi);
            cn = t;
            dn = t / System.Math.Cos(phi - b);

            my.sn = sn;
            my.cn = cn;
            my.dn = dn;

            if (cn != 0)
            {
                my.sc = sn / cn;
            }

            return my;
        }

    }
}
