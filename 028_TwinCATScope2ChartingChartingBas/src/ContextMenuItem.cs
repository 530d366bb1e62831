using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Member of a list, which
    /// is used to create a <see cref="ContextMenuStrip">context menu</see> in
    /// <see cref="OnCanvasContextMenuOpening"/> and <see cref="OnChartingCanvasContextMenuOpening"/>, inherited
    /// by special items, predefined as a nested class of a <see cref="ChartCanvasBase"/> or <see cref="ChartingCanvasBase"/>,
    /// such as a TreeViewContextMenuItems or TrendCursorSelection.
    /// </summary>
    public class ContextMenuItem : IContextMenuItem
    {
        // fields
        private string name;
        /// <summary>
        /// Created empty in every constructor so the menu builder can query it without a null
        /// check, unless a caller sets it to null.
        /// </summary>
        private List<IContextMenuItem> subMenus;
        private Action<object, EventArgs> referencedMethod;

        #region constructors

        /// <summary>
        /// Creates an instance of <see cref="ContextMenuItem"/> with a List of <see cref="ContextMenuItem"/>-Submenus.
        /// </summary>
        public ContextMenuItem()
        {
            // Assigning through the property keeps one construction path; the named constructors
            // chain back here.
            SubMenus = new List<IContextMenuItem>();
        }

        /// <summary>
        /// Creates an instance of <see cref="ContextMenuItem"/> with a List of <see cref="ContextMenuItem"/>-Submenus
        /// and a specific <paramref name="name"/> to show.
        /// </summary>
        /// <param name="name">The name will be show in the <see cref="ToolStripMenuItem">MenuItem</see> of the ContextMenu.</param>
        public ContextMenuItem(string name)
            : this()
        {
            Name = name;
        }

        /// <summary>
        /// Creates an instance of <see cref="ContextMenuItem"/> with a List of <see cref="ContextMenuItem"/>-Submenus,
        /// a specific <paramref name="name"/> to show and a <see cref="ReferencedMethod">method</see> to execute during OnClick.
        /// </summary>
        /// <param name="name">The name will be show in the <see cref="ToolStripMenuItem">MenuItem</see> of the ContextMenu.</param>
        /// <param name="referencedMethod">A method to execute during the OnClick event.</param>
        public ContextMenuItem(string name, Action<object, EventArgs> referencedMethod)
            : this(name)
        {
            // Assigned last after the chained constructors, so the item always starts with an
            // empty SubMenus list.
            this.ReferencedMethod = referencedMethod;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the name of a predefined item.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the method used when the item is clicked in the GUI.
        /// </summary>
        public Action<object, EventArgs> ReferencedMethod
        {
            get { return referencedMethod; }
            // Used as the click handler only when SubMenus is empty; otherwise it is ignored when
            // the menu is built.
            set { referencedMethod = value; }
        }

        /// <summary>
        /// Gets or sets sub menus, nested as an ordered collection.
        /// </summary>
        public List<IContextMenuItem> SubMenus
        {
            get { return subMenus; }
            // Setting null makes BuildContextMenu throw when it checks for submenus.
            set { subMenus = value; }
        }
        #endregion
    }
}
