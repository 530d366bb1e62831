using System.Diagnostics.CodeAnalysis;
using System;
namespace TwinCAT.XAE.Automation
{
    /// <summary>
    /// Specifies how the tree is betwinn traversed when objects are exported
    /// </summary>
    public enum ArchiveSelectionMode
    {
        /// <summary>
        /// Objects can not be selected for export
        /// </summary>
        None,
        /// <summary>
        /// All children are exported
        /// </summary>
        All,
        /// <summary>
        /// Only TwinCAT Object are exporte
        /// </summary>
        TwinCATObjects,
    }
}
