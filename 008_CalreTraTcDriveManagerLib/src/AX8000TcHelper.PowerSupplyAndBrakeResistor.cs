/*
 * Reads and writes power-supply, DC-link, brake-resistor and digital-IO settings of a drive by
 * looking up CoE objects in the offline parameter list that TcLogic holds. Most setters follow one
 * sequence: find the item, skip it if it is missing or read-only, set its SetValue from a string,
 * make sure the startup list has an init command for it, and only when that command was created or
 * updated save the startup list and refresh the CRC if CanRefreshCRC allowed it. Getters read the
 * SetValue, Min/Max or Act value as a double and return null when the object or value is absent.
 * Brake-resistor on/off values use a different encoding when the protocol is CoE_MDPZero and the
 * object has an enum entry of 2. The synchronous setters block on the async status checks through
 * Task.Run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using CalreTra.TcDriveBase.Models;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.LinAlg;
using TwinCAT.TypeSystem;
using System.Text.RegularExpressions;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Set the power supply physical address. The address will be written to 0x2C03:01
        /// </summary>
        /// <param name="psPhysAddr">The power supply physical address.</param>
        public void SetPowerSupplyPhysAddr(int psPhysAddr)
        {
            // The parameter list is fetched on each call and then searched for 0x2C03:01, so a
            // drive without that object leaves this method doing nothing.
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

            int index = 0x2C03;
            int subidx = 1;


            // powersupply physical address:
            CoEDataItem paraPSPhysAddr = LookupCoEDataItem(_parameters, index, subidx);

            // Missing or read-only objects are skipped silently, and the method returns nothing,
            // so callers cannot tell this case from success.
            if (paraPSPhysAddr != null && !paraPSPhysAddr.IsReadOnly)
            {
                // The value is handed over as its decimal text together with
                // TcLogic.CurrentCulture, e.g. 1003 becomes "1003".
                string strPSAddr = psPhysAddr.ToString();
                // The startup list is touched only when the display value was accepted; a rejected
                // string leaves everything unchanged.
                if (paraPSPhysAddr.SetDisplayValue(WhichValue.SetValue, strPSAddr, TcLogic.CurrentCulture, true, true))
                {
                    // Whether the CRC may be refreshed is asked before the startup list is changed
                    // and saved, so the decision reflects the state before this edit.
                    bool canRefreshCRC = TcLogic.CanRefreshCRC();

                    // EnsureCoEInitCmd returns a pair whose second item reports what happened to
                    // the startup init command; only CreateNew and UpdateExisted lead to saving.
                    var cmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(paraPSPhysAddr);
                    if (cmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || cmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                    {
                        // The CRC refresh, if allowed, runs after the save.
                        TcLogic.SaveStartuplist(false, false);

                        if (canRefreshCRC)
                        {
                            TcLogic.RefreshCRC();
                        }

                        // Listeners are notified only after EnsureCoEInitCmd reported a created or
                        // updated command, not merely because the value was accepted.
                        TcLogic.NotifySetPowerSupplyPhysAddrDone();
                    }
                }
            }
        }

        /// <summary>
        /// Get the power supply physical address. The address is read from 0x2C03:01
        /// </summary>
        /// <returns></returns>
        public int? GetPowerSupplyPhysAddr()
        {
            // Stays null when the object is missing or its SetValue cannot be read as a number.
            int? psphysaddr = null;

            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

            int index = 0x2C03;
            int subidx = 1;
            // powersupply physical address:
            CoEDataItem paraPSPhysAddr = LookupCoEDataItem(_parameters, index, subidx);

            if (paraPSPhysAddr != null)
            {
                // Reads the configured SetValue, not the device's actual value.
                double? psphysaddrdbl = paraPSPhysAddr.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);

                if (psphysaddrdbl.HasValue)
                {
                    // The cast truncates toward zero, e.g. 1003.9 gives 1003.
                    psphysaddr = (int)psphysaddrdbl.Value;
                }
            }

            return psphysaddr;
        }

        /// <summary>
        /// Set DC Link Out Configuration object attribute 0x2C27:0x22 to Short Circuit = 0 or Open = 1.
        /// </summary>
        /// <param name="tcDMDrive">The tcDMDrive of the power supply.</param>
        /// <param name="nConfig">The configuration value: Short Circuit = 0;  Open = 1.</param>
        internal void SetDcLinkOutConfiguration(TcDMDrive tcDMDrive, int nConfig)
        {
            // Only drives whose ProductRevision matches the DriveLogic.AMP8xxx pattern are
            // handled; a null or empty revision is ruled out first, so Regex.IsMatch never
            // receives null, which would make it throw.
            if (tcDMDrive != null 
                && !string.IsNullOrEmpty(tcDMDrive.ProductRevision) && Regex.IsMatch(tcDMDrive.ProductRevision, DriveLogic.AMP8xxx))
            {
                // Coupling modules are treated like power supplies here, so either kind gets the
                // 0x2C27:0x22 write.
                bool bIsPowerSupply = tcDMDrive.IsPowerSupply || tcDMDrive.IsCouplingModule;
                if (bIsPowerSupply)
                {
                     List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    int index = 0x2C27; 
                    // Sub-index 34 is the decimal form of the 0x22 named in the summary.
                    int subidx = 34;
                    // powersupply dc link out:
                    CoEDataItem paraPSDCLinkOut = LookupCoEDataItem(_parameters, index, subidx);

                    if (paraPSDCLinkOut != null && !paraPSDCLinkOut.IsReadOnly)
                    {
                        // nConfig is not range-checked here; any int is passed on as text, e.g. 1
                        // becomes "1".
                        string strPSDCLinkOut = nConfig.ToString();
                        if (paraPSDCLinkOut.SetDisplayValue(WhichValue.SetValue, strPSDCLinkOut, TcLogic.CurrentCulture, true, true))
                        {
                            bool canRefreshCRC = TcLogic.CanRefreshCRC();
                            var cmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(paraPSDCLinkOut);
                            if (cmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || cmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                TcLogic.SaveStartuplist(false, false);
                                if (canRefreshCRC)
                                {
                                    TcLogic.RefreshCRC();
                                }

                                // The same notification as the physical-address setter is raised
                                // once the startup list has changed.
                                TcLogic.NotifySetPowerSupplyPhysAddrDone();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the configuration value of DC Link Out Configuration object attribute 0x2C27:0x22.
        /// </summary>
        /// <param name="tcDMDrive">The tcDMDrive of the power supply.</param>
        /// <returns>Returns 0 if the DC link out is in Short Circuit configuration, returns 1 if the DC link out is in Open configuration.</returns>
        internal int? GetDcLinkOutConfiguration(TcDMDrive tcDMDrive)
        {
            // Null is returned for a null drive, a non-matching revision, a drive that is neither
            // power supply nor coupling module, a missing object or an unreadable value.
            int? psDCLinkOut = null;

            if (tcDMDrive != null
                && !string.IsNullOrEmpty(tcDMDrive.ProductRevision) && Regex.IsMatch(tcDMDrive.ProductRevision, DriveLogic.AMP8xxx))
            {
                bool bIsPowerSupply = tcDMDrive.IsPowerSupply || tcDMDrive.IsCouplingModule;
                if (bIsPowerSupply)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    int index = 0x2C27;
                    int subidx = 34;
                    // powersupply dc link out:
                    CoEDataItem paraPSDCLinkOut = LookupCoEDataItem(_parameters, index, subidx);

                    if (paraPSDCLinkOut != null)
                    {
                        double? psDCLinkOutdbl = paraPSDCLinkOut.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);

                        if (psDCLinkOutdbl.HasValue)
                        {
                            // Truncation turns a stored 1.0 into 1 (Open) and 0.0 into 0 (Short
                            // Circuit).
                            psDCLinkOut = (int)psDCLinkOutdbl.Value;
                        }
                    }
                }
            }

            return psDCLinkOut;
        }

        /// <summary>
        /// Reports an external DC-link connection only for a TcDMDrive flagged as power supply;
        /// extBRpara and whichvalue are not read, so the drive type alone decides the answer.
        /// </summary>
        public bool CheckIfExternalDCLinkConnected(IDriveTree drvTree, ParaData extBRpara, WhichValue whichvalue)
        {
            // the power supply module has by default external DC-link connected.
            if (drvTree is TcDMDrive && ((TcDMDrive)drvTree).IsPowerSupply)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes nothing and just echoes bOn, so the return value only mirrors the request.
        /// </summary>
        public bool SetExternalDCLinkConnectionOnOff(IDriveTree drvTree, ParaData intBRpara, bool bOn)
        {
            return bOn;
        }


        /// <summary>
        /// Decides from the parameter value whether the internal brake resistor is on, for braking
        /// modules only; any other node, a null parameter or an unreadable value gives false.
        /// </summary>
        public async Task<bool> CheckIfInternalBrakeResistorOn(IDriveTree drvTree, ParaData intBRpara, WhichValue whichvalue)
        {
            if (intBRpara == null)
            {
                return false;
            }

            if (drvTree is TcDMDrive && ((TcDMDrive)drvTree).IsBrakingModule)
            {
                // The cast throws InvalidCastException if intBRpara is another kind of ParaData.
                var coeditem = (CoEDataItem)intBRpara;
                // TryGetDoubleFromPara reads the requested whichvalue of the item, with the
                // startup list and culture passed along; a null result ends in false below.
                double? res = await TryGetDoubleFromPara(TcLogic.Startuplist, coeditem, whichvalue, TcLogic.CurrentCulture);
                if (res != null)
                {
                    var enumInfoItem = coeditem.EnumInfos?.FirstOrDefault(e => e.Enum == 2);
                    // When both the enum entry 2 exists and the protocol is CoE_MDPZero, only 1
                    // means on; otherwise 0 means on and any other value means off.
                    if (enumInfoItem != null && TcLogic.ProtocalType == EcProtocolType.CoE_MDPZero)
                    {
                        // E.g. under this encoding a stored 1.0 returns true and 0.0 returns
                        // false.
                        return (int)(res.Value) == 1;
                    }
                    else
                        return (int)(res.Value) == 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the internal brake resistor state of a braking module; returns true when nothing
        /// needed changing or the new value was accepted, and false for a null parameter, a
        /// non-braking node or a rejected value.
        /// </summary>
        public bool SetInternalBrakeResistorOnOff(IDriveTree drvTree, ParaData intBRpara, bool bOn)
        {
            if (intBRpara == null)
            {
                return false;
            }

            if (drvTree is TcDMDrive && ((TcDMDrive)drvTree).IsBrakingModule)
            {
                // Task.Run(...).Result blocks this thread until the async check ends, and a
                // failure there surfaces as an AggregateException; the SetValue is checked, so the
                // current configuration decides whether a write is needed.
                bool bIntBROn = Task.Run(async () => await CheckIfInternalBrakeResistorOn(drvTree, intBRpara, WhichValue.SetValue)).Result;

                // Asking for the state already set returns true at once, so nothing is written and
                // the startup list stays untouched.
                if (bIntBROn == bOn)
                {
                    return true;
                }

                // Default encoding: on is written as 0 and off as 1, matching the read side in
                // CheckIfInternalBrakeResistorOn.
                int nBrOn = bOn == false ? 1 : 0;

                var coeditem = (CoEDataItem)intBRpara;
                var enumInfoItem = coeditem.EnumInfos?.FirstOrDefault(e => e.Enum == 2);
                // Under the alternative encoding, on is written as 1 and off as 0.
                if (enumInfoItem != null && TcLogic.ProtocalType == EcProtocolType.CoE_MDPZero)
                {
                    if (bOn)
                        nBrOn = 1;
                    else
                    {
                        // Switching off writes 0 when the resistor currently reads as on.
                        if (bIntBROn)
                            nBrOn = 0;
                        else
                        {
                            return true;
                        }
                    }
                }

                // The value text is, for example, "0" to switch on under the default encoding.
                if (coeditem.SetDisplayValue(WhichValue.SetValue, nBrOn.ToString(), TcLogic.CurrentCulture, true, true))
                {
                    // Without a startup list the new SetValue stays only in the parameter, and the
                    // method still returns true.
                    if (TcLogic.Startuplist != null)
                    {
                        bool canRefreshCRC = TcLogic.CanRefreshCRC();

                        var cmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeditem);
                        if (cmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || cmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist(false, false);
                            if (canRefreshCRC)
                            {
                                TcLogic.RefreshCRC();
                            }
                        }
                    }

                    // True is returned once the value was accepted, whether or not the startup
                    // list was changed and saved.
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Reads whether the external brake resistor of a chopper is in use; the first tuple item
        /// is never derived from the parameter and stays Unknown, and the flag is false for
        /// non-choppers, a null parameter or an unreadable value.
        /// </summary>
        public async Task<System.Tuple<ExternalBleederUsageMode, bool>> CheckExternalBrakeResistorStatus(IDriveTree drvTree, ParaData extBRpara, WhichValue whichvalue)
        {
            ExternalBleederUsageMode brUseMode = ExternalBleederUsageMode.Unknown;
            bool bIsOn = false;
            if (drvTree is TcDMDrive && extBRpara != null && ((TcDMDrive)drvTree).IsChopper)
            {
                var coeditem = (CoEDataItem)extBRpara;
                double? res = await TryGetDoubleFromPara(TcLogic.Startuplist, coeditem, whichvalue, TcLogic.CurrentCulture);
                if (res != null)
                {
                    var enumInfoItem = coeditem.EnumInfos?.FirstOrDefault(e => e.Enum == 2);
                    // With CoE_MDPZero and an enum entry 2 present, on is value 2; otherwise on is
                    // value 1, so a stored 1 reads as on only in the default encoding.
                    if (enumInfoItem != null && TcLogic.ProtocalType == EcProtocolType.CoE_MDPZero)
                    {
                        bIsOn = (int)(res.Value) == 2 ;
                    }
                    else
                        bIsOn = (int)(res.Value) == 1;
                }
            }

            return new Tuple<ExternalBleederUsageMode, bool>(brUseMode, bIsOn);
        }

        /// <summary>
        /// Builds the external brake resistor description from device parameters. It returns null
        /// when the list is null or empty, the node is not a TcDMDrive, the root drive is not a
        /// chopper, or the startup list or mode parameter is missing. Every exception is swallowed
        /// and also yields null.
        /// </summary>
        public async Task<ExternalBrakeResistorType> TryGetExternalBrakeResistorFromDevice(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            try
            {
                if (_parameters != null && _parameters.Count > 0 && drvTree is TcDMDrive)
                {
                    // The chopper test and the later read use TcLogic.RootTcDMDrive, not drvTree;
                    // drvTree serves only the parameter lookup by name.
                    TcDMDrive dmDrive = TcLogic.RootTcDMDrive;
                    Startuplist startuplist = TcLogic.Startuplist;
                    if (dmDrive != null && dmDrive.IsChopper && startuplist != null)
                    {
                        // The data-sheet mapping is chosen by protocol type, so the same resistor
                        // data may map to different objects under different protocols.
                        BrakeResistorDataSheetMapping brMapping = GetBrakeResistorDataSheetMapping(TcLogic.ProtocalType);
                        // upload the parameter "ExternalBrakeResistorMode" if it is not yet.
                        // otherwise, we cannot know whether the external brake resistor is in use.
                        var param = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistorMode", 0);
                        if (param != null)
                        {
                            // Only for ActValue is the mode parameter first uploaded from the
                            // device; for other value kinds the offline value is used as it
                            // stands.
                            if (param != null && whichValue == WhichValue.ActValue)
                            {
                                await TcLogic.UploadParameter(param);
                            }

                            return await GetExteranlBrakeResistorFromDevice(dmDrive, _parameters, startuplist, brMapping, whichValue);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Switches external brake resistor use of a chopper on or off and returns a DMErrorCode as
        /// long. NoError means unchanged or written; Dataset_Parameters_NotAvailable covers a null
        /// parameter or a non-chopper TcDMDrive; DMNotReady covers other node types or a rejected
        /// value. brUseMode is not read.
        /// </summary>
        public long SetExternalBrakeResistorSettings(IDriveTree drvTree, ParaData extBRpara, bool bOn, ExternalBleederUsageMode brUseMode)
        {
            DMErrorCode lrc = DMErrorCode.DMNotReady;
            if (extBRpara == null)
            {
                return (long)DMErrorCode.Dataset_Parameters_NotAvailable;
            }

            if (drvTree is TcDMDrive)
            {
                if (((TcDMDrive)drvTree).IsChopper)
                {
                    // Blocks on the async status check of the configured SetValue; an exception
                    // arrives wrapped in an AggregateException.
                    var pair = Task.Run(async () => await CheckExternalBrakeResistorStatus(drvTree, extBRpara, WhichValue.SetValue)).Result;
                    ExternalBleederUsageMode extBleederUsageMode = pair.Item1;
                    bool bExtBrOn = pair.Item2;

                    if (bExtBrOn == bOn)
                    {
                        return (long)DMErrorCode.NoError;
                    }

                    // Default encoding: on is written as 1 and off as 0, the inverse of the
                    // internal resistor's default encoding.
                    int extBleederUsage = bOn == true ? 1 : 0;

                    var coeditem = (CoEDataItem)extBRpara;
                    var enumInfoItem = coeditem.EnumInfos?.FirstOrDefault(e => e.Enum == 2);
                    // Alternative encoding with CoE_MDPZero and enum entry 2: on is written as 2
                    // and off as 0.
                    if (enumInfoItem != null && TcLogic.ProtocalType == EcProtocolType.CoE_MDPZero)
                    {
                        if (bOn)
                            extBleederUsage = 2;
                        else
                        {
                            if (bExtBrOn)
                                extBleederUsage = 0;
                            else
                            {
                                return (long)DMErrorCode.NoError;
                            }
                        }
                    }
                    // If the value is refused, control leaves the chopper branch and DMNotReady is
                    // returned.
                    if (coeditem.SetDisplayValue(WhichValue.SetValue, extBleederUsage.ToString(), TcLogic.CurrentCulture, true, true))
                    {
                        // As with the internal resistor, a missing startup list still gives
                        // NoError once the value is accepted.
                        if (TcLogic.Startuplist != null)
                        {
                            bool canRefreshCRC = TcLogic.CanRefreshCRC();
                            var cmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeditem);
                            if (cmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || cmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                TcLogic.SaveStartuplist(false, false);
                                if (canRefreshCRC)
                                {
                                    TcLogic.RefreshCRC();
                                }
                            }
                        }

                        return (long)DMErrorCode.NoError;
                    }

                }
                else
                {
                    return (long)DMErrorCode.Dataset_Parameters_NotAvailable;
                }
            }

            return (long)lrc;
        }

        /// <summary>
        /// Resets the external brake resistor parameters of a chopper through the five-argument
        /// overload, which returns a count; a count above zero triggers the save and CRC refresh
        /// and yields NoError.
        /// </summary>
        public long ResetExternalBrakeResistor(IDriveTree drvTree)
        {
            DMErrorCode lrc = DMErrorCode.DMNotReady;
            try
            {

                if (drvTree is TcDMDrive)
                {
                    TcDMDrive dmDrive = drvTree as TcDMDrive;
                    if (dmDrive.IsChopper)
                    {
                        int nRefCount = 0;
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        Startuplist startuplist = TcLogic.Startuplist;
                        // Without a startup list nothing is done and DMNotReady is returned.
                        if (startuplist != null)
                        {
                            bool canRefreshCRC = TcLogic.CanRefreshCRC();
                            BrakeResistorDataSheetMapping brMapping = GetBrakeResistorDataSheetMapping(TcLogic.ProtocalType);
                            nRefCount += ResetExternalBrakeResistor(drvTree, dmDrive, _parameters, startuplist, brMapping);

                            if (nRefCount > 0)
                            {
                                TcLogic.SaveStartuplist(false, false);
                                if (canRefreshCRC)
                                {
                                    TcLogic.RefreshCRC();
                                }
                                lrc = DMErrorCode.NoError;
                            }
                            else
                            {
                                // A zero count gives the reset-failed code when a resistor model
                                // is attached to the drive, and the model-not-available code
                                // otherwise.
                                lrc = dmDrive.ExternalBrakeResistor != null ? DMErrorCode.Chopper_ResetExternalBrakeResistor_Failed :
                                            DMErrorCode.Chopper_ExternalBrakeResistor_Model_NotAvailable;
                            }
                        }
                    }
                    else
                    {
                        lrc = DMErrorCode.Device_IsNotChopperModule;
                    }
                }
            }
            catch (Exception)
            {
                // The catch rethrows unchanged, so exceptions reach the caller with their original
                // stack trace.
                throw;
            }
            return (long)lrc;
        }


        /// <summary>
        /// Writes the drive's attached ExternalBrakeResistor into the parameters and startup list,
        /// then saves and refreshes the CRC on success. Separate codes mark a non-chopper, a
        /// missing model and a failed write. DMNotReady covers other node types or a missing
        /// startup list.
        /// </summary>
        public long SetExternalBrakeResistor(IDriveTree drvTree)
        {
            DMErrorCode lrc = DMErrorCode.DMNotReady;
            try
            {

                if (drvTree is TcDMDrive)
                {
                    TcDMDrive dmDrive = drvTree as TcDMDrive;
                    if (dmDrive.IsChopper)
                    {
                        ExternalBrakeResistorType extbR = dmDrive.ExternalBrakeResistor;
                        if (extbR != null)
                        {
                            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                            if (TcLogic.Startuplist != null)
                            {
                                bool canRefreshCRC = TcLogic.CanRefreshCRC();
                                if (SetExternalBrakeResistorParameter(dmDrive, extbR, TcLogic.Startuplist, _parameters))
                                {
                                    TcLogic.SaveStartuplist(false, false);
                                    if (canRefreshCRC)
                                    {
                                        TcLogic.RefreshCRC();
                                    }
                                    lrc = DMErrorCode.NoError;
                                }
                                else
                                {
                                    lrc = DMErrorCode.Chopper_SetExternalBrakeResistor_Failed;
                                }
                            }
                        }
                        else
                        {
                            lrc = DMErrorCode.Chopper_ExternalBrakeResistor_Model_NotAvailable;
                        }
                    }
                    else
                    {
                        lrc = DMErrorCode.Device_IsNotChopperModule;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return (long)lrc;
        }

        /// <summary>
        /// Returns true when the resistor has a DatabaseType and both its database parameters and
        /// the protocol's mapping exist. It then copies the data-sheet values through the mapping
        /// and, if a BrakeResistanceModel is present, computes the model values. Exceptions are
        /// rethrown.
        /// </summary>
        private bool SetExternalBrakeResistorParameter(TcDMDrive dmDrive, ExternalBrakeResistorType extbR, Startuplist startuplist, List<ParaData> _parameters)
        {
            bool bRc = false;
            try
            {
                if (extbR != null && extbR.DatabaseType != null)
                {
                    List<BrakeResistanceParameterType> parameters = extbR.DatabaseParameters;
                    BrakeResistorDataSheetMapping brMapping = GetBrakeResistorDataSheetMapping(TcLogic.ProtocalType);
                    if (parameters != null && brMapping != null)
                    {
                        MappingParaWithBrakeResistorDatasheet(_parameters, startuplist, parameters, brMapping);
                        if (extbR.BrakeResistanceModel != null)
                        {
                            // A fresh DMCalc replaces any earlier one on the resistor before the
                            // new CoE values are filled in.
                            extbR.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                            SetCalExternalBrakeResistorPara(dmDrive, extbR.Calc.CoE, extbR.BrakeResistanceModel, startuplist, _parameters);
                        }

                        bRc = true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return bRc;      
        }

        /// <summary>
        /// Derives dFac1pdc, T1, T2 and K from the resistance model, then writes each value by name
        /// for this drive and protocol into the startup list and calcCoE; names without an
        /// index/sub-index pair are skipped.
        /// </summary>
        private void SetCalExternalBrakeResistorPara(TcDMDrive dmDrive, DMCalcCoE calcCoE, BrakeResistanceModel brakeResistanceModel, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (brakeResistanceModel != null)
            {
                // Start values are T1 = 1, T2 = 70, K = 0 and dFac1pdc = 18; each branch below
                // overrides only some of them.
                double T1 = 1;
                double T2 = 70;
                double K = 0;
                double dFac1pdc = 18;

                //K = (1/dFac1pdc - (1 - exp(-x / T2))) / (exp(-x / T2) - exp(-x / T1))
                if (brakeResistanceModel.OverloadFactors == null)
                {
                    // With no overload factors, K comes from the start values: K = (1/18 − (1 −
                    // e^(−1/70))) / (e^(−1/70) − e^(−1)) ≈ (0.055556 − 0.014184) / (0.985816 −
                    // 0.367879) ≈ 0.0670.
                    K = (1 / dFac1pdc - (1 - System.Math.Exp(-T1 / T2))) / (System.Math.Exp(-T1 / T2) - System.Math.Exp(-T1 / T1));
                }
                else if (brakeResistanceModel.OverloadFactors.x.Count() <= 2)
                {
                    // With at most two points, the y of the point whose x is 0.01 becomes
                    // dFac1pdc; if none matches, 18 stays and K equals the no-factor case.
                    for (int i = 0; i < brakeResistanceModel.OverloadFactors.x.Count(); i++)
                    {
                        // double.Epsilon is the smallest positive double, so this test in effect
                        // demands that x equal 0.01 exactly.
                        if (System.Math.Abs(brakeResistanceModel.OverloadFactors.x[i] - 0.01) < double.Epsilon)
                        {
                            dFac1pdc = brakeResistanceModel.OverloadFactors.y[i];
                            break;
                        }
                    }

                    double tau2_1 = 1;

                    // Same formula with x = tau2_1 = 1, now using the found dFac1pdc; e.g.
                    // dFac1pdc = 10 gives K ≈ (0.1 − 0.014184) / 0.617937 ≈ 0.1389.
                    K = (1 / dFac1pdc - (1 - System.Math.Exp(-tau2_1 / T2))) / (System.Math.Exp(-tau2_1 / T2) - System.Math.Exp(-tau2_1 / T1));
                }
                else if (brakeResistanceModel.FosterModel != null)
                {
                    // With more than two points and a Foster model, T1, T2 and K come from the
                    // model and dFac1pdc keeps 18; with more than two points and no model, K stays
                    // 0.
                    T1 = brakeResistanceModel.FosterModel.T1;
                    T2 = brakeResistanceModel.FosterModel.T2;
                    K = brakeResistanceModel.FosterModel.K;

                    double quadError = brakeResistanceModel.FosterModel.QuadraticError;
                    // K is reported as a percentage, the same scaling used when it is written
                    // below.
                    WriteReport(string.Format(TcLogic.CurrentCulture, "External brake resistor foster model result: T1={0}s; T2={1}s; K={2}%; QuadrticError={3}", T1.ToString(TcLogic.CurrentCulture), T2.ToString(TcLogic.CurrentCulture), (K*100).ToString(TcLogic.CurrentCulture),
                        quadError.ToString(TcLogic.CurrentCulture)), ReportType.Information, dmDrive.Name);
                }

                // A null result means no object is mapped under that name for this drive and
                // protocol, and that value is not written.
                var idxsubidx = GetIndexSubIndex(dmDrive, TcLogic.ProtocalType, "ExternalBrakeResistor_OverloadFactorAt1PercentDutyCycle");
                if (idxsubidx != null)
                {
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, idxsubidx.Item1, idxsubidx.Item2, dFac1pdc.ToString(TcLogic.CurrentCulture));
                }

                idxsubidx = GetIndexSubIndex(dmDrive, TcLogic.ProtocalType, "ExternalBrakeResistor_TimeConstant1");
                if (idxsubidx != null)
                {
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, idxsubidx.Item1, idxsubidx.Item2, T1.ToString(TcLogic.CurrentCulture));
                }

                idxsubidx = GetIndexSubIndex(dmDrive, TcLogic.ProtocalType, "ExternalBrakeResistor_TimeConstant2");
                if (idxsubidx != null)
                {
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, idxsubidx.Item1, idxsubidx.Item2, T2.ToString(TcLogic.CurrentCulture));
                }

                // K is written multiplied by 100, e.g. 0.0670 becomes about 6.70.
                string stemp = (K * 100).ToString(TcLogic.CurrentCulture);
                idxsubidx = GetIndexSubIndex(dmDrive, TcLogic.ProtocalType, "ExternalBrakeResistor_PatialFractionFactor");
                if (idxsubidx != null)
                {
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, idxsubidx.Item1, idxsubidx.Item2, stemp);
                }

            }
        }

        /// <summary>
        /// Fills the allowed min/max of the external resistor's resistance and maximum power from
        /// the parameters' MinValue and MaxValue. Either range stays null when the node is not a
        /// chopper, the parameter is missing, or neither limit can be read.
        /// </summary>
        public void GetAllowedExternalBrakeResistorRange(IDriveTree drvTree, out Tuple<double, double> allowedResistanceRange,  out Tuple<double, double> allowedPowerRange)
        {
            allowedResistanceRange = null;
            allowedPowerRange = null;

            try
            {
                if (drvTree is TcDMDrive && (drvTree as TcDMDrive).IsChopper)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    // Pass 0 handles the resistance parameter and pass 1 the max-power parameter.
                    for (int nBrkType = 0; nBrkType < 2; nBrkType++)
                    {
                        CoEDataItem extBRRValuePara = null;
                        if (nBrkType == 0)
                        {
                            extBRRValuePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistor_Resistance");
                        }

                        if (nBrkType == 1)
                        {
                            extBRRValuePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistor_MaxPower");
                        }

                        if (extBRRValuePara != null)
                        {
                            double? dMinVal = extBRRValuePara.TryGetDoubleValueInUnit(WhichValue.MinValue, TcLogic.CurrentCulture);
                            double? dMaxVal = extBRRValuePara.TryGetDoubleValueInUnit(WhichValue.MaxValue, TcLogic.CurrentCulture);
                            // A missing bound becomes 0.0, e.g. min 10 with no max gives (10, 0),
                            // so callers cannot tell a missing bound from a real 0.
                            if (dMinVal.HasValue || dMaxVal.HasValue)
                            {
                                if (nBrkType == 0)
                                {
                                    allowedResistanceRange = new Tuple<double, double>(dMinVal.HasValue ? dMinVal.Value : 0.0, dMaxVal.HasValue ? dMaxVal.Value : 0.0);
                                }

                                if (nBrkType == 1)
                                {
                                    allowedPowerRange = new Tuple<double, double>(dMinVal.HasValue ? dMinVal.Value : 0.0, dMaxVal.HasValue ? dMaxVal.Value : 0.0);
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
        /// Get the max dc link voltage from parameter "MaxDcLinkVoltage".
        /// For an inverter channel the value is only returned if the configured motor type differs from its default value.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public double? GetMaxDcLinkVoltage(IDriveTree drvTree)
        {
            // Returns null when the parameter is missing, or for an inverter channel whose
            // configured motor type still equals its default.
            double? dMaxDcLinkVoltage = null;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

            CoEDataItem extBRRValuePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MaxDcLinkVoltage");
            if (extBRRValuePara != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    var paraMotorType = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredMotorType");
                    if (paraMotorType != null)
                    {
                        // Both values are rendered with LCID 1033, so the comparison does not
                        // depend on the user's culture; any difference in display text counts as a
                        // configured motor.
                        if (paraMotorType.GetDisplayValue(WhichValue.SetValue, 1033) != paraMotorType.GetDisplayValue(WhichValue.DefaultValue, 1033))
                        {
                            dMaxDcLinkVoltage = extBRRValuePara.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                        }
                    }
                }
                else
                {
                    dMaxDcLinkVoltage = extBRRValuePara.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                }
            }

            return dMaxDcLinkVoltage;
        }

        /// <summary>
        /// Returns the MinValue or MaxValue limit of MaxDcLinkVoltage, or null if the parameter is
        /// missing; any other WhichValue throws InvalidOperationException before the lookup.
        /// </summary>
        public async Task<double?> GetMaxDcLinkVoltageLimit(IDriveTree drvTree, WhichValue whichValue)
        {
            double? retval = null;
            if (whichValue == WhichValue.MinValue || whichValue == WhichValue.MaxValue)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                CoEDataItem extBRRValuePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MaxDcLinkVoltage");
                if (extBRRValuePara != null)
                {
                    retval = await TryGetDoubleFromPara(TcLogic.Startuplist, extBRRValuePara, whichValue ,TcLogic.CurrentCulture, false);
                }
            }
            else
            {
                throw new InvalidOperationException($"{whichValue} is not argument for the function GetMaxDcLinkVoltageLimit(WhichValue whichValue).");
            }

            return retval;
        }

        /// <summary>
        /// Set the max dc link voltage to parameter "MaxDcLinkVoltage".
        /// The value is additionally set to the startuplist.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="dMaxDcLinkVoltage"></param>
        /// <returns></returns>
        public bool SetMaxDcLinkVoltage(IDriveTree drvTree, double dMaxDcLinkVoltage)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

            CoEDataItem extBRRValuePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MaxDcLinkVoltage");
            // A missing or read-only parameter returns false without any write.
            if (extBRRValuePara != null && !extBRRValuePara.IsReadOnly)
            {
                string stemp = dMaxDcLinkVoltage.ToString(TcLogic.CurrentCulture);
                if (extBRRValuePara.SetDisplayValue(WhichValue.SetValue, stemp, TcLogic.CurrentCulture, true, false))
                {
                    if (TcLogic.Startuplist != null)
                    {
                        bool canRefreshCRC = TcLogic.CanRefreshCRC();
                        var cmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(extBRRValuePara);
                        if (cmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || cmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist(false, false);
                            if (canRefreshCRC)
                            {
                                TcLogic.RefreshCRC();
                            }
                            // True only when the startup list actually changed. An accepted value
                            // whose init command was neither created nor updated, or a missing
                            // startup list, returns false even though the parameter now holds the
                            // new value.
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uploads the online DC-link voltage from the device before reading its ActValue; null
        /// when the parameter does not exist for this node.
        /// </summary>
        public async Task<double?> GetAxisModuleOnlineDcLinkVoltage(IDriveTree drvTree)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            CoEDataItem extBRRValuePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "AxisModule_DcLinkVoltage_Online");
            if (extBRRValuePara != null)
            {
                await TcLogic.UploadParameter(extBRRValuePara);

                return extBRRValuePara.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
            }

            return null;
        }

        /// <summary>
        /// CRC support is judged solely by whether the startup CRC object exists in the offline
        /// parameter list.
        /// </summary>
        internal bool IsCRCSupported()
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

            CoEDataItem paraCRC = LookupCoEDataItem(_parameters, StartupCRCObjectIndex, StartupCRCObjectSubIndex);

            return paraCRC != null;
        }

        #region Digital IO

        /// <summary>
        /// Collects a channel's digital IO functions from ActValue in this order: hardware enable,
        /// probe units, then positive and negative limit switches. Nodes other than inverter
        /// channels get an empty list, never null.
        /// </summary>
        public async Task<List<IDigtalIOFunction>> GetOnlineDigitalIOFunctionsFromPara(IDriveTree drvTree)
        {
            List<IDigtalIOFunction> onlineDigitalIOFunctions = new List<IDigtalIOFunction>();
            if (drvTree != null  && drvTree is DMInverterChannelType)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                int nChn = ((DMInverterChannelType)drvTree).ChnId;
                WhichValue wv = WhichValue.ActValue;
                var hwf = await GetHardwareEnableFunctionFromPara(drvTree, _parameters, wv);
                if (hwf != null)
                {
                    onlineDigitalIOFunctions.Add(hwf);
                }

                List<ProbeUnitType> probeUnits = await GetProbeUnitFunctionFromPara(drvTree, _parameters, nChn, wv);
                // The null-conditional makes a null probe list compare as false, so it is skipped
                // like an empty one.
                if (probeUnits?.Count > 0)
                {
                    onlineDigitalIOFunctions.AddRange(probeUnits);
                }

                // Positive and Negative limit switches
                for (int i = 0; i < 2; i++)
                {
                    PositionLimitSwitchTypeDirection direction = PositionLimitSwitchTypeDirection.Positive;
                    if (i == 1)
                    {
                        direction = PositionLimitSwitchTypeDirection.Negative;
                    }

                    // The loop index goes along with the direction: 0 for positive and 1 for
                    // negative.
                    var lmt = await GetLimitSwitchFromPara(drvTree, _parameters, direction, i, wv);
                    if (lmt != null)
                    {
                        onlineDigitalIOFunctions.Add(lmt);
                    }
                }
            }

            return onlineDigitalIOFunctions;
        }

        #endregion


    }
}
