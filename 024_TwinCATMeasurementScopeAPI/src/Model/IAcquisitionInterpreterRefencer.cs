namespace TwinCAT.Measurement.Scope.API.Model
{
    // System
    using System;

    // TwinCAT.Measurement
    using Measurement.ProjectBase;

    /// <summary>
    /// Model class that defines the interpreters.
    /// </summary>
    internal interface IAcquisitionInterpreterRefencer
    {
        /// <summary>
        /// Triggers when the reference is validating.
        /// </summary>
        event EventHandler<ValidatingEventArgs> ReferencedAcquisitionInterpreterGuidValidating;

        /// <summary>
        /// Triggers when the acquisition interpreter changes.
        /// </summary>
        event EventHandler AcquisitionOrInterpreterChanged;

        /// <summary>
        /// Triggers when acquisition is validating
        /// </summary>
        event EventHandler<ValidatingEventArgs> AcquisitionOrInterpreterValidating;

        /// <summary>
        /// The guid that references the interpreter.
        /// </summary>
        Guid ReferencedAcquisitionInterpreterGuid { get; set; }

        /// <summary>
        /// The referenced interpreter.
        /// </summary>
        AcquisitionInterpreter ReferencedAcquisitionInterpreter { get; set; }

        /// <summary>
        /// The acquisition guid used when creating an acquisition. Can be edited.
        /// </summary>
        Guid AcquisitionOrInterpreter { get; set; }

        /// <summary>
        /// Adds a member to the contained member collections.
        /// </summary>
        /// <param name="member">The member to add.</param>
        void AddMember(MeasurementMemberBase member);

        /// <summary>
        /// Sub members of this acquisition or interpreter.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<MeasurementMemberBase> SubMember { get; }
    }
}
