/*
 * Lists view detail levels: Default 0x20, Extended 0x30 and ExtendedXYOnly 0x40.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum ScopeViewDetailLevel
    {
        Default = 0x20,
        Extended = 0x30,
        ExtendedXYOnly = 0x40
    }
}
