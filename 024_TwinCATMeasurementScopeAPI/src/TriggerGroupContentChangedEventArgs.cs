namespace TwinCAT.Measurement.Scope.API;

using TwinCAT.Measurement.Scope.API.Model;

/// <summary>
/// Args for a trigger content changed event
/// </summary>
public class TriggerGroupContentChangedEventArgs : System.EventArgs
{
    /// <summary>
    /// Creates a new instance of <see cref="TriggerGroupContentChangedEventArgs"/>
    /// </summary>
    public TriggerGroupContentChangedEventArgs(TriggerGroup add, TriggerGroup rem)
    {
            // Either side may be null; the constructor stores both values without checking them.
            this.Added = add;
            this.Removed = rem;
    }

        /// <summary>
        /// Added <see cref="TriggerGroup"/>
        /// </summary>
    public TriggerGroup Added { get; private set; }
        /// <summary>
        /// Removed <see cref="TriggerGroup"/>
        /// </summary>
    public TriggerGroup Removed { get; private set; }
}
