/*
 * Supplies drive manager projects with their configuration objects. The provider overrides the
 * TcConfigProvider factory method so each configuration and platform pair is created as a
 * DriveManagerProjectConfig bound to the project node passed to the constructor.
 */
using Privalix.TwinCAT.VS;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Design;

namespace CalreTra.TcDriveManager
{
    /// <summary>
    /// This class is used for managing the project configurations
    /// </summary>
    public class DriveManagerProjectConfigProvider : TcConfigProvider
    {
        /// <summary>
        /// Kept so CreateProjectConfiguration can hand the same node to every configuration it
        /// creates.
        /// </summary>
        private ProjectNode tcDriveManagerProjectNode;

        public DriveManagerProjectConfigProvider(ProjectNode tcDriveManagerProjectNode)
            : base(tcDriveManagerProjectNode)
        {
            this.tcDriveManagerProjectNode = tcDriveManagerProjectNode;
        }
        protected override ProjectConfig CreateProjectConfiguration(string configName, string platName)
        {
            return new DriveManagerProjectConfig(this.tcDriveManagerProjectNode, configName, platName);
        }
    }

    public class DriveManagerProjectConfig : ProjectConfig
    {
        public DriveManagerProjectConfig(ProjectNode iecProject, 
                                      string configuration,
                                      string platform)
             : base(iecProject, configuration, platform)
        {
        }

        /// <summary>
        /// Returns E_NOTIMPL with a null result, reporting that these configurations offer no
        /// buildable configuration.
        /// </summary>
        public override int get_BuildableProjectCfg(out IVsBuildableProjectCfg pb)
        {
            pb = null;
            return VSConstants.E_NOTIMPL;
        }
    }
}
