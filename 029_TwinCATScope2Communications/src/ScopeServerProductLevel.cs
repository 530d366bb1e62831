/*
 * Lists the server licence levels as single bits of a ushort, from FREE = 0x0001 to
 * PENDING_LICENSE = 0x0010, with NONE as 0.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum ScopeServerProductLevel : ushort
    {
        NONE = 0x0000,
        FREE = 0x0001,
        BASE = 0x0002,
        TC3_SERVER_TRIAL = 0x0004,
        TC3_SERVER = 0x0008,
        PENDING_LICENSE = 0x0010
    }
}
