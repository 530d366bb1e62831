/*
 * Lists how a record stops: automatically (0) or by the client (1).
 */
namespace TwinCAT.Scope2.Communications
{
    public enum StopMode : uint
    {
        AutoStop = 0x00,
        ClientStop = 0x01
    }
}
