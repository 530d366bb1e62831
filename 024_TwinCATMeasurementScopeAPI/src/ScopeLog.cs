/*
 * Carries one log entry for the logging manager: message, severity, time, category, stack,
 * namespace and an attached data object. Every property except Data is fixed once the constructor
 * runs.
 */
using System;
using System.Collections.Generic;
using Logging;

namespace TwinCAT.Measurement.Scope.API
{
    public class ScopeLog : ILog
    {
        public ScopeLog(string message, Severity severity = Severity.Info,
                  DateTime? timestamp = null,
                  string category = "",
                  string stack = "",
                  object data = null, string nameSpace = null)
        {
            Message = message;
            Severity = severity;
            // A missing timestamp falls back to the local time when the entry is built, not when
            // it is later written.
            Timestamp = timestamp ?? DateTime.Now;
            Category = category;
            Stack = stack;
            Data = data;
            Namespace = nameSpace;

        }

        /// <summary>
        /// This short form leaves the stack empty and the data and namespace null, and stamps the
        /// current time.
        /// </summary>
        public ScopeLog(string message, Severity severity, string category)
            : this(message, severity, null, category, "", null)
        {
        }

        public string Namespace
        { get; }
        public string Category
        { get; }
        public DateTime Timestamp
        { get; }
        public Severity Severity
        { get; }
        public string Message
        { get; }
        public string Stack
        { get; }
        public object Data
        { get; set; }

    }
}
