using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OleInterop = Microsoft.VisualStudio.OLE.Interop;

namespace CalreTra.TcDriveManager
{
    /// <summary>
    /// Factory for creating our editor object
    /// </summary>
    [Guid(GuidList.guidTcDriveManagerEditorFactoryString)]
    public sealed class EditorFactory : IVsEditorFactory, IDisposable
    {
        /// <summary>
        /// Private reference to the package implementing this editor instance
        /// </summary>
        private TcDriveManagerPackage mEditorPackage;

        /// <summary>
        /// Service provider as given to us by VS through it's call to SetSite
        /// </summary>
        private ServiceProvider mVsServiceProvider;

        /// <summary>
        /// Public constructor for this object.  Some of the actions the constructor takes are;
        /// 1) Caches a reference to the package that owns it -- allowing it to call back to query for services as necessary.
        /// </summary>
        /// <param name="package"></param>
        public EditorFactory(TcDriveManagerPackage package)
        {
            mEditorPackage = package;
        }

        #region IDisposable Members

        /// <summary>
        /// This function cleanly releases unmanaged resoruces that we hold as a result
        /// of being a aggregate object in the VSPackage which may out live us
        /// </summary>
        public void Dispose()
        {
            // Only the service provider is disposed; nothing else is released here.
            if (null != mVsServiceProvider)
            {
                mVsServiceProvider.Dispose();
            }
        }

        #endregion

        #region IVsEditorFactory Members

