/*
 * Provides the automation collection of items beneath a hierarchy node, either the project or a
 * file node. All behavior comes from OAProjectItems; this type adds COM visibility and suppresses
 * the related analysis warning.
 */
using System;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Project;
using TwinCAT.DriveManager2.Automation;
using EnvDTE;

namespace CalreTra.TcDriveManager
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    [System.CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OADriveManagerProjectItems : OAProjectItems
    {
        public OADriveManagerProjectItems(OAProject project, HierarchyNode nodeWithItems) :
            base(project, nodeWithItems)
        {}
    }
}
