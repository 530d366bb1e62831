namespace TwinCAT.Measurement.Scope.API;

/// <summary>
/// Defines event args for scope <see cref="Class.TrimData"/> method
/// </summary>
public class TrimDataEventArgs : System.EventArgs
{
    /// <summary>
    /// Creates new instance of <see cref="TrimDataEventArgs"/> class.
    /// </summary>
    /// <param name="startTimestamp">FROM where</param>
    /// <param name="endTimestamp">TO where</param>
    public TrimDataEventArgs(long startTimestamp, long endTimestamp)
    {
            // Both timestamps are stored as given, with no check that the start lies before the
            // end.
            this.StartTimestamp = startTimestamp;
            this.EndTimestamp = endTimestamp;
    }

        /// <summary>
        /// Defines the start of a x timebased data range
        /// </summary>
    public long StartTimestamp { get; }
        /// <summary>
        /// Defines the end of a x timebased data range
        /// </summary>
    public long EndTimestamp { get; }
}
