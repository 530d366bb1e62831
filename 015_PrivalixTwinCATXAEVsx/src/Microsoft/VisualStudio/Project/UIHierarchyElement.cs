using System;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// Which UIHierarchy caption, state, icon to get
    /// </summary>
    [FlagsAttribute()]
    public enum UIHierarchyElement
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// The node icon
        /// </summary>
        Icon = 1,
        /// <summary>
        /// The node SccState
        /// </summary>
        SccState = 2,
        /// <summary>
        /// The node caption
        /// </summary>
        Caption = 4,
        /// <summary>
        /// The overlay icon to be added we return the open icon if any
        /// </summary>
        OverlayIcon = 8
    }
}
