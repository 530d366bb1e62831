// Stand-in for the property page base of Microsoft's MPF for projects
// (Microsoft.VisualStudio.Project): a COM property page (IPropertyPage) over the project or the
// configurations that the host hands it. It binds its properties when given them, shows itself
// in a property grid, marks itself dirty through the page site and applies its changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;

namespace Microsoft.VisualStudio.Project
{
    public abstract class SettingsPage : IPropertyPage, IDisposable
    {
        private IPropertyPageSite site;
        private PropertyGrid grid;
        private bool dirty;

        [Browsable(false)]
        public string Name { get; set; }

        [Browsable(false)]
        public ProjectNode ProjectMgr { get; private set; }

        /// <summary>The configurations that the page edits (none for a project page).</summary>
        [Browsable(false)]
        public ProjectConfig[] ProjectConfigs { get; private set; } = new ProjectConfig[0];

        [Browsable(false)]
        public bool IsDirty
        {
            get => dirty;
            set
            {
                if (dirty == value) return;
                dirty = value;
                site?.OnStatusChange((uint)(value ? PropPageStatus.Dirty | PropPageStatus.Validate : PropPageStatus.Clean));
            }
        }

        public virtual string GetClassName() => GetType().FullName;

        protected abstract void BindProperties();

        protected abstract int ApplyChanges();

        /// <summary>The property of the first configuration, or of the project for a project page.</summary>
        public string GetConfigProperty(string propertyName) =>
            ProjectConfigs.Length > 0 ? ProjectConfigs[0].GetConfigurationProperty(propertyName, true) : ProjectMgr.GetProjectProperty(propertyName);

        /// <summary>Sets the property in each configuration, or in the project for a project page.</summary>
        public virtual void SetConfigProperty(string propertyName, string propertyValue)
        {
            if (ProjectConfigs.Length == 0) ProjectMgr.SetProjectProperty(propertyName, propertyValue);
            foreach (var config in ProjectConfigs) config.SetConfigurationProperty(propertyName, propertyValue);
        }

        #region IPropertyPage

        public void SetPageSite(IPropertyPageSite pageSite)
        {
            site = pageSite;
        }

        /// <summary>Shows the page's properties in a property grid of the rectangle's size.</summary>
        public void Activate(IntPtr parentHandle, RECT[] rect, int modal)
        {
            grid = new PropertyGrid { SelectedObject = this, ToolbarVisible = false };
            Move(rect);
        }

        public void Deactivate()
        {
            grid?.Dispose();
            grid = null;
        }

        public void GetPageInfo(PROPPAGEINFO[] info)
        {
            info[0] = new PROPPAGEINFO { cb = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(PROPPAGEINFO)), pszTitle = Name, SIZE = new SIZE { cx = grid?.Width ?? 0, cy = grid?.Height ?? 0 } };
        }

        /// <summary>Takes the configurations, or a node's properties, and binds the page to their project.</summary>
        public void SetObjects(uint count, object[] objects)
        {
            var taken = (objects ?? new object[0]).Take((int)count).ToList();
            ProjectConfigs = taken.OfType<ProjectConfig>().ToArray();
            ProjectMgr = ProjectConfigs.FirstOrDefault()?.ProjectMgr ?? taken.OfType<NodeProperties>().FirstOrDefault()?.Node.ProjectMgr;
            if (ProjectMgr == null) return;
            BindProperties();
            grid?.Refresh();
            IsDirty = false;
        }

        public void Show(uint cmdShow)
        {
            if (grid != null) grid.Visible = cmdShow != 0;
        }

        public void Move(RECT[] rect)
        {
            if (grid != null && rect != null && rect.Length > 0)
                grid.SetBounds(rect[0].left, rect[0].top, rect[0].right - rect[0].left, rect[0].bottom - rect[0].top);
        }

        public int IsPageDirty() => IsDirty ? VSConstants.S_OK : VSConstants.S_FALSE;

        public int Apply() => IsDirty ? ApplyChanges() : VSConstants.S_OK;

        public void Help(string helpDir)
        {
        }

        public int TranslateAccelerator(MSG[] msg) => VSConstants.S_FALSE;

        #endregion

        public void Dispose()
        {
            Deactivate();
        }
    }
}
