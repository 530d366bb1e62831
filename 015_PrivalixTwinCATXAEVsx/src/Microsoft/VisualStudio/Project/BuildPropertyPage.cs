/*
 * A project property page that exposes one setting, the output path, under the Build category.
 * BindProperties loads the value from the project configuration. The OutputPath setter records
 * edits and raises the dirty flag, and ApplyChanges writes the value back and clears the flag.
 * Both loading and applying do nothing useful until ProjectMgr is set.
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Microsoft.VisualStudio.Project
{
    [CLSCompliant(false), ComVisible(true)]
    [Guid("9B3DEA40-7F29-4a17-87A4-00EE08E8241E")]
    public class BuildPropertyPage : SettingsPage
    {
        #region fields
        private string outputPath;
        #endregion

        #region ctor
        /// <summary>
        /// Constructor for the PropertyPage
        /// </summary>
        public BuildPropertyPage()
            : base()
        {
            // The page caption is looked up from the string resources in the current UI culture.
            Name = SR.GetString(SR.BuildCaption, CultureInfo.CurrentUICulture);
        }
        #endregion

        #region Properties

        [SRCategoryAttribute(SR.BuildCaption)]
        [LocDisplayName(SR.OutputPath)]
        [SRDescriptionAttribute(SR.OutputPathDescription)]
        public string OutputPath
        {
            get { return outputPath; }
            // Any assignment marks the page dirty, even one that repeats the current value; only a
            // successful ApplyChanges clears the flag again.
            set { outputPath = value; this.IsDirty = true; }
        }

        #endregion

        #region overridden methods
        /// <summary>
        /// Returns the name of the class
        /// </summary>
        public override string GetClassName()
        {
            return this.GetType().FullName;
        }

        /// <summary>
        /// Binds the controls with the project properties
        /// </summary>
        protected override void BindProperties()
        {
            if (this.ProjectMgr == null)
            {
                return;
            }

            // This assigns the field rather than the property, so loading the stored value does
            // not mark the page dirty.
            outputPath = GetConfigProperty(BuildPropertyPageTag.OutputPath.ToString());
        }

        /// <summary>
        /// Applies the changed made
        /// </summary>
        protected override int ApplyChanges()
        {
            if (this.ProjectMgr == null)
            {
                // Without a project manager there is no configuration to write to, so the change
                // is rejected and IsDirty stays set.
                return VSConstants.E_INVALIDARG;
            }

            // The key is the enum member's name, the same one BindProperties reads, so loading and
            // saving always address the same configuration property.
            SetConfigProperty(BuildPropertyPageTag.OutputPath.ToString(), outputPath);

            this.IsDirty = false;
            return VSConstants.S_OK;
        }

        #endregion
    }
}
