using System;


namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// eventargs
    /// </summary>
    public class ExactSpacingArgs : EventArgs
    {
		/// <summary>
        /// constructor
        /// </summary>
        public ExactSpacingArgs()
        {
            Handled = false;
        }

        /// <summary>
        /// Notifies the owner, if data handling is handled
        /// </summary>
        public bool Handled { get; set; }
    }
}
