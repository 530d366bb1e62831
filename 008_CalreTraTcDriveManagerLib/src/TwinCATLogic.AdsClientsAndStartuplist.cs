/*
 * Manages one drive's TwinCAT connections and its start-up list. InitReset resolves the root drive
 * and its linked I/O tree item from a drive tree node, then in a fixed order sets the protocol
 * type, connects the system service and drive ADS clients (or a mailbox gateway for ENI), picks or
 * creates a cached parameter manager, and prepares slots, start-up list and process data. IsReady
 * becomes true only after those calls return. The CoE or SoE object set up there serves slave
 * state and crash dump reads, and the start-up list is pruned against the parameter list and saved
 * back. Shared state lives in fields of the partial class such as sysMan, coe, soe and the two ADS
 * clients.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Privalix.TcMbxGateway;
using CalreTra.TcBaseData;
using Tc2AIWrapper;
using TwinCAT.Ads;


namespace CalreTra.TcDriveManagerLib
{
    public partial class TwinCATLogic : DMReportable, IDisposable
    {

        #region Defines and class variables
        /// <summary>
        /// Reads the EtherCAT slave state through the mailbox protocol object that InitReset set
        /// up, with CoE taking precedence over SoE. Returns 0 when TwinCAT on the target is not
        /// started or neither object exists, so 0 also stands for no read.
        /// </summary>
        public async Task<ushort> ReadSlaveState()
        {
            if (this.IsTargetTwinCATStarted())
            {
                if (this.coe != null)
                {
                    return await this.coe.ReadSlaveState();
                }
                if (this.soe != null)
                {
                    return await this.soe.ReadSlaveState();
                }
            }
            return 0;
        }
        /// <summary>
        /// Writes a slave state with the same CoE-then-SoE choice and passes the protocol object's
        /// result through. Null means nothing was sent, because TwinCAT was not started or no
        /// protocol object exists.
        /// </summary>
        public async Task<long?> WriteSlaveState(ushort slaveState)
        {
            if (this.IsTargetTwinCATStarted())
            {
                if (this.coe != null)
                {
                    return await this.coe.WriteSlaveState(slaveState);
                }
                if (this.soe != null)
                {
                    return await this.soe.WriteSlaveState(slaveState);
                }
            }
            return null;
        }
        /// <summary>
        /// Crash dumps are offered only for a drive or inverter device node, and only when the root
        /// drive held by this logic is an axis module whose product revision matches the AX8xxx,
        /// AMP8xxx or MD8xxx pattern. The node itself decides only by its type, and a null node
        /// gives false.
        /// </summary>
        public bool IsReadCrashDumpSupported(IDriveTree drvTree)
        {
            if (drvTree != null && (drvTree is TcDMDrive || drvTree is DMInverterTypeDevice) &&
                rootTcDMDrive.IsAxisModule &&
                (Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.MD8xxx)))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Repeats the revision check of IsReadCrashDumpSupported and also requires a CoE object
        /// and link info. It then reads crash dump memory at memAddr. It never throws: an exception
        /// becomes a message carrying its text, and a failed precondition or a null result gives a
        /// fixed failure string. Callers must therefore tell success from failure by the returned
        /// content.
        /// </summary>
        public async Task<string> ReadCrashDump(ReadCrashDumpAddress memAddr)
        {
            try
            {
                if (rootTcDMDrive.IsAxisModule && (Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.AMP8xxx) ||
                    Regex.IsMatch(rootTcDMDrive.ProductRevision, DriveLogic.MD8xxx)) &&
                    coe != null &&
                    rootTcDMDrive?.TcLink?.Info != null)
                {
                    // The slave is addressed by its auto-increment position from the link info,
                    // not by a station address.
                    AXMP8ReadCrashDumpMemory readCrashDumpMemory = await coe.ReadAXMP8ReadCrashDumpMemoryAPRD((ushort)rootTcDMDrive.TcLink.Info.AutoIncAddr, memAddr);
                    if (readCrashDumpMemory != null)
                    {
                        return readCrashDumpMemory.CrashDumpText;
                    }
                }
            }
            catch (Exception e)
            {
                return "Failed to read crash dump with error: " + e.Message;
            }
            return "Failed to read crash dump";
        }
        /// <summary>
        /// Compares the first four bytes of the drive's AMS Net ID with the target's and returns
        /// one of three values. It is true when any byte differs and false when all match or the
        /// drive ID begins with 0.0.0.0. It is null when the item, address or ID is missing, either
        /// ID fails to parse, or anything throws. Example: drive 10.0.0.5.2.1 against target
        /// 10.0.0.5.1.1 gives false, because only the first four bytes count.
        /// </summary>
        private bool? IsDriveAmsNetIdDifferentWithTargetSystem(TcSmTreeItem drvTcIoTree, string targetAmsNetIdStr, out string drvNetIdStr)
        {
            drvNetIdStr = null;
            try
            {
                TreeItem drvTreeItem = drvTcIoTree?.GetTreeItem();
                if (drvTreeItem?.EtherCAT?.AmsAddress != null)
                {
                    string netId = drvTreeItem.EtherCAT.AmsAddress.AmsNetId;
                    if (!string.IsNullOrEmpty(netId))
                    {
                        if (netId.StartsWith("0.0.0.0"))
                        {
                            return false;
                        }
                        drvNetIdStr = netId;

                        if (AmsNetId.TryParse(netId, out var drvNetId) &&
                            AmsNetId.TryParse(targetAmsNetIdStr, out var targetNetId))
                        {
                            byte[] drvNetBytes = drvNetId.ToBytes();
                            byte[] targetNetBytes = targetNetId.ToBytes();
                            for (int i = 0; i < 4; i++)
                            {
                                if (drvNetBytes[i] != targetNetBytes[i])
                                {
                                    return true;
                                }
                            }
                            return false;
                        }
                    }
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Builds the system service address from the target's Net ID with its fifth byte forced to
        /// 1: target 192.168.1.20.3.1 gives 192.168.1.20.1.1. Returns null when sysMan is missing
        /// or the ID cannot be read or parsed, and InitResetTcSysServiceClient then closes any open
        /// connection.
        /// </summary>
        private AmsAddress GetSysServiceAmsAddress()
        {
            try
            {
                if (sysMan != null)
                {
                    byte[] targetAmsNetIdBytes = new AmsNetId(sysMan.GetTargetNetId()).ToBytes();
                    targetAmsNetIdBytes[4] = 1;
                    return new AmsAddress(targetAmsNetIdBytes, (int)AmsPort.SystemService);
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Gives the system service client's address only while that client is connected, and null
        /// otherwise. Unlike GetSysServiceAmsAddress, it computes nothing from the project.
        /// </summary>
        internal AmsAddress GetSysServicAmsAddress()
        {
            if (this.adsSysServiceClient != null && this.adsSysServiceClient.IsConnected)
            {
                return this.adsSysServiceClient.Address;
            }
            return null;
        }
        private AmsAddress GetDriveAmsAddress(TreeItem treeItem, bool shouldEnsureNetId)
        {
            if (treeItem != null)
            {
                try
                {
                    if (treeItem.EtherCAT != null &&
                        treeItem.EtherCAT.AmsAddress != null)
                    {
                        String amsNetIdStr = treeItem.EtherCAT.AmsAddress.AmsNetId;
                        if (!string.IsNullOrEmpty(amsNetIdStr))
                        {
                            int port = treeItem.EtherCAT.AmsAddress.AmsPort;
                            if (amsNetIdStr.StartsWith("0.0.0.0"))
                            {
                                byte[] targetNetIdBytes = GetTargetAbsoluteAmsNetId().ToBytes();
                                byte[] drvNetIdBytes = AmsNetId.Parse(amsNetIdStr).ToBytes();
                                for (int i = 0; i < 4; i++)
                                {
                                    drvNetIdBytes[i] = targetNetIdBytes[i];
                                }
                                // All six bytes are rewritten as a dotted string because the
                                // AmsAddress below is made from the string form.
                                amsNetIdStr = $"{drvNetIdBytes[0]}.{drvNetIdBytes[1]}.{drvNetIdBytes[2]}.{drvNetIdBytes[3]}.{drvNetIdBytes[4]}.{drvNetIdBytes[5]}";
                            }
                            else
                            {
                                // The target ID is fetched even when shouldEnsureNetId is false,
                                // so a missing or unready sysMan is still reported here.
                                AmsNetId targetNetId = this.GetTargetAbsoluteAmsNetId();
                                if (shouldEnsureNetId)
                                {
                                    byte[] targetNetIdBytes = targetNetId.ToBytes();
                                    byte[] drvNetIdBytes = AmsNetId.Parse(amsNetIdStr).ToBytes();
                                    for (int i = 0; i < 4; i++)
                                    {
                                        drvNetIdBytes[i] = targetNetIdBytes[i];
                                    }
                                    amsNetIdStr = $"{drvNetIdBytes[0]}.{drvNetIdBytes[1]}.{drvNetIdBytes[2]}.{drvNetIdBytes[3]}.{drvNetIdBytes[4]}.{drvNetIdBytes[5]}";

                                }
                            }
                            return new AmsAddress(amsNetIdStr, port);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.WriteReport(ex);
                }
            }
            return null;
        }
        /// <summary>
        /// Parses the target Net ID from sysMan. When sysMan is missing or not ready, an error is
        /// reported and null returned; a parse failure also gives null after its exception is
        /// reported.
        /// </summary>
        public AmsNetId GetTargetAbsoluteAmsNetId()
        {
            try
            {
                if (sysMan != null && sysMan.IsReady)
                {
                    return AmsNetId.Parse(sysMan.GetTargetNetId());
                }
                else
                {
                    this.WriteReport("SysMan is null or not ready. The twincat project might not be found.", ReportType.Error);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
            return null;
        }
        /// <summary>
        /// For TwinCAT 2 or 3, it connects or reconnects the drive ADS client to the drive's
        /// address and attaches it to the CoE or SoE object chosen by ProtocalType. For ENI, it
        /// wraps the project's mailbox gateway with the slave's physical address instead. It must
        /// run after the protocol type is set, which InitReset does just before calling it.
        /// Exceptions are reported, not thrown.
        /// </summary>
        private void InitResetTcDriveAdsClient(TreeItem treeItem, TwinCATVersion tcVersion)
        {
            try
            {
                if (tcVersion == TwinCATVersion.V2x || tcVersion == TwinCATVersion.V3x)
                {
                    if (treeItem != null)
                    {
                        // The client object is reused across resets, and only its connection
                        // changes.
                        if (adsDriveClient == null)
                        {
                            this.adsDriveClient = new TcDM2Ads();
                        }

                        // Passing true makes the connection always use the target's first four Net
                        // ID bytes, even when the project stores other ones.
                        AmsAddress drvAddr = this.GetDriveAmsAddress(treeItem, true);
                        if (drvAddr != null)
                        {
                            // Reconnects only when the client is unconnected or the address
                            // changed; a connected client with the same address is left alone.
                            // Connect is waited on for at most five seconds and the wait's result
                            // is not checked, so the client may still be unconnected afterwards.
                            // An exception from the connect task surfaces through Wait and lands
                            // in the catch.
                            if (!this.adsDriveClient.IsConnected || this.adsDriveClient.Address != drvAddr)
                            {
                                if (this.adsDriveClient.IsConnected)
                                {
                                    this.adsDriveClient.Disconnect();
                                }
                                this.adsDriveClient.Connect(drvAddr).Wait(5000);
                            }
                        }
                        else
                        {
                            // Without an address, an open connection is closed so the client
                            // attached below does not stay connected to an earlier address.
                            if (this.adsDriveClient.IsConnected)
                            {
                                this.adsDriveClient.Disconnect();
                            }

                            this.WriteReport("treeItem.EhterCAT or treeItem.EtherCAT.AmsAddress is null", ReportType.Error);
                        }
                    }
                    else
                    {
                        this.WriteReport("treeItem is null", ReportType.Error);
                    }

                    // Protocol values from TcComServerPort up to 99 count as CoE, and SoE has its
                    // own value. Any other protocol leaves both the coe and soe objects untouched.
                    if (this.ProtocalType >= (EcProtocolType)TwinCATLogic.TcComServerPort && (int)this.ProtocalType < 100)
                    {
                        if (this.coe == null)
                        {
                            this.coe = new CoE();
                        }
                        this.coe.SetTcAdsClient(this.adsDriveClient);
                    }
                    else if (this.ProtocalType == EcProtocolType.SoE)
                    {
                        if (this.soe == null)
                        {
                            this.soe = new SoE();
                        }
                        this.soe.SetTcAdsClient(this.adsDriveClient);
                    }
                }
                else if (tcVersion == TwinCATVersion.ENI)
                {
                    // The gateway access is created once, and a protocol object is attached only
                    // at that moment. Later resets keep the existing gateway access and its
                    // physical address.
                    if (this.mbxGatewayAccess == null &&
                        this.sysMan.MailboxGateway != null)
                    {
                        this.mbxGatewayAccess = new MbxGatewayAccess(this.sysMan.MailboxGateway, (ushort)treeItem.EtherCAT.Slave.Info.PhysAddr);

                        if (this.ProtocalType >= (EcProtocolType)TwinCATLogic.TcComServerPort && (int)this.ProtocalType < 100)
                        {
                            if (this.coe == null)
                            {
                                this.coe = new CoE();
                            }
                            this.coe.SetMbxGatewayAccess(this.mbxGatewayAccess);
                        }
                        else if (this.ProtocalType == EcProtocolType.SoE)
                        {
                            if (this.soe == null)
                            {
                                this.soe = new SoE();
                            }

                            this.soe.SetMbxGatewayAccess(this.mbxGatewayAccess);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }
        /// <summary>
        /// Connects the system service client to the address from GetSysServiceAmsAddress. It
        /// reconnects only when the client is unconnected or the address changed, with the same
        /// five-second bounded wait as the drive client. When no address can be built, an open
        /// connection is closed. It does nothing without sysMan and reports exceptions.
        /// </summary>
        private void InitResetTcSysServiceClient()
        {
            try
            {
                if (sysMan != null)
                {
                    if (this.adsSysServiceClient == null)
                    {
                        this.adsSysServiceClient = new TcDM2Ads();
                    }
                    AmsAddress addr = this.GetSysServiceAmsAddress();
                    if (addr != null)
                    {
                        if (!this.adsSysServiceClient.IsConnected || this.adsSysServiceClient.Address != addr)
                        {
                            if (this.adsSysServiceClient.IsConnected)
                            {
                                this.adsSysServiceClient.Disconnect();
                            }
                            this.adsSysServiceClient.Connect(addr).Wait(5000);
                        }
                    }
                    else if (this.adsSysServiceClient.IsConnected)
                    {
                        this.adsSysServiceClient.Disconnect();
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }
        /// <summary>
        /// The target counts as MQTT mode when its Net ID starts with 127.0.0. A missing sysMan, an
        /// empty ID or any exception gives false.
        /// </summary>
        private bool IsMqttMode()
        {
            bool bMqtt = false;
            try
            {
                if (this.sysMan != null)
                {
                    String targetNetId = this.sysMan.GetTargetNetId();
                    bMqtt = (!string.IsNullOrEmpty(targetNetId) && targetNetId.StartsWith("127.0.0"));
                }
            }
            catch { }
            return bMqtt;
        }
        /// <summary>
        /// MQTT mode returns Config at once, before the started check. Otherwise the state is read
        /// from the connected system service client; with no such client but a mailbox gateway
        /// present, the gateway's readiness decides. The result is Invalid when TwinCAT is not
        /// started or neither path applies, and exceptions from the read propagate to the caller.
        /// </summary>
        public async Task<AdsState> GetTcSysServiceAdsState()
        {
            if (IsMqttMode())
                return AdsState.Config;

            try
            {
                if (this.IsTargetTwinCATStarted())
                {
                    if (this.adsSysServiceClient != null && this.adsSysServiceClient.IsConnected)
                    {
                        StateInfo info = await this.adsSysServiceClient.ReadState();
                        return info.AdsState;
                    }
                    else if (sysMan.MailboxGateway != null)
                    {
                        // No system service answers over the mailbox gateway: while the gateway is
                        // open, the master serves the slaves' mailboxes as in config mode.
                        return new ENIManager(sysMan.MailboxGateway).IsMailBoxGateWayReady() ? AdsState.Config : AdsState.Invalid;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return AdsState.Invalid;
        }
        /// <summary>
        /// Sends the requested ADS state as a control command through the system service client.
        /// When TwinCAT is not started or the client is not connected, it returns without sending
        /// and gives the caller no sign of that. Exceptions propagate.
        /// </summary>
        public async Task SetTcSysServiceAdsState(AdsState adsState)
        {
            try
            {
                if (this.IsTargetTwinCATStarted() && this.adsSysServiceClient != null && this.adsSysServiceClient.IsConnected)
                {
                    StateInfo info = new StateInfo();
                    info.AdsState = adsState;

                    await this.adsSysServiceClient.WriteControl(info);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public ParaDataManager ParaManager
        {
            get
            {
                return this.paraManager;
            }
        }
        /// <summary>
        /// Finds the device description file from the product code and revision, records on the
        /// root drive status whether it was found and whether it is an SCI file, then reuses or
        /// creates a ParaDataManager. Reuse needs protocol, product code, revision, path (ignoring
        /// case) and SCI flag to match, so drives of the same kind share one cached manager. A
        /// missing file is reported only while bReportedDescNotFound is unset. The method reads
        /// protocalType, so InitReset must set it first.
        /// </summary>
        private void InitResetParameterManager(TreeItem treeItem, TwinCATVersion tcVersion)
        {
            try
            {
                if (treeItem != null)
                {
                    // Product code and revision key both the description lookup and the manager
                    // cache below.
                    ulong nProdCode = (ulong)treeItem.EtherCAT.Slave.Info.ProductCode;
                    ulong nRevNo = (ulong)treeItem.EtherCAT.Slave.Info.RevisionNo;
                    String drvDescripFilePath = GetDescriptionFilePath(treeItem, nProdCode, nRevNo, tcVersion);
                    bool bDescFileFound = (!string.IsNullOrEmpty(drvDescripFilePath) && File.Exists(drvDescripFilePath));

                    if (this.RootTcDMDrive != null)
                    {
                        this.RootTcDMDrive.Status.NoDescription = !bDescFileFound;
                    }

                    if (bDescFileFound)
                    {
                        // A file whose extension equals SciFileExtension, ignoring case, is
                        // SCI-described. Its full path is then kept on the status; otherwise the
                        // stored path is cleared.
                        bool isSciDescribed = (string.Compare(Path.GetExtension(drvDescripFilePath), SciFileExtension, true) == 0);

                        if (this.RootTcDMDrive != null)
                        {
                            this.RootTcDMDrive.Status.IsSciDescribed = isSciDescribed;
                            this.RootTcDMDrive.Status.ScifullPath = isSciDescribed ? drvDescripFilePath : string.Empty;
                        }
                        this.paraManager = ParaDataManagerList.FirstOrDefault(p => p.ProtocalType == this.protocalType && p.ProductCode == nProdCode && p.RevisionCode == nRevNo &&
                        string.Compare(p.DeviceDescriptionFilePath, drvDescripFilePath, true) == 0 && p.IsSciDescribed == isSciDescribed);
                        if (paraManager == null)
                        {
                            paraManager = new ParaDataManager(this.Reporter);
                            paraManager.InitReset(this.protocalType, nProdCode, nRevNo, drvDescripFilePath);

                            ParaDataManagerList.Add(paraManager);
                        }
                    }
                    else if (!bReportedDescNotFound)
                    {
                        try
                        {
                            // Builds a readable drive identifier from the slave info. If that
                            // conversion throws, the fallback message below names the raw product
                            // code and revision instead.
                            string drvIdStr = PrivalixProducts.ConvertProductCodeToString((int)nProdCode, (int)nRevNo, treeItem.EtherCAT.Slave.Info.SerialNo, treeItem.EtherCAT.Slave.Info.VendorId);
                            string reportDesc = string.Format("The device description file for '{0}' can not be found or determined.", drvIdStr);

                            if (!string.IsNullOrEmpty(drvDescripFilePath))
                            {
                                reportDesc = string.Format("The device description file '{0}' for '{1}' can not be found or determined.", drvDescripFilePath, drvIdStr);
                            }
                            this.WriteReport(reportDesc, ReportType.Error);
                        }
                        catch (Exception)
                        {
                            string reportDesc2 = string.Format("The device description file for ProductCode({0}) and RevisionNo({1}) can not be found or determined.", nProdCode, nRevNo);
                            if (!string.IsNullOrEmpty(drvDescripFilePath))
                            {
                                reportDesc2 = string.Format("The device description file '{0}' for ProductCode({1}) and RevisionNo({2}) can not be found or determined.", drvDescripFilePath, nProdCode, nRevNo);
                            }
                            this.WriteReport(reportDesc2, ReportType.Error);
                        }

                        // Set after either message, so later resets skip the report while the flag
                        // stays set.
                        bReportedDescNotFound = true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }

        /// <summary>
        /// Raised by NotifyContentChanged with empty arguments; nothing happens when there are no
        /// subscribers.
        /// </summary>
        internal event EventHandler ContentChanged;

        internal void NotifyContentChanged()
        {
            if (this.ContentChanged != null)
            {
                this.ContentChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Created lazily on first access from the root drive's product revision, and the first
        /// matching pattern picks the helper class. The order of checks therefore matters where
        /// patterns overlap. Several families share a helper: AX8xxx, AX8820 and AMP8xxx use the
        /// AX8000 helper, and EL7062 and ASI8xxx use the new stepper helper. The property returns
        /// null when there is no root drive, no database type or no match, and the check then runs
        /// again on the next access.
        /// </summary>
        public ITcDriveHelper TcDriveHelper
        {
            get
            {
                if (this.tcDriveHelper == null)
                {
                    if (this.RootTcDMDrive != null && this.RootTcDMDrive.DataBaseType != null)
                    {
                        if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.AX8xxx))
                        {
                            this.tcDriveHelper = new AX8000TcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.AX8820))
                        {
                            this.tcDriveHelper = new AX8000TcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.ELJP72xx))
                        {
                            this.tcDriveHelper = new EL72xxTcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.ELJP74xx))
                        {
                            this.tcDriveHelper = new EL74xxTcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.ELJP70xx))
                        {
                            this.tcDriveHelper = new EL70xxTcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.AX5xxx))
                        {
                            this.tcDriveHelper = new AX5000TcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.AMP8xxx))
                        {
                            this.tcDriveHelper = new AX8000TcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.AMI8xxx))
                        {
                            this.tcDriveHelper = new AMI8000TcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.ELM72xx))
                        {
                            this.tcDriveHelper = new ELM72xxTcHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.EL7062))
                        {
                            this.tcDriveHelper = new ELNewStepperDriveHelper(this);
                        }
                        else if (Regex.IsMatch(this.RootTcDMDrive.ProductRevision, DriveLogic.ASI8xxx))
                        {
                            this.tcDriveHelper = new ELNewStepperDriveHelper(this);
                        }
                    }
                }

                return this.tcDriveHelper;
            }
        }
        public TcDMDrive RootTcDMDrive
        {
            get
            {
                return this.rootTcDMDrive;
            }
            private set
            {
                this.rootTcDMDrive = value;
            }
        }
        /// <summary>
        /// Cleared at the start of InitReset and set only after its full I/O setup succeeds.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return this.isReady;
            }
        }
        /// <summary>
        /// Rebinds this logic to a drive tree node. It resolves the root drive, picks the linked
        /// I/O item path by node type and looks the item up in the TwinCAT project; when the item
        /// and its tree item are found, it runs the per-drive initialisers in a fixed order.
        /// IsReady is cleared first, and the link and disabled flags on the root drive's status are
        /// updated on every path. bRaiseNotification is passed on to the slots manager.
        /// </summary>
        public void InitReset(IDriveTree drvTree, bool bRaiseNotification = true)
        {
            this.isReady = false;

            this.rootTcDMDrive = IDriveTreeHelper.GetRootDMDrive(drvTree);
            // Constructed only to trace this call; no reference is kept.
            new DM2PerfermanceTracer("TcDriveManagerLib.TwinCATLogic.InitReset @" + this.rootTcDMDrive?.ProductRevision);

            String ioItemPath = string.Empty;
            TcLinkTypeNcItem ncItemPath = null;
            DMInverterChannelType drvChnInfo = null;

            TcLinkType tcLink = null;
            // Drives and channels use their own link, while an inverter device uses its root
            // drive's link.
            if (drvTree is TcDMDrive)
            {
                tcLink = ((TcDMDrive)drvTree).TcLink;
                if (tcLink != null)
                {
                    ioItemPath = tcLink.IoItemPathName;
                }
            }
            else if (drvTree is DMInverterTypeDevice)
            {
                tcLink = this.RootTcDMDrive.TcLink;
                if (tcLink != null)
                {
                    ioItemPath = this.RootTcDMDrive.TcLink.IoItemPathName;
                }
            }
            else if (drvTree is DMInverterChannelType)
            {
                drvChnInfo = (DMInverterChannelType)drvTree;
                tcLink = drvChnInfo.TcLink;
                if (tcLink != null)
                {
                    ioItemPath = tcLink.IoItemPathName;
                    ncItemPath = tcLink.NcItemPathName;
                    // For an inverter channel, the NC link stored in the tree is compared with the
                    // one currently found for the channel. When the value or the axis type
                    // differs, the stored link is replaced and the channel's NC wrapper is reset,
                    // so the old axis is no longer wrapped.
                    TcLinkTypeNcItem curNcItemPath = this.CheckAndGetLinkedInverterChannelNcItemPath(drvChnInfo);
                    if (curNcItemPath != null && ncItemPath != null)
                    {
                        if (ncItemPath.Value != curNcItemPath.Value ||
                ncItemPath.AxisType != curNcItemPath.AxisType)
                        {
                            drvChnInfo.TcLink.NcItemPathName = ncItemPath = curNcItemPath;
                            this.ResetChnNcWrapper(drvChnInfo.ChnId);
                        }
                    }
                }
            }

            if (sysMan != null && sysMan.IsReady)
            {
                if (!string.IsNullOrEmpty(ioItemPath))
                {
                    this.ioItem = sysMan.LookupTreeItem(ioItemPath);

                    if (this.ioItem != null)
                    {
                        TreeItem treeItem = this.ioItem.GetTreeItem();
                        if (treeItem != null)
                        {
                            // The protocol type is set first because InitResetTcDriveAdsClient and
                            // InitResetParameterManager both read it.
                            this.protocalType = TwinCATLogic.TryGetProtocolType(treeItem, this.Reporter);

                            // The system service, drive client and parameter manager steps report
                            // their own errors. InitResetStartuplist reports and rethrows, which
                            // ends InitReset with IsReady still false.
                            this.InitResetTcSysServiceClient();
                            this.InitResetNcConfig();
                            this.InitResetTcDriveAdsClient(treeItem, sysMan.TcVersion);
                            this.InitResetParameterManager(treeItem, sysMan.TcVersion);
                            // As for a logic made from the tree item alone, a box without slots gets
                            // the slots of its description.
                            this.CheckAndCreateSlotsIfNecessary(treeItem.EtherCAT?.Slave);
                            this.InitResetSlotsManager(ioItem, treeItem, bRaiseNotification);
                            this.InitResetStartuplist(this.ioItem, treeItem);
                            this.InitResetProcessDataManager(this.ioItem, treeItem);

                            this.isReady = true;

                            this.RootTcDMDrive.Status.IsTcIoItemLinked = true;

                            // The drive counts as disabled when its I/O item is disabled directly
                            // or through its parent, and the same value goes to both the drive and
                            // its status.
                            this.RootTcDMDrive.Disabled = this.RootTcDMDrive.Status.IsTcIoItemDisabled = (this.ioItem.Disabled == DISABLED_STATE.SMDS_DISABLED || this.ioItem.Disabled == DISABLED_STATE.SMDS_PARENT_DISABLED);
                        }
                        else
                        {
                            this.RootTcDMDrive.Status.IsTcIoItemLinked = false;

                            this.RootTcDMDrive.Disabled = this.RootTcDMDrive.Status.IsTcIoItemDisabled = false;
                        }
                    }
                    else if (tcLink != null)
                    {
                        // The path is cleared when the item is not in the project, so the link no
                        // longer points at a missing item.
                        this.WriteReport(tcLink.IoItemPathName + " can not be found in twincat project.", ReportType.Error);
                        tcLink.IoItemPathName = "";

                        this.RootTcDMDrive.Status.IsTcIoItemLinked = false;

                        this.RootTcDMDrive.Disabled = this.RootTcDMDrive.Status.IsTcIoItemDisabled = false;
                    }
                }
                else
                {
                    this.WriteReport(string.Format("No linked IoItem '{0}'. It might be solved, if you search the drives again.", ioItemPath), ReportType.Warning);

                    this.RootTcDMDrive.Status.IsTcIoItemLinked = false;

                    this.RootTcDMDrive.Disabled = this.RootTcDMDrive.Status.IsTcIoItemDisabled = false;
                }


                // Channel NC links are resolved after the I/O setup. The looked-up item, possibly
                // null, is stored per channel id, and only channels 0 and 1 also publish its path
                // on the status as ChnA and ChnB. An empty NC path resets the channel's NC item
                // and wrapper instead.
                if (drvChnInfo != null)
                {
                    if (!string.IsNullOrEmpty(ncItemPath?.Value))
                    {
                        TcSmTreeItem curChnNcItem = chnNcItemDic[drvChnInfo.ChnId] = sysMan.LookupTreeItem(ncItemPath.Value);
                        if (drvChnInfo.ChnId == 0)
                        {
                            this.RootTcDMDrive.Status.LinkedTcNcItemPathChnA = curChnNcItem != null ? curChnNcItem.PathName : string.Empty;
                        }
                        else if (drvChnInfo.ChnId == 1)
                        {
                            this.RootTcDMDrive.Status.LinkedTcNcItemPathChnB = curChnNcItem != null ? curChnNcItem.PathName : string.Empty;
                        }
                    }
                    else
                    {
                        this.ResetChnNcItem(drvChnInfo.ChnId);
                        this.ResetChnNcWrapper(drvChnInfo.ChnId);
                    }
                }
            }
            else
            {
                // Without a ready project the whole status is reset, the drive is marked enabled,
                // and IsReady stays false.
                this.WriteReport("No TwinCAT project is referencd. Be sure to include a TwinCAT project with drives and search the drives again.", ReportType.Warning);

                this.RootTcDMDrive.Status.Reset();

                this.RootTcDMDrive.Disabled = false;
            }
        }
        /// <summary>
        /// A CoE init command may be deleted when it is null, or when it is not fixed and the
        /// device description has no init command with the same index and subindex. A fixed command
        /// never may. If the description or its CoE list is missing, or the lookup throws, deletion
        /// is allowed.
        /// </summary>
        public bool CheckIfInitCmdDeleteable(EthernCATSlaveMailboxCoEInitCmd coEInitCmd)
        {
            if (coEInitCmd == null)
            {
                return true;
            }
            if (coEInitCmd.Fixed == true)
            {
                return false;
            }
            else
            {
                try
                {
                    if (this.ParaManager != null && this.ParaManager.EtherCatDevice != null && this.ParaManager.EtherCatDevice.Mailbox != null &&
                        this.ParaManager.EtherCatDevice.Mailbox.CoE.InitCmd != null)
                    {
                        return (this.ParaManager.EtherCatDevice.Mailbox.CoE.InitCmd.FirstOrDefault((DeviceTypeMailboxCoEInitCmd c) => { return c.Index == coEInitCmd.Index && c.SubIndex == coEInitCmd.SubIndex; }) == null);
                    }
                }
                catch (Exception)
                {
                }
            }
            return true;
        }
        /// <summary>
        /// For SoE, fixed commands and the IDNs 1, 2, 32 and P-0-0010 are never deletable. Any
        /// other command is deletable unless the device description has an init command with the
        /// same IDN whose Chn equals the command's DriveNo. A missing description or an exception
        /// allows deletion.
        /// </summary>
        public bool CheckIfInitCmdDeleteable(EthernCATSlaveMailboxSoEInitCmd soEInitCmd)
        {
            if (soEInitCmd == null)
            {
                return true;
            }
            if (soEInitCmd.Fixed == true)
            {
                return false;
            }

            if (soEInitCmd.IDN == 1 || soEInitCmd.IDN == 2 || soEInitCmd.IDN == 32 || soEInitCmd.IDN == SoE.GetIDNfromStr("P-0-0010"))
            {
                return false;
            }
            else
            {
                try
                {
                    if (this.ParaManager != null && this.ParaManager.EtherCatDevice != null && this.ParaManager.EtherCatDevice.Mailbox != null &&
                        this.ParaManager.EtherCatDevice.Mailbox.SoE.InitCmd != null)
                    {
                        return (this.ParaManager.EtherCatDevice.Mailbox.SoE.InitCmd.FirstOrDefault((DeviceTypeMailboxSoEInitCmd s) => { return s.IDN == soEInitCmd.IDN && s.Chn == soEInitCmd.DriveNo; }) == null);
                    }
                }
                catch (Exception)
                {
                }
            }
            return true;
        }

        #endregion
        #region Startuplist
        /// <summary>
        /// Created by the first InitResetStartuplist call and reused across resets.
        /// </summary>
        public Startuplist Startuplist { get; private set; }
        /// <summary>
        /// Reloads the start-up list from the I/O item and tree item, then prunes CoE entries that
        /// are not in the parameter list, reporting under the tree item's name. Exceptions are
        /// reported and rethrown, so they leave InitReset before IsReady is set.
        /// </summary>
        private void InitResetStartuplist(TcSmTreeItem ioItem, TreeItem treeItem)
        {
            if (this.Startuplist == null)
            {
                this.Startuplist = new Startuplist(this.Reporter);
            }

            try
            {
                new DM2PerfermanceTracer("TcDriveManagerLib.TwinCATLogic.InitResetStartuplist @" + this.RootTcDMDrive.ProductRevision);
                this.Startuplist.InitReset(ioItem, treeItem);

                this.RemoveUndefinedCoEDataInStartuplist(treeItem?.ItemName);
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
                throw;
            }
        }
        /// <summary>
        /// Acts only when finalParalist has entries. Each CoE init command whose index matches no
        /// CoE parameter index is removed, unless it is fixed or its comment ends with
        /// InitCmdLockKeyWord; the match uses the index alone, not the subindex. Kept commands with
        /// a hex index are rewritten in decimal. The list is saved only when something was removed
        /// or rewritten, and errors are reported rather than thrown.
        /// </summary>
        private void RemoveUndefinedCoEDataInStartuplist(string reportSrc)
        {
            try
            {
                if (this.finalParalist != null && this.finalParalist.Count > 0)
                {
                    int count = 0;
                    int init = this.Startuplist.CoEInitCmdList.Count;
                    if (init > 0)
                    {
                        // j advances only when the entry is kept, because Remove shifts the next
                        // entry into position j.
                        for (int j = 0; j < this.Startuplist.CoEInitCmdList.Count;)
                        {
                            EthernCATSlaveMailboxCoEInitCmd coeInitCmd = this.Startuplist.CoEInitCmdList[j];
                            if (this.finalParalist.FirstOrDefault((ParaData p) =>
                            {
                                return ((CoEDataItem)p).Index == CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(coeInitCmd.Index);
                            }) == null && !coeInitCmd.Fixed &&
                            !coeInitCmd.Comment.EndsWith(TwinCATLogic.InitCmdLockKeyWord))
                            {
                                this.Startuplist.CoEInitCmdList.Remove(coeInitCmd);

                                // Index 0x6060 with subindex 0 is reported as 0x6060:00, followed
                                // by the command's comment in parentheses.
                                string reportInfo = string.Format("0x{0:X4}:{1:X2} ({2}) is removed from the Startuplist, since it can not be found in the Parameterlist", CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(coeInitCmd.Index),
                                    CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(coeInitCmd.SubIndex), coeInitCmd.Comment);
                                this.WriteReport(reportInfo, ReportType.Information, reportSrc);
                            }
                            else
                            {
                                j++;

                                string indexStr = coeInitCmd.Index;
                                // A kept index such as "0x1A00" or "#x1A00" becomes "6656" and is
                                // counted. A decimal index is left as it is and not counted.
                                if (indexStr.StartsWith("#x", true, System.Globalization.CultureInfo.InvariantCulture) || indexStr.StartsWith("0x", true, System.Globalization.CultureInfo.InvariantCulture) || indexStr.StartsWith("0X", true, System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    coeInitCmd.Index = CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(coeInitCmd.Index).ToString();
                                    count++;
                                }
                            }
                        }

                        if (init != this.Startuplist.CoEInitCmdList.Count || count > 0)
                        {
                            // Both target flags are false, so pruning changes only the stored
                            // list.
                            this.Startuplist.Save(this, false, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, reportSrc);
            }
        }
        /// <summary>
        /// Before saving, CoE and SoE lists that have entries are made consistent by their Ensure
        /// methods, and empty lists skip that step. Nothing happens until InitReset has found the
        /// I/O item. The two flags are passed to Startuplist.Save, and errors are reported, not
        /// thrown.
        /// </summary>
        public void SaveStartuplist(bool bSetInitCmdsOnTarget = false, bool bAddInitCmdsToTargetConfiguration = false)
        {
            try
            {
                if (this.ioItem != null && this.Startuplist != null)
                {
                    if (this.Startuplist.CoEInitCmdList != null && this.Startuplist.CoEInitCmdList.Count > 0)
                    {
                        this.EnsureCoEDataInStartuplist();
                    }
                    if (this.Startuplist.SoEInitCmdList != null && this.Startuplist.SoEInitCmdList.Count > 0)
                    {
                        this.EnsureSoEDataInStartuplist();
                    }
                    this.Startuplist.Save(this, bSetInitCmdsOnTarget, bAddInitCmdsToTargetConfiguration);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }
        /// <summary>
        /// True only for an inverter channel node while the SoE list has entries, whichever channel
        /// those entries belong to.
        /// </summary>
        public bool CanDisableChnStartuplist(IDriveTree drvTree)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && this.Startuplist.SoEInitCmdList != null && this.Startuplist.SoEInitCmdList.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Disables or enables the start-up list of a channel: the channel keeps the state and each of
        /// its SoE commands that is not fixed follows it. True when the state changed.
        /// </summary>
        public bool DisableChnStartuplist(DMInverterChannelType drvChannel, bool disable)
        {
            // Returns false without changes when the node cannot be disabled or already has the
            // requested state.
            if (!CanDisableChnStartuplist(drvChannel) || drvChannel.IsChnDisabled == disable)
                return false;
            drvChannel.IsChnDisabled = disable;
            // Only this channel's commands, those with DriveNo equal to ChnId, are touched, and
            // fixed ones keep their Disabled value. The list is then saved at once without writing
            // to the target.
            foreach (var cmd in this.Startuplist.SoEInitCmdList.Where(c => c.DriveNo == drvChannel.ChnId && !c.Fixed))
                cmd.Disabled = disable;
            SaveStartuplist(false, false);
            return true;
        }

        /// <summary>Sets the process data of the device (or of the shown channel, module or slot) back to its default.</summary>
        public void ResetProcessData(IDriveTree drvTree, bool isShowOnlyCurrent, DriveLogic.ParaUIVisibleFilterOption paraUIVisibleFilter, uint? selectedModuleIdent, string selectedSlotName)
        {
            // All filter and selection arguments go unchanged to the process data manager's
            // Cleanup, which does the work.
            this.ProcessData.Cleanup(drvTree, isShowOnlyCurrent, paraUIVisibleFilter, selectedModuleIdent, selectedSlotName);
        }
        #endregion
    }
}
