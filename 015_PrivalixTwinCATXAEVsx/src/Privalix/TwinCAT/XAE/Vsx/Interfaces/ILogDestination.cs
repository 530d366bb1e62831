/*
 * Target for log output that can be cleared and accepts error or info text.
 */
namespace Privalix.TwinCAT.XAE.Vsx.Interfaces
{
    public interface ILogDestination
    {
        void Clear();
        void WriteError(string message);
        void WriteInfo(string message);
    }
}
