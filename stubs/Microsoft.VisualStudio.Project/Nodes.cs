// Stand-in for the file, folder and reference nodes of Microsoft's MPF for projects
// (Microsoft.VisualStudio.Project): nodes for the items of a project file. A file node renames,
// deletes and opens its file; a folder node deletes its folder; the references container keeps
// one reference node for each reference item.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public class FileNode : HierarchyNode
    {
        public FileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        protected override NodeProperties CreatePropertiesObject() => new FileNodeProperties(this);

        public override object GetAutomationObject() => new OAFileItem(ProjectMgr.GetAutomationObject() as OAProject, this);

        /// <summary>Renames the file on disk and in the project, when the document trackers allow it.</summary>
        public override int SetEditLabel(string label)
        {
            string oldPath = Url;
            string include = Path.Combine(Path.GetDirectoryName(ItemNode.Include) ?? string.Empty, label);
            string newPath = Path.Combine(ProjectMgr.ProjectFolder, include);
            if (!ProjectMgr.Tracker.CanRenameItem(oldPath, newPath, VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_NoFlags))
                return VSConstants.E_ABORT;
            if (File.Exists(oldPath)) File.Move(oldPath, newPath);
            ItemNode.Rename(include);
            ProjectMgr.Tracker.OnItemRenamed(oldPath, newPath, VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_NoFlags);
            ReDraw(UIHierarchyElement.Caption);
            return VSConstants.S_OK;
        }

        public override void Remove(bool removeFromStorage)
        {
            string path = Url;
            base.Remove(removeFromStorage);
            if (removeFromStorage && File.Exists(path)) File.Delete(path);
        }

        /// <summary>Opens the file in the standard editor for it, through the host's open-document service.</summary>
        public override int DoDefaultAction()
        {
            var open = ProjectMgr.Site?.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            if (open == null) return VSConstants.E_UNEXPECTED;
            ProjectMgr.GetSite(out var site);
            Guid view = VSConstants.LOGVIEWID_Primary;
            int hr = open.OpenStandardEditor((uint)__VSOSEFLAGS.OSE_ChooseBestStdEditor, Url, ref view, Caption, ProjectMgr, ID, IntPtr.Zero, site, out var frame);
            return ErrorHandler.Succeeded(hr) && frame != null ? frame.Show() : hr;
        }
    }

    public class FolderNode : HierarchyNode
    {
        private readonly string relativePath;

        /// <summary>A folder of the project; relativePath ends with a backslash. Folders that only
        /// hold files have no element.</summary>
        public FolderNode(ProjectNode root, string relativePath, ProjectElement element)
            : base(root, element)
        {
            this.relativePath = relativePath;
        }

        public override string Caption => Path.GetFileName(relativePath.TrimEnd('\\'));

        public override string Url => Path.Combine(ProjectMgr.ProjectFolder, relativePath);

        public override object GetAutomationObject() => new OAProjectItem<FolderNode>(ProjectMgr.GetAutomationObject() as OAProject, this);

        public override void Remove(bool removeFromStorage)
        {
            string path = Url;
            base.Remove(removeFromStorage);
            if (removeFromStorage && Directory.Exists(path)) Directory.Delete(path, true);
        }
    }

    /// <summary>A reference item: an assembly name ("System.Xml, Version=...") or a file.</summary>
    public class ReferenceNode : HierarchyNode
    {
        public ReferenceNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        public override string Caption
        {
            get
            {
                string name = ItemNode.Include.Split(',')[0].Trim();
                return name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(name) : name;
            }
        }

        public override string Url
        {
            get
            {
                string hint = ItemNode.GetMetadata("HintPath");
                return hint.Length > 0 ? Path.Combine(ProjectMgr.ProjectFolder, hint) : ItemNode.Include;
            }
        }
    }

    public class ReferenceContainerNode : HierarchyNode, IReferenceContainer
    {
        public ReferenceContainerNode(ProjectNode root)
            : base(root, null)
        {
        }

        public override string Caption => VirtualNodeName;

        public override string VirtualNodeName => "References";

        /// <summary>The automation object of the references (none in this stand-in).</summary>
        public virtual object Object => GetAutomationObject();

        public IList<ReferenceNode> EnumReferences()
        {
            var list = new List<ReferenceNode>();
            for (var child = FirstChild; child != null; child = child.NextSibling)
                if (child is ReferenceNode reference) list.Add(reference);
            return list;
        }

        /// <summary>Adds a reference to the selected file (or title); one that is there is returned.</summary>
        public ReferenceNode AddReferenceFromSelectorData(VSCOMPONENTSELECTORDATA selectorData)
        {
            string include = string.IsNullOrEmpty(selectorData.bstrFile) ? selectorData.bstrTitle : selectorData.bstrFile;
            var existing = EnumReferences().FirstOrDefault(r => string.Equals(r.ItemNode.Include, include, StringComparison.OrdinalIgnoreCase));
            if (existing != null) return existing;
            var node = new ReferenceNode(ProjectMgr, new ProjectElement(ProjectMgr, include, "Reference"));
            AddChild(node);
            return node;
        }

        public void LoadReferencesFromBuildProject(Microsoft.Build.Evaluation.Project buildProject)
        {
            foreach (var item in buildProject.GetItems("Reference"))
                AddChild(new ReferenceNode(ProjectMgr, new ProjectElement(ProjectMgr, item.EvaluatedInclude, "Reference")));
        }
    }
}
