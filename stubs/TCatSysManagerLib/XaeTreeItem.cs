// Stand-in for an item of the XAE configuration tree (the objects behind ITcSmTreeItem in the
// engineering host). The item keeps its name, types, state, children and its own XML data in
// memory: ProduceXml writes them as a TreeItem element, ConsumeXml merges a TreeItem element into
// them. A deleted item keeps its name and answers every other call with the "item not found"
// error 0x98510001.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace TCatSysManagerLib
{
    public class XaeTreeItem : ITcSmTreeItem9
    {
        internal const int ItemNotFound = unchecked((int)0x98510001);
        internal const int InvalidArgument = unchecked((int)0x80070057);

        private static readonly HashSet<string> HeaderNames = new HashSet<string>
            { "ItemName", "PathName", "ItemType", "ItemId", "ItemSubType", "ItemSubTypeName", "ChildCount", "Disabled", "Comment", "TreeItem" };

        private readonly TcSysManagerClass owner;
        private readonly List<XaeTreeItem> children = new List<XaeTreeItem>();
        private readonly XElement data = new XElement("TreeItem");
        private XaeTreeItem parent;
        private string name;
        private string comment = string.Empty;
        private int subType;
        private bool disabled;
        private bool deleted;

        internal XaeTreeItem(TcSysManagerClass owner, XaeTreeItem parent, string name, int itemType, int subType, uint? id = null)
        {
            this.owner = owner;
            this.parent = parent;
            this.name = name;
            ItemType = itemType;
            this.subType = subType;
            TreeItemId = owner.TakeItemId(id);
        }

        /// <summary>The item type of the children that CreateChild makes under this item
        /// (set up with the configuration; 0 when not set).</summary>
        public int ChildItemType { get; set; }

        public string Name
        {
            get { return name; }
            set
            {
                Check();
                if (parent != null && parent.children.Any(c => c != this && Same(c.name, value)))
                    throw Error(InvalidArgument, "An item named '" + value + "' already exists");
                name = value;
            }
        }

        public string PathName
        {
            get { Check(); return parent == null ? name : parent.PathName + "^" + name; }
        }

        public string Comment
        {
            get { Check(); return comment; }
            set { Check(); comment = value ?? string.Empty; }
        }

        public DISABLED_STATE Disabled
        {
            get
            {
                Check();
                if (disabled) return DISABLED_STATE.SMDS_DISABLED;
                for (var p = parent; p != null; p = p.parent)
                    if (p.disabled) return DISABLED_STATE.SMDS_PARENT_DISABLED;
                return DISABLED_STATE.SMDS_NOT_DISABLED;
            }
            set
            {
                Check();
                if (value != DISABLED_STATE.SMDS_DISABLED && value != DISABLED_STATE.SMDS_NOT_DISABLED)
                    throw Error(InvalidArgument, "An item can only be disabled or enabled");
                disabled = value == DISABLED_STATE.SMDS_DISABLED;
            }
        }

        public int ItemType { get; }

        public int ItemSubType
        {
            get { Check(); return subType; }
            set { Check(); subType = value; }
        }

        public string ItemSubTypeName { get; set; } = string.Empty;

        public uint TreeItemId { get; }

        public int ChildCount
        {
            get { Check(); return children.Count; }
        }

        public ITcSmTreeItem Parent
        {
            get { Check(); return parent; }
        }

        /// <summary>The system manager that holds the tree.</summary>
        public object Project => owner;

        internal IEnumerable<XaeTreeItem> Children => children;

        /// <summary>The child at the one-based index n (1...ChildCount).</summary>
        public ITcSmTreeItem get_Child(int n)
        {
            Check();
            if (n < 1 || n > children.Count) throw Error(InvalidArgument, "No child at index " + n);
            return children[n - 1];
        }

        public IEnumerator GetEnumerator()
        {
            Check();
            return children.ToList().GetEnumerator();
        }

        public ITcSmTreeItem LookupChild(string bstrName)
        {
            Check();
            XaeTreeItem item = this;
            foreach (var part in bstrName.Split('^'))
            {
                item = item.children.FirstOrDefault(c => Same(c.name, part));
                if (item == null) throw Error(ItemNotFound, "Item '" + bstrName + "' not found under " + PathName);
            }
            return item;
        }

        /// <summary>Adds a child of ChildItemType with the sub type, before the named sibling
        /// (at the end when none is named).</summary>
        public ITcSmTreeItem CreateChild(string bstrName, int nSubType = 0, string bstrBefore = "", object vInfo = null)
        {
            Check();
            var child = new XaeTreeItem(owner, this, bstrName, ChildItemType, nSubType);
            Insert(child, bstrBefore);
            return child;
        }

        public void DeleteChild(string bstrName)
        {
            var child = (XaeTreeItem)LookupChild(bstrName);
            child.parent.children.Remove(child);
            child.MarkDeleted();
        }

        /// <summary>Writes the child with its sub-tree as a TreeItem element to the file.</summary>
        public void ExportChild(string bstrName, string bstrFile)
        {
            var child = (XaeTreeItem)LookupChild(bstrName);
            // The file holds only this stub's TreeItem XML, unlike the engineering host's .xti
            // export.
            child.ToXml(true, false).Save(bstrFile);
        }

        /// <summary>Adds the sub-tree written by ExportChild, named bstrName when one is given.</summary>
        public ITcSmTreeItem ImportChild(string bstrFile, string bstrBefore = "", bool bReconnect = true, string bstrName = "")
        {
            Check();
            var child = FromXml(owner, this, Parse(File.ReadAllText(bstrFile)), false);
            if (!string.IsNullOrEmpty(bstrName)) child.name = bstrName;
            Insert(child, bstrBefore);
            return child;
        }

        public string ProduceXml(bool bRecursive = false)
        {
            Check();
            return ToXml(bRecursive, false).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>ItemName renames, Comment and Disabled set those; the other elements are
        /// merged into the item's data: an element replaces the text of the one of the same name,
        /// and repeated elements replace the list of that name.</summary>
        public void ConsumeXml(string bstrXml)
        {
            Check();
            var xml = Parse(bstrXml);
            if (xml.Element("ItemName") != null) Name = xml.Element("ItemName").Value;
            if (xml.Element("Comment") != null) Comment = xml.Element("Comment").Value;
            if (xml.Element("Disabled") != null) disabled = XmlConvert.ToBoolean(xml.Element("Disabled").Value);
            var incoming = new XElement("TreeItem", xml.Elements().Where(e => !HeaderNames.Contains(e.Name.LocalName)));
            Merge(data, incoming);
        }

        internal XElement ToXml(bool recursive, bool configuration)
        {
            var e = new XElement("TreeItem",
                new XElement("ItemName", name),
                new XElement("PathName", PathName),
                new XElement("ItemType", ItemType),
                new XElement("ItemId", TreeItemId),
                new XElement("ItemSubType", subType),
                new XElement("ItemSubTypeName", ItemSubTypeName),
                new XElement("ChildCount", children.Count),
                new XElement("Disabled", XmlConvert.ToString(disabled)),
                new XElement("Comment", comment),
                data.Elements().Select(d => new XElement(d)));
            if (configuration) e.SetAttributeValue("ChildItemType", ChildItemType);
            if (recursive) e.Add(children.Select(c => c.ToXml(true, configuration)));
            return e;
        }

        /// <summary>Builds the item and its sub-tree; keepIds takes the item ids from the XML.</summary>
        internal static XaeTreeItem FromXml(TcSysManagerClass owner, XaeTreeItem parent, XElement e, bool keepIds)
        {
            string name = (string)e.Element("ItemName") ?? throw Error(InvalidArgument, "A TreeItem needs an ItemName");
            var item = new XaeTreeItem(owner, parent, name, (int?)e.Element("ItemType") ?? 0, (int?)e.Element("ItemSubType") ?? 0,
                keepIds ? (uint?)e.Element("ItemId") : null)
            {
                ItemSubTypeName = (string)e.Element("ItemSubTypeName") ?? string.Empty,
                ChildItemType = (int?)e.Attribute("ChildItemType") ?? 0,
                comment = (string)e.Element("Comment") ?? string.Empty,
                disabled = (bool?)e.Element("Disabled") ?? false,
            };
            item.data.Add(e.Elements().Where(d => !HeaderNames.Contains(d.Name.LocalName)).Select(d => new XElement(d)));
            foreach (var c in e.Elements("TreeItem"))
                item.children.Add(FromXml(owner, item, c, keepIds));
            return item;
        }

        internal XaeTreeItem Find(Func<XaeTreeItem, bool> match)
        {
            if (match(this)) return this;
            return children.Select(c => c.Find(match)).FirstOrDefault(f => f != null);
        }

        internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        internal static COMException Error(int hresult, string message) => new COMException(message, hresult);

        private void Insert(XaeTreeItem child, string before)
        {
            if (children.Any(c => Same(c.name, child.name)))
                throw Error(InvalidArgument, "An item named '" + child.name + "' already exists under " + PathName);
            int index = string.IsNullOrEmpty(before) ? -1 : children.FindIndex(c => Same(c.name, before));
            if (index < 0) children.Add(child);
            else children.Insert(index, child);
        }

        private void MarkDeleted()
        {
            deleted = true;
            foreach (var c in children) c.MarkDeleted();
        }

        private void Check()
        {
            if (deleted) throw Error(ItemNotFound, "The item '" + name + "' was deleted");
        }

        private static XElement Parse(string xml)
        {
            XElement e;
            try
            {
                e = XElement.Parse(xml);
            }
            catch (XmlException ex)
            {
                throw Error(InvalidArgument, ex.Message);
            }
            if (e.Name.LocalName != "TreeItem") throw Error(InvalidArgument, "The XML is no TreeItem element");
            return e;
        }

        private static void Merge(XElement target, XElement source)
        {
            foreach (var a in source.Attributes()) target.SetAttributeValue(a.Name, a.Value);
            if (!source.HasElements)
            {
                if (!source.HasAttributes || source.Value.Length > 0 || !target.HasElements) target.Value = source.Value;
                return;
            }
            foreach (var group in source.Elements().GroupBy(x => x.Name))
            {
                var existing = target.Elements(group.Key).ToList();
                if (group.Count() == 1 && existing.Count <= 1)
                {
                    if (existing.Count == 0) target.Add(new XElement(group.First()));
                    else Merge(existing[0], group.First());
                }
                else
                {
                    existing.ForEach(x => x.Remove());
                    target.Add(group.Select(x => new XElement(x)));
                }
            }
        }
    }
}
