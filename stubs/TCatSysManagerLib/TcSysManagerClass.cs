// Stand-in for the XAE system manager (TCatSysManagerLib.TcSysManagerClass, the object behind
// ITcSysManager in the engineering host). It holds a configuration as an in-memory tree of
// XaeTreeItem, saves it to and opens it from an XML file (the root items' TreeItem elements with
// their sub-trees), keeps variable links, the target NetId, the project variants and the remote
// manager's version. A new configuration has one root item for each shortcut the callers look up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TCatSysManagerLib
{
    public class TcSysManagerClass : ITcSysManager14, ITcRemoteManager, ITcSysManagerFileFolder
    {
        private static readonly string[] RootShortcuts = { "TIRC", "TIRS", "TIRT", "TIPC", "TINC", "TICC", "TIAC", "TIIC", "TIID", "TILC" };

        private readonly List<XaeTreeItem> roots = new List<XaeTreeItem>();
        private readonly List<XElement> links = new List<XElement>();
        private readonly Dictionary<uint, string> specialPaths = new Dictionary<uint, string>();
        private uint lastItemId;
        private string targetNetId = "127.0.0.1.1.1";
        private bool started;

        public TcSysManagerClass()
        {
            NewConfiguration();
        }

        /// <summary>The configuration XML at the last ActivateConfiguration (null before).</summary>
        public string ActiveConfiguration { get; private set; }

        public string ProjectVariantConfig { get; set; }

        public string CurrentProjectVariant { get; set; }

        public string Version { get; set; }

        public void NewConfiguration()
        {
            Clear();
            roots.AddRange(RootShortcuts.Select(s => new XaeTreeItem(this, null, s, 0, 0)));
        }

        public void OpenConfiguration(string bstrFile)
        {
            var doc = XElement.Load(bstrFile);
            if (doc.Name != "TcSmConfiguration")
                throw XaeTreeItem.Error(XaeTreeItem.InvalidArgument, bstrFile + " holds no configuration");
            Clear();
            targetNetId = (string)doc.Attribute("TargetNetId") ?? targetNetId;
            ProjectVariantConfig = (string)doc.Element("ProjectVariantConfig");
            CurrentProjectVariant = (string)doc.Attribute("CurrentProjectVariant");
            Version = (string)doc.Attribute("Version");
            roots.AddRange(doc.Elements("TreeItem").Select(e => XaeTreeItem.FromXml(this, null, e, true)));
            links.AddRange(doc.Elements("Link").Select(l => new XElement(l)));
        }

        public void SaveConfiguration(string bstrFile) => ToXml().Save(bstrFile);

        public void ActivateConfiguration()
        {
            ActiveConfiguration = ToXml().ToString();
        }

        public void StartRestartTwinCAT()
        {
            started = true;
        }

        public bool IsTwinCATStarted() => started;

        public string GetTargetNetId() => targetNetId;

        public void SetTargetNetId(string netId)
        {
            targetNetId = netId;
        }

        public ITcSmTreeItem LookupTreeItem(string bstrItem)
        {
            var parts = bstrItem.Split(new[] { '^' }, 2);
            var root = roots.FirstOrDefault(r => XaeTreeItem.Same(r.Name, parts[0]))
                ?? throw XaeTreeItem.Error(XaeTreeItem.ItemNotFound, "Item '" + bstrItem + "' not found");
            return parts.Length == 1 ? root : root.LookupChild(parts[1]);
        }

        public ITcSmTreeItem LookupTreeItemById(int itemType, int itemId) =>
            roots.Select(r => r.Find(i => i.TreeItemId == (uint)itemId)).FirstOrDefault(i => i != null)
            ?? throw XaeTreeItem.Error(XaeTreeItem.ItemNotFound, "No item with id " + itemId);

        /// <summary>Links two variables (both must exist); a link between the same two replaces the old one.</summary>
        public void LinkVariables(string bstrV1, string bstrV2, int offs1 = 0, int offs2 = 0, int size = 0)
        {
            LookupTreeItem(bstrV1);
            LookupTreeItem(bstrV2);
            UnlinkVariables(bstrV1, bstrV2);
            links.Add(new XElement("Link", new XAttribute("VarA", bstrV1), new XAttribute("VarB", bstrV2),
                new XAttribute("OffsA", offs1), new XAttribute("OffsB", offs2), new XAttribute("Size", size)));
        }

        public void ITcSysManager3_LinkVariables(string bstrV1, string bstrV2, int offs1, int offs2, int size) =>
            LinkVariables(bstrV1, bstrV2, offs1, offs2, size);

        /// <summary>Removes the links between the two variables, or all links of the first when no second is given.</summary>
        public void UnlinkVariables(string bstrV1, string bstrV2 = "")
        {
            links.RemoveAll(l => Linked(l, bstrV1, bstrV2) || Linked(l, bstrV2, bstrV1));
        }

        private static bool Linked(XElement link, string a, string b) =>
            XaeTreeItem.Same((string)link.Attribute("VarA"), a) && (string.IsNullOrEmpty(b) || XaeTreeItem.Same((string)link.Attribute("VarB"), b));

        public string ProduceMappingInfo() => new XElement("VarLinks", links.Select(l => new XElement(l))).ToString();

        public void ClearMappingInfo() => links.Clear();

        public string GetSpecialFolderOrFilePath(uint idFileFolder, object vInfo = null) =>
            specialPaths.TryGetValue(idFileFolder, out var path) ? path : null;

        /// <summary>Sets the path that GetSpecialFolderOrFilePath answers for the id.</summary>
        public void SetSpecialFolderOrFilePath(uint idFileFolder, string path)
        {
            specialPaths[idFileFolder] = path;
        }

        internal uint TakeItemId(uint? id)
        {
            if (id == null) return ++lastItemId;
            lastItemId = Math.Max(lastItemId, id.Value);
            return id.Value;
        }

        private void Clear()
        {
            roots.Clear();
            links.Clear();
            lastItemId = 0;
            ProjectVariantConfig = CurrentProjectVariant = null;
        }

        private XElement ToXml()
        {
            var e = new XElement("TcSmConfiguration", new XAttribute("TargetNetId", targetNetId));
            if (CurrentProjectVariant != null) e.SetAttributeValue("CurrentProjectVariant", CurrentProjectVariant);
            if (Version != null) e.SetAttributeValue("Version", Version);
            if (ProjectVariantConfig != null) e.Add(new XElement("ProjectVariantConfig", ProjectVariantConfig));
            e.Add(roots.Select(r => r.ToXml(true, true)));
            e.Add(links.Select(l => new XElement(l)));
            return e;
        }
    }
}
