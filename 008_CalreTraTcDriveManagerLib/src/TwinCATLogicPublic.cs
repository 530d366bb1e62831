/*
 * Exposes drive-management operations for the DM layer. Most methods guard their inputs and then
 * forward to the device-specific TcDriveHelper. When the helper is absent, the tree node is the
 * wrong type, or a live read finds the target runtime or root drive offline, they return a neutral
 * default such as false, null, 0 or a fixed code. A few methods do their own work: switching a
 * channel's PDOs to a predefined assignment and relinking its NC axis, building an NC scope chart
 * from fixed ADS addresses, rewriting scope channel addresses from process-data entries, and
 * listing the link targets of a PDO entry. The brake-resistor methods share one pattern: look up
 * the internal and external resistor parameters by DM property name in the offline parameter list,
 * then read or set them through the helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Microsoft.Win32;
using TwinCAT.Ads;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Unit;
using System.Text.RegularExpressions;
using TwinCAT.Ads.TypeSystem;
using System.Drawing;

namespace CalreTra.TcDriveManagerLib
{
    public partial class TwinCATLogic : DMReportable, IDisposable
    {

        #region Public Methods for DM

        /// <summary>
        /// Applies a named predefined PDO assignment to one inverter channel by flipping IsIncluded
        /// flags in the Outputs and Inputs groups. It returns true only if at least one flag
        /// actually changed, which tells the caller to reload. An unknown name, a non-channel node,
        /// missing process data, no effective change or any exception gives false, and exceptions
        /// are swallowed. Example for channel 0: the selected assignment lists 0x1600 and 0x1A00,
        /// and another assignment lists 0x1600 and 0x1601. Then 0x1600 and 0x1A00 are included and
        /// only 0x1601 is excluded.
        /// </summary>
        public bool SetPredefinedPDOassignmentPerName(IDriveTree drvTree, string selPDOAssignmentName)
        {
            bool bRet = false;
            try
            {
                // All three preconditions must hold. A null or empty name, a node that is not a
                // DMInverterChannelType, or missing ProcessData skips everything and returns
                // false.
                if (!string.IsNullOrEmpty(selPDOAssignmentName) &&
                    drvTree != null && drvTree as DMInverterChannelType != null &&
                    ProcessData != null)
                {
                    var drvChannel = drvTree as DMInverterChannelType;
                    // Matches the name exactly. If several assignments share a name, the first one
                    // in the list wins. An assignment without an SM-to-PDO dictionary is treated
                    // as not found.
                    var selPDOAssignment = ProcessData.GetPredefinedPDOAssignmentList().FirstOrDefault(p => p.Name == selPDOAssignmentName);
                    if (selPDOAssignment != null && selPDOAssignment.SMPdoListDict != null)
                    {
                        // configure all pdos from all sm from nSelPdoAssignment as isInculded 
                        var pdoIndexsToBeIncluded = new List<int>();
                        var pdoIndexsToBeExcluded = new List<int>();
                        // Only PDOs whose ChannelNo equals this channel's ChnId are collected, so
                        // PDOs that belong to other channels keep their current state.
                        foreach (var pair in selPDOAssignment.SMPdoListDict)
                        {
                            foreach (var predefinedPdo in pair.Value)
                            {
                                if (predefinedPdo.ChannelNo == drvChannel.ChnId)
                                {
                                    pdoIndexsToBeIncluded.Add(predefinedPdo.Index);
                                }
                            }
                        }

                        // The list is fetched again and compared by reference against the selected
                        // entry. Every other assignment contributes candidates for exclusion.
                        var allPdoAssignmentList = ProcessData.GetPredefinedPDOAssignmentList();
                        if (allPdoAssignmentList != null)
                        {
                            foreach (var pdoAssignment in allPdoAssignmentList)
                            {
                                if (pdoAssignment != selPDOAssignment)
                                {
                                    foreach (var pair in pdoAssignment.SMPdoListDict)
                                    {
                                        foreach (var predefinedPdo in pair.Value)
                                        {
                                            // An index used by the selected assignment is never
                                            // excluded, even when other assignments also list it.
                                            // The second Contains check keeps the exclusion list
                                            // free of duplicates.
                                            if (predefinedPdo.ChannelNo == drvChannel.ChnId &&
                                                !pdoIndexsToBeIncluded.Contains(predefinedPdo.Index) &&
                                                !pdoIndexsToBeExcluded.Contains(predefinedPdo.Index))
                                            {
                                                pdoIndexsToBeExcluded.Add(predefinedPdo.Index);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (pdoIndexsToBeIncluded.Count > 0 || pdoIndexsToBeExcluded.Count > 0)
                        {
                            int nEffectCnts = 0;
                            // Only the Outputs and Inputs groups are touched. Any other PDO group
                            // in ProcessData is left alone.
                            foreach (var pair in ProcessData.PdoGroups)
                            {
                                if (pair.Key == (int)Privalix.TcDriveCommon.ProcessDataGroupEnum.Outputs ||
                                    pair.Key == (int)Privalix.TcDriveCommon.ProcessDataGroupEnum.Inputs)
                                {
                                    foreach (var nPdoIndex in pdoIndexsToBeIncluded)
                                    {
                                        // PDO indices are stored as text, so each one is parsed
                                        // with ParseHexDecStringToInt before being compared with
                                        // the integer index. The first match in the group is the
                                        // one changed, and indices not present in this group are
                                        // skipped.
                                        var pdoType = pair.Value.AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                                        if (pdoType != null && !pdoType.IsIncluded)
                                        {
                                            pdoType.IsIncluded = true;
                                            // Counts only real state transitions. Applying an
                                            // assignment that is already in effect leaves the
                                            // count at zero, so nothing is saved or relinked and
                                            // false is returned.
                                            nEffectCnts++;
                                        }
                                    }

                                    foreach (var nPdoIndex in pdoIndexsToBeExcluded)
                                    {
                                        var pdoType = pair.Value.AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                                        if (pdoType != null && pdoType.IsIncluded)
                                        {
                                            pdoType.IsIncluded = false;
                                            nEffectCnts++;
                                        }
                                    }
                                }
                            }

                            if (nEffectCnts > 0)
                            {
                                // Saves the new PDO selection before the NC link is rebuilt, so
                                // the relink below runs against the updated process data.
                                SaveProcessData(false);

                                // reset linkage between Nc and Io
                                var tcLinkType = drvChannel.TcLink;
                                // Without a TcLink, or with an empty IO or NC path, or without an
                                // NC configuration, the relink is skipped. The method still
                                // returns true because PDOs did change.
                                if (tcLinkType != null)
                                {
                                    var sIoItemPathName = tcLinkType.IoItemPathName;
                                    var sNcItemPathName = tcLinkType.NcItemPathName?.Value;
                                    if (!string.IsNullOrEmpty(sIoItemPathName) &&
                                        !string.IsNullOrEmpty(sNcItemPathName) &&
                                        this.NcCncMcConfig != null)
                                    {
                                        // Unlinks the channel's IO item and then links the same NC
                                        // item back to it with the current protocol type. The NC
                                        // axis link is therefore rebuilt after the PDO layout
                                        // changed.
                                        this.NcCncMcConfig.UnLinkedNcCncMcAxis(sIoItemPathName, drvChannel.ChnId);
                                        this.NcCncMcConfig.LinkNcCncMcAxis(sNcItemPathName, sIoItemPathName, drvChannel.ChnId, ProtocalType);
                                    }
                                }

                                // return if need reload
                                bRet = true;
                            }
                        }
                    }
                }
            }
            catch { }

            return bRet;
        }

        /// <summary>
        /// return -1 -> error; 0 -> not available, 1 --> PDO mode, 2 --> Outputs, 4 --> Speed, 8 --> Position
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public async Task<int> GetActiveOperationModeId(IDriveTree drvTree)
        {
            // Live mode queries need a started target and an online root drive. Otherwise 0 is
            // returned, which the summary defines as not available.
            if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
            {
                return 0;
            }

            // A node that is not an inverter channel, or a missing helper, also yields 0. Callers
            // cannot tell this case apart from the offline case.
            if (TcDriveHelper != null && drvTree as DMInverterChannelType != null)
            {
                return await TcDriveHelper.GetActiveOperationModeId(drvTree);
            }

            return 0;
        }

        /// <summary>
        /// Reports whether the helper considers the drive's P control active for the given
        /// parameter. The result is false when offline, when there is no helper, or when the node
        /// is not a channel.
        /// </summary>
        public bool CheckIfDrivePCtrlActive(IDriveTree drvTree, ParaData paraData)
        {
            if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
            {
                return false;
            }

            return TcDriveHelper != null && drvTree as DMInverterChannelType != null && TcDriveHelper.CheckIfDrivePCtrlActive(drvTree, paraData);
        }
        /// <summary>
        /// Same guards as CheckIfDrivePCtrlActive. The question itself (P control with feedback 2)
        /// is answered only by the helper.
        /// </summary>
        public bool CheckIfDrivePCtrlWithFb2Active(IDriveTree drvTree, ParaData paraData)
        {
            if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
            {
                return false;
            }

            return TcDriveHelper != null && drvTree as DMInverterChannelType != null && TcDriveHelper.CheckIfDrivePCtrlWithFb2Active(drvTree, paraData);
        }
        /// <summary>
        /// Same guards as the other control-mode checks, forwarding the velocity-control query to
        /// the helper.
        /// </summary>
        public bool CheckIfDriveVCtrlActive(IDriveTree drvTree, ParaData paraData)
        {
            if (!IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
            {
                return false;
            }

            return TcDriveHelper != null && drvTree as DMInverterChannelType != null && TcDriveHelper.CheckIfDriveVCtrlActive(drvTree, paraData);
        }

        /// <summary>
        /// Kp and Tn are passed by reference straight to the helper, which decides whether to
        /// overwrite them. Non-channel nodes and a missing helper return false without touching
        /// them. Exceptions are logged as errors and also return false.
        /// </summary>
        public bool SuggestVCtrlKpTn(IDriveTree drvTree, int nBlock, ref float Kp, ref float Tn)
        {
            try
            {
                if (drvTree as DMInverterChannelType != null && TcDriveHelper != null)
                {
                    return TcDriveHelper.SuggestVCtrlKpTn(drvTree, nBlock, ref Kp, ref Tn);
                }
            }
            catch (Exception err)
            {
                WriteReport($"TwinCATLogic.SuggestVCtrlKpTn error: {err.ToString()}", ReportType.Error);
            }

            return false;
        }

        /// <summary>
        /// Unlike SuggestVCtrlKpTn, this method does not check the node type, so any node reaches
        /// the helper. Only a missing helper or an exception (logged) yields false.
        /// </summary>
        public bool RecalVCtrlKpTn(IDriveTree drvTree, int nBlock)
        {
            try
            {
                if (TcDriveHelper != null)
                {
                    return TcDriveHelper.RecalVCtrlKpTn(drvTree, nBlock);
                }
            }
            catch (Exception err)
            {
                WriteReport($"TwinCATLogic.RecalVCtrlKpTn error: {err.ToString()}", ReportType.Error);
            }

            return false;
        }

        /// <summary>
        /// null means no helper is available. Otherwise the helper's value, which may itself be
        /// null, is passed through unchanged.
        /// </summary>
        internal double? GetMaxDcLinkVoltage(IDriveTree drvTree)
        {
            double? rVal = null;

            if (TcDriveHelper != null)
            {
                rVal = TcDriveHelper.GetMaxDcLinkVoltage(drvTree);
            }

            return rVal;
        }

        /// <summary>
        /// Awaits the helper for the requested limit (set or actual value, per WhichValue). It
        /// returns null when there is no helper.
        /// </summary>
        internal async Task<double?> GetMaxDcLinkVoltageLimit(IDriveTree drvTree, WhichValue whichValue)
        {
            double? dVal = null;
            if (TcDriveHelper != null)
            {
                dVal = await TcDriveHelper.GetMaxDcLinkVoltageLimit(drvTree, whichValue);
            }

            return dVal;
        }

        /// <summary>
        /// false when there is no helper, otherwise the helper's own success flag.
        /// </summary>
        internal bool SetMaxDcLinkVoltage(IDriveTree drvTree, double dMaxDcLinkVoltage)
        {
            return TcDriveHelper != null && TcDriveHelper.SetMaxDcLinkVoltage(drvTree, dMaxDcLinkVoltage);
        }

        /// <summary>
        /// Reads the DC link voltage online through the helper. It returns null when no helper
        /// exists; this method performs no online-state check of its own.
        /// </summary>
        public async Task<double?> GetAxisModuleOnlineDcLinkVoltage(IDriveTree drvTree)
        {
            if (TcDriveHelper != null)
            {
                return await TcDriveHelper.GetAxisModuleOnlineDcLinkVoltage(drvTree);
            }

            return null;
        }

        /// <summary>
        /// Requires a parameter, a helper and a device-level TcDMDrive node. A channel node makes
        /// this return false without calling the helper.
        /// </summary>
        public bool SetExternalDCLinkConnectionOnOff(IDriveTree drvTree, ParaData extBRpara, bool bOn)
        {
            return extBRpara != null && TcDriveHelper != null && drvTree as TcDMDrive != null 
                && TcDriveHelper.SetExternalDCLinkConnectionOnOff(drvTree, extBRpara, bOn);
        }

        /// <summary>
        /// Returns a pair (internal resistor on, external resistor on). It applies only with an
        /// AX8000TcHelper and when the root drive's ProductRevision starts with the matched
        /// pattern. Every other case, and any exception, yields (false, false).
        /// </summary>
        public async Task<Tuple<bool, bool>> CheckAMP8620BrakeResistorOnOff(IDriveTree drvTree, WhichValue whichValue)
        {
            try
            {
                if ((TcDriveHelper as AX8000TcHelper) != null &&
                    Regex.IsMatch(IDriveTreeHelper.GetRootDMDrive(drvTree).ProductRevision, @"^AMP8620-2005"))
                {
                    var axHelper = TcDriveHelper as AX8000TcHelper;
                    // Both resistor parameters are resolved by DM property name from the offline
                    // parameter list. A name that is not found passes null on to the checks.
                    var _parameters = GetOfflineParameterlist();
                    var intBRpara = axHelper.GetParamterPerDMPropName(drvTree, _parameters, "InternalBrakeResistorMode");
                    var extBRpara = axHelper.GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistorMode");

                    // internal BR
                    var bIntBRon = await CheckIfInternalBrakeResistorOn(drvTree, intBRpara, whichValue);

                    // external BR
                    var rVal = await CheckExternalBrakeResistorStatus(drvTree, extBRpara, whichValue);
                    var bExtBRon = rVal.Item2;

                    return new Tuple<bool, bool>(bIntBRon, bExtBRon);
                }
            }
            catch { }

            return new Tuple<bool, bool>(false, false);
        }

        /// <summary>
        /// Writes both resistor settings for the same product revision pattern as the check method.
        /// It returns true once both setters have been called, whatever they return. It returns
        /// false only when the guard fails or an exception is swallowed.
        /// </summary>
        public bool ConfigureAMP8620BrakeResistor(IDriveTree drvTree, bool setIntBRon, bool setExtBRon)
        {
            try
            {
                if ((TcDriveHelper as AX8000TcHelper) != null &&
                    Regex.IsMatch(IDriveTreeHelper.GetRootDMDrive(drvTree).ProductRevision, @"^AMP8620-2005"))
                {
                    var axHelper = TcDriveHelper as AX8000TcHelper;
                    var _parameters = GetOfflineParameterlist();
                    var intBRpara = axHelper.GetParamterPerDMPropName(drvTree, _parameters, "InternalBrakeResistorMode");
                    var extBRpara = axHelper.GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistorMode");

                    // internal BR
                    SetInternalBrakeResistorOnOff(drvTree, intBRpara, setIntBRon);

                    // external BR
                    SetExternalBrakeResistorSettings(drvTree, extBRpara, setExtBRon, ExternalBleederUsageMode.Unknown);

                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Derives the resistor configuration from a hardware feature flag read live from the
        /// device. It runs only for the matching revision with an AX8000TcHelper while online.
        /// Nothing happens when the flag parameter or its value is missing, and exceptions are
        /// swallowed.
        /// </summary>
        public async Task ConfigureAMP8620BrakeResistorDueToHardwareFeatureFlag(IDriveTree drvTree)
        {
            try
            {
                if ((TcDriveHelper as AX8000TcHelper) != null &&
                    Regex.IsMatch(IDriveTreeHelper.GetRootDMDrive(drvTree).ProductRevision, @"^AMP8620-2005") &&
                    IsOnline()
                    )
                {
                    var axHelper = TcDriveHelper as AX8000TcHelper;
                    var _parameters = GetOfflineParameterlist();

                    // HardwareFeatureFlags
                    var hardwareFeatureFlagPara = axHelper.LookupCoEDataItem(_parameters, 0x2C2D, 0x25); // 11309 -- 37
                    if(hardwareFeatureFlagPara != null)
                    {
                        // Reads the actual value from Startuplist, parsed with currentCulture. A
                        // null result leaves both resistor settings unchanged.
                        var dVal = await axHelper.TryGetDoubleFromPara(Startuplist, hardwareFeatureFlagPara, WhichValue.ActValue, currentCulture);
                        if (dVal != null)
                        {
                            // Only the lowest two bits matter. A value of 1 turns the internal
                            // resistor on and the external one off. A value of 2 does the reverse.
                            // A value of 0 or 3 turns both off. Example: a flag value of 6 gives 6
                            // & 3 = 2, so only the external resistor is enabled.
                            var nVal = ((int)dVal.Value) & 0x3;

                            var intBRpara = axHelper.GetParamterPerDMPropName(drvTree, _parameters, "InternalBrakeResistorMode");
                            var extBRpara = axHelper.GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistorMode");

                            SetInternalBrakeResistorOnOff(drvTree, intBRpara, nVal == 1);
                            SetExternalBrakeResistorSettings(drvTree, extBRpara, nVal == 2, ExternalBleederUsageMode.Unknown);
                        }

                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Needs a parameter, a helper and a TcDMDrive node. Any missing piece returns false
        /// without calling the helper.
        /// </summary>
        public bool SetInternalBrakeResistorOnOff(IDriveTree drvTree, ParaData intBRpara, bool bOn)
        {
            return intBRpara != null && TcDriveHelper != null && drvTree as TcDMDrive != null 
                && TcDriveHelper.SetInternalBrakeResistorOnOff(drvTree, intBRpara, bOn);
        }

        /// <summary>
        /// Queries for the set value are answered even offline, from the configuration. Only
        /// ActValue needs a started target and an online root drive, and it returns false when they
        /// are missing.
        /// </summary>
        public async Task<bool> CheckIfInternalBrakeResistorOn(IDriveTree drvTree, ParaData paraData, WhichValue whichvalue)
        {
            if (whichvalue == WhichValue.ActValue &&
                (
                !IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
                )
            {
                return false;
            }

            // Unlike the setter, a null paraData is not rejected here; it is handed to the helper
            // as is.
            return TcDriveHelper != null && drvTree as TcDMDrive != null 
                && await TcDriveHelper.CheckIfInternalBrakeResistorOn(drvTree, paraData, whichvalue);
        }

        /// <summary>
        /// Accepts either a TcDMDrive or a DMInverterTypeDevice node. When the parameter, the
        /// helper or a suitable node is missing, it returns the fixed code 1874 instead of the
        /// helper's result.
        /// </summary>
        public long SetExternalBrakeResistorSettings(IDriveTree drvTree, ParaData extBRpara, bool bOn, ExternalBleederUsageMode brUseMode)
        {
            if (extBRpara != null && TcDriveHelper != null &&
                (drvTree as TcDMDrive != null || drvTree as DMInverterTypeDevice != null))
            {
                return TcDriveHelper.SetExternalBrakeResistorSettings(drvTree, extBRpara, bOn, brUseMode);
            }

            return 1874L;
        }

        /// <summary>
        /// Same offline rule as the other checks: ActValue needs the live drive, while other value
        /// kinds are answered from the configuration. It requires a TcDMDrive node.
        /// </summary>
        public bool CheckIfExternalDCLinkConnected(IDriveTree drvTree, ParaData paraData, WhichValue whichvalue)
        {
            if (whichvalue == WhichValue.ActValue &&
                (
                !IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
                )
            {
                return false;
            }

            return TcDriveHelper != null && drvTree as TcDMDrive != null &&
                TcDriveHelper.CheckIfExternalDCLinkConnected(drvTree, paraData, whichvalue);
        }

        /// <summary>
        /// Defaults to the set value. An offline ActValue query, a missing helper or an unsupported
        /// node yields (Unknown, false).
        /// </summary>
        public async Task<Tuple<ExternalBleederUsageMode, bool>> CheckExternalBrakeResistorStatus(IDriveTree drvTree, ParaData paraData, WhichValue whichvalue = WhichValue.SetValue)
        {
            if (whichvalue == WhichValue.ActValue &&
                (
                !IsTargetTwinCATStarted() || !RootTcDMDrive.Status.IsDriveOnline)
                )
            {
                return new Tuple<ExternalBleederUsageMode, bool>(ExternalBleederUsageMode.Unknown, false);
            }

            if(TcDriveHelper != null && (drvTree as TcDMDrive != null || drvTree as DMInverterTypeDevice != null))
            {
                return await TcDriveHelper.CheckExternalBrakeResistorStatus(drvTree, paraData, whichvalue);
            }

            return new Tuple<ExternalBleederUsageMode, bool>(ExternalBleederUsageMode.Unknown, false);
        }

        /// <summary>
        /// Returns 1 when there is no helper or when the helper throws. The exception is reported
        /// against the node's report source.
        /// </summary>
        internal long SetExternalBrakeResistor(IDriveTree drvTree)
        {
            try
            {
                if (TcDriveHelper != null)
                {
                    return TcDriveHelper.SetExternalBrakeResistor(drvTree);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }

            return 1L;
        }

        /// <summary>
        /// Mirrors SetExternalBrakeResistor: it forwards to the helper, logs exceptions, and
        /// returns 1 on a missing helper or an exception.
        /// </summary>
        internal long ResetExternalBrakeResistor(IDriveTree drvTree)
        {
            try
            {
                if (TcDriveHelper != null)
                {
                    return TcDriveHelper.ResetExternalBrakeResistor(drvTree);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }

            return 1L;
        }

        /// <summary>
        /// Both out values are set to null first, so callers get defined results even when there is
        /// no helper or the helper throws.
        /// </summary>
        public void GetAllowedExternalBrakeResistorRange(IDriveTree drvTree, out Tuple<double, double> allowedResistanceRange, out Tuple<double, double> allowedPowerRange)
        {
            allowedResistanceRange = null;
            allowedPowerRange = null;
            try
            {
                if (TcDriveHelper != null)
                {
                    TcDriveHelper.GetAllowedExternalBrakeResistorRange(drvTree, out allowedResistanceRange, out allowedPowerRange);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }
        }

        /// <summary>
        /// Only chopper devices are asked for an external brake resistor; any other root drive gets
        /// null. GetRootDMDrive is called before the helper check.
        /// </summary>
        public async Task<ExternalBrakeResistorType> TryGetExternalBrakeResistorFromDevice(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            if (IDriveTreeHelper.GetRootDMDrive(drvTree).IsChopper && TcDriveHelper != null)
            {
                return await TcDriveHelper.TryGetExternalBrakeResistorFromDevice(drvTree, _parameters, whichValue);
            }

            return null;
        }

        /// <summary>
        /// Without a helper the fallback is three-phase AC with an unknown voltage (null).
        /// </summary>
        public async Task<Tuple<MainSupplyType, double?>> GetInfeedOnlineMainsTypeAndVoltage(IDriveTree drvTree)
        {
            if(TcDriveHelper != null)
            {
                return await TcDriveHelper.GetInfeedOnlineMainsTypeAndVoltage(drvTree);
            }

            return new Tuple<MainSupplyType, double?>(MainSupplyType.PHASE_3_AC, null);
        }

        /// <summary>
        /// false when there is no helper; otherwise the helper's result. compareOldCurrent is
        /// passed through unchanged.
        /// </summary>
        internal bool SetChannelContinousAndPeakCurrent(IDriveTree drvTree, MainSupplyType mainSupplyType, MDDouble mainsVoltage, bool compareOldCurrent)
        {
            return TcDriveHelper != null && TcDriveHelper.SetChannelContinousAndPeakCurrent(drvTree, mainSupplyType, mainsVoltage, compareOldCurrent);
        }

        /// <summary>
        /// Chooses the peak-to-nominal current ratio by helper type and delegates to the overload
        /// that takes a block object. AX5000 and AX8000 helpers use their default synchronous-drive
        /// ratio, and the ELNewStepper helper uses 1.0. Any other helper type, or no helper,
        /// returns null.
        /// </summary>
        public double? GetMaxConfigurableCurrent(DMInverterChannelType drvChannel, int nBlock, CurrentSettingType currentSettingType, 
            MainSupplyType mainSupplyType, MDDouble umains)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper as AX5000TcHelper != null)
                {
                    // When the channel has no Block collection, null is passed as the block
                    // instead of indexing.
                    return GetMaxConfigurableCurrent(drvChannel, drvChannel.Block?[nBlock], currentSettingType, mainSupplyType, umains, AX5000TcHelper.DefaultSynDrvIpeakToIn);
                }
                else if (tcDriveHelper as AX8000TcHelper != null)
                {
                    return GetMaxConfigurableCurrent(drvChannel, drvChannel.Block?[nBlock], currentSettingType, mainSupplyType, umains, AX8000TcHelper.DefaultSynDrvIpeakToIn);
                }
                else if(tcDriveHelper as ELNewStepperDriveHelper != null)
                {
                    return GetMaxConfigurableCurrent(drvChannel, drvChannel.Block?[nBlock], currentSettingType, mainSupplyType, umains, 1.0);
                }
            }

            return null;
        }

        /// <summary>
        /// Delegates the lookup by DM property name and block number (default 0). It returns null
        /// without a helper.
        /// </summary>
        public ParaData GetParamterPerDMPropName(IDriveTree drvTree, List<ParaData> paralist, string dmPropName, int nBlock = 0)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.GetParamterPerDMPropName(drvTree, paralist, dmPropName, nBlock);
            }

            return null;
        }

        /// <summary>
        /// false without a helper; otherwise the helper decides whether a filter slot could be
        /// added.
        /// </summary>
        public bool AddFilterSlot(IDriveTree drvTree)
        {
            return TcDriveHelper != null && TcDriveHelper.AddFilterSlot(drvTree);
        }

        public bool RemoveFilterSlot(IDriveTree drvTree, int nFilterId)
        {
            return TcDriveHelper != null && TcDriveHelper.RemoveFilterSlot(drvTree, nFilterId);
        }

        /// <summary>
        /// Returns the helper's filter parameters keyed by integer. A null node or a missing helper
        /// gives null rather than an empty dictionary.
        /// </summary>
        public Dictionary<int, ParaData> GetFilterParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (TcDriveHelper != null && drvTree != null)
            {
                return TcDriveHelper.GetFilterParameters(drvTree, _parameters);
            }

            return null;
        }

        /// <summary>
        /// A null VerifyResult means no helper was available, which callers should distinguish from
        /// a helper verdict.
        /// </summary>
        public VerifyResult TrySetFilterParameter(IDriveTree drvTree, ControllerFilter filter, List<ParaData> _parameters)
        {
            if(TcDriveHelper != null)
            {
                return TcDriveHelper.TrySetFilterParameter(drvTree, filter, _parameters);
            }

            return null;
        }

        /// <summary>
        /// The count is fixed by helper type: 8 for AX5000 and 4 for AX8000. Any other helper, a
        /// missing helper or a null parameter list gives 0.
        /// </summary>
        public int GetMaxFilterCount(IDriveTree drvTree, List<ParaData> _parameters)
        {
            int num = 0;
            if (_parameters != null && TcDriveHelper != null)
            {
                if(TcDriveHelper as AX5000TcHelper != null)
                {
                    num = 8;
                }
                else if(TcDriveHelper as AX8000TcHelper != null)
                {
                    num = 4;
                }
            }

            return num;
        }

        /// <summary>
        /// Awaits the helper's drive scope chart. It returns null when there is no helper.
        /// </summary>
        public async Task<DMScopeChartWrapper> GetDriveScopeChartWrapper(IDriveTree drvTree)
        {
            if(TcDriveHelper != null)
            {
                return await TcDriveHelper.GetDriveScopeChartWrapper(drvTree);
            }

            return null;
        }

        /// <summary>
        /// Builds an NC scope chart for a channel with four axes: position, velocity, lag error and
        /// torque. The chart is returned only when the node is a channel, the channel has an NC
        /// item in chnNcItemDic, an NC configuration exists, the target AMS net ID is known and the
        /// tree item has an NC axis definition. Otherwise, or on a logged exception, it returns
        /// null.
        /// </summary>
        public DMScopeChartWrapper GetNcScopeChartWrapper(IDriveTree drvTree)
        {
            try
            {
                if (drvTree as DMInverterChannelType != null)
                {
                    var drvChannel = drvTree as DMInverterChannelType;
                    TcSmTreeItem ncItem = null;
                    // The channel's NC item comes from chnNcItemDic keyed by ChnId. A channel
                    // without an entry leaves ncItem null and the method returns null.
                    chnNcItemDic.TryGetValue(drvChannel.ChnId, out ncItem);

                    if (this.NcCncMcConfig != null && ncItem != null)
                    {
                        // Check whether Twincat is ready
                        var sourceAmsNetId = this.GetTargetAbsoluteAmsNetId();

                        var treeItem = ncItem.GetTreeItem();                        
                        if (sourceAmsNetId != null)
                        {
                            if (treeItem?.NcAxisDef != null)
                            {
                                // The chart carries the channel ID so later acquisition can be
                                // tied back to it.
                                DMScopeChartWrapper chartWrapper = new DMScopeChartWrapper(drvChannel.ChnId)
                                {
                                    Name = "NC"
                                };
                                // 1. Axis Position
                                var posAxisWrapper = new DMScopeAxisWrapper()
                                {
                                    Name = ScropePosAxisName,
                                    Caption = ScropePosAxisName,
                                    ColorValue = Color.FromArgb(0, 0, 255).ToArgb(),
                                };
                                chartWrapper.Axes.Add(posAxisWrapper);

                                // 2. Axis Velocity
                                var veloAxisWrapper = new DMScopeAxisWrapper()
                                {
                                    Name = ScropeVeloAxisName,
                                    Caption = ScropeVeloAxisName,
                                    ColorValue = Color.FromArgb(0, 128, 64).ToArgb(),
                                };
                                chartWrapper.Axes.Add(veloAxisWrapper);

                                // 3. Axis Lag Error
                                var lagAxisWrapper = new DMScopeAxisWrapper()
                                {
                                    Name = ScropeLagAxisName,
                                    Caption = ScropeLagAxisName,
                                    ColorValue = Color.FromArgb(255, 0, 255).ToArgb(),
                                };
                                chartWrapper.Axes.Add(lagAxisWrapper);

                                // 4. Axis Torque
                                var torqAxisWrapper = new DMScopeAxisWrapper()
                                {
                                    Name = ScropeTorqAxisName,
                                    Caption = ScropeTorqAxisName,
                                    ColorValue = Color.FromArgb(128, 128, 0).ToArgb(),
                                    Enabled = false,
                                };
                                // The torque axis is added with Enabled set to false, so it is
                                // present but not shown until the user turns it on.
                                chartWrapper.Axes.Add(torqAxisWrapper);

                                // Offers an optional per-mille scale. A ScaleFactor of 0.001 turns
                                // a raw torque value of 1000 into 1.0.
                                var availscaleTorque = new DMScopeScale()
                                {
                                    Caption = "Torque/force. scale per mille",
                                    ScaleFactor = 0.001,
                                    UnitNumerator = "0.1%",
                                };
                                torqAxisWrapper.AvailableScales.Add(availscaleTorque);

                                // Add Unit to the Caption if possible
                                var unit = (treeItem.NcAxisDef?.AxisParam != null) ? treeItem.NcAxisDef.AxisParam.Unit : string.Empty;
                                var velocity_unit = (!string.IsNullOrEmpty(unit) ? unit + @"/s" : string.Empty);
                                if (!string.IsNullOrEmpty(unit))
                                {
                                    posAxisWrapper.Caption += " [" + unit + "]";
                                    lagAxisWrapper.Caption += " [" + unit + "]";
                                }
                                if (!string.IsNullOrEmpty(velocity_unit))
                                {
                                    veloAxisWrapper.Caption += " [" + velocity_unit + "]";
                                }

                                // Each channel's ADS index group is 0x4100 plus this item ID, so
                                // an item ID of 3 gives 0x4103. The index offsets then select
                                // individual values within that group.
                                var itemId = treeItem.ItemId;

                                // Position Values
                                DMScopeChannelWrapper dmPosAct = new DMScopeChannelWrapper(null)
                                {
                                    IndexGroup = (uint)(0x4100 + itemId),
                                    IndexOffset = 0x0001_0002,
                                    Name = "ACTPOS",
                                    ScaleFactor = 1,
                                    TargetPort = 501,
                                    AmsNetId = sourceAmsNetId,
                                    DataType = DMScopeWrapperDataType.REAL64,
                                    VariableSize = 8,
                                    ColorValue = Color.FromArgb(30, 144, 255).ToArgb(),
                                };
                                posAxisWrapper.Channels.Add(dmPosAct);
                                DMScopeChannelWrapper dmPosCmd = new DMScopeChannelWrapper(null)
                                {
                                    IndexGroup = (uint)(0x4100 + itemId),
                                    IndexOffset = 0x0A,
                                    Name = "SETPOS",
                                    ScaleFactor = 1,
                                    TargetPort = 501,
                                    AmsNetId = sourceAmsNetId,
                                    DataType = DMScopeWrapperDataType.REAL64,
                                    VariableSize = 8,
                                    ColorValue = Color.FromArgb(0, 0, 255).ToArgb(),
                                };
                                posAxisWrapper.Channels.Add(dmPosCmd);

                                // Velocity Values
                                var dmVeloAct = new DMScopeChannelWrapper(null)
                                {
                                    IndexGroup = (uint)(0x4100 + itemId),
                                    IndexOffset = 0x0001_0005,
                                    Name = "ACTVELO",
                                    ScaleFactor = 1,
                                    TargetPort = 501,
                                    AmsNetId = sourceAmsNetId,
                                    DataType = DMScopeWrapperDataType.REAL64,
                                    VariableSize = 8,
                                    ColorValue = Color.FromArgb(0, 255, 0).ToArgb(),
                                };
                                veloAxisWrapper.Channels.Add(dmVeloAct);
                                DMScopeChannelWrapper dmVeloCmd = new DMScopeChannelWrapper(null)
                                {
                                    IndexGroup = (uint)(0x4100 + itemId),
                                    IndexOffset = 0x0E,
                                    Name = "SETVELO",
                                    ScaleFactor = 1,
                                    TargetPort = 501,
                                    AmsNetId = sourceAmsNetId,
                                    DataType = DMScopeWrapperDataType.REAL64,
                                    VariableSize = 8,
                                    ColorValue = Color.FromArgb(0, 128, 0).ToArgb(),
                                };
                                veloAxisWrapper.Channels.Add(dmVeloCmd);

                                // Position Lag Error
                                DMScopeChannelWrapper dmLagCmd = new DMScopeChannelWrapper(null)
                                {
                                    IndexGroup = (uint)(0x4100 + itemId),
                                    IndexOffset = 0x0002_000F,
                                    Name = "POSDIFF",
                                    ScaleFactor = 1,
                                    TargetPort = 501,
                                    AmsNetId = sourceAmsNetId,
                                    DataType = DMScopeWrapperDataType.REAL64,
                                    VariableSize = 8,
                                    ColorValue = Color.FromArgb(255, 0, 255).ToArgb(),
                                };
                                lagAxisWrapper.Channels.Add(dmLagCmd);

                                // Torque Values
                                DMScopeChannelWrapper dmTorque = new DMScopeChannelWrapper(null)
                                {
                                    IndexGroup = (uint)(0x4100 + itemId),
                                    IndexOffset = 0x0003_0007,
                                    Name = "ACTTORQ",
                                    ScaleFactor = 1,
                                    TargetPort = 501,
                                    AmsNetId = sourceAmsNetId,
                                    DataType = DMScopeWrapperDataType.REAL64,
                                    VariableSize = 8,
                                    ColorValue = Color.FromArgb(128, 128, 0).ToArgb(),
                                };
                                torqAxisWrapper.Channels.Add(dmTorque);

                                // The finished chart has two channels each on the position and
                                // velocity axes and one each on the lag and torque axes.
                                return chartWrapper;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex, DriveLogic.GetReportSrc(drvTree));
            }

            return null;
        }

        /// <summary>
        /// A tri-state result: null means no helper, and true or false is the helper's own answer.
        /// </summary>
        public bool? EnsureNcScopeChartWrapper(IDriveTree drvTree)
        {
            if(TcDriveHelper != null)
            {
                return TcDriveHelper.EnsureNcScopeChartWrapper(drvTree);
            }

            return null;
        }

        /// <summary>
        /// Rewrites the ADS address of each channel in a drive scope chart from its matching
        /// process-data entry. It returns true after the pass even if no channel matched. It
        /// returns false when the chart or ProcessData is null or when no system service address is
        /// available.
        /// </summary>
        public bool UpdateDriveScopeChartWrapperAcquisition(DMScopeChartWrapper dmChartWrapper)
        {

            if (dmChartWrapper != null && ProcessData != null)
            {
                var _parameters = GetOfflineParameterlist();

                int[] pdogroup = new int[2] { (int)ProcessDataGroupEnum.Outputs, (int)ProcessDataGroupEnum.Inputs };
                // Refreshes the Outputs and Inputs process data from the offline parameters first,
                // so the entry lookups below see the current PDO layout.
                this.UpdateProcessDataWithParameters(_parameters, pdogroup);

                var sourceAmsNetId = this.GetSysServicAmsAddress();
                if (sourceAmsNetId != null)
                {
                    foreach (DMScopeAxisWrapper axis in dmChartWrapper.Axes)
                    {
                        foreach (DMScopeChannelWrapper chl in axis.Channels)
                        {
                            EtherCATSlavePdoEntryType entryType = null;

                            // Looks up each channel's entry by parsed index and subindex within
                            // the Outputs and Inputs groups and the chart's channel number. Only
                            // Item1, the entry, is used from the result.
                            var rVal = this.ProcessData.LookupEntryAndItsPdoAndItsPdolist(
                                Extra.ParseHexDecStringToInt(chl.Entry.Index.Value), Extra.ParseHexDecStringToInt(chl.Entry.SubIndex), pdogroup, dmChartWrapper.ChannelNr);
                            if (rVal != null)
                            {
                                entryType = rVal.Item1;
                            }


                            // Channels with no matching entry, or with an entry lacking ADS info,
                            // keep whatever address they already had.
                            if (entryType != null && entryType.AdsInfo != null)
                            {
                                if (entryType.AdsInfo.AmsAddress != null)
                                {
                                    // maybe index group share only, dm internal reason, or other reasons
                                    if (!string.IsNullOrEmpty(entryType.AdsInfo.AmsAddress.AmsNetId))
                                    {
                                        // An entry-specific net ID, given as bin-hex text, takes
                                        // priority. An empty one falls back to the system service
                                        // address fetched above.
                                        chl.AmsNetId = AmsNetId.FromBinHexString(entryType.AdsInfo.AmsAddress.AmsNetId);
                                    }
                                    else
                                    {
                                        chl.AmsNetId = sourceAmsNetId.NetId;
                                    }

                                    chl.TargetPort = entryType.AdsInfo.AmsAddress.AmsPort;
                                }
                                // Index group and offset are overwritten whenever ADS info exists,
                                // even when no AMS address is given and the net ID and port stay
                                // unchanged.
                                chl.IndexGroup = (uint)entryType.AdsInfo.IndexGroup;
                                chl.IndexOffset = (uint)entryType.AdsInfo.IndexOffset;
                            }
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the link targets of a PDO entry's IO item, one per line. The result is an empty
        /// string when the link list exists but every value is empty. It is null when there is no
        /// IO item, no entry, no index, no tree item, no link list, or an exception (swallowed).
        /// </summary>
        public string GetPdoEntryLinkedWith(IDriveTree drvTree, EtherCATSlavePdoEntryType pdoEntry)
        {
            try
            {
                if (ioItem != null && pdoEntry != null)
                {
                    if (pdoEntry.Index != null)
                    {
                        var nIndex = Extra.ParseHexDecStringToInt(pdoEntry.Index.Value);
                        TcSmTreeItem entryItem = null;

                        // The SoE lookup uses the channel ID (0 for a non-channel node) and a
                        // fixed subindex of 0. The CoE lookup uses the parsed subindex, or null
                        // when the entry has none.
                        if (protocalType == EcProtocolType.SoE)
                        {
                            var drvChn = 0;
                            if (drvTree as DMInverterChannelType != null)
                            {
                                drvChn = (drvTree as DMInverterChannelType).ChnId;
                            }

                            entryItem = GetSoEProcessDataEntryTcSmTreeItem(sysMan, drvChn, ioItem, nIndex, 0);
                        }
                        else
                        {
                            var subIdx = pdoEntry.SubIndex;
                            var nSubIndex = (subIdx != null) ? (int?)Extra.ParseHexDecStringToInt(subIdx) : null;

                            entryItem = GetCoEProcessDataEntryTcSmTreeItem(sysMan, ioItem, nIndex, nSubIndex);
                        }

                        var varDefTypeLinkedWiths = entryItem?.GetTreeItem()?.VarDef?.LinkedWith;
                        if(varDefTypeLinkedWiths != null)
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach(var obj in varDefTypeLinkedWiths)
                            {
                                if (!string.IsNullOrEmpty(obj.Value))
                                {
                                    // A line break is inserted only between non-empty values, so
                                    // the result has no leading or trailing break.
                                    if (sb.Length > 0)
                                    {
                                        sb.AppendLine();
                                    }

                                    sb.Append(obj.Value);
                                }
                            }

                            return sb.ToString();
                        }
                    }
                }

            }
            catch
            {
            }

            return null;
        }

        #endregion
    }
}
