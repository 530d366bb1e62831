// The design maths of the filter-coefficient kernel (native C++ once), rewritten in C#: the analog
// Butterworth or Chebyshev type I prototype, its transformation to low pass, high pass, band pass or band
// stop at pre-warped edge frequencies, the bilinear transform, and the grouping into biquads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace TcFilter_Static
{
    internal static class FilterDesign
    {
        /// <summary>Highest prototype order: band filters double it, so they stop at 10.</summary>
        public const uint MaxOrder = 20, MaxBandOrder = 10;

        private static bool IsBand(E_FTR_Type type) => type == E_FTR_Type.eBandPass || type == E_FTR_Type.eBandStop;

        /// <summary>Order of the digital transfer function.</summary>
        public static int Degree(uint order, E_FTR_Type type) => (int)order * (IsBand(type) ? 2 : 1);

        /// <summary>
        /// Sections of 7 doubles (G, b0, b1, b2, a0, a1, a2), H(z) = G (b0 + b1 z^-1 + b2 z^-2) / (a0 + a1 z^-1 + a2 z^-2),
        /// with b0 = a0 = 1; the gain is shared evenly by the sections. The cut-off fc is the -3 dB point of a
        /// Butterworth and the ripple edge of a Chebyshev filter (ripple in dB); band filters run from fc to
        /// fc + bandwidth. Null when the specification is refused.
        /// </summary>
        public static double[][] Biquads(E_FTR_Name name, uint order, double fc, double fs, E_FTR_Type type, double bandwidth, double ripple)
        {
            bool band = IsBand(type);
            double fUpper = band ? fc + bandwidth : fc;
            if ((name != E_FTR_Name.eButterworth && name != E_FTR_Name.eChebyshev) || type < E_FTR_Type.eLowPass || type > E_FTR_Type.eBandStop
                || order < 1 || order > (band ? MaxBandOrder : MaxOrder) || !(fs > 0) || !(fc > 0) || !(fUpper < fs / 2)
                || (band && !(bandwidth > 0)) || (name == E_FTR_Name.eChebyshev && !(ripple > 0)))
                return null;

            int n = (int)order;
            // Prototype poles at cut-off 1 rad/s: -sr sin(t) + j si cos(t); Butterworth has sr = si = 1.
            double sr = 1, si = 1, h0 = 1;
            if (name == E_FTR_Name.eChebyshev)
            {
                double eps = Math.Sqrt(Math.Pow(10, ripple / 10) - 1);
                double mu = Math.Log(1 / eps + Math.Sqrt(1 / (eps * eps) + 1)) / n;
                sr = Math.Sinh(mu);
                si = Math.Cosh(mu);
                // An even order starts the pass band at the bottom of the ripple.
                if (n % 2 == 0) h0 = 1 / Math.Sqrt(1 + eps * eps);
            }
            double w1 = 2 * fs * Math.Tan(Math.PI * fc / fs), w2 = 2 * fs * Math.Tan(Math.PI * fUpper / fs);
            double w0 = Math.Sqrt(w1 * w2), bw = w2 - w1;
            double centre = 2 * Math.Atan(w0 / (2 * fs));

            double[] num2, num1 = null;
            Complex reference;
            switch (type)
            {
                case E_FTR_Type.eLowPass: num2 = new[] { 1.0, 2, 1 }; num1 = new[] { 1.0, 1, 0 }; reference = 1; break;
                case E_FTR_Type.eHighPass: num2 = new[] { 1.0, -2, 1 }; num1 = new[] { 1.0, -1, 0 }; reference = -1; break;
                case E_FTR_Type.eBandPass: num2 = new[] { 1.0, 0, -1 }; reference = Complex.FromPolarCoordinates(1, centre); break;
                default: num2 = new[] { 1.0, -2 * Math.Cos(centre), 1 }; reference = 1; break;
            }

            var sections = new List<double[]>();
            for (int i = 0; i < (n + 1) / 2; i++)
            {
                double t = Math.PI * (2 * i + 1) / (2 * n);
                bool real = 2 * i + 1 == n;
                Complex p = new Complex(-sr * Math.Sin(t), real ? 0 : si * Math.Cos(t));
                foreach (Complex[] pair in AnalogPoles(p, real, type, w1, w0, bw))
                {
                    Complex z1 = Bilinear(pair[0], fs), z2 = pair.Length > 1 ? Bilinear(pair[1], fs) : 0;
                    double[] den = { 1, -(z1 + z2).Real, (z1 * z2).Real };
                    sections.Add(new[] { 1.0 }.Concat(pair.Length > 1 ? num2 : num1).Concat(den).ToArray());
                }
            }
            sections = sections.OrderBy(s => Math.Abs(s[6])).ToList();

            Complex response = 1, zi = 1 / reference;
            foreach (double[] s in sections)
                response *= (s[1] + zi * (s[2] + zi * s[3])) / (s[4] + zi * (s[5] + zi * s[6]));
            double g = Math.Pow(h0 / response.Magnitude, 1.0 / sections.Count);
            foreach (double[] s in sections)
                s[0] = g;
            return sections.ToArray();
        }

        /// <summary>
        /// The analog poles that the prototype pole p (upper half plane) and its conjugate become, grouped by
        /// section: a conjugate pair, two real poles, or one real pole (odd low and high pass).
        /// </summary>
        private static IEnumerable<Complex[]> AnalogPoles(Complex p, bool real, E_FTR_Type type, double w1, double w0, double bw)
        {
            if (type == E_FTR_Type.eLowPass || type == E_FTR_Type.eHighPass)
            {
                Complex s = type == E_FTR_Type.eLowPass ? p * w1 : w1 / p;
                yield return real ? new[] { s } : new[] { s, Complex.Conjugate(s) };
                yield break;
            }
            // s^2 - b s + w0^2 = 0 with b = p bw (band pass) or bw / p (band stop).
            Complex b = type == E_FTR_Type.eBandPass ? p * bw : bw / p;
            Complex root = Complex.Sqrt(b * b - 4 * w0 * w0);
            Complex s1 = (b + root) / 2, s2 = (b - root) / 2;
            if (real)
                yield return new[] { s1, s2 };
            else
            {
                yield return new[] { s1, Complex.Conjugate(s1) };
                yield return new[] { s2, Complex.Conjugate(s2) };
            }
        }

        private static Complex Bilinear(Complex s, double fs) => (2 * fs + s) / (2 * fs - s);

        /// <summary>Product of two polynomials given by their coefficients.</summary>
        public static double[] Multiply(double[] x, double[] y)
        {
            double[] r = new double[x.Length + y.Length - 1];
            for (int i = 0; i < x.Length; i++)
                for (int j = 0; j < y.Length; j++)
                    r[i + j] += x[i] * y[j];
            return r;
        }
    }
}
