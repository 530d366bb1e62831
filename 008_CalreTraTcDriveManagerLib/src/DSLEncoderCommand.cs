/*
 * Non-contiguous command codes from 3 to 15, set explicitly per command.
 */
namespace CalreTra.TcDriveManagerLib
{
    public enum DSLEncoderCommand
    {
        EncWriteIndirect = 3,
        EncReadDirect = 6,
        EncReadIndirect = 7,
        EncReset = 9,
        IpWrite = 10,
        WaitOnEncStatus = 11,
        IpRead = 15
    }
}
