using System;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Contains all information about ClientError event
    /// </summary>
    public class ClientErrorEventArgs : EventArgs
    {
        bool handled;
        ErrorType errorType;
        Exception exception;

        /// <summary>
        /// Indicates if the error has been handled before.
        /// </summary>
        public bool Handled
        {
            get
            {
                return handled;
            }
            set
            {
                if (handled != value)
                {
                    handled = value;
                }
            }
        }

        /// <summary>
        /// The error type.
        /// </summary>
        public ErrorType ErrorType
        {
            get
            {
                return errorType;
            }
            set
            {
                // ErrorTypeChanged fires only when the value actually differs.
                if (errorType != value)
                {
                    errorType = value;
                    OnErrorTypeChanged();
                }
            }
        }

        /// <summary>
        /// Occurs if the error type was changed.
        /// </summary>
        public event EventHandler ErrorTypeChanged;

        /// <summary>
        /// Executes all private methods which are subscribing.
        /// </summary>
        protected internal virtual void OnErrorTypeChanged()
        {
            // The delegate is read twice, so a handler removed between the check and the call can
            // fail the call.
            if (ErrorTypeChanged != null) ErrorTypeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The exception which will be fired in this properties container-class.
        /// </summary>
        public Exception Exception
        {
            get
            {
                return exception;
            }
        }

        /// <summary>
        /// Creates ClientErrorEventArgs from an exception and their type.
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="type">Error-Type (For Alert)</param>
        public ClientErrorEventArgs(Exception ex, ErrorType type)
        {
            exception = ex;
            // Every new error starts unhandled.
            handled = false;
            errorType = type;
        }
    }
}
