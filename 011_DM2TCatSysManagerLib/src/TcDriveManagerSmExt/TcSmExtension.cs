namespace TcDriveManagerSmExt
{
    using CalreTra.TcBaseData;
    using CalreTra.TcDriveManagerLib;
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary> HRESULT codes are 32-bit values (layout is described in the SDK). </summary>
    public enum HRESULT : int
    {
        /// <summary>
        /// The values are the standard Windows HRESULTs. unchecked is required because their high
        /// bit is set, which puts them outside the range of int.
        /// </summary>
        E_UNEXPECTED = unchecked((int)0x8000FFFF),
        E_NOTIMPL = unchecked((int)0x80004001),
        E_OUTOFMEMORY = unchecked((int)0x8007000E),
        E_INVALIDARG = unchecked((int)0x80070057),
        E_NOINTERFACE = unchecked((int)0x80004002),
        E_POINTER = unchecked((int)0x80004003),
        E_HANDLE = unchecked((int)0x80070006),
        E_ABORT = unchecked((int)0x80004004),
        E_FAIL = unchecked((int)0x80004005),
        E_ACCESSDENIED = unchecked((int)0x80070005),
        E_PENDING = unchecked((int)0x8000000A)
    }

    /// <summary>
    /// COM clients find the class through this GUID and ProgId, so changing either one breaks
    /// registration.
    /// </summary>
    [System.Runtime.InteropServices.Guid("243170CD-A63C-4949-A546-723782A6C256")]
    [System.Runtime.InteropServices.ProgId("TcDriveManagerSmExt.TcSmExtension")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TcSmExtension :
        DM2TCatSysManagerLib.ITcSmExtension4, // Needed for supporting Init3 with the actual SysMan
        DM2TCatSysManagerLib.ITcSmExtension2,
        DM2TCatSysManagerLib.ITcSmExtension,
        DM2TCatSysManagerLib.ITcSmTreeItemExtension,
        DM2TCatSysManagerLib.ITcSmEcTermExtension
    {
        #region FIELDS

        private DM2TCatSysManagerLib.ITcSysManager2 _ipSysMan;
        private DM2TCatSysManagerLib.ITcSmTreeItem _ipTreeItem;
        private DM2TCatSysManagerLib.ITcSmExtensionOwner _extOwner;

        private static FileInfo sysman_cachePathFileInfo = null;
        private static Tc31BuildVersion tc31BuildVersion = null;

        /// <summary>
        /// The vendor id
        /// </summary>
        private Int32 m_nVendorCode;

        /// <summary>
        /// The product code
        /// </summary>
        private Int32 m_nProdCode;

        /// <summary>
        /// The revision no
        /// </summary>
        private Int32 m_nRevNo;

        /// <summary>
        /// The serial no
        /// </summary>
        private Int32 m_nSerialNo;

        /// <summary>
        /// The product revision (from the tree item's XML)
        /// </summary>
        private string m_strProductRevision;

        /// <summary>
        /// Flag for indicating if the check of ModuleIdentMask is mandatory 
        /// </summary>
        private bool m_bShouldCheckModuleIdentMask;

        #endregion FIELDS

        #region CTOR

        /// <summary>
        /// Default empty Ctor
        /// </summary>
        public TcSmExtension()
        {
        }

        #endregion

        #region ITcSmExtension MEMEBER

        /// <summary>
        /// Returns the driver class id of the driver definition (.tmc).
        /// </summary>
        /// <param name="extensionType">Extension type choosen via EXTENSION_TYPE.SMET_TREE</param>
        /// <param name="extensionIdx">Byte-Index of the extension for which the extension name is required</param>
        /// <returns>The driver class id - hard coded in a Tc extension</returns>
        public string Extension(DM2TCatSysManagerLib.EXTENSION_TYPE extensionType, int extensionIdx)
        {
            switch(extensionType)
            {
                case DM2TCatSysManagerLib.EXTENSION_TYPE.SMET_TREE:
                {
                    return "TcDriveManagerSmExtension.TcSmExtension";
                }
            }
            // Any type other than SMET_TREE is rejected with E_INVALIDARG. extensionIdx is never
            // checked.
            throw new System.Runtime.InteropServices.COMException("Invalid Extension index", (int)HRESULT.E_INVALIDARG);
        }

        /// <summary>
        /// Returns the driver class count of the driver definition (.tmc).
        /// </summary>
        /// <param name="extensionType">Extension type choosen via EXTENSION_TYPE.SMET_TREE</param>
        /// <returns>One driver class id - hard coded in a Tc extension</returns>
        public int ExtensionCount(DM2TCatSysManagerLib.EXTENSION_TYPE extensionType)
        {
            switch(extensionType)
            {
                case DM2TCatSysManagerLib.EXTENSION_TYPE.SMET_TREE:
                {
                    return 1;
                }
            }
            // Only the tree extension is offered, so every other type reports zero.
            return 0;
        }

        /// <summary>
        /// Called for Virtual/Nc/Fb Items
        /// Will be call for online scanned (ubscan) boxes and terminals.
        /// Dummy call for EtherCAT devices scanned via "Scan Device" (delayed initialization).
        /// </summary>
        /// <param name="ipItem">The tree item itself</param>
        public void Init(DM2TCatSysManagerLib.ITcSmTreeItem ipItem)
        {
            // Store the parameters
            _ipTreeItem = ipItem;
            // This is null when the item does not implement ITcSmExtensionOwner.
            _extOwner = ipItem as DM2TCatSysManagerLib.ITcSmExtensionOwner;

            // Is my treeitem even a valid box?
            if (_ipTreeItem != null)
            {
                // Try to initialize data needed in IsCompatibleWith() already here
                TryGetThisTreeItemProductRevsionCode();
            }
        }

        private static void SetSysManCachePathFileInfo(DM2TCatSysManagerLib.ITcSysManager2 ipSysMan)
        {
            // If path is not already set, find it and hope for files
            if (sysman_cachePathFileInfo == null)
            {
                // The cache path is resolved only through ITcSysManager5 that also implements
                // ITcSysManagerFileFolder. Older config managers leave both statics null.
                if (ipSysMan is DM2TCatSysManagerLib.ITcSysManager5 ipSysMan5 && ipSysMan5 is DM2TCatSysManagerLib.ITcSysManagerFileFolder ipFileManager)
                {
                    string sysman_cachePath = ipFileManager.GetSpecialFolderOrFilePath(201, Type.Missing);
                    // If the file does not exist, nothing is cached and the next Init3 tries
                    // again.
                    if (File.Exists(sysman_cachePath))
                    {
                        sysman_cachePathFileInfo= new FileInfo(sysman_cachePath);

                        // Hand over the cache file path to EtherCATDevicePool
                        EtherCATDevicePool.Instance.SetEtherCATCacheTc3Path(sysman_cachePath);

                        // Determine TwinCAT version now to avoid IsCompatibleWith()'s call to EtherCATDevicePool.Instance.EtherCATCacheTc3's property getter later (which is a really ugly side effect).
                        tc31BuildVersion = new Tc31BuildVersion(sysman_cachePathFileInfo.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Called for EtherCAT devices(those with PROTO_IECDEVICE interface)
        /// Will be called for online scanned (offline boxes) and terminals 
        /// or when manually inserted in offline mode.
        /// Dummy call for EtherCAT devices scanned via "Scan Device" (delayed initialization).
        /// </summary>
        /// <param name="ipItem">The tree item itself</param>
        /// <param name="ipSysMan">Config manager</param>
        public void Init3(DM2TCatSysManagerLib.ITcSmTreeItem ipItem, DM2TCatSysManagerLib.ITcSysManager2 ipSysMan)
        {
            // Store the parameters
            _ipSysMan = ipSysMan;
            // The cache path has to be set before Init, because Init reads the item data that
            // IsCompatibleWith relies on.
            SetSysManCachePathFileInfo(ipSysMan);
            this.Init(ipItem);
        }

        /// <summary>
        /// Checks the configuration item in context with other configuration items
        /// </summary>
        public bool CheckConfig()
        {            
            return true;
        }

        /// <summary>
        /// Recreates the device data from its parameters
        /// </summary>
        public void Freshup()
        {            
        }

        /// <summary>
        /// Detects if 'Scan Devices' is available.
        /// </summary>
        /// <returns><c>true</c> if scan device available; otherwise, <c>false</c>.</returns>
        public bool IsScanDevicesAvailable()
        {
            return true;
        }

        /// <summary>
        /// Will be called from the System Manager when the Item is visible in the tree view
        /// </summary>
        /// <param name="pbUpdateView">TRUE if the view must be updated</param>
        public void Recalc(out bool pbUpdateView)
        {
            pbUpdateView = true;
        }

        /// <summary>
        /// Scans the sub-devices from the fieldbus box configuration item
        /// </summary>
        /// <param name="bQuiet">if false the method cause a warning as 
        /// long asthere are child devices.</param>
        /// <param name="bVerify">Scan for child devices</param>
        /// <param name="bReloadRequired">Must be true if the scan operation need a reload of c8r file</param>
        public void ScanDevices(bool bQuiet, bool bVerify, out bool bReloadRequired)
        {
            // Every scan asks the tool to reload.
            bReloadRequired = true;
        }

        #endregion ITcSmExtension MEMEBER

        #region ITcEtherCATEC

        /// <summary>
        /// Set the variables the product
        /// </summary>
        /// <param name="nVendorId">Vendor code to change</param>
        /// <param name="nProductCode">New code for the product</param>
        /// <param name="nRevisionNo">New number for the revision</param>
        /// <param name="nSerialNo">New number for the serial</param>
        public int ChangeTypeTo(int nVendorId, int nProductCode, int nRevisionNo, int nSerialNo)
        {
            m_nVendorCode = nVendorId;
            m_nProdCode = nProductCode;
            m_nRevNo = nRevisionNo;
            m_nSerialNo = nSerialNo;

            // The compatibility flag is replaced here without the ExtensionSupportFlags bit 0 test
            // that Init applies.
            m_IsComatibleWithExecutable = DriveLogic.IsDM2SupportedDriveType(m_nVendorCode, m_nProdCode, m_nRevNo, m_nSerialNo);

            // Always returns 0 (S_OK).
            return 0;
        }

        bool m_IsComatibleWithExecutable = true;

        /// <summary>
        /// Tries to get the product revision code from the tree item itself (not children).
        /// Initializes class fields m_nVendorCode, m_nProdCode, m_strProductRevision.
        /// </summary>
        /// <returns> true if successful, false if this fails to parse the given tree item (this usually means this EtherCAT box is not ours to handle) </returns>
        private bool TryGetThisTreeItemProductRevsionCode()
        {
            try
            {
                // ProduceXml(false) reads this item only, without its children. Any missing
                // element in the chain below throws a NullReferenceException, which the outer
                // catch turns into a false return.
                var xml = XDocument.Parse(_ipTreeItem.ProduceXml(false));
                
                // Retrieve information from xml. Gut feeling warns me that an exception will be thrown when box is not ours (e.g. missing elements).
                m_nVendorCode = int.Parse(xml.Root.Element("EtherCAT").Element("Slave").Element("Info").Element("VendorId").Value);
                m_nProdCode = int.Parse(xml.Root.Element("EtherCAT").Element("Slave").Element("Info").Element("ProductCode").Value);
                m_nRevNo = int.Parse(xml.Root.Element("EtherCAT").Element("Slave").Element("Info").Element("RevisionNo").Value);
                m_nSerialNo = int.Parse(xml.Root.Element("EtherCAT").Element("Slave").Element("Info").Element("SerialNo").Value);
                // The fields are assigned one by one, so a failure partway leaves the earlier ones
                // updated and the later ones unchanged.
                m_strProductRevision = xml.Root.Element("EtherCAT").Element("Slave").Element("Info").Element("ProductRevision").Value;

                // Check if this is a terminal/box that we can handle.
                // Anticipate that this call to static function accesses a cached static member (accessing the filesystem each time is way too expensive and could have unwanted consequences in unsupported environments).
                bool IsComatibleWithExecutable = DriveLogic.IsDM2SupportedDriveType(m_nVendorCode, m_nProdCode, m_nRevNo, m_nSerialNo);

                // Check if this is a slot enabled terminal (e.g. EL6083) and has interest in ModuleIdentMask
                var slotElements = xml.Root.Element("EtherCAT").Element("Slave").Elements("Slot");
                // Elements() never returns null, so the null test has no effect. Any Slot child
                // turns on the ModuleIdentMask check in IsCompatibleWith.
                m_bShouldCheckModuleIdentMask = slotElements != null && slotElements.Count() > 0;

                // Get our TwinCAT element for accessing ExtensionSupportFlags
                int extensionSupportFlags = 0;
                try
                {
                    var twinCATElement = xml.Root.Element("EtherCAT").Element("Slave").Element("TwinCAT");
                    if(twinCATElement != null)
                    {
                        var extensionSupportFlagsElement = twinCATElement.Element("ExtensionSupportFlags");
                        if(extensionSupportFlagsElement != null)
                        {
                            extensionSupportFlags = int.Parse(extensionSupportFlagsElement.Value);
                        }
                    }
                }
                catch(Exception)
                {
                }
                // ExtensionFrmware downward compatible with DM2 requires set bit0
                m_IsComatibleWithExecutable = ((extensionSupportFlags & 1) == 1 && IsComatibleWithExecutable);

                return true;
            }
            catch(Exception)
            {
            }
            // The method returns false without touching m_IsComatibleWithExecutable, so that field
            // keeps its earlier value (true by default).
            return false;
        }

        private bool HasModuleIdentMask(int nVendorId, int nProductCode, int nRevisionNo, int nSerialNo)
        {
            bool hasModuleIdentMask = false;
            try
            {
                if(EtherCATDevicePool.Instance.EtherCATCacheTc3 != null)
                {
                    //EtherCATDevicePool.Instance.EtherCATCacheTc3 is based on Tc3*.xml cache files. These contain secondarily the module indent mask.
                    var cacheFiles = EtherCATDevicePool.Instance.EtherCATCacheTc3.Files.Where(f => TwinCATLogic.IsTargetEtherCATCacheFile(f, (UInt64)nProductCode, (UInt64)nRevisionNo));

                    // The mask is looked up only when exactly one cache file matches. Zero or
                    // several matches leave it false. Count() and First() each enumerate the Where
                    // query again.
                    if(cacheFiles != null && cacheFiles.Count() == 1)
                    {
                        var info = EtherCATDevicePool.Instance.GetEtherCATInfo(cacheFiles.First().Path);
                        if(info.Descriptions != null && info.Descriptions.Devices != null)
                        {
                            // The ESI codes are strings parsed as hex or decimal. Devices with an
                            // empty ProductCode or RevisionNo are skipped.
                            var device = info.Descriptions.Devices.FirstOrDefault(d => d.Type != null && !string.IsNullOrEmpty(d.Type.ProductCode) && !string.IsNullOrEmpty(d.Type.RevisionNo)
                                && Extra.ParseHexDecStringToInt(d.Type.ProductCode) == nProductCode && Extra.ParseHexDecStringToInt(d.Type.RevisionNo) == nRevisionNo);

                            // the attribute Info\VendorSpecific
                            if(device != null && device.Info != null && device.Info.VendorSpecific != null && device.Info.VendorSpecific.Any != null)
                            {
                                hasModuleIdentMask = device.Info.VendorSpecific.Any.FirstOrDefault(x => x.Name == "ModuleIdentMask") != null;
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {
            }
            return hasModuleIdentMask;
        }

        /// <summary>
        /// Checks if a product revision is compatible.
        /// </summary>
        /// <param name="nVendorId">The vendor ID</param>
        /// <param name="nProductCode">The product code</param>
        /// <param name="nRevisionNo">The revision number</param>
        /// <param name="nSerialNo">The serial number</param>
        /// <param name="bStrict">
        ///   <para>This parameter has no meaning in this context and can be ignored.</para>
        /// </param>
        /// <returns>0 if compatible, otherwise 1</returns>
        public int IsCompatibleWith(global::System.Int32 nVendorId, global::System.Int32 nProductCode, global::System.Int32 nRevisionNo, global::System.Int32 nSerialNo, bool bStrict)
        {
            var result = false;

            // Only vendor id 2 can ever be reported compatible. Any other vendor falls through to
            // 1.
            if(nVendorId == 2)
            {
                // m_IsComatibleWithExecutable and m_nProdCode come from Init or ChangeTypeTo.
                // Before either has run, the product code stays 0 and _ipTreeItem is null, so the
                // device is reported as not compatible.
                if(_ipTreeItem != null && m_IsComatibleWithExecutable && DriveLogic.IsDM2SupportedDriveType(nVendorId, nProductCode, nRevisionNo, nSerialNo)
                    && m_nProdCode == nProductCode)
                {
                    bool mask = true;
                    if(m_bShouldCheckModuleIdentMask)
                    {
                        // WARNING: This ModuleIdentMask is not possible to read in by older DM Engineering versions and TwinCAT heads (this gets obvious by twincat.exe getting hung and even needing a rule in internal TaskManager (TsKill.exe)).
                        mask = (tc31BuildVersion != null && (tc31BuildVersion.First > 4024 || (tc31BuildVersion.First == 4024 && tc31BuildVersion.Second >= 10))) && HasModuleIdentMask(nVendorId, nProductCode, nRevisionNo, nSerialNo);
                    }

                    if(mask)
                    {
                        // Seems like it could be a valid EL65xx drive
                        // within a configuration based on an older EL65xx cache file, 
                        // because of the downward compatibility of our firmwares 
                        // we return compatibility, provided that the mask check was successful (see code above and ESI EtherCATInfo\Devices\Device\Info\VendorSpecific). 
                        // This also should improve the import of these configurations in future editions of TwinCAT.
                        result = (DMUtil.LowWord((UInt32)m_nRevNo) == DMUtil.LowWord((UInt32)nRevisionNo));

                        if(result)
                        {
                            // Check if the device could be replaced by a higher device
                            var iMajor = m_nRevNo >> 16;
                            // The revision number is split into two 16-bit halves. With m_nRevNo
                            // 0x00020005 and nRevisionNo 0x00030005, the low words match (5) and 3
                            // > 2, so the offered device counts as a newer replacement. An equal
                            // or lower high word returns 1 even when the low words match.
                            result = (nRevisionNo >> 16 > iMajor);
                        }
                    }
                }
            }

            // The interface uses 0 for compatible and 1 for not compatible, the reverse of the
            // bool.
            return result ? 0 : 1;
        }

        #endregion ITcEtherCATEC
    }
}
