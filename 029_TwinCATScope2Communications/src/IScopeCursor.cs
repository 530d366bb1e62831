/*
 * Pairs a cursor's style with its sort priority; IScopeCursorModule.Cursors lists these.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface IScopeCursor
    {
        IScopeCursorStyle Style { get; set; }

        int SortPriority { get; set; }
    }
}
