namespace TwinCAT.Measurement.Scope.API.Model
{
    // System
    using System;

    /// <summary>
    /// This is the internal model class for the TwinCAT Scope Client / Server Interface
    /// for the scope container member. This interface can only be utilised internally
    /// and should be available only within the namespace TwinCAT.Measurement.Scope.API.Model
    /// </summary>
    internal interface IScopeContainerMemberInternal
    {
        /// <summary>
        /// Gets an interpeter given the guid. Internal only.
        /// </summary>
        /// <param name="guid">The guid of the interpreter.</param>
        /// <returns>Acquisition interpreter</returns>
        AcquisitionInterpreter GetInterpeter(Guid guid);

        /// <summary>
        /// Finds an interpreter given the guid. Internal only.
        /// </summary>
        /// <param name="guid">The guid of the interpreter.</param>
        /// <param name="acquisitionInterpreter">The interpreter.</param>
        /// <returns>Returns false if not found.</returns>
        bool FindInterpreter(Guid guid, out AcquisitionInterpreter acquisitionInterpreter);
    }
}
