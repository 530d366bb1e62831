/*
 * Chooses the level, project, chart, axis or channel (0 to 3), by which TDMS output is grouped.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum TDMSGroupBY
    {
        Projekt = 0,
        Chart = 1,
        Axis = 2,
        Channel = 3
    }
}
