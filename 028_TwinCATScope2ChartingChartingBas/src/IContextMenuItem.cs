namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// An entry of a chart context menu; ContextMenuHelper builds menu items from the ones it
    /// knows and hands the others to the caller's resolver.
    /// </summary>
    public interface IContextMenuItem
    {
    }
}
