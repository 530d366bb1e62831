// Stand-in for the node base of Microsoft's MPF for projects (Microsoft.VisualStudio.Project,
// not served as a package): a node of a project tree that keeps its children, its item id, its
// project element and a bag of hierarchy properties, and tells the project's hierarchy event
// sinks when children come and go or the node is redrawn.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudio.Project
{
    public class HierarchyNode : IDisposable
    {
        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        private NodeProperties nodeProperties;
        private string caption;

        public HierarchyNode()
        {
        }

        public HierarchyNode(ProjectNode root, ProjectElement element)
        {
            ItemNode = element;
            Attach(root);
        }

        /// <summary>The item id in the project's hierarchy (VSITEMID_NIL until the node is in a project).</summary>
        public uint ID { get; internal set; } = VSConstants.VSITEMID_NIL;

        public ProjectNode ProjectMgr { get; set; }

        public ProjectElement ItemNode { get; set; }

        public HierarchyNode Parent { get; set; }

        public HierarchyNode FirstChild { get; set; }

        public HierarchyNode LastChild { get; set; }

        public HierarchyNode NextSibling { get; set; }

        public HierarchyNode PreviousSibling { get; set; }

        /// <summary>The first child that is not hidden (VSHPROPID_IsHiddenItem).</summary>
        public HierarchyNode FirstVisibleChild => Visible(FirstChild);

        public HierarchyNode NextVisibleSibling => Visible(NextSibling);

        public bool IsDisposed { get; private set; }

        /// <summary>The text shown for the node: the one given by SetEditLabel, else the file name of its item.</summary>
        public virtual string Caption =>
            caption ?? (ItemNode == null ? string.Empty : Path.GetFileName(ItemNode.Include.TrimEnd('\\', '/')));

        /// <summary>The full path of the node's item, or empty for a node without one.</summary>
        public virtual string Url =>
            ItemNode == null || ProjectMgr == null ? string.Empty : Path.Combine(ProjectMgr.ProjectFolder, ItemNode.Include);

        /// <summary>The name of a node that stands for no file (such as the references container).</summary>
        public virtual string VirtualNodeName => string.Empty;

        public NodeProperties NodeProperties => nodeProperties ?? (nodeProperties = CreatePropertiesObject());

        public virtual string GetMkDocument() => Url;

        public virtual object GetAutomationObject() => null;

        protected virtual NodeProperties CreatePropertiesObject() => new NodeProperties(this);

        /// <summary>The hierarchy property: the node's own values for name, links and objects, else the value set.</summary>
        public virtual object GetProperty(int propId)
        {
            switch ((__VSHPROPID)propId)
            {
                case __VSHPROPID.VSHPROPID_Name:
                case __VSHPROPID.VSHPROPID_Caption:
                case __VSHPROPID.VSHPROPID_EditLabel:
                    return Caption;
                case __VSHPROPID.VSHPROPID_SaveName:
                    return GetMkDocument();
                case __VSHPROPID.VSHPROPID_Parent:
                    return (int)IdOf(Parent);
                case __VSHPROPID.VSHPROPID_FirstChild:
                    return (int)IdOf(FirstChild);
                case __VSHPROPID.VSHPROPID_NextSibling:
                    return (int)IdOf(NextSibling);
                case __VSHPROPID.VSHPROPID_FirstVisibleChild:
                    return (int)IdOf(FirstVisibleChild);
                case __VSHPROPID.VSHPROPID_NextVisibleSibling:
                    return (int)IdOf(NextVisibleSibling);
                case __VSHPROPID.VSHPROPID_ExtObject:
                    return GetAutomationObject();
                case __VSHPROPID.VSHPROPID_BrowseObject:
                    return NodeProperties;
            }
            return properties.TryGetValue(propId, out var value) ? value : null;
        }

        /// <summary>Sets a hierarchy property; a new caption or edit label renames the node.</summary>
        public virtual int SetProperty(int propId, object value)
        {
            if (propId == (int)__VSHPROPID.VSHPROPID_Caption || propId == (int)__VSHPROPID.VSHPROPID_EditLabel)
                return SetEditLabel((string)value);
            properties[propId] = value;
            return VSConstants.S_OK;
        }

        /// <summary>Renames the node; the new caption is redrawn.</summary>
        public virtual int SetEditLabel(string label)
        {
            caption = label;
            ReDraw(UIHierarchyElement.Caption);
            return VSConstants.S_OK;
        }

        /// <summary>Appends a child; a child made without a project joins this node's project.</summary>
        public virtual void AddChild(HierarchyNode node) => AddChildAfter(node, LastChild);

        /// <summary>Places the child after the sibling, or first when none is given.</summary>
        public void AddChildAfter(HierarchyNode node, HierarchyNode previous)
        {
            if (node.ProjectMgr == null || node.ID == VSConstants.VSITEMID_NIL)
                node.Attach(ProjectMgr);
            node.Parent = this;
            node.PreviousSibling = previous;
            node.NextSibling = previous == null ? FirstChild : previous.NextSibling;
            if (previous == null) FirstChild = node;
            else previous.NextSibling = node;
            if (node.NextSibling == null) LastChild = node;
            else node.NextSibling.PreviousSibling = node;
            ProjectMgr?.RaiseHierarchyEvent(s => s.OnItemAdded(ID, IdOf(previous), node.ID));
        }

        public virtual void RemoveChild(HierarchyNode node)
        {
            if (node.Parent != this) throw new InvalidOperationException(node.Caption + " is no child of " + Caption);
            RemoveLinks(node);
            node.Parent = null;
            ProjectMgr?.RaiseHierarchyEvent(s => s.OnItemDeleted(node.ID));
        }

        /// <summary>Removes the node and its children from the tree and the project file; with
        /// removeFromStorage their files go too.</summary>
        public virtual void Remove(bool removeFromStorage)
        {
            for (HierarchyNode child = FirstChild, next; child != null; child = next)
            {
                next = child.NextSibling;
                child.Remove(removeFromStorage);
            }
            Parent?.RemoveChild(this);
            ItemNode?.RemoveFromProjectFile();
            if (ProjectMgr != null && ProjectMgr != this && ID != VSConstants.VSITEMID_NIL)
                ProjectMgr.ItemIdMap.RemoveAt(ID);
            Dispose();
        }

        /// <summary>Tells the hierarchy's event sinks that the element of the node changed.</summary>
        public virtual void ReDraw(UIHierarchyElement element)
        {
            int propId = element == UIHierarchyElement.Caption ? (int)__VSHPROPID.VSHPROPID_Caption
                : element == UIHierarchyElement.SccState ? (int)__VSHPROPID.VSHPROPID_StateIconIndex
                : (int)__VSHPROPID.VSHPROPID_IconIndex;
            ProjectMgr?.RaiseHierarchyEvent(s => s.OnPropertyChanged(ID, propId, 0));
        }

        /// <summary>The node's default action (a double click in the hierarchy window).</summary>
        public virtual int DoDefaultAction() => (int)OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }

        internal static uint IdOf(HierarchyNode node) => node?.ID ?? VSConstants.VSITEMID_NIL;

        private void Attach(ProjectNode root)
        {
            ProjectMgr = root;
            if (root != null && root != this) ID = root.ItemIdMap.Add(this);
        }

        private void RemoveLinks(HierarchyNode node)
        {
            if (node.PreviousSibling == null) FirstChild = node.NextSibling;
            else node.PreviousSibling.NextSibling = node.NextSibling;
            if (node.NextSibling == null) LastChild = node.PreviousSibling;
            else node.NextSibling.PreviousSibling = node.PreviousSibling;
            node.NextSibling = node.PreviousSibling = null;
        }

        private static HierarchyNode Visible(HierarchyNode node)
        {
            while (node != null && node.GetProperty((int)__VSHPROPID.VSHPROPID_IsHiddenItem) is bool hidden && hidden)
                node = node.NextSibling;
            return node;
        }
    }
}
