using System;
using System.Linq;
using Examples.Scope;
using TwinCAT.Measurement.FilterDesigner;
using Xunit;

namespace Tests.FilterDesigner
{
    /// <summary>
    /// Filter design, frequency response, fixed point and cascades of filter sets.
    /// </summary>
    public class FilterDesignTests
    {
        [Fact]
        public void ButterworthLowPassGivesBiquadsThreeDecibelsDownAtTheCutOff()
        {
            // The arguments are name, type, order, cut-off and sample rate; order 4 gives two
            // biquads of six values each and 4 + 1 denominator terms.
            FilterDesignerFilterSet set = FilterDesignVerb.Design(new[] { "Butterworth", "LowPass", "4", "100", "1000" });
            Assert.Equal(12, set.TotalBiquad_Float.Length);
            Assert.Equal(5, set.DenCoeffA.Length);
            Assert.Equal(12, set.CoeffSos.Length);
            // 10 log10(0.5) = -3.0103 dB, half power at the cut-off.
            Assert.Equal(-3.0103, FilterDesignVerb.GainDb(set, 100), 3);
            // Fixed point: every value is a multiple of 2^-30, the b1 of 2 saturates and reads back as 2.
            Assert.All(set.TotalBiquad_Float, v => Assert.Equal(0, v * (1 << 30) % 1, 6));
            // The third value of each biquad is b1.
            Assert.Equal(2, set.TotalBiquad_Float[2]);
            // The fixed-point scale is 2^30, so 2 lies beyond int.MaxValue and saturates.
            Assert.Equal(int.MaxValue, set.TotalBiquad_fixedpt[2]);
        }

        [Fact]
        public void ChebyshevTypesKeepTheRippleAtTheirEdges()
        {
            // Order 3 still takes two biquads, 12 values; the gain at the edge equals the 1 dB
            // ripple.
            var high = FilterDesignVerb.Design(new[] { "Chebyshev", "HighPass", "3", "100", "1000", "0", "1", "FloatingPoint64Bit" });
            Assert.Equal(12, high.TotalBiquad_Float.Length);
            Assert.Equal(-1, FilterDesignVerb.GainDb(high, 100), 6);
            Assert.True(FilterDesignVerb.GainDb(high, 20) < -40);

            var pass = FilterDesignVerb.Design(new[] { "Chebyshev", "BandPass", "4", "100", "1000", "150", "0.5", "FloatingPoint64Bit" });
            // A band filter of order 4 takes four biquads; the band reaches from 100 Hz to 100 +
            // 150 = 250 Hz.
            Assert.Equal(24, pass.TotalBiquad_Float.Length);
            Assert.Equal(-0.5, FilterDesignVerb.GainDb(pass, 100), 6);
            Assert.Equal(-0.5, FilterDesignVerb.GainDb(pass, 250), 6);

            var stop = FilterDesignVerb.Design(new[] { "Chebyshev", "BandStop", "2", "100", "1000", "100", "1", "FloatingPoint64Bit" });
            Assert.Equal(-1, FilterDesignVerb.GainDb(stop, 200), 6);
            // Deep in the stop band between 100 and 200 Hz.
            Assert.True(FilterDesignVerb.GainDb(stop, 146.7) < -40);
        }

        [Fact]
        public void OrderOutOfRangeIsClampedAndBandFiltersStopAtTen()
        {
            // Order 25 is clamped to 20, which gives ten biquads.
            var low = FilterDesignVerb.Design(new[] { "Butterworth", "LowPass", "25", "100", "1000" });
            Assert.Equal(20, low.Order);
            Assert.Equal(60, low.TotalBiquad_Float.Length);
            low.Order = 0;
            // Order 0 is raised to 1, which still takes one biquad.
            Assert.Equal(1, low.Order);
            Assert.Equal(6, low.TotalBiquad_Float.Length);

            low.Order = 14;
            // Band types stop at order 10, and their order doubles the biquad count, giving ten
            // biquads again.
            low.FilterType = FilterType.BandStop;
            Assert.Equal(10, low.Order);
            Assert.Equal(60, low.TotalBiquad_Float.Length);
        }

        [Fact]
        public void NoFilterTypePassesTheSignal()
        {
            var set = FilterDesignVerb.Design(new[] { "Butterworth", "LowPass", "4", "100", "1000" });
            set.FilterType = FilterType.None;
            // One biquad with G = 1, b0 = 1 and all else 0 passes the input unchanged.
            Assert.Equal(new double[] { 1, 1, 0, 0, 0, 0 }, set.TotalBiquad_Float);
        }

