/*
 * Log entries for the scope client: each ClientLog carries a message, severity, timestamp,
 * category, stack text and optional data through the Logging.ILog properties, and LogError builds
 * an Error entry under the "Scope Client" category and passes it straight to the logging manager.
 */
using Logging;
using System;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <nodoc/>
    public class ClientLog : Logging.ILog
    {
        public static void LogError(string errorMessage)
        {
            Logging.LoggingManager.LogLine(new ClientLog(errorMessage, Severity.Error, null, "Scope Client", null, null));
        }

        public ClientLog(string message, Severity severity = default(Severity), DateTime? timestamp = null, string category="", string stack="", object data = null)
        {
            Message = message;
            Severity = severity;
            // A null timestamp means the entry is stamped with local time at construction.
            Timestamp = timestamp ?? DateTime.Now;
            Category = category;
            Stack = stack;
            Data = data;
        }


        /// <summary>
        /// Shorter form: stamped with the current local time, with an empty stack and no data.
        /// </summary>
        public ClientLog(string message, Severity severity = default(Severity), string category = "")
        {
            Message = message;
            Severity = severity;
            Timestamp = DateTime.Now;
            Category = category;
            Stack = "";
            Data = null;
        }

        #region Interface
        public string Category { get; }
        public DateTime Timestamp { get; }
        public Severity Severity { get; }
        public string Message { get; }
        public string Stack { get; }
        public object Data { get; set; }
        #endregion

    }
}
