using System;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Destination for status messages and exceptions raised while working with drives.
    /// </summary>
    public interface ITcReportable
    {
        /// <summary>
        /// Writes a message to the IDE build window.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="reportType">Type of the report.</param>
        /// <param name="src"></param>
        /// <param name="includeInPopup">flag, include this message into user popup(MessageBox)</param>
        void WriteReport(string message, ReportType reportType, string src, bool includeInPopup);
        
        /// <param name="exp"></param>
        /// <param name="src"></param>
        /// <param name="includeInPopup"></param>
        void WriteReport(Exception exp, string src, bool includeInPopup);
    }
}
