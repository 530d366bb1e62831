/*
 * Flags for the labels and splitters of a chart's time strip, one bit each from 1 to 256; All ORs
 * the nine bits into 511, and IScopeChartStyle.EnabledTimeLabels holds such a combination.
 */
using System;

namespace TwinCAT.Scope2.Communications
{
    [Flags]
	public enum TimesEnabled : int
	{
		None            =   0,
        StartTimeLabel  =   1,
        Splitter1       =   2,
        EndTimeLabel    =   4,
        Splitter2       =   8,
        PositionLabel   =  16,
        Splitter3       =  32,
        AbsTimeLabel    =  64,
        Splitter4       = 128,
        DateLabel       = 256,
        All             = StartTimeLabel | Splitter1 | EndTimeLabel | Splitter2 | PositionLabel | Splitter3 | AbsTimeLabel | Splitter4 | DateLabel
	}
}
