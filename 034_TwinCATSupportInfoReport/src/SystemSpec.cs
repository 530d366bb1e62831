using System;
using System.Collections.ObjectModel;
using System.Management;
using System.Security.Principal;
using System.Xml;
using TwinCAT.Ads;

namespace TwinCAT.SupportInfoReport
{
    /// <summary>
    /// Holds the system details for one support report. Each setter stores the value and raises its
    /// Changed event only when the new value differs by != from the current one, so assigning the
    /// same value twice raises a single event.
    /// </summary>
    class SystemSpec
    {
        /// <summary>
        /// CPUSpec, Motherboard and both lists are created up front, so readers get empty objects
        /// rather than null. The OS image, the version strings, the name and the admin text stay
        /// null until they are set.
        /// </summary>
        CPUSpec _cpuSpec = new CPUSpec();
        Motherboard motherboardInfo = new Motherboard();
        string _WindowsVersion;
        OsImage _OS;
        /// <summary>
        /// "/" is the value until an architecture is assigned. Assigning "/" again raises no event.
        /// </summary>
        string _bitArchitecture = "/";
        string _tcVersion;
        AmsNetId _amsNetId;
        string _name;
        ObservableCollection<RAM> ramList = new ObservableCollection<RAM>();
        ObservableCollection<Memory> memoryList = new ObservableCollection<Memory>();
        string _admin;
        bool _localServer;

        /// <summary>
        /// CPUSpec defines no equality operator, so this is a reference check. Changing Name on the
        /// current instance raises only CPUSpec's own events, not CPUSpeciChanged. Handlers
        /// attached to the old instance's events stay with it after a replacement, so they must be
        /// attached to the new one.
        /// </summary>
        internal CPUSpec CPUSpeci 
        { 
            get { return _cpuSpec; }
            set 
            { 
                if(_cpuSpec != value)
                {
                    _cpuSpec = value; 
                    OnCPUSpeciChanged(); 
                }
            }
        }

        /// <summary>
        /// This is also a reference check, and Motherboard raises no events of its own. Editing
        /// Name or Manufacturer in place notifies nobody; assign a new instance to raise
        /// MotherboardInfoChanged.
        /// </summary>
        public Motherboard MotherboardInfo
        {
            get { return motherboardInfo; }
            set
            {
                if (motherboardInfo != value)
                {
                    motherboardInfo = value;
                    OnMotherboardInfoChanged();
                }
            }
        }

        /// <summary>
        /// Strings compare by content, so a different string with the same text raises nothing.
        /// </summary>
        internal string WindowsVersion 
        {
            get { return _WindowsVersion; }
            set 
            {
                if(_WindowsVersion != value)
                {
                    _WindowsVersion = value; 
                    OnWindowsVersionChanged(); 
                }
            }
        }

        /// <summary>
        /// This is a reference check: a new OsImage with identical text still raises OSInfoChanged.
        /// </summary>
        internal OsImage OSInformation 
        {
            get { return _OS; }
            set 
            { 
                if(_OS != value)
                {
                    _OS = value; 
                    OnOSInfoChanged(); 
                }
            }
        }

        internal string BitArchitecture
        {
            get { return _bitArchitecture; }
            set
            {
                if(_bitArchitecture != value)
                {
                    _bitArchitecture = value; 
                    OnBitArchitectureChanged(); 
                }
            }
        }
        
        internal string TcVersion 
        {
            get { return _tcVersion; }
            set 
            { 
                if(_tcVersion != value)
                {
                    _tcVersion = value; 
                    OnTcVersionChanged(); 
                }
            }
        }

        /// <summary>
        /// This uses whatever != AmsNetId defines; for a type without its own operator it is a
        /// reference check.
        /// </summary>
        internal AmsNetId AmsNetId
        {
            get { return _amsNetId; }
            set
            { 
                if(_amsNetId != value)
                {
                    _amsNetId = value; 
                    OnAmsNetIdChanged(); 
                }
            }
        }

        internal string Name 
        {
            get { return _name; }
            set 
            { 
                if(_name != value)
                {
                    _name = value; 
                    OnNameChanged(); 
                }
            }
        }

        /// <summary>
        /// RamListChanged fires only when the whole collection is replaced. Adding or removing
        /// modules raises the collection's CollectionChanged instead, so a listener that must see
        /// both has to watch both.
        /// </summary>
        public ObservableCollection<RAM> RamList
        {
            get { return ramList; }
            set
            {
                if(ramList != value)
                {
                    ramList = value;
                    OnRamListChanged();
                }
            }
        }

        /// <summary>
        /// As with RamList, only replacing the collection raises MemoryListChanged; item edits go
        /// through CollectionChanged.
        /// </summary>
        public ObservableCollection<Memory> MemoryList
        {
            get { return memoryList; }
            set
            {
                if (memoryList != value)
                {
                    memoryList = value;
                    OnMemoryListChanged();
                }
            }
        }

        internal string Admin
        {
            get { return _admin; }
            set
            {
                if (_admin != value)
                {
                    _admin = value;
                    OnAdminChanged();
                }
            }
        }

