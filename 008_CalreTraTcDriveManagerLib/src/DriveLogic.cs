/*
 * Decides whether a drive is supported and what it may do by matching its product revision string
 * against family patterns, then picks each family's motor, feedback and brake data sheet mappings
 * from the type of the drive's TwinCAT helper. When a revision is missing or is a "P:"
 * placeholder, it is rebuilt from the EtherCAT device cache that matches the current system
 * manager's TwinCAT version. It also reads motion designer export files from the solution, loads
 * drive files in two XML layouts, and saves project drives recursively. The solution and the
 * current system manager are shared state, and lookups that depend on them quietly give null or
 * false when they are missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Helper.Exchange;
using Privalix.TcMbxGateway;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Unit;
using CultureInfo = System.Globalization.CultureInfo;
using Tc2AIWrapper;


namespace CalreTra.TcDriveManagerLib
{
    public partial class DriveLogic : DMReportable, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Has no reporter and no solution, so the solution-dependent queries below return null and
        /// SetITcDM2SolutionCurrentTcSmTreeItem does nothing.
        /// </summary>
        public DriveLogic() : base(null)
        {
        }

        public DriveLogic(ITcDM2Solution dm2Solution,string dmprjDir, Privalix.TcDriveCommon.ITcDriveReporter reporter)
            : base(reporter)
        {
            // Later queries such as GetTcPathsInSolution and GetMD2DMDictInCurSolution read the
            // solution stored here.
            this.dm2Solution = dm2Solution;
            this.ProjectDirectory = dmprjDir;
            EnableChangeTypeUI = true;
            // Runs once at construction against the drive database, before any drive is loaded.
            GetDuplicatOrderCodes(DriveLogic.DataBaseType.DriveDataBase);
        }
        #endregion

        #region Functions
        
        /// <summary>
        /// Stored and returned unchanged by the MbxGatewaySettings property.
        /// </summary>
        private MbxGatewaySettings mbxGatewaySettings;

        /// <summary>The mailbox gateway that an ENI file's drives are reached through.</summary>
        public MbxGatewaySettings MbxGatewaySettings { get => mbxGatewaySettings; set => mbxGatewaySettings = value; }

        KeyValuePair<string, TcSmTreeItem> tcFullPathEtherCATMasterPair;

        private ITcDM2Solution dm2Solution;

        /// <summary>
        /// EnsureToGetProductRevision reads this system manager's TwinCAT version to choose the
        /// EtherCAT cache. While it is null, no cache is searched and the revision is built from
        /// the numeric codes.
        /// </summary>
        private TcSysManager currentSysman;

        private int? dpiAwareness;

        /// <summary>
        /// Kept behind TcMD2DMModelAndFullPathDic, which recreates it if it is ever set to null.
        /// </summary>
        private Dictionary<string, TcMD2TcDM> tcMD2DMModelFullPathDic = new Dictionary<string, TcMD2TcDM>();

        private DriveManagerPrj prj = new DriveManagerPrj();

        private List<TcSysManager> sysmanList = new List<TcSysManager>();

        /// <summary>
        /// File extension used for stored drive data files.
        /// </summary>
        private string drvFileExt = ".tcdmdrv";

        private Dictionary<TcSysManager, NcCncMcConfig> dicSysManNcCnc = new Dictionary<TcSysManager, NcCncMcConfig>();

        private Dictionary<TcDMDrive, TwinCATLogic> dicDMDriveTcLogic = new Dictionary<TcDMDrive, TwinCATLogic>();

        private Dictionary<DataBaseType, string> duplicateMessageDic = new Dictionary<DataBaseType, string>();

        private Dictionary<TcSmTreeItem, TreeItem> dicTcSmTreeItemTreeItem = new Dictionary<TcSmTreeItem, TreeItem>();

        /// <summary>
        /// Passes the selected tree item on to the solution. With no solution this does nothing and
        /// reports nothing.
        /// </summary>
        public void SetITcDM2SolutionCurrentTcSmTreeItem(TCatSysManagerLib.ITcSmTreeItem5 selItem)
        {
            if (this.dm2Solution != null)
            {
                this.dm2Solution.CurrentTcSmTreeItem = selItem;
            }
        }

        private List<Tuple<AbsolutePositionInterfaceType, RelativePositionInterfaceType>> availibleFeedbackInterfacesList;

        /// <summary>
        /// Returns true for the first SupportedDriveTypes pattern the revision matches. The AX5xxx
        /// pattern alone has a further filter: "AX5203-0000-0210" passes the
        /// ^AX5[1-2]\d\d-0{4}-021\d test, and a revision starting "AX5021" passes too. A revision
        /// such as "AX5203-0000-0200" that matches AX5xxx but neither test gives false at once,
        /// without trying later patterns. A null or empty revision gives false.
        /// </summary>
        private static bool IsDM2SupportedDriveTypePerProductRevision(string strProductRevision)
        {
            if (!string.IsNullOrEmpty(strProductRevision))
            {
                foreach (string pattern in SupportedDriveTypes)
                {
                    if (Regex.IsMatch(strProductRevision, pattern))
                    {
                        // This is a string equality test against the pattern constant, so only the
                        // AX5xxx entry itself triggers the stricter revision checks.
                        if (pattern == AX5xxx)
                        {
                            if (Regex.IsMatch(strProductRevision, @"^AX5[1-2]\d\d-0{4}-021\d"))
                            {
                                return true;
                            }
                            else if (Regex.IsMatch(strProductRevision, @"^AX5021"))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only vendor id 2 is examined. Any other vendor, or an exception while building the
        /// revision string, gives false.
        /// </summary>
        public static bool IsDM2SupportedDriveType(int nVendorId, int nProductCode, int nRevisionNo, int nSerialNo)
        {
            bool bIsDM2SupportedDrive = false;
            try
            {
                if (nVendorId == 2)
                {
                    string strProductRevision = PrivalixProducts.ConvertProductCodeToString(nProductCode, nRevisionNo, nSerialNo, nVendorId);
                    bIsDM2SupportedDrive = IsDM2SupportedDriveTypePerProductRevision(strProductRevision);
                }
            }
            catch(Exception)
            { 
            }
            return bIsDM2SupportedDrive;
        }

        /// <summary>
        /// Only box tree items qualify. The revision comes from the TreeItem paired with the system
        /// manager item, and any exception in the lookup is swallowed and gives false.
        /// </summary>
        private bool IsDM2SupportedDriveType(TcSmTreeItem smTreeItem)
        {
            bool bIsDM2SupportedDrive = false;
            try
            {
                if (smTreeItem != null && smTreeItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_BOX)
                {
                    TreeItem treeItem = this.LookupTcSmTreeItemTreeItemKeyValuePair(smTreeItem).Value;
                    if (treeItem?.EtherCAT?.Slave?.Info != null)
                    {
                        string strProductRevision = this.EnsureToGetProductRevision(treeItem);
                        bIsDM2SupportedDrive = IsDM2SupportedDriveTypePerProductRevision(strProductRevision);
                    }
                }
            }
            catch(Exception)
            { 
            }
            return bIsDM2SupportedDrive;
        }

        #region TwinCAT AoE Channel

        /// <summary>
        /// Returns the stored ProductRevision when it is set and does not begin with "P:"
        /// (case-insensitive). Otherwise it searches the EtherCAT cache for the current TwinCAT
        /// version and returns the Type value of the first device whose product code and revision
        /// number match. If nothing matches, it builds the revision from the numeric codes. It
        /// returns null when the slave info is missing or anything throws.
        /// </summary>
        public string EnsureToGetProductRevision(TreeItem treeItem)
        {
            try
            {
                if (treeItem?.EtherCAT?.Slave?.Info != null)
                {
                    string strProductRevision = treeItem.EtherCAT.Slave.Info.ProductRevision;
                    if (string.IsNullOrEmpty(strProductRevision) || strProductRevision.StartsWith("P:", true, CultureInfo.InvariantCulture))
                    {
                        EtherCATSlaveInfoType etherCATInfo = treeItem.EtherCAT.Slave.Info;
                        if (currentSysman != null)
                        {
                            EtherCATCache cache = null;
                            // Each TwinCAT version (V2x, V3x, ENI) has its own device cache. Any
                            // other version leaves cache null and skips the search.
                            if (currentSysman.TcVersion == TwinCATVersion.V2x)
                            {
                                cache = EtherCATDevicePool.Instance.EtherCATCacheTc2;
                            }
                            else if (currentSysman.TcVersion == TwinCATVersion.V3x)
                            {
                                cache = EtherCATDevicePool.Instance.EtherCATCacheTc3;
                            }
                            else if (currentSysman.TcVersion == TwinCATVersion.ENI)
                            {
                                cache = EtherCATDevicePool.Instance.EtherCatCacheENI;
                            }

                            if (cache?.Files != null)
                            {
                                foreach (EtherCATCacheFile item in cache.Files)
                                {
                                    EtherCATInfoDescriptionsDevice device = item.Descriptions.Devices
                                        .FirstOrDefault((EtherCATInfoDescriptionsDevice d) =>
                                        {
                                            // Cache entries hold product code and revision as
                                            // text, which may be hex or decimal. They are parsed
                                            // before being compared with the slave's integer
                                            // values, and entries with a missing type or missing
                                            // code strings are skipped.
                                            return d.Type != null &&
                                                !string.IsNullOrEmpty(d.Type.ProductCode) &&
                                                !string.IsNullOrEmpty(d.Type.RevisionNo)&&
                                                Extra.ParseHexDecStringToInt(d.Type.ProductCode) == etherCATInfo.ProductCode &&
                                                Extra.ParseHexDecStringToInt(d.Type.RevisionNo) == etherCATInfo.RevisionNo;
                                        });
                                    // The first cache file with a matching device and a non-empty
                                    // type name decides the result. Later files are not searched.
                                    if (!string.IsNullOrEmpty(device?.Type?.Value))
                                    {
                                        return device.Type.Value;
                                    }
                                }
                            }

                        }
                        // Reached when the cache gives no name or no system manager is set. The
                        // revision string is then rebuilt from product code, revision, serial
                        // number and vendor.
                        strProductRevision = PrivalixProducts.ConvertProductCodeToString(etherCATInfo.ProductCode, etherCATInfo.RevisionNo, etherCATInfo.SerialNo, etherCATInfo.VendorId);
                    }
                    
                    return strProductRevision;
                }
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Check if the DriveManager 2.x support the command
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public static bool IsDM2GeneralSupportCommand(IDriveTree drvTree)
        {
            // An inverter channel node is always fully supported. Other nodes are supported only
            // when their root drive's revision starts with "AX5021" or matches the AX8820 pattern.
            // A null node gives false.
            bool bIsFullSupport = false;
            if (drvTree != null)
            {
                bIsFullSupport = drvTree is DMInverterChannelType;
                if (!bIsFullSupport)
                {
                    string strProductRevision = IDriveTreeHelper.GetRootDMDrive(drvTree)?.ProductRevision;
                    if (!string.IsNullOrEmpty(strProductRevision))
                    {
                        bIsFullSupport = Regex.IsMatch(strProductRevision, @"^AX5021") || Regex.IsMatch(strProductRevision, AX8820);
                    }
                }
            }
            return bIsFullSupport;
        }

        /// <summary>
        /// For AMP8xxx revisions, returns the main voltages of the AMPPowersupplyUmainCombis
        /// entries that have the given supply type, in list order. If no entry has that type, or
        /// the revision is not AMP8xxx, the default MainsVoltageOptions array is returned.
        /// </summary>
        public static double[] GetMainsVoltageOptions(string productRev, MainSupplyType supplyType)
        {
            if (!string.IsNullOrEmpty(productRev) && Regex.IsMatch(productRev, AMP8xxx))
            {
                IEnumerable<double> voltages = AMPPowersupplyUmainCombis
                    .Where((UmainSettingCombination p) => p.MainSupplyType == supplyType)
                    .Select((UmainSettingCombination p) => p.MainVoltage);
                if (voltages == null || voltages.Count() <= 0)
                {
                    return MainsVoltageOptions;
                }
                return voltages.ToArray();
            }
            return MainsVoltageOptions;
        }

        /// <summary>
        /// Adds the channel id to the AsciiCode_A character code, so consecutive channel ids give
        /// consecutive letters after "Ch ".
        /// </summary>
        public static string GetInvChnText(int nChnId)
        {
            return "Ch " + ((char)(AsciiCode_A + nChnId)).ToString();
        }

        /// <summary>
        /// Builds the source label for reports: the root drive's name, plus the channel text when
        /// the node is an inverter channel. A null node, or an exception such as a node with no
        /// root drive, gives null.
        /// </summary>
        public static string GetReportSrc(IDriveTree drvTree)
        {
            try
            {
                if (drvTree != null)
                {
                    string strSrc = IDriveTreeHelper.GetRootDMDrive(drvTree).Name;

                    if (drvTree is DMInverterChannelType)
                    {
                        strSrc += " " + GetInvChnText((drvTree as DMInverterChannelType).ChnId);
                    }
                    return strSrc;
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// AX5xxx drives allow a reset whenever the root drive is online. For AX8xxx, AMP8xxx,
        /// MD8xxx and MD6xxx, a non-axis module also needs only to be online. An axis module allows
        /// it only on a channel node that is online and whose linked item path for that channel
        /// starts with the NC root name, so the axis module root node gives false. Unknown
        /// families, or a missing revision, give false.
        /// </summary>
        public static bool IsResetErrorEnabled(IDriveTree drvTree)
        {
            if (drvTree != null)
            {
                TcDMDrive rootDMDrive = IDriveTreeHelper.GetRootDMDrive(drvTree);
                string strProductRevision = rootDMDrive?.ProductRevision;
                if (!string.IsNullOrEmpty(strProductRevision))
                {
                    if (Regex.IsMatch(strProductRevision, AX5xxx))
                    {
                        return rootDMDrive.Status.IsDriveOnline;
                    }
                    else if (Regex.IsMatch(strProductRevision, AX8xxx) ||
                        Regex.IsMatch(strProductRevision, AMP8xxx) ||
                        Regex.IsMatch(strProductRevision, MD8xxx) ||
                        Regex.IsMatch(strProductRevision, MD6xxx))
                    {
                        if (rootDMDrive.IsAxisModule)
                        {
                            if (drvTree is DMInverterChannelType)
                            {
                                // Channel id 0 uses the channel A link path. Any other id uses the
                                // channel B path.
                                string strLinkedTcItemPath = (drvTree as DMInverterChannelType).ChnId == 0 ? rootDMDrive.Status.LinkedTcNcItemPathChnA : rootDMDrive.Status.LinkedTcNcItemPathChnB;
                                return rootDMDrive.Status.IsDriveOnline && !string.IsNullOrEmpty(strLinkedTcItemPath) && strLinkedTcItemPath.StartsWith(NcCncMcConfig.NcCncRootName_NC);
                            }
                            return false;
                        }
                        return rootDMDrive.Status.IsDriveOnline;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the motor cable voltage drop compensation is required for this drive
        /// </summary>
        /// <param name="drvData"></param>
        /// <param name="dsMotor"></param>
        /// <param name="mainSupply"></param>
        /// <param name="umain"></param>
        /// <returns></returns>
        public static VCmpd4MotorCableReq GetVoltageCompensationForMotorCableRequirement(TcDMDrive drvData, DSMotorType dsMotor, MainSupplyType mainSupply, MDDouble umain)
        {
            // Only an AX8xxx axis module driving an AM8 motor (case-insensitive order code prefix)
            // from vendor "Privalix" gets a decision. Everything else returns None. Example: Umain
            // 480 V on any supply other than PHASE_1_DC gives ShouldDo. Umain 400 V, a null Umain,
            // or a PHASE_1_DC supply gives ShouldReset.
            VCmpd4MotorCableReq cableReq = VCmpd4MotorCableReq.None;
            if (drvData != null && !string.IsNullOrEmpty(drvData.ProductRevision) && Regex.IsMatch(drvData.ProductRevision, AX8xxx) && drvData.IsAxisModule && 
                dsMotor != null && !string.IsNullOrEmpty(dsMotor.VendorName) && string.Compare(dsMotor.VendorName, "Privalix", true) == 0)
            {
                if (!string.IsNullOrEmpty(dsMotor?.OrderCode) && dsMotor.OrderCode.StartsWith("AM8", true, CultureInfo.InvariantCulture))
                {
                    // ValueInSI is compared against 410, so the limit is in volts. A value of
                    // exactly 410 falls to ShouldReset.
                    if (umain != null && umain.ValueInSI > 410 && mainSupply != MainSupplyType.PHASE_1_DC)
                    {
                        cableReq = VCmpd4MotorCableReq.ShouldDo;
                    }
                    else
                    {
                        cableReq = VCmpd4MotorCableReq.ShouldReset;
                    }
                }
            }
            return cableReq;
        }

        /// <summary>
        /// Picks the mapping from the concrete helper type of the TwinCAT logic, and the first
        /// matching type test wins. Helpers differ in what they need: AX5000 also takes the block
        /// index, EL70xx needs only the root drive's product revision, and several need the
        /// protocol type. A null logic object or an unlisted helper returns null.
        /// </summary>
        public static MotorDataSheetMapping GetMotorDataSheetMapping(TwinCATLogic tcLogic, int nChn, ConstrTypeType constrType, int nBlock)
        {
            if (tcLogic == null)
            {
                return null;
            }
            if (tcLogic.TcDriveHelper is AX5000TcHelper)
            {
                return AX5000TcHelper.GetMotorDataSheetMapping(constrType, nChn, nBlock);
            }
            else if (tcLogic.TcDriveHelper is AX8000TcHelper)
            {
                return AX8000TcHelper.GetMotorDataSheetMapping(constrType, nChn);
            }
            else if (tcLogic.TcDriveHelper is EL72xxTcHelper)
            {
                return EL72xxTcHelper.GetMotorDataSheetMapping(tcLogic.ProtocalType, constrType);
            }
            else if (tcLogic.TcDriveHelper is ELM72xxTcHelper)
            {
                return ELM72xxTcHelper.GetMotorDataSheetMapping(tcLogic.ProtocalType, constrType, nChn);
            }
            else if (tcLogic.TcDriveHelper is EL74xxTcHelper)
            {
                return EL74xxTcHelper.GetMotorDataSheetMapping(tcLogic.ProtocalType, constrType);
            }
            else if (tcLogic.TcDriveHelper is AMI8000TcHelper)
            {
                return AMI8000TcHelper.GetMotorDataSheetMapping(tcLogic.ProtocalType, constrType);
            }
            else if (tcLogic.TcDriveHelper is EL70xxTcHelper)
            {
                return EL70xxTcHelper.GetMotorDataSheetMapping(tcLogic.RootTcDMDrive?.ProductRevision);
            }

            else if (tcLogic.TcDriveHelper is ELNewStepperDriveHelper)
            {
                return ELNewStepperDriveHelper.GetMotorDataSheetMapping(tcLogic.ProtocalType, constrType, nChn);
            }

            return null;
        }

        /// <summary>
        /// Feedback mappings exist only for AX5000 and AX8000 helpers. Both get the interface pair,
        /// feedback use, rotary flag and channel. Every other helper, a missing helper or a null
        /// logic object gives null.
        /// </summary>
        public static FeedbackDataSheetMapping GetFeedbackDataSheetMapping(TwinCATLogic tcLogic, int nChn, AbsolutePositionInterfaceType absInterfce, RelativePositionInterfaceType relInterface, FeedbackTypeFeedbackUse feedbackUse, bool isRotary)
        {
            if (tcLogic == null)
            {
                return null;
            }
            if (tcLogic.TcDriveHelper != null)
            {
                if (tcLogic.TcDriveHelper is AX5000TcHelper)
                {
                    return AX5000TcHelper.GetFeedbackDataSheetMapping(absInterfce, relInterface, feedbackUse, isRotary, nChn);
                }
                else if (tcLogic.TcDriveHelper is AX8000TcHelper)
                {
                    return AX8000TcHelper.GetFeedbackDataSheetMapping(absInterfce, relInterface, feedbackUse, isRotary, nChn);
                }
            }
            return null;
        }

        /// <summary>
        /// Brake mappings cover AX8000, AX5000 (always with block 0), EL72xx and ELM72xx. Only
        /// ELM72xx and the AX helpers use the channel number. Anything else gives null.
        /// </summary>
        public static MotorBrakeDataSheetMapping GetMotorBrakeDataSheetMapping(TwinCATLogic tcLogic, int nChn)
        {
            if (tcLogic == null)
            {
                return null;
            }
            if (tcLogic.TcDriveHelper != null)
            {
                if (tcLogic.TcDriveHelper is AX8000TcHelper)
                {
                    return AX8000TcHelper.GetMotorBrakeDataSheetMapping(nChn);
                }
                else if (tcLogic.TcDriveHelper is AX5000TcHelper)
                {
                    return AX5000TcHelper.GetMotorBrakeDataSheetMapping(nChn, 0);
                }
                else if (tcLogic.TcDriveHelper is EL72xxTcHelper)
                {
                    return EL72xxTcHelper.GetMotorBrakeDataSheetMapping(tcLogic.ProtocalType);
                }
                else if (tcLogic.TcDriveHelper is ELM72xxTcHelper)
                {
                    return ELM72xxTcHelper.GetMotorBrakeDataSheetMapping(tcLogic.ProtocalType, nChn);
                }
            }
            return null;
        }

        #endregion
        #endregion

        #region IDisposable

        /// <summary>
        /// Does the cleanup and then suppresses finalization, in the standard disposable pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Reset runs only on an explicit Dispose. A call with disposing false does nothing.
            if (disposing)
            {
                Reset();
            }
        }
        #endregion

        #region Project

        public string ProjectDirectory { get; set; }

        public List<string> GetTcPathsInSolution()
        {
            // Returns null when no solution was supplied.
            return dm2Solution?.GetTcPrjFullPathsInSolution();
        }

        public Dictionary<string, TcMD2TcDM> TcMD2DMModelAndFullPathDic
        {
            get
            {
                if (tcMD2DMModelFullPathDic == null)
                {
                    tcMD2DMModelFullPathDic = new Dictionary<string, TcMD2TcDM>();
                }
                return tcMD2DMModelFullPathDic;
            }
        }

        /// <summary>
        /// Reads "export2DM.xml" from the directory of each motion designer project in the solution
        /// and keys the result by that file's full path. Projects without the file are skipped.
        /// Only an InvalidVersionException is reported, as information, and any other error while
        /// reading propagates. Returns null when there is no solution or no project paths, and an
        /// empty dictionary when none of the files exist.
        /// </summary>
        public Dictionary<string, TcMD2TcDM> GetMD2DMDictInCurSolution()
        {
            if (dm2Solution != null)
            {
                List<string> mdPrjPaths = dm2Solution.GetTcMDPrjFullPathsInSolution();
                if (mdPrjPaths?.Count > 0)
                {
                    Dictionary<string, TcMD2TcDM> md2DmDic = new Dictionary<string, TcMD2TcDM>();
                    foreach (string mdPrjPath in mdPrjPaths)
                    {
                        string exportFile = Path.Combine(Path.GetDirectoryName(mdPrjPath), "export2DM.xml");
                        if (File.Exists(exportFile))
                        {
                            try
                            {
                                // Comments, processing instructions and whitespace are skipped so
                                // the serializer sees only the data nodes.
                                XmlReaderSettings settings = new XmlReaderSettings();
                                settings.IgnoreComments = true;
                                settings.IgnoreProcessingInstructions = true;
                                settings.IgnoreWhitespace = true;
                                using (XmlReader reader = XmlReader.Create(exportFile, settings))
                                {
                                    XmlSerializer serializer = new XmlSerializer(typeof(TcMD2TcDM));
                                    TcMD2TcDM md2Dm = (TcMD2TcDM)serializer.Deserialize(reader);
                                    md2DmDic.Add(exportFile, md2Dm);
                                }
                            }
                            catch (Privalix.TcDriveCommon.Exceptions.InvalidVersionException ex)
                            {
                                WriteReport(string.Format("Failed to load motion designer export file '{0}' --- {1}", exportFile, ex.Message), ReportType.Information, null, false);
                            }
                        }
                    }
                    return md2DmDic;
                }
            }
            return null;
        }

        public DriveManagerPrj DMProj
        {
            get
            {
                return prj;
            }
        }

        /// <summary>
        /// Any tree item read from the file is discarded. Restoring against the TwinCAT
        /// configuration runs only when a drive element was found, and a null result means the file
        /// held none.
        /// </summary>
        public TcDMDrive LoadTcDMDrive(string fileName)
        {
            TreeItem loadTreeItem;
            TcDMDrive loadDmdrv;
            GetTreeItemTcDMDriveFromFile(fileName, out loadTreeItem, out loadDmdrv);
            if (loadDmdrv != null)
            {
                TryRestoreByTcDMDriveInTwinCAT(loadDmdrv);
            }
            return loadDmdrv;
        }

        /// <summary>
        /// Accepts two root forms. A bare TcDMDrive element is read directly. A TreeItem root gives
        /// the tree item itself, and its drive is the last TcDMDrive child under its Xml element.
        /// Any exception is rethrown to the caller.
        /// </summary>
        private void GetTreeItemTcDMDriveFromFile(string fileName, out TreeItem loadTreeItem, out TcDMDrive loadDmdrv)
        {
            loadDmdrv = null;
            loadTreeItem = null;
            try
            {
                using (FileStream stream = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    XDocument doc = XDocument.Load(stream);
                    XElement drvElement = null;
                    if (doc.Root.Name == "TcDMDrive")
                    {
                        drvElement = doc.Root;
                    }
                    else if (doc.Root.Name == "TreeItem")
                    {
                        loadTreeItem = TcSmTreeItem.GetTreeItem(doc.ToString());
                        XElement xmlElement = doc.Root.Element("Xml");
                        if (xmlElement != null)
                        {
                            IEnumerable<XElement> drvElements = xmlElement.Elements("TcDMDrive");
                            if (drvElements != null && drvElements.Count() > 0)
                            {
                                drvElement = drvElements.LastOrDefault();
                            }
                        }
                    }

                    if (drvElement != null)
                    {
                        // A drive from a tree item is parameterizable only if its EtherCAT slave
                        // has a mailbox. A bare drive file is always treated as parameterizable.
                        bool bIsParameterizable = loadTreeItem != null ? loadTreeItem.EtherCAT?.Slave?.Mailbox != null : true;
                        loadDmdrv = new TcDMDrive() { IsParameterizable = bIsParameterizable };
                        if (bIsParameterizable)
                        {
                            loadDmdrv.ReadXml(drvElement);
                        }
                        else
                        {
                            // A non-parameterizable drive is read through the base type and copied
                            // across, so only the base part of the XML is taken.
                            TcDMDriveBase dmDriveBase = new TcDMDriveBase();
                            dmDriveBase.ReadXml(drvElement);
                            dmDriveBase.IsParameterizable = bIsParameterizable;
                            dmDriveBase.CopyTo(loadDmdrv);
                        }

                        if (loadTreeItem != null)
                        {
                            loadDmdrv.IsParameterizable = loadTreeItem.EtherCAT?.Slave?.Mailbox != null;
                            if (loadDmdrv.TcLink != null)
                            {
                                // The slave info and previous-port settings are cloned from the
                                // tree item. A null anywhere along the EtherCAT path leaves the
                                // value null.
                                loadDmdrv.TcLink.Info = loadTreeItem.EtherCAT != null && loadTreeItem.EtherCAT.Slave != null && loadTreeItem.EtherCAT.Slave.Info != null ? loadTreeItem.EtherCAT.Slave.Info.Clone() : null;
                                loadDmdrv.TcLink.SelectedPreviousPort = loadTreeItem.EtherCAT != null && loadTreeItem.EtherCAT.Slave != null && loadTreeItem.EtherCAT.Slave.SelectedPreviousPort != null ? loadTreeItem.EtherCAT.Slave.SelectedPreviousPort.Clone() : null;
                            }
                            loadDmdrv.ImageData = loadTreeItem.TreeImageData16x14;
                            if (loadDmdrv.IsAxisModule && loadDmdrv.Inverter != null && loadDmdrv.Inverter.Channels != null)
                            {
                                foreach (DMInverterChannelType chn in loadDmdrv.Inverter.Channels)
                                {
                                    if (chn.TcLink != null && loadDmdrv.TcLink != null)
                                    {
                                        // Every axis channel link gets the same Info object as the
                                        // drive link, not a copy.
                                        chn.TcLink.Info = loadDmdrv.TcLink.Info;
                                    }
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(loadDmdrv.OrderCode))
                        {
                            // When the stored order code is not in the database, the drive type is
                            // looked up from the product revision and the order code is replaced
                            // by the one found. DataBaseType is set even when both lookups fail,
                            // which leaves it null.
                            TcDriveBase.DriveType driveType = LookupDriveType(loadDmdrv.OrderCode);
                            if (driveType == null)
                            {
                                driveType = LookupDriveTypeFromProductRevision(loadDmdrv.ProductRevision);
                                if (driveType != null)
                                {
                                    loadDmdrv.OrderCode = driveType.OrderCode;
                                }
                            }
                            loadDmdrv.DataBaseType = driveType;
                            loadDmdrv.DataBaseModel = DrivePoolExtra.Instance.LookupFromOrderCode(loadDmdrv.OrderCode);
                            if (loadDmdrv.IsParameterizable)
                            {
                                if (loadDmdrv.IsPowerSupply)
                                {
                                    // A power supply missing its infeed or mains data gets a fresh
                                    // infeed built from the drive. An existing one only has its
                                    // mains database model refreshed from the looked-up model,
                                    // which may set it to null.
                                    if (loadDmdrv.Infeed == null || loadDmdrv.Infeed.PowerSupplyMains == null)
                                    {
                                        loadDmdrv.Infeed = new InfeedType(loadDmdrv);
                                    }
                                    else
                                    {
                                        loadDmdrv.Infeed.PowerSupplyMains.DatabaseModel = loadDmdrv.DataBaseModel?.InfeedModule;
                                    }
                                }
                                if (loadDmdrv.IsRegenerator)
                                {
                                    // Regenerators follow the same rule as the infeed: create the
                                    // data when it is missing, otherwise refresh the mains
                                    // database model.
                                    if (loadDmdrv.Regenerator == null || loadDmdrv.Regenerator.RegenTypePowerSupplyMains == null)
                                    {
                                        loadDmdrv.Regenerator = new RegenType(loadDmdrv);
                                    }
                                    else
                                    {
                                        loadDmdrv.Regenerator.RegenTypePowerSupplyMains.DatabaseModel = loadDmdrv.DataBaseModel?.RegeneratorModule;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Saves every top-level drive reference, and each reference saves its sub-references. Here
        /// storing in TwinCAT defaults to true, while SaveDriveData defaults to false.
        /// </summary>
        public void SaveProject(bool bStoreInTC = true)
        {
            if (DMProj != null)
            {
                foreach (DriveRefType drvRef in DMProj.DriveRefs)
                {
                    SaveDriveData(drvRef, bStoreInTC);
                }
            }
        }

        public void SaveDriveData(DriveRefType drvRef, bool bStoreInTC = false)
        {
            try
            {
                // A missing target directory is created, and the method then busy-waits until it
                // appears, for up to 10 seconds. A failure is reported, and the save carries on
                // only if storing in TwinCAT was requested.
                string strDir = System.IO.Path.GetDirectoryName(drvRef.FileName);
                if (!string.IsNullOrEmpty(strDir) && !System.IO.Directory.Exists(strDir))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(strDir);
                        Stopwatch stopwatch = new Stopwatch();
                        stopwatch.Start();
                        while (!System.IO.Directory.Exists(strDir))
                        {
                            if (stopwatch.ElapsedMilliseconds > 10000)
                            {
                                throw new InvalidOperationException(string.Format("{0} can not be created.", strDir));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteReport(ex, null, false);
                    }
                }
                bool bDirExists = !string.IsNullOrEmpty(strDir) && System.IO.Directory.Exists(strDir);
                // The non-short-circuit OR evaluates both flags. Data is written when the
                // directory exists or TwinCAT storage is requested, and bDirExists tells
                // SaveAndStore whether the file can be written.
                if (bDirExists | bStoreInTC)
                {
                    SaveAndStore(drvRef.Data, drvRef.FileName, bStoreInTC, bDirExists);
                }
                // Sub-references are saved recursively with the same storage flag, even when the
                // parent's directory could not be made. Any exception is reported and not
                // rethrown.
                if (drvRef.Items.Count > 0)
                {
                    foreach (DriveRefType subRef in drvRef.Items)
                    {
                        SaveDriveData(subRef, bStoreInTC);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, null, false);
            }
        }

        public void SaveTcDMDrive(TcDMDrive dmdrv, string fileName, bool bStoreInTC)
        {
            try
            {
                // A null drive is ignored. When SaveAndStore returns false, the drive is written
                // to fileName as tab-indented XML. Errors are reported against the file name.
                if (dmdrv != null && !SaveAndStore(dmdrv, fileName, bStoreInTC, true))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.IndentChars = "\t";
                    using (XmlWriter writer = XmlWriter.Create(fileName, settings))
                    {
                        dmdrv.WriteXml(writer, false);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, fileName, false);
            }
        }

        public static string GetErrorMessage(long nErr)
        {
            // The default text is the code as eight hex digits, for example 255 gives
            // "0x000000FF". It is replaced by the XML enum name only when the code, cast to int
            // (keeping its low 32 bits), is a defined DMErrorCode with a non-empty name.
            string strMsg = string.Format("0x{0:X8}", nErr);
            if (Enum.IsDefined(typeof(DMErrorCode), (int)nErr))
            {
                string strName = DMUtil.GetXmlEnumName<DMErrorCode>((DMErrorCode)(int)nErr);
                if (!string.IsNullOrEmpty(strName))
                {
                    strMsg = strName;
                }
            }
            return strMsg;
        }

        #endregion
    }
}
