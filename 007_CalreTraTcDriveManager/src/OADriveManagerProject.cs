/*
 * Presents the drive-manager project node to the automation model and implements the drive-manager
 * project interfaces by forwarding each of their calls to that node or to the drive library. The
 * properties object, and the item collection when file nodes may have children, are wrapped anew
 * on each access. The configuration manager is fetched once from the shell extensibility service
 * and cached in a field. The forwarding methods catch every exception and return a fixed result
 * instead, so automation callers receive null or a status number rather than an exception.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using EnvDTE;
using EnvDTE80;
using TCatSysManagerLib;
using TwinCAT.DriveManager2.Automation;

namespace CalreTra.TcDriveManager
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    [System.CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OADriveManagerProject : OAProject, ITcDriveManagerProj2, ITcDriveManagerProj
    {
        public OADriveManagerProject(TcDriveManagerProjectNode project) : base(project)
        {
        }

        public override ProjectItems ProjectItems
        {
            get
            {
                // The collection wraps the project node, so items are enumerated through the
                // drive-manager collection type. A new wrapper is built per call.
                if (Project.CanFileNodesHaveChilds == true) return new OADriveManagerProjectItems(this, this.Project as TcDriveManagerProjectNode);
                return base.ProjectItems;
            }
        }

        public override object Object
        {
            get
            {
                return base.Object;            
            }
        }

        public override Properties Properties
        {
            get
            {
                // Built afresh on each access around the node's NodeProperties, so callers never
                // share one properties object.
                return new OADriveManagerProjectProperties(Project.NodeProperties);
            }
        }



        /// <summary>
        /// Filled by the first successful ConfigurationManager get. It stays null after a failed
        /// get, so the next get tries again.
        /// </summary>
        private EnvDTE.ConfigurationManager configurationManager = null;


        /// <summary>
        /// Returns the configuration manager of the project.
        /// </summary>
        public override ConfigurationManager ConfigurationManager
        {
            get
            {
                // Any failed step throws InvalidOperationException: a missing IVsExtensibility3
                // service, an exception from GetConfigMgr (which is swallowed here), or a null
                // manager.
                if (configurationManager == null)
                {
                    // The case with configurations...
                    IVsExtensibility3 ext = this.Project.Site.GetService(typeof(EnvDTE.IVsExtensibility)) as IVsExtensibility3;
                    if (ext == null)
                        throw new InvalidOperationException();

                    object mgr = null;

                    //see http://msdn.microsoft.com/library/vstudio/EnvDTE.IVsExtensibility3.GetConfigMgr(v=VS.110).aspx 
                    //this parameter is always null since DTE is just getting created IVsCfgProvider - see http://msdn.microsoft.com/library/vstudio/microsoft.visualstudio.shell.interop.ivscfgprovider.aspx
                    uint fake_NULL = 0xFFFFFFFE;

                    try
                    {
                        ext.GetConfigMgr(this.Project, fake_NULL, out mgr);
                    }
                    catch { }

                    if (mgr == null)
                        throw new InvalidOperationException();

                    configurationManager = (EnvDTE.ConfigurationManager)mgr;

                }
                return configurationManager;
            }
        }

        public ITcDMTreeItem LookupDMTreeItem(string pathname)
        {
            try
            {
                // Forwards the path lookup to the project node. Any exception raised during the
                // call produces null instead of reaching the automation caller.
                return (this.Project as TcDriveManagerProjectNode).LookupDMTreeItem(pathname);
            }
            catch { }
            return null;
        }

        public long SearchDrives(int ethercatMasterId = 0)
        {
            try
            {
                // The EtherCAT master id defaults to 0 and is passed on unchanged. If the search
                // throws, 86 is returned in place of the node's result.
                return (this.Project as TcDriveManagerProjectNode).SearchDrives(ethercatMasterId);
            }
            catch { }
            return 86L;
        }

        public string GetErrorMessage(long nErr)
        {
            try
            {
                // The message text comes from the drive library's static lookup. A lookup that
                // throws gives null.
                return CalreTra.TcDriveManagerLib.DriveLogic.GetErrorMessage(nErr);
            }
            catch { }
            return null;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            try
            {
                // Enumeration is delegated to the project node. If that throws, the caller
                // receives null rather than an empty enumerator.
                return (this.Project as TcDriveManagerProjectNode).GetEnumerator();
            }
            catch { }
            return null;
        }
    }

    /// <summary>
    /// Implements the automation object for the project properties.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OADriveManagerProjectProperties : OAProperties
    {
        /// <summary>
        /// Constructor for the Properties OA object.
        /// </summary>
        /// <param name="nodeProperties">The default implementation of the project node properties.</param>
        internal OADriveManagerProjectProperties(NodeProperties nodeProperties)
            : base(nodeProperties)
        {
        }
    }
}
