/*
 * Keeps the scope server's port number, 14001, as the only member of a ushort enum.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum ScopeServerConstants : ushort
    {
        PORT = 14001
    }
}