        /// <summary>
        /// Bool comparison by value: setting the same flag twice raises one event.
        /// </summary>
        internal bool LocalServer
        {
            get { return _localServer; }
            set
            {
                if (_localServer != value)
                {
                    _localServer = value;
                    OnLocalServerChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when [memory list changed].
        /// </summary>
        public event EventHandler MemoryListChanged;

        /// <summary>
        /// Occurs when [ram list changed].
        /// </summary>
        public event EventHandler RamListChanged;

        /// <summary>
        /// Occurs when [motherboard information changed].
        /// </summary>
        public event EventHandler MotherboardInfoChanged;

        /// <summary>
        /// Occurs when [CPU speci changed].
        /// </summary>
        public event EventHandler CPUSpeciChanged;

        /// <summary>
        /// Occurs when [OS info changed].
        /// </summary>
        public event EventHandler OSInfoChanged;

        /// <summary>
        /// Occurs when [windows version changed].
        /// </summary>
        public event EventHandler WindowsVersionChanged;

        /// <summary>
        /// Occurs when [bit architecture changed].
        /// </summary>
        public event EventHandler BitArchitectureChanged;

        /// <summary>
        /// Occurs when [tc version changed].
        /// </summary>
        public event EventHandler TcVersionChanged;

        /// <summary>
        /// Occurs when [scope version changed].
        /// </summary>
        public event EventHandler ScopeVersionChanged;

        /// <summary>
        /// Occurs when [scope server version changed].
        /// </summary>
        public event EventHandler ScopeServerVersionChanged;

        /// <summary>
        /// Occurs when [ams net id changed].
        /// </summary>
        public event EventHandler AmsNetIdChanged;

        /// <summary>
        /// Occurs when [name changed].
        /// </summary>
        public event EventHandler NameChanged;

        /// <summary>
        /// Occurs when [ram changed].
        /// </summary>
        public event EventHandler RamChanged;

        /// <summary>
        /// Occurs when [admin changed].
        /// </summary>
        public event EventHandler AdminChanged;

        /// <summary>
        /// Occurs when [local server changed].
        /// </summary>
        public event EventHandler LocalServerChanged;

        /// <summary>
        /// Raises the <see cref="E:MemoryListChanged"/> event.
        /// </summary>
        protected internal virtual void OnMemoryListChanged()
        {
            // An event with no handlers is null, so raising is skipped instead of throwing.
            if (MemoryListChanged != null)
            {
                MemoryListChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:RamListChanged"/> event.
        /// </summary>
        protected internal virtual void OnRamListChanged()
        {
            if (RamListChanged != null)
            {
                RamListChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:CPUSpeciChanged"/> event.
        /// </summary>
        protected internal virtual void OnCPUSpeciChanged()
        {
            if (CPUSpeciChanged != null)
            {
                CPUSpeciChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:MotherboardInfoChanged"/> event.
        /// </summary>
        protected internal virtual void OnMotherboardInfoChanged()
        {
            if (MotherboardInfoChanged != null)
            {
                MotherboardInfoChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:OSInfoChanged"/> event.
        /// </summary>
        protected internal virtual void OnOSInfoChanged()
        {
            if (OSInfoChanged != null)
            {
                OSInfoChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:WindowsVersionChanged"/> event.
        /// </summary>
        protected internal virtual void OnWindowsVersionChanged()
        {
            if (WindowsVersionChanged != null)
            {
                WindowsVersionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:BitArchitectureChanged"/> event.
        /// </summary>
        protected internal virtual void OnBitArchitectureChanged()
        {
            if (BitArchitectureChanged != null)
            {
                BitArchitectureChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:TcVersionChanged"/> event.
        /// </summary>
        protected internal virtual void OnTcVersionChanged()
        {
            if (TcVersionChanged != null)
            {
                TcVersionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:ScopeVersionChanged"/> event.
        /// </summary>
        protected internal virtual void OnScopeVersionChanged()
        {
            if (ScopeVersionChanged != null)
            {
                ScopeVersionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:ScopeServerVersionChanged"/> event.
        /// </summary>
        protected internal virtual void OnScopeServerVersionChanged()
        {
            if (ScopeServerVersionChanged != null)
            {
                ScopeServerVersionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:AmsNetIdChanged"/> event.
        /// </summary>
        protected internal virtual void OnAmsNetIdChanged()
        {
            if (AmsNetIdChanged != null)
            {
                AmsNetIdChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:NameChanged"/> event.
        /// </summary>
        protected internal virtual void OnNameChanged()
        {
            if (NameChanged != null)
            {
                NameChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:RamChanged"/> event.
        /// </summary>
        protected internal virtual void OnRamChanged()
        {
            if (RamChanged != null)
            {
                RamChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:AdminChanged"/> event.
        /// </summary>
        protected internal virtual void OnAdminChanged()
        {
            if (AdminChanged != null)
            {
                AdminChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:LocalServerChanged"/> event.
        /// </summary>
        protected internal virtual void OnLocalServerChanged()
        {
            if (LocalServerChanged != null)
            {
                LocalServerChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Operating system image details as five text fields. Only code in this assembly can set
        /// them.
        /// </summary>
        internal class OsImage
        {
            #region Properties

            public string ImageDevice { get; internal set; }

            public string ImageVersion { get; internal set; }

            public string ImageLevel { get; internal set; }

            public string OsName { get; internal set; }

            public string OsVersion { get; internal set; }

            #endregion Properties

            /// <summary>
            /// Initializes a new instance of the <see cref="OsImage"/> class.
            /// </summary>
            /// <param name="imageDevice">The device of the image.</param>
            /// <param name="imageVersion">The version of the image.</param>
            /// <param name="imageLevel">The level of the image.</param>
            /// <param name="osName">The name of the operating system.</param>
            /// <param name="osVersion">The version of the operating system.</param>
            public OsImage(string imageDevice, string imageVersion, string imageLevel, string osName, string osVersion)
            {
                ImageDevice = imageDevice;
                ImageVersion = imageVersion;
                ImageLevel = imageLevel;
                OsName = osName;
                OsVersion = osVersion;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="OsImage"/> class.
            /// </summary>
            /// <param name="tTypeNode">The t type node.</param>
            public OsImage(XmlNode tTypeNode)
            {
                // A null node leaves every field as an empty string rather than null, so the
                // fields can be printed without null checks.
                if (tTypeNode != null)
                {
                    // Fields are taken by position, not by element name. The node needs at least
                    // five children in this order: device, version, level, OS name, OS version.
                    // Comment nodes, or whitespace kept by the document, count as children and
                    // shift the mapping. An index past the end yields null, and reading InnerText
                    // from it throws.
                    ImageDevice = tTypeNode.ChildNodes[0].InnerText;
                    ImageVersion = tTypeNode.ChildNodes[1].InnerText;
                    ImageLevel = tTypeNode.ChildNodes[2].InnerText;
                    OsName = tTypeNode.ChildNodes[3].InnerText;
                    OsVersion = tTypeNode.ChildNodes[4].InnerText;
                }
                else
                {
                    ImageDevice = String.Empty;
                    ImageVersion = String.Empty;
                    ImageLevel = String.Empty;
                    OsName = String.Empty;
                    OsVersion = String.Empty;
                }
            }
        }

        /// <summary>
        /// Processor details. Setters are internal, and each raises its own event only when the
        /// value changes.
        /// </summary>
        internal class CPUSpec
        {
            #region Methods

            string _name;

            string _version;

            string _architecture;

            public string Name
            {
                get { return _name; }
                internal set
                {
                    if (_name != value)
                    {
                        _name = value;
                        OnNameChanged();
                    }
                }
            }

            /// <summary>
            /// Gets the version.
            /// </summary>
            /// <value>
            /// The version.
            /// </value>
            public string Version
            {
                get { return _version; }
                internal set
                {
                    if (_version != value)
                    {
                        _version = value;
                        OnVersionChanged();
                    }
                }
            }

            /// <summary>
            /// Gets the architecture.
            /// </summary>
            /// <value>
            /// The architecture.
            /// </value>
            public string Architecture
            {
                get { return _architecture; }
                internal set
                {
                    if (_architecture != value)
                    {
                        _architecture = value;
                        OnArchitectureChanged();
                    }
                }
            }

            /// <summary>
            /// Occurs when [name changed].
            /// </summary>
            public event EventHandler NameChanged;

            /// <summary>
            /// Occurs when [version changed].
            /// </summary>
            public event EventHandler VersionChanged;

            /// <summary>
            /// Occurs when [architecture changed].
            /// </summary>
            public event EventHandler ArchitectureChanged;

            /// <summary>
            /// Raises the <see cref="E:NameChanged"/> event.
            /// </summary>
            protected internal virtual void OnNameChanged()
            {
                if (NameChanged != null)
                {
                    NameChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Raises the <see cref="E:VersionChanged"/> event.
            /// </summary>
            protected internal virtual void OnVersionChanged()
            {
                if (VersionChanged != null)
                {
                    VersionChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Raises the <see cref="E:ArchitectureChanged"/> event.
            /// </summary>
            protected internal virtual void OnArchitectureChanged()
            {
                if (ArchitectureChanged != null)
                {
                    ArchitectureChanged(this, EventArgs.Empty);
                }
            }

            #endregion Methods
        }

        /// <summary>
        /// Plain data with no notification: edits to an item show up only when the list is read
        /// again.
        /// </summary>
        internal class RAM
        {
            public ulong Size { get; set; }

            public int Speed { get; set; }

            public string Manufacturer { get; set; }
        }

        internal class Motherboard
        {
            public string Name { get; set; }

            public string Manufacturer { get; set; }
        }

        /// <summary>
        /// Size and FreeSpace are int, so they hold at most 2,147,483,647 in whatever unit is
        /// stored, while RAM.Size is ulong.
        /// </summary>
        internal class Memory
        {
            public string DeviceID { get; set; }

            public string Model { get; set; }

            public int Size { get; set; }

            public int FreeSpace { get; set; }

            public string Type { get; set; }
        }
    }
}
