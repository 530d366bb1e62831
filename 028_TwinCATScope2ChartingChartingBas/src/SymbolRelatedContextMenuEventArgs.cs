using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Provides information about the <see cref="DescriptionsContextMenuOpening"/>,
    /// <see cref="ChartingDescriptionsContextMenuOpening"/> and 
    /// <see cref="ChartingIdentifiersContextMenuOpening"/>event.
    /// </summary>
    public class SymbolRelatedContextMenuEventArgs : ContextMenuEventArgs
    {
        #region constructors
        /// <param name="symbolName">Name of the symbol, the context menu is opend for.</param>
        /// <param name="time">Normalized screen position of ContextMenu requested from Server.</param>
        public SymbolRelatedContextMenuEventArgs(string symbolName, long time)
            : base(time)
        {
            // Without a list the base class supplies an empty one, so MenuContextItems is not null
            // after this constructor.
            SymbolName = symbolName;
        }

        /// <param name="list">List of IContextMenuItems will be used
        /// to fill the <see cref="ContextMenuStrip">context menu</see>.</param>
        /// <param name="symbolName">Name of the symbol, the context menu is opend for.</param>
        /// <param name="time">Normalized screen position of ContextMenu requested from Server.</param>
        public SymbolRelatedContextMenuEventArgs(List<IContextMenuItem> list, string symbolName, long time)
            : base(list, time)
        {
            // The given list is used as is and may be null; only SymbolName is added at this
            // level.
            SymbolName = symbolName;
        }
        #endregion constructors

        /// <summary>
        /// Gets the name of the symbol, which ContextMenu should be opened.
        /// The symbolName ist needed to identify the symbol, which requests the 
        /// opening of the context menu, for a certain position.
        /// By accessing the <see cref="AbsSignalView.AbsSymbolCollection"/> wih
        /// the <see cref="SymbolRelatedContextMenuEventArgs.SymbolName"/> a symbol
        /// can be retrieved.
        /// </summary>
        public string SymbolName { get; private set; }
    }
}
