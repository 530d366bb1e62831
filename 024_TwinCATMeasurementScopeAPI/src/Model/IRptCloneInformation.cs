namespace TwinCAT.Measurement.Scope.API.Model
{
    // System
    using System;

    /// <summary>
    /// Holds information for reporting clone classes.
    /// </summary>
    public interface IRptCloneInformation
    {
        /// <summary>
        /// The Guid of the root clone ancestor this member is cloned from.
        /// </summary>
        Guid CloneAncestorGuid { get; set; }

        /// <summary>
        /// Indicates whether the member is a reporting clone.
        /// </summary>
        bool IsRptClone { get; set; }
    }
}
