using System;
using System.Linq;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// Spreads one sample over several rows when arrays hold the values of several points in time
    /// within one cycle (oversampling).
    /// </summary>
    public static class InterpolationHelper
    {
        /// <summary>
        /// The times of the rows of one sample: the sample's time stamp and the times dividing its
        /// cycle evenly. 1000 at cycle 100 with factor 4 gives 1000, 1025, 1050, 1075.
        /// </summary>
        public static object[] InterpolateTimeLine(long timeStamp, uint cycleTime, int ovsFactor)
        {
            var times = new object[ovsFactor];
            for (int i = 0; i < ovsFactor; i++)
            {
                times[i] = timeStamp + (long)cycleTime * i / ovsFactor;
            }
            return times;
        }

        /// <summary>
        /// The value of a channel on each row of one sample. The elements of an array are put at
        /// even steps (an array of ovsFactor elements fills every row), any other value on the
        /// first row. The rows between take nothing (None), the value before them (Stair) or the
        /// straight line between the values around them (Linear, numbers only; after the last
        /// value it is held). [2, 4] with factor 4 gives 2, null, 4, null / 2, 2, 4, 4 / 2, 3, 4, 4.
        /// </summary>
        public static object[] InterpolateValues(object value, InterpolationMode mode, int ovsFactor)
        {
            var rows = new object[ovsFactor];
            object[] points = value is Array array ? array.Cast<object>().ToArray() : new[] { value };
            int count = Math.Min(points.Length, ovsFactor);
            var positions = new int[count];
            for (int j = 0; j < count; j++)
            {
                positions[j] = j * ovsFactor / count;
                rows[positions[j]] = points[j];
            }
            if (mode == InterpolationMode.None)
            {
                return rows;
            }
            for (int j = 0; j < count; j++)
            {
                int next = j + 1 < count ? positions[j + 1] : ovsFactor;
                bool linear = mode == InterpolationMode.Linear && j + 1 < count && IsNumber(points[j]) && IsNumber(points[j + 1]);
                for (int k = positions[j] + 1; k < next; k++)
                {
                    if (linear)
                    {
                        double a = Convert.ToDouble(points[j]), b = Convert.ToDouble(points[j + 1]);
                        double v = a + (b - a) * (k - positions[j]) / (next - positions[j]);
                        rows[k] = Convert.ChangeType(v, points[j].GetType());
                    }
                    else
                    {
                        rows[k] = points[j];
                    }
                }
            }
            return rows;
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }
    }
}
