using System.Collections.Generic;
using System.Linq;
using TwinCAT.Scope2.Charting;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Provides information about the <see cref="SignalsContextMenuOpening"/> and 
    /// <see cref="ChartingSignalsContextMenuOpening"/> events.
    /// </summary>
    public class DataContextMenuEventArgs : SymbolRelatedContextMenuEventArgs
    {
        #region constructors

        /// <param name="list">List of IContextMenuItems will be used
        /// to fill the <see cref="ContextMenuStrip">context menu</see>.</param>
        /// <param name="symbolName">Name of the symbol, the context menu is opend for.</param>
        /// <param name="time">Normalized screen position of ContextMenu requested from Server.</param>
        public DataContextMenuEventArgs(List<IContextMenuItem> list, string symbolName, long time, float xValue, float yValue)
            : base(list, symbolName, time)
        {
            // XValue and YValue are stored as passed; list, symbol name and time are kept by the
            // base class.
            XValue = xValue;
            // No conversion happens here; the values are whatever the caller computed for the
            // clicked point.
            YValue = yValue;
        }

        #endregion constructors

        /// <summary>
        /// Gets the x-value represented by the requested point of the context menu.
        /// </summary>
        public float XValue { get; private set; }

        /// <summary>
        /// Gets the y-value represented by the requested point of the context menu.
        /// </summary>
        public float YValue { get; private set; }
    }
}
