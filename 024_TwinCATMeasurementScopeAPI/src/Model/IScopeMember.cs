namespace TwinCAT.Measurement.Scope.API.Model
{
    // System

    /// <summary>
    /// This is the model class for the TwinCAT Scope Client / Server Interface
    /// that has to be implemented in order to allow access to the members through the API.
    /// </summary>
    public interface IScopeMember
    {
        /// <summary>
        /// Obtain the state of the target scope.
        /// </summary>
        ScopeViewState ScopeState { get; }

        /// <summary>
        /// The help string for the object. Frequently used in conjunction with
        /// Automation Interface members.
        /// </summary>
        string HelpString { get; }

        /// <summary>
        /// Determines whether all informational messages should be suppressed.
        /// </summary>
        bool SuppressMessages { get; set; }
    }
}
