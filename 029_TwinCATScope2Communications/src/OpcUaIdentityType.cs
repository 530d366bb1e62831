/*
 * Lists the three ways of identifying to an OPC UA server: anonymously, by user name or by
 * certificate.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum OpcUaIdentityType : int
    {
        Anonymous = 0,
        UserName = 1,
        Certificate = 2
    }
}
