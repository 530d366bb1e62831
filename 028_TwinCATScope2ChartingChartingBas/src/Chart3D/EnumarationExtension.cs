/*
 * Finds the smallest and largest item of a sequence in one pass, comparing items after the
 * calculator converts each one to a ValueRangeItem.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    internal static class EnumarationExtension
    {
        internal static ValueRange GetMinMax<T>(this IEnumerable<T> Values, ICalculator<T> calculator)
        {
            ValueRangeItem Min = new ValueRangeItem(), Max = new ValueRangeItem();
            foreach (T Item in Values)
            {
                ValueRangeItem temp = calculator.ToValueRangeItem(Item);
                // An empty Min or Max is replaced by the first item. With no items, both stay
                // empty.
                if (Min.IsEmpty || (temp < Min)) Min = temp;
                if (Max.IsEmpty || (temp > Max)) Max = temp;
            }

            return new ValueRange(Min, Max);
        }
    }
}
