namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using TwinCAT.Measurement.Scope.API;

    /// <summary>
    /// Provides any required input arguments for <see cref="System.Windows.Input.ICommand"/> implementations accepting them.
    /// </summary>
    public class CreateDataTrackEventArgs : EventArgs
    {

        /// <summary>
        /// Gets or sets whether to create variable list as sub track.
        /// </summary>
        public bool AsSubTrack { get; set; }
        /// <summary>
        /// Gets or sets whether to merge items into an existing sub track of the same type.
        /// </summary>
        public bool Merge { get; set; }

        /// <summary>
        /// Gets or sets the symbols to add. If not set the full ADS symboltable of the attached device will be processed instead.
        /// </summary>
        public SymbolInfoCollection Symbols { get; set; }
    }
}
