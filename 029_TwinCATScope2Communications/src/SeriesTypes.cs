/*
 * Lists series drawing types; Line to ExtendedLine take 0 to 4, and MarksOnly is set to 7.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum SeriesTypes : int
    {
        Line = 0,
        Bar,
        Stair,
        Gantt,
        ExtendedLine,
        MarksOnly = 7
    }
}
