/*
 * Routes Scope log messages into the shared LoggingManager and sets up its file and event-log
 * sinks from user settings. initializeLogger rebuilds each sink when its option is on and detaches
 * it when the option is off. It keeps the key that the manager returns for each sink in static
 * fields, so repeated calls replace sinks instead of stacking them. Log and LogWarning only
 * forward entries to the manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Logging;
using Logging.Logger;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API
{
    public class ScopeLogger
    {
        /// <summary>
        /// A value of -1 means no sink is attached; any other value is the key from AttachLogger
        /// that DetachLogger needs later.
        /// </summary>
        static int FileLoggerKey = -1;
        static int EventLoggerKey = -1;
        static ILogger FileLogger;
        static ILogger EventLogger; 

        public static void AddLogger(ILogger logger)
        {
            // Guards against attaching the same instance twice; an instance not yet listed is
            // attached.
            if (!LoggingManager.LoggerList.Contains(logger))
            {
                LoggingManager.AttachLogger(logger);
            }
        }

        public static void LogWarning(ILog warning)
        {
            LoggingManager.LogLine(warning);
        }

        public static void Log(string message, Severity severity = Severity.Info, string category = "")
        {
            LoggingManager.LogLine(new ScopeLog(message, severity, category));
        }

        public static string[] initializeLogger(ScopeUserSettings settings)
        {
            List<string> categories = new List<string>();
            categories.Add("Scope View");
            categories.Add("Scope Visual Studio");
            categories.Add("Scope Client");

            if (settings.GeneralOptions.LogToFile == true)
            {
                // The previous file logger is detached before the new one is created, so a
                // settings reload does not leave two ring buffers attached.
                if (FileLoggerKey != -1)
                    LoggingManager.DetachLogger(FileLoggerKey);

                string logFilePath = ScopeUserSettings.Instance.GeneralOptions.TraceLog;
                FileLogger = new Logger_BinaryRingbuffer(Path.GetDirectoryName(logFilePath), Path.GetFileName(logFilePath), true, 10240000, 1024, categories.ToArray());
                FileLogger.TraceLevel = ScopeUserSettings.Instance.GeneralOptions.LoggingLevelFile;
                FileLoggerKey = LoggingManager.AttachLogger(FileLogger);
            }
            else
            {
                // The logger is detached only if the one created last is still listed, and the key
                // is reset so a later enable does not detach it a second time.
                if (LoggingManager.LoggerList.Contains(FileLogger))
                {
                    LoggingManager.DetachLogger(FileLoggerKey);
                    FileLoggerKey = -1;
                }
            }

            if (settings.GeneralOptions.LogToEventViewer == true)
            {
                if (EventLoggerKey != -1)
                    LoggingManager.DetachLogger(EventLoggerKey);

                EventLogger = new Logger_EventLog("TwinCAT Scope", 0, categories.ToArray());
                EventLogger.TraceLevel = ScopeUserSettings.Instance.GeneralOptions.LoggingLevelEventViewer;
                EventLoggerKey = LoggingManager.AttachLogger(EventLogger);
            }
            else
            {
                if (LoggingManager.LoggerList.Contains(EventLogger))
                {
                    LoggingManager.DetachLogger(EventLoggerKey);
                    EventLoggerKey = -1;
                }
            }
            // Both sinks get the same three categories, which are also returned to the caller.
            return categories.ToArray();
        }

        /// <summary>
        /// Any message type other than Fatal, Error and Warning maps to Severity.Info.
        /// </summary>
        public static Severity MesseTypeToSeverity(MessageEventArgs.MessageType type)
        {
            switch (type)
            {
                case MessageEventArgs.MessageType.Fatal:
                    return Severity.Critical;
                case MessageEventArgs.MessageType.Error:
                    return Severity.Error;
                case MessageEventArgs.MessageType.Warning:
                    return Severity.Warning;
                default:
                    return Severity.Info;
            }
        }
    }   
}
