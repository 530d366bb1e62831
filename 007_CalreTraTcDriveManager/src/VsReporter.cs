using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveManager
{
    /// <summary>Writes the drive manager's errors, messages and warnings to its output pane; collects popup text.</summary>
    public class VsReporter : ITcDriveReporter, IDisposable
    {
        private readonly IServiceProvider serviceProvider;
        private readonly List<string> popupMessages = new List<string>();
        private IVsOutputWindowPane pane;

        public VsReporter(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// The pane is looked up on first use and then kept. While the service or pane is missing,
        /// each write tries the lookup again and its text is dropped.
        /// </summary>
        private IVsOutputWindowPane Pane
        {
            get
            {
                if (pane == null && serviceProvider?.GetService(typeof(SVsOutputWindow)) is IVsOutputWindow outputWindow)
                {
                    Guid paneGuid = GuidList.guidTcDriveManagerOutputPane;
                    outputWindow.GetPane(ref paneGuid, out pane);
                }
                return pane;
            }
        }

        private void Write(string kind, string text, string src)
        {
            // Example: kind "Error", src "Drive1" and text "x" give "Error (Drive1): x". A null or
            // empty src drops the brackets.
            string line = kind + (string.IsNullOrEmpty(src) ? "" : " (" + src + ")") + ": " + text + Environment.NewLine;
            Pane?.OutputStringThreadSafe(line);
        }

        public void OutputError(string error, string src = null) => Write("Error", error, src);

        public void OutputMessage(string message, string src = null) => Write("Message", message, src);

        public void OutputWarning(string warning, string src = null) => Write("Warning", warning, src);

        public void AddPopupMessage(string message) { lock (popupMessages) popupMessages.Add(message); }

        public void ClearPopupMessages() { lock (popupMessages) popupMessages.Clear(); }

        public string GetPopupMessages() { lock (popupMessages) return string.Join(Environment.NewLine, popupMessages); }

        /// <summary>
        /// This only forgets the pane; a later write looks it up again.
        /// </summary>
        public void Dispose() => pane = null;
    }
}
