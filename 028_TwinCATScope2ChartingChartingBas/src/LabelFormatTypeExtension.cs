/*
 * Treats the TimeSpan, DateTime and DateTimeCustomFormat label formats as time based.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public static class LabelFormatTypeExtension
    {
        public static bool IsTimeBased(this LabelFormatType type)
        {
            return ((type == LabelFormatType.TimeSpan) ||
                (type == LabelFormatType.DateTime) ||
                (type == LabelFormatType.DateTimeCustomFormat));
        }
    }
}
