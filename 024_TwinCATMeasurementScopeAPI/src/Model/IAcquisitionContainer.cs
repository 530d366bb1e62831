using System;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Member that refers to an acquisition.
    /// </summary>
    internal interface IAcquisitionContainer
    {
        /// <summary>
        /// Gets or sets the unique identifier of the acquisition.
        /// </summary>
        Guid AcquisitionGUID { get; set; }

        /// <summary>
        /// Gets or sets the acquisition.
        /// </summary>
        Acquisition Acquisition { get; set; }
    }
}
