/*
 * Receives error details, warnings and plain messages, and exposes a read-only AreErrorsReported
 * flag.
 */
namespace Privalix.TwinCAT.XAE.Vsx
{
    public interface IReporter 
    {
        bool AreErrorsReported
        {
            get;
        }
        void ReportError(ErrorInfo error);
        void ReportMessage(string message);
        void ReportWarning(string message);
    }

}
