#region Using Directives

using System;

#endregion

namespace TwinCAT.Scope2.Tools
{
	/// <summary>
	/// Implementing the components for converting between UTC and local timezone calculations.
	/// </summary>
	public class TimeZoneConverter
	{
		/// <summary>
		/// Gets the UTC offset.
		/// </summary>
		/// <value>The UTC offset.</value>
		public TimeSpan UtcOffset { get; }

		/// <summary>Initializes a new converter with the given UTC offset.</summary>
		public TimeZoneConverter(TimeSpan utcOffset) => UtcOffset = utcOffset;

		public TimeSpan UtcTimeOfDayToTimezone(TimeSpan utcTimeOfDay)
		{
			return ToTimeOfDay(utcTimeOfDay + UtcOffset);
		}

		/// <summary>
		/// Subtracts the offset, so 01:00 local with +02:00 gives 23:00 UTC.
		/// </summary>
		public TimeSpan TimezoneTimeOfDayToUtc(TimeSpan timezoneTimeOfDay)
		{
			return ToTimeOfDay(timezoneTimeOfDay - UtcOffset);
		}

		/// <summary>
		/// Shifts by whole days until the value lies in 0 to 24 h, so 23:00 UTC with a +02:00
		/// offset gives 01:00.
		/// </summary>
		private static TimeSpan ToTimeOfDay(TimeSpan orgTimeSpan)
		{
			if (orgTimeSpan < TimeSpan.Zero)
			{
				return ToTimeOfDay(orgTimeSpan + ONE_DAY);
			}
			if (orgTimeSpan > ONE_DAY)
			{
				return ToTimeOfDay(orgTimeSpan - ONE_DAY);
			}
			return orgTimeSpan;
		}

		/// <summary>
		/// The total duration of one day.
		/// </summary>
		private static readonly TimeSpan ONE_DAY = TimeSpan.FromHours(24);
	}
}
