namespace TwinCAT.Measurement.Scope.API.Model
{
    // System
    using System;

    /// <summary>
    /// This is the internal model class for the TwinCAT Scope Client / Server Interface.
    /// That has to be implemented in order to allow access to the members through the API.
    /// This interface can only be utilised internally, and should be available only within the namespace TwinCAT.Measurement.Scope.API.Model.
    /// </summary>
    internal interface IScopeMemberInternal
    {
        /// <summary>
        /// Event that is fired when the member is requesting that realtime access be disconnected.
        /// </summary>
        event EventHandler RequestDisconnect;

        /// <summary>
        /// Disables the built-in name check for the object.
        /// </summary>
        bool DisableNameCheck { get; set; }
    }
}
