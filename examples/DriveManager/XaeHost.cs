using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using Microsoft.VisualStudio.Project;
using Privalix.TwinCAT.XAE.Vsx;
using TCatSysManagerLib;
using TwinCAT.XAE.Automation;

namespace Examples.DriveManager
{
    /// <summary>
    /// XAE's part for the tree-item adapter of 015: a project whose nodes are tree items (XAE's own
    /// project nodes are not in the sources). It is read from a tree file: one item path a line,
    /// "TIID^Device 1^Box 1;5", the number after ';' being the item type; the first line names the root.
    /// </summary>
    public class XaeProject : ProjectNode, ITcHierarchyNode
    {
        private XaeProject(string name, TREEITEMTYPES type)
        {
            SetEditLabel(name);
            TcItemType = type;
            SysManTreeItem = new XaeItemAdapter(this, type);
        }

        public override Guid ProjectGuid => new Guid("6A0B0C9C-7C1F-4C55-9C43-3B1D0E4E7A01");

        public override string ProjectType => "XAE";

        public ITcSmTreeItem6 SysManTreeItem { get; }

        public TREEITEMTYPES TcItemType { get; }

        public ITcSmTreeItem6 OnCreateChild(string childName, TREEITEMTYPES itemType, HierarchyNode previousSibling, object vInfo) =>
            XaeNode.Create(this, childName, itemType, previousSibling);

        public static XaeProject Open(string treeFile)
        {
            XaeProject project = null;
            foreach (var line in File.ReadAllLines(treeFile).Where(l => l.Trim().Length > 0))
            {
                var parts = line.Split(';');
                var names = parts[0].Split('^');
                var type = (TREEITEMTYPES)(parts.Length > 1 ? int.Parse(parts[1]) : 0);
                if (project == null) project = new XaeProject(names[0], type);
                HierarchyNode node = project;
                for (int i = 1; i < names.Length; i++)
                    node = PathResolver.FindChild(node, names[i]) ?? XaeNode.Add(node, names[i], i == names.Length - 1 ? type : 0, node.LastChild);
            }
            return project;
        }

        /// <summary>Prints an error of the automation calls with its HRESULT, and its inner errors.</summary>
        public static int Report(Exception ex)
        {
            for (string indent = "error "; ex != null; ex = ex.InnerException, indent = "  inner ")
                Console.WriteLine("{0}0x{1:X8} {2}: {3}", indent, ex.HResult, ex.GetType().Name, ex.Message.Trim());
            return 2;
        }
    }

    public class XaeNode : HierarchyNode, ITcHierarchyNode
    {
        /// <summary>The node's item has the path of names below the root, which is its document name.</summary>
        private XaeNode(ProjectNode project, string name, TREEITEMTYPES type, string include)
            : base(project, new ProjectElement(project, include, "TreeItem"))
        {
            SetEditLabel(name);
            TcItemType = type;
            SysManTreeItem = new XaeItemAdapter(this, type);
        }

        public ITcSmTreeItem6 SysManTreeItem { get; }

        public TREEITEMTYPES TcItemType { get; }

        /// <summary>The item's comment, which its XML carries as a VSProperty.</summary>
        public string Comment { get; set; } = string.Empty;

        protected override NodeProperties CreatePropertiesObject() => new XaeNodeProperties(this);

        public ITcSmTreeItem6 OnCreateChild(string childName, TREEITEMTYPES itemType, HierarchyNode previousSibling, object vInfo) =>
            Create(this, childName, itemType, previousSibling);

        /// <summary>XAE's rules: a child needs a name without '^' that no sibling has, and a known type.</summary>
        internal static ITcSmTreeItem6 Create(HierarchyNode parent, string name, TREEITEMTYPES type, HierarchyNode previousSibling)
        {
            var parentItem = ((ITcHierarchyNode)parent).SysManTreeItem;
            if (string.IsNullOrWhiteSpace(name) || name.Contains('^') || PathResolver.FindChild(parent, name) != null)
                throw new InvalidItemNameException(name, parentItem);
            if (type == TREEITEMTYPES.TREEITEMTYPE_UNKNOWN)
                throw new UnsupportedChildTypeException(type, parentItem);
            return ((ITcHierarchyNode)Add(parent, name, type, previousSibling ?? parent.LastChild)).SysManTreeItem;
        }

        internal static HierarchyNode Add(HierarchyNode parent, string name, TREEITEMTYPES type, HierarchyNode previous)
        {
            var node = new XaeNode(parent.ProjectMgr, name, type, parent.ItemNode == null ? name : parent.ItemNode.Include + "\\" + name);
            parent.AddChildAfter(node, previous);
            return node;
        }
    }

    public class XaeNodeProperties : NodeProperties
    {
        public XaeNodeProperties(XaeNode node)
            : base(node)
        {
        }

        [Category("General")]
        public string Comment
        {
            get => ((XaeNode)Node).Comment;
            set => ((XaeNode)Node).Comment = value;
        }

        [Category("General")]
        public TREEITEMTYPES ItemType => ((XaeNode)Node).TcItemType;
    }

    /// <summary>XAE's adapter of its nodes: their browsable properties are the VSProperties of their XML.</summary>
    public class XaeItemAdapter : TcTreeItemAdapter
    {
        public XaeItemAdapter(HierarchyNode node, TREEITEMTYPES type)
            : base(node, type, 0, null)
        {
        }

        private List<PropertyDescriptor> Properties =>
            hierarchyNode.NodeProperties.GetProperties().Cast<PropertyDescriptor>().Where(d => d.IsBrowsable).ToList();

        public override void OnProduceVsProperties(XmlTextWriter writer)
        {
            foreach (PropertyDescriptor d in Properties)
                ProduceVSProperty(writer, d.Category, d.Name, d.Converter.ConvertToInvariantString(d.GetValue(hierarchyNode.NodeProperties)), d.IsReadOnly);
        }

        protected override bool OnConsumeVsProperties(XPathDocument doc, XPathNavigator cursor, IList<Exception> errors)
        {
            bool changed = false;
            foreach (var p in ConsumeVSProperties(cursor))
            {
                var d = Properties.FirstOrDefault(x => x.Name == p.name);
                try
                {
                    if (d == null || d.IsReadOnly) throw new ArgumentException("The property '" + p.name + "' cannot be set on " + PathName);
                    d.SetValue(hierarchyNode.NodeProperties, d.Converter.ConvertFromInvariantString(p.value));
                    changed = true;
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }
            return changed;
        }
    }
}