        /// <summary>
        /// Sets the service provider from which to access the IServiceProvider interface.
        /// </summary>
        /// <param name="psp">IServiceProvider interface</param>
        /// <returns>HRESULT</returns>
        public int SetSite(OleInterop.IServiceProvider psp)
        {
            // Must be called before GetService, which throws a NullReferenceException while no
            // provider is set.
            mVsServiceProvider = new ServiceProvider(psp);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Get the service object of type
        /// </summary>
        /// <param name="serviceType">Type of object</param>
        /// <returns>Service object</returns>
        public object GetService(Type serviceType)
        {
            return mVsServiceProvider.GetService(serviceType);
        }

        /// <summary>
        /// Maps a specified logical view to an equivalent physical view. This allows the editor to
        /// have multiple views, when required
        /// </summary>
        /// <param name="rguidLogicalView">Identifies the logical view of the physical view being requested (LOGVIEWID_Primary or LOGVIEWID_Debugging)</param>
        /// <param name="pbstrPhysicalView">Specifies the name of the physical view corresponding to the logical view</param>
        /// <returns>If the method succeeds in mapping the logical view a physical view, it returns S_OK. If it fails, it returns an OLE error code</returns>
        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            // initialize out parameter
            pbstrPhysicalView = null;

            // Only the primary logical view is supported, and a null physical view names it.
            bool isSupportedView = false;
            // Determine the physical view
            if (VSConstants.LOGVIEWID_Primary == rguidLogicalView)
            {
                // primary view uses NULL as pbstrPhysicalView
                isSupportedView = true;
            }

            if (!isSupportedView)
            {
                return VSConstants.E_NOTIMPL; // you must return E_NOTIMPL for any unrecognized rguidLogicalView values
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Releases all references
        /// </summary>
        /// <returns>S_OK</returns>
        public int Close()
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Creates an INSTANCE of our editor object
        /// FSTATUS FEditOpenDoc(
        ///    DHCX hcx,
        ///    BOOL fSdi,	// this instance is a single doc environment
        ///    SZ sz,		// currently opened file path
        ///    APE** ppape, out BOOL fOpenedReadOnly)
        ///    Return Value Desctiption:
        /// FEDIT_FILEFAIL(0): open failed
        /// FEDIT_EXIST(1)  : file already opened, return the existing one
        /// FEDIT_NEW(2)    : new editor created
        /// </summary>
        /// <param name="grfCreateDoc">
        ///	 Specifies how the editor instance is to be created. Can be a combination of zero of the following flags. Source: vsshelloflags.h
        /// grfCreateDoc    enum  CreateDocumentFlags
        /// {
        ///    CDW_fReqPreview           = 0x00000001,   either use previewer or not
        ///    CDW_fReqDocWin            = 0x00000002,   request a new doc win for every autoopen doc
        ///    CDW_fOpenAsPreview        = 0x00000004,   obsolete
        ///    CDW_fPrimaryProjWin       = 0x00000008,   obsolete
        ///    CDW_fCreateDefaultView    = 0x00040000,   editor should create its default view type
        ///    CDW_AutoOpenedDoc         = 0x00080000,   doc is being opened from XML info
        /// }
        /// CreateDocumentFlags;
        /// </param>
        /// <param name="szMkDocument">Moniker name of the file path, save editing data to szMkDocument on save</param>
        /// <param name="szPhysicalView">
        /// Physical view being requested
        /// Corresponding to logical views from MapLogicalView szPhysicalView == NULL: requests primary view
        /// </param>
        /// <param name="pvHier">IVsHierarchy interface</param>
        /// <param name="itemid">Item identifier in the hierarchy</param>
        /// <param name="punkDocDataExisting">pointer to IUnknown -- if not NULL, the editor returns a pointer to the document data for an existing document</param>
        /// <param name="ppunkDocView">pointer to IVsWindowPane interface</param>
        /// <param name="ppunkDocData">pointer to IUnknown represented by Data Object in .cs file</param>
        /// <param name="bstrEditorCaption">e.g, file name, project name, init can return null</param>
        /// <param name="pguidCmdUI">If the method succeeds, it may return the GUID of the editor for which to display user interface (UI)</param>
        /// <param name="pgrfCDW">Editor-specified flags See grfCreateDoc for values</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public int CreateEditorInstance(
            uint grfCreateDoc,
            string pszMkDocument,
            string pszPhysicalView,
            IVsHierarchy pvHier,
            uint itemid,
            IntPtr punkDocDataExisting,
            out IntPtr ppunkDocView,
            out IntPtr ppunkDocData,
            out string pbstrEditorCaption,
            out Guid pguidCmdUI,
            out int pgrfCDW)
        {
            // Initialize to null
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            // The factory GUID is returned as the command UI GUID even when the call fails later.
            pguidCmdUI = GuidList.guidTcDriveManagerEditorFactory;
            pgrfCDW = 0;
            pbstrEditorCaption = null;

            // Validate inputs
            if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
            {
                return VSConstants.E_INVALIDARG;
            }

            // This editor only opens existing files only
            if (punkDocDataExisting == IntPtr.Zero)
            {
                // open editor
                HierarchyNode hierarchyNode = GetCurEditorHierarchyNode(pvHier, itemid);
                // Only items implementing ITcDMDriveNode get document data. For any other item
                // ppunkDocData stays zero and the call returns VS_E_INCOMPATIBLEDOCDATA.
                if (hierarchyNode is ITcDMDriveNode)
                {
                    ITcDMDriveNode driveFileNode = (ITcDMDriveNode)hierarchyNode;
                    DriveDocumentData dmDocData = new DriveDocumentData(mEditorPackage, driveFileNode.DrvLogic, driveFileNode.DrvRef, driveFileNode.IDrvTree);
                    // GetIUnknownForObject adds a COM reference, which the caller owns.
                    ppunkDocData = Marshal.GetIUnknownForObject(dmDocData);
                }
            }
            else
            {
                // When opening from another editor, for example the Customize command dialog, it passes the filled docdata
                ppunkDocData = punkDocDataExisting;
            }

            // Existing document data from the caller must be a DriveDocumentData; other data is
            // reported as incompatible.
            if (ppunkDocData != IntPtr.Zero)
            {
                DriveDocumentData driveDocumentData = Marshal.GetObjectForIUnknown(ppunkDocData) as DriveDocumentData;
                if (driveDocumentData == null)
                {
                    ppunkDocData = IntPtr.Zero;
                    return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
                }
                DriveEditorPane driveEditorPane = new DriveEditorPane(mEditorPackage, driveDocumentData);
                ppunkDocView = Marshal.GetIUnknownForObject(driveEditorPane);

                // An empty caption adds no editor text to the document window title.
                pbstrEditorCaption = "";

                return VSConstants.S_OK;

            }

            // Reached when no document data was given and none could be created for the item.
            return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
        }

        #endregion

        /// <summary>
        /// Returns the DriveFileNode indicated by the pvHier and itemid parameters
        /// </summary>
        /// <param name="pvHier">IVsHierarchy interface representing the delay project</param>
        /// <param name="itemid">Identifies the item id of the editor document</param>
        /// <returns></returns>
        private DriveFileNode GetDriveFileNode(IVsHierarchy pvHier, uint itemid)
        {
            #region [rgn] Get the DriveFileNode indicated by hierarchy id...

            // Walks up the parents from the item to the nearest DriveFileNode, so an item below a
            // drive file resolves to that file. Null if the walk reaches the root or the hierarchy
            // is not a drive manager project.
            var driveManagerProjectNode = GetTcDriveManagerProjNode(pvHier);
            if (driveManagerProjectNode != null)
            {
                HierarchyNode hierNode = driveManagerProjectNode.NodeFromItemId(itemid);
                while (hierNode != null && !(hierNode is DriveFileNode))
                {
                    hierNode = hierNode.Parent;
                }
                if (hierNode is DriveFileNode)
                {
                    return (DriveFileNode)hierNode;
                }
            }

            #endregion

            return null;
        }

        /// <summary>
        /// Returns the hierarchy node indicated by the hierarchy and the item id.
        /// </summary>
        /// <param name="hierarchy">IVsHierarchy interface of the drive manager project</param>
        /// <param name="itemId">Item identifier in the hierarchy</param>
        /// <returns></returns>
        private HierarchyNode GetCurEditorHierarchyNode(IVsHierarchy hierarchy, uint itemId)
        {
            // Stays null when the hierarchy is not a drive manager project.
            HierarchyNode hierNode = null;
            var projNode = GetTcDriveManagerProjNode(hierarchy);
            if (projNode != null)
            {
                hierNode = projNode.NodeFromItemId(itemId);
            }

            return hierNode;
        }

        /// <summary>
        /// Returns the drive manager project node of the given hierarchy (if any).
        /// </summary>
        private TcDriveManagerProjectNode GetTcDriveManagerProjNode(IVsHierarchy hierarchy)
        {
            TcDriveManagerProjectNode projNode = null;

            // The hierarchy must implement ITcDriveManagerProjectNode, and its container node must
            // be a TcDriveManagerProjectNode; otherwise the result is null.
            if (hierarchy is ITcDriveManagerProjectNode)
            {
                projNode = (hierarchy as ITcDriveManagerProjectNode).GetNodeContainer().Node as TcDriveManagerProjectNode;
            }

            return projNode;
        }
    }
}
