using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Numbers the server states: 0 is INVALID, 1 to 4 are connected, run, record and reply, and 5
    /// to 7 are stops by router, by overload or unexpected.
    /// </summary>
    public enum ScopeServerState : uint
    {
        INVALID = 0,
        CONNECTED = 1,
        RUN = 2,
        RECORD = 3,
        REPLY = 4,
        ROUTERSTOP = 5,
        OVERLOADSTOP = 6,
        UNEXPECTEDSTOP = 7
    }
}
