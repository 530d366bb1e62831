/*
 * Groups a chart's cursors with the options for showing their values: selected-only display,
 * absolute, record and chart time, delta and hex values, and a precision.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface IScopeCursorModule
    {
        List<IScopeCursor> Cursors { get; set; }

        bool ShowSelectedOnly { get; set; }
        bool AbsTimeVisible { get; set; }
        bool RecordTimeVisible { get; set; }
        bool ChartTimeVisible { get; set; }
        bool DeltaValues { get; set; }
        bool HexValues { get; set; }
        int Precision { get; set; }
    }
}
