/*
 * Chooses, as a byte, whether saved data goes into the SVDX file (0) or is left out (1).
 */
namespace TwinCAT.Scope2.Communications
{
    public enum SaveOption : byte
    {
        IncludeDataInSVDX = 0,
        ExcludeData = 1
    }
}
