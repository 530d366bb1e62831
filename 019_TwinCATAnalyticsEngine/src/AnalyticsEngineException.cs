using System;

namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// Provides a specialized exception class for TwinCAT Analytics Engine
    /// related errors.
    /// </summary>
    public class AnalyticsEngineException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsEngineException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        internal AnalyticsEngineException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsEngineException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The inner.</param>
        internal AnalyticsEngineException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        public override string Message {
            get {
                // Without a cause the text stays exactly as passed in, with no trailing newline.
                if (this.InnerException == null) {
                    return base.Message;
                }
                // Only the direct cause's Message is appended here. If that cause is itself an
                // AnalyticsEngineException, its own override adds its cause, so nested engine
                // errors read one line per level.
                return base.Message + Environment.NewLine + this.InnerException.Message;
            }
        }
    }
}
