namespace CalreTra.TcDriveManager
{
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Project;

    [Guid("23D6B0B7-CBAA-4070-A2AF-F2FCE2506A3D")]
    public class TcDriveManagerProjectFactory : ProjectFactory
    {
        private TcDriveManagerPackage package;

        /// <summary>
        /// Constructor of the factory
        /// </summary>
        /// <param name="package">The project base package</param>
        public TcDriveManagerProjectFactory(TcDriveManagerPackage package)
            : base(package)
        {
            this.package = package;
        }

        /// <summary>
        /// Create the TcDriveManagerProjectNode (project to be displayed in Solution Explorer)
        /// </summary>
        /// <returns>A project to be displayed in Solution Explorer</returns>
        protected override ProjectNode CreateProject()
        {
            // Each call builds a new node that shares this factory's package instance.
            TcDriveManagerProjectNode tcDriveManagerProjectNode = new TcDriveManagerProjectNode(package);
            // The node is sited with the package's OLE service provider so it can reach shell
            // services before the project is loaded.
            tcDriveManagerProjectNode.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((System.IServiceProvider)this.package).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
            return tcDriveManagerProjectNode;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
