/*
 * Copies drive parameters read from a CoE parameter list into the drive-manager model of a stepper
 * channel. It also builds the probe-unit and field-weakening settings for that model. Parameters
 * are looked up by model property name through GetParamterPerDMPropName and read as doubles
 * through TryGetDoubleFromPara. A value is written only when it is readable and, for most
 * properties, differs from the model by more than the HasMinimalDifference tolerance.
 * TryUpdateDMParaWithDrivePara handles one named property and calls itself for the derived modulo
 * values. UpdateModelWithPara walks every parameter definition of a block, and the probe-unit
 * methods rebuild two probe units from process-data inclusion and then merge them into the
 * channel.
 */
using CalreTra.TcBaseData;
using System.Collections.Generic;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using System.Threading.Tasks;
using System.Linq;
using Privalix.TcMbxGateway;
using System;

namespace CalreTra.TcDriveManagerLib
{
    public partial class ELNewStepperDriveHelper: EL7TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Updates one model property, named by propName, from its matching CoE item and reports
        /// whether a write happened. It returns false when the block type is not handled, the block
        /// lacks propName, no CoE item matches, the value cannot be read, or the read value is
        /// within tolerance of the current one.
        /// </summary>
        public async Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName, WhichValue whichValue)
        {
            // Set to true only by a branch that actually writes into the block, so callers can
            // tell "nothing changed" apart from "updated".
            bool ret = false;
            // The device check is a separate if, not part of the chain below, so a block is also
            // tested against the load, modulo and filter types after this branch.
            if (iparablock is DMInverterTypeDevice)
            {
                DMInverterTypeDevice inverterDevice = (DMInverterTypeDevice)iparablock;
                if (iparablock.HasParameter(propName))
                {
                    // A null item means the parameter list has no entry for this property; the
                    // block is then left unchanged and false is returned.
                    CoEDataItem item = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                    if (item != null)
                    {
                        double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, item, whichValue, TcLogic.CurrentCulture, false);
                        // The write happens only when HasMinimalDifference returns false, so
                        // repeating the call with an unchanged drive value leaves the model alone
                        // and returns false.
                        if (dVal != null && !Extra.HasMinimalDifference(inverterDevice.GetParameter(propName), dVal.Value, 0x05))
                        {
                            inverterDevice.SetParameter(propName, dVal.Value);
                            ret = true;
                        }
                    }
                }
            }
            if (iparablock is InverterChannelTypeBlockLoad)
            {
                InverterChannelTypeBlockLoad load = (InverterChannelTypeBlockLoad)iparablock;
                if (load.Parent is DMInverterChannelTypeBlock)
                {
                    DMInverterChannelTypeBlock dmInverterChannelTypeBlock = (DMInverterChannelTypeBlock)load.Parent;
                    // The motor's SynchronAcMotorDatabase getter is evaluated only when a database
                    // type is present; its result is discarded.
                    if (dmInverterChannelTypeBlock.Motor?.DatabaseType != null)
                    {
                        _ = dmInverterChannelTypeBlock.Motor.SynchronAcMotorDatabase;
                    }
                    if (iparablock.HasParameter(propName))
                    {
                        CoEDataItem item = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        if (item != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, item, whichValue, TcLogic.CurrentCulture, false);
                            if (dVal != null)
                            {
                                // Load properties are dispatched by name; a name the block has but
                                // that matches none of these branches is read and then ignored.
                                if (propName == "LoadInertiaMass")
                                {
                                    if (!Extra.HasMinimalDifference(load.LoadInertiaMass, dVal.Value, 0x05))
                                    {
                                        // The comparison uses the raw value, but the stored value
                                        // is rounded to five decimals, e.g. 0.1234567 is stored as
                                        // 0.12346.
                                        load.LoadInertiaMass = Math.Round(dVal.Value, 5);
                                        ret = true;
                                    }
                                }
                                else if (propName == "MaxApplicationTorqueForce")
                                {
                                    // The read value goes through CalculateAppMaxTorqueInNm with
                                    // the same tree and parameter list before comparing; a null
                                    // result skips the write.
                                    double? dNewNNm = CalculateAppMaxTorqueInNm(drvTree, _parameters, dVal.Value);
                                    if (dNewNNm != null && !Extra.HasMinimalDifference(load.MaxApplicationTorqueForce, dNewNNm.Value, 0x05))
                                    {
                                        load.MaxApplicationTorqueForce = dNewNNm.Value;
                                        ret = true;
                                    }
                                }
                                else if (propName == "MaxApplicationSpeed")
                                {
                                    double valToSet = dVal.Value;
                                    // For a rotary motor the raw value is taken as revolutions per
                                    // minute, converted to the SI value of the angular-speed unit
                                    // and rounded to five decimals. For a linear motor the raw
                                    // value is used as is. This comparison passes 0x03 as the
                                    // tolerance argument instead of 0x05.
                                    if (load.IsMotorRotary)
                                    {
                                        valToSet = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertToSI(dVal.Value), 5);
                                    }
                                    if (!Extra.HasMinimalDifference(load.MaxApplicationSpeed, valToSet, 0x03))
                                    {
                                        load.MaxApplicationSpeed = valToSet;
                                        ret = true;
                                    }
                                }
                                else if(propName == DriveManagerParaNames.GearRatioLoadSide 
                                    || propName == DriveManagerParaNames.GearRatioMotorSide)
                                {
                                    // Gear ratios are written only when the modulo data-storage
                                    // parameter reads greater than zero; if that item is missing
                                    // or unreadable, dModulo_isOn stays null and nothing is
                                    // written.
                                    double? dModulo_isOn = null;
                                    CoEDataItem item_ = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_DataStorage);
                                    if (item_ != null)
                                    {
                                        dModulo_isOn = await TryGetDoubleFromPara(TcLogic.Startuplist, item_, whichValue, TcLogic.CurrentCulture, false);
                                    }
                                    if (dModulo_isOn != null && ((int)dModulo_isOn) > 0)
                                    {
                                        // The ratio is truncated toward zero, e.g. 12.8 becomes
                                        // 12. There is no difference check here, so ret becomes
                                        // true whenever the modulo gate passes.
                                        int nVal = (int)dVal.Value;
                                        load.SetIntParameter(propName, nVal);
                                        ret = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (iparablock is DriveModuloType)
            {
                // Minimum and maximum position ranges are stored as doubles and every other modulo
                // parameter is truncated to int. The write is unconditional, so any readable value
                // returns true.
                DriveModuloType modulo = (DriveModuloType)iparablock;
                if (iparablock.HasParameter(propName))
                {
                    CoEDataItem item = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                    if (item != null)
                    {
                        double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, item, whichValue, TcLogic.CurrentCulture, false);
                        if (dVal != null)
                        {
                            if (propName == DriveManagerParaNames.Modulo_MinPositionRange
                                || propName == DriveManagerParaNames.Modulo_MaxPositionRange)
                            {
                                modulo.SetObjectParameter(propName, dVal.Value);
                            }
                            else
                            {
                                int nVal = (int)dVal.Value;
                                modulo.SetObjectParameter(propName, nVal);
                            }
                            ret = true;
                        }
                    }
                    else
                    {
                        // When the property has no CoE item of its own, IsOn and Value are derived
                        // by calling this method again for related parameters. Any other unmatched
                        // name falls through and returns false.
                        if (propName == DriveManagerParaNames.Modulo_IsOn)
                        {
                            // The nested call writes ModuloDataStorage first, which the next line
                            // then reads back.
                            bool bUpdateOK = await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_DataStorage, whichValue);
                            if (bUpdateOK)
                            {
                                // Any nonzero integer part enables modulo, e.g. 2 gives true,
                                // while 0.4 truncates to 0 and gives false.
                                modulo.IsModuloOn = ((int)modulo.ModuloDataStorage) != 0 ? true : false;
                                ret = true;
                            }
                        }
                        else if (propName == DriveManagerParaNames.Modulo_Value)
                        {
                            // The maximum is read first, and the minimum is read only if that
                            // succeeded; both must succeed before ModuloValue is recomputed.
                            bool bUpdateOK = await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_MaxPositionRange, whichValue);
                            if (bUpdateOK)
                            {
                                bUpdateOK = await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, DriveManagerParaNames.Modulo_MinPositionRange, whichValue);
                            }
                            if (bUpdateOK)
                            {
                                // The range is counted inclusively: a minimum of 0 and a maximum
                                // of 359 give a modulo value of 360.
                                modulo.ModuloValue = (modulo.MaxPosRangeLimit - modulo.MinPosRangeLimit + 1);
                                ret = true;
                            }
                        }
                    }
                }
            }
            else if (iparablock is ControllerFilter)
            {
                // Filter parameters are stored per filter, so the lookup name is propName with the
                // filter's Id appended.
                ControllerFilter filter = (ControllerFilter)(iparablock) as ControllerFilter;
                if (iparablock.HasParameter(propName))
                {
                    CoEDataItem item = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id);
                    if (item != null)
                    {
                        double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, item, whichValue, TcLogic.CurrentCulture, false);
                        if (dVal != null)
                        {
                            // Drive codes 1 to 5 map to the five filter kinds; any other value,
                            // including 0, negatives and 6, maps to NoFilter. The cast truncates
                            // first, so 3.7 is treated as 3 and gives LowPass2ndOrder.
                            if (propName == DriveManagerParaNames.Filter_Type_n)
                            {
                                ControllerFilterType type = ControllerFilterType.NoFilter;
                                if ((int)dVal.Value == 1)
                                    type = ControllerFilterType.LowPass1stOrder;
                                if ((int)dVal.Value == 2)
                                    type = ControllerFilterType.PhaseCorrection1stOrder;
                                if ((int)dVal.Value == 3)
                                    type = ControllerFilterType.LowPass2ndOrder;
                                if ((int)dVal.Value == 4)
                                    type = ControllerFilterType.PhaseCorrection2ndOrder;
                                if ((int)dVal.Value == 5)
                                    type = ControllerFilterType.Notch;
                                // The type only counts as an update when it actually changes;
                                // rereading the same code returns false.
                                if (filter.FilterType != type)
                                {
                                    filter.FilterType = type;
                                    ret = true;
                                }
                            }
                            else
                            {
                                // Non-type filter parameters use the same tolerance check as the
                                // device branch.
                                if (!Extra.HasMinimalDifference(filter.GetParameter(propName), dVal.Value, 0x05))
                                {
                                    filter.SetParameter(propName, dVal.Value);
                                    ret = true;
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Always reports support, whatever the channel or drive state.
        /// </summary>
        public bool IsAxisBuilderVisibleSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the set values of the probe-unit parameters and merges the two resulting units
        /// into the channel's ProbeUnit list. Nothing happens unless the tree is an inverter
        /// channel and the parameter list is non-null.
        /// </summary>
        public async override Task UpdateProbeUnitFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null
                && drvTree is DMInverterChannelType
                && _parameters != null)
            {
                TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);
                DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                // The channel id selects the per-channel object indices used when building the
                // probe units.
                int chId = dmChannel.ChnId;

                {
                    List<ProbeUnitType> probeUnitList = await GetProbeUnitFunctionFromPara(drvTree, _parameters, chId, WhichValue.SetValue);

                    // A null list, which comes back when there is no process data, leaves the
                    // channel's probe units untouched.
                    if (probeUnitList != null)
                    {
                        if (dmChannel.ProbeUnit == null)
                        {
                            // On the first call the freshly built list is taken over as a whole.
                            dmChannel.ProbeUnit = probeUnitList;
                        }
                        else
                        {
                            // Units are matched by ID. Unknown IDs are appended, and known units
                            // are updated field by field, so the unit objects already held by the
                            // channel stay in place. Units in the channel with no counterpart are
                            // kept.
                            foreach (var probeUnit in probeUnitList)
                            {
                                ProbeUnitType probeUnitTmp = (from p in dmChannel.ProbeUnit
                                                              where p.ID == probeUnit.ID
                                                              select p).FirstOrDefault();
                                if (probeUnitTmp == null)
                                {
                                    dmChannel.ProbeUnit.Add(probeUnit);
                                    continue;
                                }
                                else
                                {
                                    probeUnitTmp.IsConfigured = probeUnit.IsConfigured;
                                    probeUnitTmp.ProbeValueSource = probeUnit.ProbeValueSource;
                                    probeUnitTmp.SupportedProbeValueSources = probeUnit.SupportedProbeValueSources;
                                    probeUnitTmp.ProbeControl.ActivePositiveEdge = probeUnit.ProbeControl.ActivePositiveEdge;
                                    probeUnitTmp.ProbeControl.ActiveNegativeEdge = probeUnit.ProbeControl.ActiveNegativeEdge;
                                    // The mux entries are copied index by index over the existing
                                    // unit's mux count. Indexes beyond the new unit's mux list are
                                    // skipped.
                                    if (probeUnitTmp.Mux != null)
                                    {
                                        for (int j = 0; j < probeUnitTmp.Mux.Count; j++)
                                        {
                                            if (probeUnit.Mux != null && j < probeUnit.Mux.Count && probeUnit.Mux[j] != null)
                                            {
                                                probeUnitTmp.Mux[j].SupportedSignals.Clear();
                                                foreach (var there in probeUnit.Mux[j].SupportedSignals)
                                                {
                                                    probeUnitTmp.Mux[j].SupportedSignals.Add(there);
                                                }
                                                probeUnitTmp.Mux[j].SignalSelection = probeUnit.Mux[j].SignalSelection;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            await DMUtil.CompletedTask;
        }


        /// <summary>
        /// Builds two probe units, IDs 0 and 1, for channel nChn from the CoE parameters and the
        /// process-data mapping. It returns null when the tree is not an inverter channel, the list
        /// is null, or no process data exists.
        /// </summary>
        private async Task<List<ProbeUnitType>> GetProbeUnitFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters, int nChn, WhichValue wv)
        {
            if (drvTree != null
                && drvTree is DMInverterChannelType
                && _parameters != null)
            {
                TcDMDrive rootDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);

                if (TcLogic.ProcessData != null)
                {
                    // Process data is refreshed from the parameter list before any inclusion check
                    // below, so the checks see the current mapping; the array { 2, 3 } is passed
                    // through unchanged.
                    TcLogic.UpdateProcessDataWithParameters(_parameters, new[] { 2, 3 });
                    ProbeUnitType probeUnit0 = DriveLogic.NewCoEProbeUnit(rootDrv, 0);
                    ProbeUnitType probeUnit1 = DriveLogic.NewCoEProbeUnit(rootDrv, 1);

                    List<ProbeUnitType> probeUnitList = new List<ProbeUnitType>()
                    {
                        probeUnit0, probeUnit1
                    };

                    int[] posTrigger = new int[] { 0x02 };
                    int[] negTrigger = new int[] { 0x03 };

                    // The gating entry address depends on the protocol. By default it is 0x7001
                    // plus the MDP742 channel offset times nChn, at subindex 0x01. Under CoE_DS402
                    // it is 0x60B8 plus the DS402 offset times nChn, at subindex 0x00. For channel
                    // 0 this gives 0x7001/0x01 or 0x60B8/0x00.
                    int nStartIdx = 0x7001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                    int nStartSubIdx = 0x01;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nStartIdx = 0x60B8 + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChn);
                        nStartSubIdx = 0x00;
                    }
                    CoEDataItem tempCoEItem = this.LookupCoEDataItem(_parameters, nStartIdx, nStartSubIdx);
                    // If that entry is missing or not included for posTrigger, both units are
                    // marked unconfigured and returned without any mux or value-source data.
                    if (tempCoEItem == null
                        || TcLogic.ProcessData.IsEntryIncluded(tempCoEItem.Index, tempCoEItem.SubIndex ?? 0x00, posTrigger) == false)
                    {
                        foreach (ProbeUnitType probeUnit in probeUnitList)
                        {
                            probeUnit.IsConfigured = false;
                        }
                    }
                    else
                    {
                        // Exactly two probe units are filled, looked up by ID 0 and 1 in the list
                        // built above.
                        for (int i = 0; i < 2; i++)
                        {
                            ProbeUnitType probeUnit = probeUnitList.Where(p => p.ID == i).FirstOrDefault();
                            string strN = i.ToString();

                            // Under MDP742 both entries share one index and the subindex steps by
                            // 2 per unit: unit 0 uses 0x11 and 0x12, and unit 1 uses 0x13 and
                            // 0x14. Under DS402 each entry has its own index at subindex 0; for
                            // channel 0, unit 0 uses 0x60BA and 0x60BB, and unit 1 uses 0x60BC and
                            // 0x60BD.
                            int probIdx = 0x6001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                            int probSubIdx = 0x11 + 0x02 * i;
                            int eventIdx = 0x6001 + ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn;
                            int eventSubIdx = 0x12 + 0x02 * i;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                probIdx = 0x60B8 + 0x02 + (0x02 * i) + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChn);
                                probSubIdx = 0x00;
                                eventIdx = 0x60B8 + 0x03 + (0x02 * i) + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChn);
                                eventSubIdx = 0x00;
                            }
                            CoEDataItem diVal = this.LookupCoEDataItem(_parameters, probIdx, probSubIdx);
                            CoEDataItem aVal = this.LookupCoEDataItem(_parameters, eventIdx, eventSubIdx);
                            // Because && binds tighter than ||, a unit is configured when either
                            // its probe entry or its event entry is included under negTrigger. The
                            // positive edge then follows the probe entry and the negative edge
                            // follows the event entry.
                            if (diVal != null && TcLogic.ProcessData.IsEntryIncluded(diVal.Index, diVal.SubIndex ?? 0x00, negTrigger) == true
                                || aVal != null && TcLogic.ProcessData.IsEntryIncluded(aVal.Index, aVal.SubIndex ?? 0x00, negTrigger) == true)
                            {
                                probeUnit.IsConfigured = true;
                                probeUnit.ProbeControl.ActivePositiveEdge = diVal != null && TcLogic.ProcessData.IsEntryIncluded(diVal.Index, diVal.SubIndex ?? 0x00, negTrigger) == true;
                                probeUnit.ProbeControl.ActiveNegativeEdge = aVal != null && TcLogic.ProcessData.IsEntryIncluded(aVal.Index, aVal.SubIndex ?? 0x00, negTrigger) == true;
                            }
                            else
                            {
                                probeUnit.IsConfigured = false;
                                probeUnit.ProbeControl.ActivePositiveEdge = false;
                                probeUnit.ProbeControl.ActiveNegativeEdge = false;
                            }

                            // The trigger-source mux is built only when the source parameter
                            // offers more than one enum choice; otherwise the unit's mux is left
                            // as created.
                            CoEDataItem triggerSourceValue = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_Source_n + strN);
                            if (triggerSourceValue != null)
                            {
                                if (triggerSourceValue.EnumInfos?.Count > 1)
                                {
                                    // The first existing mux is reused, or one with Id 0 is added,
                                    // so every source signal of the unit goes into a single mux.
                                    ProbeUnitTypeMux mux = probeUnit.Mux.FirstOrDefault();
                                    if (mux == null)
                                    {
                                        probeUnit.Mux.Add(mux = new ProbeUnitTypeMux() { Id = 0 });
                                    }

                                    foreach (EnumInfoType info in triggerSourceValue.EnumInfos)
                                    {
                                        int nSource = (int)info.Enum;
                                        // Signals are deduplicated by tag, so adding the same enum
                                        // choices again creates no duplicates.
                                        if (mux.SupportedSignals.FirstOrDefault(s => (int)s.Tag == nSource) == null)
                                        {
                                            // Enum values below 5 become digital inputs numbered
                                            // by the unit index and named by the enum text; for
                                            // example, value 2 on unit 1 gives input Number 1.
                                            // Values of 5 and above become an encoder zero-impulse
                                            // trigger.
                                            if (nSource < 0x05)
                                            {
                                                mux.SupportedSignals.Add(new ProbeUnitTypeSignalSelectionHardware()
                                                {
                                                    Tag = nSource,
                                                    Trigger = new DigitalIoType()
                                                    {
                                                        Number = i,
                                                        Type = DigitalIoTypeType.Input,
                                                        Name = info.EnumText
                                                    }
                                                });
                                            }
                                            else
                                            {
                                                mux.SupportedSignals.Add(new ProbeUnitTypeSignalSelectionHardware()
                                                {
                                                    Tag = nSource,
                                                    Trigger = new ProbeUnitTypeEncoderType()
                                                    {
                                                        Source = ProbeUnitTypeEncoderSourceType.Hardware_zero_impulse_signal_of_position_encoder //Hardware zero impulse signal of the position encoder
                                                    }
                                                });
                                            }
                                        }
                                    }

                                    // The current selection is read with the requested WhichValue,
                                    // so set and actual values can be shown separately.
                                    double? nSignalSelection = await TryGetDoubleFromPara(TcLogic.Startuplist, triggerSourceValue, wv, TcLogic.CurrentCulture, true);
                                    if (nSignalSelection != null)
                                    {
                                        int nSignal = (int)nSignalSelection.Value;
                                        // A selection of 0 or less leaves SignalSelection
                                        // unchanged. A positive value with no matching tag sets it
                                        // to null through FirstOrDefault.
                                        if (nSignal > 0x00)
                                        {
                                            mux.SignalSelection = mux.SupportedSignals.FirstOrDefault(s => (int)s.Tag == nSignal);
                                        }
                                    }
                                }
                            }

                            CoEDataItem probUnitSourceValue = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_ValueSource_n + strN);
                            if (probUnitSourceValue != null)
                            {
                                if (probUnitSourceValue.EnumInfos?.Count > 1)
                                {
                                    // Whenever the value-source parameter has more than one enum
                                    // choice, the supported list is replaced with exactly the two
                                    // feedback values.
                                    probeUnit.SupportedProbeValueSources = new List<ProbeUnitTypeProbeValueSource>()
                                    {
                                        ProbeUnitTypeProbeValueSource.Feedback1Value,
                                        ProbeUnitTypeProbeValueSource.Feedback2Value
                                    };

                                    double? probValSel = await TryGetDoubleFromPara(TcLogic.Startuplist, probUnitSourceValue, wv, TcLogic.CurrentCulture, true);
                                    if (probValSel != null)
                                    {
                                        int nProbValSel = (int)probValSel.Value;
                                        // The raw integer is cast straight to the enum with no
                                        // range check, so a value outside the defined members is
                                        // stored as is.
                                        probeUnit.ProbeValueSource = (ProbeUnitTypeProbeValueSource)nProbValSel;
                                    }
                                }
                            }
                        }
                    }
                    // The list is returned whether or not the gate passed; unconfigured units
                    // still carry their IDs for merging.
                    return probeUnitList;
                }
            }
            return null;
        }



        /// <summary>
        /// Convenience overload that runs the bulk update against the offline parameter list from
        /// TcLogic.
        /// </summary>
        public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, IParameterBlock iparablock, WhichValue whichValue)
        {
            var parameterList = TcLogic.GetOfflineParameterlist();
            return await UpdateModelWithPara(drvTree, parameterList, iparablock, whichValue);
        }

        /// <summary>
        /// Bulk counterpart of TryUpdateDMParaWithDrivePara: walks every parameter definition of
        /// the block and applies the same lookup, read and tolerance rules per property name.
        /// </summary>
        public async Task<bool> UpdateModelWithPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, WhichValue whichValue)
        {
            // A null or empty parameter list returns false at once, before any block is inspected.
            if (_parameters == null || _parameters.Count == 0)
            {
                return false;
            }
            bool ret = false;
            // Counts only real writes; the load and filter branches then turn this count into the
            // return value in different ways.
            int nSucceedCount = 0;

            if (iparablock is DMInverterTypeDevice)
            {
                DMInverterTypeDevice inverterDevice = (DMInverterTypeDevice)iparablock;
                for (int i = 0; i < inverterDevice.NrOfParameters; i++)
                {
                    // A definition can be null for an index, and such an index is skipped without
                    // counting.
                    ParameterDefinition paradef = inverterDevice.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        CoEDataItem item = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        if (item != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, item, whichValue, TcLogic.CurrentCulture, false);
                            if (dVal != null && !Extra.HasMinimalDifference(inverterDevice.GetParameter(paradef.propertyName), dVal.Value, 0x05))
                            {
                                inverterDevice.SetParameter(paradef.propertyName, dVal.Value);
                                nSucceedCount++;
                            }
                        }
                    }
                }
            }
            if (iparablock is InverterChannelTypeBlockLoad)
            {
                InverterChannelTypeBlockLoad load = (InverterChannelTypeBlockLoad)iparablock;
                if (load.Parent is DMInverterChannelTypeBlock)
                {
                    DMInverterChannelTypeBlock dmInverterChannelTypeBlock = (DMInverterChannelTypeBlock)load.Parent;
                    if (dmInverterChannelTypeBlock.Motor?.DatabaseType != null)
                    {
                        _ = dmInverterChannelTypeBlock.Motor.SynchronAcMotorDatabase;
                    }
                    // Only LoadInertiaMass, MaxApplicationTorqueForce and MaxApplicationSpeed are
                    // handled here; gear ratios and other load names are read but never written in
                    // this loop.
                    for (int i = 0; i < load.NrOfParameters; i++)
                    {
                        ParameterDefinition paradef = load.GetParameterDefinition((uint)i);
                        if (paradef != null)
                        {
                            string propName = paradef.propertyName;
                            CoEDataItem item = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                            if (item != null)
                            {
                                double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, item, whichValue, TcLogic.CurrentCulture, false);
                                if (dVal != null)
                                {
                                    if (propName == "LoadInertiaMass")
                                    {
                                        if (!Extra.HasMinimalDifference(load.LoadInertiaMass, dVal.Value, 0x05))
                                        {
                                            load.LoadInertiaMass = Math.Round(dVal.Value, 5);
                                            nSucceedCount++;
                                        }
                                    }
                                    else if (propName == "MaxApplicationTorqueForce")
                                    {
                                        {
                                            double? dNewNNm = CalculateAppMaxTorqueInNm(drvTree, _parameters, dVal.Value);
                                            if (dNewNNm != null && !Extra.HasMinimalDifference(load.MaxApplicationTorqueForce, dNewNNm.Value, 0x05))
                                            {
                                                load.MaxApplicationTorqueForce = dNewNNm.Value;
                                                nSucceedCount++;
                                            }
                                        }
                                    }
                                    else if (propName == "MaxApplicationSpeed")
                                    {
                                        double valToSet = dVal.Value;
                                        if (load.IsMotorRotary)
                                            valToSet = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertToSI(dVal.Value), 5);
                                        if (!Extra.HasMinimalDifference(load.MaxApplicationSpeed, valToSet, 0x03))
                                        {
                                            load.MaxApplicationSpeed = valToSet;
                                            nSucceedCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // For a load block the result is true as soon as at least one load value
                    // changed.
                    ret = nSucceedCount > 0;
                }
            }
            else if (iparablock is ControllerFilter)
            {
                ControllerFilter filter = (ControllerFilter)(iparablock) as ControllerFilter;
                for (int i = 0; i < filter.NrOfParameters; i++)
                {
                    ParameterDefinition paradef = filter.GetParameterDefinition((uint)i);
                    if (paradef != null)
                    {
                        string propName = paradef.propertyName;
                        // As in the single-property method, each filter definition is looked up
                        // with the filter Id appended to its name.
                        CoEDataItem item = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id);
                        if (item != null)
                        {
                            double? dVal = await TryGetDoubleFromPara(TcLogic.Startuplist, item, whichValue, TcLogic.CurrentCulture, false);
                            if (dVal != null)
                            {
                                if (propName == DriveManagerParaNames.Filter_Type_n)
                                {
                                    ControllerFilterType type = ControllerFilterType.NoFilter;
                                    if ((int)dVal.Value == 1)
                                        type = ControllerFilterType.LowPass1stOrder;
                                    if ((int)dVal.Value == 2)
                                        type = ControllerFilterType.PhaseCorrection1stOrder;
                                    if ((int)dVal.Value == 3)
                                        type = ControllerFilterType.LowPass2ndOrder;
                                    if ((int)dVal.Value == 4)
                                        type = ControllerFilterType.PhaseCorrection2ndOrder;
                                    if ((int)dVal.Value == 5)
                                        type = ControllerFilterType.Notch;
                                    if (filter.FilterType != type)
                                    {
                                        filter.FilterType = type;
                                        nSucceedCount++;
                                    }
                                }
                                else
                                {
                                    if (!Extra.HasMinimalDifference(filter.GetParameter(paradef.propertyName), dVal.Value, 0x05))
                                    {
                                        filter.SetParameter(paradef.propertyName, dVal.Value);
                                        nSucceedCount++;
                                    }
                                }
                            }
                        }
                    }
                }
                // For a filter the result is true only if every definition produced a change. For
                // example, with 4 definitions and 3 changes the result is false; a definition
                // without a CoE item or with an unchanged value also counts against it.
                ret = nSucceedCount == filter.NrOfParameters;
            }
            return ret;
        }

        /// <summary>
        /// Sets the field-weakening settings of block nBlock of a channel to the basic-mode
        /// defaults when the block drives a rotary stepper; otherwise it empties the block's
        /// supported modes.
        /// </summary>
        internal void UpdateFieldWeakeningSettings(IDriveTree drvTree, int nBlock)
        {
            DMInverterChannelType dmInverterChannelType = drvTree as DMInverterChannelType;
            if (dmInverterChannelType != null)
            {
                List<ParaData> _parameterlist = TcLogic.GetOfflineParameterlist();
                // Nothing is changed when the channel has no blocks or nBlock is not below the
                // block count.
                if (dmInverterChannelType.Block != null && dmInverterChannelType.Block.Count > nBlock)
                {
                    DMInverterChannelTypeBlock blok = dmInverterChannelType.Block[nBlock];
                    // Only a rotary stepper construct type with a rotary stepper database receives
                    // the basic settings; the early return then skips the clearing below.
                    if (blok.Motor?.DatabaseType?.ConstructType == CalreTra.TcDriveBase.ConstrTypeType.StepperRot)
                    {
                        if (blok.Motor?.RotaryStepperMotorDatabase != null)
                        {
                            CalreTra.TcDriveBase.Models.RotaryStepperMotorModel model = blok.Motor.RotaryStepperMotorDatabase;
                            if (blok?.Controller?.FWSetting == null && blok.Controller == null)
                            {
                                // A block without a controller gets a new ControllerType for its
                                // index before its FWSetting is read.
                                blok.Controller = new ControllerType(nBlock);
                            }
                            FieldWeakeningSetting fws = blok.Controller.FWSetting;
                            // These are the same factors and mode that GetFieldWeakeningSetting
                            // applies to a new setting.
                            fws.CurrentFactor = 0.5;
                            fws.UMainFactor = 0.8;
                            fws.SupportedModes = new List<FieldWeakeningSetting.Mode> { FieldWeakeningSetting.Mode.Basic };
                            fws.SelectedMode = FieldWeakeningSetting.Mode.Basic;
                            return;
                        }
                    }

                    // For any other motor the supported modes are cleared through null-conditional
                    // access, so a missing controller or setting is skipped silently.
                    blok?.Controller?.FWSetting?.SupportedModes?.Clear();
                }
            }
        }

        /// <summary>
        /// Builds a new basic-mode field-weakening setting from the motor model, the supply voltage
        /// and the configured channel current. It returns null when the model is null or when any
        /// step throws, because the catch swallows every exception.
        /// </summary>
        public FieldWeakeningSetting GetFieldWeakeningSetting(IDriveTree drvTree, List<ParaData> _parameterList, CalreTra.TcDriveBase.Models.RotaryStepperMotorModel rotStepperMotorModel, MDDouble umain)
        {
            try
            {
                if (rotStepperMotorModel != null)
                {
                    FieldWeakeningSetting fieldWeakeningSetting = new FieldWeakeningSetting();
                    fieldWeakeningSetting.CurrentFactor = 0.5;
                    fieldWeakeningSetting.UMainFactor = 0.8;
                    fieldWeakeningSetting.SupportedModes = new List<FieldWeakeningSetting.Mode> { FieldWeakeningSetting.Mode.Basic };
                    fieldWeakeningSetting.SelectedMode = FieldWeakeningSetting.Mode.Basic;

                    // The supply limit is the SI value of umain scaled by UMainFactor and given
                    // the millivolt unit; for example, an SI value of 48 becomes 38.4.
                    fieldWeakeningSetting.Umain = new MDDouble(umain.ValueInSI * fieldWeakeningSetting.UMainFactor, new VoltageUnit(VoltageUnit.VoltageUnitEnum.millivolt));
                    // Both current limits are cloned from the nominal current, so later edits to
                    // the setting do not reach the motor model's value.
                    fieldWeakeningSetting.ILim = rotStepperMotorModel.NominalCurrent.Clone();
                    fieldWeakeningSetting.IRms = rotStepperMotorModel.NominalCurrent.Clone();
                    MDDouble modeValue = TcLogic.GetConfiguredPeakOrRatedChannelCurrent(drvTree, _parameterList, CurrentSettingType.In);
                    // curMax is the smaller of the configured rated channel current and the
                    // nominal RMS current, or the RMS current alone when no configured value
                    // exists; for example, 3 and 2 give 2.
                    double curMax = modeValue != null ? Math.Min(modeValue.ValueInUnit, fieldWeakeningSetting.IRms.ValueInSI) : fieldWeakeningSetting.IRms.ValueInSI;
                    // The d-axis limit is negative and scaled by CurrentFactor: a curMax of 2
                    // gives -1, stored with the milliampere unit.
                    fieldWeakeningSetting.IdLim = new MDDouble(-curMax * fieldWeakeningSetting.CurrentFactor, new CurrentUnit(CurrentUnit.CurrentUnitEnum.milliampere));
                    return fieldWeakeningSetting;
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
