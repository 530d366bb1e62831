/*
 * Keeps the process data and scope setup of an AX8000 drive channel in step with its parameters,
 * and works out slot group names and index offsets for the drive's other channel.
 * ModifyProcessDataDueToOperationMode reads each operation mode parameter of a channel and
 * collects index/subindex pairs to add or remove, using AddToIndexSubIndexList and
 * CheckIn1ThenAddTo2IndexSubIndexList. It then applies those pairs to TcLogic.ProcessData and
 * saves. GetDriveScopeChartWrapper and EnsureNcScopeChartWrapper follow the same order: refresh
 * process data from the offline parameter list with index types 2 and 3, edit entries, then save
 * only if something changed. Per-channel state lives in dmDriveScopeChartWrapperList and
 * dicChnCoeAxisState, and both are reused across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using NameType = CalreTra.TcBaseData.NameType;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Modify the process data entries when the operation mode is changed, avoid the process data outdated, or the privalix TC Drive Manager should restart again
        /// </summary>
        /// <param name="drvChannel">TreeItem of DMChannel</param>
        /// <param name="mode">Determin which meaning it's for</param>
        private int ModifyProcessDataDueToOperationMode(DMInverterChannelType drvChannel, ModifyProcessDataModedOnOperationmodeChanged mode)
        {
            // Counts the process data entries that were actually removed or added. It stays 0 when
            // drvChannel is null, no operation mode parameters are found, ProcessData is null, or
            // no change is counted.
            int nEntriesUpdated = 0;

            if (drvChannel != null)
            {
                // ChnId selects the per-channel copy of each object: every channel-specific index
                // below is base + 0x800 * ChnId, so for channel 1 the ControlWord index 0x6040
                // becomes 0x6840.
                int nChannel = drvChannel.ChnId;
                // The same offline parameter list is used to read the operation modes and, at the
                // end, to check that each pair to add exists as a parameter.
                List<ParaData> parameters = TcLogic.GetOfflineParameterlist();
                // Each tuple pairs an operation mode parameter with a flag; a false flag marks a
                // parameter outside the offline startup list. A null result leaves the process
                // data untouched.
                List<Tuple<ParaData, bool>> listOperationModes = GetOperationModeParameters(drvChannel, parameters);
                if (listOperationModes != null)
                {
                    // These seven base pairs are requested whatever the operation modes are, so
                    // listToAdd is never empty after this block.
                    List<Tuple<int, int>> listToAdd = new List<Tuple<int, int>>(); //Index and subindex to add
                    listToAdd.Add(new Tuple<int, int>(0x6040 + (0x800 * nChannel), 0)); //ControlWord
                    listToAdd.Add(new Tuple<int, int>(0x607A + (0x800 * nChannel), 0)); //SETPOS
                    // Unlike the other entries, index 0x2C00 gets no channel offset, so every
                    // channel requests the same pair.
                    listToAdd.Add(new Tuple<int, int>(0x2C00, 1)); //MOTION
                    listToAdd.Add(new Tuple<int, int>(0x6041 + (0x800 * nChannel), 0)); //StatusWord
                    listToAdd.Add(new Tuple<int, int>(0x6064 + (0x800 * nChannel), 0));
                    // Computed once so that subindexes 2 and 3 and the later Compact checks all
                    // use the same channel offset.
                    int nIndex605E = (0x605E + (0x800 * nChannel));
                    listToAdd.Add(new Tuple<int, int>(nIndex605E, 2));
                    listToAdd.Add(new Tuple<int, int>(nIndex605E, 3));

                    // Mode-dependent indexes, precomputed with the channel offset; they reach
                    // listToAdd only if a configured mode needs them.
                    int nIndex60FF = 0x60FF + (0x800 * nChannel);
                    int nIndex60F4 = 0x60F4 + (0x800 * nChannel);
                    int nIndex606C = 0x606C + (0x800 * nChannel);
                    int nIndex6071 = 0x6071 + (0x800 * nChannel);
                    int nIndex6077 = 0x6077 + (0x800 * nChannel);
                    int nIndex60C8 = 0x60C8 + (0x800 * nChannel);
                    int nIndex60C9 = 0x60C9 + (0x800 * nChannel);
                    int nIndex60EA = 0x60EA + (0x800 * nChannel);
                    int nIndex60E4 = 0x60E4 + (0x800 * nChannel);

                    // Counts parameters outside the startup list whose set value reads as 0; it
                    // decides below whether 0x6060 and 0x6061 are removed.
                    int nCountNotIncluded = 0;
                    int nIndex6060 = 0x6060 + (0x800 * nChannel);
                    int nIndex6061 = 0x6061 + (0x800 * nChannel);
                    for (int i = 0; i < listOperationModes.Count; i++)
                    {
                        var tupleOm = listOperationModes[i];
                        // Reads the configured set value, not the actual value, in the current
                        // culture. A parameter without a readable value is skipped completely,
                        // including the startup list check below.
                        var dOm = ((CoEData)tupleOm.Item1).TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                        if (dOm.HasValue)
                        {
                            // The double is cast to int, so 9.0 becomes 9 and matches the CSV
                            // branch.
                            int nOmValue = (int)dOm.Value;
                            // Stores the mode on the channel under position i of
                            // listOperationModes, so the order of that list decides where each
                            // mode is kept.
                            drvChannel.SetOpeartionMode(i, nOmValue);
                            // AddToIndexSubIndexList skips pairs already present, so an entry
                            // shared by several modes is added once; for example CSP and CSV both
                            // request 0x60FF.
                            if (nOmValue == 8) //CSP (or open-loop in PV mode)
                            {
                                AddToIndexSubIndexList(listToAdd, nIndex60FF, 0);
                                AddToIndexSubIndexList(listToAdd, nIndex60F4, 0);
                            }
                            else if (nOmValue == 9) //CSV
                            {
                                AddToIndexSubIndexList(listToAdd, nIndex60FF, 0);
                                AddToIndexSubIndexList(listToAdd, nIndex606C, 0);
                            }
                            else if (nOmValue == 10) //CST
                            {
                                AddToIndexSubIndexList(listToAdd, nIndex6071, 0);
                                AddToIndexSubIndexList(listToAdd, nIndex6077, 0);
                                AddToIndexSubIndexList(listToAdd, nIndex60C8, 0);
                                AddToIndexSubIndexList(listToAdd, nIndex60C9, 0);
                            }
                            else if (nOmValue == 11) //CSTCA
                            {
                                AddToIndexSubIndexList(listToAdd, nIndex6071, 0);
                                AddToIndexSubIndexList(listToAdd, nIndex6077, 0);
                                AddToIndexSubIndexList(listToAdd, nIndex60EA, 0);
                            }
                            else if (-1 == nOmValue || 15 == nOmValue) //PCtrl or DSVC
                            {
                                AddToIndexSubIndexList(listToAdd, nIndex60FF, 0);
                                AddToIndexSubIndexList(listToAdd, nIndex60E4, 1);
                                AddToIndexSubIndexList(listToAdd, nIndex60F4, 0);
                            }

                            // Checked for every readable mode, independent of which branch above
                            // ran.
                            if (!tupleOm.Item2) //needn't to be in the offline startup list
                            {
                                // A CST parameter outside the startup list keeps 0x6060 and 0x6061
                                // in the process data. A value of 0 outside the startup list only
                                // counts toward a possible removal.
                                if (nOmValue == 10) //CST
                                {
                                    AddToIndexSubIndexList(listToAdd, nIndex6060, 0);
                                    AddToIndexSubIndexList(listToAdd, nIndex6061, 0);
                                }
                                else if (nOmValue == 0)//not ready
                                    nCountNotIncluded++;
                            }
                        }
                    }

                    // Removals are applied before additions. CheckIn1ThenAddTo2IndexSubIndexList
                    // only puts a pair here when listToAdd lacks it, so an entry wanted by any
                    // configured mode is not removed.
                    List<Tuple<int, int>> listToRemove = new List<Tuple<int, int>>(); //Index and subindex to remove
                    if (nCountNotIncluded > 0)
                    {
                        // Removal happens only when every flag-false parameter read as 0. For
                        // example, two such parameters with values 0 and 10 give 1 against 2, and
                        // nothing is removed. The right-hand count includes flag-false parameters
                        // whose value could not be read.
                        if (nCountNotIncluded == listOperationModes.Count(p => (!p.Item2)))
                        {
                            //All not in offline startup list?
                            CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex6060, 0);
                            CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex6061, 0);
                        }
                    }

                    // Compact mode also prunes entries that belong to other modes. With any other
                    // mode value, only additions and the 0x6060/0x6061 removal above happen.
                    if (mode == ModifyProcessDataModedOnOperationmodeChanged.Compact)
                    {
                        // Runs after listToAdd is complete for all modes, which is what lets the
                        // check against listToAdd protect shared entries. With CSP and CSV
                        // configured, 0x606C is already in listToAdd from the CSV branch, so the
                        // CSP branch does not schedule it, while 0x6071 and 0x6077 are scheduled.
                        foreach (var tupleOm in listOperationModes)
                        {
                            // The value is read the same way as in the first loop; parameters
                            // without a value schedule no removals.
                            var dOm = ((CoEData)tupleOm.Item1).TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                            if (dOm.HasValue)
                            {
                                int nOmValue = (int)dOm.Value;
                                // Each branch schedules the mode-specific pairs that its own
                                // first-loop branch did not add. Only the -1/15 branch leaves
                                // subindex 3 of 0x605E out of its list.
                                if (8 == nOmValue) //CSP (or open-loop in PV mode)
                                {
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex606C, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex6071, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex6077, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60E4, 1);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex605E, 3);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60EA, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60C8, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60C9, 0);
                                }
                                else if (9 == nOmValue) //CSV
                                {
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60F4, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex6071, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex6077, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60E4, 1);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex605E, 3);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60EA, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60C8, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60C9, 0);
                                }
                                else if (10 == nOmValue) //CST
                                {
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60F4, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60FF, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex606C, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60E4, 1);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex605E, 3);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60EA, 0);
                                }
                                else if (11 == nOmValue) //CSTCA
                                {
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60F4, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60FF, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex606C, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60E4, 1);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex605E, 3);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60C8, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60C9, 0);
                                }
                                else if (-1 == nOmValue || 15 == nOmValue) //PCtrl or DSVC
                                {
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex6071, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex6077, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex606C, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60EA, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60C8, 0);
                                    CheckIn1ThenAddTo2IndexSubIndexList(listToAdd, listToRemove, nIndex60C9, 0);
                                }
                            }
                        }
                    }

                    if ((listToAdd != null && listToAdd.Count > 0) || (listToRemove != null && listToRemove.Count > 0))
                    {
                        // When ProcessData is null, nothing is changed, saved or counted.
                        if (TcLogic.ProcessData != null)
                        {
                            // The same index type array goes to the refresh and to every remove
                            // and add call, so all of them work on the same entry sets.
                            int[] indexTypes = new int[2] { 2, 3 };
                            // Refreshes process data from the parameter list before editing, so
                            // RemoveEntry and AddEntry see the current parameter state.
                            TcLogic.UpdateProcessDataWithParameters(parameters, indexTypes);

                            foreach (var toRemove in listToRemove)
                            {
                                // Each non-null result from RemoveEntry counts as one updated
                                // entry.
                                if (TcLogic.ProcessData.RemoveEntry(toRemove.Item1, toRemove.Item2, indexTypes) != null)
                                    nEntriesUpdated++;
                            }

                            foreach (var toAdd in listToAdd)
                            {
                                // A pair is only added when the parameter list has a matching
                                // item. A mode entry the device does not list is skipped and not
                                // counted.
                                var paraData = LookupCoEDataItem(parameters, toAdd.Item1, toAdd.Item2);
                                if (paraData != null)
                                {
                                    var result = TcLogic.ProcessData.AddEntry(toAdd.Item1, toAdd.Item2, indexTypes);
                                    // Only results whose second item is true count as updates.
                                    if (result != null && result.Item2)
                                        nEntriesUpdated++;
                                }
                            }

                            // Saved once for all changes, and only if at least one update was
                            // counted.
                            if (nEntriesUpdated > 0)
                                TcLogic.SaveProcessData(false);
                        }
                    }
                }
            }

            return nEntriesUpdated;
        }

        /// <summary>
        /// Appends the pair only when no equal (index, subindex) pair is present, which keeps the
        /// list free of duplicates. The linear search makes each call proportional to the list
        /// length.
        /// </summary>
        private void AddToIndexSubIndexList(List<Tuple<int, int>> indexAndSubIndexList, int nIndex, int nSubIndex)
        {
            var item = indexAndSubIndexList.FirstOrDefault(l => l.Item1 == nIndex && l.Item2 == nSubIndex);
            if (item == null)
            {
                indexAndSubIndexList.Add(new Tuple<int, int>(nIndex, nSubIndex));
            }
        }

        /// <summary>
        /// Reports true when the operation mode's actual value, not its set value, is -1 or 15. It
        /// returns false for other values, an unreadable value, a null parameter, or a tree item
        /// that is not a DMInverterChannelType; drvTree is only type-checked.
        /// </summary>
        public bool CheckIfDrivePCtrlWithFb2Active(IDriveTree drvTree, ParaData operationModePara)
        {
            if (operationModePara != null && drvTree is DMInverterChannelType)
            {
                // operationModePara must be a CoEDataItem, because the cast here does not fall
                // back to false.
                var dActValOm = ((CoEDataItem)operationModePara).TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                if (dActValOm.HasValue)
                {
                    int nActValOm = (int)dActValOm.Value;
                    return -1 == nActValOm || 15 == nActValOm; // -1 = PCtrl, 15 = DSVC
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the pair to the second list only if the first list lacks it. The second list stays
        /// free of duplicates because AddToIndexSubIndexList does the adding.
        /// </summary>
        private void CheckIn1ThenAddTo2IndexSubIndexList(List<Tuple<int, int>> indexAndSubIndexList1, List<Tuple<int, int>> indexAndSubIndexList2, int nIndex, int nSubIndex)
        {
            var item = indexAndSubIndexList1.FirstOrDefault(l => l.Item1 == nIndex && l.Item2 == nSubIndex);
            if (item == null)
            {
                //Not in 1, add to 2
                AddToIndexSubIndexList(indexAndSubIndexList2, nIndex, nSubIndex);
            }
        }

        /// <summary>
        /// Builds or refreshes a channel's scope chart: four axes, scales from the axis
        /// calculation, and the process data entries behind seven traces. Returns null when drvTree
        /// is not a channel. On an exception the error is reported, and the wrapper reached so far
        /// is returned.
        /// </summary>
        public async Task<DMScopeChartWrapper> GetDriveScopeChartWrapper(IDriveTree drvTree)
        {
            DMScopeChartWrapper dmDriveScopeChartWrapper = null;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    if (drvChannel != null)
                    {
                        // Only the first block of the channel supplies load, motor and axis input.
                        int nDMInverterChannelTypeBlockIndex = 0;
                        DMInverterChannelTypeBlock drvChannelBlock = drvChannel.Block[nDMInverterChannelTypeBlockIndex];
                        int nChannel = drvChannel.ChnId;

                        List<ParaData> parameters = TcLogic.GetOfflineParameterlist();
                        // One wrapper per channel number is kept in dmDriveScopeChartWrapperList
                        // and reused, so repeated calls return the same instance with refreshed
                        // content.
                        dmDriveScopeChartWrapper = dmDriveScopeChartWrapperList.FirstOrDefault(p => p.ChannelNr == nChannel);
                        if (dmDriveScopeChartWrapper == null)
                        {
                            dmDriveScopeChartWrapper = new DMScopeChartWrapper(nChannel);
                            dmDriveScopeChartWrapper.Name = "Drive process data";
                            dmDriveScopeChartWrapperList.Add(dmDriveScopeChartWrapper);
                        }

                        //Position
                        DMScopeAxisWrapper dmScopeAxisWrapperPos = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Position");
                        // An existing axis keeps its instance and has ResetAvailableScales called
                        // before new scales are added below. A new axis is created with its name,
                        // caption and colour.
                        if (dmScopeAxisWrapperPos == null)
                        {
                            dmScopeAxisWrapperPos = new DMScopeAxisWrapper() { Name = "Position", Caption = "Position", ColorValue = System.Drawing.Color.Blue.ToArgb() };
                            dmDriveScopeChartWrapper.Axes.Add(dmScopeAxisWrapperPos);
                        }
                        else
                            dmScopeAxisWrapperPos.ResetAvailableScales();

                        //Velocity
                        DMScopeAxisWrapper dmScopeAxisWrapperVelo = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Velocity");
                        if (dmScopeAxisWrapperVelo == null)
                        {
                            dmScopeAxisWrapperVelo = new DMScopeAxisWrapper() { Name = "Velocity", Caption = "Velocity", ColorValue = System.Drawing.Color.FromArgb(0x00, 0x80, 0x40).ToArgb() };
                            dmDriveScopeChartWrapper.Axes.Add(dmScopeAxisWrapperVelo);
                        }
                        else
                            dmScopeAxisWrapperVelo.ResetAvailableScales();

                        //Lag
                        DMScopeAxisWrapper dmScopeAxisWrapperLag = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Lag");
                        if (dmScopeAxisWrapperLag == null)
                        {
                            dmScopeAxisWrapperLag = new DMScopeAxisWrapper() { Name = "Lag", Caption = "Lag", ColorValue = System.Drawing.Color.Magenta.ToArgb() };
                            dmDriveScopeChartWrapper.Axes.Add(dmScopeAxisWrapperLag);
                        }
                        else
                            dmScopeAxisWrapperLag.ResetAvailableScales();

                        //Torque
                        DMScopeAxisWrapper dmScopeAxisWrapperTorq = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Torque");
                        if (dmScopeAxisWrapperTorq == null)
                        {
                            dmScopeAxisWrapperTorq = new DMScopeAxisWrapper() { Name = "Torque", Caption = "Torque", ColorValue = System.Drawing.Color.Olive.ToArgb() };
                            dmDriveScopeChartWrapper.Axes.Add(dmScopeAxisWrapperTorq);
                        }
                        else
                            dmScopeAxisWrapperTorq.ResetAvailableScales();

                        // The axis input is updated first so that GetAxisMainInput works from the
                        // current parameters.
                        UpdateAxisMainInput(drvChannel, nDMInverterChannelTypeBlockIndex, parameters);

                        AX8yxxAxisMainInput drvInput = (AX8yxxAxisMainInput)GetAxisMainInput(drvChannel, nDMInverterChannelTypeBlockIndex, parameters);
                        // Scales are built only when the input passes Verify. The process data
                        // entries below are ensured either way.
                        if (AX8yxxAxisMainBuilder.Verify(drvInput).IsValid)
                        {
                            AX8yxxAxisMainResult drvResult = AX8yxxAxisMainBuilder.GetResult(drvInput);
                            if (drvResult != null)
                            {
                                // The feed constant unit is empty when the block has no load,
                                // which also leaves the load-based unit texts without a leading
                                // unit.
                                string sFeedConstantUnit = drvChannelBlock.Load != null ? drvChannel.Block[nDMInverterChannelTypeBlockIndex].Load.FeedConstantUnit : string.Empty;
                                double? dMaxTorque = null;
                                // Without a motor database the motor counts as rotary, and no
                                // torque scale in physical units is offered.
                                bool bRot = true;
                                if (drvChannelBlock.Motor != null && drvChannelBlock.Motor.SynchronAcMotorDatabase != null)
                                {
                                    // Only the SyncRot and BLDCRot construct types count as
                                    // rotary; any other construct type gives linear units below.
                                    bRot = ((DSMotorType)drvChannelBlock.Motor.SynchronAcMotorDatabase).ConstructType == ConstrTypeType.SyncRot ||
                                    ((DSMotorType)drvChannelBlock.Motor.SynchronAcMotorDatabase).ConstructType == ConstrTypeType.BLDCRot;

                                    if (drvChannelBlock.Motor.SynchronAcMotorDatabase.ContinousStallTorqueForce != null)
                                    {
                                        dMaxTorque = (double)drvChannelBlock.Motor.SynchronAcMotorDatabase.ContinousStallTorqueForce.ValueInSI;
                                    }
                                }

                                //Position
                                if (drvResult.NcPosScaling != null)
                                {
                                    // The position factor is added to both the position axis and
                                    // the lag axis, and is selected on both.
                                    double dNcPosFactor = drvResult.NcPosScaling.Numerator / drvResult.NcPosScaling.Denominator; //NcPosFactor=NcPosScaling.Numenator/NcPosScaling.Denominator
                                    DMScopeScale dmScopeScalePos = new DMScopeScale() { Caption = "Pos. load scale", ScaleFactor = dNcPosFactor, UnitNumerator = sFeedConstantUnit, UnitDenominator = "Inc" };
                                    dmScopeAxisWrapperPos.AvailableScales.Add(dmScopeScalePos);
                                    dmScopeAxisWrapperPos.SelectedDMScopeScale = dmScopeScalePos;
                                    dmScopeAxisWrapperLag.AvailableScales.Add(dmScopeScalePos);
                                    dmScopeAxisWrapperLag.SelectedDMScopeScale = dmScopeScalePos;
                                }
                                //Velo motor
                                double dRotScaleVelo = 0.0001;
                                if (!bRot)
                                    dRotScaleVelo = 0.1;

                                DMScopeScale dmScopeScaleVelo = new DMScopeScale() { ScaleFactor = dRotScaleVelo };
                                if (bRot)
                                {
                                    dmScopeScaleVelo.Caption = "Velo. rot. motor scale";
                                    dmScopeScaleVelo.UnitNumerator = "rpm";
                                    dmScopeScaleVelo.UnitDenominator = "0.1mrpm";
                                }
                                else
                                {
                                    dmScopeScaleVelo.Caption = "Velo. lin. motor scale";
                                    dmScopeScaleVelo.UnitNumerator = "m";
                                    dmScopeScaleVelo.UnitDenominator = "0.1um";
                                }
                                // The motor velocity scale is offered but not selected. The load
                                // scale below is selected when NcPosScaling exists.
                                dmScopeAxisWrapperVelo.AvailableScales.Add(dmScopeScaleVelo);

                                //Velo load
                                if (drvResult.NcPosScaling != null)
                                {
                                DMScopeScale dmScopeScaleVeloLoad = new DMScopeScale() { Caption = "Velo. load scale" };
                                // Converts the raw velocity into load units per second: factor /
                                // 60 * (feedback resolution numerator * position scaling). With a
                                // factor of 0.0001, a resolution numerator of 1048576 and a
                                // scaling of 360/1048576, this gives 0.0001/60*360 = 0.0006. Like
                                // the position scale, it needs NcPosScaling.
                                dmScopeScaleVeloLoad.ScaleFactor = dRotScaleVelo / 60.0 * (drvInput.CurPosResoFb1.Numerator * drvResult.NcPosScaling.Numerator / drvResult.NcPosScaling.Denominator);
                                dmScopeScaleVeloLoad.UnitNumerator = sFeedConstantUnit + "/s";
                                dmScopeScaleVeloLoad.UnitDenominator = bRot ? "0.1mrpm" : "0.1um";
                                dmScopeAxisWrapperVelo.AvailableScales.Add(dmScopeScaleVeloLoad);
                                dmScopeAxisWrapperVelo.SelectedDMScopeScale = dmScopeScaleVeloLoad;
                                }

                                //Torque
                                double dOneThousandthScaleTorque = 0.001;
                                DMScopeScale dmScopeScaleTorqueOneThousandth = new DMScopeScale() { Caption = "Torque/force. scale per mille", ScaleFactor = dOneThousandthScaleTorque, UnitNumerator = "0.1%" };
                                dmScopeAxisWrapperTorq.AvailableScales.Add(dmScopeScaleTorqueOneThousandth);

                                if (dMaxTorque.HasValue)
                                {
                                    // Spreads the continuous stall torque or force over 1000 raw
                                    // units. For example, 2.5 Nm gives 0.0025, so a raw value of
                                    // 400 reads as 1.0 Nm.
                                    double dCurrScaleTorque = dMaxTorque.Value / 1000.0;

                                    DMScopeScale dmScopeScaleTorque = new DMScopeScale() { Caption = "Torque/force. scale", ScaleFactor = dCurrScaleTorque, UnitDenominator = "0.1%" };
                                    dmScopeScaleTorque.UnitNumerator = bRot ? "Nm" : "N";
                                    dmScopeAxisWrapperTorq.AvailableScales.Add(dmScopeScaleTorque);
                                    dmScopeAxisWrapperTorq.SelectedDMScopeScale = dmScopeScaleTorque;
                                }
                                else
                                    dmScopeAxisWrapperTorq.SelectedDMScopeScale = dmScopeScaleTorqueOneThousandth;

                            }
                        }

                        // Process data is handled whether or not the scales could be built.
                        ProcessDataManager PdManager = TcLogic.ProcessData;
                        if (PdManager != null)
                        {
                            int[] dataTypes = new int[2] { 2, 3 }; //Input and output datatypes
                            TcLogic.UpdateProcessDataWithParameters(parameters, dataTypes);

                            // AddDMScopeChannelWrapper raises this through its ref argument, and
                            // the total decides whether saving is needed.
                            int nItemsToUpload = 0;
                            // Each trace uses one channel-offset index at subindex 0 and goes on
                            // the axis whose unit it shares. Positions go to Position, velocities
                            // to Velocity, the 0x60F4 entry to Lag, and torques to Torque.
                            int nIndex = 0x6064 + (0x800 * nChannel);
                            int nSubIndex = 0;
                            AddDMScopeChannelWrapper(dmScopeAxisWrapperPos, "ACTPOS", System.Drawing.Color.DodgerBlue.ToArgb(), PdManager, nIndex, nSubIndex, dataTypes, ref nItemsToUpload);

                            nIndex = 0x607A + (0x800 * nChannel);
                            AddDMScopeChannelWrapper(dmScopeAxisWrapperPos, "SETPOS", System.Drawing.Color.Blue.ToArgb(), PdManager, nIndex, nSubIndex, dataTypes, ref nItemsToUpload);

                            nIndex = 0x606C + (0x800 * nChannel);
                            AddDMScopeChannelWrapper(dmScopeAxisWrapperVelo, "ACTVELO", System.Drawing.Color.Lime.ToArgb(), PdManager, nIndex, nSubIndex, dataTypes, ref nItemsToUpload);

                            nIndex = 0x60FF + (0x800 * nChannel);
                            AddDMScopeChannelWrapper(dmScopeAxisWrapperVelo, "SETVELO", System.Drawing.Color.Green.ToArgb(), PdManager, nIndex, nSubIndex, dataTypes, ref nItemsToUpload);

                            nIndex = 0x60F4 + (0x800 * nChannel);
                            AddDMScopeChannelWrapper(dmScopeAxisWrapperLag, "POSDIFF", System.Drawing.Color.Magenta.ToArgb(), PdManager, nIndex, nSubIndex, dataTypes, ref nItemsToUpload);

                            nIndex = 0x6077 + (0x800 * nChannel);
                            AddDMScopeChannelWrapper(dmScopeAxisWrapperTorq, "ACTTORQ", System.Drawing.Color.Olive.ToArgb(), PdManager, nIndex, nSubIndex, dataTypes, ref nItemsToUpload);

                            nIndex = 0x6071 + (0x800 * nChannel);
                            AddDMScopeChannelWrapper(dmScopeAxisWrapperTorq, "SETTORQ", 0xB8860B, PdManager, nIndex, nSubIndex, dataTypes, ref nItemsToUpload);

                            // Process data is saved only when at least one trace needed a change.
                            if (nItemsToUpload > 0)
                                TcLogic.SaveProcessData(false);
                        }

                        // Called whenever the channel branch finishes without an exception, even
                        // when ProcessData is null.
                        TcLogic.EnableEtherCATAdsServer(true);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Error, null);
            }

            return await Task.FromResult<DMScopeChartWrapper>(dmDriveScopeChartWrapper);
        }

        /// <summary>
        /// Makes sure the channel's 0x6077 entry exists and is tied to the NC axis input nInData3.
        /// Returns true after adding, saving and relinking, and false after linking an entry that
        /// already existed. Returns null when the channel has no linked NC axis, ProcessData is
        /// null, the add fails, or an exception is reported.
        /// </summary>
        public bool? EnsureNcScopeChartWrapper(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    // Only channels whose linked NC axis has a SmTreeItem are handled. The lookup
                    // uses the channel's IoItemPathName and ChnId.
                    if (TcLogic.NcCncMcConfig != null && TcLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId)?.SmTreeItem != null)
                    {
                        int nID = drvChannel.ChnId;

                        int nDMInverterChannelTypeBlockIndex = 0;
                        DMInverterChannelTypeBlock drvChannelBlock = drvChannel.Block[nDMInverterChannelTypeBlockIndex];
                        List<ParaData> parameters = TcLogic.GetOfflineParameterlist();

                        ProcessDataManager PdManager = TcLogic.ProcessData;
                        if (PdManager != null)
                        {
                            int[] indexTypes = new int[2] { 2, 3 }; //Input and output datatypes
                            TcLogic.UpdateProcessDataWithParameters(parameters, indexTypes);

                            int nPdoIndex = 0x6077 + (0x800 * nID);
                            int nPdoSubIndex = 0;
                            // A null answer from IsEntryIncluded is treated like false, so the
                            // entry is added.
                            var result = PdManager.IsEntryIncluded(nPdoIndex, nPdoSubIndex, indexTypes, false);
                            if (result == false || result == null)
                            {
                                //Add
                                var addResult = PdManager.AddEntry(nPdoIndex, nPdoSubIndex, indexTypes);
                                if (addResult != null && addResult.Item2)
                                {
                                    TcLogic.SaveProcessData(false);

                                    // After the new entry is saved, the NC axis is relinked as a
                                    // whole instead of linking only this entry.
                                    RelinkNcCncMcAxisAndMore(drvChannel, parameters);

                                    return true;
                                }
                            }
                            else
                            {
                                //Link
                                TcLogic.LinkIoPdoEntryWithNcVariable(drvChannel, nPdoIndex, nPdoSubIndex, eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData3);
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Error, null);
            }

            return null;
        }

        /// <summary>
        /// Uploads the channel's status parameter and returns its low four bits. Returns 0 when the
        /// tree item is not a channel, the parameter is missing, the upload returns non-zero, the
        /// actual value is null, or anything throws.
        /// </summary>
        public async Task<int> GetAxisState(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    int nChannel = ((DMInverterChannelType)drvTree).ChnId;
                    CoEDataItem coeAxisState = null;
                    // The status parameter is looked up once per channel and cached in
                    // dicChnCoeAxisState. A null result is cached too, so later calls for that
                    // channel return 0 without searching again.
                    if (!dicChnCoeAxisState.TryGetValue(nChannel, out coeAxisState))
                    {
                        List<ParaData> parameters = TcLogic.GetOfflineParameterlist();
                        int nIndex = 0x6041 + (0x800 * nChannel);
                        // Matches on index only, so the first parameter with that index is taken
                        // whatever its subindex.
                        coeAxisState = (CoEDataItem)parameters.FirstOrDefault(p => ((CoEDataItem)p).Index == nIndex);
                        dicChnCoeAxisState.Add(nChannel, coeAxisState);
                    }

                    if (coeAxisState != null)
                    {
                        // An upload result of 0 is taken as success; any other result returns 0.
                        if (await TcLogic.UploadParameter(coeAxisState) == 0)
                        {
                            if (coeAxisState.ActValue != null)
                                return (((ushort)coeAxisState.ActValue) & 0x000F);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Returns the name of the other channel's slot group: slot group 1 maps to 2 and 2 maps to
        /// 1. Any other positive id searches for slot group 0. Returns null when the id is null or
        /// not positive, no group matches, or an exception occurs.
        /// </summary>
        public static NameType[] GetSlotGroupNameAtAnotherChannel(TwinCATLogic tclogic, CoEData coeData)
        {
            try
            {
                if (coeData != null && coeData.SlotGroupId != null && coeData.SlotGroupId > 0)
                {
                    int nSlotGroup = 0;
                    if (coeData.SlotGroupId == 1) //Get channel 2(slot group 2) SlotGroupNameAnotherChannel (slot group 1)
                        nSlotGroup = 2;
                    else if (coeData.SlotGroupId == 2) //Get channel 1(slot group 1) SlotGroupNameAnotherChannel (slot group 2)
                        nSlotGroup = 1;

                    // Slot group numbers are stored as strings and parsed with
                    // ParseHexDecStringToInt before comparing.
                    DeviceTypeSlotsSlotGroupData devTypeSlotsSlotGroupData = tclogic.ParaManager.EtherCatDevice.Slots.SlotGroupData.FirstOrDefault(sg => (sg.SlotGroup.ParseHexDecStringToInt() == nSlotGroup));
                    if (devTypeSlotsSlotGroupData != null)
                        return devTypeSlotsSlotGroupData.Name;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Index offset at another channel.
        /// It shouln't change when swapping the physical place between channells, 
        /// unless swap the I/Os as well. And then we don't support unswap behaviors.
        ///
        /// Maybe the SlotGroupIndexIncrement for AX8x8x is later equal to SlotGroupPdoIncrement as AX5000. However, not now.
        /// </summary>
        public static int GetSlotOffsetAtAnotherChannel()
        {
            // This is the same 0x20 factor that GetIndexOffsetAtAnotherChannel applies per slot
            // increment.
            return 32; //0x20 = 0b0010 0000
        }

        /// <summary>
        /// Index offset at another channel.
        /// It shouln't change when swapping the physical place between channells, 
        /// unless swap the I/Os as well. And then we don't support unswap behaviors.
        /// 
        /// Maybe the SlotGroupIndexIncrement for AX8x8x is later equal to SlotGroupPdoIncrement as AX5000. However, not now.
        /// </summary>
        public static int GetIndexOffsetAtAnotherChannel(TwinCATLogic tclogic, CoEData coeData)
        {
            // Stays 0 whenever a precondition below fails or an exception is swallowed.
            int nOffset = 0;
            try
            {
                // Requires a positive slot group id, a slot id and, just below, a module ident.
                if (coeData != null && coeData.SlotGroupId != null && coeData.SlotGroupId > 0 && coeData.SlotId != null)
                {
                    if (coeData.ModuleIndent != null)
                    {
                        // SlotId indexes the device's Slot collection directly; an id outside it
                        // throws, and the catch yields 0.
                        SlotType dMSlot = tclogic.ParaManager.EtherCatDevice.Slots.Slot[coeData.SlotId.Value];
                        ModuleType moduleType = tclogic.ParaManager.LookupModuleType(coeData.ModuleIndent.Value);
                        if (dMSlot != null && moduleType != null)
                        {
                            // Each increment stays null when its string is empty, so the branches
                            // below can tell a missing increment from 0.
                            int? nSlotPdoIncrement = null, nSlotGroupPdoIncrement = null, nSlotIndexIncrement = null, nSlotGroupIndexIncrement = null;
                            if (!string.IsNullOrEmpty(dMSlot.SlotPdoIncrement))
                                nSlotPdoIncrement = dMSlot.SlotPdoIncrement.ParseHexDecStringToInt();

                            if (!string.IsNullOrEmpty(dMSlot.SlotGroupPdoIncrement))
                                nSlotGroupPdoIncrement = dMSlot.SlotGroupPdoIncrement.ParseHexDecStringToInt();

                            if (!string.IsNullOrEmpty(dMSlot.SlotIndexIncrement))
                                nSlotIndexIncrement = dMSlot.SlotIndexIncrement.ParseHexDecStringToInt();

                            if (!string.IsNullOrEmpty(dMSlot.SlotGroupIndexIncrement))
                                nSlotGroupIndexIncrement = dMSlot.SlotGroupIndexIncrement.ParseHexDecStringToInt();

                            ObjectType objectType = coeData.ObjectInProfile;
                            if (objectType != null)
                            {
                                // PDO increments apply when the object's index is a PDO of the
                                // module. Otherwise the object's own index dependencies decide.
                                PdoType linkPdoType = moduleType.LookupPdoInModuleType(objectType.Index.Value.ParseHexDecStringToInt());
                                if (linkPdoType != null)
                                {
                                    // For PDOs, slot dependency is checked before slot group
                                    // dependency. For example, SlotPdoIncrement "1" gives 0x20 * 1
                                    // = 32, the same as GetSlotOffsetAtAnotherChannel.
                                    if (linkPdoType.Index.DependOnSlotSpecified && linkPdoType.Index.DependOnSlot)
                                    {
                                        if (nSlotPdoIncrement.HasValue)
                                            nOffset = 0x20 * nSlotPdoIncrement.Value; //0x20 = 0b0010 0000
                                    }
                                    else if (linkPdoType.Index.DependOnSlotGroupSpecified && linkPdoType.Index.DependOnSlotGroup)
                                    {
                                        // The slot group PDO increment is used as is, without the
                                        // 0x20 factor.
                                        nOffset = nSlotGroupPdoIncrement.Value;
                                    }
                                }
                                else if (objectType.Index.DependOnSlotGroup && nSlotGroupIndexIncrement.HasValue)
                                {
                                    // For plain objects, slot group dependency is checked before
                                    // slot dependency, the reverse of the PDO order; each branch
                                    // needs its increment to have a value.
                                    nOffset = nSlotGroupIndexIncrement.Value;
                                }
                                else if (objectType.Index.DependOnSlot && nSlotIndexIncrement.HasValue)
                                {
                                    // The slot index increment is scaled by 0x20; for example, 2
                                    // gives 64.
                                    nOffset = 0x20 * nSlotIndexIncrement.Value; //0x20 = 0b0010 0000
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return nOffset;
        }

        /// <summary>
        /// Reads the module id set in a slot from object 0xF030, where slot n is subindex n + 1, so
        /// slot 0 is subindex 1. Returns null when the object is missing, the subindex lies beyond
        /// its items, or no actual value is obtained.
        /// </summary>
        private async Task<uint?> GetOnlineModuleIdInSlot(List<ParaData> _parameters, int nSlotNr)
        {
            int nIndexSlotsConfig = 0xF030;
            int nSubIndex = nSlotNr + 1;
            CoEData coESlots = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndexSlotsConfig);
            // Items.Count > nSubIndex keeps the item access in range; slot 2, for example, needs
            // at least four items.
            if (coESlots != null && coESlots.Items.Count > nSubIndex)
            {
                CoEDataItem coeDataItem = (CoEDataItem)coESlots.Items[nSubIndex];
                if (coeDataItem != null)
                {
                    // The actual value comes back as a double and is cast to uint as the module
                    // id.
                    double? actVal = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItem, WhichValue.ActValue, TcLogic.CurrentCulture, false);
                    if (actVal.HasValue)
                        return (uint)actVal.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes a module's ident into its slot's 0xF030 subindex and downloads the object.
        /// Returns the download result, or null when the module is null, the object or subindex is
        /// missing, or SetDisplayValue rejects the value.
        /// </summary>
        private async Task<VerifyResult> SetOnlineModuleInSlot(List<ParaData> _parameters, int nSlotNr, ModuleType module)
        {
            if (module != null)
            {
                int nIndexSlotsConfig = 0xF030;
                int nSubIndex = nSlotNr + 1;
                CoEData coESlots = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndexSlotsConfig);
                if (coESlots != null && coESlots.Items.Count > nSubIndex)
                {
                    CoEDataItem coeDataItem = (CoEDataItem)coESlots.Items[nSubIndex];
                    if (coeDataItem != null)
                    {
                        // The ident string is parsed to uint and written as its decimal text, so
                        // SetDisplayValue receives a plain number whatever form the ident had.
                        uint nModuleId = module.Type.ModuleIdent.ParseHexDecStringToUint();
                        if (coeDataItem.SetDisplayValue(WhichValue.SetValue, nModuleId.ToString(), TcLogic.CurrentCulture))
                            return await TcLogic.DownloadParameter(coESlots, null, false, false);
                    }
                }
            }

            return null;
        }
    }
}
