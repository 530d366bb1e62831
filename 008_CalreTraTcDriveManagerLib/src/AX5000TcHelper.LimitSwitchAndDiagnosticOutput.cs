/*
 * Maps the drive channel's limit switch, diagnostic output and advanced tuning settings between
 * typed model objects and SoE parameter items, and runs drive commands. The readers look up items
 * in the given parameter list, read numbers through TryGetDoubleFromPara and translate the codes
 * into enum values. The writers reverse this with SetDisplayValue and collect the touched
 * top-level parameters. They then ensure or remove the matching init commands in
 * TcLogic.Startuplist, and save the list only when something changed. Write errors are gathered
 * into one VerifyResult, where null means no write threw. The command part builds DMCommandModel
 * objects and runs a command by setting its value and then downloading or committing it, polling
 * the drive state for advanced tuning.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib.Culture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// The sub class of <see cref="TcDriveHelperBase"/>
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        #region Implements of ITcDriveHelper Function

        #region limit switch related

        /// <summary>
        ///  Gets limit switch(negaitve or positive) from parameters from the startuplist or parameter group
        /// </summary>
        /// <param name="drvTree">The Privalix drive tree item</param>
        /// <param name="_parameters">startuplist parameter list</param>
        /// <param name="nChn">The channel index</param>
        /// <param name="direction">The direction of limit switch</param>
        /// <param name="nSwitchNr">The limit switch index</param>
        /// <param name="wv">take actual value or take set value</param>
        /// <returns>a task the limit switch</returns>
        private async Task<PositionLimitSwitchType> GetLimitSwitchFromPara(IDriveTree drvTree
            , List<ParaData> _parameters
            , int nChn
            , PositionLimitSwitchTypeDirection direction
            , int nSwitchNr
            , WhichValue wv)
        {
            // Only DMInverterChannelType items are handled; any other tree item, or a null
            // parameter list, makes the method return null.
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                // The switch number is appended to each property name constant to pick the
                // parameter set. TrySetLimitSwitchParameter picks its set by direction, with
                // suffix 0 for positive and 1 for negative.
                string strN = nSwitchNr.ToString();
                // Without the configuration item no switch object is built at all. The input
                // number and reaction items are only read once the configuration says a switch
                // exists.
                SoEDataItem sercosItemP = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.LimitSwitch_Configuration_n + strN) as SoEDataItem;
                if (sercosItemP != null)
                {
                    // The switch is created with its direction before any value is read, so
                    // anything the parameters fail to supply keeps the default NewLimitSwitchType
                    // gave it.
                    PositionLimitSwitchType limitSwitch = DriveLogic.NewLimitSwitchType(drvTree.GetRootDMDrive(), direction);
                    // Reads the configuration code for this channel, taking the actual or the set
                    // value as wv says. A null result skips all further reads, but the switch is
                    // still returned.
                    double? tryResult = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, sercosItemP, wv);
                    if (tryResult.HasValue)
                    {
                        // The cast truncates the double, so 1.0 becomes 1. Code 0 means no switch,
                        // 1 means normally closed, and any other number means normally open; for
                        // example, 2 gives NormallyOpen.
                        int actionMode = (int)tryResult.Value;
                        if (actionMode == 0)
                        {
                            limitSwitch.Configuration = PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
                        }
                        else
                        {
                            // TrySetLimitSwitchParameter writes 1 for NormallyClosed and 2 for
                            // NormallyOpen, so a value written there reads back as the same
                            // configuration here.
                            limitSwitch.Configuration = (actionMode == 1) ? PositionLimitSwitchTypeConfiguration.NormallyClosed : PositionLimitSwitchTypeConfiguration.NormallyOpen;
                            //2. Determine Input Number
                            SoEDataItem sercosItemInputNumber = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.LimitSwitch_InputNumber_n + strN) as SoEDataItem;
                            if (sercosItemInputNumber != null)
                            {
                                double? inputNumberTry = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, sercosItemInputNumber, wv, false);
                                if (inputNumberTry.HasValue)
                                {
                                    // The input number is stored as read, with no range check. If
                                    // the item or its value is missing, InputNo keeps its default.
                                    int inputNumber = (int)inputNumberTry.Value;
                                    limitSwitch.InputNo = inputNumber;
                                }
                            }

                            // The reaction is read independently of the input number, so a missing
                            // input item does not prevent it.
                            SoEDataItem sercosItemReaction = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.LimitSwitch_Reaction_n + strN) as SoEDataItem;
                            if (sercosItemReaction != null)
                            {
                                double? reactionTry = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, sercosItemReaction, wv, false);
                                if (reactionTry.HasValue)
                                {
                                    int reaction = (int)reactionTry.Value;
                                    // Code 0 is an error stop, 1 a stop with warning and 2 an axis
                                    // halt with warning. Other codes leave the default reaction
                                    // untouched, and the setter writes these same codes back.
                                    if (reaction == 0)
                                    {
                                        limitSwitch.Reaction = PositionLimitSwitchTypeReaction.EStopwithanerror;
                                    }
                                    else if (reaction == 1)
                                    {
                                        limitSwitch.Reaction = PositionLimitSwitchTypeReaction.EStopwithawarning;
                                    }
                                    else if (reaction == 2)
                                    {
                                        limitSwitch.Reaction = PositionLimitSwitchTypeReaction.Axishaltwithawarning;
                                    }
                                }
                            }
                        }

                    }
                    // Returned whenever the configuration item exists, even if its value could not
                    // be read. A non-null result therefore does not by itself mean the parameters
                    // held a value.
                    return limitSwitch;
                }

            }
            return null;
        }

        /// <summary>
        /// Try to apply the limit switch into related parameters
        /// </summary>
        /// <param name="drvTree">The Privalix drive tree item</param>
        /// <param name="_parameters">startuplist parameter list</param>
        /// <param name="positionLimitSwitchType">The limit switch value</param>
        /// <returns></returns>
        private VerifyResult TrySetLimitSwitchParameter(IDriveTree drvTree
            , List<ParaData> _parameters
            , PositionLimitSwitchType positionLimitSwitchType)
        {
            // Stays null unless a write throws. The first exception creates it and later ones
            // append their messages, one per line, so null at the end means no attempted write
            // threw.
            VerifyResult verifyRet = null;
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null && positionLimitSwitchType != null)
            {
                DMInverterChannelType dmInverterDriveType = (drvTree as DMInverterChannelType);
                int nChn = dmInverterDriveType.ChnId;
                // Suffix that selects the parameter set: 0 for any direction other than Negative,
                // 1 for Negative. For example, a Negative switch writes the items whose names end
                // in 1.
                string strP = "0";
                if (positionLimitSwitchType.Direction == PositionLimitSwitchTypeDirection.Negative)
                {
                    strP = "1";
                }
                // Counts the writes SetDisplayValue accepted; the startup list is only touched
                // when at least one write succeeded.
                int setValCount = 0;
                List<SoEData> targetSoeList = new List<SoEData>(); // target soe list to save to _initcmd.xml

                // Each of the three items is optional. A missing item is skipped without an error,
                // and the remaining items are still written.
                SoEDataItem soedataitemConfig = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.LimitSwitch_Configuration_n + strP) as SoEDataItem;
                if (soedataitemConfig != null)
                {
                    // Maps NormallyClosed to 1 and NormallyOpen to 2; anything else, including
                    // NoLimitSwitch, stays 0.
                    int setValue = 0;
                    if (positionLimitSwitchType.Configuration == PositionLimitSwitchTypeConfiguration.NormallyClosed)
                    {
                        setValue = 1;
                    }
                    else if (positionLimitSwitchType.Configuration == PositionLimitSwitchTypeConfiguration.NormallyOpen)
                    {
                        setValue = 2;
                    }
                    try
                    {
                        // Writes the set value for this channel as text in the current culture. A
                        // false return is not treated as an error; it just leaves the item out of
                        // the list and the count.
                        bool ret = soedataitemConfig.SetDisplayValue(nChn, WhichValue.SetValue, setValue.ToString(), TcLogic.CurrentCulture, false);
                        if (ret)
                        {
                            // Adds the item's top-level parameter only when no listed entry has
                            // the item's index, so the same parameter is not queued twice for an
                            // init command.
                            if (targetSoeList.FirstOrDefault(s => s.Index == soedataitemConfig.Index) == null)
                            {
                                targetSoeList.Add(soedataitemConfig.GetTopPara() as SoEData);
                            }
                            setValCount++;
                        }
                    }
                    catch (Exception exErr)
                    {
                        // An exception does not stop the later writes; it only marks the result
                        // invalid and records the message.
                        if (verifyRet == null)
                        {
                            verifyRet = new VerifyResult();
                        }
                        verifyRet.IsValid = false;
                        verifyRet.ErrMessage = verifyRet.ErrMessage + exErr.Message + "\r\n";
                    }
                }

                // The input number is written unchanged, even when the switch is configured as
                // NoLimitSwitch.
                SoEDataItem soedataitemSource = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.LimitSwitch_InputNumber_n + strP) as SoEDataItem;
                if (soedataitemSource != null)
                {
                    int setValue = positionLimitSwitchType.InputNo;
                    try
                    {
                        bool ret = soedataitemSource.SetDisplayValue(nChn, WhichValue.SetValue, setValue.ToString(), TcLogic.CurrentCulture, false);
                        if (ret)
                        {
                            if (targetSoeList.FirstOrDefault(s => s.Index == soedataitemSource.Index) == null)
                            {
                                targetSoeList.Add(soedataitemSource.GetTopPara() as SoEData);
                            }
                            setValCount++;
                        }
                    }
                    catch (Exception exErr)
                    {
                        if (verifyRet == null)
                        {
                            verifyRet = new VerifyResult();
                        }
                        verifyRet.IsValid = false;
                        verifyRet.ErrMessage = verifyRet.ErrMessage + exErr.Message + "\r\n";
                    }
                }

                SoEDataItem soedataitemReaction = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.LimitSwitch_Reaction_n + strP) as SoEDataItem;
                if (soedataitemReaction != null)
                {
                    // Maps EStopwithawarning to 1 and Axishaltwithawarning to 2; anything else,
                    // including EStopwithanerror, is written as 0.
                    int setValue = 0;
                    if (positionLimitSwitchType.Reaction == PositionLimitSwitchTypeReaction.EStopwithawarning)
                    {
                        setValue = 1;
                    }
                    else if (positionLimitSwitchType.Reaction == PositionLimitSwitchTypeReaction.Axishaltwithawarning)
                    {
                        setValue = 2;
                    }
                    try
                    {
                        bool ret = soedataitemReaction.SetDisplayValue(nChn, WhichValue.SetValue, setValue.ToString(), TcLogic.CurrentCulture, false);
                        if (ret)
                        {
                            if (targetSoeList.FirstOrDefault(s => s.Index == soedataitemReaction.Index) == null)
                            {
                                targetSoeList.Add(soedataitemReaction.GetTopPara() as SoEData);
                            }
                            setValCount++;
                        }
                    }
                    catch (Exception exErr)
                    {
                        if (verifyRet == null)
                        {
                            verifyRet = new VerifyResult();
                        }
                        verifyRet.IsValid = false;
                        verifyRet.ErrMessage = verifyRet.ErrMessage + exErr.Message + "\r\n";
                    }
                }
                // The startup list changes only if no write threw and at least one succeeded.
                // After an exception, values already set in memory stay set, but no init command
                // is created or removed.
                if (verifyRet == null && setValCount > 0)
                {
                    // Init commands are removed only when this switch is NoLimitSwitch and the
                    // opposite switch is missing or also NoLimitSwitch. Example: negative set to
                    // NoLimitSwitch while positive is NormallyClosed gives bRemove false, so the
                    // negative items are kept as init commands with code 0.
                    bool bRemove = positionLimitSwitchType.Configuration == PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
                    // Hide parameters, if another limit witch is 'NoLimitSwitch'
                    PositionLimitSwitchTypeDirection anotherLimitSwitchDir = positionLimitSwitchType.Direction == PositionLimitSwitchTypeDirection.Negative ? PositionLimitSwitchTypeDirection.Positive : PositionLimitSwitchTypeDirection.Negative;
                    // The opposite switch is taken from the channel's stored PositionLimitSwitch
                    // list, not from the parameters, so that list decides whether removal happens.
                    PositionLimitSwitchType anotherLimitSwitch = dmInverterDriveType.PositionLimitSwitch.FirstOrDefault(l => l.Direction == anotherLimitSwitchDir);
                    if (anotherLimitSwitch != null && anotherLimitSwitch.Configuration != PositionLimitSwitchTypeConfiguration.NoLimitSwitch)
                    {
                        bRemove = false;
                    }
                    // Counts real changes only: removals that returned an entry, and ensures that
                    // created or updated one. Unchanged init commands do not count.
                    int saveCount = 0;
                    foreach (SoEData item in targetSoeList)
                    {
                        if (bRemove)
                        {
                            if (TcLogic.Startuplist.RemoveSoEInitCmd(nChn, item) != null)
                            {
                                saveCount++;
                            }
                        }
                        else
                        {
                            Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> rerItem = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, item, dmInverterDriveType.IsChnDisabled);
                            if (rerItem.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || rerItem.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                saveCount++;
                            }
                        }
                    }

                    if (saveCount > 0)
                    {
                        // Saved once, after all items are handled, and only when at least one init
                        // command changed.
                        TcLogic.SaveStartuplist(false, false);
                    }
                }
            }

            return verifyRet;
        }

        #endregion

        #region diagnostic output related

        /// <summary>
        /// Reads the diagnostic output set values from the parameters and stores them on the
        /// channel. When nothing can be read, the channel's DiagnosticOutput is left as it was.
        /// </summary>
        private async Task UpdateDiagnosticOutputFromPara(IDriveTree drvTree
            , List<ParaData> _parameters)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                int nChn = dmChannel.ChnId;

                // Always reads set values, never actual values.
                DiagnosticOutputType diagnosticOutputType = await GetDiagnosticOutputFromPara(drvTree, _parameters, nChn, WhichValue.SetValue);
                if (diagnosticOutputType != null)
                {
                    // A missing model is replaced by the new object. An existing one is updated
                    // field by field, so any holder of that object sees the new values.
                    if (dmChannel.DiagnosticOutput == null)
                    {
                        dmChannel.DiagnosticOutput = diagnosticOutputType;
                    }
                    else
                    {
                        dmChannel.DiagnosticOutput.Configuration = diagnosticOutputType.Configuration;
                        dmChannel.DiagnosticOutput.OutputNumber = diagnosticOutputType.OutputNumber;
                        dmChannel.DiagnosticOutput.SetOutputOnError = diagnosticOutputType.SetOutputOnError;
                        dmChannel.DiagnosticOutput.SetOutputOnWarning = diagnosticOutputType.SetOutputOnWarning;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a DiagnosticOutputType from the eConfig, nOutputNo, nOutputOnC1D and nOutputOnC2D
        /// sub items of P-0-0315. Returns null when eConfig is missing or unreadable; otherwise it
        /// fills only the fields whose items and values are present.
        /// </summary>
        private async Task<DiagnosticOutputType> GetDiagnosticOutputFromPara(IDriveTree drvTree
            , List<ParaData> _parameters
            , int nChn
            , WhichValue wv)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                SoEDataItem sercosItemP = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0315"), "eConfig");
                if (sercosItemP != null)
                {
                    double? tryResult = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, sercosItemP, wv, true);
                    if (tryResult.HasValue)
                    {
                        DiagnosticOutputType diagnosticOutputType = new DiagnosticOutputType();
                        
                        // Code 0 gives NoOutput and skips the other items, and code 1 gives
                        // HighActive. Any other non-zero code keeps the default Configuration but
                        // still reads the other items.
                        int actionMode = (int)tryResult.Value;
                        if (actionMode == 0)
                        {
                            diagnosticOutputType.Configuration = DiagnosticOutputTypeConfigration.NoOutput;
                        }
                        else
                        {
                            // Show, AX5000 only supports to set 'DO7'
                            if(actionMode == 1)
                            {
                                diagnosticOutputType.Configuration = DiagnosticOutputTypeConfigration.HighActive;
                            }
                            // The output number and the two flags are read only when the
                            // configuration is non-zero.
                            SoEDataItem sercosItemOutputNo = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0315"), "nOutputNo");
                            if (sercosItemOutputNo != null)
                            {
                                double? nOutputNoTry = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, sercosItemOutputNo, wv, false);
                                if (nOutputNoTry.HasValue)
                                {
                                    // Only output 7 is accepted. Any other number leaves
                                    // OutputNumber unset; for example, a read value of 5 is
                                    // dropped.
                                    if (nOutputNoTry.Value == 7)
                                    {
                                        diagnosticOutputType.OutputNumber = (int)nOutputNoTry.Value;
                                    }
                                }
                            }
                            SoEDataItem sercosItemShowErr = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0315"), "nOutputOnC1D");
                            if (sercosItemShowErr != null)
                            {
                                double? nOutputOnC1DTry = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, sercosItemShowErr, wv, false);
                                if (nOutputOnC1DTry.HasValue)
                                {
                                    // A flag counts as set only for code 1; 0 or any other value
                                    // gives false.
                                    diagnosticOutputType.SetOutputOnError = ((int)nOutputOnC1DTry.Value == 1);
                                }
                            }

                            SoEDataItem sercosItemShowWarn = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0315"), "nOutputOnC2D");
                            if (sercosItemShowWarn != null)
                            {
                                double? nOutputOnC2DTry = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, sercosItemShowWarn, wv, false);
                                if (nOutputOnC2DTry.HasValue)
                                {
                                    diagnosticOutputType.SetOutputOnWarning = ((int)nOutputOnC2DTry.Value == 1);
                                }
                            }
                        }
                        return diagnosticOutputType;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes a DiagnosticOutputType into the P-0-0315 sub items and keeps the startup list in
        /// step. It follows the same write, collect, check and save flow as
        /// TrySetLimitSwitchParameter.
        /// </summary>
        private VerifyResult TrySetDiagnosticOutputParameter(IDriveTree drvTree
            , List<ParaData> _parameters
            , DiagnosticOutputType diagnosticOutputType)
        {
            VerifyResult verifyRet = null;
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null && diagnosticOutputType != null)
            {
                DMInverterChannelType dmInverterDriveType = (drvTree as DMInverterChannelType);
                int nChn = dmInverterDriveType.ChnId;
                int setValCount = 0;
                List<SoEData> targetSoeList = new List<SoEData>(); // target soe list to save to _initcmd.xml

                SoEDataItem soedataitemConfig = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0315"), "eConfig");
                if (soedataitemConfig != null)
                {
                    // eConfig becomes 1 only for HighActive with output 7. HighActive with any
                    // other or no output number is written as 0, the same as NoOutput; for
                    // example, HighActive with OutputNumber 3 writes 0.
                    int setValue = 0;
                    if (diagnosticOutputType.Configuration == DiagnosticOutputTypeConfigration.HighActive) // High active
                    {
                        if (diagnosticOutputType.OutputNumber != null && diagnosticOutputType.OutputNumber == 7) // AX5000 only supports to set 'DO7'
                        {
                            setValue = 1;
                        }
                    } // Non Output
                    try
                    {
                        bool ret = soedataitemConfig.SetDisplayValue(nChn, WhichValue.SetValue, setValue.ToString(), TcLogic.CurrentCulture, false);
                        if (ret)
                        {
                            if (targetSoeList.FirstOrDefault(s => s.Index == soedataitemConfig.Index) == null)
                            {
                                targetSoeList.Add(soedataitemConfig.GetTopPara() as SoEData);
                            }
                            setValCount++;
                        }
                    }
                    catch (Exception exErr)
                    {
                        if (verifyRet == null)
                        {
                            verifyRet = new VerifyResult();
                        }
                        verifyRet.IsValid = false;
                        verifyRet.ErrMessage = verifyRet.ErrMessage + exErr.Message + "\r\n";
                    }
                }

                // nOutputNo is written only when a number is given, and then written unchanged. A
                // number other than 7 is written here even though eConfig was set to 0.
                if (diagnosticOutputType.OutputNumber != null)
                {
                    SoEDataItem soedataitemSource = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0315"), "nOutputNo");
                    if (soedataitemSource != null)
                    {
                        int setValue = diagnosticOutputType.OutputNumber.Value;
                        try
                        {
                            bool ret = soedataitemSource.SetDisplayValue(nChn, WhichValue.SetValue, setValue.ToString(), TcLogic.CurrentCulture, false);
                            if (ret)
                            {
                                if (targetSoeList.FirstOrDefault(s => s.Index == soedataitemSource.Index) == null)
                                {
                                    targetSoeList.Add(soedataitemSource.GetTopPara() as SoEData);
                                }
                                setValCount++;
                            }
                        }
                        catch (Exception exErr)
                        {
                            if (verifyRet == null)
                            {
                                verifyRet = new VerifyResult();
                            }
                            verifyRet.IsValid = false;
                            verifyRet.ErrMessage = verifyRet.ErrMessage + exErr.Message + "\r\n";
                        }
                    }
                }

                SoEDataItem soedataitemShowErr = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0315"), "nOutputOnC1D");
                if (soedataitemShowErr != null)
                {
                    // The nullable flag maps to 1 only when it is true; false or null writes 0.
                    int setValue = (diagnosticOutputType.SetOutputOnError == true) ? 1 : 0;
                    try
                    {
                        bool ret = soedataitemShowErr.SetDisplayValue(nChn, WhichValue.SetValue, setValue.ToString(), TcLogic.CurrentCulture, false);
                        if (ret)
                        {
                            if (targetSoeList.FirstOrDefault(s => s.Index == soedataitemShowErr.Index) == null)
                            {
                                targetSoeList.Add(soedataitemShowErr.GetTopPara() as SoEData);
                            }
                            setValCount++;
                        }
                    }
                    catch (Exception exErr)
                    {
                        if (verifyRet == null)
                        {
                            verifyRet = new VerifyResult();
                        }
                        verifyRet.IsValid = false;
                        verifyRet.ErrMessage = verifyRet.ErrMessage + exErr.Message + "\r\n";
                    }
                }

                SoEDataItem soedataitemShowWarn = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0315"), "nOutputOnC2D");
                if (soedataitemShowWarn != null)
                {
                    int setValue = (diagnosticOutputType.SetOutputOnWarning == true) ? 1 : 0;
                    try
                    {
                        bool ret = soedataitemShowWarn.SetDisplayValue(nChn, WhichValue.SetValue, setValue.ToString(), TcLogic.CurrentCulture, false);
                        if (ret)
                        {
                            if (targetSoeList.FirstOrDefault(s => s.Index == soedataitemShowWarn.Index) == null)
                            {
                                targetSoeList.Add(soedataitemShowWarn.GetTopPara() as SoEData);
                            }
                            setValCount++;
                        }
                    }
                    catch (Exception exErr)
                    {
                        if (verifyRet == null)
                        {
                            verifyRet = new VerifyResult();
                        }
                        verifyRet.IsValid = false;
                        verifyRet.ErrMessage = verifyRet.ErrMessage + exErr.Message + "\r\n";
                    }
                }

                if (verifyRet == null && setValCount > 0)
                {
                    // Unlike the limit switches, only this object's configuration decides.
                    // NoOutput removes the init commands of every written item, and anything else
                    // ensures them, including HighActive whose eConfig was written as 0.
                    bool bRemove = diagnosticOutputType.Configuration == DiagnosticOutputTypeConfigration.NoOutput;
                    int saveCount = 0;
                    foreach (SoEData item in targetSoeList)
                    {
                        if (bRemove)
                        {
                            if (TcLogic.Startuplist.RemoveSoEInitCmd(nChn, item) != null)
                            {
                                saveCount++;
                            }
                        }
                        else
                        {
                            Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> rerItem = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, item, dmInverterDriveType.IsChnDisabled);
                            if (rerItem.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || rerItem.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                saveCount++;
                            }
                        }
                    }
                    if (saveCount > 0)
                    {
                        TcLogic.SaveStartuplist(false, false);
                    }
                }
            }
            return verifyRet;
        }

        #endregion

        #region Sub Functions for advanced tuning
        /// <summary>
        /// Get a <see cref="DMCommandModel"/> class list from parameter list
        /// </summary>
        /// <param name="drvTree">The Privalix drive tree item</param>
        /// <param name="_parameters">startuplist parameter list</param>
        /// <returns>The <see cref="DMCommandModel"/> class list</returns>
        internal List<DMCommandModel> GetCommandModelList(IDriveTree drvTree
            , List<ParaData> _parameters)
        {
            // Returns null for null input. Otherwise it returns a list, possibly empty, with one
            // model per matching command parameter in list order.
            if(drvTree != null && _parameters != null)
            {
                List<DMCommandModel> dmCommandModelList = new List<DMCommandModel>();
                foreach (ParaData paraData in _parameters)
                {
                    SoEData soEData = paraData as SoEData;
                    // Each entry is treated as SoEData. The filter keeps command parameters in
                    // group 100, except the two advanced tuning IDNs, and skips a parameter that
                    // already has a model.
                    if (soEData.IDN != IDN_Advancedtuning 
                        && soEData.IDN != IDN_AnalysisAdvancedtuningAccess
                        && soEData.Groups.FirstOrDefault(g => g.Enum == 100L) != null
                        && soEData.AttributeInFile != null 
                        && soEData.AttributeInFile.IsCommand
                        && dmCommandModelList.FirstOrDefault(c => c.CommandPara == soEData) == null)
                    {
                        // The command parameter also serves as its own status parameter, and the
                        // action label is its IDN followed by its name.
                        DMCommandModel dmCommandModel = new DMCommandModel() {
                            CommandPara = soEData, 
                            CommandStatusPara = soEData,
                            ActionName = $"{soEData.IDN}: {soEData.Name}"
                        };
                        // Related IDNs become the configuration list, looked up by index in the
                        // same parameter list; indices that are not found are skipped without
                        // error.
                        if (soEData.RelatedIdns != null && soEData.RelatedIdns.Count > 0)
                        {
                            dmCommandModel.ConfigParaList = new List<ParaData>();
                            foreach (int nIndex in soEData.RelatedIdns)
                            {
                                SoEData item = _parameters.FirstOrDefault(p => p.Index == nIndex) as SoEData;
                                if (item != null)
                                {
                                    dmCommandModel.ConfigParaList.Add(item);
                                }
                            }
                            // If any configuration parameter has a password protection level above
                            // 0, the password parameter is appended once, unless it is already in
                            // the list.
                            if (dmCommandModel.ConfigParaList.FirstOrDefault(p => (p as SoEData).PwdProtectionLevel > 0) != null) 
                            {
                                if (dmCommandModel.ConfigParaList.FirstOrDefault(p => p.Index == SoE.SERCOS_PASSWORDPARA_INDEX) == null)
                                {
                                    SoEData item = LookupSoEDataItem(_parameters, SoE.SERCOS_PASSWORDPARA_INDEX) as SoEData;
                                    if (item != null)
                                    {
                                        dmCommandModel.ConfigParaList.Add(item);
                                    }
                                }
                            }
                        }
                        dmCommandModelList.Add(dmCommandModel);
                    }
                }
                return dmCommandModelList;
            }
            return null;
        }

        /// <summary>
        /// Starts or stops a drive command by writing 3 (start) or 0 (stop) to its set value, then
        /// sends it in one of three ways chosen by index. Returns null when TcLogic is null, the
        /// parameter is not SoEData or the value cannot be set.
        /// </summary>
        internal async Task<VerifyResult> ExecuteDriveCommand(ParaData paraData, int? channelNr, bool bStartOrStopCommand)
        {
            if (TcLogic != null && paraData is SoEData)
            {
                SoEData soeDataCmd = paraData as SoEData;
                string strValue = bStartOrStopCommand ? "3" : "0";
                // A missing channel number means channel 0 for the value write, while channelNr
                // itself is passed on to the download and commit calls unchanged.
                int nChn = channelNr.HasValue ? channelNr.Value : 0;
                bool bSetDisplayValue = soeDataCmd.SetDisplayValue(nChn, WhichValue.SetValue, strValue, TcLogic.CurrentCulture, true);
                if (bSetDisplayValue)
                {
                    // Indices 170 and 139 are only downloaded; their state is not polled.
                    if (soeDataCmd.Index == 170 || soeDataCmd.Index == 139) // Custom config commands
                    {
                        return await TcLogic.DownloadParameter(soeDataCmd, channelNr, false, false);
                    }
                    else if(soeDataCmd.Index == SoE.GetIDNfromStr(IDN_Advancedtuning)) // IDN_Advancedtuning:S-0-0100 => Advanced tuning
                    {
                        // Download
                        VerifyResult verifyRet = await TcLogic.DownloadParameter(soeDataCmd, channelNr, false, false);
                        // A failed download is returned at once; a successful start goes on to
                        // wait for the drive.
                        if (verifyRet.IsValid)
                        {
                            // Stopping advanced tuning falls through and returns null.
                            if (bStartOrStopCommand)
                            {
                                //4. Wait the command
                                verifyRet = await WaitForReady(nChn, soeDataCmd, 300); // 300s timeout

                                //5, Set zero and download
                                if (soeDataCmd.SetDisplayValue(nChn, WhichValue.SetValue, "0", TcLogic.CurrentCulture, true))
                                {
                                    // The command is reset to 0 and downloaded whatever the wait
                                    // produced, and this download's result is discarded. Example:
                                    // a timeout after 300 s still resets the command before the
                                    // timeout error is returned.
                                    await TcLogic.DownloadParameter(soeDataCmd, channelNr, false, false);
                                }
                                return verifyRet;
                            }
                        }
                        else
                        {
                            return verifyRet;
                        }
                    }
                    else
                    {
                        // All other commands go through CommitSoECommand with the start/stop flag.
                        return await TcLogic.CommitSoECommand(nChn, soeDataCmd, bStartOrStopCommand);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Polls the command state every 500 ms until it leaves the processing state or
        /// nTimeOutSeconds have passed since the call. Returns null only when soeDataCmd is null.
        /// </summary>
        private async Task<VerifyResult> WaitForReady(int nChn, SoEData soeDataCmd, int nTimeOutSeconds)
        {
            VerifyResult verifyRet = null;
            if (soeDataCmd != null)
            {
                DateTime dtStart = DateTime.Now;

                //6. Loop 
                int nRetries = 1;
                // nRetries grows by one each time the command is still processing, which keeps the
                // loop running, so it ends only through a return. Trace: retries 0 and nRetries 1;
                // status 7 sets nRetries to 2 and waits; retries 1 is still below 2, so it polls
                // again.
                for (int retries = 0; retries < nRetries; retries++)
                {
                    TimeSpan duration = DateTime.Now - dtStart;
                    // The timeout is checked before each poll, so it is only noticed after the
                    // preceding poll and its 500 ms delay.
                    if (duration.TotalSeconds > nTimeOutSeconds) // Over nTimeOutSeconds seconds
                    {
                        // The timeout is reported as information and also returned as an invalid
                        // result.
                        WriteReport($"Waiting for '{soeDataCmd.IDN}' has a timeout of {nTimeOutSeconds} s.", ReportType.Information, null);
                        verifyRet = new VerifyResult()
                        {
                            IsValid = false,
                            ErrMessage = $"Waiting for '{soeDataCmd.IDN}' has a timeout of {nTimeOutSeconds} s."
                        };
                        return verifyRet;
                    }
                    else
                    {
                        SercosStatusInfo status = await TcLogic.GetSoECommandState(nChn, soeDataCmd);
                        if (status != null)
                        {
                            // Status 7 is treated as still processing; any other status ends the
                            // wait, and only 3 counts as success. Example: status 5 returns an
                            // invalid result that names the IDN and status 5.
                            if (status.Status != 7) // Not processing
                            {
                                verifyRet = new VerifyResult()
                                {
                                    IsValid = (status.Status == 3)
                                };
                                if(verifyRet.IsValid == false)
                                {
                                    verifyRet.ErrMessage = $"Excute the command '{soeDataCmd.IDN}' has an status '{status.Status}'";
                                }
                                return verifyRet;
                            }
                            // Wait the command is processing 
                            nRetries++;
                        }
                        else // Faield to get status
                        {
                            // A null state is treated as a failure at once, without a retry.
                            verifyRet = new VerifyResult()
                            {
                                IsValid = false,
                                ErrMessage = $"Failed to get the status for the command '{soeDataCmd.IDN}'"
                            };
                            return verifyRet;
                        }
                    }
                    if (nRetries > 1)
                    {
                        await Task.Delay(500);
                    } 
                }
                
            }
            return verifyRet;
        }

        /// <summary>
        /// Builds the model for the advanced tuning command S-0-0100 of a channel, with tunable
        /// inputs and result rows filled from the channel's stored tuning output. Returns null when
        /// the channel, its first block or the command parameter is missing.
        /// </summary>
        internal DMCommandModel GetAdvancedTuningCommandModel(IDriveTree drvTree
            , List<ParaData> _parameters)
        {
            DMInverterChannelType dmChannel = drvTree as DMInverterChannelType;
            if (drvTree != null && _parameters != null && dmChannel != null && dmChannel.Block != null && dmChannel.Block[0] != null)
            {
                int nChn = dmChannel.ChnId;
                DMAdvancedTuningOutputModel advTuningOutputModel = null;
                // The first block's tuning output is created on demand, so this call can change
                // the channel. After it, advTuningOutputModel refers to that block's object.
                if (dmChannel.Block[0].AdvancedTuningOutput == null)
                {
                    dmChannel.Block[0].AdvancedTuningOutput = new DMAdvancedTuningOutputModel();
                }
                advTuningOutputModel = dmChannel.Block[0].AdvancedTuningOutput;

                SoEData taskCommandSoE = _parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr(IDN_Advancedtuning)) as SoEData; // S-0-0100: 'Advanced tuning'
                if (taskCommandSoE != null)
                {
                    DMCommandModel dmCommand = new DMCommandModel
                    {
                        WarningBeforeExecution = Strings.Attention_During_this_process_,  // "Attention: During this process, the drive locks!!! The locked drive can not be operated or unlocked until End of the command is displayed and the command is finished by resetting the control bit 0 #B0 (Execute command)."
                        CommandPara = taskCommandSoE, // S-0-0100: 'Advanced tuning'
                        CommandStatusPara = taskCommandSoE,
                        ActionName = $"{taskCommandSoE.IDN}: {Strings.Advanced_tuning_pc}" // 'Advanced tuning' (PC)
                    };
                    // Configuration and results are added only when the related IDNs include the
                    // configuration/result parameter and that parameter is in the list. Otherwise
                    // the model has no ConfigParaList, target list or results.
                    if (taskCommandSoE.RelatedIdns != null && taskCommandSoE.RelatedIdns.Count > 0)
                    {
                        int nIndex = SoE.GetIDNfromStr(IDN_Advancedtuning_Config_Result);
                        if(taskCommandSoE.RelatedIdns.Contains(nIndex)) 
                        {
                            // Get IDNA S-0-0099)
                            SoEData p = _parameters.FirstOrDefault(para => para.Index == nIndex) as SoEData;
                            if (p != null)
                            {
                                dmCommand.ConfigParaList = new List<ParaData>();
                                dmCommand.DMCommandTargetItemList = new List<DMCommandTargetItem>();
                                if (p.Items != null)
                                {
                                    // Update Items
                                    foreach(ParaData _item in p.Items)
                                    {
                                        // Only leaf sub items become inputs, and nested items are
                                        // not descended into. Items whose name contains "version"
                                        // in any case, or starts with "nRsvd", are skipped.
                                        if(_item.Items == null || _item.Items.Count == 0)
                                        {
                                            if (!_item.Name.ToLower().Contains("version") && !_item.Name.StartsWith("nRsvd", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                dmCommand.ConfigParaList.Add(_item);
                                            }
                                        }
                                    }
                                }

                                // Calculate results
                                dmCommand.Results = new List<DMCommandResultItem>();
                                // eMechType => 'Identified mechnic system'
                                string sValue = (advTuningOutputModel != null) ? advTuningOutputModel.IdentifiedStructure.GetDescription() : string.Empty;
                                // Each result row pairs a key, a label, a value formatted in the
                                // current culture and this channel's unit of the parameter. The
                                // mechanic system row has no unit.
                                dmCommand.Results.Add(new DMCommandResultItem("mechanicSystem", Strings.Identified_mechanic_system, sValue, ""));
                                //nJmechTotalOut => Total inertia or mass related to motor
                                SoEDataItem sercosItemTotalInertia = GetParamterPerDMPropName(drvTree, _parameters, "LoadInertiaMass") as SoEDataItem;
                                //nJmotor1st => Motor inertia
                                SoEDataItem sercosItemMotorInertia = GetParamterPerDMPropName(drvTree, _parameters, "MotorInertiaMass") as SoEDataItem;
                                // The inertia row needs both the total and the motor inertia
                                // parameters, because its target item carries the motor inertia as
                                // SubtractParaData. Its value is not taken over by default.
                                if (sercosItemTotalInertia != null && sercosItemMotorInertia != null)
                                {
                                    sValue = (advTuningOutputModel != null) ? advTuningOutputModel.TotalInertiaMass.ToString(TcLogic.CurrentCulture) : string.Empty;
                                    DMCommandResultItem resultItem = new DMCommandResultItem("LoadInertiaMass", Strings.Total_inertia_or_mass_related_, sValue, sercosItemTotalInertia.GetChnUnit(nChn));
                                    if (dmCommand.Results != null)
                                    {
                                        dmCommand.Results.Add(resultItem);
                                    }
                                    dmCommand.DMCommandTargetItemList.Add(new DMCommandTargetItem()
                                    {
                                        TargetParaData = sercosItemTotalInertia,
                                        SubtractParaData = sercosItemMotorInertia,
                                        ResultItem = resultItem,
                                        ShouldTakeOverAsDefault = false,
                                        TakeOverInfo = Strings.Load_inertiamass_affects_veloc,// 'Load inertiamass' affects velocitythe loop bandwidth calculation and the offered acceleration for the subsequent position-controlled commands
                                    });
                                }

                                //nGvelLoopKp => Suggested velocity loop proportional gain
                                SoEDataItem sercosItemKPValue = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Kp") as SoEDataItem;
                                // The velocity Kp, velocity Tn and position Kv rows each appear
                                // only if their parameter is found, and each is marked to be taken
                                // over by default.
                                if (sercosItemKPValue != null)
                                {
                                    sValue = (advTuningOutputModel != null) ? advTuningOutputModel.SuggestedKp.ToString(TcLogic.CurrentCulture) : string.Empty;
                                    DMCommandResultItem resultItem = new DMCommandResultItem("VelocityControl_Kp", Strings.Suggested_velocity_loop_propor, sValue, sercosItemKPValue.GetChnUnit(nChn));
                                    if (dmCommand.Results != null)
                                    {
                                        dmCommand.Results.Add(resultItem);
                                    }
                                    dmCommand.DMCommandTargetItemList.Add(new DMCommandTargetItem()
                                    {
                                        TargetParaData = sercosItemKPValue,
                                        ResultItem = resultItem,
                                        ShouldTakeOverAsDefault = true,
                                    });
                                }

                                //nGvelLoopTn => Suggested velocity loop integral action time
                                SoEDataItem sercosItemTnValue = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Tn") as SoEDataItem;
                                if (sercosItemTnValue != null)
                                {
                                    sValue = (advTuningOutputModel != null) ? advTuningOutputModel.SuggestedTn.ToString(TcLogic.CurrentCulture) : string.Empty;
                                    DMCommandResultItem resultItem = new DMCommandResultItem("VelocityControl_Tn", Strings.Suggested_velocity_loop_integr, sValue, sercosItemTnValue.GetChnUnit(nChn));
                                    if (dmCommand.Results != null)
                                    {
                                        dmCommand.Results.Add(resultItem);
                                    }
                                    dmCommand.DMCommandTargetItemList.Add(new DMCommandTargetItem()
                                    {
                                        TargetParaData = sercosItemTnValue,
                                        ResultItem = resultItem,
                                        ShouldTakeOverAsDefault = true,
                                    });
                                }

                                //nGposLoopKv => Suggested position loop Kvfactor
                                SoEDataItem sercosItemKvValue = GetParamterPerDMPropName(drvTree, _parameters, "PositionControl_Kv") as SoEDataItem;
                                if (sercosItemKvValue != null)
                                {
                                    sValue = (advTuningOutputModel != null) ? advTuningOutputModel.SuggestedKv.ToString(TcLogic.CurrentCulture) : string.Empty;
                                    DMCommandResultItem resultItem = new DMCommandResultItem("PositionControl_Kv", Strings.Suggested_position_loop_Kvfact, sValue, sercosItemKvValue.GetChnUnit(nChn));
                                    if (dmCommand.Results != null)
                                    {
                                        dmCommand.Results.Add(resultItem);
                                    }
                                    dmCommand.DMCommandTargetItemList.Add(new DMCommandTargetItem()
                                    {
                                        TargetParaData = sercosItemKvValue,
                                        ResultItem = resultItem,
                                        ShouldTakeOverAsDefault = true,
                                    });
                                }
                            }
                        }
                    }
                    // Returned even when no configuration or results were attached.
                    return dmCommand;
                }
            }
            return null;
        }

        #endregion

        #endregion
    }
}
