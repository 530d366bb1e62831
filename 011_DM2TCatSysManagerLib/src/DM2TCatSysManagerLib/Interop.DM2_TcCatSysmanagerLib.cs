/*
 * Declares the COM contract through which a host configuration tool drives the TcSmExtension
 * class, and the contract by which that class reads back from the host. The host hands a tree item
 * and a config manager to Init3 or Init. The extension reads the item's XML through ProduceXml. It
 * gets a file path by casting the config manager to ITcSysManager5 and ITcSysManagerFileFolder.
 * Later the host asks IsCompatibleWith and ChangeTypeTo about vendor, product, revision and serial
 * numbers. All types carry TypeIdentifier, so .NET treats them as equivalent to the host's own
 * interop types with the same GUID, and no interop assembly is loaded.
 */
namespace DM2TCatSysManagerLib {
    
    
    /// <summary>
    /// The scope GUID and full name in this attribute are what type equivalence matches against, so
    /// they must stay identical to the host's declaration.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("3C49D6C3-93DC-11D0-B162-00A0248C244B", "DM2TCatSysManagerLib.EXTENSION_TYPE")]
    public enum EXTENSION_TYPE {
        
        /// <summary>
        /// The numeric values cross the COM boundary as plain integers, so they must not be
        /// renumbered.
        /// </summary>
        SMET_PAGE = 0,
        
        SMET_VIEW = 1,
        
        SMET_APP = 2,
        
        /// <summary>
        /// SMET_TREE is the only value TcSmExtension serves: ExtensionCount returns 1 for it and 0
        /// for the others, and Extension throws E_INVALIDARG for the others.
        /// </summary>
        SMET_TREE = 3,
    }

    /// <summary>
    /// Dual interface: callers can bind through the vtable or late-bind through IDispatch using the
    /// DispIds below.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("E2DA60B8-8DE7-4B5D-9776-95BB0C560B22")]
    public interface ITcSmEcTermExtension {

        /// <summary>
        /// PreserveSig passes the returned int to the caller unchanged as the HRESULT, with no
        /// exception translation. TcSmExtension returns 0 (S_OK) when compatible and 1 (S_FALSE)
        /// otherwise. Example: a stored revision of 0x00030001 and a candidate of 0x00040001 share
        /// low word 1, and 4 &gt; 3, so the result is 0.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1000)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsCompatibleWith([System.Runtime.InteropServices.InAttribute()] int nVendorId, [System.Runtime.InteropServices.InAttribute()] int nProductCode, [System.Runtime.InteropServices.InAttribute()] int nRevisionNo, [System.Runtime.InteropServices.InAttribute()] int nSerialNo, [System.Runtime.InteropServices.InAttribute()] bool bStrict);
        
        /// <summary>
        /// Also PreserveSig. The implementation stores the four numbers, re-evaluates its
        /// drive-type flag and always returns 0.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1001)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int ChangeTypeTo([System.Runtime.InteropServices.InAttribute()] int nVendorId, [System.Runtime.InteropServices.InAttribute()] int nProductCode, [System.Runtime.InteropServices.InAttribute()] int nRevisionNo, [System.Runtime.InteropServices.InAttribute()] int nSerialNo);
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("C44658D3-6267-4F97-925C-E2B2136E3E60")]
    public interface ITcSmExtension {

        /// <summary>
        /// The host's first call with the tree item. TcSmExtension keeps the item and reads its XML
        /// at once, so later compatibility queries have data to work with.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] DM2TCatSysManagerLib.ITcSmTreeItem ipItem);
        
        /// <summary>
        /// Without PreserveSig, the string travels as the BSTR out/retval, and a thrown exception
        /// becomes the failing HRESULT. The implementation ignores extensionIdx and returns the
        /// same name for every index.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Extension([System.Runtime.InteropServices.InAttribute()] DM2TCatSysManagerLib.EXTENSION_TYPE extensionType, [System.Runtime.InteropServices.InAttribute()] int extensionIdx);
    }

