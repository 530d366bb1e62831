/*
 * Shows, as read-only properties of a project settings page, which TwinCAT project file the Drive
 * Manager project uses and whether it is a TwinCAT 2 or TwinCAT 3 project. BindProperties fills
 * both values from the project node; until then they read as null and Unknown.
 */
using Microsoft.VisualStudio.Shell;

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

using EnvDTE;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI;
using CalreTra.TcDriveManagerUI.Controls;

namespace CalreTra.TcDriveManager
{
    /// <summary>
    /// The fixed GUID gives the COM-visible page a stable class identifier.
    /// </summary>
    [ComVisible(true)]
    [Guid("817860D7-C504-4B15-8871-CC1F76E4184F")]
    public class ProjPropertyPage : DMSettingsPage
    {
        private string tcFileFullPath = null;
        private TwinCATVersion tcVersion = TwinCATVersion.Unknown;

        public ProjPropertyPage()
        {
            this.Name = "General";
        }

        #region properties

        [Category("TwinCAT")]
        [DisplayName("TwinCAT project file")]
        [Description("The TwinCAT project file full path.")]
        public string TwinCATProjectFile
        {
            get { return tcFileFullPath; }
        }

        [Category("TwinCAT")]
        [DisplayName("TwinCAT project version")]
        [Description("Indicate if the TwinCAT project is TwinCAT 2 or TwinCAT 3 Version.")]
        public TwinCATVersion TwinCATVersion
        {
            get { return tcVersion; }
        }
        #endregion

        #region DMSettingsPage
        protected override void BindProperties()
        {
            if (this.ProjectMgr != null)
            {
                TcDriveManagerProjectNode projNode = this.ProjectMgr as TcDriveManagerProjectNode;

                // A TwinCAT 2 path wins when it is set and the file exists; otherwise the node's
                // current TwinCAT 3 project is used. If neither is found, both fields keep their
                // earlier values.
                if (!String.IsNullOrEmpty(projNode.Tc2ProjectPath) && System.IO.File.Exists(projNode.Tc2ProjectPath))
                {
                    this.tcVersion = TwinCATVersion.V2x;
                    this.tcFileFullPath = projNode.Tc2ProjectPath;
                } else
                {
                    Project tc3Proj = projNode.GetCurrentTC3Project();

                    if (tc3Proj != null)
                    {
                        this.tcVersion = TwinCATVersion.V3x;
                        this.tcFileFullPath = tc3Proj.FullName;
                    }
                }
            }
        }
        #endregion DMSettingsPage
    }
}
