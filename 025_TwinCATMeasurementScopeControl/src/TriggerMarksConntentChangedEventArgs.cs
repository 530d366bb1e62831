/*
 * Carries the trigger marker presenters added and removed in one change of a trigger chart's
 * marks.
 */
using System;
using TwinCAT.Measurement.Scope.Control.Presenter;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// eventargs for tigger charts
    /// </summary>
    class TriggerMarksConntentChangedEventArgs: EventArgs
    {
		internal TriggerMarksConntentChangedEventArgs(TriggerMarkerPresenter[] Added, TriggerMarkerPresenter[] Removed)
        {
            this.Added = Added;
            this.Removed = Removed;
            // A null array is replaced with an empty one, so handlers can loop over Added and
            // Removed without checking for null.
            if (this.Added == null)
            {
                this.Added = new TriggerMarkerPresenter[0];
            }
            if (this.Removed == null)
            {
                this.Removed = new TriggerMarkerPresenter[0];
            }
        }

		/// <summary>
		/// New triggerpoints
		/// </summary> 
        internal TriggerMarkerPresenter[] Added { get; private set; }

		/// <summary>
		/// Removed Trigger Points;
		/// </summary>
        internal TriggerMarkerPresenter[] Removed { get; private set; }  
	}
}
