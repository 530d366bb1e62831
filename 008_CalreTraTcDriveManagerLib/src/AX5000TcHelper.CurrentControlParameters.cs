/*
 * Derives drive startup parameters for one inverter channel from the motor data attached to one of
 * its parameter blocks. Each method resolves an SoE parameter by IDN from the shared _parameters
 * list and sets sub-item values for that channel. For structured parameters it keeps the paths of
 * the sub-items whose SetDisplayValue call succeeded. Only when that list is non-empty does it
 * ensure an init command in the startup list and pass the command and paths to
 * EnsureCopiedInitCmdInCalSoE together with the block's calculated SoE set. Asynchronous and
 * synchronous motors take separate methods, and the parameter-set logic reads the startup list
 * first to pick which block counts as the prearranged motor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon;
using System.Globalization;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Writes device settings for an asynchronous motor block: an order-code pattern, three
        /// threshold parameters, continuous and peak current, and a constraint on P-x-0089. It
        /// returns quietly when there is no block or no motor. It does nothing when drvTree is not
        /// an inverter channel. Every IDN is built with the block Id, so block 2 touches P-2-0054,
        /// P-2-0002 and so on.
        /// </summary>
        private void SetAsynDeviceSettingPara(IDriveTree drvTree, CalreTra.TcDriveBase.MainSupplyType mainSupplyType, MDDouble umains, DMInverterChannelTypeBlock workBlock, List<ParaData> _parameters)
        {
            if (workBlock == null)
                return;
            if (workBlock.Motor == null)
                return;
            int nBlockId;
            DMCalcSoE calcSoE;
            AsynchronousMotorType asynchronAcMotorDatabase;
            nBlockId = workBlock.Id;
            // calcSoE stays null when the motor has no Calc object, and is passed on unchanged to
            // every later set and copy call.
            calcSoE = (workBlock.Motor.Calc != null) ? workBlock.Motor.Calc.SoE : null;
            asynchronAcMotorDatabase = workBlock.Motor.AsynchronAcMotorDatabase;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType chn;
                int nChn;
                chn = (DMInverterChannelType)drvTree;
                nChn = chn.ChnId;
                string orderNumer;
                TcDMDrive drive;
                drive = IDriveTreeHelper.GetRootDMDrive(chn);
                // Keeps the first six characters of the root drive's order code and appends a
                // fixed tail. For example, "ABCDEF-1234-5678" becomes "ABCDEF-0000-####".
                // Substring throws if the order code is shorter than six characters.
                orderNumer = drive.OrderCode.Substring(0, 6) + "-0000-####";
                SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("P-{0}-0054", nBlockId), orderNumer);
                // The threshold triple depends only on whether ProductRevision matches this
                // pattern. A null or empty revision, or one that does not match, falls to the else
                // branch and gets the doubled values.
                if (!string.IsNullOrEmpty(drive.ProductRevision) && System.Text.RegularExpressions.Regex.IsMatch(drive.ProductRevision, @"^AX5[1-2]\d\d-0{4}-02\d\d"))
                {
#region 设置P-x-0002~0004阈值为62/125/250
                    SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("P-{0}-0002", nBlockId), 62d);
                    SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("P-{0}-0003", nBlockId), 125d);
                    SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("P-{0}-0004", nBlockId), 250d);
#endregion
                }
                else
                {
#region 设置P-x-0002~0004阈值为125/250/500
                    SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("P-{0}-0002", nBlockId), 125d);
                    SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("P-{0}-0003", nBlockId), 250d);
                    SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("P-{0}-0004", nBlockId), 500d);
#endregion
                }
                // Current limits are set before the connection constraint is built. The two
                // boolean flags are passed as given to the shared helper.
                SetChannelContinousAndPeakCurrent(chn, workBlock, _parameters,
                  mainSupplyType, umains, false, true);
                int nConnectionPoleCount;
                // The enum value of the motor's connection type is used directly as an integer. It
                // becomes both the minimum and the maximum of the constraint below, so the
                // constraint allows exactly one value.
                nConnectionPoleCount = (int)asynchronAcMotorDatabase.ConnectionType;

#region 设置P-x-0089的约束（连接方式）
                SoEData item1;
                // The constraint is only edited when the parameter exists and may be added to this
                // channel's startup list. Otherwise the whole region is skipped and no init
                // command is created.
                item1 = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0089", nBlockId)));
                if (item1 != null && item1.CanBeAddToStartuplist(nChn))
                {
                    List<string> subItems;
                    subItems = new List<string>();
                    SoEDataItem item2_1;
                    item2_1 = item1.LookupSubItem("Constraint_1.IDN");
                    // The constraint's referenced IDN is the block's own P-x-0106, formatted with
                    // the same block Id as P-x-0089.
                    if (item2_1 != null && item2_1.SetDisplayValue(nChn, WhichValue.SetValue, string.Format("P-{0}-0106", nBlockId), TcLogic.CurrentCulture))
                    {
                        subItems.Add(item2_1.SubItemPath);
                    }
                    SoEDataItem item2_2;
                    item2_2 = item1.LookupSubItem("Constraint_1.MinValue");
                    if (item2_2 != null && item2_2.SetDisplayValue(nChn, WhichValue.SetValue, nConnectionPoleCount.ToString(), TcLogic.CurrentCulture))
                    {
                        subItems.Add(item2_2.SubItemPath);
                    }
                    SoEDataItem item2_2_2;
                    item2_2_2 = item1.LookupSubItem("Constraint_1.MaxValue");
                    if (item2_2_2 != null && item2_2_2.SetDisplayValue(nChn, WhichValue.SetValue, nConnectionPoleCount.ToString(), TcLogic.CurrentCulture))
                    {
                        subItems.Add(item2_2_2.SubItemPath);
                    }
                    // If none of the three sub-items accepted its value, no init command is
                    // ensured and nothing is copied into the calculated SoE set.
                    if (subItems.Count > 0)
                    {
                        EthernCATSlaveMailboxSoEInitCmd cmd1;
                        cmd1 = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, item1, chn.IsChnDisabled).Item1;
                        EnsureCopiedInitCmdInCalSoE(calcSoE, cmd1, subItems);
                    }
                }
#endregion
            }
        }

        /// <summary>
        /// Writes current-control settings for an asynchronous motor block, using the controller's
        /// asynchronous mode to choose a control-mode number. It then writes the S-x-0106 and
        /// S-x-0107 values derived from the motor's nominal data. Nothing is written when the
        /// block, motor, controller or asynchronous controller settings are missing, or when
        /// drvTree is not an inverter channel. Init commands go to the startuplist argument, while
        /// SetSoEDataValue is handed TcLogic.Startuplist.
        /// </summary>
        private void SetAsynICtrlParameter(IDriveTree drvTree, DMInverterChannelTypeBlock workBlock, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (workBlock == null)
                return;
            if (workBlock.Motor == null)
                return;
            int nBlockId;
            DMCalcSoE calcSoE;
            AsynchronousMotorType asynchronAcMotorDatabase;
            nBlockId = workBlock.Id;
            calcSoE = (workBlock.Motor.Calc != null) ? workBlock.Motor.Calc.SoE : null;
            asynchronAcMotorDatabase = workBlock.Motor.AsynchronAcMotorDatabase;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType chn;
                int nChn;
                chn = (DMInverterChannelType)drvTree;
                nChn = chn.ChnId;
                if ((workBlock.Controller != null) && (workBlock.Controller.Asynchron != null))
                {
#region 异步电机DaldaRel类型设置：根据反馈类型切换
                    int nControlMode;
                    // The default of 3 is kept for UFControl and for every mode other than
                    // DaldaRelWithFeedback, which alone gets 0.
                    nControlMode = 3;
                    if (workBlock.Controller.Asynchron.ICtrlMode == AsynchronDaldaRelMode.UFControl)
                    {
                        nControlMode = 3;
                        // Only in UFControl mode does the block's P-x-0103 get "10" and its
                        // P-x-0356 get a command mode and current level.
                        SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("P-{0}-0103", nBlockId), "10");
#region 设置P-x-0356的命令模式和电流等级
                        SoEData item1;
                        item1 = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0356", nBlockId)));
                        if (item1 != null && item1.CanBeAddToStartuplist(nChn))
                        {
                            List<string> subItems;
                            subItems = new List<string>();
                            SoEDataItem item2_1;
                            item2_1 = item1.LookupSubItem("stASM.eCmdMode");
                            if (item2_1 != null && item2_1.SetDisplayValue(nChn, WhichValue.SetValue, "2", TcLogic.CurrentCulture))
                            {
                                subItems.Add(item2_1.SubItemPath);
                            }
                            SoEDataItem item2_2;
                            item2_2 = item1.LookupSubItem("stASM.nCurrentLevel_percent");
                            double? nominalCurrent;
                            nominalCurrent = GetDoubleValue(nChn, WhichValue.SetValue, _parameters, string.Format("P-{0}-0092", nBlockId));
                            double? inValueInST;
                            inValueInST = GetDoubleValue(nChn, WhichValue.SetValue, _parameters, string.Format("P-{0}-0093", nBlockId));
                            if (inValueInST.HasValue && nominalCurrent.HasValue && (inValueInST.Value > 0))
                            {
                                double currentLevel;
                                // The current level is half of the ratio P-x-0093 / P-x-0092,
                                // expressed as a percentage. For example, P-x-0092 = 4 and
                                // P-x-0093 = 8 give 0.5 / (4 / 8) * 100 = 100. The level is
                                // skipped when either value is missing or P-x-0093 is not
                                // positive.
                                currentLevel = 0.5 / (nominalCurrent.Value / inValueInST.Value) * 100;
                                // The number is formatted and parsed with TcLogic.CurrentCulture,
                                // so the decimal separator matches what SetDisplayValue expects.
                                if (item2_2 != null && item2_2.SetDisplayValue(nChn, WhichValue.SetValue, currentLevel.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                {
                                    subItems.Add(item2_2.SubItemPath);
                                }
                            }
                            if (subItems.Count > 0)
                            {
                                EthernCATSlaveMailboxSoEInitCmd cmd1;
                                cmd1 = startuplist.EnsureSoEInitCmd(nChn, item1, chn.IsChnDisabled).Item1;
                                EnsureCopiedInitCmdInCalSoE(calcSoE, cmd1, subItems);
                            }
                        }
#endregion
                    }
                    else if (workBlock.Controller.Asynchron.ICtrlMode == AsynchronDaldaRelMode.DaldaRelWithFeedback)
                    {
                        nControlMode = 0;
                    }
                    SoEData itemAX5ASMSetPointControl;
                    itemAX5ASMSetPointControl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0451", nBlockId)));
                    // P-x-0451 receives the control mode chosen above for every asynchronous mode.
                    // Only the eControlMode sub-item path is copied into the calculated SoE set.
                    if (itemAX5ASMSetPointControl != null && itemAX5ASMSetPointControl.CanBeAddToStartuplist(nChn))
                    {
                        SoEDataItem subItemControlMode;
                        subItemControlMode = itemAX5ASMSetPointControl.LookupSubItem("eControlMode");
                        if (subItemControlMode != null && subItemControlMode.SetDisplayValue(nChn, WhichValue.SetValue, nControlMode.ToString(), TcLogic.CurrentCulture))
                        {
                            EthernCATSlaveMailboxSoEInitCmd cmd;
                            cmd = startuplist.EnsureSoEInitCmd(nChn, itemAX5ASMSetPointControl, chn.IsChnDisabled).Item1;
                            EnsureCopiedInitCmdInCalSoE(calcSoE, cmd, new List<string>() { subItemControlMode.SubItemPath });
                        }
                    }
#endregion
#region 异步电机DaldaRel参数S-x-0106/S-x-0107
                    double nominalImpedance;
                    // Uses half the nominal voltage divided by the nominal current, both in SI
                    // units. For example, 400 V and 10 A give 0.5 * 400 / 10 = 20.
                    nominalImpedance = 0.5 * asynchronAcMotorDatabase.NominalVoltage.ValueInSI / asynchronAcMotorDatabase.NominalCurrent.ValueInSI;
                    double peakCurrent;
                    // The S-x-0107 value is a fixed 2.0 and does not depend on motor data.
                    peakCurrent = 2.0;
                    SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("S-{0}-0106", nBlockId), nominalImpedance);
                    SetSoEDataValue(chn, calcSoE, TcLogic.Startuplist, _parameters, string.Format("S-{0}-0107", nBlockId), peakCurrent);
#endregion
                }
            }
        }
        #region 预整定参数集
        /// <summary>
        /// Selects the prearranged parameter set for a channel and mirrors it into P-0-0360 and the
        /// list parameter P-0-0361. If no usable motor block is found, or the chosen block has Id
        /// 0, both parameters are reset to their defaults and their init commands are removed.
        /// Otherwise P-0-0360 gets the block number and empty slots of P-0-0361 are filled with
        /// IDNs taken from the motor's data-sheet mapping and the block's calculated init commands.
        /// </summary>
        private void SetParasetParameter(IDriveTree drvTree, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType chn;
                int nChn;
                chn = (DMInverterChannelType)drvTree;
                nChn = chn.ChnId;
                int nPrearrangementParaId;
                //is there a valid prearrangement motor
                nPrearrangementParaId = GetPrearrangementParaIdDesiredValue(startuplist, nChn);
                DMInverterChannelTypeBlock workBlock;
                // The index returned by the scan is used directly as a position in chn.Block. It
                // relies on the block list holding at least that many entries.
                workBlock = ((chn.Block != null) && (chn.Block.Count > 0)) ? chn.Block[nPrearrangementParaId] : null;
                // The last clause makes a block with Id 0 behave like a missing motor, so the
                // default-restore branch runs for it too.
                if (workBlock == null || workBlock.Motor == null || workBlock.Motor.DatabaseType == null || (workBlock != null && workBlock.Motor != null && workBlock.Motor.DatabaseType != null && workBlock.Id == 0))
                {
                    //恢复默认值
                    SoEData item1;
                    item1 = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0360"));
                    if (item1 != null)
                    {
                        byte[] defaultBits;
                        // Each parameter is reset by encoding its default value into startup-list
                        // bytes and decoding those bytes back as the set value. Its init command
                        // is then removed, so the channel starts with the default.
                        defaultBits = item1.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                        item1.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, defaultBits, TcLogic.CurrentCulture);
                        startuplist.RemoveSoEInitCmd(nChn, item1);
                    }
                    SoEData item2;
                    item2 = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0361"));
                    if (item2 != null)
                    {
                        byte[] defaultBits;
                        defaultBits = item2.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                        item2.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, defaultBits, TcLogic.CurrentCulture);
                        startuplist.RemoveSoEInitCmd(nChn, item2);
                    }
                }
                else if (nPrearrangementParaId > 0 && workBlock.Motor != null && workBlock.Motor.DatabaseType != null)
                {
                    MotorDataSheetMapping motorDataSheetMapping;
                    motorDataSheetMapping = GetMotorDataSheetMapping(workBlock.Motor.DatabaseType.ConstructType, chn.ChnId, nPrearrangementParaId);
                    if (motorDataSheetMapping != null)
                    {
                        DMCalcSoE drvCalcSoE;
                        drvCalcSoE = (workBlock.Motor.Calc != null) ? workBlock.Motor.Calc.SoE : null;
                        //P-0-0360
                        SoEData item1;
                        item1 = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0360"));
                        if (item1 != null && item1.SetDisplayValue(nChn, WhichValue.SetValue, nPrearrangementParaId.ToString(), TcLogic.CurrentCulture))
                        {
                            startuplist.EnsureSoEInitCmd(nChn, item1, chn.IsChnDisabled);
                        }
                        int parasetListParaID;
                        parasetListParaID = SoE.GetIDNfromStr("P-0-0361");

                        // Despite its name, this variable holds P-0-0361, the list parameter whose
                        // sub-items receive IDNs.
                        SoEData drv0360SetValue = (SoEData)_parameters.FirstOrDefault(p => p.Index == parasetListParaID);
                        if (drv0360SetValue != null)
                        {
                            List<ParaData> items0360;
                            // Candidates are parameters whose PossibleListMemberOf is P-0-0361. An
                            // IDN is only listed if it matches one of them, and each IDN is added
                            // at most once.
                            items0360 = _parameters.FindAll(delegate (ParaData p) { return ((SoEData)p).PossibleListMemberOf == parasetListParaID; });
                            List<int> idnList;
                            idnList = new List<int>();
                            if (items0360 != null && items0360.Count > 0)
                            {
                                foreach (DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType> m in motorDataSheetMapping.Items)
                                {
                                    int nIndexParaInParaset0;
                                    // Masks the mapped IDN with 0x8FFF before comparing it with
                                    // the candidates. For example, 0x3005 becomes 0x0005, so an
                                    // IDN differing only in bits 12 to 14 matches the same
                                    // candidate.
                                    nIndexParaInParaset0 = m.ParaRef.Index & 0x8FFF;
                                    if ((items0360.FirstOrDefault(p => p.Index == nIndexParaInParaset0) != null) && !idnList.Contains(nIndexParaInParaset0))
                                    {
                                        idnList.Add(nIndexParaInParaset0);
                                    }
                                }
                                if ((drvCalcSoE != null) && (drvCalcSoE.InitCmds != null))
                                {
                                    // The block's calculated init commands add further IDNs, but
                                    // only those for this channel's drive number, under the same
                                    // mask and candidate check.
                                    foreach (DMEtherCATSlaveMailboxSoEInitCmd m in drvCalcSoE.InitCmds)
                                    {
                                        int nIndexParaInParaset0;
                                        if (m.DriveNo == nChn)
                                        {
                                            nIndexParaInParaset0 = m.IDN & 0x8FFF;
                                            if ((items0360.FirstOrDefault(p => p.Index == nIndexParaInParaset0) != null) && !idnList.Contains(nIndexParaInParaset0))
                                            {
                                                idnList.Add(nIndexParaInParaset0);
                                            }
                                        }
                                    }
                                }
                            }
                            if (idnList.Count > 0)
                            {
                                int nCallTime = 0;
                                foreach (int nIDN in idnList)
                                {
                                    // An IDN already stored in some sub-item of P-0-0361 is
                                    // skipped, so running this again does not create duplicates.
                                    if (drv0360SetValue.Items.FirstOrDefault(p => { double? pVal = ((SoEDataItem)p).TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture); return (pVal.HasValue && ((int)pVal.Value) == nIDN); }) == null)
                                    {
                                        SoEDataItem subItem360Set;
                                        // The free slot is searched again for each IDN. A slot
                                        // filled on one pass counts as used on the next, so IDNs
                                        // fill successive empty or zero entries in order. An IDN
                                        // with no free slot left is dropped silently.
                                        subItem360Set = (SoEDataItem)drv0360SetValue.Items.FirstOrDefault(p => { double? pVal = ((SoEDataItem)p).TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture); return (!pVal.HasValue || ((int)pVal.Value) == 0); });//优先寻找未定义的项
                                        if (subItem360Set != null && subItem360Set.SetDisplayValue(nChn, WhichValue.SetValue, SoE.GetIDNstr((ushort)nIDN), TcLogic.CurrentCulture))
                                        {
                                            nCallTime++;
                                        }
                                    }
                                }
                                // The P-0-0361 init command is ensured only when at least one slot
                                // was written. Unlike the other methods, no sub-item paths are
                                // copied into the calculated SoE set here.
                                if (nCallTime > 0)
                                {
                                    startuplist.EnsureSoEInitCmd(nChn, drv0360SetValue, chn.IsChnDisabled);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the highest block index from 0 to 7 that has a P-i-0053 init command for this
        /// channel. The scan stops when it meets a gap larger than one from the last block found.
        /// For example, blocks 0, 1 and 3 give 1, because at i = 3 the gap 3 − 1 exceeds 1. Blocks
        /// 0 and 2 give 0, and no blocks at all give 0.
        /// </summary>
        private int GetPrearrangementParaIdDesiredValue(Startuplist startuplist, int nChn)
        {
            //check if block 0-7 valid
            int nPrearrangementParaId = 0;
            for (int i = 0; i < 8; i++)
            {
                int nIndexEMotorType;
                nIndexEMotorType = SoE.GetIDNfromStr(string.Format("P-{0}-0053", i));
                if (startuplist.SoEInitCmdList.FirstOrDefault(s => (s.IDN == nIndexEMotorType) && (s.DriveNo == nChn)) != null)
                {
                    if (i - nPrearrangementParaId > 1)
                    {
                        break;
                    }
                    nPrearrangementParaId = i;
                }
            }
            return nPrearrangementParaId;
        }
        #endregion

        /// <summary>
        /// Writes current-control settings for a synchronous motor block in order: control mode and
        /// DC-link compensation in P-x-0451, then S-0-0106 and S-0-0107 from winding data, then, in
        /// sensorless mode only, the P-x-0464 speed-control values. It returns early without a
        /// block or motor. A missing synchronous motor model leaves the winding-based values
        /// unwritten.
        /// </summary>
        private void SetICtrlParameter(DMInverterChannelType drvChannel, DMInverterChannelTypeBlock workBlock, Startuplist startuplist, List<ParaData> _parameters, MDDouble umains)
        {
            if (workBlock == null)
                return;
            if (workBlock.Motor == null)
                return;
            int nBlockId;
            DMCalcSoE calcSoE;
            SynchronAcMotorModel synchronAcMotorDatabase;
            nBlockId = workBlock.Id;
            calcSoE = (workBlock.Motor.Calc != null) ? workBlock.Motor.Calc.SoE : null;
            synchronAcMotorDatabase = (SynchronAcMotorModel)workBlock.Motor.SynchronAcMotorDatabase;
#region P-x-0451：控制模式和DC-link补偿
            SoEData itemAX5ASMControlDesc;
            itemAX5ASMControlDesc = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0451", nBlockId)));
            if (itemAX5ASMControlDesc != null)
            {
                List<string> subItems;
                subItems = new List<string>();
                SoEDataItem subItemeControlMode;
                subItemeControlMode = itemAX5ASMControlDesc.LookupSubItem("eControlMode");
                if (subItemeControlMode != null)
                {
                    int nControlMode;
                    nControlMode = 0;
                    // Sensorless mode selects 4. Every other synchronous mode keeps 0.
                    if (workBlock.Motor.SynchronICtrlMode == SynchronDaldaRelMode.Sensorless)
                    {
                        nControlMode = 4;
                    }
                    if (subItemeControlMode.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, nControlMode.ToString(), TcLogic.CurrentCulture))
                    {
                        subItems.Add(subItemeControlMode.SubItemPath);
                    }
                }
                //Enable DC-link compensation
                SoEDataItem subItemBEnableDClinkCompensation;
                subItemBEnableDClinkCompensation = itemAX5ASMControlDesc.LookupSubItem("bEnableDClinkCompensation");
                // DC-link compensation is switched on for every synchronous block that has this
                // sub-item, whatever the control mode.
                if (subItemBEnableDClinkCompensation != null && subItemBEnableDClinkCompensation.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, "1", TcLogic.CurrentCulture))
                {
                    subItems.Add(subItemBEnableDClinkCompensation.SubItemPath);
                }
                if (subItems.Count > 0)
                {
                    EthernCATSlaveMailboxSoEInitCmd cmd;
                    cmd = startuplist.EnsureSoEInitCmd(drvChannel.ChnId, itemAX5ASMControlDesc, drvChannel.IsChnDisabled).Item1;
                    EnsureCopiedInitCmdInCalSoE(calcSoE, cmd, subItems);
                }
            }
#endregion
#region S-0-0106/S-0-0107
            double nominalWindingInductance;//绕组——L
            double nominalWindingResitance;//绕组——R
            // The inductance in SI is multiplied by 1000, so the later formulas work with the
            // scaled figure. Both inductance and resistance fall back to 0 without a motor model.
            nominalWindingInductance = (synchronAcMotorDatabase != null) ? synchronAcMotorDatabase.WindingInductancePh2Ph.ValueInSI * 1000 : 0;//伺服电机绕组电感
            nominalWindingResitance = (synchronAcMotorDatabase != null) ? synchronAcMotorDatabase.WindingResistancePh2Ph.ValueInSI : 0;//电机的绕组电阻
            double uChoke;
            uChoke = 3 * nominalWindingInductance;
            double cutOffPeriod;
            // Dividing the scaled inductance by the resistance gives the cut-off period. Without a
            // motor model this is 0 / 0, which is NaN. NaN fails the < 0.8 test, so the damping
            // stays 0.8, but the values are not written in that case anyway.
            cutOffPeriod = nominalWindingInductance / nominalWindingResitance;//     截止周期
            double dampingFactor;
            dampingFactor = 0.8;
            // Clamps the damping to the range 0.3 to 0.8. For example, 0.012 H and 20 Ω give a
            // period of 12 / 20 = 0.6, so damping is 0.6 and uChoke is 3 * 12 = 36. A period of
            // 0.2 gives 0.3, and 1.5 gives 0.8.
            if (cutOffPeriod < 0.8)
            {
                if (cutOffPeriod > 0.3)//     如果截止周期介于0.3到0.8之间的取值
                {
                    dampingFactor = cutOffPeriod;
                }
                else
                {
                    dampingFactor = 0.3;
                }
            }
            if (synchronAcMotorDatabase != null)
            {
                // These IDNs are fixed to block 0. The asynchronous path instead formats S-x-0106
                // and S-x-0107 with the block Id.
                SetSoEDataValue(drvChannel, calcSoE, TcLogic.Startuplist, _parameters, "S-0-0106", uChoke);
                SetSoEDataValue(drvChannel, calcSoE, TcLogic.Startuplist, _parameters, "S-0-0107", dampingFactor);
            }
#endregion
#region 无传感器模式
#region P-x-0464参数
            if (workBlock.Motor.SynchronICtrlMode == SynchronDaldaRelMode.Sensorless)
            {
                SoEData itemSpeedControl;
                itemSpeedControl = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0464", nBlockId)));
                if (itemSpeedControl != null)
                {
                    List<string> subItems;
                    subItems = new List<string>();
                    SoEDataItem subItem464_0001;
                    subItem464_0001 = itemSpeedControl.LookupSubItem("nCurrentLoopProportionalGain3");
                    if ((subItem464_0001 != null) && (synchronAcMotorDatabase != null))
                    {
                        // The proportional gain is 1.5 times the scaled inductance, for example 12
                        // * 3 / 2 = 18.
                        double proportionGain = nominalWindingInductance * 3 / 2;

                        if (subItem464_0001.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, proportionGain.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                        {
                            subItems.Add(subItem464_0001.SubItemPath);
                        }
                    }
#region FOC切换速度阈值
                    SoEDataItem subItem0464_0008;
                    SoEDataItem subItem0464_0009;
                    subItem0464_0008 = itemSpeedControl.LookupSubItem("nThresholdSpeedEnableFOC");
                    subItem0464_0009 = itemSpeedControl.LookupSubItem("nThresholdSpeedDisableFOC");
                    if ((subItem0464_0008 != null) && (subItem0464_0009 != null) && (synchronAcMotorDatabase != null))
                    {
                        // When no speed is available for the given mains voltage, the code falls
                        // back in turn to the speed at nominal mains, then the first operation
                        // point's speed, then the maximum mechanical speed. It stops at the first
                        // one that is not null.
                        MDDouble rmsSpeed = synchronAcMotorDatabase.GetRmsSpeedAtUmain(umains);
                        if (rmsSpeed == null)
                        {
                            if (synchronAcMotorDatabase.RmsSpeedAtNomRmsUmain != null)
                            {

                                rmsSpeed = synchronAcMotorDatabase.RmsSpeedAtNomRmsUmain;
                            }
                            else
                            {
                                if (synchronAcMotorDatabase.RmsOperationPoints?.Count > 0 && synchronAcMotorDatabase.RmsOperationPoints[0].RmsSpeed != null)
                                {
                                    rmsSpeed = synchronAcMotorDatabase.RmsOperationPoints[0].RmsSpeed;
                                }
                                else
                                {
                                    if(synchronAcMotorDatabase.MaxMechanicalSpeed != null)
                                    {
                                        rmsSpeed = synchronAcMotorDatabase.MaxMechanicalSpeed;
                                    }
                                }
                            }
                        }
                        // Both thresholds are skipped if no speed was found or it is not positive.
                        // The thresholds use ValueInUnit, so they are in whatever unit that speed
                        // carries.
                        if ((rmsSpeed != null) && (rmsSpeed.ValueInUnit > 0))
                        {
                            int changeFoc, changeNoFoc;
                            // FOC is enabled at 15 % and disabled at 10 % of the speed, each
                            // rounded up. For example, 3000 gives 450 and 300. Because both values
                            // are rounded up, the enable value is never below the disable value,
                            // and at a speed of 1 both equal 1.
                            changeFoc = (int)Math.Ceiling(rmsSpeed.ValueInUnit * 0.15);
                            changeNoFoc = (int)Math.Ceiling(rmsSpeed.ValueInUnit * 0.1);
                            if (subItem0464_0008.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, changeFoc.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                            {
                                subItems.Add(subItem0464_0008.SubItemPath);
                            }
                            if (subItem0464_0009.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, changeNoFoc.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                            {
                                subItems.Add(subItem0464_0009.SubItemPath);
                            }
                        }
                    }
#endregion
                    SoEDataItem subItem0464_0005;
                    subItem0464_0005 = itemSpeedControl.LookupSubItem("nBandWidth_Hz");
                    if (subItem0464_0005 != null)
                    {
                        // The bandwidth is a fixed 50 and does not depend on motor data.
                        int frequencyBandWidth = 50;
                        if (subItem0464_0005.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, frequencyBandWidth.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                        {
                            subItems.Add(subItem0464_0005.SubItemPath);
                        }
                    }
                    if (subItems.Count > 0)
                    {
                        EthernCATSlaveMailboxSoEInitCmd cmd;
                        cmd = startuplist.EnsureSoEInitCmd(drvChannel.ChnId, itemSpeedControl, drvChannel.IsChnDisabled).Item1;
                        EnsureCopiedInitCmdInCalSoE(calcSoE, cmd, subItems);
                    }
                }
            }
#endregion
#endregion
        }
        /// <summary>
        /// Sets the digital nameplate and commutation mode in P-x-0150 from the motor database
        /// parameters, then hands over to SetTemperatureSensorPara. It requires both workBlock and
        /// databaseParameters. The P-x-0150 steps only run when the motor's feedback type is set.
        /// The temperature-sensor call runs whenever the outer check passes.
        /// </summary>
        private void SetAssemblyPara(DMInverterChannelType drvChannel, DMInverterChannelTypeBlock workBlock, List<CalreTra.TcDriveBase.DSParameterType> databaseParameters, Startuplist startuplist, List<ParaData> _parameters)
        {
            if ((workBlock != null) && (databaseParameters != null))
            {
                DMCalcSoE calcSoE = ((workBlock.Motor != null) && (workBlock.Motor.Calc != null)) ? workBlock.Motor.Calc.SoE : null;
#region 数字铭牌和换向模式
                if (!string.IsNullOrEmpty(workBlock.Motor?.DatabaseType?.MotorfeedbackType))
                {
                    CalreTra.TcDriveBase.DSParameterType existingPara;
                    existingPara = databaseParameters.FirstOrDefault(p => p.Name == CalreTra.TcDriveBase.DataNameType.MotorIdent);
                    if ((existingPara != null) && (existingPara != null) && (existingPara.Data != null))
                    {
                        // MotorIdent is parsed with the invariant culture and truncated to an
                        // integer. A value that does not parse, or is 0 or negative, leaves the
                        // nameplate unchanged.
                        if (double.TryParse(existingPara.Data.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double nMotorIdent))
                        {
                            int nMotorId = (int)nMotorIdent;
                            if (nMotorId > 0)
                            {
                                SoEDataItem subItem150 = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0150", workBlock.Id)), "stParaCh.eDigitalNamePlate");
                                if ((subItem150 != null) && subItem150.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, nMotorId.ToString(), TcLogic.CurrentCulture))
                                {
                                    EthernCATSlaveMailboxSoEInitCmd cmd150 = startuplist.EnsureSoEInitCmd(drvChannel.ChnId, (SoEData)subItem150.GetTopPara(), drvChannel.IsChnDisabled).Item1;
                                    EnsureCopiedInitCmdInCalSoE(calcSoE, cmd150, new List<string>() { subItem150.SubItemPath });
                                }
                            }
                        }
                    }
                    CalreTra.TcDriveBase.DSParameterType existingPara40;
                    existingPara40 = databaseParameters.FirstOrDefault(p => p.Name == CalreTra.TcDriveBase.DataNameType.Vendor);
                    bool isPrivaLixMotor;
                    isPrivaLixMotor = false;
                    if ((existingPara40 != null) && (existingPara40.Data != null) && !string.IsNullOrEmpty(existingPara40.Data.Value))
                    {
                        // The vendor match ignores case. A missing or empty vendor value counts as
                        // no match.
                        isPrivaLixMotor = string.Compare(existingPara40.Data.Value, "Privalix", true) == 0;
                    }
                    int? revolverCommutationMode;
                    revolverCommutationMode = null;
                    // For a matching vendor, the mode comes from MotorEncoderCommutation when
                    // present and falls back to 2 when absent. A present value that does not parse
                    // leaves the mode null. For other vendors, the mode is 2 only if
                    // LocationOfSensorSystem exists, and null otherwise.
                    if (isPrivaLixMotor)
                    {
                        CalreTra.TcDriveBase.DSParameterType existingPara41;
                        existingPara41 = databaseParameters.FirstOrDefault(p => p.Name == CalreTra.TcDriveBase.DataNameType.MotorEncoderCommutation);
                        if (existingPara41 != null)
                        {
                            if (double.TryParse(existingPara41.Data.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double nCommutationMode))
                            {
                                revolverCommutationMode = (int)nCommutationMode;
                            }
                        }
                        else
                        {
                            revolverCommutationMode = 2;
                        }
                    }
                    else
                    {
                        CalreTra.TcDriveBase.DSParameterType existingPara42;
                        existingPara42 = databaseParameters.FirstOrDefault(p => p.Name == CalreTra.TcDriveBase.DataNameType.LocationOfSensorSystem);
                        if (existingPara42 != null)
                        {
                            revolverCommutationMode = 2;
                        }
                    }
                    // A null or zero mode writes nothing, so P-x-0150's commutation sub-item keeps
                    // its current value.
                    if ((revolverCommutationMode != null) && (revolverCommutationMode != 0))
                    {
                        SoEDataItem subItem150;
                        subItem150 = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0150", workBlock.Id)), "stParaCh.eCommutationMode");
                        if (subItem150 != null)
                        {
                            if (subItem150.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, revolverCommutationMode.Value.ToString(), TcLogic.CurrentCulture))
                            {
                                EthernCATSlaveMailboxSoEInitCmd cmd150;
                                // P-x-0150 is reached through a sub-item lookup, so its top-level
                                // parameter is fetched to ensure the init command. Only this one
                                // sub-item path is copied.
                                cmd150 = startuplist.EnsureSoEInitCmd(drvChannel.ChnId, (SoEData)subItem150.GetTopPara(), drvChannel.IsChnDisabled).Item1;
                                EnsureCopiedInitCmdInCalSoE(calcSoE, cmd150, new List<string>() { subItem150.SubItemPath });
                            }
                        }
                    }
                }
#endregion
                // Temperature-sensor settings are set last. They do not depend on whether the
                // feedback type was set.
                SetTemperatureSensorPara(drvChannel, workBlock, databaseParameters, startuplist, _parameters);
            }
        }
    }
}
