using System;


namespace TwinCAT.Measurement.Scope.Control
{
	/// <summary>
	/// Class to get the chart time for a relative start time
	/// </summary>
	class GetStartTimeArgs : EventArgs
	{
		/// <summary>
        /// Default Constructor
        /// </summary>
		public GetStartTimeArgs()
		{
		}
		/// <summary>
        /// Startime before calling the event get computed
        /// </summary>
		internal long StartTime;

	}
}
