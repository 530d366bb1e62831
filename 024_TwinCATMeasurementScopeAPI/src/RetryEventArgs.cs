using System.ComponentModel;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Provides data to client on destination location full exception occures
    /// </summary>
    public class RetryEventArgs : CancelEventArgs
    {        
        /// <summary>
        /// Instance of retry event
        /// </summary>
        /// <param name="Message">Error- to display in message window</param>
        public RetryEventArgs(string Message)
            : base(true)
        {
            // base(true) starts the event as cancelled, so with no handler the retry is dropped; a
            // handler sets Cancel to false to retry.
            this.Message = Message;
        }

        /// <summary>
        /// Error message
        /// </summary>
        public string Message
        {
            get;
        }
    }
}
