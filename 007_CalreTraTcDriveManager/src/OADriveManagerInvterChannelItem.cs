/*
 * Exposes an inverter channel node to automation clients as a project item whose Object is the
 * node itself.
 */
using System;
using Microsoft.VisualStudio.Project.Automation;
using TwinCAT.DriveManager2.Automation;
using Microsoft.VisualStudio.Shell.Interop;

namespace CalreTra.TcDriveManager
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    [System.CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OADriveManagerInvterChannelItem : OAProjectItem<InverterChannelNode>
    {
        public OADriveManagerInvterChannelItem(OAProject project, InverterChannelNode node) :
            base(project, node)
        {
        }

        public override object Object
        {
            get 
            {
                // A non-null node is returned directly, which gives clients the channel node's own
                // members. Only a missing node falls back to the base item's object.
                if (this.Node != null) return this.Node;
                else return base.Object;
            }
        }
    }
}
