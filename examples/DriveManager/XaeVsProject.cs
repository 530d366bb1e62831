using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TCatSysManagerLib;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays TwinCAT XAE's project (.tsproj) in Visual Studio: to scripts a project whose object is its system
    /// manager (the XAE stand-in), in Solution Explorer a hierarchy whose items are the tree items by their tree
    /// item ids, each with a project item over the tree item. The commands run on its items are kept.
    /// </summary>
    public class XaeVsProject : EnvDTE.Project, IVsUIHierarchy
    {
        private readonly TcSysManagerClass sysManager;
        private IOleServiceProvider site;

        public XaeVsProject(string fullName, TcSysManagerClass sysManager, EnvDTE.DTE dte)
        {
            FullName = fullName;
            this.sysManager = sysManager;
            DTE = dte;
            Name = Path.GetFileNameWithoutExtension(fullName);
        }

        /// <summary>The commands run on items (item id, command group, command id), in order.</summary>
        public List<Tuple<uint, Guid, uint>> Commands { get; } = new List<Tuple<uint, Guid, uint>>();

        public string Name { get; set; }
        public string FullName { get; }
        public string FileName => FullName;
        public string UniqueName => FullName;
        public object Object => sysManager;
        public EnvDTE.DTE DTE { get; }
        public EnvDTE.Projects Collection => DTE.Solution.Projects;
        public string Kind => "{B1E792BE-AA5F-4E3C-8C82-674BF9C0715B}";
        public bool IsDirty { get; set; }
        public bool Saved { get; set; } = true;

        /// <summary>The tree item of an item id (none for the project's root).</summary>
        public ITcSmTreeItem ItemOf(uint itemid) => itemid == VSConstants.VSITEMID_ROOT ? null : sysManager.LookupTreeItemById(0, (int)itemid);

        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            var item = ItemOf(itemid);
            pvar = null;
            // The root is valid with no tree item. Any other id must resolve to one, or the call
            // fails with E_INVALIDARG.
            if (itemid != VSConstants.VSITEMID_ROOT && item == null) return VSConstants.E_INVALIDARG;
            // The root answers with the project itself. Other items get a new XaeVsItem on every
            // call, so two calls never return the same object.
            if (propid == (int)__VSHPROPID.VSHPROPID_ExtObject) pvar = item == null ? this : (object)new XaeVsItem(this, item);
            else if (propid == (int)__VSHPROPID.VSHPROPID_Name || propid == (int)__VSHPROPID.VSHPROPID_Caption) pvar = item == null ? Name : item.Name;
            // Any other property leaves pvar null and is reported as DISP_E_MEMBERNOTFOUND.
            return pvar == null ? VSConstants.DISP_E_MEMBERNOTFOUND : VSConstants.S_OK;
        }

        public int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // Every call is recorded in call order and succeeds, even for an id that has no tree
            // item.
            Commands.Add(Tuple.Create(itemid, pguidCmdGroup, nCmdID));
            return VSConstants.S_OK;
        }

        public int GetCanonicalName(uint itemid, out string pbstrName)
        {
            // The root's name is the project's full path and an item's name is its tree path; an
            // unknown id yields null and E_INVALIDARG.
            pbstrName = itemid == VSConstants.VSITEMID_ROOT ? FullName : ItemOf(itemid)?.PathName;
            return pbstrName == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        public int ParseCanonicalName(string pszName, out uint pitemid)
        {
            // This inverts GetCanonicalName with an ordinal, case-sensitive match on the full
            // name. A tree item that isn't an ITcSmTreeItem5 has no usable id, so it maps to NIL
            // and E_FAIL.
            pitemid = pszName == FullName ? VSConstants.VSITEMID_ROOT : (sysManager.LookupTreeItem(pszName) as ITcSmTreeItem5)?.TreeItemId ?? VSConstants.VSITEMID_NIL;
            return pitemid == VSConstants.VSITEMID_NIL ? VSConstants.E_FAIL : VSConstants.S_OK;
        }

        /// <summary>
        /// The site is only kept so that GetSite can return it.
        /// </summary>
        public int SetSite(IOleServiceProvider psp) { site = psp; return VSConstants.S_OK; }
        public int GetSite(out IOleServiceProvider ppSP) { ppSP = site; return VSConstants.S_OK; }
        /// <summary>
        /// Closing is always allowed.
        /// </summary>
        public int QueryClose(out int pfCanClose) { pfCanClose = 1; return VSConstants.S_OK; }
        public int Close() => VSConstants.S_OK;
        public int GetGuidProperty(uint itemid, int propid, out Guid pguid) { pguid = Guid.Empty; return VSConstants.DISP_E_MEMBERNOTFOUND; }
        public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) => VSConstants.E_NOTIMPL;
        public int SetProperty(uint itemid, int propid, object var) => VSConstants.E_NOTIMPL;
        /// <summary>
        /// There are no nested hierarchies: the call reports NIL and E_FAIL.
        /// </summary>
        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) { ppHierarchyNested = IntPtr.Zero; pitemidNested = VSConstants.VSITEMID_NIL; return VSConstants.E_FAIL; }
        /// <summary>
        /// No hierarchy events are sent, so no cookie is issued.
        /// </summary>
        public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) { pdwCookie = 0; return VSConstants.E_NOTIMPL; }
        public int UnadviseHierarchyEvents(uint dwCookie) => VSConstants.E_NOTIMPL;
        public int Unused0() => VSConstants.E_NOTIMPL;
        public int Unused1() => VSConstants.E_NOTIMPL;
        public int Unused2() => VSConstants.E_NOTIMPL;
        public int Unused3() => VSConstants.E_NOTIMPL;
        public int Unused4() => VSConstants.E_NOTIMPL;
        /// <summary>
        /// Status queries report every command as unsupported. ExecCommand still records any
        /// command sent to it.
        /// </summary>
        public int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) => (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

        /// <summary>
        /// Items are reached through the hierarchy's ExtObject property, not through a DTE item
        /// collection.
        /// </summary>
        public EnvDTE.ProjectItems ProjectItems => null;
        public EnvDTE.Properties Properties => null;
        public object get_Extender(string ExtenderName) => null;
        public object ExtenderNames => new object[0];
        public string ExtenderCATID => string.Empty;
        public EnvDTE.ConfigurationManager ConfigurationManager => null;
        public EnvDTE.Globals Globals => null;
        public EnvDTE.ProjectItem ParentProjectItem => null;
        public EnvDTE.CodeModel CodeModel => null;
        /// <summary>
        /// Saving and deleting do nothing, so Saved and IsDirty keep whatever a caller last set.
        /// </summary>
        public void SaveAs(string NewFileName) { }
        public void Save(string FileName) { }
        public void Delete() { }
    }

    /// <summary>A tree item of the XAE project as a project item: its object is the tree item.</summary>
    public class XaeVsItem : EnvDTE.ProjectItem
    {
        public XaeVsItem(XaeVsProject project, ITcSmTreeItem item)
        {
            ContainingProject = project;
            Object = item;
        }

        public object Object { get; }
        public EnvDTE.Project ContainingProject { get; }
        /// <summary>
        /// Renaming the project item renames the tree item itself.
        /// </summary>
        public string Name { get => ((ITcSmTreeItem)Object).Name; set => ((ITcSmTreeItem)Object).Name = value; }
        public EnvDTE.DTE DTE => ContainingProject.DTE;
        public string Kind => null;
        public bool IsDirty { get; set; }
        public bool Saved { get; set; } = true;
        public short FileCount => 0;
        public string get_FileNames(short index) => null;
        public bool get_IsOpen(string ViewKind) => false;
        public object get_Extender(string ExtenderName) => null;
        public EnvDTE.ProjectItems Collection => null;
        public EnvDTE.Properties Properties => null;
        public EnvDTE.ProjectItems ProjectItems => null;
        public object ExtenderNames => new object[0];
        public string ExtenderCATID => string.Empty;
        public EnvDTE.ConfigurationManager ConfigurationManager => null;
        public EnvDTE.FileCodeModel FileCodeModel => null;
        public EnvDTE.Document Document => null;
        public EnvDTE.Project SubProject => null;
        public bool SaveAs(string NewFileName) => false;
        public EnvDTE.Window Open(string ViewKind) => null;
        public void Remove() { }
        public void ExpandView() { }
        public void Save(string FileName) { }
        public void Delete() { }
    }
}
