using System;
using System.Linq;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using TwinCAT.Scope2.Charting.ChartingBase.Tools;
using Xunit;

namespace Tests.Charting
{
    public class ValueTests
    {
        [Fact]
        public void CalculatorsMaskScaleAndRejectInvalidValues()
        {
            var dbl = new doubleCalculator();
            // The arguments act as value, scale, offset and mask: 12.5 × 2 + 1 = 26. A mask with
            // every bit set keeps the whole value.
            Assert.Equal("26", dbl.BuildTransformedValueString(12.5, 2, 1, ulong.MaxValue));
            // With the logarithmic flag the scaled value is written as its decimal logarithm:
            // log10(100) = 2.
            Assert.Equal("2", dbl.BuildTransformedValueString(100, 1, 0, ulong.MaxValue, "G", true));
            Assert.False(dbl.CheckValidity(double.NaN));
            Assert.False(dbl.CheckValidity(double.PositiveInfinity));
            var bits = new uintCalculator();
            // 255 & 0x0F = 15. The transformed string scales the masked value, so 15 × 0.5 = 7.5.
            Assert.Equal(15u, bits.MaskValue(255, 0x0F));
            Assert.Equal("7.5", bits.BuildTransformedValueString(255, 0.5, 0, 0x0F));
            // 255 & 0xF0 = 240, and 240 × 2 = 480.
            Assert.Equal(480f, bits.TransformValue(255, 2.0, 0.0, 1.0, 0xF0));
        }

        [Fact]
        public void CalculatorsWriteZeroOnALogScaleAndMaskBools()
        {
            // Zero has no logarithm. It is written as -324, just past the exponent of the smallest
            // positive double (about 4.9E-324), for both double and int.
            Assert.Equal("-324", new doubleCalculator().BuildTransformedValueString(0, 1, 0, ulong.MaxValue, "G", true));
            Assert.Equal("-324", new intCalculator().BuildTransformedValueString(0, 1, 0, ulong.MaxValue, "G", true));
            Assert.False(new boolCalculator().MaskValue(false, 1));
            // Only bit 0 of the mask counts for a bool, so true masked with 2 gives false.
            Assert.False(new boolCalculator().MaskValue(true, 2));
        }

        [Fact]
        public void ValueItemsOfMixedSignsCompareAndSubtract()
        {
            // Signed and unsigned items compare by value. 3UL - 5UL gives -2 rather than wrapping
            // to a huge unsigned number.
            Assert.True(new ValueRangeItem(5UL) > new ValueRangeItem(-3L));
            Assert.Equal(-8.0, (new ValueRangeItem(-3L) - new ValueRangeItem(5UL)).ExplicitDouble);
            Assert.Equal(-2.0, (new ValueRangeItem(3UL) - new ValueRangeItem(5UL)).ExplicitDouble);
        }

        [Fact]
        public void LabelFormatterWritesSmallValuesWithAnExponent()
        {
            var formatter = new ValueLabelFormatter();
            // G6 keeps one decimal for whole numbers, and small values split the mantissa and a
            // three-digit exponent over two lines. Any provider other than the formatter itself
            // gives null.
            Assert.Equal("26.0", formatter.Format("G6", 26.0, formatter));
            Assert.Equal("1.23" + Environment.NewLine + "E-004", formatter.Format("G6", 0.000123, formatter));
            Assert.Null(formatter.Format("G6", 1.0, null));
        }

        [Fact]
        public void AutomatScalesToNiceRanges()
        {
            // 0.13..9.7 widens to the nice range 0..10.
            ValueRange linear = ScaleAutomat.Scale(new ValueRange(0.13, 9.7), 10, 2, 1f);
            Assert.Equal(0.0, linear.Min.ExplicitDouble);
            Assert.Equal(10.0, linear.Max.ExplicitDouble);
            int decades = 5;
            // The log range is in decades, so 3..870 becomes 10^0..10^3, written as 0..3.
            ValueRange log = ScaleAutomat.ScaleLogarithmic(new ValueRange(3, 870), ref decades);
            Assert.Equal(0.0, log.Min.ExplicitDouble);
            Assert.Equal(3.0, log.Max.ExplicitDouble);
            // Both axes have 0.025 per pixel (10/400 and 5/200), so with a ratio of 1.0 the X span
            // stays 10.
            ValueRange synchronized = ScaleAutomat.ScaleXYSynchronized(new ValueRange(0, 10), 400, new ValueRange(0, 5), 200, 1.0);
            Assert.Equal(10.0, synchronized.Difference.ExplicitDouble, 6);
        }

