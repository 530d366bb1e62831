/*
 * Implements the VSLangProj.VSProject automation object on top of the ProjectNode passed to the
 * constructor. Its working members delegate to that node. DTE is looked up from the node's Site
 * services, Project comes from the node's automation object, and References comes from its
 * reference container. BuildManager wraps the node in a new OABuildManager on every read, while
 * the events object is built on first use and then kept for the life of this instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Project.Automation
{
    /// <summary>
    /// Represents the VSProject extensibility object.
    /// </summary>
    [ComVisible(true), CLSCompliant(false)]
    public class OAVSProject : VSLangProj.VSProject
    {

        #region fields
        /// <summary>
        /// The node every working member reads from; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private ProjectNode project;
        /// <summary>
        /// Null until Events is first read, then cached so all later reads return the same
        /// OAVSProjectEvents instance.
        /// </summary>
        private OAVSProjectEvents events;
        #endregion
        public OAVSProject(ProjectNode project)
        {
            this.project = project;
        }

        #region VSLangProj.VSProject methods

        public virtual EnvDTE.ProjectItem AddWebReference(string bstrUrl)
        {
            throw new NotImplementedException();
        }

        public virtual VSLangProj.BuildManager BuildManager
        {
            // A new wrapper is made on every read, so two reads give two distinct objects over the
            // same project.
            get { return new OABuildManager(this.project); }
        }

        public virtual void CopyProject(string bstrDestFolder, string bstrDestUNCPath, VSLangProj.prjCopyProjectOption copyProjectOption, string bstrUsername, string bstrPassword)
        {
            throw new NotImplementedException();
        }

        public virtual EnvDTE.ProjectItem CreateWebReferencesFolder()
        {
            throw new NotImplementedException();
        }

        public virtual EnvDTE.DTE DTE
        {
            // Resolved through the project's service provider on each read; the cast passes a null
            // service through as null but throws if the service is some other type.
            get { return (EnvDTE.DTE)this.project.Site.GetService(typeof(EnvDTE.DTE)); }
        }

        public virtual VSLangProj.VSProjectEvents Events
        {
            get
            {
                if (this.events == null)
                    this.events = new OAVSProjectEvents(this);
                return this.events;
            }
        }

        public virtual void Exec(VSLangProj.prjExecCommand command, int bSuppressUI, object varIn, out object pVarOut)
        {
            throw new NotImplementedException();
        }

        public virtual void GenerateKeyPairFiles(string strPublicPrivateFile, string strPublicOnlyFile)
        {
            throw new NotImplementedException();
        }

        public virtual string GetUniqueFilename(object pDispatch, string bstrRoot, string bstrDesiredExt)
        {
            throw new NotImplementedException();
        }

        public virtual VSLangProj.Imports Imports
        {
            get { throw new NotImplementedException(); }
        }

        public virtual EnvDTE.Project Project
        {
            // 'as' yields null rather than throwing when the node's automation object is not an
            // EnvDTE.Project.
            get { return this.project.GetAutomationObject() as EnvDTE.Project; }
        }

        public virtual VSLangProj.References References
        {
            get
            {
                ReferenceContainerNode referenceContainer = this.project.GetReferenceContainer() as ReferenceContainerNode;
                // Null is returned when the project has no reference container or it is not a
                // ReferenceContainerNode, so callers must check for null.
                if (null == referenceContainer)
                {
                    return null;
                }
                // If the container's Object does not implement VSLangProj.References, this also
                // yields null.
                return referenceContainer.Object as VSLangProj.References;
            }
        }

        public virtual void Refresh()
        {
            throw new NotImplementedException();
        }

        public virtual string TemplatePath
        {
            get { throw new NotImplementedException(); }
        }

        public virtual EnvDTE.ProjectItem WebReferencesFolder
        {
            get { throw new NotImplementedException(); }
        }

        public virtual bool WorkOffline
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        #endregion

    }
}
