using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Scope2.Charting;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Provides information about the <see cref="CanvasContextMenuOpening"/> and
    /// <see cref="ChartingCanvasContextMenuOpening"/> event.
    /// </summary>
    public class ContextMenuEventArgs : EventArgs
    {
        /// <param name="time">Normalized screen position of ContextMenu requested from Server.</param>
        public ContextMenuEventArgs(long time)
        {
            // The list is created first so the single-argument form never leaves MenuContextItems
            // null.
            MenuContextItems = new List<IContextMenuItem>();
            Time = time;
        }

        /// <param name="list">List of IContextMenuItems will be used
        /// to fill the <see cref="ContextMenuStrip">context menu</see>.</param>
        /// <param name="time">Normalized screen position of ContextMenu requested from Server.</param>
        public ContextMenuEventArgs(List<IContextMenuItem> list, long time)
            : this(time)
        {
            // Replaces the list built by the chained constructor; a null argument leaves
            // MenuContextItems null.
            MenuContextItems = list;
        }

        public long Time { get; private set; }
        /// <summary>
        /// Settable so handlers can swap in a whole new list of menu items.
        /// </summary>
        public List<IContextMenuItem> MenuContextItems { get; set; }
    }
}
