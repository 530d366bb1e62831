/*
 * A named logger that can clear itself and write error or info text.
 */
namespace Privalix.TwinCAT.XAE.Vsx.Interfaces
{
    public interface ILogger
    {
        string Name { get; }
        void Clear();
        void WriteError(string message);
        void WriteInfo(string message);
    }
}
