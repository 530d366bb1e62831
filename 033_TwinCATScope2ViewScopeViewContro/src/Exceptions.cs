namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    using TwinCAT.Ads;
    using System;
    using Properties;

    /// <summary>
    /// This exception is thrown when the scope is not in the expected state.
    /// </summary>
    public class ScopeStateException : ApplicationException
    {
        /// <summary>
        /// The current state of the scope when this exception was thrown.
        /// </summary>
        public ScopeViewControlStates ActualState;

        /// <summary>
        /// The state that was requested and caused the exception to be thrown.
        /// </summary>
        public ScopeViewControlStates RequestedState;

        /// <param name="actual">Current state of the scope as ScopeViewControlStates enum value</param>
        /// <param name="requested">Requested state that is not possible</param>
        public ScopeStateException(ScopeViewControlStates actual, ScopeViewControlStates requested)
            : base( string.Format("Invalid ScopeState! {0} requested, actual: {1}", requested, actual) )
        {
            // The states are kept as fields so callers can react to the specific transition
            // without parsing the message text.
            this.ActualState = actual;            
            this.RequestedState = requested;
        }
    }

    /// <summary>
    /// Thrown when an operation needs the scope to be empty; the message comes from the localized
    /// resources.
    /// </summary>
    public class ScopeNotEmptyException : ApplicationException
    {
        public ScopeNotEmptyException()
            : base(Resources.Exception_Message_ScopeNotEmpty)
        {

        }
    }

    public class ScopeInvalidDatatypeException : ApplicationException
    {
        /// <summary>
        /// The message is the data type name, then the resource text, then the name, joined with no
        /// separators, so any spacing has to come from the resource string.
        /// </summary>
        public ScopeInvalidDatatypeException(string name, AdsDatatypeId dataType)
            : base(dataType.ToString() + Resources.Exception_Message_DataTypeInvalid + name)
        {
        }
    }
}
