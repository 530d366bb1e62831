#region Using Directives

using System.Runtime.InteropServices;
using System.Security;

#endregion

namespace TwinCAT.Scope2.Tools
{
	/// <summary>
	/// Helper class for calculating the elapsed time
	/// </summary>
	public class TimeStat
	{
		#region Functions

		private TimeStat()
		{
		}

		/// <summary>
		/// Seeds CurrentFrame so the first Update measures from type initialisation. When no
		/// high-resolution counter exists, TicksPerSecond stays 0.
		/// </summary>
		static TimeStat()
		{
			IsAvailable = QueryPerformanceFrequency(ref TicksPerSecond);
			if( !IsAvailable ) return;
			QueryPerformanceCounter( ref CurrentFrame);
		}

		/// <summary>
		/// Updates the time stat function
		/// </summary>
		public static void Update()
		{
			LastFrame = CurrentFrame;
			QueryPerformanceCounter(ref CurrentFrame);
			// Multiplies before dividing to keep sub-microsecond precision: 15,000 counts at
			// 10,000,000 per second gives 1,500 µs.
			ElapsedTime = (CurrentFrame - LastFrame) * 1000000 / TicksPerSecond;
		}

		/// <summary>
		/// Returns the elapsed time in mySec since the last call of Update
		/// </summary>
		public static long ElapsedTimeInMySec
		{
			get { return ElapsedTime; }
		}

		/// <summary>
		/// Returns the elapsed time in ms since the last call of Update
		/// </summary>
		public static long ElapsedTimeInMs
		{
			get { return ElapsedTime / 1000; }
		}

		/// <summary>
		/// Returns the elapsed time in sec since the last call of Update
		/// </summary>
		public static float ElapsedTimeInSec
		{
			get { return ElapsedTime / 1000000f; }
		}

		/// <summary>
		/// Returns the current time in mySec
		/// </summary>
		public static long Time
		{
			get
			{
				long temp = 0;
				QueryPerformanceCounter(ref temp);
				// Scales the raw counter value to µs. Its origin is the counter's own, not the
				// last Update.
				return temp / TicksPerSecond * 1000000 + temp % TicksPerSecond * 1000000 / TicksPerSecond;
			}
		}

		[DllImport("Kernel32.dll")]
		[SuppressUnmanagedCodeSecurity]
		static extern bool QueryPerformanceFrequency(ref long PerformanceFrequency);

		[DllImport("Kernel32.dll")]
		[SuppressUnmanagedCodeSecurity]
		static extern bool QueryPerformanceCounter(ref long PerformanceCount);

		static bool IsAvailable;
		static long TicksPerSecond;
		static long LastFrame;
		static long CurrentFrame;
		static long ElapsedTime;

		#endregion
	}
}