        [Fact]
        public void TimeAndDateTextIsParsedAndWritten()
        {
            TimeSpan span;
            Assert.True(TimeNDateConversions.TryParseTimespan("1:02:03.5", out span));
            // Dates are day.month.year. Fraction digits are read as a decimal fraction, so ".5" is
            // 500 ms and ".05" is 50 ms.
            Assert.Equal(new TimeSpan(0, 1, 2, 3, 500), span);
            DateTime date;
            Assert.True(TimeNDateConversions.TryParseDate("06.05.2024 07:08:09.5", out date));
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, 500), date);
            Assert.False(TimeNDateConversions.TryParseDate("31.02.2024", out date));
            Assert.True(TimeNDateConversions.TryParseDate("06.05.2024 07:08:09.05", out date));
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, 50), date);
            Assert.False(TimeNDateConversions.TryParseDate("06.05.2024 07:08:09.5.1", out date));
            // A leading "days." part is accepted in time spans.
            Assert.True(TimeNDateConversions.TryParseTimespan("1.02:03:04", out span));
            Assert.Equal(new TimeSpan(1, 2, 3, 4), span);
            Assert.False(TimeNDateConversions.TryParseTimespan("abc", out span));
            Assert.False(TimeNDateConversions.TryParseDate("abc", out date));
        }

        /// <summary>
        /// Writes each run as "start index:state", with runs separated by spaces.
        /// </summary>
        private static string Runs(System.Collections.Generic.IEnumerable<LinestateIndexPair> pairs)
        {
            return string.Join(" ", pairs.Select(x => x.Index + ":" + string.Join("+", x.LineState)));
        }

        [Fact]
        public void LinestateRunsFollowAddInsertChangeAndTrim()
        {
            var runs = new LinestateIndexPairCollection();
            // Add appends a count of points. A run with the same state as the last one is merged,
            // so the 5 + 2 bold points form one run from 10.
            runs.Add(new LinestateIndexPair(0, Linestate.NormalLine), 10);
            runs.Add(new LinestateIndexPair(0, Linestate.BoldLine), 5);
            runs.Add(new LinestateIndexPair(0, Linestate.BoldLine), 2);
            Assert.Equal("0:NormalLine 10:BoldLine", Runs(runs));
            // Changing one point to a different state splits its run in three.
            runs.Change(new LinestateIndexPair(12, Linestate.Highlight));
            Assert.Equal("0:NormalLine 10:BoldLine 12:Highlight 13:BoldLine", Runs(runs));
            // Inserting 3 points at 0 shifts every later run start by 3, giving 10 + 5 + 2 + 3 =
            // 20 points.
            runs.Insert(new LinestateIndexPair(0, Linestate.InvisibleLine), 3);
            Assert.Equal("0:InvisibleLine 3:NormalLine 13:BoldLine 15:Highlight 16:BoldLine", Runs(runs));
            Assert.Equal(20, runs.PointCount);
            // Keeps points 2 through 15 (the end is exclusive), 14 in all, renumbered from 0. The
            // trailing bold run is dropped.
            runs.Trim(2, 16);
            Assert.Equal("0:InvisibleLine 1:NormalLine 11:BoldLine 13:Highlight", Runs(runs));
            Assert.Equal(14, runs.PointCount);
            // GetSubRange takes a start and a count: points 8 to 13, rebased to 0.
            Assert.Equal("0:NormalLine 3:BoldLine 5:Highlight", Runs(runs.GetSubRange(8, 6)));
            Assert.Equal("0:NormalLine", Runs(runs.GetSubRange(5, 6)));
            // Index 14 equals PointCount, one past the last point.
            Assert.Throws<ArgumentOutOfRangeException>(() => runs.Change(new LinestateIndexPair(14, Linestate.BoldLine)));
        }

        [Fact]
        public void LinestateRunsMergeAChangedSampleAndTrimToNothing()
        {
            var runs = new LinestateIndexPairCollection();
            runs.Add(new LinestateIndexPair(0, Linestate.NormalLine), 5);
            runs.Add(new LinestateIndexPair(0, Linestate.BoldLine), 1);
            runs.Add(new LinestateIndexPair(0, Linestate.Highlight), 4);
            // A changed point joins the following run with the same state, so only NormalLine 0–4
            // and Highlight 5–9 remain.
            runs.Change(new LinestateIndexPair(5, Linestate.Highlight));
            Assert.Equal("0:NormalLine 5:Highlight", Runs(runs));
            runs.TrimEnd(0);
            Assert.True(runs.Empty);
        }

        [Fact]
        public void Graph3DKeepsPointsAndTheirExtremes()
        {
            // The type codes are for X, Y and Z, and Add takes x, y, z and a time. Start and end
            // time come from the first and last points.
            using (I3DGraph graph = Graph3DConstructor.CreateGraph(TypeCode.Double, TypeCode.Int32, TypeCode.Single))
            {
                graph.Add(1.5, 2, 3f, 100);
                graph.Add(-0.5, 7, 1f, 200);
                Assert.Equal(2, graph.Count);
                Assert.Equal(100, graph.StartTime);
                Assert.Equal(200, graph.EndTime);
                Assert.Equal(-0.5, graph.XExtreme.Min.ExplicitDouble);
                Assert.Equal(7.0, graph.YExtreme.Max.ExplicitDouble);
                object x, y, z;
                long time;
                graph.GetValue(1, out x, out y, out z, out time);
                // GetValue boxes Y as its int type, so it compares equal to int 7.
                Assert.Equal(7, y);
                Assert.Equal(200, time);
            }
            Assert.Throws<InvalidOperationException>(() => Graph3DConstructor.CreateGraph(TypeCode.Empty, TypeCode.Double, TypeCode.Double));
        }

        [Fact]
        public void VectorsPointingToNegativeXKeepTheirDirectionAndEqualTheirCopies()
        {
            var left = new DoubleVector3D(-2, 0, 0);
            Assert.Equal(Math.PI, left.Phi, 10);
            // Adding a scalar lengthens the vector along its direction, from length 2 to 4,
            // instead of adding 2 to each component, which would give X = 0.
            Assert.Equal(-4.0, (left + 2.0).X, 10);
            var copy = new DoubleVector3D(-2, 0, 0);
            Assert.True(left.Equals(copy));
        }
    }
}
