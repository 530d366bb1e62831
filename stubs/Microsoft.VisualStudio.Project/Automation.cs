// Stand-in for the automation (DTE) objects of Microsoft's MPF for projects
// (Microsoft.VisualStudio.Project.Automation): the project, its items and their properties as a
// script sees them, each over its node. The item collections list the children's automation
// objects; the properties are the public properties of a node's browse object. Code models,
// globals, extenders and windows are not part of these projects and answer null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Microsoft.VisualStudio.Project.Automation
{
    public class OAProject : EnvDTE.Project
    {
        public OAProject(ProjectNode project)
        {
            Project = project;
        }

        public ProjectNode Project { get; }

        public virtual string Name
        {
            get => Project.Caption;
            set => ErrorHandler.ThrowOnFailure(Project.SetEditLabel(value));
        }

        public string FileName => Project.Url;

        public string FullName => Project.Url;

        public string UniqueName => Project.Url;

        public bool IsDirty { get => Project.IsDirty; set => Project.IsDirty = value; }

        public bool Saved { get => !Project.IsDirty; set => Project.IsDirty = !value; }

        public string Kind => Project.ProjectGuid.ToString("B");

        public EnvDTE.DTE DTE => (EnvDTE.DTE)Project.Site?.GetService(typeof(EnvDTE.DTE));

        public EnvDTE.Projects Collection => DTE?.Solution.Projects;

        public virtual EnvDTE.ProjectItems ProjectItems => new OAProjectItems(this, Project);

        public virtual EnvDTE.Properties Properties => new OAProperties(Project.NodeProperties);

        /// <summary>The project itself is the object that scripts get.</summary>
        public virtual object Object => this;

        public virtual EnvDTE.ConfigurationManager ConfigurationManager => null;

        public object ExtenderNames => new object[0];

        public string ExtenderCATID => string.Empty;

        public EnvDTE.Globals Globals => null;

        public EnvDTE.ProjectItem ParentProjectItem => null;

        public EnvDTE.CodeModel CodeModel => null;

        public object get_Extender(string extenderName) => null;

        /// <summary>
        /// Saving throws in this stub, unlike MPF, whose project automation object saves the
        /// project file.
        /// </summary>
        public void Save(string fileName) => throw new NotSupportedException("Saving projects is not part of this stand-in");

        public void SaveAs(string newFileName) => Save(newFileName);

        public void Delete() => Project.Remove(false);
    }

    public class OAProjectItem<T> : EnvDTE.ProjectItem
        where T : HierarchyNode
    {
        public OAProjectItem(OAProject project, T node)
        {
            Project = project;
            Node = node;
        }

        public OAProject Project { get; }

        public T Node { get; }

        public virtual string Name
        {
            get => Node.Caption;
            set => ErrorHandler.ThrowOnFailure(Node.SetEditLabel(value));
        }

        public short FileCount => 1;

        public string get_FileNames(short index) => Node.GetMkDocument();

        public string Kind => Node is FolderNode ? EnvDTE.Constants.vsProjectItemKindPhysicalFolder : EnvDTE.Constants.vsProjectItemKindPhysicalFile;

        public EnvDTE.ProjectItems Collection => new OAProjectItems(Project, Node.Parent);

        public virtual EnvDTE.ProjectItems ProjectItems => new OAProjectItems(Project, Node);

        public virtual EnvDTE.Properties Properties => new OAProperties(Node.NodeProperties);

        /// <summary>The node is the object that scripts get.</summary>
        public virtual object Object => Node;

        public EnvDTE.DTE DTE => Project.DTE;

        public EnvDTE.Project ContainingProject => Project;

        public bool IsDirty { get => Project.IsDirty; set => Project.IsDirty = value; }

        public bool Saved { get => Project.Saved; set => Project.Saved = value; }

        public void Remove() => Node.Remove(false);

        public void Delete() => Node.Remove(true);

        public object ExtenderNames => new object[0];

        public string ExtenderCATID => string.Empty;

        public EnvDTE.ConfigurationManager ConfigurationManager => null;

        public EnvDTE.FileCodeModel FileCodeModel => null;

        public EnvDTE.Document Document => null;

        public EnvDTE.Project SubProject => null;

        public object get_Extender(string extenderName) => null;

        /// <summary>
        /// Always false in this stub; MPF's file item asks the host whether the document is open in
        /// that view.
        /// </summary>
        public bool get_IsOpen(string viewKind) => false;

        /// <summary>Opens the node in its editor (the host's window frame, not a DTE window).</summary>
        public EnvDTE.Window Open(string viewKind)
        {
            ErrorHandler.ThrowOnFailure(Node.DoDefaultAction());
            return null;
        }

        public void ExpandView() => throw new NotSupportedException();

        public void Save(string fileName) => Project.Save(fileName);

        public bool SaveAs(string newFileName) => throw new NotSupportedException();
    }

    public class OAFileItem : OAProjectItem<FileNode>
    {
        public OAFileItem(OAProject project, FileNode node)
            : base(project, node)
        {
        }
    }

    /// <summary>The items below a node: the automation objects of its children that have one.</summary>
    public class OAProjectItems : EnvDTE.ProjectItems
    {
        private readonly OAProject project;
        private readonly HierarchyNode nodeWithItems;

        public OAProjectItems(OAProject project, HierarchyNode nodeWithItems)
        {
            this.project = project;
            this.nodeWithItems = nodeWithItems;
        }

        private List<EnvDTE.ProjectItem> Items()
        {
            var items = new List<EnvDTE.ProjectItem>();
            for (var child = nodeWithItems.FirstChild; child != null; child = child.NextSibling)
                if (child.GetAutomationObject() is EnvDTE.ProjectItem item) items.Add(item);
            return items;
        }

        public int Count => Items().Count;

        public object Parent => nodeWithItems == project.Project ? (object)project : nodeWithItems.GetAutomationObject();

        public EnvDTE.DTE DTE => project.DTE;

        public string Kind => EnvDTE.Constants.vsProjectItemsKindMisc;

        public EnvDTE.Project ContainingProject => project;

        public IEnumerator GetEnumerator() => Items().GetEnumerator();

        /// <summary>The item by name, or by one-based index.</summary>
        public EnvDTE.ProjectItem Item(object index)
        {
            var items = Items();
            if (index is int i) return i >= 1 && i <= items.Count ? items[i - 1] : throw new ArgumentOutOfRangeException(nameof(index));
            return items.FirstOrDefault(p => string.Equals(p.Name, index as string, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("No item named " + index, nameof(index));
        }

        /// <summary>Adds the file (where it is) as a Content item of the project.</summary>
        public EnvDTE.ProjectItem AddFromFile(string fileName)
        {
            string folder = project.Project.ProjectFolder + Path.DirectorySeparatorChar;
            string include = fileName.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? fileName.Substring(folder.Length) : fileName;
            var node = project.Project.CreateFileNode(new ProjectElement(project.Project, include, BuildAction.Content.ToString()));
            nodeWithItems.AddChild(node);
            return (EnvDTE.ProjectItem)node.GetAutomationObject();
        }

        public EnvDTE.ProjectItem AddFromFileCopy(string filePath)
        {
            string target = Path.Combine(Path.GetDirectoryName(nodeWithItems.GetMkDocument()) ?? project.Project.ProjectFolder, Path.GetFileName(filePath));
            File.Copy(filePath, target);
            return AddFromFile(target);
        }

        /// <summary>
        /// Adding from a template and adding a folder throw in this stub; MPF adds the copied item
        /// or the new folder to the project.
        /// </summary>
        public EnvDTE.ProjectItem AddFromTemplate(string fileName, string name) => throw new NotSupportedException();

        public EnvDTE.ProjectItem AddFromDirectory(string directory) => throw new NotSupportedException();

        public EnvDTE.ProjectItem AddFolder(string name, string kind) => throw new NotSupportedException();
    }

    /// <summary>The browsable properties of a node's browse object.</summary>
    public class OAProperties : EnvDTE.Properties
    {
        public OAProperties(NodeProperties target)
        {
            Target = target;
        }

        public NodeProperties Target { get; }

        private List<EnvDTE.Property> All() =>
            Target.GetProperties().Cast<PropertyDescriptor>().Where(d => d.IsBrowsable).Select(d => (EnvDTE.Property)new OAProperty(this, d)).ToList();

        public int Count => All().Count;

        public object Parent => Target.Node.GetAutomationObject();

        public object Application => null;

        public EnvDTE.DTE DTE => (EnvDTE.DTE)Target.Node.ProjectMgr?.Site?.GetService(typeof(EnvDTE.DTE));

        public IEnumerator GetEnumerator() => All().GetEnumerator();

        /// <summary>The property by name, or by one-based index.</summary>
        public EnvDTE.Property Item(object index)
        {
            var all = All();
            if (index is int i) return i >= 1 && i <= all.Count ? all[i - 1] : throw new ArgumentOutOfRangeException(nameof(index));
            return all.FirstOrDefault(p => string.Equals(p.Name, index as string, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("No property named " + index, nameof(index));
        }
    }

    public class OAProperty : EnvDTE.Property
    {
        private readonly OAProperties parent;
        private readonly PropertyDescriptor descriptor;

        public OAProperty(OAProperties parent, PropertyDescriptor descriptor)
        {
            this.parent = parent;
            this.descriptor = descriptor;
        }

        public string Name => descriptor.Name;

        public object Value
        {
            get => descriptor.GetValue(parent.Target);
            set => descriptor.SetValue(parent.Target, value is string s && descriptor.PropertyType != typeof(string) ? descriptor.Converter.ConvertFromInvariantString(s) : value);
        }

        public void let_Value(object value) => Value = value;

        public short NumIndices => 0;

        public object get_IndexedValue(object index1, object index2, object index3, object index4) => throw new NotSupportedException();

        public void set_IndexedValue(object index1, object index2, object index3, object index4, object value) => throw new NotSupportedException();

        public object Application => null;

        public EnvDTE.Properties Parent => parent;

        public EnvDTE.Properties Collection => parent;

        public object Object { get => Value; set => Value = value; }

        public EnvDTE.DTE DTE => parent.DTE;
    }

    /// <summary>The build manager of a project without design-time outputs (no custom tools here).</summary>
    public class OABuildManager : VSLangProj.BuildManager, VSLangProj.BuildManagerEvents
    {
        private readonly ProjectNode project;

        public OABuildManager(ProjectNode project)
        {
            this.project = project;
        }

        public EnvDTE.DTE DTE => ContainingProject.DTE;

        public object Parent => ContainingProject;

        public EnvDTE.Project ContainingProject => (EnvDTE.Project)project.GetAutomationObject();

        public object DesignTimeOutputMonikers => new string[0];

        public string BuildDesignTimeOutput(string outputMoniker) => throw new ArgumentException("No design-time output " + outputMoniker, nameof(outputMoniker));

        public event VSLangProj._dispBuildManagerEvents_DesignTimeOutputDeletedEventHandler DesignTimeOutputDeleted;

        public event VSLangProj._dispBuildManagerEvents_DesignTimeOutputDirtyEventHandler DesignTimeOutputDirty;
    }

    public class OAVSProjectEvents : VSLangProj.VSProjectEvents
    {
        private readonly OAVSProject vsProject;

        public OAVSProjectEvents(OAVSProject vsProject)
        {
            this.vsProject = vsProject;
        }

        public VSLangProj.BuildManagerEvents BuildManagerEvents => vsProject.BuildManager as VSLangProj.BuildManagerEvents;

        public VSLangProj.ReferencesEvents ReferencesEvents => vsProject.References as VSLangProj.ReferencesEvents;

        public VSLangProj.ImportsEvents ImportsEvents => null;
    }
}
