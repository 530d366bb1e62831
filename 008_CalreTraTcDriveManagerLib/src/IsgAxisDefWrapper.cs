using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// The axis definition of a CNC (ISG) axis item: the NC axis wrapper over the CNC item, typed
    /// as a CNC axis.
    /// </summary>
    public class IsgAxisDefWrapper : NcAxisDefWrapper
    {
        public IsgAxisDefWrapper(TcSmTreeItem cncItem, List<TcSmTreeItem> hiddenChildSmTreeItems)
            : base(cncItem, 0, 0, hiddenChildSmTreeItems)
        {
            this.AxisType = NcCncMcAxisType.CNC;
        }
    }
}
