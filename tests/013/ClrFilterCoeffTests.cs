using System;
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests.FilterCoeff
{
    public class ClrFilterCoeffTests
    {
        /// <summary>Gain in dB of a set of 7-double sections (G, b0, b1, b2, a0, a1, a2) at f.</summary>
        internal static double GainDb(double[] q, double f, double fs)
        {
            // zi is z^-1 on the unit circle at f. Each section is evaluated as G·B(zi)/A(zi) with
            // Horner's rule.
            Complex h = 1, zi = Complex.FromPolarCoordinates(1, -2 * Math.PI * f / fs);
            for (int i = 0; i < q.Length / 7; i++)
                h *= q[i * 7] * (q[i * 7 + 1] + zi * (q[i * 7 + 2] + zi * q[i * 7 + 3])) / (q[i * 7 + 4] + zi * (q[i * 7 + 5] + zi * q[i * 7 + 6]));
            return 20 * Math.Log10(h.Magnitude);
        }

        private static ClrFilterCoeff Design(uint name, uint order, double fc, double fs, uint type, double bandwidth, double ripple)
        {
            var c = new ClrFilterCoeff();
            Assert.True(c.calcCoeff(name, order, fc, fs, type, bandwidth, ripple));
            return c;
        }

        private static void Close(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 9);
        }

        [Fact]
        public void ButterworthLowPassExpandsToTheStandardPolynomials()
        {
            // Name 1 with type 1 is the Butterworth low pass, and order 4 gives 5 coefficients in
            // B and in A.
            using (var c = Design(1, 4, 100, 1000, 1, 0, 0))
            {
                Close(new[] { 0.004824343358, 0.019297373431, 0.028946060146, 0.019297373431, 0.004824343358 }, c.GetVecB());
                Close(new[] { 1, -2.369513007182, 2.313988414416, -1.054665405879, 0.187379492368 }, c.GetVecA());
                double[] q = c.getTotolBiquad(), sos = c.GetSOS();
                // 7 doubles per section in q and 6 per SOS row, for two sections.
                Assert.Equal(14, q.Length);
                Assert.Equal(12, sos.Length);
                // The SOS rows carry the section gain in their numerator.
                Assert.Equal(q[0] * q[2], sos[1], 12);
                Assert.Equal(q[12], sos[10], 12);
                // -3.0103 dB is 20·log10(1/√2), the Butterworth gain at the cut-off.
                Assert.Equal(-3.0103, GainDb(q, 100, 1000), 3);
            }
        }

        [Fact]
        public void OddOrderEndsWithAFirstOrderSection()
        {
            using (var c = Design(1, 5, 100, 1000, 2, 0, 0))
            {
                double[] q = c.getTotolBiquad();
                Assert.Equal(21, q.Length);
                Assert.Equal(6, c.GetVecA().Length);
                // Exactly one section has a2 = 0, the first-order one.
                Assert.Single(q.Where((v, i) => i % 7 == 6 && v == 0));
                Assert.Equal(-3.0103, GainDb(q, 100, 1000), 3);
                // Type 2 is a high pass, so it passes at 0 dB just below Nyquist (500 Hz).
                Assert.Equal(0, GainDb(q, 499, 1000), 3);
            }
        }

        [Fact]
        public void ChebyshevBandFiltersMatchTheStandardDesignAndRippleAtTheEdges()
        {
            using (var stop = Design(2, 3, 100, 1000, 4, 100, 0.5))
            {
                // A band filter doubles the order, so order 3 gives 7 coefficients.
                Close(new[] { 0.518247734622, -1.921768287536, 3.930179444265, -4.822270131521, 3.930179444265, -1.921768287536, 0.518247734622 }, stop.GetVecB());
                Close(new[] { 1, -2.932926552154, 4.672770454034, -4.585484417056, 2.996024767469, -1.147395737384, 0.228059136273 }, stop.GetVecA());
                // The stop band's upper edge is fc + bandwidth = 200 Hz, where the gain equals
                // -ripple.
                Assert.Equal(-0.5, GainDb(stop.getTotolBiquad(), 200, 1000), 6);
            }
            using (var pass = Design(2, 4, 100, 1000, 3, 150, 1))
            {
                double[] q = pass.getTotolBiquad();
                Assert.Equal(28, q.Length);
                // The pass band runs from 100 to 100 + 150 = 250 Hz, with a 1 dB ripple at both
                // edges.
                Assert.Equal(-1, GainDb(q, 100, 1000), 6);
                Assert.Equal(-1, GainDb(q, 250, 1000), 6);
                Assert.True(GainDb(q, 20, 1000) < -60);
            }
            using (var high = Design(2, 2, 100, 1000, 2, 0, 1))
                Close(new[] { 1, -1.274238074201, 0.544114350813 }, high.GetVecA());
        }

        [Theory]
        [InlineData(1u, 21u, 100.0, 1u, 0.0, 0.0)]  // low pass above order 20
        [InlineData(1u, 11u, 100.0, 3u, 50.0, 0.0)] // band above order 10
        [InlineData(1u, 0u, 100.0, 1u, 0.0, 0.0)]
        [InlineData(1u, 4u, 500.0, 1u, 0.0, 0.0)]   // cut-off at Nyquist
        [InlineData(1u, 4u, 400.0, 4u, 100.0, 0.0)] // upper edge at Nyquist
        [InlineData(2u, 4u, 100.0, 1u, 0.0, 0.0)]   // Chebyshev without ripple
        [InlineData(1u, 4u, 100.0, 0u, 0.0, 0.0)]   // type None
        [InlineData(3u, 4u, 100.0, 1u, 0.0, 0.0)]
        public void RefusedSpecificationGivesNoCoefficients(uint name, uint order, double fc, uint type, double bandwidth, double ripple)
        {
            using (var c = new ClrFilterCoeff())
            {
                // A valid design comes first, so the refused call must also clear the earlier
                // coefficients.
                Assert.True(c.calcCoeff(1, 2, 100, 1000, 1, 0, 0));
                Assert.False(c.calcCoeff(name, order, fc, 1000, type, bandwidth, ripple));
                Assert.Empty(c.getTotolBiquad());
                Assert.Empty(c.GetVecA());
                Assert.Empty(c.GetSOS());
            }
        }

        [Fact]
        public void DisposedWrapperRefusesAndReadsEmpty()
        {
            var c = Design(1, 2, 100, 1000, 1, 0, 0);
            c.Dispose();
            // After Dispose, calcCoeff refuses and the getters read empty.
            Assert.False(c.calcCoeff(1, 2, 100, 1000, 1, 0, 0));
            Assert.Empty(c.GetVecB());
        }
    }
}
