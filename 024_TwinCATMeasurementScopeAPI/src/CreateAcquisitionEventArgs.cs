using System;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Event args for triggering the Diag-UI for this created acquisition.
    /// </summary>
    public class CreateAcquisitionEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null until a handler assigns the created acquisition.
        /// </summary>
        private Model.Acquisition _createAcquisition;

        /// <summary>
        /// Initializes a new instance of <see cref="CreateAcquisitionEventArgs"/> class.
        /// </summary>
        public CreateAcquisitionEventArgs()
        {
        }

        /// <summary>
        /// Gets or sets the previously created acquisition.
        /// </summary>
        public Model.Acquisition CreatedAcquisition
        {
            get { return _createAcquisition; }
            set { _createAcquisition = value; }
        }

    }
}
