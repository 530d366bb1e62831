/*
 * Exposes a digital IO function's usage, info text and per-id configuration check.
 */
namespace CalreTra.TcDriveManagerLib
{
    public interface IDigtalIOFunction
    {
        DigitalIOUsageType DigitalIOUsage { get; }

        string GetInfo();

        bool IsWithIOConfigured( int nId );
    }
}
