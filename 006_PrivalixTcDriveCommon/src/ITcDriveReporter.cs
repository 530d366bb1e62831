/*
 * Reports errors, messages and warnings with an optional source. Popup messages are buffered
 * separately and read back as one string.
 */
namespace Privalix.TcDriveCommon
{
    public interface ITcDriveReporter
    {
        void OutputError(string error, string src = null);
        void OutputMessage(string message, string src = null);
        void OutputWarning(string warning, string src = null);
        void AddPopupMessage(string message);
        void ClearPopupMessages();
        string GetPopupMessages();
    }

}