        [Fact]
        public void ResponseOnLinearAndLogarithmicAxes()
        {
            var set = new FilterDesignerFilterSetCoeff { SampleRate = 1000, XAxisScale = EXAxisScale.Linear, SupportPoints = 9 };
            // 9 is not kept and the default of 512 stays; 19 below is taken.
            Assert.Equal(512, set.SupportPoints);
            set.SupportPoints = 19;
            set.TotalBiquad_Float = new[] { 0.25, 1, 2, 1, 0, 0 };
            // (1 + z^-1)^2 / 4: the linear sweep leaves out 0 and Nyquist, point 9 of 19 lies at 250 Hz.
            Assert.Equal(19, set.Values.Count);
            // 19 points between 0 and the 500 Hz Nyquist, both left out, lie 25 Hz apart; point 9
            // is (9 + 1) * 25 = 250 Hz, where cos^2(45°) = 0.5 and the phase is -2 * 45°.
            Assert.Equal(250, set.Values[9].Frequency, 9);
            Assert.Equal(0.5, set.Values[9].Gain, 9);
            Assert.Equal(-90, set.Values[9].Phase, 9);

            set.XAxisScale = EXAxisScale.Logarithmic;
            set.MagnitudeMode = EMagnitudeMode.dB;
            // A logarithmic axis cannot start at 0, so it starts at 0.1 Hz.
            Assert.Equal(0.1, set.LowerFrequencyLimit);
            Assert.Equal(0.1, set.Values[0].Frequency, 9);
            // The ratio between neighbours shows the logarithmic spacing, and the last point stays
            // below Nyquist.
            Assert.True(set.Values.Last().Frequency < 500 && set.Values[10].Frequency / set.Values[9].Frequency > 1.5);
            // |H| = cos^2(pi f / fs), in dB.
            Assert.All(set.Values, v => Assert.Equal(40 * Math.Log10(Math.Cos(Math.PI * v.Frequency / 1000)), v.Gain, 9));
        }

        [Fact]
        public void AManualLowerFrequencyLimitAboveTheNewNyquistIsReset()
        {
            var set = new FilterDesignerFilterSetCoeff { SampleRate = 10000, XAxisScale = EXAxisScale.Logarithmic, ScaleMode = EScaleMode.Manual, TotalBiquad_Float = new[] { 0.25, 1, 2, 1, 0, 0 } };
            // 3000 Hz lies below the 5000 Hz Nyquist at 10 kHz and is kept.
            set.LowerFrequencyLimit = 3000;
            Assert.Equal(3000, set.LowerFrequencyLimit);
            // The new Nyquist is 2500 Hz, below the manual limit, so the limit goes back to 0.1.
            set.SampleRate = 5000;
            Assert.Equal(0.1, set.LowerFrequencyLimit, 9);
            Assert.All(set.Values, v => Assert.True(v.Frequency < 2500));
        }

        [Fact]
        public void FixedPointSaturatesAndCascadesMultiply()
        {
            // The scale is 2^30: 1 maps to 2^30, 2.5 saturates at int.MaxValue, -2 fits exactly in
            // int.MinValue, and -0.5 maps to -2^29.
            Assert.Equal(new[] { 1 << 30, int.MaxValue, int.MinValue, -(1 << 29) }, FixedPoint.FloatToFixed(new[] { 1, 2.5, -2, -0.5 }));
            // int.MaxValue reads back as exactly 2.
            Assert.Equal(new[] { 1, 2, -2, -0.5 }, FixedPoint.FixedToFloat(new[] { 1 << 30, int.MaxValue, int.MinValue, -(1 << 29) }));
            // Six values make one biquad, G, b0, b1, b2, a1, a2, with a0 set to 1; the seventh
            // value is no full set and is dropped.
            Biquad b = FixedPoint.DoulbeArrToBiquadListIIR(new[] { 0.5, 1, 2, 1, -0.5, 0.25, 9 }).Single();
            Assert.Equal(new[] { 0.5, 1, 2, 1, 1, -0.5, 0.25 }, new[] { b.G, b.b0, b.b1, b.b2, b.a0, b.a1, b.a2 });

            var low = FilterDesignVerb.Design(new[] { "Butterworth", "LowPass", "2", "100", "1000" });
            var coeff = new FilterDesignerFilterSetCoeff { SampleRate = 1000, TotalBiquad_Float = new[] { 0.25, 1, 2, 1, 0, 0 } };
            low.SupportPoints = coeff.SupportPoints = 19;
            var result = new FilterDesignerFilterSetResult();
            result.AddMember(low);
            result.AddMember(coeff);
            // A member can be added to a cascade only once.
            Assert.Throws<ArgumentException>(() => result.AddMember(coeff));
            // The cascade's own sweep is logarithmic; at each of its points the gains add up in dB.
            Assert.Equal(19, result.Values.Count);
            foreach (FilterDesignerResultValue v in result.Values)
                Assert.Equal(FilterDesignVerb.GainDb(low, v.Frequency) + FilterDesignVerb.GainDb(coeff, v.Frequency), 20 * Math.Log10(v.Gain), 6);

            // It follows its members and runs at the highest member's rate, below the lowest Nyquist.
            coeff.TotalBiquad_Float = new[] { 1.0, 1, 0, 0, 0, 0 };
            Assert.Equal(FilterDesignVerb.GainDb(low, result.Values[15].Frequency), 20 * Math.Log10(result.Values[15].Gain), 6);
            // coeff now runs at 2000 Hz; low keeps the lowest Nyquist of 500 Hz.
            coeff.SampleRate = 2000;
            Assert.True(result.Values.All(v => v.Frequency < 500));
            result.RemoveMember(low);
            Assert.Single(result.SubMemberList);
        }
    }
}
