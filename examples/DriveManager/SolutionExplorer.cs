using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays Visual Studio's window shell with its one tool window, Solution Explorer: the window frame, the
    /// hierarchy window in it, and the selection monitor, which reports Solution Explorer's selection (it is the
    /// active window). An item expanded with the select flag becomes the selection; every expand call is kept.
    /// </summary>
    public class SolutionExplorer : IVsUIShell, IVsWindowFrame, IVsUIHierarchyWindow, IVsMonitorSelection
    {
        /// <summary>The hierarchy and item selected, or null.</summary>
        public IVsUIHierarchy SelectedHierarchy { get; private set; }
        /// <summary>
        /// VSITEMID_NIL marks that no item is selected.
        /// </summary>
        public uint SelectedItem { get; private set; } = VSConstants.VSITEMID_NIL;

        /// <summary>The expand calls (hierarchy, item, flags), in order.</summary>
        public List<Tuple<IVsUIHierarchy, uint, EXPANDFLAGS>> Expanded { get; } = new List<Tuple<IVsUIHierarchy, uint, EXPANDFLAGS>>();

        public int ExpandItem(IVsUIHierarchy pUIH, uint itemid, EXPANDFLAGS expf)
        {
            // Every call is recorded, including those without the select flag.
            Expanded.Add(Tuple.Create(pUIH, itemid, expf));
            if ((expf & EXPANDFLAGS.EXPF_SelectItem) != 0)
            {
                // The previous selection is kept so sinks receive both the old and the new
                // selection.
                var old = SelectedHierarchy;
                uint oldItem = SelectedItem;
                SelectedHierarchy = pUIH;
                SelectedItem = itemid;
                // Iterates over a copy, so a sink may unadvise during the callback without
                // breaking the loop. The multi-select and selection container arguments are always
                // null.
                foreach (var sink in new List<IVsSelectionEvents>(sinks.Values)) sink.OnSelectionChanged(old, oldItem, null, null, pUIH, itemid, null, null);
            }
            return VSConstants.S_OK;
        }

        public int FindToolWindow(uint grfFTW, ref Guid rguidPersistenceSlot, out IVsWindowFrame ppWindowFrame)
        {
            // Only Solution Explorer's slot returns this frame. Any other GUID returns S_OK with a
            // null frame, meaning not found.
            ppWindowFrame = rguidPersistenceSlot == new Guid(ToolWindowGuids80.SolutionExplorer) ? this : null;
            return VSConstants.S_OK;
        }

        public int GetProperty(int propid, out object pvar)
        {
            // The frame's DocView is this object acting as the hierarchy window. Every other
            // property gives E_INVALIDARG.
            pvar = propid == (int)__VSFPROPID.VSFPROPID_DocView ? this : null;
            return pvar == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        public int GetCurrentSelection(out IntPtr ppHier, out uint pitemid, out IVsMultiItemSelect ppMIS)
        {
            // The returned pointer is a COM reference for IVsHierarchy that the caller must
            // Release. It is zero when nothing is selected.
            ppHier = SelectedHierarchy == null ? IntPtr.Zero : Marshal.GetComInterfaceForObject(SelectedHierarchy, typeof(IVsHierarchy));
            pitemid = SelectedItem;
            ppMIS = null;
            return VSConstants.S_OK;
        }

        public int GetCurrentSelection(out IntPtr ppHier, out uint pitemid, out IVsMultiItemSelect ppMIS, out IntPtr ppSC)
        {
            // No selection container is offered.
            ppSC = IntPtr.Zero;
            return GetCurrentSelection(out ppHier, out pitemid, out ppMIS);
        }

        /// <summary>
        /// The frame counts as shown and visible at all times.
        /// </summary>
        public int Show() => VSConstants.S_OK;
        public int ShowNoActivate() => VSConstants.S_OK;
        public int IsVisible() => VSConstants.S_OK;
        /// <summary>
        /// The frame cannot be hidden, closed, moved or given properties.
        /// </summary>
        public int Hide() => VSConstants.E_NOTIMPL;
        public int CloseFrame(uint grfSaveOptions) => VSConstants.E_NOTIMPL;
        public int SetFramePos(VSSETFRAMEPOS dwSFP, ref Guid rguidRelativeTo, int x, int y, int cx, int cy) => VSConstants.E_NOTIMPL;
        public int GetFramePos(VSSETFRAMEPOS[] pdwSFP, out Guid pguidRelativeTo, out int px, out int py, out int pcx, out int pcy) { pguidRelativeTo = Guid.Empty; px = py = pcx = pcy = 0; return VSConstants.E_NOTIMPL; }
        public int SetProperty(int propid, object var) => VSConstants.E_NOTIMPL;
        public int GetGuidProperty(int propid, out Guid pguid) { pguid = Guid.Empty; return VSConstants.E_NOTIMPL; }
        public int SetGuidProperty(int propid, ref Guid rguid) => VSConstants.E_NOTIMPL;
        public int QueryViewInterface(ref Guid riid, out IntPtr ppv) { ppv = IntPtr.Zero; return VSConstants.E_NOINTERFACE; }
        /// <summary>
        /// The window always reports itself as on screen.
        /// </summary>
        public int IsOnScreen(out int pfOnScreen) { pfOnScreen = 1; return VSConstants.S_OK; }

        /// <summary>
        /// The hierarchy window is already complete as constructed; Init and adding or removing
        /// hierarchies are not supported.
        /// </summary>
        public int Init(IVsUIHierarchy pUIH, uint grfUIHWF, out object ppunkOut) { ppunkOut = null; return VSConstants.E_NOTIMPL; }
        public int AddUIHierarchy(IVsUIHierarchy pUIH, uint grfAddOptions) => VSConstants.E_NOTIMPL;
        public int RemoveUIHierarchy(IVsUIHierarchy pUIH) => VSConstants.E_NOTIMPL;
        public int SetWindowHelpTopic(string lpszHelpFile, uint dwContext) => VSConstants.E_NOTIMPL;
        public int GetItemState(IVsUIHierarchy pHier, uint itemid, uint dwStateMask, out uint pdwState) { pdwState = 0; return VSConstants.E_NOTIMPL; }
        /// <summary>
        /// Returns the selected hierarchy, or null when nothing is selected.
        /// </summary>
        public int FindCommonSelectedHierarchy(uint grfOpt, out IVsUIHierarchy lppCommonUIH) { lppCommonUIH = SelectedHierarchy; return VSConstants.S_OK; }
        public int SetCursor(IntPtr hNewCursor, out IntPtr phOldCursor) { phOldCursor = IntPtr.Zero; return VSConstants.E_NOTIMPL; }

        /// <summary>
        /// Selection sinks keyed by their advise cookie.
        /// </summary>
        private readonly Dictionary<uint, IVsSelectionEvents> sinks = new Dictionary<uint, IVsSelectionEvents>();
        private uint lastCookie;

        public int AdviseSelectionEvents(IVsSelectionEvents pSink, out uint pdwCookie)
        {
            // Cookies start at 1 and only increase, so 0 is never handed out and a cookie is never
            // reused.
            sinks[pdwCookie = ++lastCookie] = pSink;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// An unknown or already removed cookie gives E_INVALIDARG.
        /// </summary>
        public int UnadviseSelectionEvents(uint dwCookie) => sinks.Remove(dwCookie) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;
        public int GetCurrentElementValue(uint elementid, out object pvarValue) { pvarValue = null; return VSConstants.E_NOTIMPL; }
        public int GetCmdUIContextCookie(ref Guid rguidCmdUI, out uint pdwCmdUICookie) { pdwCmdUICookie = 0; return VSConstants.E_NOTIMPL; }
        /// <summary>
        /// Command UI contexts are not tracked; every context reports inactive.
        /// </summary>
        public int IsCmdUIContextActive(uint dwCmdUICookie, out int pfActive) { pfActive = 0; return VSConstants.E_NOTIMPL; }
        public int SetCmdUIContext(uint dwCmdUICookie, int fActive) => VSConstants.E_NOTIMPL;

        // The rest of the window shell is not asked for by the package.
        public int GetToolWindowEnum(out IEnumWindowFrames ppenum) { ppenum = default; return VSConstants.E_NOTIMPL; }
        public int GetDocumentWindowEnum(out IEnumWindowFrames ppenum) { ppenum = default; return VSConstants.E_NOTIMPL; }
        public int CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool, ref Guid rguidPersistenceSlot, ref Guid rguidAutoActivate, IOleServiceProvider psp, string pszCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return VSConstants.E_NOTIMPL; }
        public int CreateDocumentWindow(uint grfCDW, string pszMkDocument, IVsUIHierarchy pUIH, uint itemid, IntPtr punkDocView, IntPtr punkDocData, ref Guid rguidEditorType, string pszPhysicalView, ref Guid rguidCmdUI, IOleServiceProvider psp, string pszOwnerCaption, string pszEditorCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return VSConstants.E_NOTIMPL; }
        public int SetErrorInfo(int hr, string pszDescription, uint dwReserved, string pszHelpKeyword, string pszSource) => VSConstants.E_NOTIMPL;
        public int ReportErrorInfo(int hr) => VSConstants.E_NOTIMPL;
        public int GetDialogOwnerHwnd(out IntPtr phwnd) { phwnd = default; return VSConstants.E_NOTIMPL; }
        public int EnableModeless(int fEnable) => VSConstants.E_NOTIMPL;
        public int SaveDocDataToFile(VSSAVEFLAGS grfSave, object pPersistFile, string pszUntitledPath, out string pbstrDocumentNew, out int pfCanceled) { pbstrDocumentNew = default; pfCanceled = default; return VSConstants.E_NOTIMPL; }
        public int SetupToolbar(IntPtr hwnd, IVsToolWindowToolbar ptwt, out IVsToolWindowToolbarHost pptwth) { pptwth = default; return VSConstants.E_NOTIMPL; }
        public int SetForegroundWindow() => VSConstants.E_NOTIMPL;
        public int TranslateAcceleratorAsACmd(MSG[] pMsg) => VSConstants.E_NOTIMPL;
        public int UpdateCommandUI(int fImmediateUpdate) => VSConstants.E_NOTIMPL;
        public int UpdateDocDataIsDirtyFeedback(uint docCookie, int fDirty) => VSConstants.E_NOTIMPL;
        public int RefreshPropertyBrowser(int dispid) => VSConstants.E_NOTIMPL;
        public int SetWaitCursor() => VSConstants.E_NOTIMPL;
        public int PostExecCommand(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, ref object pvaIn) => VSConstants.E_NOTIMPL;
        public int ShowContextMenu(uint dwCompRole, ref Guid rclsidActive, int nMenuId, POINTS[] pos, IOleCommandTarget pCmdTrgtActive) => VSConstants.E_NOTIMPL;
        public int ShowMessageBox(uint dwCompRole, ref Guid rclsidComp, string pszTitle, string pszText, string pszHelpFile, uint dwHelpContextID, OLEMSGBUTTON msgbtn, OLEMSGDEFBUTTON msgdefbtn, OLEMSGICON msgicon, int fSysAlert, out int pnResult) { pnResult = default; return VSConstants.E_NOTIMPL; }
        public int SetMRUComboText(ref Guid pguidCmdGroup, uint dwCmdID, string lpszText, int fAddToList) => VSConstants.E_NOTIMPL;
        public int SetToolbarVisibleInFullScreen(Guid[] pguidCmdGroup, uint dwToolbarId, int fVisibleInFullScreen) => VSConstants.E_NOTIMPL;
        public int FindToolWindowEx(uint grfFTW, ref Guid rguidPersistenceSlot, uint dwToolWinId, out IVsWindowFrame ppWindowFrame) { ppWindowFrame = default; return VSConstants.E_NOTIMPL; }
        public int GetAppName(out string pbstrAppName) { pbstrAppName = default; return VSConstants.E_NOTIMPL; }
        public int GetVSSysColor(VSSYSCOLOR dwSysColIndex, out uint pdwRGBval) { pdwRGBval = default; return VSConstants.E_NOTIMPL; }
        public int SetMRUComboTextW(Guid[] pguidCmdGroup, uint dwCmdID, string pwszText, int fAddToList) => VSConstants.E_NOTIMPL;
        public int PostSetFocusMenuCommand(ref Guid pguidCmdGroup, uint nCmdID) => VSConstants.E_NOTIMPL;
        public int GetCurrentBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return VSConstants.E_NOTIMPL; }
        public int AddNewBFNavigationItem(IVsWindowFrame pWindowFrame, string bstrData, object punk, int fReplaceCurrent) => VSConstants.E_NOTIMPL;
        public int OnModeChange(DBGMODE dbgmodeNew) => VSConstants.E_NOTIMPL;
        public int GetErrorInfo(out string pbstrErrText) { pbstrErrText = default; return VSConstants.E_NOTIMPL; }
        public int GetOpenFileNameViaDlg(VSOPENFILENAMEW[] pOpenFileName) => VSConstants.E_NOTIMPL;
        public int GetSaveFileNameViaDlg(VSSAVEFILENAMEW[] pSaveFileName) => VSConstants.E_NOTIMPL;
        public int GetDirectoryViaBrowseDlg(VSBROWSEINFOW[] pBrowse) => VSConstants.E_NOTIMPL;
        public int CenterDialogOnWindow(IntPtr hwndDialog, IntPtr hwndParent) => VSConstants.E_NOTIMPL;
        public int GetPreviousBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return VSConstants.E_NOTIMPL; }
        public int GetNextBFNavigationItem(out IVsWindowFrame ppWindowFrame, out string pbstrData, out object ppunk) { ppWindowFrame = default; pbstrData = default; ppunk = default; return VSConstants.E_NOTIMPL; }
        public int GetURLViaDlg(string pszDlgTitle, string pszStaticLabel, string pszHelpTopic, out string pbstrURL) { pbstrURL = default; return VSConstants.E_NOTIMPL; }
        public int RemoveAdjacentBFNavigationItem(RemoveBFDirection rdDir) => VSConstants.E_NOTIMPL;
        public int RemoveCurrentNavigationDupes(RemoveBFDirection rdDir) => VSConstants.E_NOTIMPL;
    }
}
