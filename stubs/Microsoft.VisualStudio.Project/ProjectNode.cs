// Stand-in for the project node of Microsoft's MPF for projects (Microsoft.VisualStudio.Project):
// the root of a project tree and its hierarchy (IVsUIHierarchy) for the host. It reads an MSBuild
// project file as XML (no build engine): its properties, the properties of each
// '$(Configuration)|$(Platform)' condition and its items, which become file, folder and reference
// nodes. Item ids come from the project's ItemIdMap; hierarchy event sinks are told of changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    public abstract class ProjectNode : HierarchyNode, IVsUIHierarchy, IVsGetCfgProvider
    {
        private static readonly Regex ConditionKey = new Regex(@"==\s*'([^']*)'");
        private readonly Dictionary<uint, IVsHierarchyEvents> sinks = new Dictionary<uint, IVsHierarchyEvents>();
        private readonly Dictionary<string, string> projectProperties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private uint lastCookie;
        private IOleServiceProvider oleSite;
        private ConfigProvider configProvider;
        private OAProject automationObject;

        protected ProjectNode()
        {
            ID = VSConstants.VSITEMID_ROOT;
            ProjectMgr = this;
            Tracker = new TrackDocumentsHelper(this);
        }

        /// <summary>The type guid of the project (its factory's guid).</summary>
        public abstract Guid ProjectGuid { get; }

        public abstract string ProjectType { get; }

        public IServiceProvider Site { get; private set; }

        public TrackDocumentsHelper Tracker { get; }

        public EventSinkCollection ItemIdMap { get; } = new EventSinkCollection();

        /// <summary>The items of the project file, in file order.</summary>
        public List<ProjectElement> Items { get; } = new List<ProjectElement>();

        /// <summary>The properties of each configuration, by condition key such as "Debug|x86".</summary>
        internal Dictionary<string, Dictionary<string, string>> ConfigurationGroups { get; } =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public string FileName { get; private set; }

        public string ProjectFolder => FileName == null ? string.Empty : Path.GetDirectoryName(FileName);

        public bool IsDirty { get; set; }

        public virtual bool CanFileNodesHaveChilds => false;

        public ConfigProvider ConfigProvider => configProvider ?? (configProvider = CreateConfigProvider());

        public override string Caption => base.Caption.Length > 0 ? base.Caption : Path.GetFileNameWithoutExtension(FileName ?? string.Empty);

        public override string Url => FileName ?? string.Empty;

        protected override NodeProperties CreatePropertiesObject() => new ProjectNodeProperties(this);

        protected virtual ConfigProvider CreateConfigProvider() => new ConfigProvider(this);

        public override object GetAutomationObject() => automationObject ?? (automationObject = new OAProject(this));

        public virtual FileNode CreateFileNode(ProjectElement item) => new FileNode(this, item);

        /// <summary>Reads the project file (copied to location\name first when the flags ask to clone a
        /// template) and builds the tree of its items.</summary>
        public virtual void Load(string fileName, string location, string name, uint flags, ref Guid iidProject, out int canceled)
        {
            canceled = 0;
            if ((flags & (uint)__VSCREATEPROJFLAGS.CPF_CLONEFILE) != 0)
            {
                string ext = Path.GetExtension(fileName);
                string target = Path.Combine(location, name.EndsWith(ext, StringComparison.OrdinalIgnoreCase) ? name : name + ext);
                File.Copy(fileName, target, true);
                fileName = target;
            }
            FileName = Path.GetFullPath(fileName);
            var root = XElement.Load(FileName);
            foreach (var group in root.Elements().Where(e => e.Name.LocalName == "PropertyGroup"))
            {
                var condition = (string)group.Attribute("Condition");
                // A condition is keyed by its first quoted value after == and is never evaluated,
                // unlike MPF, where the build engine evaluates each condition.
                var target = condition == null ? projectProperties : Group(ConditionKey.Match(condition).Groups[1].Value);
                foreach (var p in group.Elements()) target[p.Name.LocalName] = p.Value;
            }
            foreach (var item in root.Elements().Where(e => e.Name.LocalName == "ItemGroup").SelectMany(g => g.Elements()))
            {
                var element = new ProjectElement(this, (string)item.Attribute("Include"), item.Name.LocalName);
                foreach (var m in item.Elements()) element.SetMetadata(m.Name.LocalName, m.Value);
            }
            foreach (var element in Items.ToList())
                AddItemNode(element);
            IsDirty = false;
        }

        public string GetProjectProperty(string name) => projectProperties.TryGetValue(name, out var value) ? value : null;

        public void SetProjectProperty(string name, string value)
        {
            projectProperties[name] = value;
            IsDirty = true;
        }

        /// <summary>The references container among the children, if there is one.</summary>
        public virtual IReferenceContainer GetReferenceContainer()
        {
            for (var child = FirstChild; child != null; child = child.NextSibling)
                if (child is IReferenceContainer container) return container;
            return null;
        }

        public HierarchyNode NodeFromItemId(uint itemId) =>
            itemId == VSConstants.VSITEMID_ROOT ? this : ItemIdMap[itemId] as HierarchyNode;

        public override object GetProperty(int propId)
        {
            switch ((__VSHPROPID)propId)
            {
                case __VSHPROPID.VSHPROPID_ProjectDir:
                    return ProjectFolder;
                case __VSHPROPID.VSHPROPID_TypeName:
                    return ProjectType;
                case __VSHPROPID.VSHPROPID_ConfigurationProvider:
                    return ConfigProvider;
            }
            return base.GetProperty(propId);
        }

        /// <summary>Replaces each $(Name) by the project property of that name.</summary>
        internal string Expand(string value) =>
            Regex.Replace(value, @"\$\((\w+)\)", m => GetProjectProperty(m.Groups[1].Value) ?? string.Empty);

        internal Dictionary<string, string> Group(string key)
        {
            if (!ConfigurationGroups.TryGetValue(key, out var group))
                ConfigurationGroups[key] = group = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            return group;
        }

        internal void RaiseHierarchyEvent(Action<IVsHierarchyEvents> raise)
        {
            foreach (var sink in sinks.Values.ToList()) raise(sink);
        }

        protected void AddItemNode(ProjectElement element)
        {
            string include = element.Include.Replace('/', '\\');
            switch (element.ItemName)
            {
                case "Folder":
                    Folder(include.TrimEnd('\\'), element);
                    break;
                case "Reference":
                    var container = GetReferenceContainer() as ReferenceContainerNode;
                    if (container == null) AddChild(container = new ReferenceContainerNode(this));
                    container.AddChild(new ReferenceNode(this, element));
                    break;
                default:
                    int slash = include.LastIndexOf('\\');
                    (slash < 0 ? this : Folder(include.Substring(0, slash), null)).AddChild(CreateFileNode(element));
                    break;
            }
        }

        /// <summary>The folder node of the relative path, made with its parents where missing.</summary>
        private HierarchyNode Folder(string path, ProjectElement element)
        {
            HierarchyNode parent = this;
            string sofar = null;
            foreach (var part in path.Split('\\'))
            {
                sofar = sofar == null ? part : sofar + "\\" + part;
                var next = parent.FirstChild;
                while (next != null && !(next is FolderNode && string.Equals(next.Caption, part, StringComparison.OrdinalIgnoreCase)))
                    next = next.NextSibling;
                if (next == null) parent.AddChild(next = new FolderNode(this, sofar + "\\", sofar == path ? element : null));
                parent = next;
            }
            if (element != null) parent.ItemNode = element;
            return parent;
        }

        #region IVsUIHierarchy

        /// <summary>Keeps the host's service provider; a managed one is used as it is.</summary>
        public virtual int SetSite(IOleServiceProvider site)
        {
            oleSite = site;
            Site = site as IServiceProvider ?? new ServiceProvider(site);
            return VSConstants.S_OK;
        }

        public int GetSite(out IOleServiceProvider site)
        {
            site = oleSite;
            return VSConstants.S_OK;
        }

        public virtual int QueryClose(out int canClose)
        {
            canClose = 1;
            return VSConstants.S_OK;
        }

        public virtual int Close()
        {
            foreach (HierarchyNode node in ItemIdMap.Cast<object>().ToList()) node.Dispose();
            Dispose();
            return VSConstants.S_OK;
        }

        public int GetGuidProperty(uint itemid, int propid, out Guid guid)
        {
            var value = NodeFromItemId(itemid)?.GetProperty(propid);
            if (value == null && itemid == VSConstants.VSITEMID_ROOT && propid == (int)__VSHPROPID.VSHPROPID_TypeGuid)
                value = ProjectGuid;
            guid = value is Guid g ? g : Guid.Empty;
            return value is Guid ? VSConstants.S_OK : VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        public int SetGuidProperty(uint itemid, int propid, ref Guid guid) => SetProperty(itemid, propid, guid);

        public int GetProperty(uint itemid, int propid, out object value)
        {
            var node = NodeFromItemId(itemid);
            value = node?.GetProperty(propid);
            return node == null ? VSConstants.E_INVALIDARG : value == null ? VSConstants.DISP_E_MEMBERNOTFOUND : VSConstants.S_OK;
        }

        public int SetProperty(uint itemid, int propid, object value) =>
            NodeFromItemId(itemid)?.SetProperty(propid, value) ?? VSConstants.E_INVALIDARG;

        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr hierarchyNested, out uint itemidNested)
        {
            hierarchyNested = IntPtr.Zero;
            itemidNested = VSConstants.VSITEMID_NIL;
            return VSConstants.E_FAIL;
        }

        public int GetCanonicalName(uint itemid, out string name)
        {
            name = NodeFromItemId(itemid)?.GetMkDocument();
            return name == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        public int ParseCanonicalName(string name, out uint itemid)
        {
            var node = ItemIdMap.Cast<HierarchyNode>().Prepend(this)
                .FirstOrDefault(n => string.Equals(n.GetMkDocument(), name, StringComparison.OrdinalIgnoreCase));
            itemid = HierarchyNode.IdOf(node);
            return node == null ? VSConstants.E_FAIL : VSConstants.S_OK;
        }

        public int AdviseHierarchyEvents(IVsHierarchyEvents eventSink, out uint cookie)
        {
            sinks[cookie = ++lastCookie] = eventSink;
            return VSConstants.S_OK;
        }

        public int UnadviseHierarchyEvents(uint cookie) => sinks.Remove(cookie) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;

        public int Unused0() => VSConstants.E_NOTIMPL;

        public int Unused1() => VSConstants.E_NOTIMPL;

        public int Unused2() => VSConstants.E_NOTIMPL;

        public int Unused3() => VSConstants.E_NOTIMPL;

        public int Unused4() => VSConstants.E_NOTIMPL;

        /// <summary>
        /// Every command reports not supported in this stub; MPF's project node answers its
        /// standard project commands.
        /// </summary>
        public virtual int QueryStatusCommand(uint itemid, ref Guid cmdGroup, uint cCmds, OLE.Interop.OLECMD[] cmds, IntPtr cmdText) =>
            (int)OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

        /// <summary>A double click or the enter key in the hierarchy window runs the node's default action.</summary>
        public virtual int ExecCommand(uint itemid, ref Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr vaIn, IntPtr vaOut)
        {
            if (cmdGroup == VsMenus.guidVsUIHierarchyWindowCmds
                && (cmdId == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_DoubleClick
                    || cmdId == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_EnterKey))
                return NodeFromItemId(itemid)?.DoDefaultAction() ?? VSConstants.E_INVALIDARG;
            return (int)OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        public int GetCfgProvider(out IVsCfgProvider provider)
        {
            provider = ConfigProvider;
            return VSConstants.S_OK;
        }

        #endregion
    }
}
