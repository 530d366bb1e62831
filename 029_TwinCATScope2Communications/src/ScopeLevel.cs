/*
 * Ranks the levels of a scope configuration from Scope = 1 through Chart and Axis to Channel = 4,
 * with None as 0.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum ScopeLevel : int
    {
        None = 0,
        Scope = 1,
        Chart = 2,
        Axis = 3,
        Channel = 4
    }
}
