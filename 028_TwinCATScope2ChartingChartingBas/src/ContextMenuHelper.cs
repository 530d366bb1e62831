using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    #region using NameSpaces
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Scope2.Charting;
    #endregion using NameSpaces

    /// <summary>
    /// Provides an empty <see cref="ContextMenuStrip">context menu</see>.
    /// </summary>
    public static class ContextMenuHelper
    {
        /// <summary>
        /// Creates an instance of <see cref="ContextMenuStrip">ContextMenuStrip</see>, with
        /// default setting for the <see cref="ChartingBase.ChartingCanvasContextMenu"/>.
        /// </summary>
        /// <returns></returns>
        public static ContextMenuStrip CreateMenuStrip()
        {
            // Check and image margins are hidden and items flow instead of stacking, giving the
            // compact default menu for the canvas.
            return new ContextMenuStrip()
            {
                ShowCheckMargin = false,
                ShowImageMargin = false,
                LayoutStyle = ToolStripLayoutStyle.Flow
            };
        }

        /// <summary>
        /// Fills a collection of <see cref="ToolStripMenuItem">ToolStripMenuItems</see>
        /// or its inherited class with the given list of items.
        /// </summary>
        /// <param name="list">An ordered collection of <see cref="IContextMenuItem"/> representing
        /// the requested <see cref="ToolStripMenuItem">ToolStripMenuItems</see>.</param>
        /// <param name="resolveSpecific">A delegate to resolve specific items, which are not
        /// a <see cref="ContextMenuItem"/>.</param>
        /// <returns>An ordered collection of <see cref="ToolStripMenuItem">ToolStripMenuItems</see>.</returns>
        public static List<ToolStripItem> BuildContextMenu(List<IContextMenuItem> list,
            Func<IContextMenuItem, ToolStripItem> resolveSpecific = null)
        {
            List<ToolStripItem> items = new List<ToolStripItem>();
            foreach (IContextMenuItem item in list)
            {
                ContextMenuItem typed = item as ContextMenuItem;
                if (typed != null)
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem(typed.Name);
                    // An item with submenus gets only a drop-down and no click handler, even if
                    // ReferencedMethod is set; an item with neither is shown disabled. SubMenus
                    // must not be null here.
                    if (typed.SubMenus.Any())
                        menuItem.DropDownItems.AddRange(BuildContextMenu(typed.SubMenus, resolveSpecific).ToArray());
                    else if (typed.ReferencedMethod != null)
                        menuItem.Click += new EventHandler(typed.ReferencedMethod);
                    else
                        menuItem.Enabled = false;
                    items.Add(menuItem);
                }
                else
                {
                    // Items neither typed nor resolved to a non-null result are skipped, so the
                    // output can be shorter than the input.
                    ToolStripItem result = resolveSpecific != null ? resolveSpecific(item) : null;
                    if (result != null)
                        items.Add(result);
                }
            }
            return items;
        }
    }
}
