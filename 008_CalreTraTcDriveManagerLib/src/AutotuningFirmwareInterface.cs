/*
 * Single-bit values 1, 2 and 4 name the firmware autotuning interface levels.
 */
namespace CalreTra.TcDriveManagerLib
{
    public enum AutotuningFirmwareInterface
    {
        NotAvailable = ( 1 << 0 ),
        VeloInterface = ( 1 << 1 ),
        VeloAndTorqueInterface = ( 1 << 2 )
    }
}
