using Privalix.TcDriveCommon;
using System;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Forwards messages and exceptions to the reporter; every call is a no-op when no reporter is
    /// given.
    /// </summary>
    public class DMReportable : ITcReportable
    {
        private ITcDriveReporter? reporter;

        /// <summary>
        /// If set exception reporting will be more summarized.
        /// </summary>
        private bool bShowInnerExpMsg = true;   // default: true

        public DMReportable(ITcDriveReporter? reporter)
        {
            this.reporter = reporter;
            // Overrides the field default, so exceptions are reported as source and message only,
            // without stack trace or inner exceptions.
            this.bShowInnerExpMsg = false;
        }

        public ITcDriveReporter? Reporter => this.reporter;

        /// <summary>
        /// Report a message.
        ///  - Call this function to make DriveManager log an entry in the Output window.
        /// </summary>
        /// <param name="message">Message to be reported.</param>
        /// <param name="reportType">Type of message.</param>
        /// <param name="src">Method that calls to log the message.</param>
        /// <param name="includeInPopup">[optional, default false] Flag to indicate if the message should also be reported in
        ///                              a separate pop-up after the current command.</param>
        /// <returns>None.</returns>
        public virtual void WriteReport(string message, ReportType reportType, string? src = null, bool includeInPopup = false)
        {
            // Empty or null messages are dropped before reaching the log or pop-up.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            if (this.reporter != null)
            {
                // Any type other than Error or Warning is logged as a plain message.
                if (reportType == ReportType.Error) {
                    this.reporter.OutputError(message, src);
                } else if (reportType == ReportType.Warning) {
                    this.reporter.OutputWarning(message, src);
                } else {
                    this.reporter.OutputMessage(message, src);
                }

                // The pop-up text is collected by the reporter and shown after the current
                // command, not immediately.
                if (includeInPopup) {
                    this.reporter.AddPopupMessage(message);
                }
            }
        }

        /// <summary>
        /// Report an exception.
        ///  - Call this function to make DriveManager log an entry in the Output window.
        /// </summary>
        /// <param name="exp">Exception to be reported.</param>
        /// <param name="src">Method that calls to log the message.</param>
        /// <param name="includeInPopup">[optional, default false] Flag to indicate if the message should also be reported in
        ///                              a separate pop-up after the current command.</param>
        /// <returns>None.</returns>
        public virtual void WriteReport(Exception exp, string? src = null, bool includeInPopup = false)
        {
            if (this.reporter != null)
            {
                // With the summarized form only the outermost exception's source and message
                // appear.
                string strMessage = this.bShowInnerExpMsg ? exp.ToString() : string.Format("{0}: {1}", exp.Source, exp.Message);

                this.reporter.OutputError(strMessage, src);

                if (includeInPopup) {
                    this.reporter.AddPopupMessage(strMessage);
                }
            }
        }

        /// <summary>
        /// Clears the information to be shown in the pop-up window.
        /// Calling this method is also advisable before triggering a DriveManager command, to make sure past entries have been
        /// shown already and don't get mixed with new ones.
        /// </summary>
        /// <returns>None.</returns>
        public void ClearReporterPopupMessages()
        {
            this.reporter?.ClearPopupMessages();
        }

        /// <summary>
        /// Gets the information to be shown in the pop-up window from DriveManager.
        /// </summary>
        /// <returns>Added to popup messages: string.</returns>
        public string? GetReporterPopupMessages()
        {
            // Returns null when there is no reporter.
            return this.reporter?.GetPopupMessages();
        }
    }
}
