/*
 * Holds one part of the partial TwinCATLogic class, which connects a drive model to a TwinCAT
 * system manager, to ADS clients and to CoE or SoE mailbox access. The constructor captures the
 * system manager and target NetId. Static helpers merge CoE and SoE init commands into a target's
 * startup list. Other methods switch the EtherCAT ADS server port on image items, and pass
 * feedback-connector and nameplate requests on to the drive helper. UpdateDriveState recomputes a
 * drive's link, mode, identity and online status and builds a readable offline reason. The cached
 * NetId, NC dictionaries and protocol objects are shared by these paths and released by Dispose.
 */
using Privalix.TcMbxGateway;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using CalreTra;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.TypeSystem;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib.Culture;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// TwinCAT Logic
    /// </summary>
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        #region Members
        // Solution related data representation
        TcSysManager sysMan;

        /// <summary>
        /// I/O tree item of the current drive. Its PathName limits which EtherCAT devices the
        /// ADS-server methods touch, and its Disabled state sets the drive's disabled flag in
        /// UpdateDriveState.
        /// </summary>
        TcSmTreeItem ioItem;
        /// <summary>
        /// Drive-side ADS client. Dispose releases it, and UpdateDriveState will only read the
        /// slave identity when this client has an address or a mailbox gateway is set.
        /// </summary>
        TcDM2Ads adsDriveClient;

        /// <summary>
        /// Alternative channel to the ADS drive client. When it is set, UpdateDriveState may read
        /// the identity even without a drive ADS address.
        /// </summary>
        MbxGatewayAccess mbxGatewayAccess;
        /// <summary>
        /// CoE protocol object. UpdateDriveState prefers it over soe when both are set.
        /// </summary>
        CoE coe;
        SoE soe;

        /// <summary>
        /// Target AMS NetId last seen from the system manager. When the live value differs,
        /// UpdateDriveState reinitialises the drive. It stays null if the system manager was not
        /// ready at construction.
        /// </summary>
        string curTargetNetId;
        long curTcSysAdsError;

        /// <summary>
        /// Second ADS client, released together with adsDriveClient in Dispose.
        /// </summary>
        TcDM2Ads adsSysServiceClient;

        ParaDataManager paraManager;

        ITcDriveHelper tcDriveHelper;
        TcDMDrive rootTcDMDrive;

        bool isReady;

        bool bReportedDescNotFound;
        bool bReportedMultiDescFiles;
        bool bReportedEtherCATCacheNotFound;

        EtherCATCache etherCatCache;

        EcProtocolType protocalType;

        CoEDataGenHelper coedataGenHelper = null;

        SoEDataGenHelper soedataGenHelper = null;

        /// <summary>
        /// Starts as the invariant culture and is exposed through CurrentCulture. It formats values
        /// such as the SoE display value set in EnsureImportedEtherCATSlaveMailboxSoEInitCmd.
        /// </summary>
        CultureInfo currentCulture = CultureInfo.InvariantCulture;

        List<ParaData> baseParalist;

        List<ParaData> finalParalist;
        bool initSoESetValueWithDefaultValueIsDone;

        DiagManager diagManager;

        /// <summary>
        /// NC tree items cached per channel id (ChnId). UpdateDriveState drops a channel's entry
        /// through ResetChnNcItem when that channel loses its NC path.
        /// </summary>
        Dictionary<int, TcSmTreeItem> chnNcItemDic = new Dictionary<int, TcSmTreeItem>();
        /// <summary>
        /// NC axis wrappers per channel id. They are cleared alongside chnNcItemDic through
        /// ResetChnNcWrapper.
        /// </summary>
        Dictionary<int, NcAxisDefWrapper> chnNcWrapperDic = new Dictionary<int, NcAxisDefWrapper>();
        Dictionary<IDriveTree, bool> dicTreeAdvancedTuningSupported = new Dictionary<IDriveTree, bool>();

        /// <summary>
        /// Axis names used for scope signals, shared internally across the partial class.
        /// </summary>
        internal const string
            ScropePosAxisName = "Position",
            ScropeVeloAxisName = "Velocity",
            ScropeLagAxisName = "Lag",
            ScropeTorqAxisName = "Torque";

        const int TcComServerPort = 10;

        const uint CATID_DynContainer = 0x03020001;

        const uint IdxOff_DynContainers = 0x03021030;

        const uint IdxOff_NumCatIds = 1;

        const uint IdxOff_CatIdList = 0;

        const uint IdxGrp_Categories = 0x112;

        #endregion

        /// <summary>
        /// Returns the ADS error code as an int when the exception is an AdsErrorException or a
        /// subclass, and null for any other exception or for a null argument, because the `is` test
        /// fails on null.
        /// </summary>
        public static Nullable<int> CheckAndGetAdsErrorCode(Exception exp)
        {
            Nullable<int> code = null;
            if (exp is AdsErrorException)
            {
                AdsErrorException adsexp = exp as AdsErrorException;
                code = (int)adsexp.ErrorCode;
            }
            return code;
        }

        #region Constructor

        /// <summary>
        /// Standard dispose pattern. The managed resources are released in Dispose(bool), and
        /// finalization is suppressed because nothing is left for a finalizer to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does work. It releases the two ADS clients and the SoE and CoE
        /// objects. Each field is set to null after disposal, so a second Dispose call skips them.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (adsDriveClient != null)
                {
                    adsDriveClient.Dispose();
                    adsDriveClient = null;
                }

                if (adsSysServiceClient != null)
                {
                    adsSysServiceClient.Dispose();
                    adsSysServiceClient = null;
                }

                if (soe != null)
                {
                    soe.Dispose();
                    soe = null;
                }

                if (coe != null)
                {
                    coe.Dispose();
                    coe = null;
                }
            }
        }

        /// <summary>
        /// Instantiate the twincat logic with the given system manager and reporter.
        /// </summary>
        /// <param name="sysman"></param>
        /// <param name="reporter"></param>
        public TwinCATLogic(TcSysManager sysman, Privalix.TcDriveCommon.ITcDriveReporter reporter)
            : base(reporter)
        {
            // The NetId is read only from a ready system manager. Otherwise curTargetNetId stays
            // null, and the first linked UpdateDriveState sees a different NetId and calls
            // InitReset.
            sysMan = sysman;
            if (sysMan != null && sysMan.IsReady)
            {
                curTargetNetId = sysMan.GetTargetNetId();
            }

            DSLAccess = new DSLAccess();

            // Prepares the NC configuration state when the object is built, before any drive
            // update uses it.
            InitResetNcConfig();
        }

        #endregion

        #region Public Properties
        public CultureInfo CurrentCulture
        {
            get
            {
                return currentCulture;
            }
        }

        /// <summary>
        /// Does nothing when no system manager is attached, because of the null-conditional call.
        /// </summary>
        internal void EnsureConsumeXml(TcSmTreeItem smTreeItem, string xmlStr)
        {
            sysMan?.EnsureConsumeXml(smTreeItem, xmlStr);
        }

        /// <summary>
        /// True only for an axis module whose inverter has more than one channel and whose
        /// ProductRevision matches "^AX" or the EL7062 pattern. A single-channel drive returns
        /// false whatever its revision. drvData must not be null.
        /// </summary>
        public bool HasConfiguredChannelCurrents(TcDMDrive drvData)
        {
            if (drvData.IsAxisModule && drvData.Inverter?.Channels != null && drvData.Inverter.Channels.Count > 1)
            {
                return (Regex.IsMatch(drvData.ProductRevision, "^AX") || Regex.IsMatch(drvData.ProductRevision, DriveLogic.EL7062));
            }

            return false;
        }

        /// <summary>
        /// Merges one CoE init command into the target's startup list. The match is on Index and
        /// SubIndex, compared as numbers after Extra.ParseHexDecStringToInt rather than as raw
        /// strings. A new entry is cloned from the source. An existing entry is overwritten but
        /// keeps its own comment. Any exception inside is swallowed and reported as false.
        /// </summary>
        public static bool EnsureImportedEtherCATSlaveMailboxCoEInitCmd(TwinCATLogic targetTcLogic, List<ParaData> parameters, int? targetChannel, EthernCATSlaveMailboxCoEInitCmd sourceCoeInitCmd, string requestedComment, bool createIfNotExisted)
        {
            try
            {
                // The parameters list is only checked for null here. A null target, list or source
                // command returns false without touching the startup list.
                if (targetTcLogic != null && parameters != null && sourceCoeInitCmd != null)
                {
                    int nSourceIndex = Extra.ParseHexDecStringToInt(sourceCoeInitCmd.Index);
                    int nSourceSubIndex = Extra.ParseHexDecStringToInt(sourceCoeInitCmd.SubIndex);

                    // An entry matches only when both it and the source have non-empty Index and
                    // SubIndex that parse to the same numbers. Entries with an empty index can
                    // never be matched, so a new copy would be added for them.
                    EthernCATSlaveMailboxCoEInitCmd coeInitCmd = targetTcLogic.Startuplist.CoEInitCmdList.FirstOrDefault(c => (!string.IsNullOrEmpty(c.Index) && !string.IsNullOrEmpty(sourceCoeInitCmd.Index) && Extra.ParseHexDecStringToInt(c.Index) == nSourceIndex && !string.IsNullOrEmpty(c.SubIndex) && !string.IsNullOrEmpty(sourceCoeInitCmd.SubIndex) && Extra.ParseHexDecStringToInt(c.SubIndex) == nSourceSubIndex));

                    if (coeInitCmd == null && createIfNotExisted)
                    {
                        // The clone keeps the caller's source untouched, and only the copy carries
                        // the requested comment.
                        EthernCATSlaveMailboxCoEInitCmd newInitCmd = sourceCoeInitCmd.Clone() as EthernCATSlaveMailboxCoEInitCmd;
                        newInitCmd.Comment = requestedComment;
                        targetTcLogic.Startuplist.CoEInitCmdList.Add(newInitCmd);

                        return true;
                    }
                    else
                    {
                        // CopyTo overwrites every copied field, including Comment, so the target's
                        // comment is saved first and restored afterwards.
                        string originalComment = coeInitCmd.Comment;
                        sourceCoeInitCmd.CopyTo(coeInitCmd);
                        coeInitCmd.Comment = originalComment;

                        return true;
                    }
                }
            }
            catch
            {
                ;
            }
            return false;
        }

        /// <summary>
        /// Merges one SoE init command into the target's startup list. The match is on IDN together
        /// with the given drive number. On both the create and the update path, DriveNo is forced
        /// to nDriveNo and, as with CoE, an existing comment is preserved. Exceptions are swallowed
        /// and give false.
        /// </summary>
        public static bool EnsureImportedEtherCATSlaveMailboxSoEInitCmd(TwinCATLogic targetTcLogic, List<ParaData> parameters, int nDriveNo, EthernCATSlaveMailboxSoEInitCmd sourceSoeInitCmd, string requestedComment, bool createIfNotExisted)
        {
            try
            {
                if (targetTcLogic != null && parameters != null && sourceSoeInitCmd != null)
                {
                    EthernCATSlaveMailboxSoEInitCmd soeInitCmd = targetTcLogic.Startuplist.SoEInitCmdList.FirstOrDefault(c => c.IDN == sourceSoeInitCmd.IDN && c.DriveNo == nDriveNo);

                    byte[] data = null;
                    // Special case for the AX5000 helper. For IDN P-0-0054 the payload is rebuilt
                    // from the target drive's own order code instead of keeping the source data.
                    if (targetTcLogic.TcDriveHelper is AX5000TcHelper)
                    {
                        int nIDN = SoE.GetIDNfromStr("P-0-0054");

                        if (sourceSoeInitCmd.IDN == nIDN)
                        {
                            SoEData soeData = (SoEData)((AX5000TcHelper)targetTcLogic.TcDriveHelper).LookupSoEDataItem(parameters, nIDN, null);
                            if (soeData != null)
                            {
                                // Keeps the first six characters of the root drive's order code
                                // and masks the rest. For example, "ABCDEF-1234-5678" becomes
                                // "ABCDEF-0000-####". An order code shorter than six characters
                                // throws, and the method returns false.
                                string modelPowerInfo = targetTcLogic.RootTcDMDrive.OrderCode.Substring(0, 6) + "-0000-####";
                                // The set value is written on a clone so the looked-up parameter
                                // in the list stays unchanged. The clone's binary startup form
                                // becomes the command data.
                                SoEData soeDataCloned = (SoEData)soeData.Clone(null);
                                soeDataCloned.SetDisplayValue(nDriveNo, WhichValue.SetValue, modelPowerInfo, targetTcLogic.CurrentCulture, true);
                                data = soeDataCloned.GetStartuplistBinaryArrFromValue(nDriveNo, WhichValue.SetValue);
                            }
                        }
                    }

                    if (soeInitCmd == null && createIfNotExisted)
                    {
                        EthernCATSlaveMailboxSoEInitCmd newInitCmd = sourceSoeInitCmd.Clone() as EthernCATSlaveMailboxSoEInitCmd;
                        newInitCmd.DriveNo = nDriveNo;
                        newInitCmd.Comment = requestedComment;
                        // data is non-null only in the P-0-0054 case. Otherwise the cloned source
                        // data is kept.
                        if (data != null)
                        {
                            newInitCmd.Data = data;
                        }
                        targetTcLogic.Startuplist.SoEInitCmdList.Add(newInitCmd);

                        return true;
                    }
                    else
                    {
                        string originalComment = soeInitCmd.Comment;
                        sourceSoeInitCmd.CopyTo(soeInitCmd);
                        // CopyTo carries over the source's drive number, so it is reset to the
                        // requested drive afterwards.
                        soeInitCmd.DriveNo = nDriveNo;
                        soeInitCmd.Comment = originalComment;
                        if (data != null)
                        {
                            soeInitCmd.Data = data;
                        }
                        return true;
                    }
                }
            }
            catch
            {
                ;
            }
            return false;
        }

        /// <summary>
        /// Reads ImageDef/AdsServer/Port from the item's XML. A non-zero port means the server is
        /// on. A missing element, a non-numeric port or any XML error counts as off.
        /// </summary>
        private bool IsEtherCATAdsServerIsOn(TcSmTreeItem imageSmItem)
        {
            try
            {
                var root = XDocument.Parse(imageSmItem.ProduceXml()).Root;
                var port = int.Parse(root.Element("ImageDef").Element("AdsServer").Element("Port").Value);
                return (port != 0);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Walks the devices root ("TIID"). It only looks at children with ItemSubType 111 whose
        /// path is contained in the current ioItem path, and checks their children of ItemType 3
        /// and ItemSubType 3. It returns false at the first such image with port 0. It returns true
        /// when the system manager is not ready, ioItem is null or nothing matches.
        /// </summary>
        public bool IsEtherCATAdsServerEnabled()
        {
            if (sysMan != null && sysMan.IsReady)
            {
                TcSmTreeItem devicesNode = sysMan.LookupTreeItem("TIID");
                if (devicesNode != null)
                {
                    foreach (TcSmTreeItem childItem in devicesNode.GetChilds())
                    {
                        if (childItem.ItemSubType == 111 && ioItem != null && ioItem.PathName.Contains(childItem.PathName))
                        {
                            foreach (TcSmTreeItem device in childItem.GetChilds())
                            {
                                if (device.ItemType == 3 && device.ItemSubType == 3 && !IsEtherCATAdsServerIsOn(device))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the same items as IsEtherCATAdsServerEnabled and rewrites only those whose current
        /// state differs from bEnable. Errors are reported but not thrown.
        /// </summary>
        public void EnableEtherCATAdsServer(bool bEnable)
        {
            try
            {
                if (sysMan != null && sysMan.IsReady)
                {
                    TcSmTreeItem devicesNode = sysMan.LookupTreeItem("TIID");
                    if (devicesNode != null)
                    {
                        int nChildCount = 0;
                        foreach (TcSmTreeItem childItem in devicesNode.GetChilds())
                        {
                            if (childItem.ItemSubType == 111 && ioItem != null && ioItem.PathName.Contains(childItem.PathName))
                            {
                                foreach (TcSmTreeItem device in childItem.GetChilds())
                                {
                                    if (device.ItemType == 3 && device.ItemSubType == 3 && (IsEtherCATAdsServerIsOn(device) != bEnable))
                                    {
                                        // The enabled port is offset by the tree item id, so each
                                        // image gets its own port. For example, id 5 gives 27904 +
                                        // 5 = 27909. Disabling writes port 0, which
                                        // IsEtherCATAdsServerIsOn reads as off.
                                        int nPort = bEnable ? 27904 + (int)device.TreeItemId.Value : 0;
                                        string requestedXmlStr = string.Format(@"<TreeItem><ImageDef><AdsServer><Port>{0}</Port><CreateSymbols>true</CreateSymbols></AdsServer></ImageDef></TreeItem>", nPort);
                                        // Applies the XML fragment to the tree item through the
                                        // system manager, which also turns on symbol creation.
                                        EnsureConsumeXml(device, requestedXmlStr);
                                        ++nChildCount;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                WriteReport(excp, null, false);
            }
        }
        #endregion

        #region Support for Real Time Error Feedback
        public Dictionary<int, string> GetFeedbackPossibleConnectors(
            IDriveTree drvTree,
            DMInverterChannelTypeBlock workBlock,
            FeedbackTypeFeedbackUse feedbackuse, bool bForScanPurpose)
        {
            // A scan request skips the selectability rules. Otherwise null is returned unless
            // IsFeedbackConnectorSelectable allows the feedback use. workBlock must be non-null
            // because its Id is passed on.
            if (bForScanPurpose || (!bForScanPurpose && IsFeedbackConnectorSelectable(drvTree, workBlock, feedbackuse)))
            {
                if (TcDriveHelper != null)
                {
                    return TcDriveHelper.GetFeedbackPossibleConnectors(drvTree, workBlock.Id, feedbackuse, bForScanPurpose);
                }
            }
            return null;
        }

        /// <summary>
        /// Selectable only for an inverter channel whose block has feedback. AMP8xxx revisions
        /// never allow it. The first feedback entry with the requested use must have a database
        /// model whose absolute interface is not SSI binary. Even then only AX5xxx or AX8xxx
        /// revisions return true. The revision is taken from rootTcDMDrive, not from drvTree.
        /// </summary>
        public bool IsFeedbackConnectorSelectable(IDriveTree drvTree, DMInverterChannelTypeBlock workBlock, FeedbackTypeFeedbackUse feedbackuse)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && workBlock != null && workBlock.Feedback != null)
            {
                if (Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AMP8xxx))
                {
                    return false;
                }

                DMFeedbackType selFBType = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
                if (selFBType != null && selFBType.FeedbackDatabaseModel != null)
                {
                    if (selFBType.FeedbackDatabaseModel.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item10SSIbinary)
                    {
                        return false;
                    }

                    if (Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AX5xxx))
                    {
                        return true;
                    }
                    else if (Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AX8xxx))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Passes the query to the drive helper. It returns 0 when no helper is set.
        /// </summary>
        public int GetFeedbackSelectedConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.GetFeedbackSelectedConnector(drvTree, nBlock, feedbackuse);
            }
            return 0;
        }

        /// <summary>
        /// Passes the request to the drive helper. It returns null when no helper is set, so
        /// callers must allow for a missing result.
        /// </summary>
        public VerifyResult TrySetFeedbackConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, int nSelConnector)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.TrySetFeedbackConnector(drvTree, nBlock, feedbackuse, nSelConnector);
            }
            return null;
        }

        #endregion

        #region EtherCAT Support

        /// <summary>
        /// The text encoding follows the protocol: SoE encoding for SoE, and CoE encoding for every
        /// other protocol value.
        /// </summary>
        public NAMEPLATE NewNamePlate(IDriveTree drvTree, ConstrTypeType motorConstructionType)
        {
            Encoding enc = ProtocalType == EcProtocolType.SoE ? SoE.Encoding : CoE.Encoding;
            return NAMEPLATE.New(motorConstructionType, enc);
        }

        /// <summary>
        /// Reads the whole file at once. File errors are not caught here, unlike in
        /// SaveNamePlateAsBinFile, and the protocol encoding is chosen the same way as in
        /// NewNamePlate.
        /// </summary>
        public NAMEPLATE LoadNamePlateFromBinFile(string binFileName)
        {
            byte[] data = File.ReadAllBytes(binFileName);
            Encoding enc = ProtocalType == EcProtocolType.SoE ? SoE.Encoding : CoE.Encoding;
            return ElectronicDataSheet.GetNamePlate(data, enc);
        }

        /// <summary>
        /// Returns false for a null nameplate or when serialising or writing fails. Failures are
        /// reported rather than thrown.
        /// </summary>
        public bool SaveNamePlateAsBinFile(NAMEPLATE nameplate, string binFileName)
        {
            try
            {
                if (nameplate != null)
                {
                    byte[] data = ElectronicDataSheet.GetBytes(nameplate);
                    File.WriteAllBytes(binFileName, data);
                    return true;
                }
            }
            catch (Exception exp)
            {
                WriteReport(exp, null, false);
            }
            return false;
        }

        /// <summary>
        /// Returns null when no drive helper is set.
        /// </summary>
        public DMCommandModel GetSaveNameplateDMCommandModel(IDriveTree drvTree)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.GetSaveNameplateDMCommandModel(drvTree);
            }
            return null;
        }

        /// <summary>
        /// Awaits the helper's write. It returns null when no helper is set.
        /// </summary>
        public async Task<VerifyResult> WriteNamePlate(IDriveTree drvTree, List<ParaData> _parameters, NAMEPLATE nameplate)
        {
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.WriteNamePlate(drvTree, _parameters, nameplate);
            }
            return null;
        }

        /// <summary>
        /// Awaits the helper's read. It returns null when no helper is set.
        /// </summary>
        public async Task<NAMEPLATE> ReadNamePlate(IDriveTree drvTree)
        {
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.ReadNamePlate(drvTree);
            }
            return null;
        }

        /// <summary>
        /// In MQTT mode the target is treated as started without asking the system manager.
        /// Otherwise a missing or not-ready system manager, or any exception, gives false.
        /// </summary>
        public bool IsTargetTwinCATStarted()
        {
            if (IsMqttMode())
                return true;

            try
            {
                if (sysMan != null && sysMan.IsReady)
                    return sysMan.IsTwinCATStarted();
            }
            catch { }

            return false;
        }

        #endregion

        #region Methods for Updating Tc Target System State
        /// <summary>
        /// Public entry for refreshing a drive. Any exception from UpdateDriveState is swallowed,
        /// so callers never see a failed refresh as an exception.
        /// </summary>
        public async Task UpdateTcSysState(IDriveTree drvTree)
        {
            try
            {
                await UpdateDriveState(drvTree);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recomputes the root drive's status in stages. It finds the linked I/O item,
        /// reinitialises on a NetId change, and reads the ADS state. When TwinCAT is started and
        /// the item is enabled, it reads the slave identity, compares it with the linked info and
        /// sets online, EtherCAT and per-channel axis states. Each reason for being offline is
        /// appended to one text that ends up in Status.OfflineReason.
        /// </summary>
        async Task UpdateDriveState(IDriveTree drvTree)
        {
            try
            {
                TcDMDrive drvData = IDriveTreeHelper.GetRootDMDrive(drvTree);
                TcSmTreeItem drvTcIoTree = null;
                StringBuilder offlineReasonSB = new StringBuilder();
                // Set only when the link is known to be gone: either no path is stored or a ready
                // system manager found nothing. A system manager that is not ready, or a lookup
                // exception, leaves it false, so stored paths survive a temporary outage.
                bool bIoItemConfirmedMissing = false;

                if (drvData != null && drvData.TcLink != null)
                {
                    if (string.IsNullOrEmpty(drvData.TcLink.IoItemPathName))
                    {
                        drvData.Status.IsTcIoItemLinked = false;
                        bIoItemConfirmedMissing = true;
                    }
                    else
                    {
                        try
                        {
                            if (sysMan != null && sysMan.IsReady)
                            {
                                drvTcIoTree = sysMan.LookupTreeItem(drvData.TcLink.IoItemPathName);
                                drvData.Status.IsTcIoItemLinked = (drvTcIoTree != null);
                                bIoItemConfirmedMissing = (drvTcIoTree == null);
                            }
                            else
                            {
                                drvData.Status.IsTcIoItemLinked = false;
                            }
                        }
                        catch (Exception)
                        {
                            drvData.Status.IsTcIoItemLinked = false;
                        }
                    }


                    // Linked can only be true after a successful lookup on a ready system manager,
                    // so sysMan and drvTcIoTree are non-null inside this branch.
                    if (drvData.Status.IsTcIoItemLinked)
                    {
                        // Reinitialises when the drive still lacks its description or the target
                        // NetId has changed, and records the new NetId first so this happens once
                        // per change.
                        if (drvData.Status.NoDescription || curTargetNetId != sysMan.GetTargetNetId())
                        {
                            curTargetNetId = sysMan.GetTargetNetId();
                            InitReset(drvTree, true);
                        }

                        AdsState curAdsState = await GetTcSysServiceAdsState();

                        drvData.Status.IsTcInConfigMode = (curAdsState == AdsState.Config);
                        drvData.Status.IsTcInRunMode = (curAdsState == AdsState.Run);

                        if (ioItem != null)
                        {
                            // Parent-disabled counts as disabled too, and the same value is
                            // written to both Status and the drive's Disabled flag.
                            drvData.Disabled = (drvData.Status.IsTcIoItemDisabled = (ioItem.Disabled == DISABLED_STATE.SMDS_DISABLED || ioItem.Disabled == DISABLED_STATE.SMDS_PARENT_DISABLED));
                        }

                        // IsTargetTwinCATStarted is always true in MQTT mode, so in that mode this
                        // check depends only on the disabled flag.
                        if (IsTargetTwinCATStarted() && !drvData.Status.IsTcIoItemDisabled)
                        {
                            if (drvData.Status.IsTcInConfigMode || drvData.Status.IsTcInRunMode)
                            {
                                TcEcProtocalBase tcEcProtocalbase = null;
                                if (coe != null)
                                {
                                    tcEcProtocalbase = coe;
                                }
                                else if (soe != null)
                                {
                                    tcEcProtocalbase = soe;
                                }

                                if (tcEcProtocalbase != null && (adsDriveClient?.Address != null || mbxGatewayAccess != null))
                                {
                                    CANopenIdentity identity = await tcEcProtocalbase.ReadSlaveIdentity();

                                    Nullable<bool> bIdentityMatched = null;
                                    // bIdentityMatched stays null when there is no link info or
                                    // the identity read was empty. Null and false both lead to
                                    // offline, but only false produces the per-field mismatch
                                    // text.
                                    if (drvData?.TcLink?.Info != null && !identity.IsEmpty())
                                    {
                                        bIdentityMatched = (identity.VendorId == drvData.TcLink.Info.VendorId && (int)identity.ProductCode == drvData.TcLink.Info.ProductCode && (int)identity.RevisionNumber == drvData.TcLink.Info.RevisionNo && (int)identity.SerialNumber == drvData.TcLink.Info.SerialNo);
                                    }

                                    if (bIdentityMatched.HasValue && bIdentityMatched.Value)
                                    {
                                        // Only a matching identity lets the accessibility check
                                        // decide online state. The axis state is read only when
                                        // online and is stored for channel 0 or 1. Any other
                                        // channel id is ignored.
                                        drvData.Status.IsDriveOnline = await tcEcProtocalbase.IsAccessible();
                                        drvData.Status.EtherCATState = tcEcProtocalbase.EcSlaveState;

                                        if (TcDriveHelper != null && drvTree is DMInverterChannelType)
                                        {
                                            DMInverterChannelType workChannel = drvTree as DMInverterChannelType;
                                            if (workChannel.ChnId == 0)
                                            {
                                                drvData.Status.AxisStateChnA = (drvData.Status.IsDriveOnline) ? await tcDriveHelper.GetAxisState(drvTree) : 0;
                                            }
                                            else if (workChannel.ChnId == 1)
                                            {
                                                drvData.Status.AxisStateChnB = (drvData.Status.IsDriveOnline) ? await tcDriveHelper.GetAxisState(drvTree) : 0;
                                            }
                                        }

                                        // Online drives whose EtherCAT state is not PREOP, SAFEOP
                                        // or OP still get an offline reason appended, although
                                        // IsDriveOnline keeps the accessibility result.
                                        if (drvData.Status.EtherCATState.State != EcAdsDef.EC_DEVICE_STATE_PREOP && drvData.Status.EtherCATState.State != EcAdsDef.EC_DEVICE_STATE_SAFEOP && drvData.Status.EtherCATState.State != EcAdsDef.EC_DEVICE_STATE_OP)
                                        {
                                            offlineReasonSB.Append(Strings.Since_the_device_EtherCAT_phas);
                                        }
                                    }
                                    else
                                    {
                                        drvData.Status.IsDriveOnline = false;
                                        // A zero slave state is stored so no stale EtherCAT state
                                        // remains after the identity check fails.
                                        drvData.Status.EtherCATState = new EcSlaveState(0);

                                        if (drvTree is DMInverterChannelType)
                                        {
                                            DMInverterChannelType workChannel = drvTree as DMInverterChannelType;
                                            if (workChannel.ChnId == 0)
                                            {
                                                drvData.Status.AxisStateChnA = 0;
                                            }
                                            else if (workChannel.ChnId == 1)
                                            {
                                                drvData.Status.AxisStateChnB = 0;
                                            }
                                        }

                                        // Each differing field adds one entry, separated by " |".
                                        // Vendor and product code are shown in hex and the serial
                                        // number in decimal.
                                        if (bIdentityMatched.HasValue)
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            if (identity.VendorId != drvData.TcLink.Info.VendorId)
                                            {
                                                sb.Append(sb.Length > 0 ? " |" : string.Empty);
                                                sb.Append(string.Format(" " + Strings.VendorID + " ({0} identified, {1} expected)", identity.VendorId.ToString("X"), ((Nullable<int>)(drvData.TcLink.Info.VendorId)).Value.ToString("X")));
                                            }

                                            if (identity.ProductCode != drvData.TcLink.Info.ProductCode)
                                            {
                                                sb.Append(sb.Length > 0 ? " |" : string.Empty);
                                                sb.Append(string.Format(" " + Strings.ProductCode + " ({0} identified, {1} expected)", identity.ProductCode.ToString("X"), ((Nullable<int>)(drvData.TcLink.Info.ProductCode)).Value.ToString("X")));
                                            }

                                            if (identity.RevisionNumber != drvData.TcLink.Info.RevisionNo)
                                            {
                                                sb.Append(sb.Length > 0 ? " |" : string.Empty);
                                                // Only the upper 16 bits of the revision are shown,
                                                // on both sides. For example, 0x00130002 is shown as
                                                // 19.
                                                uint nRevHi = (identity.RevisionNumber >> 16) & 0xffff;
                                                string csvRevOnline = nRevHi.ToString();
                                                int nRevHiExp = (((Nullable<int>)(drvData.TcLink.Info.RevisionNo)).Value >> 16) & 0xffff;
                                                string csvRevOnlineExp = nRevHiExp.ToString();

                                                sb.Append(string.Format(" " + Strings.Revision + " ({0} identified, {1} expected)", csvRevOnline, csvRevOnlineExp));
                                            }

                                            if (identity.SerialNumber != drvData.TcLink.Info.SerialNo)
                                            {
                                                sb.Append(sb.Length > 0 ? " |" : string.Empty);
                                                sb.Append(string.Format(" " + Strings.SerialNo + " ({0} identified, {1} expected)", identity.SerialNumber, ((Nullable<int>)(drvData.TcLink.Info.SerialNo)).Value));
                                            }

                                            offlineReasonSB.Append(Strings.Since_the_drive_with_an_identi + sb.ToString());
                                        }
                                        else if (identity.IsEmpty())
                                        {
                                            // Used when the identity read came back empty. If the
                                            // helper reports true and gives the first four NetId
                                            // numbers, a formatted report is built.
                                            Nullable<bool> bIsSameSubnet = IsDriveAmsNetIdDifferentWithTargetSystem(drvTcIoTree, curTargetNetId, out string firstFourNumberOfDriveAmsNetId);
                                            if (bIsSameSubnet.HasValue && bIsSameSubnet.Value && !String.IsNullOrEmpty(firstFourNumberOfDriveAmsNetId))
                                            {
                                                string report = String.Format(Strings.Since_the_first_4_number_of_de, firstFourNumberOfDriveAmsNetId, curTargetNetId);

                                                // Logged only once per I/O item path through
                                                // onlyReportOnceErrDic, but the reason is appended
                                                // on every refresh.
                                                if (!onlyReportOnceErrDic.ContainsKey(drvTcIoTree.PathName))
                                                {
                                                    onlyReportOnceErrDic.Add(drvTcIoTree.PathName, report);
                                                    WriteReport(report, ReportType.Error, drvTcIoTree.Name, false);
                                                }
                                                offlineReasonSB.Append(report);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a protocol object, a drive ADS address or a gateway, the
                                    // identity cannot be read, so the drive is marked offline.
                                    drvData.Status.IsDriveOnline = false;
                                    offlineReasonSB.Append(Strings.Since_the_Ads_communication_ca);
                                }
                            }
                            else
                            {
                                drvData.Status.IsDriveOnline = false;
                                offlineReasonSB.Append(Strings.Since_TwinCAT_system_is_not_re);
                            }
                        }
                        else
                        {
                            drvData.Status.IsDriveOnline = false;
                            offlineReasonSB.Append(Strings.Since_TwinCAT_system_is_not_re);
                        }

                        // Keeps the channel's NC link state current. A channel without an NC path
                        // loses its cached NC item and wrapper. The path is mirrored into the
                        // drive status for channel A (ChnId 0) or B (ChnId 1).
                        if (drvTree is DMInverterChannelType)
                        {
                            DMInverterChannelType workChannel = drvTree as DMInverterChannelType;
                            if (workChannel.TcLink == null || string.IsNullOrEmpty(workChannel.TcLink.NcItemPathName?.Value))
                            {
                                ResetChnNcItem(workChannel.ChnId);
                                ResetChnNcWrapper(workChannel.ChnId);
                            }

                            if (workChannel.ChnId == 0)
                            {
                                drvData.Status.LinkedTcNcItemPathChnA = (workChannel.TcLink != null) ? workChannel.TcLink.NcItemPathName?.Value : String.Empty;
                            }
                            else if (workChannel.ChnId == 1)
                            {
                                drvData.Status.LinkedTcNcItemPathChnB = (workChannel.TcLink != null) ? workChannel.TcLink?.NcItemPathName?.Value : String.Empty;
                            }
                        }
                    }
                    else
                    {
                        // When the I/O item is confirmed missing, the I/O and NC paths are cleared
                        // on the drive and on every sibling channel, and the cached NC entries for
                        // each channel are dropped. This assumes the channel's parent is a
                        // DMInverterType.
                        offlineReasonSB.Append(Strings.Since_no_linked_IoItem_is_foun);

                        // Stored paths are cleared only when the link is known to be gone, so a
                        // failed lookup does not erase them.
                        if (bIoItemConfirmedMissing)
                        {
                            drvData.TcLink.IoItemPathName = null;
                            drvData.TcLink.NcItemPathName = null;
                        }

                        if (bIoItemConfirmedMissing && drvTree is DMInverterChannelType)
                        {
                            foreach (DMInverterChannelType cha in (drvTree.Parent as DMInverterType).Channels)
                            {
                                if (cha.TcLink != null)
                                {
                                    cha.TcLink.IoItemPathName = null;
                                    cha.TcLink.NcItemPathName = null;

                                    ResetChnNcItem(cha.ChnId);
                                    ResetChnNcWrapper(cha.ChnId);
                                }
                            }
                        }

                        // Clears the drive status after the paths have been handled. The offline
                        // reason is set again just below.
                        drvData.Status.Reset();
                    }

                    // The combined reasons become the offline text. It is empty when no stage
                    // appended anything.
                    drvData.Status.OfflineReason = offlineReasonSB.ToString();
                }
            }
            catch (Exception)
            {
                ;
            }
        }
        #endregion
    }
}
