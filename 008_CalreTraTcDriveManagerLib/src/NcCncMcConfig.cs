/*
 * Manages the NC, CNC and MC axis parts of a TwinCAT System Manager project. The constructor finds
 * the NC and CNC root items once. The ADS client properties connect lazily to ports derived from
 * the target net id. The axis methods work on tree item paths joined with '^' and change an axis
 * by writing XML through EnsureConsumeXml. Finding the axis linked to an EtherCAT I/O channel
 * first follows the I/O item's recorded LinkedAxis entry and then scans the NC, CNC and MC axis
 * folders, checking each axis's stored IoItem path and channel. Errors are passed to WriteReport,
 * so callers get null, false or an unchanged tree instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// The NC/CNC configuration behavior.
    /// </summary>
    public class NcCncMcConfig : DMReportable, IDisposable
    {
        /// <summary>
        /// Set only by the constructor. When it is null, most methods skip their work and return
        /// null, an empty result or Unknown, and InitReset takes its dispose branch.
        /// </summary>
        private TcSysManager sysMan = null;

        /// <summary>
        /// "sercos based axis"
        /// </summary>
        private const string NcAxisDef_AxisIoType_Sercos = "Sercos";
        /// <summary>
        /// "CANopen based axis"
        /// </summary>
        private const string NcAxisDef_AxisIoType_CANopenDS402 = "CANopen-DS402";
        /// <summary>
        /// "CoE measuring device"
        /// </summary>
        private const string NcAxisDef_AxisIoType_MDP703 = "MDP-703";

        /// <summary>
        /// "Unknown	Sercos Drive	0"
        /// </summary>
        private const string McAxisDef_AxisIoType_Sercos = "Sercos Drive";
        /// <summary>
        /// "Unknown	CANopen CiA DS402 Drive	1"
        /// </summary>
        private const string McAxisDef_AxisIoType_CANopenDS402 = "CANopen CiA DS402 Drive";
        /// <summary>
        /// "Unknown	MDP-703	2"
        /// </summary>
        private const string McAxisDef_AxisIoType_MDP703 = "MDP-703";
        /// <summary>
        /// "Unknown	Analog Load Sensor	5"
        /// </summary>
        private const string McAxisDef_AxisIoType_AnalogLoadSensor = "Analog Load Sensor";

        /// <summary>
        /// Looked up once in the constructor from the "TICC" root name. It may be null, and
        /// GetCncAxesRoot then falls back to fixed paths.
        /// </summary>
        private TcSmTreeItem cncRootItem = null;
        /// <summary>
        /// Looked up once in the constructor from the "TINC" root name. The NC and MC axis roots,
        /// the MC project list and new NC-task creation all start from this item.
        /// </summary>
        private TcSmTreeItem ncRootItem = null;
        /// <summary>
        /// Set by CheckIfHasMC to whether the TcNc3.tmc module description file exists under the
        /// TwinCAT install path.
        /// </summary>
        private bool hasTcNc3Module;
        /// <summary>
        /// Set once the module file has been parsed, so CheckIfHasMC loads the XML at most once per
        /// instance even if it is called again.
        /// </summary>
        private bool checkedTComMcAxisObj;
        /// <summary>
        /// Each of the three ADS clients is created on first access through its property, moved to
        /// a new address by InitReset, and released by Dispose.
        /// </summary>
        private TcDM2Ads ncAdsClient = null;
        private TcDM2Ads cncAdsClient = null;
        private TcDM2Ads mcAdsClient = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sysMan">TcSysManager Interface</param>
        ///  <param name="reporter">Messages Interface</param>
        public NcCncMcConfig(TcSysManager sysMan, Privalix.TcDriveCommon.ITcDriveReporter reporter) : base(reporter)
        {
            // The reporter goes to the base class, which supplies WriteReport and Reporter for the
            // error paths below.
            this.sysMan = sysMan;
            if (sysMan != null)
            {
                ncRootItem = sysMan.LookupTreeItem(NcCncMcConfig.NcCncRootName_NC);
                // HasNC is true only when the lookup returned an item with a non-empty PathName;
                // the null-conditional turns a missing item into false rather than an exception.
                HasNC = (!string.IsNullOrEmpty(ncRootItem?.PathName)) ? true : false;
                cncRootItem = sysMan.LookupTreeItem(NcCncMcConfig.NcCncRootName_CNC);
                // HasCNC uses the same rule. InitCncAdsClient checks it, so no CNC client is ever
                // created for a project without a TICC root.
                HasCNC = (!string.IsNullOrEmpty(cncRootItem?.PathName)) ? true : false;
            }
        }

        /// <summary>
        /// Interface method.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: the managed clients are released in Dispose(true), and
            // finalization is suppressed because there is nothing left for a finalizer to do.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The clients are released only when called with true. The fields are not set to null
            // here, unlike in InitReset's dispose branch.
            if (disposing)
            {
                if (ncAdsClient != null)
                {
                    ncAdsClient.Dispose();
                }
                if (cncAdsClient != null)
                {
                    cncAdsClient.Dispose();
                }
                if (mcAdsClient != null)
                {
                    mcAdsClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Checks if the project has the TcMC3 module.
        /// </summary>
        private void CheckIfHasMC()
        {
            // Any exception, including a malformed module file, is swallowed without a report.
            // HasMC then keeps its previous value, which starts as false.
            try
            {
                // The module path is the install path from the registry plus a fixed relative file
                // name. hasTcNc3Module follows whether that file exists.
                string tcmodulesprofilepath = TcBaseData.TcRegistry.Tc3InstallPath + @"\Config\Modules\TcNc3.tmc";
                hasTcNc3Module = (!string.IsNullOrEmpty(tcmodulesprofilepath) && System.IO.File.Exists(tcmodulesprofilepath)) ? true : false;
                // The XML is parsed only while the file exists and has not been parsed yet, so
                // later calls only refresh hasTcNc3Module.
                if (hasTcNc3Module && !checkedTComMcAxisObj)
                {
                    //TComMcAxisObj
                    var xmlDoc = System.Xml.Linq.XDocument.Load(tcmodulesprofilepath);
                    // Looks for a Modules/Module element whose TcSmClass attribute equals
                    // "TComMcAxisObj" ignoring case. A missing Modules element or attribute gives
                    // null through the null-conditionals instead of throwing.
                    var mcobj = xmlDoc.Root.Element("Modules")?.Elements("Module")?.FirstOrDefault(m => string.Compare(m.Attribute("TcSmClass")?.Value, "TComMcAxisObj", true) == 0);
                    HasMC = (mcobj != null) ? true : false;
                    // Marked as checked even when no matching module was found, so a negative
                    // result is also final for this instance.
                    checkedTComMcAxisObj = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Gets if the project has a NC.
        /// </summary>
        public bool HasNC { get; private set; } = false;

        /// <summary>
        /// Gets if the project has a CNC.
        /// </summary>
        public bool HasCNC { get; private set; } = false;

        /// <summary>
        /// Gets if the project has a MC.
        /// </summary>
        public bool HasMC { get; private set; } = false;

        /// <summary>
        /// initializes the reset.
        /// </summary>
        internal void InitReset()
        {
            // Re-targets clients that already exist to the current target net id and never creates
            // new ones. A client that was never requested stays null.
            try
            {
                if (sysMan != null)
                {
                    if (ncAdsClient != null)
                    {
                        // The address is recomputed from sysMan's current target, so a change of
                        // target system between calls is picked up here.
                        TwinCAT.Ads.AmsAddress tAdsAddr = GetAmsAddress(NcCncMcAxisType.NC);
                        if (tAdsAddr != null)
                        {
                            // The client is reconnected only when its address differs: it is
                            // disconnected first if it is connected, then connected to the new
                            // address, waiting up to 5000 ms.
                            if (ncAdsClient.Address != tAdsAddr)
                            {
                                if (ncAdsClient.IsConnected)
                                {
                                    ncAdsClient.Disconnect();
                                }
                                ncAdsClient.Connect(tAdsAddr).Wait(5000);
                            }
                        }
                        else
                        {
                            // When no address can be built, for example because the target net id
                            // is empty, the client is disconnected but kept, so a later InitReset
                            // with a valid target can reconnect it.
                            if (ncAdsClient.IsConnected)
                            {
                                ncAdsClient.Disconnect();
                            }
                        }
                    }

                    if (cncAdsClient != null)
                    {
                        TwinCAT.Ads.AmsAddress tAdsAddr = GetAmsAddress(NcCncMcAxisType.CNC);
                        if (tAdsAddr != null)
                        {
                            if (cncAdsClient.Address != tAdsAddr)
                            {
                                if (cncAdsClient.IsConnected)
                                {
                                    cncAdsClient.Disconnect();
                                }
                                cncAdsClient.Connect(tAdsAddr).Wait(5000);
                            }
                        }
                        else
                        {
                            if (cncAdsClient.IsConnected)
                            {
                                cncAdsClient.Disconnect();
                            }
                        }
                    }

                    if (mcAdsClient != null)
                    {
                        TwinCAT.Ads.AmsAddress tAdsAddr = GetAmsAddress(NcCncMcAxisType.MC);
                        if (tAdsAddr != null)
                        {
                            if (mcAdsClient.Address != tAdsAddr)
                            {
                                if (mcAdsClient.IsConnected)
                                {
                                    mcAdsClient.Disconnect();
                                }
                                mcAdsClient.Connect(tAdsAddr).Wait(5000);
                            }
                        }
                        else
                        {
                            if (mcAdsClient.IsConnected)
                            {
                                mcAdsClient.Disconnect();
                            }
                        }
                    }

                }
                else
                {
                    // Without a System Manager the clients are disposed and set to null, so a
                    // later Dispose call skips them instead of disposing them a second time.
                    if (ncAdsClient != null)
                    {
                        ncAdsClient.Dispose();
                        ncAdsClient = null;
                    }

                    if (cncAdsClient != null)
                    {
                        cncAdsClient.Dispose();
                        cncAdsClient = null;
                    }

                    if (mcAdsClient != null)
                    {
                        mcAdsClient.Dispose();
                        mcAdsClient = null;
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc); }
        }

        /// <summary>
        /// Builds the ADS address for a subsystem on the target net id: NC uses port R0_NCSAF, MC
        /// uses R0_TComServerTask and CNC uses CncAds.CNC_PORT_GEO. It returns null when the net id
        /// is empty or the type is Unknown.
        /// </summary>
        private TwinCAT.Ads.AmsAddress GetAmsAddress(NcCncMcAxisType ncCncAxisType)
        {
            string tcTargetNode = sysMan?.GetTargetNetId();
            if (!string.IsNullOrEmpty(tcTargetNode))
            {
                if (ncCncAxisType == NcCncMcAxisType.NC)
                {
                    return new TwinCAT.Ads.AmsAddress(tcTargetNode, TwinCAT.Ads.AmsPort.R0_NCSAF);
                }
                else if (ncCncAxisType == NcCncMcAxisType.MC)
                {
                    return new TwinCAT.Ads.AmsAddress(tcTargetNode, TwinCAT.Ads.AmsPort.R0_TComServerTask);
                }
                else if (ncCncAxisType == NcCncMcAxisType.CNC)
                {
                    return new TwinCAT.Ads.AmsAddress(tcTargetNode, (int)CncAds.CNC_PORT_GEO);
                }
            }
            return null;
        }

        /// <summary>
        /// Read-only property. Gets the NC ADS client.
        /// </summary>
        public TcDM2Ads NcTcAdsClient
        {
            // Every read first tries lazy creation, so the result can still be null when no
            // address could be built or construction failed.
            get
            {
                InitNcAdsClient();
                return ncAdsClient;
            }
        }

        /// <summary>
        /// Unlike the CNC and MC variants, the NC client is created without checking HasNC; only a
        /// System Manager and a resolvable address are needed.
        /// </summary>
        private void InitNcAdsClient()
        {
            try
            {
                // A client is created only once. Later reads return the same instance even if it
                // has been disconnected, and reconnecting is left to InitReset.
                if (ncAdsClient == null)
                {
                    if (sysMan != null)
                    {
                        TwinCAT.Ads.AmsAddress tAdsAddr = GetAmsAddress(NcCncMcAxisType.NC);
                        if (tAdsAddr != null)
                        {
                            ncAdsClient = new TcDM2Ads();
                            // The field is assigned before Connect, so the client is kept even if
                            // the connection fails. Wait(5000) returns false on timeout, and that
                            // result is ignored. A fault inside the connect task is raised as
                            // AggregateException and reported by the catch.
                            ncAdsClient.Connect(tAdsAddr).Wait(5000);
                        }
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc); }
        }

        /// <summary>
        /// Read-only property. Gets the CNC ADS client.
        /// </summary>
        public TcDM2Ads CncTcAdsClient
        {
            get
            {
                InitCncAdsClient();
                return cncAdsClient;
            }
        }

        private void InitCncAdsClient()
        {
            try
            {
                // The CNC client exists only when the constructor found a TICC root with a path
                // name.
                if (HasCNC)
                {
                    if (cncAdsClient == null)
                    {
                        if (sysMan != null)
                        {
                            TwinCAT.Ads.AmsAddress tAdsAddr = GetAmsAddress(NcCncMcAxisType.CNC);
                            if (tAdsAddr != null)
                            {
                                cncAdsClient = new TcDM2Ads();
                                cncAdsClient.Connect(tAdsAddr).Wait(5000);
                            }
                        }
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc); }
        }

        /// <summary>
        /// Read-only property. Gets the MC ADS client.
        /// </summary>
        public TcDM2Ads McTcAdsClient
        {
            get
            {
                InitMcAdsClient();
                return mcAdsClient;
            }
        }

        private void InitMcAdsClient()
        {
            try
            {
                // The MC client depends on HasMC, which only CheckIfHasMC sets to true. While
                // HasMC is false this property returns null.
                if (HasMC)
                {
                    if (mcAdsClient == null)
                    {
                        if (sysMan != null)
                        {
                            TwinCAT.Ads.AmsAddress tAdsAddr = GetAmsAddress(NcCncMcAxisType.MC);
                            if (tAdsAddr != null)
                            {
                                mcAdsClient = new TcDM2Ads();
                                mcAdsClient.Connect(tAdsAddr).Wait(5000);
                            }
                        }
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc); }
        }

        /// <summary>
        /// Gets the short name.
        /// </summary>
        /// <param name="ncCncItemPathName"></param>
        /// <returns></returns>
        public static string GetNcCncAxisShortName(string ncCncItemPathName)
        {
            // Returns the last '^'-separated segment of an NC or CNC path that has at least three
            // segments. "TINC^NC-Task 1^Axes^Axis 1" gives "Axis 1". "TINC^NC-Task 1" has only two
            // segments and gives an empty string, as do null input and any other root.
            string shortName = string.Empty;
            if (!string.IsNullOrEmpty(ncCncItemPathName))
            {
                if (ncCncItemPathName.StartsWith(NcCncRootName_NC) || ncCncItemPathName.StartsWith(NcCncRootName_CNC))
                {
                    // Split keeps empty segments, so a doubled '^' still counts toward the
                    // three-segment minimum.
                    string[] tParts = ncCncItemPathName.Split(new char[] { '^' });
                    if (tParts != null && tParts.Length > 2)
                    {
                        shortName = tParts.LastOrDefault();
                    }
                }
            }
            return shortName;
        }

        /// <summary>
        /// Gets the ncCnc Axis type.
        /// </summary>
        /// <param name="smTreeItem"></param>
        /// <param name="mcproject"></param>
        /// <returns></returns>
        public NcCncMcAxisType GetNcCncMcAxisType(TcSmTreeItem smTreeItem, out string mcproject)
        {
            // mcproject is set only when MC is returned. In every other case the caller receives
            // null.
            mcproject = null;
            if (!string.IsNullOrEmpty(smTreeItem?.PathName))
            {
                if (smTreeItem.PathName.StartsWith(NcCncRootName_NC))
                {
                    // MC axes also live under the TINC root, so the second-level item decides. For
                    // "TINC^MC Project1^Axes^Axis 1", "TINC^MC Project1" is looked up; if its
                    // ItemType is TREEITEMTYPE_NC3DEF the result is MC with project "MC Project1",
                    // otherwise it is NC.
                    string[] tParts = smTreeItem.PathName.Split(new char[] { '^' });
                    if (tParts != null && tParts.Length > 1)
                    {
                        string mctreepath = tParts[0] + "^" + tParts[1];
                        TcSmTreeItem mcItem = sysMan?.LookupTreeItem(mctreepath);
                        if (mcItem != null && mcItem.ItemType == TREEITEMTYPE_NC3DEF)
                        {
                            mcproject = mcItem.Name;
                            return NcCncMcAxisType.MC;
                        }
                    }
                    // A TINC path with a single segment, or with no System Manager to check
                    // against, is classified as NC.
                    return NcCncMcAxisType.NC;
                }
                else if (smTreeItem.PathName.StartsWith(NcCncRootName_CNC))
                {
                    return NcCncMcAxisType.CNC;
                }
            }
            return NcCncMcAxisType.Unknown;
        }

        /// <summary>
        /// Gets the linked axis.
        /// </summary>
        /// <param name="ioItemPath"></param>
        /// <param name="nChan"></param>
        /// <returns></returns>
        public LinkedNcCncMcItem GetLinkedNcCncMcAxis(string ioItemPath, int nChan)
        {
            // Wraps the found tree item with its axis type and MC project name. Returns null when
            // no linked axis exists, so callers can use ?.SmTreeItem.
            TcSmTreeItem smNcCncMcAxis = InternalGetLinkedNcCncMcAxis(ioItemPath, nChan);
            if (smNcCncMcAxis != null)
            {
                var axisType = GetNcCncMcAxisType(smNcCncMcAxis, out string mcproject);
                return new LinkedNcCncMcItem() { SmTreeItem = smNcCncMcAxis, NcCncMcAxisType = axisType, MCProject = mcproject };
            }
            return null;
        }

        /// <summary>
        /// Gets the linked axis.
        /// </summary>
        /// <param name="ioItemPath"></param>
        /// <param name="nChan"></param>
        /// <returns></returns>
        private TcSmTreeItem InternalGetLinkedNcCncMcAxis(string ioItemPath, int nChan)
        {
            // Uses two strategies in order. First it follows the LinkedAxis entry stored on the
            // I/O item for channel nChan. Then, for some devices and protocols, it scans every NC,
            // CNC and MC axis for one whose IoItem points back at this I/O item and channel. The
            // first validated match wins.
            try
            {
                if (sysMan != null)
                {
                    if (!string.IsNullOrEmpty(ioItemPath))
                    {
                        TcSmTreeItem tcSmTreeItem = sysMan.LookupTreeItem(ioItemPath);
                        if (tcSmTreeItem != null)
                        {
                            var tItem = tcSmTreeItem.GetTreeItem();
                            if (tItem != null)
                            {
                                // The protocol type decides both which axis IoItem field is
                                // compared and how the channel is matched in
                                // ValidateLinkedNcCncAxisIoItem.
                                EcProtocolType ecProtocolType = TwinCATLogic.TryGetProtocolType(tItem, Reporter);
                                string tIoModuleId = tItem.EtherCAT?.Slave?.Info?.ProductRevision;
                                // When ProductRevision is empty, the module id is built from the
                                // EtherCAT product code, revision, serial number and vendor id. It
                                // is used only for the prefix test below.
                                if (string.IsNullOrEmpty(tIoModuleId))
                                {
                                    var tInfo = tItem.EtherCAT?.Slave?.Info;
                                    if (tInfo != null)
                                    {
                                        tIoModuleId = Tc2AIWrapper.PrivalixProducts.ConvertProductCodeToString(tInfo.ProductCode, tInfo.RevisionNo, tInfo.SerialNo, tInfo.VendorId);
                                    }
                                }
                                if (tItem.EtherCAT != null && tItem.EtherCAT.LinkedAxis != null)
                                {
                                    // Only the first LinkedAxis entry with a matching channel is
                                    // considered. Its target is still validated, so an entry whose
                                    // axis no longer points at this I/O item falls through to the
                                    // scan.
                                    var tLinkedAxis = tItem.EtherCAT.LinkedAxis.FirstOrDefault(l => l.Chn == nChan);
                                    if (tLinkedAxis != null)
                                    {
                                        string tLinkName = tLinkedAxis.Value;
                                        if (!string.IsNullOrEmpty(tLinkName))
                                        {
                                            var smTreeItem = sysMan.LookupTreeItem(tLinkName);
                                            if (smTreeItem != null)
                                            {
                                                if (ValidateLinkedNcCncAxisIoItem(smTreeItem, ecProtocolType, tItem, nChan))
                                                {
                                                    return smTreeItem;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The scan runs only for module ids starting with "E" or "AMI" and
                                // only for the CoE DS402, MDP742 and MDP703 protocols. Any other
                                // device is found only through its LinkedAxis entry.
                                if (!string.IsNullOrEmpty(tIoModuleId))
                                {
                                    if (System.Text.RegularExpressions.Regex.IsMatch(tIoModuleId, "^E") || System.Text.RegularExpressions.Regex.IsMatch(tIoModuleId, "^AMI"))
                                    {
                                        if (ecProtocolType == EcProtocolType.CoE_DS402 || ecProtocolType == EcProtocolType.CoE_MDP742 || ecProtocolType == EcProtocolType.CoE_MDP703)
                                        {
                                            //search NC
                                            for (int nLoop = 0; nLoop < 2; nLoop++)
                                            {
                                                TcSmTreeItem axisRoot = null;
                                                if (nLoop == 0)
                                                {
                                                    axisRoot = GetNcAxesRoot();
                                                }
                                                else if (nLoop == 1)
                                                {
                                                    axisRoot = GetCncAxesRoot();
                                                }
                                                if (axisRoot != null)
                                                {
                                                    var smNcCncMcAxis = LookupNcCncMcAxis(axisRoot, ecProtocolType, tItem, nChan);
                                                    if (smNcCncMcAxis != null)
                                                    {
                                                        return smNcCncMcAxis;
                                                    }
                                                }
                                            }
                                            //search MC
                                            if (HasMC)
                                            {
                                                var mcprojects = GetAllMCProjects();
                                                if (mcprojects != null)
                                                {
                                                    foreach (var mcproject in mcprojects)
                                                    {
                                                        var axis_root = GetMCAxesRoot(mcproject);
                                                        if (axis_root != null)
                                                        {
                                                            var smNcCncMcAxis = LookupNcCncMcAxis(axis_root, ecProtocolType, tItem, nChan);
                                                            if (smNcCncMcAxis != null)
                                                            {
                                                                return smNcCncMcAxis;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc, ioItemPath); }
            return null;
        }

        /// <summary>
        /// Looks up the ncCnc axis.
        /// </summary>
        /// <param name="nccncAxisRootOrFolder"></param>
        /// <param name="ioItem"></param>
        /// <param name="nChan"></param>
        /// <returns></returns>
        private TcSmTreeItem LookupNcCncMcAxis(TcSmTreeItem nccncAxisRootOrFolder, EcProtocolType protocalType, TcBaseData.TreeItem ioTreeItem, int nChan)
        {
            // Depth-first search of an axes root. Children of type 22, 403 or TREEITEMTYPE_NC3AXES
            // are treated as axes and validated; type 0 children are treated as folders and
            // searched recursively; all other types are skipped. The first match in child order is
            // returned, or null.
            var childs = nccncAxisRootOrFolder.GetChilds();
            foreach (var tcSmTreeItem in childs)
            {
                if (tcSmTreeItem.ItemType == 22 || tcSmTreeItem.ItemType == 403 || tcSmTreeItem.ItemType == TREEITEMTYPE_NC3AXES)
                {
                    if (ValidateLinkedNcCncAxisIoItem(tcSmTreeItem, protocalType, ioTreeItem, nChan))
                    {
                        return tcSmTreeItem;
                    }
                }
                else if (tcSmTreeItem.ItemType == 0)
                {
                    var smItem = LookupNcCncMcAxis(tcSmTreeItem, protocalType, ioTreeItem, nChan);
                    if (smItem != null)
                    {
                        return smItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Check if the item has valid link to the target io item.
        /// </summary>
        /// <param name="nccncAxis"></param>
        /// <param name="ioItem"></param>
        /// <param name="nChan"></param>
        /// <returns></returns>
        private bool ValidateLinkedNcCncAxisIoItem(TcSmTreeItem nccncAxis, EcProtocolType protocalType, TcBaseData.TreeItem ioTreeItem, int nChan)
        {
            // Reads the axis's I/O reference from whichever definition exists, checked in the
            // order NcAxisDef, IsgAxisDef, McAxis. It returns true only when that reference names
            // ioTreeItem's path and the channel rule for the protocol holds.
            var tItem = nccncAxis.GetTreeItem();
            if (tItem != null && ioTreeItem != null)
            {
                TcBaseData.IOItemType tIOItem = null;
                if (tItem.NcAxisDef != null)
                {
                    tIOItem = tItem.NcAxisDef.IoItem;
                }
                else if (tItem.IsgAxisDef != null)
                {
                    tIOItem = tItem.IsgAxisDef.IoItem;
                    if (protocalType == EcProtocolType.CoE_MDP703)
                    {
                        // For MDP703 a CNC axis stores its drive-side link in IoItemDrv, since
                        // LinkNcCncMcAxis writes both IoItemEnc and IoItemDrv for that protocol,
                        // so IoItemDrv is compared instead of IoItem.
                        tIOItem = tItem.IsgAxisDef.IoItemDrv;
                    }
                }
                else if (tItem.McAxis != null)
                {
                    tIOItem = tItem.McAxis.IoItem;
                }

                if (tIOItem != null)
                {
                    string ioItemPath = ioTreeItem.PathName;
                    // The path comparison is an exact, case-sensitive string equality.
                    if (tIOItem.PathName == ioItemPath)
                    {
                        bool bMatchChannel = false;
                        if (protocalType == EcProtocolType.CoE_MDP742 || protocalType == EcProtocolType.CoE_MDP703)
                        {
                            var tMDP742ChannelInfor = ioTreeItem.EtherCAT?.Slave?.Mailbox?.CoE?.Profile?.ChannelInfo;
                            if (tMDP742ChannelInfor != null)
                            {
                                var firstOneWithGroup = tMDP742ChannelInfor.FirstOrDefault(c => c.ChannelGroupSpecified == true);

                                // When no ChannelInfo entry has a group number, channels are
                                // grouped by their display name in culture 1033, and only groups
                                // containing a Drv or STM profile entry count. For example,
                                // entries named A, A, B, B where both A and B include a Drv entry
                                // give 2 groups, so nChan 0 or 1 matches and nChan 2 does not.
                                if (firstOneWithGroup == null)
                                {
                                    // This branch checks that the stored channel is below the
                                    // ChannelInfo count and that nChan is within range, but it
                                    // does not compare nChan with the stored channel.
                                    if (tMDP742ChannelInfor.Count() > tIOItem.Channel)
                                    {
                                        // when treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo does not have ChannelGroup info
                                        //MDP-530/MDP-540/MDP-740/MDP-750
                                        //GetChannelProfileInfo MDP742_CHANNELs_OBJ_IDX.DeviceChannelCount=2*(2+ND*5),
                                        //group all related channel info by NameType
                                        var fgName = tMDP742ChannelInfor.GroupBy(c => c.DisplayName != null ? TcBaseData.Extra.GetCultureName(c.DisplayName, 1033) : null);
                                        if (fgName != null)
                                        {
                                            var available = fgName.Where(g => g.FirstOrDefault(c => c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_Drv || c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_STM) != null);
                                            bMatchChannel = available != null && available.Count() > nChan;
                                        }
                                    }
                                }
                                else
                                {
                                    //MDP-916
                                    // when treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo have ChannelGroup info
                                    var availableChannels = tMDP742ChannelInfor.Where(c => c.ChannelGroupSpecified == true);
                                    // With group numbers, entries are grouped by ChannelGroup in
                                    // ascending key order. nChan must equal the stored channel and
                                    // be below the group count, and group nChan must contain a Drv
                                    // or STM entry. For example, groups 0, 1 and 2 with nChan 1
                                    // check only group 1.
                                    var all = availableChannels.GroupBy(c => c.ChannelGroup).OrderBy(g => g.Key);
                                    if (all != null && all.Count() > nChan && nChan == tIOItem.Channel)
                                    {
                                        var ofDrv = all.ToArray()[nChan];
                                        bMatchChannel = ofDrv.FirstOrDefault(c => c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_Drv || c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_STM) != null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            //normally, TwinCAT use this parameter(data2), nChan should equal with IoItem.Channel
                            bMatchChannel = (tIOItem.Channel == nChan);
                        }
                        return bMatchChannel;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a drive channel index into the channel number written into the axis IoItem for MDP
        /// devices, and returns null when it cannot be found, in which case the caller keeps nChan.
        /// It uses sysMan without a null check and relies on its caller having checked it.
        /// </summary>
        private int? GetMDPChannelNrForLink(string ioItemPath, int nDrvChan)
        {
            var ioItem = sysMan.LookupTreeItem(ioItemPath);
            if (ioItem != null)
            {
                var tMDP742ChannelInfor = ioItem.GetTreeItem()?.EtherCAT?.Slave?.Mailbox?.CoE?.Profile?.ChannelInfo;
                if (tMDP742ChannelInfor != null)
                {
                    var firstOneWithGroup = tMDP742ChannelInfor.FirstOrDefault(c => c.ChannelGroupSpecified == true);

                    // Entries without group numbers are grouped by display name in culture 1033,
                    // in the same way as in ValidateLinkedNcCncAxisIoItem. Group order follows the
                    // first appearance of each name.
                    if (firstOneWithGroup == null)
                    {
                        // when treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo does not have ChannelGroup info
                        //MDP-530/MDP-540/MDP-740/MDP-750
                        //GetChannelProfileInfo MDP742_CHANNELs_OBJ_IDX.DeviceChannelCount=2*(2+ND*5),
                        //group all related channel info by NameType
                        var fgName = tMDP742ChannelInfor.GroupBy(c => c.DisplayName != null ? TcBaseData.Extra.GetCultureName(c.DisplayName, 1033) : null);
                        if (fgName != null)
                        {
                            var available = fgName.Where(g => g.FirstOrDefault(c => c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_Drv || c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_STM) != null);
                            if (available != null && available.Count() > nDrvChan)
                            {
                                // On build 4024.50 or later the drive index itself is the channel
                                // number. On older builds the result is the position of the chosen
                                // drive entry in the flat ChannelInfo array.
                                if (sysMan.Tc31BuildVersion.First > 4024 || (sysMan.Tc31BuildVersion.First == 4024 && sysMan.Tc31BuildVersion.Second >= 50))// MDP-Box > V2.0.0
                                {
                                    return nDrvChan;
                                }
                                else
                                {
                                    // Example for an older build: with ChannelInfo [A-enc, A-drv,
                                    // B-enc, B-drv] and nDrvChan 1, group B is chosen and its
                                    // first Drv or STM entry is B-drv, so 3 is returned. On a
                                    // newer build the same input returns 1.
                                    var ofDrv = available.ElementAt(nDrvChan).FirstOrDefault(s => s.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_Drv || s.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_STM);
                                    if (ofDrv != null)
                                    {
                                        for (int nloop = 0; nloop < tMDP742ChannelInfor.Length; nloop++)
                                        {
                                            // GroupBy keeps the original element objects, so
                                            // reference equality finds the chosen entry's position
                                            // in the array.
                                            if (ReferenceEquals(tMDP742ChannelInfor[nloop], ofDrv))
                                            {
                                                return nloop;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //MDP-916
                        // when treeItem.EtherCAT.Slave.Mailbox.CoE.Profile.ChannelInfo have ChannelGroup info
                        var availableChannels = tMDP742ChannelInfor.Where(c => c.ChannelGroupSpecified == true);
                        var all = availableChannels.GroupBy(c => c.ChannelGroup).OrderBy(g => g.Key);
                        // With group numbers, groups are ordered by ChannelGroup. Both the count
                        // of all groups and the count of groups containing a Drv or STM entry must
                        // exceed nDrvChan before the index is used.
                        if (all != null && all.Count() > nDrvChan)
                        {
                            var available = all.Where(g => g.FirstOrDefault(c => c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_Drv || c.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_STM) != null);
                            if (available != null && available.Count() > nDrvChan)
                            {
                                if (sysMan.Tc31BuildVersion.First > 4024 || (sysMan.Tc31BuildVersion.First == 4024 && sysMan.Tc31BuildVersion.Second >= 50))// MDP-Box > V2.0.0
                                {
                                    return nDrvChan;
                                }
                                else
                                {
                                    // ElementAt indexes the filtered groups, so groups without a
                                    // drive entry are not counted toward nDrvChan. The array
                                    // search below then finds the drive entry's flat position.
                                    var ofDrv = available.ElementAt(nDrvChan).FirstOrDefault(s => s.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_Drv || s.AddInfo == TcEcProtocalBase.MDP5001_ChannelProfileNr_STM);
                                    if (ofDrv != null)
                                    {
                                        for (int nloop = 0; nloop < tMDP742ChannelInfor.Length; nloop++)
                                        {
                                            if (ReferenceEquals(tMDP742ChannelInfor[nloop], ofDrv))
                                            {
                                                return nloop;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// Gets the NC axis root.
        /// </summary>
        /// <returns></returns>
        private TcSmTreeItem GetNcAxesRoot()
        {
            // Only the first child of the NC root with type 1 is examined. If it has no child of
            // type 21, null is returned without looking at later type-1 children.
            if (ncRootItem != null)
            {
                var childs = ncRootItem.GetChilds();
                foreach (var tcSmTreeItem in childs)
                {
                    if (tcSmTreeItem.ItemType == 1)
                    {
                        var childs2 = tcSmTreeItem.GetChilds();
                        foreach (var tcSmTreeItem2 in childs2)
                        {
                            if (tcSmTreeItem2.ItemType == 21)
                            {
                                return tcSmTreeItem2;
                            }
                        }
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the CNC axis root.
        /// </summary>
        /// <returns></returns>
        private TcSmTreeItem GetCncAxesRoot()
        {
            // Searches every child of the CNC root with type 1 or 400 for a child of type 402 and
            // returns the first one found. It does not stop after the first task the way
            // GetNcAxesRoot does.
            if (cncRootItem != null)
            {
                var childs = cncRootItem.GetChilds();
                foreach (var tcSmTreeItem in childs)
                {
                    if (tcSmTreeItem.ItemType == 1 || tcSmTreeItem.ItemType == 400)
                    {
                        var childs2 = tcSmTreeItem.GetChilds();
                        foreach (var tcSmTreeItem2 in childs2)
                        {
                            if (tcSmTreeItem2.ItemType == 402)
                            {
                                return tcSmTreeItem2;
                            }
                        }
                    }
                }
            }

            //GEO
            var axesRoot = sysMan.LookupTreeItem("TICC^CNC-Task GEO^Axes");
            if (axesRoot == null)
            {
                return sysMan.LookupTreeItem("TICC^CNC^Axes");
            }
            else
            {
                return axesRoot;
            }
        }

        /// <summary>
        /// Gets the MC axis root. TINC^MC Project1^Axes.
        /// </summary>
        /// <returns></returns>
        private TcSmTreeItem GetMCAxesRoot(string selMCProject)
        {
            // Finds the NC root child of type TREEITEMTYPE_NC3DEF whose Name equals selMCProject,
            // then that child's TREEITEMTYPE_NC3AXES child with subtype 1. An empty project name
            // gives null.
            if (ncRootItem != null && !string.IsNullOrEmpty(selMCProject))
            {
                var childs = ncRootItem.GetChilds();
                foreach (var tcSmTreeItem in childs)
                {
                    if (tcSmTreeItem.ItemType == TREEITEMTYPE_NC3DEF && tcSmTreeItem.Name == selMCProject)
                    {
                        var childs2 = tcSmTreeItem.GetChilds();
                        foreach (var tcSmTreeItem2 in childs2)
                        {
                            if (tcSmTreeItem2.ItemType == TREEITEMTYPE_NC3AXES && tcSmTreeItem2.ItemSubType == 1)
                            {
                                return tcSmTreeItem2;
                            }
                        }
                        // The first project with a matching name decides the result. If it has no
                        // axes folder, null is returned without checking other items.
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets all ncCnc axis.
        /// </summary>
        /// <param name="curNcCncAxisType"></param>
        /// <returns></returns>
        public List<TcSmTreeItem> GetAllNcCncMcAxis(NcCncMcAxisType curNcCncMcAxisType, string mcProject)
        {
            // Returns null rather than an empty list when the root is missing, when the type is
            // Unknown, or when no axis is found. mcProject is used only for MC.
            List<TcSmTreeItem> result = null;
            TcSmTreeItem ncRoot = null;
            if (curNcCncMcAxisType == NcCncMcAxisType.NC)
            {
                ncRoot = GetNcAxesRoot();
            }
            else if (curNcCncMcAxisType == NcCncMcAxisType.CNC)
            {
                ncRoot = GetCncAxesRoot();
            }
            else if (curNcCncMcAxisType == NcCncMcAxisType.MC)
            {
                ncRoot = GetMCAxesRoot(mcProject);
            }

            if (ncRoot != null)
            {
                FillNcCncMcAxisList(ncRoot, curNcCncMcAxisType, ref result);
            }
            return result;
        }

        /// <summary>
        /// Fills the list recursively.
        /// </summary>
        /// <param name="smCncItem"></param>
        /// <param name="list"></param>
        private void FillNcCncMcAxisList(TcSmTreeItem smTreeItem, NcCncMcAxisType curNcCncMcAxisType, ref List<TcSmTreeItem> list)
        {
            // Collects matching axes depth-first, recursing into type 0 folders only. The list is
            // created on the first match, so an empty search leaves it null for the caller.
            var child = smTreeItem.GetChilds();
            foreach (var tcSmTreeItem in child)
            {
                if ((curNcCncMcAxisType == NcCncMcAxisType.NC && tcSmTreeItem.ItemType == 22) ||
                    (curNcCncMcAxisType == NcCncMcAxisType.CNC && tcSmTreeItem.ItemType == 403) ||
                    (curNcCncMcAxisType == NcCncMcAxisType.MC && tcSmTreeItem.ItemType == TREEITEMTYPE_NC3AXES && tcSmTreeItem.ItemSubType == TREEITEMTYPE_NC3AXES)
                    )
                {
                    if (list == null)
                    {
                        list = new List<TcSmTreeItem>();
                    }
                    list.Add(tcSmTreeItem);
                }
                else if (tcSmTreeItem.ItemType == 0)
                {
                    FillNcCncMcAxisList(tcSmTreeItem, curNcCncMcAxisType, ref list);
                }
            }
        }

        /// <summary>
        /// Gets the available ncCnc axis.
        /// </summary>
        /// <param name="curNcCncAxisType"></param>
        /// <returns></returns>
        public List<TcSmTreeItem> GetAvailableNcCncMcAxis(NcCncMcAxisType curNcCncMcAxisType, string mcProject)
        {
            // Lists the axes that are free to link, meaning those with no I/O reference. Unlike
            // GetAllNcCncMcAxis it always returns a list, empty when nothing qualifies.
            List<TcSmTreeItem> result = new List<TcSmTreeItem>();
            List<TcSmTreeItem> axisList = GetAllNcCncMcAxis(curNcCncMcAxisType, mcProject);
            if (axisList != null && axisList.Count > 0)
            {
                if (curNcCncMcAxisType == NcCncMcAxisType.NC)
                {
                    foreach (var ncCncAxis in axisList)
                    {
                        var tNcCncAxis = ncCncAxis.GetTreeItem();
                        // Only NC axes with AxisType 1 whose IoItem is null count as available.
                        // Axes without an NcAxisDef are skipped.
                        if (tNcCncAxis != null && tNcCncAxis.NcAxisDef != null && tNcCncAxis.NcAxisDef.AxisType == 1)
                        {
                            if (tNcCncAxis.NcAxisDef.IoItem == null)
                            {
                                result.Add(ncCncAxis);
                            }
                        }
                    }
                }
                else if (curNcCncMcAxisType == NcCncMcAxisType.CNC)
                {
                    foreach (var ncCncAxis in axisList)
                    {
                        var tNcCncAxis = ncCncAxis.GetTreeItem();
                        if (tNcCncAxis.IsgAxisDef != null)
                        {
                            // A CNC axis is available only when IoItem, IoItemEnc and IoItemDrv
                            // are all unset, because an MDP703 link fills the last two instead of
                            // IoItem.
                            if (tNcCncAxis.IsgAxisDef.IoItem == null && tNcCncAxis.IsgAxisDef.IoItemEnc == null && tNcCncAxis.IsgAxisDef.IoItemDrv == null)
                            {
                                result.Add(ncCncAxis);
                            }
                        }
                    }
                }
                // The three axis types are exclusive, so only one of these blocks runs for any
                // call.
                if (curNcCncMcAxisType == NcCncMcAxisType.MC)
                {
                    foreach (var ncCncAxis in axisList)
                    {
                        var tNcCncAxis = ncCncAxis.GetTreeItem();
                        // An MC axis needs both a TcModuleInstance and a McAxis section and must
                        // have no IoItem to count as available.
                        if (tNcCncAxis != null && tNcCncAxis.TcModuleInstance != null && tNcCncAxis.McAxis != null)
                        {
                            if (tNcCncAxis.McAxis.IoItem == null)
                            {
                                result.Add(ncCncAxis);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all MC projects.
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllMCProjects()
        {
            // Returns the names of NC root children of type TREEITEMTYPE_NC3DEF in tree order, or
            // null when there are none or no NC root exists.
            List<string> result = null;
            if (ncRootItem != null)
            {
                var child = ncRootItem.GetChilds();
                foreach (var item in child)
                {
                    if (item.ItemType == TREEITEMTYPE_NC3DEF)
                    {
                        if (result == null)
                        {
                            result = new List<string>();
                        }
                        result.Add(item.Name);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Un-links the axis.
        /// </summary>
        /// <param name="ioItemPath"></param>
        /// <param name="nChan"></param>
        /// <returns></returns>
        public void UnLinkedNcCncMcAxis(string ioItemPath, int nChan)
        {
            // Finds the axis linked to this I/O channel through the same two-step search as
            // GetLinkedNcCncMcAxis, then clears its I/O reference. Nothing happens when no linked
            // axis is found.
            try
            {
                var unLinkedItem = GetLinkedNcCncMcAxis(ioItemPath, nChan);
                TcSmTreeItem smNcCncMcAxis = unLinkedItem?.SmTreeItem;
                if (sysMan != null)
                {
                    if (smNcCncMcAxis != null)
                    {
                        var tNcCncMcAxis = smNcCncMcAxis.GetTreeItem();
                        if (tNcCncMcAxis.NcAxisDef != null)
                        {
                            // Writing an empty PathName under IoItem clears the NC axis's link
                            // when the System Manager consumes the XML.
                            string xml = $"<TreeItem><NcAxisDef><IoItem><PathName></PathName></IoItem></NcAxisDef></TreeItem>";
                            sysMan.EnsureConsumeXml(smNcCncMcAxis, xml);
                        }
                        else if (tNcCncMcAxis.IsgAxisDef != null)
                        {
                            // A CNC axis linked through IoItem has only that reference cleared. An
                            // axis linked through IoItemEnc or IoItemDrv, as an MDP703 link sets
                            // up, has both cleared and DriveType set to 0.
                            if (tNcCncMcAxis.IsgAxisDef.IoItem != null)
                            {
                                string xml = $"<TreeItem><IsgAxisDef><IoItem><PathName></PathName></IoItem></IsgAxisDef></TreeItem>";
                                sysMan.EnsureConsumeXml(smNcCncMcAxis, xml);
                            }
                            else if (tNcCncMcAxis.IsgAxisDef.IoItemEnc != null || tNcCncMcAxis.IsgAxisDef.IoItemDrv != null)
                            {
                                string xml = $"<TreeItem><IsgAxisDef><DriveType>0</DriveType><IoItemEnc><PathName></PathName></IoItemEnc><IoItemDrv><PathName></PathName></IoItemDrv></IsgAxisDef></TreeItem>";
                                sysMan.EnsureConsumeXml(smNcCncMcAxis, xml);
                            }
                        }
                        else if (tNcCncMcAxis.McAxis != null)
                        {
                            //Remove McAxis node
                            var xDoc = System.Xml.Linq.XDocument.Parse(smNcCncMcAxis.ProduceXml());
                            var mcItem = xDoc.Root.Element("McAxis");
                            if (mcItem != null)
                            {
                                mcItem.Remove();
                            }
                            System.Text.StringBuilder builder = new System.Text.StringBuilder();
                            builder.Append("<McAxis>");
                            builder.Append("<AxisIoType>Simulation</AxisIoType>");
                            builder.Append("</McAxis>");
                            xDoc.Root.Add(System.Xml.Linq.XElement.Parse(builder.ToString()));
                            string xml = xDoc.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                            sysMan.EnsureConsumeXml(smNcCncMcAxis, xml);
                        }
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc, ioItemPath); }
        }

        /// <summary>
        /// Re-creates the link for an NC axis only; CNC and MC axes are left unchanged. The encoder
        /// position source is written first, then the link is removed and added again.
        /// </summary>
        public void RelinkNcCncMcAxis(string ioItemPath, int nChan, EcProtocolType ecProtocolType, int nEncPositionSource)
        {
            try
            {
                var linkedItem = GetLinkedNcCncMcAxis(ioItemPath, nChan);
                if (linkedItem != null)
                {
                    TcSmTreeItem smNcCncMcAxis = linkedItem.SmTreeItem;
                    if (sysMan != null)
                    {
                        if (smNcCncMcAxis != null)
                        {
                            var axisType = linkedItem.NcCncMcAxisType;
                            if (axisType == NcCncMcAxisType.NC)
                            {
                                string xml = $"<TreeItem><NcAxisDef><Encoder><EncParam><EncPositionSource>{nEncPositionSource}</EncPositionSource></EncParam></Encoder></NcAxisDef></TreeItem>";
                                sysMan.EnsureConsumeXml(smNcCncMcAxis, xml);
                                // Unlinking must come before linking, because LinkNcCncMcAxis does
                                // nothing while any axis is still found linked to this I/O
                                // channel.
                                UnLinkedNcCncMcAxis(ioItemPath, nChan);
                                LinkNcCncMcAxis(smNcCncMcAxis.PathName, ioItemPath, nChan, ecProtocolType);
                            }
                        }
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc, ioItemPath); }
        }

        /// <summary>
        /// Deletes the axis.
        /// </summary>
        /// <param name="axisName"></param>
        /// <param name="curNcCncAxisType"></param>
        public void DeleteNcCncMcAxis(string axisName, NcCncMcAxisType curNcCncMcAxisType, string mcProject)
        {
            // Deletes the child named axisName under the axis root for the given type. A missing
            // root, or an Unknown type, leaves the tree unchanged. Errors are reported with the
            // axis name.
            try
            {
                if (curNcCncMcAxisType == NcCncMcAxisType.NC)
                {
                    TcSmTreeItem axisRoot = GetNcAxesRoot();
                    if (axisRoot != null)
                    {
                        axisRoot.DeleteChild(axisName);
                    }
                }
                else if (curNcCncMcAxisType == NcCncMcAxisType.CNC)
                {
                    TcSmTreeItem axisRoot = GetCncAxesRoot();
                    if (axisRoot != null)
                    {
                        axisRoot.DeleteChild(axisName);
                    }
                }
                else if (curNcCncMcAxisType == NcCncMcAxisType.MC)
                {
                    TcSmTreeItem axisRoot = GetMCAxesRoot(mcProject);
                    axisRoot?.DeleteChild(axisName);
                }
            }
            catch (Exception exc) { WriteReport(exc, axisName); }
        }

        /// <summary>
        /// Links the axis.
        /// </summary>
        /// <param name="ncItemPath"></param>
        /// <param name="ioItemPath"></param>
        /// <param name="nChan"></param>
        /// <param name="ecProtocolType"></param>
        public void LinkNcCncMcAxis(string ncItemPath, string ioItemPath, int nChan, EcProtocolType ecProtocolType)
        {
            // Links the axis at ncItemPath to the I/O item and channel. When some axis is already
            // found linked to that I/O channel, the call does nothing and reports nothing.
            try
            {
                TcSmTreeItem smNcCncMcAxis = GetLinkedNcCncMcAxis(ioItemPath, nChan)?.SmTreeItem;
                if (sysMan != null && smNcCncMcAxis == null)
                {
                    smNcCncMcAxis = string.IsNullOrEmpty(ncItemPath) ? null : sysMan.LookupTreeItem(ncItemPath);
                    if (smNcCncMcAxis != null)
                    {
                        TcSmTreeItem smIoItem = sysMan.LookupTreeItem(ioItemPath);
                        // The current variable links of the I/O item's process data are captured
                        // before the axis XML changes, so they can be restored at the end.
                        Dictionary<string, TcBaseData.VarDefTypeLinkedWith[]> oldLinkInfor = TwinCATLogic.GetProcessDataEntrysLinks(sysMan, smIoItem, new int[] { 2, 3 }, 1033);
                        // The I/O path is escaped because it is placed as text inside XML elements
                        // below.
                        string xmlIoItemPath = System.Security.SecurityElement.Escape(ioItemPath);
                        // The plain channel index is used unless GetMDPChannelNrForLink finds an
                        // MDP-specific number for MDP742 or MDP703.
                        int mdpChannelNr = nChan;
                        var tNcCncMcAxis = smNcCncMcAxis.GetTreeItem();
                        // The axis definition that exists decides the XML written: NcAxisDef for
                        // NC, IsgAxisDef for CNC, and TcModuleInstance for MC. Any other axis gets
                        // no XML, but the old variable links are still restored.
                        if (tNcCncMcAxis.NcAxisDef != null)
                        {
                            string axisIoType = string.Empty;
                            // SoE maps to the Sercos I/O type and CoE DS402 or MDP742 to CANopen
                            // DS402, and MDP703 has its own type. For any other protocol the
                            // AxisIoType element is written empty.
                            if (ecProtocolType == EcProtocolType.SoE)
                            {
                                axisIoType = NcAxisDef_AxisIoType_Sercos;
                            }
                            else if (ecProtocolType == EcProtocolType.CoE_DS402 || ecProtocolType == EcProtocolType.CoE_MDP742)
                            {
                                axisIoType = NcAxisDef_AxisIoType_CANopenDS402;
                                if (ecProtocolType == EcProtocolType.CoE_MDP742)
                                {
                                    int? foundNr = GetMDPChannelNrForLink(ioItemPath, nChan);
                                    if (foundNr != null)
                                    {
                                        mdpChannelNr = (int)foundNr;
                                    }
                                }
                            }
                            else if (ecProtocolType == EcProtocolType.CoE_MDP703)
                            {
                                axisIoType = NcAxisDef_AxisIoType_MDP703;
                                int? foundNr = GetMDPChannelNrForLink(ioItemPath, nChan);
                                if (foundNr != null)
                                {
                                    mdpChannelNr = (int)foundNr;
                                }
                            }

                            System.Text.StringBuilder builder = new System.Text.StringBuilder();
                            builder.Append("<TreeItem><NcAxisDef>");
                            // The XML also sets AxisType to 1, the same value
                            // GetAvailableNcCncMcAxis requires for a free NC axis.
                            builder.Append($"<AxisType>1</AxisType><AxisIoType>{axisIoType}</AxisIoType>");
                            builder.Append($"<IoItem><PathName>{xmlIoItemPath}</PathName><Channel>{mdpChannelNr}</Channel></IoItem>");
                            builder.Append("</NcAxisDef></TreeItem>");
                            sysMan.EnsureConsumeXml(smNcCncMcAxis, builder.ToString());
                        }
                        else if (tNcCncMcAxis.IsgAxisDef != null)
                        {
                            string driveType = string.Empty;
                            // The CNC drive type code is chosen per protocol in the same three
                            // cases as for NC and is written empty for any other protocol.
                            if (ecProtocolType == EcProtocolType.SoE)
                            {
                                driveType = "2";
                            }
                            else if (ecProtocolType == EcProtocolType.CoE_DS402 || ecProtocolType == EcProtocolType.CoE_MDP742)
                            {
                                driveType = "8";
                                if (ecProtocolType == EcProtocolType.CoE_MDP742)
                                {
                                    int? foundNr = GetMDPChannelNrForLink(ioItemPath, nChan);
                                    if (foundNr != null)
                                    {
                                        mdpChannelNr = (int)foundNr;
                                    }
                                }
                            }
                            else if (ecProtocolType == EcProtocolType.CoE_MDP703)
                            {
                                driveType = "6";
                                int? foundNr = GetMDPChannelNrForLink(ioItemPath, nChan);
                                if (foundNr != null)
                                {
                                    mdpChannelNr = (int)foundNr;
                                }
                            }

                            System.Text.StringBuilder builder = new System.Text.StringBuilder();
                            builder.Append("<TreeItem><IsgAxisDef>");
                            builder.Append($"<DriveType>{driveType}</DriveType>");
                            // For MDP703 the encoder reference keeps the plain nChan while the
                            // drive reference gets the mapped channel number. Both point at the
                            // same I/O item.
                            if (ecProtocolType == EcProtocolType.CoE_MDP703)
                            {
                                builder.Append($"<IoItemEnc><PathName>{xmlIoItemPath}</PathName><Channel>{nChan}</Channel></IoItemEnc>");
                                builder.Append($"<IoItemDrv><PathName>{xmlIoItemPath}</PathName><Channel>{mdpChannelNr}</Channel></IoItemDrv>");
                            }
                            else
                            {
                                builder.Append($"<IoItem><PathName>{xmlIoItemPath}</PathName><Channel>{mdpChannelNr}</Channel></IoItem>");
                            }
                            builder.Append("</IsgAxisDef></TreeItem>");
                            sysMan.EnsureConsumeXml(smNcCncMcAxis, builder.ToString());
                        }
                        else if (tNcCncMcAxis.TcModuleInstance != null)
                        {
                            string mcAxisIoType = string.Empty;
                            // For MC axes MDP703 maps to the analog load sensor I/O type. The
                            // existing McAxis element is replaced with one holding the new type
                            // and IoItem, and any other McAxis content is dropped.
                            string ioModuleId = smIoItem.GetTreeItem()?.ObjectId;
                            if (ecProtocolType == EcProtocolType.SoE)
                            {
                                mcAxisIoType = McAxisDef_AxisIoType_Sercos;
                            }
                            else if (ecProtocolType == EcProtocolType.CoE_DS402 || ecProtocolType == EcProtocolType.CoE_MDP742)
                            {
                                mcAxisIoType = McAxisDef_AxisIoType_CANopenDS402;
                            }
                            else if (ecProtocolType == EcProtocolType.CoE_MDP703)
                            {
                                mcAxisIoType = McAxisDef_AxisIoType_AnalogLoadSensor;
                            }
                            //Not clean, but let it be
                            var xDoc = System.Xml.Linq.XDocument.Parse(smNcCncMcAxis.ProduceXml());
                            var mcItem = xDoc.Root.Element("McAxis");
                            if (mcItem != null)
                            {
                                mcItem.Remove();
                            }
                            System.Text.StringBuilder builder = new System.Text.StringBuilder();
                            builder.Append("<McAxis>");
                            builder.Append($"<AxisIoType>{mcAxisIoType}</AxisIoType>");
                            builder.Append($"<IoItem><PathName>{xmlIoItemPath}</PathName><Channel>{mdpChannelNr}</Channel></IoItem>");
                            builder.Append("</McAxis>");
                            xDoc.Root.Add(System.Xml.Linq.XElement.Parse(builder.ToString()));
                            string xml = xDoc.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                            sysMan.EnsureConsumeXml(smNcCncMcAxis, xml);
                        }
                        // Restores the captured variable links, excluding any that lead into the
                        // TINC or TICC trees, since those belong to the axis link that was just
                        // written.
                        TwinCATLogic.RelinkVariableLinksWithExclusion(sysMan, oldLinkInfor, new string[] { NcCncRootName_NC, NcCncRootName_CNC });
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc, $"{ncItemPath}<->{ioItemPath}"); }
        }

        /// <summary>
        /// Creates a new axis.
        /// </summary>
        /// <param name="axisName"></param>
        /// <param name="curNcCncAxisType"></param>
        public TcSmTreeItem NewNcCncMcAxis(string axisName, NcCncMcAxisType curNcCncMcAxisType, string mcProject)
        {
            // Creates an axis of the given type and returns its tree item, or null when no root
            // can be found or created, or when an error is reported.
            try
            {
                if (curNcCncMcAxisType == NcCncMcAxisType.NC)
                {
                    TcSmTreeItem axisRoot = GetNcAxesRoot();
                    if (axisRoot == null && ncRootItem != null)
                    {
                        // When no NC axes root exists, an "NC-Task 1" of type 1 is created and the
                        // root is looked up again. This relies on the new task bringing a type 21
                        // child with it.
                        var tPathCreated = ncRootItem.CreateChild("NC-Task 1", 1);
                        axisRoot = GetNcAxesRoot();
                    }
                    if (axisRoot != null)
                    {
                        return axisRoot.CreateChild(axisName, 1);
                    }
                }
                else if (curNcCncMcAxisType == NcCncMcAxisType.CNC)
                {
                    TcSmTreeItem axisRoot = GetCncAxesRoot();
                    if (axisRoot == null && cncRootItem != null)
                    {
                        // For CNC a "CNC-Task GEO" of type 400 is created when needed, and the new
                        // axis is created as type 403, the type the CNC searches recognise.
                        var tPathCreated = cncRootItem.CreateChild("CNC-Task GEO", 400);
                        axisRoot = GetCncAxesRoot();
                    }
                    return axisRoot?.CreateChild(axisName, 403);
                }
                else if (curNcCncMcAxisType == NcCncMcAxisType.MC)
                {
                    TcSmTreeItem axisRoot = GetMCAxesRoot(mcProject);
                    if (axisRoot == null && ncRootItem != null)
                    {
                        // When the requested project has no axes folder, a project named "MC
                        // Project1" is created and that project's axes folder is used, so the axis
                        // goes into "MC Project1" rather than mcProject.
                        var tChild = ncRootItem.CreateChild("MC Project1", TREEITEMTYPE_NC3DEF);
                        axisRoot = GetMCAxesRoot("MC Project1");
                    }
                    if (axisRoot != null)
                    {
                        // MC axes are created as a module instance from Guid_TcModule_MCAxis. The
                        // name is set again after creation so that the item carries axisName.
                        var tPathCreated = axisRoot.CreateChild(axisName, 0, null, Guid_TcModule_MCAxis);
                        tPathCreated.Name = axisName;
                        return tPathCreated;
                    }
                }
            }
            catch (Exception exc) { WriteReport(exc); }
            return null;
        }

        /// <summary>
        /// for AdditionalSetting's AddLinkToNcAxisOrGlobalVar 
        /// </summary>
        /// <param name="ncAxisItem"></param>
        /// <param name="nAxisComponentId"></param>
        /// <returns></returns>
        internal TcSmTreeItem GetNcVariableTcSmTreeItem(TcSmTreeItem ncAxisItem, int nAxisComponentId, eNcAxisComponentVarSubItem subItemEnum)
        {
            // The enum's numeric value selects the component: 0 to 99 is the encoder, 100 to 199
            // the drive and 200 to 299 the controller. Any other value keeps the encoder default.
            // For example, value 105 selects the drive, and GetVariableGroupSmItem then treats it
            // as an input.
            int nSubItem = (int)subItemEnum;
            eNcAxisComponentType eNcAxisCompType = eNcAxisComponentType.NcAxis_Encoder;
            if (nSubItem >= 0 && nSubItem < 100)
            {
                eNcAxisCompType = eNcAxisComponentType.NcAxis_Encoder;
            }
            if (nSubItem >= 100 && nSubItem < 200)
            {
                eNcAxisCompType = eNcAxisComponentType.NcAxis_Drive;
            }
            else if (nSubItem >= 200 && nSubItem < 300)
            {
                eNcAxisCompType = eNcAxisComponentType.NcAxis_Ctrl;
            }

            // nAxisComponentId chooses which of several components of the same kind is used,
            // counted from zero.
            var ncComponentItem = GetTargetNcCommponent(ncAxisItem, eNcAxisCompType, nAxisComponentId);
            if (ncComponentItem != null)
            {
                var spVariableGroup = GetVariableGroupSmItem(ncComponentItem, subItemEnum);
                if (spVariableGroup != null)
                {
                    int nSubItemId = -1;
                    // The final child is read only when a variable was found and the sub-item got
                    // an index. Any other case gives null.
                    var lookupItem = LookupTargetVarAndItsSubItem(eNcAxisCompType, spVariableGroup, subItemEnum, out nSubItemId);
                    if (lookupItem != null && nSubItemId != -1)
                    {
                        return lookupItem.GetRealChild(nSubItemId);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the component kind to a child item type: 23 for the encoder, 24 for the drive and
        /// 25 for the controller. It returns the nId-th child of that type, counted from zero, so
        /// nId 1 gives the second encoder.
        /// </summary>
        private TcSmTreeItem GetTargetNcCommponent(TcSmTreeItem ncAxisItem, eNcAxisComponentType eNcAxisCompType, int nId)
        {
            if (ncAxisItem != null)
            {
                int tChildType = 0;
                if (eNcAxisCompType == eNcAxisComponentType.NcAxis_Encoder)
                {
                    tChildType = 23;
                }
                if (eNcAxisCompType == eNcAxisComponentType.NcAxis_Drive)
                {
                    tChildType = 24;
                }
                if (eNcAxisCompType == eNcAxisComponentType.NcAxis_Ctrl)
                {
                    tChildType = 25;
                }
                int tIndex = 0;
                var ncChildItems = ncAxisItem.GetChilds();
                foreach (var tChildSmTree in ncChildItems)
                {
                    if (tChildSmTree != null && tChildSmTree.ItemType == tChildType)
                    {
                        if (nId == tIndex)
                        {
                            return tChildSmTree;
                        }
                        tIndex++;
                    }
                }
            }
            return null;
        }

        private TcSmTreeItem GetVariableGroupSmItem(TcSmTreeItem ncComponentItem, eNcAxisComponentVarSubItem subItemEnum)
        {
            if (ncComponentItem != null)
            {
                int nSubItem = (int)subItemEnum;
                // Within each block of 100, values 0 to 49 are inputs and 50 to 99 are outputs.
                // For example, 130 is a drive input and 260 is a controller output.
                bool bInput = (subItemEnum >= 0 && nSubItem < 50) ||
                    (nSubItem >= 100 && nSubItem < 150) ||
                    (nSubItem >= 200 && nSubItem < 250) ? true : false;

                var childs = ncComponentItem.GetChilds();
                foreach (var tChild in childs)
                {
                    if (CheckIfVarGroup(tChild, bInput))
                    {
                        return tChild;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// A variable group is an item of type 8. Subtype 1 marks the input group and subtype 2 the
        /// output group; any other subtype matches neither.
        /// </summary>
        private bool CheckIfVarGroup(TcSmTreeItem smItem, bool isInput)
        {
            if (smItem.ItemType == 8)
            {
                if (smItem.ItemSubType == 1 && isInput == true)
                {
                    return true;
                }
                else if (smItem.ItemSubType == 2 && isInput == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans the group's type 7 children and maps the requested enum member to a 1-based
        /// position inside the variable's struct, chosen by substrings of the VarType name. Members
        /// with no mapping leave nSubItemId at -1, which the caller treats as not found.
        /// </summary>
        private TcSmTreeItem LookupTargetVarAndItsSubItem(eNcAxisComponentType eNcAxisCompType, TcSmTreeItem spVariableGroup, eNcAxisComponentVarSubItem subItemEnum, out int nSubItemId)
        {
            nSubItemId = -1;
            TcSmTreeItem tTargetItem = null;
            if (spVariableGroup != null)
            {
                var childern = spVariableGroup.GetChilds();
                foreach (var tChild in childern)
                {
                    if (tChild.ItemType == 7)
                    {
                        tTargetItem = tChild;
                        TcBaseData.TreeItem tChildItem = tChild.GetTreeItem();
                        if (tChildItem != null && tChildItem.VarDef != null)
                        {
                            string typeName = tChildItem.VarDef.VarType;
                            if (!string.IsNullOrEmpty(typeName))
                            {
                                //encoder
                                if (eNcAxisCompType == eNcAxisComponentType.NcAxis_Encoder)
                                {
                                    //input
                                    if (typeName.Contains("NCENCSTUCT_IN") || typeName.Contains("NCENCODERSTRUCT_IN"))
                                    {
                                        // Each encoder member has a fixed position in the struct.
                                        // For example, NcEncoder_Inputs_nStatus1 maps to 3 and
                                        // becomes child index 2 after the decrement below.
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData1) { nSubItemId = 1; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData2) { nSubItemId = 2; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus1) { nSubItemId = 3; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus2) { nSubItemId = 4; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus3) { nSubItemId = 5; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus4) { nSubItemId = 6; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData3) { nSubItemId = 7; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData4) { nSubItemId = 8; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData5) { nSubItemId = 9; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData6) { nSubItemId = 10; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus5) { nSubItemId = 11; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus6) { nSubItemId = 12; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus7) { nSubItemId = 13; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus8) { nSubItemId = 14; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Inputs_nDcInputTime) { nSubItemId = 15; }
                                    }

                                    //output
                                    if (typeName.Contains("NCENCSTUCT_OUT") || typeName.Contains("NCENCODERSTRUCT_OUT"))
                                    {
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nOutData1) { nSubItemId = 1; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nOutData2) { nSubItemId = 2; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl1) { nSubItemId = 3; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl2) { nSubItemId = 4; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl3) { nSubItemId = 5; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl4) { nSubItemId = 6; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nOutData3) { nSubItemId = 7; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nOutData4) { nSubItemId = 8; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nOutData5) { nSubItemId = 9; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nOutData6) { nSubItemId = 10; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl5) { nSubItemId = 11; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl6) { nSubItemId = 12; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl7) { nSubItemId = 13; }
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl8) { nSubItemId = 14; }
                                    }
                                }

                                //Drive
                                else if (eNcAxisCompType == eNcAxisComponentType.NcAxis_Drive)
                                {
                                    //input
                                    if (typeName.Contains("NCDRIVESTRUCT_IN"))
                                    {
                                        // The drive input map has no entries for positions 2 and
                                        // 5, so those struct members cannot be selected through
                                        // this method.
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData1) { nSubItemId = 1; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Inputs_nStatus1) { nSubItemId = 3; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Inputs_nStatus2) { nSubItemId = 4; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Inputs_nStatus4) { nSubItemId = 6; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData3) { nSubItemId = 7; }
                                    }

                                    //output
                                    else if (typeName.Contains("NCDRIVESTRUCT_OUT"))
                                    {
                                        if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData1) { nSubItemId = 1; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData2) { nSubItemId = 2; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nCtrl1) { nSubItemId = 3; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nCtrl2) { nSubItemId = 4; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nCtrl3) { nSubItemId = 5; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nCtrl4) { nSubItemId = 6; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData3) { nSubItemId = 7; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData4) { nSubItemId = 8; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData5) { nSubItemId = 9; }
                                        else if (subItemEnum == eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData6) { nSubItemId = 10; }
                                    }
                                }

                                // GetRealChild expects a 0-based index, so the 1-based position is
                                // reduced by one. The -1 not-found value is left as it is.
                                if (nSubItemId > 0)
                                {
                                    // first item need to reduce 1
                                    nSubItemId -= 1;
                                }
                            }
                        }
                    }
                }
            }
            return tTargetItem;
        }

        /// <summary>
        /// Root names used as path prefixes to tell NC and MC paths ("TINC") from CNC paths
        /// ("TICC").
        /// </summary>
        public static readonly string NcCncRootName_NC = "TINC";
        public static readonly string NcCncRootName_CNC = "TICC";
        /// <summary>
        /// Module class id passed to CreateChild when NewNcCncMcAxis creates an MC axis.
        /// </summary>
        public static Guid Guid_TcModule_MCAxis = Guid.Parse("{1437754E-F772-4FD4-AD2D-3E16CDF29D72}");
        public static Guid Guid_TcModule_CANopenDrive = Guid.Parse("{53546010-DC46-4360-ACE2-4F8A0014052F}");
        public static Guid Guid_TcModule_SercosDrive = Guid.Parse("{BB0967B0-4834-499B-AA77-A13006155F26}");
        /// <summary>
        /// Tree item type numbers used to recognise MC projects (TREEITEMTYPE_NC3DEF) and MC axes
        /// folders and axes (TREEITEMTYPE_NC3AXES).
        /// </summary>
        private static readonly int TREEITEMTYPE_NC3DEF = 70;
        private static readonly int TREEITEMTYPE_NC3AXES = 71;
        private static readonly int TREEITEMTYPE_NC3GRPS = 72;
        private static readonly int TREEITEMTYPE_NC3TABS = 73;
        private static readonly int TREEITEMTYPE_NC3OBJS = 74;
        private static readonly int TREEITEMTYPE_NC3CONTEXTS = 75;
        private static readonly int TREEITEMTYPE_NC3CONTEXT = 76;
    }
}