    /// <summary>
    /// Each derived interface repeats the base members with new and the same DispIds. COM interop
    /// builds each interface's vtable only from its own declarations, so the order here defines the
    /// slot layout.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("126E28A9-C2AF-4234-8856-8D4859C39C4A")]
    public interface ITcSmExtension2 : DM2TCatSysManagerLib.ITcSmExtension {

        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] DM2TCatSysManagerLib.ITcSmTreeItem ipItem);
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        new string Extension([System.Runtime.InteropServices.InAttribute()] DM2TCatSysManagerLib.EXTENSION_TYPE extensionType, [System.Runtime.InteropServices.InAttribute()] int extensionIdx);
        
        /// <summary>
        /// Lets the host ask how many extensions of a type exist before it calls Extension with an
        /// index.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int ExtensionCount([System.Runtime.InteropServices.InAttribute()] DM2TCatSysManagerLib.EXTENSION_TYPE extensionType);
    }

    /// <summary>
    /// Implementing this interface is what makes the host call Init3 with the config manager
    /// instead of only Init.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("FF43F3B2-07E8-45A0-85B7-1D403FCA5803")]
    public interface ITcSmExtension4 : DM2TCatSysManagerLib.ITcSmExtension2 {

        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] DM2TCatSysManagerLib.ITcSmTreeItem ipItem);
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        new string Extension([System.Runtime.InteropServices.InAttribute()] DM2TCatSysManagerLib.EXTENSION_TYPE extensionType, [System.Runtime.InteropServices.InAttribute()] int extensionIdx);
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new int ExtensionCount([System.Runtime.InteropServices.InAttribute()] DM2TCatSysManagerLib.EXTENSION_TYPE extensionType);
        
        /// <summary>
        /// The config manager is passed as ITcSysManager2. TcSmExtension stores it, sets up static
        /// cache-path data once, and then calls Init with the item.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Init3([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] DM2TCatSysManagerLib.ITcSmTreeItem ipItem, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] DM2TCatSysManagerLib.ITcSysManager2 ipSysMan);
    }

    /// <summary>
    /// Deriving from IEnumerable lets managed code foreach over the item as a COM collection.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("A935C4B0-668C-42C9-9815-0441FCB623C6")]
    public interface ITcSmTreeItem : System.Collections.IEnumerable {

        /// <summary>
        /// Called with false, so only this item's own XML is produced. TcSmExtension parses
        /// EtherCAT/Slave/Info from the result, and any missing element makes its parse step return
        /// false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ProduceXml([System.Runtime.InteropServices.InAttribute()] bool bRecursive = false);
    }

    /// <summary>
    /// IUnknown-only interface: it is reached through the vtable alone, so declaration order is the
    /// slot order and must match the host's.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("364EDD76-197E-4BA0-8501-46487D6EF9C9")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITcSmTreeItemExtension {

        /// <summary>
        /// TcSmExtension always reports that the view needs updating.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Recalc(out bool pbUpdateView);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Freshup();
        
        /// <summary>
        /// A plain bool return here is marshalled as the out/retval of an HRESULT method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool CheckConfig();
        
        /// <summary>
        /// Both out parameters must be assigned by implementations. TcSmExtension sets
        /// bReloadRequired to true whatever the inputs are.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ScanDevices([System.Runtime.InteropServices.InAttribute()] bool bQuiet, [System.Runtime.InteropServices.InAttribute()] bool bVerify, out bool bReloadRequired);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool IsScanDevicesAvailable();
    }

    /// <summary>
    /// Reached only by casting the config manager, which performs a QueryInterface for this GUID.
    /// If the cast fails, TcSmExtension leaves its static cache path unset.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("907483A0-9CC5-441E-BBA7-028A16388BF1")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITcSysManagerFileFolder {

        /// <summary>
        /// vInfo is marshalled as a VARIANT. TcSmExtension passes Type.Missing to mark it as
        /// omitted, then checks with File.Exists that the returned path is an existing file before
        /// using it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetSpecialFolderOrFilePath([System.Runtime.InteropServices.In()] uint idFileFolder, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vInfo);
    }
    /// <summary>
    /// The config manager handed to Init3; the extension only passes it on and tests it for
    /// ITcSysManager5 and ITcSysManagerFileFolder.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("E4C51D1E-5C2B-4D43-9A62-4F1E3A7C2B01")]
    public interface ITcSysManager2 {
    }

    /// <summary>
    /// The interface has no members of its own; it exists so that a cast can test whether the
    /// config manager supports it.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("E4C51D1E-5C2B-4D43-9A62-4F1E3A7C2B05")]
    public interface ITcSysManager5 : DM2TCatSysManagerLib.ITcSysManager2 {
    }

    /// <summary>
    /// TcSmExtension casts the tree item to this interface with as, so the stored owner is null
    /// whenever the item does not support it.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("E4C51D1E-5C2B-4D43-9A62-4F1E3A7C2B10")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITcSmExtensionOwner {
    }
}
