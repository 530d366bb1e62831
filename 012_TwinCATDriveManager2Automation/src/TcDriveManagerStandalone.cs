/*
 * Exposes the drives found under an EtherCAT master of a system-manager project as a COM tree of
 * items. A client first calls SetSystemManager and then SearchDrives. SearchDrives builds a
 * DriveLogic over a VirtualSolution, tries to pick one EtherCAT master, adds that master's drive
 * references to the project and rebuilds the item list. LookupDMTreeItem and GetEnumerator then
 * read that list. Each VirtualDriveNode wraps one drive reference, holds child nodes for inverter
 * channels and nested references, and forwards its operations to its own helper.
 * VirtualInvertChannelNode adds motor and feedback operations, and VirtualSolution answers project
 * queries from the single system manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon;
using TCatSysManagerLib;

namespace TwinCAT.DriveManager2.Automation
{
    [ComVisible(true)]
    [Guid("4108A2B2-67DC-4BBB-946C-DAB5B24797A0")]
    public class TcDriveManagerStandalone : ITcDriveManagerStandalone, ITcDriveManagerProj2
    {
        /// <summary>
        /// Top-level drive nodes, refilled by InitItems at the end of each SearchDrives call and
        /// empty before the first one.
        /// </summary>
        List<ITcDMTreeItem> tcDMTreeItems = new List<ITcDMTreeItem>();
        /// <summary>
        /// Set by SetSystemManager; while it is null, SearchDrives skips the search and returns its
        /// default code.
        /// </summary>
        ITcSysManager tcSysManager = null;
        /// <summary>
        /// DriveLogic from the latest SearchDrives call, disposed and replaced on each later call.
        /// </summary>
        DriveLogic curDriveLogic = null;

        #region ITcDriveManagerStandalone implementation
        public ITcDriveManagerProj2 DriveManagerProject
        {
            get
            {
                // The same object serves as both the standalone entry point and the project, so
                // the project view shares this instance's state.
                return this;
            }
        }

        public void SetSystemManager(ITcSysManager tcSystemManager)
        {
            tcSysManager = tcSystemManager;
        }

        /// <summary>
        /// Static lookup on DriveLogic, so it works before any search has run; any exception yields
        /// null.
        /// </summary>
        public string GetErrorMessage(long nErr)
        {
            try
            {
                return DriveLogic.GetErrorMessage(nErr);
            }catch
            {

            }
            return null;
        }

        /// <summary>
        /// Rebuilds the top-level list from the current project's drive references, skipping
        /// references that have no data or no TcLink. For an axis module that is not a power supply
        /// and has an inverter, the node's tree is the inverter's device rather than the reference
        /// data. Each node builds its own children before it is added. An exception ends the
        /// rebuild, leaving whatever nodes were added up to that point.
        /// </summary>
        void InitItems()
        {
            // Cleared first so a repeated search keeps no nodes from the previous DriveLogic; with
            // no DriveLogic or project, the list stays empty.
            tcDMTreeItems.Clear();
            try
            {
                if (curDriveLogic?.DMProj != null)
                {
                    foreach (DriveRefType driveRef in curDriveLogic.DMProj.DriveRefs)
                    {
                        if (driveRef.Data != null && driveRef.Data.TcLink != null)
                        {
                            IDriveTree driveTree = driveRef.Data;
                            if (driveRef.Data.IsAxisModule && !driveRef.Data.IsPowerSupply && driveRef.Data.Inverter != null)
                            {
                                driveTree = driveRef.Data.Inverter.Device;
                            }
                            VirtualDriveNode vdrive = new VirtualDriveNode(curDriveLogic, driveRef, driveTree);
                            vdrive.InitItems();
                            tcDMTreeItems.Add(vdrive);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Depth-first search over each top-level node and its descendants in list order. Returns
        /// the first item whose path name equals pathname under ordinal, case-sensitive string
        /// equality, and null when nothing matches or an exception occurs.
        /// </summary>
        public ITcDMTreeItem LookupDMTreeItem(string pathname)
        {
            try
            {
                foreach (ITcDMTreeItem item in tcDMTreeItems)
                {
                    ITcDMTreeItem found=LookupDMTreeItem(item,pathname);
                    if (found!=null)
                    {
                        return found;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        private ITcDMTreeItem LookupDMTreeItem(ITcDMTreeItem tcDMTreeItem, string pathname)
        {
            // The node is checked before its children, so a parent whose path matches wins over
            // any matching descendant.
            if (tcDMTreeItem.GetPathName()==pathname)
            {
                return tcDMTreeItem;
            }
            // Children are only searched on items that implement ITcDMTreeItem2; other items end
            // the branch.
            if (tcDMTreeItem is ITcDMTreeItem2)
            {
                foreach (ITcDMTreeItem item in tcDMTreeItem as ITcDMTreeItem2)
                {
                    ITcDMTreeItem found = LookupDMTreeItem(item, pathname);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a DMErrorCode as a number. The default is SearchDrives_TwinCATProjectpathIsEmpty, which is what comes
        /// back when no system manager has been set or an exception is thrown before another code
        /// is chosen.
        /// </summary>
        public long SearchDrives(int selEtherCATId = 0)
        {
            DMErrorCode nErr = DMErrorCode.SearchDrives_TwinCATProjectpathIsEmpty;

            try
            {
                if (tcSysManager != null)
                {
                    // VirtualSolution lists a single fixed project path, so FirstOrDefault returns
                    // that path, which is then passed to each DriveLogic lookup.
                    VirtualSolution dm2Solution = new VirtualSolution(tcSysManager);
                    string projectFullPath = dm2Solution.GetTcPrjFullPathsInSolution().FirstOrDefault();

                    // Stays null here, so each OutputMessage branch below is skipped and only the
                    // returned code reports the outcome.
                    ITcDriveReporter dmMsgReporter = null;
                    if (curDriveLogic!=null)
                    {
                        //re-create the drive logic object which will result invoking this routine, if this routine is called again
                        curDriveLogic.Dispose();
                    }
                    // A fresh DriveLogic is created on every call; the drive references found
                    // below are appended to its project.
                    curDriveLogic = new DriveLogic(dm2Solution, null, dmMsgReporter);
                    List<TcSmTreeItem> ecMasters = curDriveLogic.GetEtherCATMasters(projectFullPath);
                    TcSmTreeItem userSelectedEtherCATMaster = curDriveLogic.GetSelectedEtherCATMaster(projectFullPath);
                    if ((ecMasters != null) && (ecMasters.Count > 0))
                    {
                        TcSmTreeItem preferencedEtherCATMaster = null;
                        // With exactly one master, that master is used whatever selEtherCATId is;
                        // with several, selEtherCATId indexes the list, so masters [A, B] with
                        // selEtherCATId 1 picks B.
                        if (ecMasters.Count == 1)
                        {
                            preferencedEtherCATMaster = ecMasters[0];
                        }
                        else if (ecMasters.Count > 1)
                        {
                            // Only non-negative indexes are expected here; with three masters and
                            // selEtherCATId 3 or more, no master is chosen and the result is
                            // SearchDrives_NoEtherCATMasterIsAssigned.
                            if (selEtherCATId < ecMasters.Count)
                            {
                                preferencedEtherCATMaster = ecMasters[selEtherCATId];
                            }
                            else if (dmMsgReporter != null)
                            {
                                dmMsgReporter.OutputMessage("DefaultEtherCATMasterId is out of the range of the found EtherCAT masters. Please change it in 'Options/TwincAT/Motion/TcDriveManager'.", null);
                            }
                            if (preferencedEtherCATMaster == null)
                            {
                                nErr = DMErrorCode.SearchDrives_NoEtherCATMasterIsAssigned;
                            }
                        }
                        //Search the Drives underneath the chosen EtherCAT master
                        if (preferencedEtherCATMaster != null && preferencedEtherCATMaster != userSelectedEtherCATMaster)
                        {
                            List<DriveRefType> driveRefs = curDriveLogic.GetDriveRefsFromTwinCATEtherCATMaster(projectFullPath, preferencedEtherCATMaster, true);
                            if (driveRefs != null && driveRefs.Count > 0)
                            {
                                // Appended to the new DriveLogic's project so that InitItems below
                                // turns them into nodes.
                                curDriveLogic.DMProj.DriveRefs.AddRange(driveRefs);
                                nErr = DMErrorCode.NoError;
                            }
                            else
                            {
                                string message = string.Format("No supported drives are found in TwinCAT project '{0}'", projectFullPath);
                                if (dmMsgReporter != null)
                                {
                                    dmMsgReporter.OutputMessage(message, null);
                                }
                                // Both a null and an empty drive list map to this code.
                                nErr = DMErrorCode.SearchDrives_NoSupportedDrivesAreFound;
                            }
                        }
                    }
                    else
                    {
                        string message = string.Format("No EtherCAT master is found in TwinCAT project '{0}'", projectFullPath);
                        if (dmMsgReporter != null)
                        {
                            dmMsgReporter.OutputMessage(message, null);
                        }
                        // Both a null and an empty master list end here with this code.
                        nErr = DMErrorCode.SearchDrives_NoEtherCATMasterIsFound;
                    }
                }
            }catch
            {
            }
            // Runs on every call, including after an exception or when no system manager is set,
            // so the item list is rebuilt from whatever DriveLogic is current.
            InitItems();
            // The enum is cast to int, then widened to long for the return value.
            return (int)nErr;
        }
        #endregion

        /// <summary>
        /// Enumerates only the top-level drive nodes; their children are reached by enumerating
        /// each node in turn.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (tcDMTreeItems != null)
            {
                return tcDMTreeItems.GetEnumerator();
            }
            return null;
        }
    }

    /// <summary>
    /// Wraps one drive reference together with the tree object chosen for it. Operations that
    /// return a code give DMNotReady when the helper is missing, and string lookups give null;
    /// every other operation is forwarded to dm2AIHelper.
    /// </summary>
    internal class VirtualDriveNode : ITcDMTreeItem3
    {
        /// <summary>
        /// Child nodes, filled only by InitItems, with inverter channels added before nested drive
        /// references.
        /// </summary>
        private List<ITcDMTreeItem> tcDMTreeItems = new List<ITcDMTreeItem>();
        protected DriveLogic DrvLogic = null;
        protected DriveRefType DrvRef = null;
        protected IDriveTree IDrvTree = null;
        protected TcDM2ItemAutomationInterfaceHelper dm2AIHelper = null;

        public VirtualDriveNode(DriveLogic drvLogic, DriveRefType drvRef, IDriveTree driveTree)
        {
            this.DrvLogic = drvLogic;
            this.DrvRef = drvRef;
            this.IDrvTree = driveTree;

            // Built once per node from the same three values, so the node's path and operations
            // refer to its own reference and tree.
            this.dm2AIHelper = new TcDM2ItemAutomationInterfaceHelper(drvLogic, drvRef, driveTree);
        }

        #region Internal methods
        /// <summary>
        /// Must be called after construction, because without it the node has no children for
        /// enumeration or LookupDMTreeItem. The inverter channels of an axis module become channel
        /// nodes that share this node's drive reference. Each nested reference becomes a drive node
        /// that recursively initialises its own children, using the same inverter-device
        /// substitution as the top level.
        /// </summary>
        internal void InitItems()
        {
            if (DrvRef.Data.IsAxisModule)
            {
                if (DrvRef.Data.Inverter?.Channels?.Count > 0)
                {
                    foreach (DMInverterChannelType drvChannel in DrvRef.Data.Inverter.Channels)
                    {
                        // The channel object is passed as the tree, which is how
                        // GetTcDMTreeItemType recognises the node as an inverter channel.
                        tcDMTreeItems.Add(new VirtualInvertChannelNode(DrvLogic, DrvRef, drvChannel));
                    }
                }
            }

            if (DrvRef.Items?.Count > 0)
            {
                foreach (DriveRefType drvCouplingModule in DrvRef.Items)
                {
                    IDriveTree driveTree = drvCouplingModule.Data;
                    if (drvCouplingModule.Data.IsAxisModule && !drvCouplingModule.Data.IsPowerSupply && drvCouplingModule.Data.Inverter != null)
                    {
                        driveTree = drvCouplingModule.Data.Inverter.Device;
                    }

                    VirtualDriveNode vdrive = new VirtualDriveNode(DrvLogic, drvCouplingModule, driveTree);
                    vdrive.InitItems();
                    tcDMTreeItems.Add(vdrive);
                }
            }
        }
        #endregion

        #region ITcDMTreeItem3 Members
        public long AdjustStartuplist(string startupXml)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }

            return dm2AIHelper.AdjustStartuplist(startupXml);
        }

        /// <summary>
        /// Classifies the node by its tree: an inverter channel is checked first, and otherwise the
        /// root drive of the tree decides. A null tree, an unmatched root or an exception gives
        /// TCDMTITUNKNOWN.
        /// </summary>
        public TcDMTreeItemType GetTcDMTreeItemType()
        {
            try
            {
                if (IDrvTree != null)
                {
                    if (IDrvTree is DMInverterChannelType)
                    {
                        return TcDMTreeItemType.TCDMTITDRIVEINVERTCHANNEL;
                    }

                    TcDMDrive rootDrvTree = IDriveTreeHelper.GetRootDMDrive(IDrvTree);
                    if (rootDrvTree.IsAxisModule)
                    {
                        // For example, an axis module with IsPowerSupply false and
                        // NeedDCLinkSettings true is reported as TCDMTITCOMBINEDAXISDRIVE.
                        if (rootDrvTree.IsPowerSupply || rootDrvTree.NeedDCLinkSettings)
                        {
                            return TcDMTreeItemType.TCDMTITCOMBINEDAXISDRIVE;
                        }
                        else
                        {
                            return TcDMTreeItemType.TCDMTITAXISDRIVE;
                        }
                    }
                    else if (rootDrvTree.IsPowerSupply)
                    {
                        return TcDMTreeItemType.TCDMTITPOWERSUPPLY;
                    }
                    else if (rootDrvTree.IsCouplingModule)
                    {
                        return TcDMTreeItemType.TCDMTITCOUPLINGMODULE;
                    }
                }
            }catch
            {
            }
            return TcDMTreeItemType.TCDMTITUNKNOWN;
        }

        /// <summary>
        /// This is the name that LookupDMTreeItem compares against its pathname argument.
        /// </summary>
        public String GetPathName()
        {
            if (dm2AIHelper == null)
            {
                return null;
            }

            return dm2AIHelper.GetPathName();
        }

        public String GetErrorMessage(long nErr)
        {
            if (dm2AIHelper == null)
            {
                return null;
            }

            return dm2AIHelper.GetErrorMessage(nErr);
        }

        /// <summary>
        /// The tolerances are optional object parameters so COM callers can omit them; they are
        /// forwarded unchanged to the helper.
        /// </summary>
        public long SetPowerSettings(Double mainsvoltageInV, int mainstype, Object utolerancePostiveInPercent = null, Object utoleranceNegtiveInPercent = null)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }

            return dm2AIHelper.SetPowerSettings(mainsvoltageInV, mainstype, utolerancePostiveInPercent, utoleranceNegtiveInPercent);
        }
        #endregion

        #region ITcDMTreeItem3 Members
        public long AddPdoEntries(string pdoEntriesXml)
        {
            if (dm2AIHelper == null)
            {
                return (int)DMErrorCode.DMNotReady;
            }

            return dm2AIHelper.AddPdoEntries(pdoEntriesXml);
        }
        #endregion

        #region ITcDMTreeItem2 Members

        /// <summary>
        /// Returns direct children only; LookupDMTreeItem recurses through them.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return tcDMTreeItems.GetEnumerator();
        }

        #endregion

        #region ITcDriveAxisModule members
        public long EnableInternalBrakeResistor(bool enable)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }
            return dm2AIHelper.EnableInternalBrakeResistor(enable);
        }

        public long SetExternalBrakeResistorInUse(bool enable, int usagemode)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }
            return dm2AIHelper.SetExternalBrakeResistorInUse(enable, usagemode);
        }

        public long LoadAndEnableExternalBrakeResistor(string type, int usagemode)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }
            return dm2AIHelper.LoadAndEnableExternalBrakeResistor(type, usagemode);
        }

        public long ResetExternalBrakeResistor()
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }
            return dm2AIHelper.ResetExternalBrakeResistor();
        }

        #endregion
    }

    /// <summary>
    /// Node whose tree is an inverter channel; it adds motor, feedback and NC-parameter operations
    /// and passes a TwinCATLogic to the load and reset calls.
    /// </summary>
    internal class VirtualInvertChannelNode : VirtualDriveNode, ITcDmInverterChannel
    {
        private TwinCATLogic tclogic = null;
        public VirtualInvertChannelNode(DriveLogic drvLogic, DriveRefType drvRef, IDriveTree driveTree)
            :base(drvLogic, drvRef, driveTree)
        {
        }

        /// <summary>
        /// Created on first use from DrvLogic and cached. While it is null, including when
        /// GetTwinCATLogic returned null, each access tries again.
        /// </summary>
        internal TwinCATLogic TcLogic
        {
            get
            {
                if (tclogic == null && DrvLogic!=null && IDrvTree!=null)
                {
                    tclogic = DrvLogic.GetTwinCATLogic(IDrvTree);
                }
                return tclogic;
            }
        }

        #region ITcDmInverterChannel Members

        /// <summary>
        /// ScanMotor and SetNcParameters go to the helper without TcLogic, unlike the load and
        /// reset methods.
        /// </summary>
        public long ScanMotor(Double feedconstant, string ncunit, Double accelTimeIns, int parameterSet)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }
            return dm2AIHelper.ScanMotor(feedconstant, ncunit, accelTimeIns, parameterSet);
        }

        public long LoadMotor(string motorOrderCode, Double feedconstant, string ncunit, Double accelTimeIns, int parameterSet)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }

            return dm2AIHelper.LoadMotor(TcLogic,motorOrderCode, feedconstant, ncunit, accelTimeIns, parameterSet);
        }

        public long ResetMotor(int parameterSet, bool shouldResetSlot)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }

            return dm2AIHelper.ResetMotor(TcLogic,parameterSet, shouldResetSlot);
        }

        public long LoadMotorFeedback(string feedbackOrderCode)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }

            return dm2AIHelper.LoadMotorFeedback(TcLogic,feedbackOrderCode);
        }

        public long ResetMotorFeedback(int parameterSet, bool shouldResetSlot)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }

            return dm2AIHelper.ResetMotorFeedback(TcLogic,parameterSet, shouldResetSlot);
        }

        public long SetNcParameters(Double feedconstant, string ncunit, Double accelTimeIns)
        {
            if (dm2AIHelper == null)
            {
                return (long)DMErrorCode.DMNotReady;
            }

            return dm2AIHelper.SetNcParameters(feedconstant, ncunit, accelTimeIns);
        }
        #endregion
    }

    /// <summary>
    /// Solution built over one system manager. It reports a single fixed project path, null for
    /// GetTcMDPrjFullPathsInSolution and null for the shell version. Each per-project getter
    /// ignores tcPrjPath and returns the system manager cast to the requested interface, or null
    /// when it does not implement that interface.
    /// </summary>
    internal class VirtualSolution:ITcDM2Solution
    {
        private ITcSysManager tcSysManager;
        /// <summary>
        /// Returned by GetTcPrjFullPathsInSolution, so this is the projectFullPath that
        /// SearchDrives passes on.
        /// </summary>
        private readonly List<string> dummyTcPrjFullPaths = new List<string>() { "dummy.tsproj" };

        public VirtualSolution(ITcSysManager tcSysManager)
        {
            this.tcSysManager = tcSysManager;
        }

        public List<string> GetTcMDPrjFullPathsInSolution()
        { return null; }

        public List<string> GetTcPrjFullPathsInSolution()
        { return dummyTcPrjFullPaths; }

        public ITcRemoteManager GetTcPrjRemoteManObject(string tcPrjPath)
        {
            if (tcSysManager != null && tcSysManager is ITcRemoteManager)
            {
                return (ITcRemoteManager)tcSysManager;
            }
            return null;
        }

        public ITcSysManager14 GetTcPrjSysMan14Object(string tcPrjPath)
        {
            if (tcSysManager != null && tcSysManager is ITcSysManager14)
            {
                return (ITcSysManager14)tcSysManager;
            }
            return null;
        }

        public ITcSysManager5 GetTcPrjSysMan5Object(string tcPrjPath)
        {
            if (tcSysManager != null && tcSysManager is ITcSysManager5)
            {
                return (ITcSysManager5)tcSysManager;
            }
            return null;
        }

        public string GetVSShellVersion()
        { return null; }
        
        /// <summary>
        /// Ignores the tcSysManager argument and does nothing for a null item or an empty string;
        /// otherwise the item consumes the XML directly.
        /// </summary>
        public void EnsureConsumeXml(TcSysManager tcSysManager, TcSmTreeItem tcSmTreeItem, string xmlStr)
        {
            if (tcSmTreeItem != null && !string.IsNullOrEmpty(xmlStr))
            {
                tcSmTreeItem.ConsumeXml(xmlStr);
            }
        }

        /// <summary>
        /// Plain auto-property; nothing in this class reads or writes it.
        /// </summary>
        public ITcSmTreeItem5 CurrentTcSmTreeItem { get; set; }
    }
}
