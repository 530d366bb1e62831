/*
 * Holds one cursor position as absolute, relative and chart tick counts, converts them to times,
 * and formats each with a composite format string passed in by the caller. The constructor stores
 * the raw counts first, so they survive if conversion or formatting throws; any exception is
 * swallowed, leaving the later fields at their defaults.
 */
using System;
using System.Windows.Forms;
namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
	public class CursorTimes
	{
		public long AbsolutePosition;
		public long RelativePosition;
		public long ChartPosition;

		public DateTime AbsolutePositionTime;
		public TimeSpan RelativePositionTime;
		public TimeSpan ChartPositionTime;

		public string AbsPosString;
		public string RelPosString;
		public string ChartPosString;


		internal CursorTimes(long abs, long rel, long chart, string DateTimeFormatString, string RecordtimeFormatString, string ChartTimeFormatString)
		{
			this.AbsolutePosition  = abs;
			this.RelativePosition  = rel;
			this.ChartPosition  = chart;
			try
			{
				// Reads abs as a Windows file time and converts it to local time.
				this.AbsolutePositionTime = DateTime.FromFileTime(AbsolutePosition);
				this.RelativePositionTime  = new TimeSpan(RelativePosition);
				this.ChartPositionTime     = new TimeSpan(ChartPosition);

				this.AbsPosString = string.Format(DateTimeFormatString,AbsolutePositionTime.Date.ToShortDateString(),AbsolutePositionTime.Hour, AbsolutePositionTime.Minute, AbsolutePositionTime.Second, AbsolutePositionTime.Millisecond,0);
				// Index {6} keeps fractional milliseconds: 15,000 ticks gives Milliseconds 1 but
				// 1.5 here, while {0} is always 0.
				this.RelPosString = string.Format(RecordtimeFormatString,0,RelativePositionTime.Days,RelativePositionTime.Hours, RelativePositionTime.Minutes, RelativePositionTime.Seconds,RelativePositionTime.Milliseconds, RelativePositionTime.TotalMilliseconds%1000);
				this.ChartPosString = string.Format(ChartTimeFormatString,0,ChartPositionTime.Days,ChartPositionTime.Hours, ChartPositionTime.Minutes, ChartPositionTime.Seconds,ChartPositionTime.Milliseconds, ChartPositionTime.TotalMilliseconds%1000);

			}
			catch{}
		}

	}
 

}
