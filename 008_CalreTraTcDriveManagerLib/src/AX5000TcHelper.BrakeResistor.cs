/*
 * Reads and writes the brake-resistor and DC-link settings of AX5000 drive modules through their
 * SoE parameters. The value codes are chosen by matching the drive's order code against regular
 * expressions. Each setter writes the chosen code as the parameter's set value, then makes sure
 * the whole top-level parameter has an init command in TcLogic.Startuplist, and saves the list
 * when that command was created or updated. The on/off setters consult the matching check first,
 * so switching one feature off does not clear a shared parameter still used by the other.
 * SetExternalBrakeResistor copies a resistor's datasheet values into the offline parameters, then
 * derives overload energy sub-items from its model. Every parameter access uses channel 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.IO.Compression;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using Privalix.TcDriveCommon;

using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// AX5000 helper class.
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        #region Private Functions

        // Returns the online mains type and the online mains voltage.
        private async Task<Tuple<MainSupplyType, double?>> GetInfeedOnlineMainsTypeAndVoltage(
            IDriveTree drvTree, List<ParaData> _parameters)
        {
            // Both results start empty: the type at default(MainSupplyType) and the voltage at
            // null. Each part is filled only when its parameter is found in _parameters and yields
            // a number.
            int nChn = 0;
            MainSupplyType onlineMainsType = default(MainSupplyType);
            double? onlineMainsVoltage = null;

            // Read online supply type
            SoEDataItem soeDataItem_onlineSupplyType =
                (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "PowerSupplyType_Online");
            if (soeDataItem_onlineSupplyType != null)
            {
                // The item is uploaded before its ActValue is read, so the switch below works on
                // the value just fetched through TcLogic.
                await TcLogic.UploadParameter(soeDataItem_onlineSupplyType, nChn, false);
                double? dVal = soeDataItem_onlineSupplyType.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                if (dVal != null)
                {
                    // The reading is truncated to an int before matching. For example, 1.0 maps to
                    // PHASE_1_AC. Any code other than 0, 1 or 2 leaves the type at its default,
                    // which the voltage step below can still override.
                    switch ((int)dVal)
                    {
                        case 0: onlineMainsType = MainSupplyType.PHASE_3_AC; break;
                        case 1: onlineMainsType = MainSupplyType.PHASE_1_AC; break;
                        case 2: onlineMainsType = MainSupplyType.PHASE_1_DC; break;
                        default: break;
                    }
                }
            }

            // Read online mains voltage
            SoEDataItem soeDataItem_onlineMainsVoltage =
                (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MainVoltage_Online");
            // This runs even when the type parameter was missing, so the voltage can be returned
            // while the type stays at its default.
            if (soeDataItem_onlineMainsVoltage != null)
            {
                await TcLogic.UploadParameter(soeDataItem_onlineMainsVoltage, nChn, false);
                onlineMainsVoltage = soeDataItem_onlineMainsVoltage.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);

                if (onlineMainsVoltage != null)
                {
                    // For every type except PHASE_1_DC, including the default when the type was
                    // unknown, the reading is divided by 1.414. For example, a reading of 565.7
                    // becomes about 400.
                    if (onlineMainsType != MainSupplyType.PHASE_1_DC)
                        onlineMainsVoltage /= 1.414;
                    // The type is inferred from the voltage only when the type parameter gave no
                    // usable code. A value of 400 or more after the division maps to PHASE_3_AC.
                    if (onlineMainsVoltage >= 400 && onlineMainsType == default(MainSupplyType))
                        onlineMainsType = MainSupplyType.PHASE_3_AC;
                }
            }

            // Either item can come back empty. The type stays default and the voltage stays null
            // when its parameter is absent or gives no number.
            return new Tuple<MainSupplyType, double?>(onlineMainsType, onlineMainsVoltage);
        }

        #endregion Private Functions

        #region Public Functions

        /// <summary>
        /// Checks if the internal braking resistor is enabled.
        /// </summary>
        /// <param name="drvTree"></param>
        public async Task<bool> CheckIfInternalBrakeResistorOn(IDriveTree drvTree, ParaData intBRpara, WhichValue whichvalue)
        {
            // A missing parameter counts as "off" rather than as an error.
            if (intBRpara == null)
                return false;

            // Only TcDMDrive trees carry the module flags and order code used here. Any other
            // IDriveTree yields false.
            if (drvTree is CalreTra.TcDriveManagerLib.TcDMDrive)
            {
                int nChn = 0;
                TcDMDrive dmDrive = (TcDMDrive)drvTree;
                // The internal resistor is only considered on drives that report IsBrakingModule.
                if (dmDrive.IsBrakingModule)
                {
                    SoEDataItem soeDataItem = (SoEDataItem)intBRpara;
                    // The value is read through TryGetDoubleFromPara, with the start-up list and
                    // the caller's whichvalue. So the caller decides whether the set value or the
                    // actual value is checked.
                    double? dVal = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soeDataItem, whichvalue, true);
                    // The value is truncated before the comparison. For example, 1.0 gives true,
                    // and 0 or 2 give false.
                    if (dVal != null)
                        return (int)dVal == 1;
                }
            }
            // Reached for non-TcDMDrive trees, for non-braking modules, and when no number could
            // be read.
            return false;
        }

        /// <summary>
        /// Enables or disables the internal braking resistor of drive.
        /// </summary>
        /// <param name="drvTree"></param>
        public bool SetInternalBrakeResistorOnOff(IDriveTree drvTree, ParaData intBRpara, bool bOn)
        {
            // Without the parameter nothing is written and the call reports failure.
            if (intBRpara == null)
                return false;
            if (drvTree is CalreTra.TcDriveManagerLib.TcDMDrive)
            {
                TcDMDrive dmDrive = (TcDMDrive)drvTree;
                // Writes happen only on modules with IsBrakingModule set. Other drives return
                // false without touching any parameter.
                if (dmDrive.IsBrakingModule)
                {
                    int nChn = 0;
                    SoEDataItem soeDataItem = (SoEDataItem)intBRpara;

                    // Both codes start as null. A code left null is not written. So an order code
                    // matching neither branch writes nothing and the method returns false.
                    int? nValueToWrite_BR = null, nValueToWrite_Opt = null;
                    // The first pattern covers codes such as AX5103 or AX5206: the digit after AX5
                    // is 1 or 2 and the next digit is 0 to 2. AX5021 is listed separately. For
                    // both, the resistor parameter simply gets 1 or 0.
                    if ((Regex.IsMatch(dmDrive.OrderCode, @"^AX5[1-2][0-2]\d")) || (Regex.IsMatch(dmDrive.OrderCode, @"^AX5021")))
                    {
                        nValueToWrite_BR = bOn ? 1 : 0;
                    }
                    else if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5140"))
                    {
                        // On an AX5140, switching on also writes 0 to ExternalBrakeResistorMode.
                        // Switching off only writes 0 to the internal parameter and leaves the
                        // external mode unchanged.
                        if (bOn)
                        {
                            nValueToWrite_BR = 1;
                            nValueToWrite_Opt = 0;
                        }
                        else
                        {
                            nValueToWrite_BR = 0;
                        }
                    }

                    // Counts the writes that succeeded. The result below is true if at least one
                    // of the two writes went through.
                    int nRet = 0;
                    if (nValueToWrite_BR != null && soeDataItem != null)
                    {
                        // The code is passed as its decimal string and stored as the set value.
                        // The start-up list step runs only when this call reports success.
                        if (soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, nValueToWrite_BR.Value.ToString(), TcLogic.CurrentCulture, true))
                        {
                            if (TcLogic.Startuplist != null)
                            {
                                // The init command is ensured for the parameter's top-level
                                // SoEData, so the whole parameter containing this item goes into
                                // the start-up list. The list is saved only when a command was
                                // created or updated, not when it was already current.
                                Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> InitCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, soeDataItem.GetTopPara() as SoEData, false);
                                if (InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    TcLogic.SaveStartuplist(false, false);
                            }
                            // A successful write counts even if Startuplist is null and nothing
                            // was stored there.
                            nRet++;
                        }
                    }

                    if (nValueToWrite_Opt != null)
                    {
                        // The option parameter is looked up in TcLogic's offline parameter list,
                        // not in a list supplied by the caller.
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        SoEDataItem soeDataItem_opt = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistorMode");
                        if (soeDataItem_opt != null)
                        {
                            if (soeDataItem_opt.SetDisplayValue(nChn, WhichValue.SetValue, nValueToWrite_Opt.Value.ToString(), TcLogic.CurrentCulture, true))
                            {
                                if (TcLogic.Startuplist != null)
                                {
                                    Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> InitCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, soeDataItem_opt.GetTopPara() as SoEData, false);
                                    if (InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        TcLogic.SaveStartuplist(false, false);
                                }
                                nRet++;
                            }
                        }
                    }

                    // On an AX5140, true is returned even if only one of the two writes succeeded.
                    return (nRet > 0);
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if the external DC-link terminal connection is enabled.
        /// </summary>
        /// <param name="drvTree"></param>
        public bool CheckIfExternalDCLinkConnected(IDriveTree drvTree, ParaData extBRpara, WhichValue whichvalue)
        {
            // A missing parameter is reported as "not connected".
            if (extBRpara == null)
                return false;

            if (drvTree is CalreTra.TcDriveManagerLib.TcDMDrive)
            {
                int nChn = 0;
                TcDMDrive dmDrive = (TcDMDrive)drvTree;
                // Only modules reporting IsPowerSupply are checked. When
                // SetExternalBrakeResistorSettings calls this for a chopper, it returns true only
                // if that drive also reports IsPowerSupply.
                if (dmDrive.IsPowerSupply)
                {
                    // The value is read directly from the item for the requested whichvalue,
                    // without an upload or start-up list lookup.
                    double? dVal = ((SoEDataItem)extBRpara).TryGetDoubleValueInUnit(nChn, whichvalue, TcLogic.CurrentCulture);
                    if (dVal != null)
                    {
                        int nVal = (int)dVal;
                        // Only the AX5[1-2][0-2]x family is checked. There, code 3 in this
                        // parameter means the external DC-link connection. Any other code, or
                        // another order code, gives false.
                        if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5[1-2][0-2]\d"))
                            return nVal == 3;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Enables or disables the external DC-link terminal connection of drive.
        /// </summary>
        /// <param name="drvTree"></param>
        public bool SetExternalDCLinkConnectionOnOff(IDriveTree drvTree, ParaData extBRpara, bool bOn)
        {
            // Without the parameter nothing is written and false is returned.
            if (extBRpara == null)
                return false;

            if (drvTree is CalreTra.TcDriveManagerLib.TcDMDrive)
            {
                TcDMDrive dmDrive = (TcDMDrive)drvTree;
                if (dmDrive.IsPowerSupply)
                {
                    // Only the AX5[1-2][0-2]x power supplies get a value here. Other order codes
                    // fall through to false.
                    if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5[1-2][0-2]\d"))
                    {
                        int nChn = 0;
                        SoEDataItem soeDataItem = (SoEDataItem)extBRpara;

                        // Blocks on the asynchronous status check by running it through Task.Run
                        // and taking Result. The check reads the set value of the same parameter,
                        // since on this family one parameter carries both the chopper code 1 and
                        // the DC-link code 3.
                        Tuple<ExternalBleederUsageMode, bool> ret = Task.Run(async () => await CheckExternalBrakeResistorStatus(drvTree, extBRpara, WhichValue.SetValue)).Result;
                        ExternalBleederUsageMode brUseModeOfChopperPart = ret.Item1;
                        bool bIsOnOfChopperPart = ret.Item2;
                        int? nValueToWrite_BR = null;
                        // Switching on writes 3. Switching off writes 0 only when the chopper part
                        // is not on; otherwise nothing is written and false is returned, so the
                        // chopper setting of 1 survives.
                        if (bOn)
                            nValueToWrite_BR = 3;
                        else
                        {
                            if (bIsOnOfChopperPart == false)
                                nValueToWrite_BR = 0;
                        }

                        if (nValueToWrite_BR != null)
                        {
                            // The new code becomes the parameter's set value. The start-up list
                            // update below depends on this call succeeding.
                            if (soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, nValueToWrite_BR.Value.ToString(), TcLogic.CurrentCulture, true))
                            {
                                if (TcLogic.Startuplist != null)
                                {
                                    Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> InitCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, soeDataItem.GetTopPara() as SoEData, false);
                                    if (InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        TcLogic.SaveStartuplist(false, false);
                                }
                                // True means the set value was accepted. It is returned whether or
                                // not the start-up list was present or changed.
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the external braking resistor is active and returns which use mode.
        /// </summary>
        /// <param name="drvTree"></param>
        public async Task<Tuple<ExternalBleederUsageMode, bool>> CheckExternalBrakeResistorStatus(IDriveTree drvTree, ParaData extBRpara, WhichValue whichvalue)
        {
            // Unknown and false are returned on every path that fails a guard, reads no number, or
            // meets an unmatched code.
            ExternalBleederUsageMode brUseMode = ExternalBleederUsageMode.Unknown;
            bool bIsOn = false;

            if (extBRpara != null)
            {
                if (drvTree is CalreTra.TcDriveManagerLib.TcDMDrive)
                {
                    TcDMDrive dmDrive = (TcDMDrive)drvTree;
                    // The status is read only on modules reporting IsChopper. Other modules report
                    // Unknown and off.
                    if (dmDrive.IsChopper)
                    {
                        int nChn = 0;
                        SoEDataItem soeDataItem = (SoEDataItem)extBRpara;
                        // Reads the parameter through TryGetDoubleFromPara with the start-up list,
                        // for the caller's whichvalue. The number is then truncated for the code
                        // checks.
                        double? dVal = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soeDataItem, whichvalue, true);
                        if (dVal != null)
                        {
                            int nVal = (int)dVal;
                            // For the AX5[1-2][0-2]x family only on/off is known: code 1 means on,
                            // and the mode stays Unknown.
                            if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5[1-2][0-2]\d"))
                                bIsOn = (nVal == 1);
                            else if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5021"))
                            {
                                // On an AX5021, code 1 means System and 2 means Standalone. For
                                // example, a value of 2 returns (Standalone, true).
                                if (nVal == 1 || nVal == 2)
                                {
                                    brUseMode = nVal == 1 ? ExternalBleederUsageMode.System : ExternalBleederUsageMode.Standalone;
                                    bIsOn = true;
                                }
                            }
                            else if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5140"))
                            {
                                // On an AX5140 the codes are reversed in meaning compared with the
                                // AX5021: 10 means Standalone and 11 means System.
                                if (nVal == 10 || nVal == 11)
                                {
                                    brUseMode = (nVal == 10) ? ExternalBleederUsageMode.Standalone : ExternalBleederUsageMode.System;
                                    bIsOn = true;
                                }
                            }
                            else if (Regex.IsMatch(dmDrive.OrderCode, @"^AX51[6-9]\d"))
                            {
                                // The AX5160 to AX5199 range uses the same 10/11 codes as the
                                // AX5140.
                                if (nVal == 10 || nVal == 11)
                                {
                                    brUseMode = (nVal == 10) ? ExternalBleederUsageMode.Standalone : ExternalBleederUsageMode.System;
                                    bIsOn = true;
                                }
                            }
                        }
                    }
                }
            }

            return new Tuple<ExternalBleederUsageMode, bool>(brUseMode, bIsOn);
        }

        /// <summary>
        /// Sets the AX5000 chopper brake resistor usage mode.
        /// We need to reset the relevant parameter inside the chopper and power-supply.
        /// Chopper parameters are SoE, and power-supply are relevant.
        /// </summary>
        /// <param name="drvTree"></param>
        public long SetExternalBrakeResistorSettings(IDriveTree drvTree, ParaData extBRpara, bool bOn, ExternalBleederUsageMode brUseMode)
        {
            // DMNotReady is what comes back when the drive is not a TcDMDrive or when no value
            // could be chosen to write.
            DMErrorCode nRet = DMErrorCode.DMNotReady;
            // A missing parameter is reported with its own error code, before any drive checks.
            if (extBRpara == null)
                return (long)DMErrorCode.Dataset_Parameters_NotAvailable;
            if (drvTree is CalreTra.TcDriveManagerLib.TcDMDrive)
            {
                TcDMDrive dmDrive = (TcDMDrive)drvTree;
                // The external resistor is configured only on chopper modules. Others get
                // Device_IsNotChopperModule.
                if (dmDrive.IsChopper)
                {
                    int nChn = 0;

                    SoEDataItem soeDataItem = (SoEDataItem)extBRpara;
                    // A null code means that parameter is not written. Which codes are set depends
                    // on the order code branch below.
                    int? nValueToWrite_BR = null, nValueToWrite_Opt = null;
                    if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5[1-2][0-2]\d"))
                    {
                        if (bOn)
                            nValueToWrite_BR = 1;
                        else
                        {
                            // Switching off writes 0 only if CheckIfExternalDCLinkConnected does
                            // not report code 3 for the set value. This keeps a DC-link connection
                            // configured in the same parameter.
                            if (CheckIfExternalDCLinkConnected(drvTree, extBRpara, WhichValue.SetValue) == false)
                                nValueToWrite_BR = 0;
                        }
                    }
                    else if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5021"))
                    {
                        // On an AX5021, switching on with mode Unknown chooses no code. Switching
                        // off always writes 0.
                        if (bOn)
                        {
                            if (brUseMode == ExternalBleederUsageMode.System)
                                nValueToWrite_BR = 1;
                            else if (brUseMode == ExternalBleederUsageMode.Standalone)
                                nValueToWrite_BR = 2;
                        }
                        else
                            nValueToWrite_BR = 0;
                    }
                    else if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5140"))
                    {
                        // On an AX5140, switching on also writes 0 to InternalBrakeResistorMode.
                        // That write happens even if an Unknown mode left the resistor code null.
                        if (bOn)
                        {
                            if (brUseMode == ExternalBleederUsageMode.System)
                                nValueToWrite_BR = 11;
                            else if (brUseMode == ExternalBleederUsageMode.Standalone)
                                nValueToWrite_BR = 10;
                            nValueToWrite_Opt = 0;
                        }
                        else
                            nValueToWrite_BR = 0;
                    }
                    else if (Regex.IsMatch(dmDrive.OrderCode, @"^AX51[6-9]\d"))
                    {
                        // The AX5160 to AX5199 range uses the same codes as the AX5140, but
                        // without touching the internal resistor mode.
                        if (bOn)
                        {
                            if (brUseMode == ExternalBleederUsageMode.System)
                                nValueToWrite_BR = 11;
                            else if (brUseMode == ExternalBleederUsageMode.Standalone)
                                nValueToWrite_BR = 10;
                        }
                        else
                            nValueToWrite_BR = 0;
                    }

                    // Counts successful writes across the resistor parameter and the optional
                    // internal-mode parameter.
                    int nRetTemp = 0;
                    if (nValueToWrite_BR != null && soeDataItem != null)
                    {
                        if (soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, nValueToWrite_BR.Value.ToString(), TcLogic.CurrentCulture, true))
                        {
                            if (TcLogic.Startuplist != null)
                            {
                                Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> InitCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, soeDataItem.GetTopPara() as SoEData, false);
                                if (InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    TcLogic.SaveStartuplist(false, false);
                            }
                            nRetTemp++;
                        }
                    }

                    if (nValueToWrite_Opt != null)
                    {
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        // The option parameter comes from TcLogic's offline parameter list. If it
                        // is not found, the option write is skipped silently.
                        SoEDataItem soeDataItem_opt = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "InternalBrakeResistorMode");
                        if (soeDataItem_opt != null)
                        {
                            if (soeDataItem_opt.SetDisplayValue(nChn, WhichValue.SetValue, nValueToWrite_Opt.Value.ToString(), TcLogic.CurrentCulture, true))
                            {
                                if (TcLogic.Startuplist != null)
                                {
                                    Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> InitCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, soeDataItem_opt.GetTopPara() as SoEData, false);
                                    if (InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || InitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        TcLogic.SaveStartuplist(false, false);
                                }
                                nRetTemp++;
                            }
                        }
                    }

                    // Any successful write gives NoError. If a code was chosen but no write
                    // succeeded, the result is Chopper_SetExternalBrakeResistor_Failed. If nothing
                    // was chosen, it stays DMNotReady. For example, an AX5021 switched on with
                    // mode Unknown returns DMNotReady.
                    if (nRetTemp > 0)
                        nRet = DMErrorCode.NoError;
                    else
                        nRet = (nValueToWrite_BR != null && soeDataItem != null) || nValueToWrite_Opt != null ? DMErrorCode.Chopper_SetExternalBrakeResistor_Failed : DMErrorCode.DMNotReady;
                }
                else
                {
                    nRet = DMErrorCode.Device_IsNotChopperModule;
                }
            }
            return (long)nRet;
        }

        /// <summary>
        /// Enables the external braking resistor of drive.
        /// </summary>
        /// <param name="drvTree"></param>
        public long SetExternalBrakeResistor(IDriveTree drvTree)
        {
            // Stays DMNotReady when the drive is not a TcDMDrive or when Startuplist is null.
            DMErrorCode nRet = DMErrorCode.DMNotReady;
            // Any exception from the steps below is rethrown unchanged, so it reaches the caller.
            try
            {
                if (drvTree is CalreTra.TcDriveManagerLib.TcDMDrive)
                {
                    TcDMDrive dmDrive = (drvTree as CalreTra.TcDriveManagerLib.TcDMDrive);
                    if (dmDrive.IsChopper)
                    {

                        // The resistor selected on the drive must have a DatabaseType. Otherwise
                        // the model is reported as not available.
                        ExternalBrakeResistorType ebrtOn = dmDrive.ExternalBrakeResistor;
                        if (ebrtOn != null && ebrtOn.DatabaseType != null)
                        {
                            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                            if (TcLogic.Startuplist != null)
                            {
                                // The datasheet values and the mapping must both be present.
                                // Otherwise the call reports
                                // Chopper_SetExternalBrakeResistor_Failed without writing
                                // anything.
                                List<BrakeResistanceParameterType> databaseParameters = ebrtOn.DatabaseParameters;
                                BrakeResistorDataSheetMapping dsMapping = GetBrakeResistorDataSheetMapping();
                                if (databaseParameters != null && dsMapping != null)
                                {
                                    // The datasheet is mapped first, on channel 0. The model-based
                                    // overload values below are then written over the same offline
                                    // parameter list.
                                    MappingParaWithBrakeResistorDatasheet(0, _parameters, databaseParameters, dsMapping);
                                    // A new DMCalc and DMCalcSoE are created each time, so the
                                    // calculated init commands from an earlier call are replaced
                                    // rather than merged.
                                    if (ebrtOn.BrakeResistanceModel != null)
                                    {
                                        ebrtOn.Calc = new DMCalc();
                                        ebrtOn.Calc.SoE = new DMCalcSoE();
                                        SetCalExternalBrakeResistorPara(dmDrive, ebrtOn.Calc.SoE,
                                            ebrtOn.BrakeResistanceModel, TcLogic.Startuplist, _parameters);
                                    }
                                    // Saved once here. The mapping and calculation helpers only
                                    // ensure init commands and do not save the list themselves.
                                    TcLogic.SaveStartuplist(false, false);
                                    nRet = DMErrorCode.NoError;
                                }
                                else
                                    nRet = DMErrorCode.Chopper_SetExternalBrakeResistor_Failed;
                            }
                        }
                        else
                            nRet = DMErrorCode.Chopper_ExternalBrakeResistor_Model_NotAvailable;
                    }
                    else
                    {
                        nRet = DMErrorCode.Device_IsNotChopperModule;
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }

            return (long)nRet;
        }

        #endregion Public Functions


        #region Private Functions
        /// <summary>
        /// Copies datasheet values into the offline SoE parameters as set values, one mapping item
        /// at a time. Each mapping item names a parameter by index and sub-item path, plus a
        /// datasheet entry by name. Scalar entries are used directly. Table entries are picked by
        /// TableId and ElementId. Numeric values go through the item's GetParaValue conversion. The
        /// touched parameters get their init commands ensured at the end.
        /// </summary>
        private void MappingParaWithBrakeResistorDatasheet(int nChn, List<ParaData> _parameters,
            List<BrakeResistanceParameterType> databaseParameters, BrakeResistorDataSheetMapping dsMapping)
        {
            // Exceptions that escape the per-item handlers are swallowed, so the method returns
            // normally and the caller still saves the start-up list.
            try
            {
                // Without TcLogic there is no start-up list or culture to work with, so nothing is
                // mapped.
                if (TcLogic == null) return;
                Startuplist startuplist = TcLogic.Startuplist;
                if (startuplist != null)
                {
                    // And list would prevent multiple entries, 
                    // thus multiple writings except programmig parameter, actually, programming parameter only need be writen once
                    List<SoEData> lstSoEOfDataItemToWrite = new List<SoEData>();

                    // Set parameters from mapping
                    foreach (DataSheetMappingItem<BrakeResistanceDataNameType> mappingItem in dsMapping.Items)
                    {
                        // Each mapping item's ParaRef is treated as an SoE reference giving the
                        // parameter index and sub-item path.
                        SoEMappingParaRef soeMappingParaRef = mappingItem.ParaRef as SoEMappingParaRef;
                        SoEDataItem soeDataItem = LookupSoEDataItem(_parameters,
                            soeMappingParaRef.Index, soeMappingParaRef.SubItemPath);
                        if (soeDataItem != null)
                        {
                            // The first datasheet parameter whose Name equals the mapping's
                            // DataName supplies the value. Items with no matching entry are
                            // skipped.
                            BrakeResistanceParameterType bRTypeParam = databaseParameters.FirstOrDefault(p => p.Name == mappingItem.DataName);
                            if (bRTypeParam != null)
                            {
                                if (bRTypeParam.Data != null)
                                {
                                    // String-typed items receive the raw datasheet text. For other
                                    // items the text is replaced by the converted number,
                                    // formatted in the current culture. If conversion yields null,
                                    // the raw text is kept.
                                    string strValueToBeSet = bRTypeParam.Data.Value;
                                    if (soeDataItem.ValueType != typeof(string))
                                    {
                                        double? dValue = mappingItem.GetParaValue(DMUtil.GetDoubleValue(bRTypeParam.Data));
                                        if (dValue != null)
                                            strValueToBeSet = dValue.Value.ToString(TcLogic.CurrentCulture);
                                    }
                                    try
                                    {
                                        if (soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, strValueToBeSet, TcLogic.CurrentCulture, false))
                                        {
                                            // Only one SoEData per parameter Index is kept.
                                            // Several mapped sub-items of the same parameter
                                            // therefore lead to a single init command at the end.
                                            if (lstSoEOfDataItemToWrite.FirstOrDefault(s => s.Index == soeDataItem.Index) == null)
                                                lstSoEOfDataItemToWrite.Add(soeDataItem.GetTopPara() as SoEData);
                                        }
                                    }
                                    catch (Privalix.TcDriveCommon.Exceptions.BaseException bEx)
                                    {
                                        // Errors from the common library are reported with their
                                        // own message. The loop then continues with the next
                                        // mapping item.
                                        WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}': {4}",
                                            soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture),
                                            strValueToBeSet, bRTypeParam.Name, bEx.OwnMessage), ReportType.Error, null, true);
                                    }
                                    catch
                                    {
                                        WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.",
                                            soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture),
                                            strValueToBeSet, bRTypeParam.Name), ReportType.Error, null, false);
                                    }
                                }
                                else if (bRTypeParam.DataTable != null)
                                {
                                    // A table entry is used only when TableId and ElementId are
                                    // set and below the lengths of the table array and the item
                                    // array.
                                    if (mappingItem.TableId != null && mappingItem.TableId < (bRTypeParam.DataTable.Length))
                                    {
                                        DataTableType dataTable = bRTypeParam.DataTable[(int)mappingItem.TableId];
                                        if (dataTable.item != null)
                                        {
                                            if (mappingItem.ElementId != null && mappingItem.ElementId < dataTable.item.Length)
                                            {
                                                // The selected table element goes through the same
                                                // GetParaValue conversion as a scalar entry. Nothing
                                                // is written when the conversion returns null.
                                                double? dValue = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dataTable, (int)mappingItem.ElementId));
                                                if (dValue != null)
                                                {
                                                    string strValueToBeSet = dValue.Value.ToString(TcLogic.CurrentCulture);
                                                    try
                                                    {
                                                        if (soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, strValueToBeSet, TcLogic.CurrentCulture, false))
                                                        {
                                                            if (lstSoEOfDataItemToWrite.FirstOrDefault(s => s.Index == soeDataItem.Index) == null)
                                                                lstSoEOfDataItemToWrite.Add(soeDataItem.GetTopPara() as SoEData);
                                                        }
                                                        else
                                                        {
                                                            // In the table branch a rejected value is reported
                                                            // as an error, not just skipped.
                                                            WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.",
                                                            soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture),
                                                            strValueToBeSet, bRTypeParam.Name), ReportType.Error, null, false);
                                                        }
                                                    }
                                                    catch (Privalix.TcDriveCommon.Exceptions.BaseException bEx)
                                                    {
                                                        WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}': {4}",
                                                            soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture),
                                                            strValueToBeSet, bRTypeParam.Name, bEx.OwnMessage), ReportType.Error, null, true);
                                                    }
                                                    catch
                                                    {
                                                        WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.",
                                                            soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture),
                                                            strValueToBeSet, bRTypeParam.Name), ReportType.Error, null, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Init commands are ensured here once per collected parameter, after all
                    // values are set. Saving the list is left to the caller.
                    foreach (SoEData soeData in lstSoEOfDataItemToWrite)
                        startuplist.EnsureSoEInitCmd(nChn, soeData, false);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Input the calculated values of external brake resistance parameters.
        /// </summary>
        /// <param name="dmDrive"></param>
        /// <param name="dMCalcSoE"></param>
        /// <param name="brakeResistanceModel"></param>
        /// <param name="startuplist"></param>
        /// <param name="_parameters"></param>
        private void SetCalExternalBrakeResistorPara(TcDMDrive dmDrive, DMCalcSoE dMCalcSoE,
            CalreTra.TcDriveBase.Models.BrakeResistanceModel brakeResistanceModel,
            Startuplist startuplist, List<ParaData> _parameters)
        {
            // Without a model nothing is calculated, and dMCalcSoE stays empty.
            if (brakeResistanceModel != null)
            {
                // All overload sub-items below belong to this one parameter, found by its IDN
                // string. The work only happens if that parameter can be added to the start-up
                // list on channel 0.
                SoEData soeData_0x32B4 = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0208"));
                if (soeData_0x32B4 != null && soeData_0x32B4.CanBeAddToStartuplist(0))
                {
                    // Collects the sub-item paths that were actually changed. They are passed with
                    // the init command to EnsureCopiedInitCmdInCalSoE at the end.
                    List<string> lstChangedSoE_0x32B4 = new List<string>(); // Use this for initcmd only

                    // Try set nPeriodTime
                    if (brakeResistanceModel.OverloadBaseTime != null &&
                        brakeResistanceModel.OverloadBaseTime.ValueInSI >= 100)
                    {
                        // When the model's overload base time is at least 100 in SI units,
                        // nPeriodTime_s is set to the fixed value 100.
                        SoEDataItem soeDataItem_nPeriodTime = soeData_0x32B4.LookupSubItem("nPeriodTime_s");
                        if (soeDataItem_nPeriodTime != null)
                        {
                            double dPeriodTime = 100;
                            if (soeDataItem_nPeriodTime.SetDisplayValue(0, WhichValue.SetValue,
                                dPeriodTime.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true))
                            {
                                lstChangedSoE_0x32B4.Add(soeDataItem_nPeriodTime.SubItemPath);
                            }
                        }
                    }

                    // These are the starting values. ED0 is replaced only in the two-point branch,
                    // when an x of 0.01 is found. T1, T2 and K are replaced only in the Foster
                    // branch. ED0 is what feeds the 1ED energy entry written below.
                    double T1 = 1, T2 = 70, K = 0, ED0 = 18;
                    if (brakeResistanceModel.OverloadFactors == null)
                    {
                        K = (1 / ED0 - (1 - Math.Exp(-T1 / T2))) / (Math.Exp(-T1 / T2) - Math.Exp(-T1 / T2));
                    }
                    else if (brakeResistanceModel.OverloadFactors.x.Count() <= 2)
                    {
                        // Deal with special cases
                        for (int i = 0; i < brakeResistanceModel.OverloadFactors.x.Count(); i++)
                        {
                            if (Math.Abs(brakeResistanceModel.OverloadFactors.x[i] - 0.01) < double.Epsilon)
                            {
                                ED0 = brakeResistanceModel.OverloadFactors.y[i];
                                break;
                            }
                        }
                        double T3 = 1.0;

                        // With ED0 = 18, T1 = 1, T2 = 70 and T3 = 1: the numerator is 1/18 − (1 −
                        // e^(−1/70)) ≈ 0.0556 − 0.0142 = 0.0414. The denominator is e^(−1/70) −
                        // e^(−1) ≈ 0.9858 − 0.3679 = 0.6179. So K ≈ 0.067.
                        K = (1 / ED0 - (1 - Math.Exp(-T3 / T2))) / (Math.Exp(-T3 / T2) - Math.Exp(-T3 / T1));
                    }
                    else if (brakeResistanceModel.FosterModel != null)
                    {
                        // Three or more overload points are used only when a FosterModel exists.
                        // Otherwise K stays 0 and only the 1ED entry below is written. The logs of
                        // x and y feed the straight-line fit further down.
                        Privalix.TcDriveCommon.LinAlg.Vector vectorX0 = brakeResistanceModel.OverloadFactors.x.log();
                        Privalix.TcDriveCommon.LinAlg.Vector vectorY = brakeResistanceModel.OverloadFactors.y.log();
                        T1 = brakeResistanceModel.FosterModel.T1;
                        T2 = brakeResistanceModel.FosterModel.T2;
                        K = brakeResistanceModel.FosterModel.K;
                        double dQuadraticError = brakeResistanceModel.FosterModel.QuadraticError;

                        // K is reported multiplied by 100, as the percent in the message text
                        // shows.
                        WriteReport(string.Format("External brake resistor foster model result: T1={0}s; T2={1}s; K={2}%; QuadrticError={3}",
                            T1, T2, K * 100, dQuadraticError), ReportType.Information, dmDrive.Name, false);

                        // Features of 0x32B3 for pulse-energy rather than period-time
                        Privalix.TcDriveCommon.LinAlg.Polynome polynome =
                            Privalix.TcDriveCommon.LinAlg.Polynome.approximate(vectorX0, vectorY, 1);
                        // The degree-1 fit of log y against log x is turned back into a power law,
                        // y ≈ cn · x^exp. Coefficient 0 is used as the intercept and coefficient 1
                        // as the slope.
                        double cn = Math.Exp(polynome.Coefficients[0]);
                        double exp = polynome.Coefficients[1];
                        // Each value selects one energy sub-item. The first four produce names
                        // from the value times 100, for example 0.4 gives lMaxEnergyBy_40ED_J. The
                        // last uses a fixed name.
                        double[] dValues = new double[] { 0.4, 0.2, 0.1, 0.01, 0.001 };
                        for (int i = 0; i < dValues.Length; i++)
                        {
                            string pathOf_0x32B3 = "";
                            if (i != dValues.Length - 1)
                                pathOf_0x32B3 = string.Format("lMaxEnergyBy_{0}ED_J", (int)(dValues[i] * 100));
                            else
                                pathOf_0x32B3 = "lMaxEnergyBy_0ED1_J";

                            SoEDataItem soeDataItem_0x32B3 = soeData_0x32B4.LookupSubItem(pathOf_0x32B3);
                            if (soeDataItem_0x32B3 != null)
                            {
                                // Energy = cn · x^exp · nominal power · (x · 100). For example, cn
                                // = 1, exp = −1, nominal power 1000 and x = 0.4 give 2.5 · 1000 ·
                                // 40 = 100000.
                                double dValue = cn * Math.Pow(dValues[i], exp) * brakeResistanceModel.NominalPower.ValueInSI * (dValues[i] * 100);
                                // The 0.01 entry is skipped here. Its sub-item,
                                // lMaxEnergyBy_1ED_J, is written separately below from ED0.
                                if (dValues[i] != 0.01 && soeDataItem_0x32B3.SetDisplayValue(0, WhichValue.SetValue,
                                        dValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true))
                                {
                                    lstChangedSoE_0x32B4.Add(soeDataItem_0x32B3.SubItemPath);
                                }
                            }
                        }
                    }

                    // Written in every branch, after the Foster loop, so this value is the one
                    // that stays in lMaxEnergyBy_1ED_J.
                    SoEDataItem soeDataItem_fLongTermPower = soeData_0x32B4.LookupSubItem("lMaxEnergyBy_1ED_J");
                    if (soeDataItem_fLongTermPower != null)
                    {
                        // Nominal power times ED0. For example, 1000 with the default ED0 of 18
                        // gives 18000.
                        double dPeakPower = brakeResistanceModel.NominalPower.ValueInSI * ED0;
                        if (soeDataItem_fLongTermPower.SetDisplayValue(0, WhichValue.SetValue,
                                dPeakPower.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true))
                        {
                            lstChangedSoE_0x32B4.Add(soeDataItem_fLongTermPower.SubItemPath);
                        }
                    }

                    if (lstChangedSoE_0x32B4.Count > 0)
                    {
                        // The init command is ensured only if at least one sub-item changed. It is
                        // then copied into dMCalcSoE with the list of changed paths.
                        EthernCATSlaveMailboxSoEInitCmd soeInitCmd_0x32B4 = startuplist.EnsureSoEInitCmd(0, soeData_0x32B4, false).Item1;
                        EnsureCopiedInitCmdInCalSoE(dMCalcSoE, soeInitCmd_0x32B4, lstChangedSoE_0x32B4);
                    }
                }
            }
        }

        #endregion Private Functions
    }
}
