/*
 * Writes one drive-manager setting, given as an SI value, into the matching SoE drive parameter
 * and mirrors it into the model block. The method branches on the block's runtime type: power
 * supply or inverter device, channel load, controller filter, or drive modulo. Each branch
 * converts the value to the drive's format and writes it with SetDisplayValue. Only when that
 * write succeeds does it store the SI value on the block and register the parameter as an SoE init
 * command in TcLogic.Startuplist, saving the list when an entry was created or updated. A valid
 * result marks the root drive dirty in the finally block; a DMException becomes an invalid result,
 * while any other exception is reported and rethrown.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib.Exceptions;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.Generic;
using TwinCAT.Ads;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Linq;
using System.Xml.Serialization;
using Privalix.TcDriveCommon;
using Privalix.TcMbxGateway;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns a valid VerifyResult when the value was written, an invalid one when a
        /// DMException occurs or modulo verification fails, and null when nothing was applied. Null
        /// covers an unknown block type, a missing parameter, an unmapped enum value or a failed
        /// write.
        /// </summary>
        public VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName, double dValInSI)
        {
            // Stays null until a branch succeeds; callers and the finally block tell "nothing
            // done" apart from "done" by checking for null.
            VerifyResult ret = null;
            bool bRes = false;
            // Channel number defaults to 0, so blocks reached through a tree node that is not an
            // inverter channel address channel 0.
            int chnNo = 0;
            bool bIsChnDisabled = false;
            // Only an inverter channel node carries a channel id and a disabled flag; both are
            // passed on to every SetDisplayValue and EnsureSoEInitCmd call in the channel-level
            // branches.
            if (drvTree is DMInverterChannelType ivtCh)
            {
                chnNo = ivtCh.ChnId;
                bIsChnDisabled = ivtCh.IsChnDisabled;
            }

            try
            {
                // Supply-level blocks: the parameter is read and written on channel 0, whatever
                // chnNo holds.
                if (iparablock is InfeedTypePowerSupplyMains powSupply || iparablock is DMInverterTypeDevice ivt)
                {
                    // The lookup uses block id 0, and the cast yields null for any parameter that
                    // is not an SoEDataItem, so such parameters are skipped.
                    var soeData = GetParamterPerDMPropName(drvTree, _parameters, propName, 0) as SoEDataItem;
                    // Both the drive parameter and a block property with the same name must exist;
                    // otherwise ret stays null.
                    if (soeData != null && iparablock.HasParameter(propName))
                    {
                        // The supply type arrives as an enum value stored in a double and is
                        // written as a selection index, not as a number.
                        if (propName == "PowerSupplyType")
                        {
                            // The double is truncated to int before the enum cast, e.g. 1.0
                            // becomes 1 and selects whichever MainSupplyType member has that
                            // value.
                            var mainType = (MainSupplyType)((int)dValInSI);
                            // Mapping: PHASE_3_AC to "0", PHASE_1_AC to "1", PHASE_1_DC to "2";
                            // any other value leaves bRes false and nothing is written.
                            if (mainType == MainSupplyType.PHASE_3_AC)
                            {
                                bRes = soeData.SetDisplayValue(0, WhichValue.SetValue, "0", TcLogic.CurrentCulture);
                            }
                            else if (mainType == MainSupplyType.PHASE_1_AC)
                            {
                                bRes = soeData.SetDisplayValue(0, WhichValue.SetValue, "1", TcLogic.CurrentCulture);
                            }
                            else if (mainType == MainSupplyType.PHASE_1_DC)
                            {
                                bRes = soeData.SetDisplayValue(0, WhichValue.SetValue, "2", TcLogic.CurrentCulture);
                            }
                        }
                        else
                        {
                            // All other supply parameters are written unchanged, formatted with
                            // the same culture that SetDisplayValue parses with.
                            bRes = soeData.SetDisplayValue(0, WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                        }

                        // The model is only updated after the drive parameter accepted the value,
                        // so block and parameter list stay consistent.
                        if (bRes)
                        {
                            // Stores the SI value on the block, not the converted display string.
                            iparablock.SetObjectParameter(propName, dValInSI);

                            // Init commands are keyed by the top-level SoE parameter; the last
                            // argument is false because this device-level parameter has no channel
                            // disabled state.
                            var retStartup = TcLogic.Startuplist.EnsureSoEInitCmd(0, (SoEData)soeData.GetTopPara(), false);
                            // The list is saved only when an entry was created or changed; any
                            // other outcome leaves the saved list as it is.
                            if (retStartup.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retStartup.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                TcLogic.SaveStartuplist(false);
                            }

                            // Valid even when the startup list was left unchanged, because the
                            // parameter itself was written.
                            ret = new VerifyResult() { IsValid = true };
                        }
                    }
                    // Returns straight from the branch; the finally block still runs and marks the
                    // drive dirty when ret is valid.
                    return ret;
                }

                // Channel load values depend on the motor attached to the channel, so the motor
                // database record must be present.
                if (iparablock is InverterChannelTypeBlockLoad load)
                {
                    // The load block must sit directly under a DMInverterChannelTypeBlock; its Id
                    // selects the channel's instance of each parameter.
                    var ivtChnBlock = load.Parent as DMInverterChannelTypeBlock;
                    if (ivtChnBlock != null && iparablock.HasParameter(propName))
                    {
                        // Without a motor record (no Motor or no SynchronAcMotorDatabase) nothing
                        // is written and null is returned.
                        var motor = ivtChnBlock.Motor?.SynchronAcMotorDatabase;
                        if (motor != null)
                        {
                            // The maximum torque or force is stored on the drive as a percentage
                            // of the torque the channel can give at its configured peak current.
                            if (propName == "MaxApplicationTorqueForce")
                            {
                                // The configured peak current is read from the drive parameter
                                // list, not from the model, using the same block id.
                                var ivtCurrentData = GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredChannelPeakCurrent", ivtChnBlock.Id) as SoEDataItem;
                                if (ivtCurrentData != null)
                                {
                                    var curPeakCurr = ivtCurrentData.TryGetDoubleValueInUnit(chnNo, WhichValue.SetValue, TcLogic.CurrentCulture);
                                    // A missing or non-positive peak current would make the
                                    // divisor zero or meaningless, so the write is skipped.
                                    if (curPeakCurr != null && curPeakCurr > 0)
                                    {
                                        int sucessCnt = 0;
                                        // oriVal is the torque or force at peak current, e.g.
                                        // constant 1.2 times 10 A gives 12.
                                        double oriVal = motor.TorqueForceConstant.ValueInSI * curPeakCurr.Value;
                                        // The ratio is rounded to one decimal before scaling, so
                                        // results come in steps of 10 percent: 7 / 12 = 0.583
                                        // becomes 0.6 and then 60.
                                        double newVal = Math.Round(dValInSI / oriVal, 1) * 100;

                                        SoEDataItem maxForTorqueItem = GetParamterPerDMPropName(drvTree, _parameters, propName, ivtChnBlock.Id) as SoEDataItem;
                                        // The percentage is written into the parameter named
                                        // propName on this channel; a missing item or a rejected
                                        // write leaves sucessCnt at 0.
                                        if (maxForTorqueItem != null && maxForTorqueItem.SetDisplayValue(chnNo, WhichValue.SetValue, newVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                        {
                                            // The channel's disabled flag is passed on so the init
                                            // command matches the channel state.
                                            var retStartup = TcLogic.Startuplist.EnsureSoEInitCmd(chnNo, (SoEData)maxForTorqueItem.GetTopPara(), bIsChnDisabled);
                                            if (retStartup.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retStartup.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                            {
                                                sucessCnt++;
                                            }
                                        }
                                        // In this branch the model and result are updated only
                                        // when the startup list actually changed; a write that
                                        // leaves the list unchanged returns null.
                                        if (sucessCnt > 0)
                                        {
                                            iparablock.SetObjectParameter(propName, dValInSI);

                                            TcLogic.SaveStartuplist(false);
                                            ret = new VerifyResult() { IsValid = true };
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The model name LoadInertiaMass covers both motor kinds;
                                // actPropName selects the drive parameter that fits the motor
                                // construction.
                                string actPropName = propName;

                                // Rotary synchronous and asynchronous motors take LoadInertia,
                                // linear synchronous motors take LoadMass; other names and
                                // constructions pass through unchanged.
                                if (motor.ConstructType == ConstrTypeType.SyncRot || motor.ConstructType == ConstrTypeType.AsyncRot)
                                {
                                    if (propName == "LoadInertiaMass")
                                    {
                                        actPropName = "LoadInertia";
                                    }
                                }
                                else if (motor.ConstructType == ConstrTypeType.SyncLin)
                                {
                                    if (propName == "LoadInertiaMass")
                                    {
                                        actPropName = "LoadMass";
                                    }
                                }

                                // Looked up by the mapped name, while SetObjectParameter below
                                // still uses the original propName.
                                var drvPara = GetParamterPerDMPropName(drvTree, _parameters, actPropName, ivtChnBlock.Id) as SoEDataItem;
                                if (drvPara != null)
                                {
                                    // The speed limit arrives in SI units and is turned into an
                                    // rpm-based value before scaling.
                                    if (actPropName == "MaxApplicationSpeed")//convert speed to rpm
                                    {
                                        double eVal = dValInSI;

                                        // Rotary motors: SI angular speed converted to rpm and
                                        // rounded to a whole number. Linear motors with a positive
                                        // pole pair length: ConvertMperSToRpm from linear speed.
                                        // Any other case keeps the SI value as is.
                                        if (motor.ConstructType == ConstrTypeType.SyncRot || motor.ConstructType == ConstrTypeType.AsyncRot)
                                        {
                                            eVal = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertFromSI(dValInSI), 0);
                                        }
                                        else if (motor.ConstructType == ConstrTypeType.SyncLin && motor.PolePairLength.ValueInSI > 0)
                                        {
                                            // The pole pair length checked above is the linear
                                            // distance used for the m/s to rpm conversion.
                                            double? rpmSpeed = ConvertMperSToRpm(motor.PolePairLength.ValueInSI, dValInSI);
                                            eVal = rpmSpeed.Value;
                                        }

                                        // Scales the rpm figure by 1.073741824e9 / 60000, about
                                        // 17895.697, e.g. 3000 rpm gives 53687091.2.
                                        double finalVal = eVal * 1.073741824e9 / 60000;
                                        bRes = drvPara.SetDisplayValue(chnNo, WhichValue.SetValue, finalVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                    }
                                    else if (actPropName == "LoadInertia")
                                    {
                                        // The SI inertia is multiplied by 10000 before writing,
                                        // e.g. 0.0012 becomes 12.
                                        double val = dValInSI * 10000;
                                        bRes = drvPara.SetDisplayValue(chnNo, WhichValue.SetValue, val.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                    }
                                    else if (actPropName == "LoadMass")
                                    {
                                        // Mass is written without scaling.
                                        bRes = drvPara.SetDisplayValue(chnNo, WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                    }
                                    else if (actPropName == DriveManagerParaNames.GearRatioLoadSide || actPropName == DriveManagerParaNames.GearRatioMotorSide || actPropName == "FeedConstant")
                                    {
                                        //these parameter are updated in outside by themselves
                                    }
                                    // Any name not matched above also leaves bRes false and falls
                                    // through to the null return.
                                    if (bRes)
                                    {
                                        // Stored under the model's name (e.g. LoadInertiaMass)
                                        // with the unconverted SI value.
                                        iparablock.SetObjectParameter(propName, dValInSI);

                                        // Unlike the torque case, a valid result is returned even
                                        // when the startup list is unchanged.
                                        var retStartup = TcLogic.Startuplist.EnsureSoEInitCmd(chnNo, (SoEData)drvPara.GetTopPara(), bIsChnDisabled);
                                        if (retStartup.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retStartup.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            TcLogic.SaveStartuplist(false);
                                        }
                                        ret = new VerifyResult() { IsValid = true };
                                    }
                                }
                            }
                        }
                    }
                    // Ends the load branch; a valid ret triggers SetDirty in the finally block.
                    return ret;
                }

                // Filter parameters are numbered per filter: the drive parameter name is the model
                // name with the filter Id appended.
                if (iparablock is ControllerFilter filter)
                {
                    // E.g. a propName ending in "_n" followed by Id 2 gives that name with "2"
                    // appended; the lookup uses block id 0 while the write uses chnNo.
                    var soeDataItemFilterPara = GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id, 0) as SoEDataItem;
                    if (soeDataItemFilterPara != null)
                    {
                        // Collects every top-level SoE parameter changed by this call, so
                        // coefficients and init commands are handled once for all of them.
                        List<SoEData> updatePara = new List<SoEData>();

                        // A block without this property writes nothing, so updatePara stays empty
                        // and null is returned.
                        if (iparablock.HasParameter(propName))
                        {
                            // Changing the filter type may leave the other filter settings invalid
                            // for the new type, so after the type is written they are checked and
                            // corrected.
                            if (propName == DriveManagerParaNames.Filter_Type_n)
                            {
                                // Truncates the double to int before the enum cast, as for the
                                // supply type.
                                var flrType = (ControllerFilterType)((int)dValInSI);
                                // Mapping: NoFilter "0", LowPass1stOrder "1",
                                // PhaseCorrection1stOrder "2", LowPass2ndOrder "3",
                                // PhaseCorrection2ndOrder "4", Notch "5"; any other value writes
                                // nothing.
                                if ((int)flrType == (int)ControllerFilterType.NoFilter)
                                {
                                    bRes = soeDataItemFilterPara.SetDisplayValue(chnNo, WhichValue.SetValue, "0", TcLogic.CurrentCulture);
                                }
                                else if (flrType == ControllerFilterType.LowPass1stOrder)
                                {
                                    bRes = soeDataItemFilterPara.SetDisplayValue(chnNo, WhichValue.SetValue, "1", TcLogic.CurrentCulture);
                                }
                                else if (flrType == ControllerFilterType.PhaseCorrection1stOrder)
                                {
                                    bRes = soeDataItemFilterPara.SetDisplayValue(chnNo, WhichValue.SetValue, "2", TcLogic.CurrentCulture);
                                }
                                else if (flrType == ControllerFilterType.LowPass2ndOrder)
                                {
                                    bRes = soeDataItemFilterPara.SetDisplayValue(chnNo, WhichValue.SetValue, "3", TcLogic.CurrentCulture);
                                }
                                else if (flrType == ControllerFilterType.PhaseCorrection2ndOrder)
                                {
                                    bRes = soeDataItemFilterPara.SetDisplayValue(chnNo, WhichValue.SetValue, "4", TcLogic.CurrentCulture);
                                }
                                else if (flrType == ControllerFilterType.Notch)
                                {
                                    bRes = soeDataItemFilterPara.SetDisplayValue(chnNo, WhichValue.SetValue, "5", TcLogic.CurrentCulture);
                                }

                                // The corrections below run only after the new type has been
                                // written.
                                if (bRes)
                                {
                                    updatePara.Add((SoEData)soeDataItemFilterPara.GetTopPara());
                                    // Refreshes the block from the parameter list; the checks
                                    // below read the filter's frequency and damping properties
                                    // after this call.
                                    UpdateModelWithPara(drvTree, _parameters, iparablock, WhichValue.SetValue);
                                    // A first-order phase correction needs the high-pass frequency
                                    // to be above the low-pass frequency.
                                    if (flrType == ControllerFilterType.PhaseCorrection1stOrder)
                                    {
                                        if ((filter.HighPassFrequency) <= filter.LowPassFrequency)
                                        {
                                            //this is not allowed
                                            SoEDataItem soeDataItemFreqLow = GetParamterPerDMPropName(drvTree,
                                                _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + filter.Id,
                                                0) as SoEDataItem;
                                            SoEDataItem soeDataItemFreqHigh = GetParamterPerDMPropName(drvTree,
                                                _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + filter.Id,
                                                0) as SoEDataItem;
                                            if (soeDataItemFreqLow != null && soeDataItemFreqHigh != null)
                                            {
                                                // Ratio between the two corner frequencies used by
                                                // the corrections below.
                                                var scl = 0.5;
                                                // The upper limit is read from the low-pass
                                                // frequency parameter's MaxValue and used as the
                                                // ceiling for both frequencies.
                                                var curHighPassFreqUiMax =
                                                    soeDataItemFreqLow.TryGetDoubleValueInUnit(chnNo, WhichValue.MaxValue,
                                                        TcLogic.CurrentCulture);
                                                if (curHighPassFreqUiMax != null)
                                                {
                                                    // The low-pass frequency is already at or above the
                                                    // ceiling, so the high-pass frequency cannot be
                                                    // raised above it; both are reset instead.
                                                    if (filter.LowPassFrequency >= curHighPassFreqUiMax.Value)
                                                    {
                                                        // E.g. a ceiling of 2000 gives low-pass 1000 and
                                                        // high-pass 2000.
                                                        double lowFreqToSet = curHighPassFreqUiMax.Value;
                                                        double highFreqToSet = scl * lowFreqToSet;
                                                        // The smaller value goes into the low-pass item and
                                                        // the larger into the high-pass item; the model is
                                                        // updated only if both writes succeed.
                                                        if (soeDataItemFreqLow.SetDisplayValue(chnNo, WhichValue.SetValue,
                                                                highFreqToSet.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture) &&
                                                            soeDataItemFreqHigh.SetDisplayValue(chnNo, WhichValue.SetValue,
                                                                lowFreqToSet.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                                        {
                                                            // Model values mirror the two writes so later checks
                                                            // and SetFilterCoefficients see the corrected pair.
                                                            filter.LowPassFrequency = highFreqToSet;
                                                            filter.HighPassFrequency = lowFreqToSet;
                                                            // Parameters are added to updatePara at most once,
                                                            // matched by SoE Index.
                                                            if (updatePara.FirstOrDefault(s =>
                                                                    s.Index == soeDataItemFreqLow.Index) == null)
                                                            {
                                                                updatePara.Add((SoEData)soeDataItemFreqLow.GetTopPara());
                                                            }

                                                            if (updatePara.FirstOrDefault(s =>
                                                                    s.Index == soeDataItemFreqHigh.Index) == null)
                                                            {
                                                                updatePara.Add((SoEData)soeDataItemFreqHigh.GetTopPara());
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Raises the high-pass frequency to twice the
                                                        // low-pass frequency, capped at the ceiling, e.g.
                                                        // low-pass 300 with ceiling 2000 gives 600.
                                                        double fToSet =
                                                            Math.Min(curHighPassFreqUiMax.Value,
                                                                filter.LowPassFrequency / scl);
                                                        if (soeDataItemFreqHigh.SetDisplayValue(chnNo, WhichValue.SetValue,
                                                            fToSet.ToString(TcLogic.CurrentCulture),
                                                            TcLogic.CurrentCulture))
                                                        {
                                                            filter.HighPassFrequency = fToSet;
                                                            if (updatePara.FirstOrDefault(s =>
                                                                    s.Index == soeDataItemFreqHigh.Index) == null)
                                                            {
                                                                updatePara.Add((SoEData)soeDataItemFreqHigh.GetTopPara());
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (flrType == ControllerFilterType.LowPass2ndOrder ||
                                             flrType == ControllerFilterType.PhaseCorrection2ndOrder)
                                    {
                                        // Second-order types need a positive low-pass damping;
                                        // zero or negative values are replaced by 0.5.
                                        if ((filter.LowPassDamping) <= double.Epsilon)
                                        {
                                            SoEDataItem soeDataItemDampingLow = GetParamterPerDMPropName(drvTree,
                                                _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + filter.Id,
                                                0) as SoEDataItem;
                                            if (soeDataItemDampingLow != null)
                                            {
                                                double dampNew = 0.5;
                                                if (soeDataItemDampingLow.SetDisplayValue(chnNo, WhichValue.SetValue,
                                                    dampNew.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                                {
                                                    filter.LowPassDamping = dampNew;
                                                    if (updatePara.FirstOrDefault(s =>
                                                            s.Index == soeDataItemDampingLow.Index) == null)
                                                    {
                                                        updatePara.Add((SoEData)soeDataItemDampingLow.GetTopPara());
                                                    }
                                                }
                                            }
                                        }

                                        // Only the second-order phase correction also uses the
                                        // high-pass damping, which gets the same 0.5 default.
                                        if (flrType == ControllerFilterType.PhaseCorrection2ndOrder &&
                                            (filter.HighPassDamping) <= double.Epsilon)
                                        {
                                            SoEDataItem soeDataItemDampingHigh = GetParamterPerDMPropName(drvTree,
                                                _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + filter.Id,
                                                0) as SoEDataItem;

                                            if (soeDataItemDampingHigh != null)
                                            {
                                                double dampNew = 0.5;
                                                if (soeDataItemDampingHigh.SetDisplayValue(chnNo, WhichValue.SetValue,
                                                    dampNew.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                                {
                                                    filter.HighPassDamping = dampNew;
                                                    if (updatePara.FirstOrDefault(s =>
                                                            s.Index == soeDataItemDampingHigh.Index) == null)
                                                    {
                                                        updatePara.Add((SoEData)soeDataItemDampingHigh.GetTopPara());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (flrType == ControllerFilterType.Notch)
                                    {
                                        // A notch uses one centre frequency, so the high-pass
                                        // frequency is set equal to the low-pass frequency.
                                        if (filter.HighPassFrequency != filter.LowPassFrequency)
                                        {
                                            SoEDataItem soeDataItemFreqHigh = GetParamterPerDMPropName(drvTree,
                                                _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + filter.Id,
                                                0) as SoEDataItem;
                                            if (soeDataItemFreqHigh != null)
                                            {
                                                if (soeDataItemFreqHigh.SetDisplayValue(chnNo, WhichValue.SetValue,
                                                    filter.LowPassFrequency.ToString(TcLogic.CurrentCulture),
                                                    TcLogic.CurrentCulture))
                                                {
                                                    filter.HighPassFrequency = filter.LowPassFrequency;
                                                    if (updatePara.FirstOrDefault(s =>
                                                            s.Index == soeDataItemFreqHigh.Index) == null)
                                                    {
                                                        updatePara.Add((SoEData)soeDataItemFreqHigh.GetTopPara());
                                                    }
                                                }
                                            }
                                        }

                                        // The low-pass damping is fixed first because the
                                        // high-pass damping below is derived from it.
                                        if ((filter.LowPassDamping) <= double.Epsilon)
                                        {
                                            SoEDataItem soeDataItemDampingLow = GetParamterPerDMPropName(drvTree,
                                                _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + filter.Id,
                                                0) as SoEDataItem;
                                            if (soeDataItemDampingLow != null)
                                            {
                                                double dampNew = 0.5;
                                                if (soeDataItemDampingLow.SetDisplayValue(chnNo, WhichValue.SetValue,
                                                    dampNew.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                                {
                                                    filter.LowPassDamping = dampNew;
                                                    if (updatePara.FirstOrDefault(s =>
                                                            s.Index == soeDataItemDampingLow.Index) == null)
                                                    {
                                                        updatePara.Add((SoEData)soeDataItemDampingLow.GetTopPara());
                                                    }
                                                }
                                            }
                                        }

                                        // The high-pass damping must be positive and below the
                                        // low-pass damping; otherwise it is recalculated.
                                        if ((filter.HighPassDamping) <= double.Epsilon ||
                                            filter.HighPassDamping >= filter.LowPassDamping)
                                        {
                                            SoEDataItem soeDataItemDampingHigh = GetParamterPerDMPropName(drvTree,
                                                _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + filter.Id,
                                                0) as SoEDataItem;
                                            if (soeDataItemDampingHigh != null)
                                            {
                                                // The value 20.0 enters the formula below, which
                                                // divides the low-pass damping by a power of ten.
                                                double att = 20.0;
                                                // 10^(20/20) = 10, so the high-pass damping becomes
                                                // a tenth of the low-pass damping, e.g. 0.5 gives
                                                // 0.05.
                                                double dampNew = filter.LowPassDamping / Math.Pow(10.0, att / 20.0);
                                                if (soeDataItemDampingHigh.SetDisplayValue(chnNo, WhichValue.SetValue,
                                                    dampNew.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                                {
                                                    filter.HighPassDamping = dampNew;
                                                    if (updatePara.FirstOrDefault(s =>
                                                            s.Index == soeDataItemDampingHigh.Index) == null)
                                                    {
                                                        updatePara.Add((SoEData)soeDataItemDampingHigh.GetTopPara());
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Parameters other than the filter type are written unchanged and
                                // stored on the block directly.
                                bRes = soeDataItemFilterPara.SetDisplayValue(chnNo, WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                if (bRes)
                                {
                                    iparablock.SetObjectParameter(propName, dValInSI);
                                    if (updatePara.FirstOrDefault(s => s.Index == soeDataItemFilterPara.Index) == null)
                                    {
                                        updatePara.Add((SoEData)soeDataItemFilterPara.GetTopPara());
                                    }
                                }
                            }

                            // Nothing changed means no coefficient update, no startup entry and a
                            // null result.
                            if (updatePara.Count > 0)
                            {
                                // Runs after all frequency and damping corrections, so the
                                // coefficients are derived from the final values; it receives
                                // updatePara as an argument.
                                SetFilterCoefficients(drvTree, _parameters, chnNo, filter, updatePara);

                                // Every changed parameter gets its own init command, but the list
                                // is saved at most once for the whole batch.
                                int sucessCnt = 0;
                                foreach (SoEData sdItem in updatePara)
                                {
                                    var retStartup = TcLogic.Startuplist.EnsureSoEInitCmd(chnNo, sdItem, bIsChnDisabled);
                                    if (retStartup.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retStartup.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        sucessCnt++;
                                    }
                                }

                                if (sucessCnt > 0)
                                {
                                    TcLogic.SaveStartuplist(false);
                                }

                                // Valid as soon as at least one parameter was written, whether or
                                // not the startup list changed.
                                ret = new VerifyResult() { IsValid = true };
                            }
                        }
                    }
                    return ret;
                }

                // Modulo settings are checked as a whole through the axis main input before any
                // parameter is written.
                if (iparablock is DriveModuloType modulo)
                {
                    // Null when the tree node is not an inverter channel; it is passed on as is.
                    var ivtChannel = drvTree as DMInverterChannelType;
                    // Refreshes the axis input from the parameter list before it is read, so
                    // Verify works on current drive values.
                    UpdateAxisMainInput(ivtChannel, 0, _parameters);

                    AX5000AxisMainInput axisInput = GetAxisMainInput(ivtChannel, 0, _parameters) as AX5000AxisMainInput;
                    if (axisInput != null)
                    {
                        // Switching modulo on needs the full set of modulo result parameters;
                        // switching off only writes the flag.
                        if (propName == DriveManagerParaNames.Modulo_IsOn)
                        {
                            // The double is truncated to int, then any non-zero value means on:
                            // 1.0 gives true, 0.4 gives 0 and so false.
                            bool bIsModuleOnNew = Convert.ToBoolean((int)dValInSI);
                            bool bIsModuleOnOrg = axisInput.IsDrvModuloOn;
                            axisInput.IsDrvModuloOn = bIsModuleOnNew;

                            // The new flag is set on the input first, so Verify checks the
                            // combination that would result.
                            var verRet = AX5000AxisMainBuilder.Verify(axisInput);
                            if (verRet != null && !verRet.IsValid)
                            {
                                // Restores the previous flag, so a rejected change leaves the axis
                                // input as it was, and returns the verification result.
                                axisInput.IsDrvModuloOn = bIsModuleOnOrg;
                                return verRet;
                            }

                            List<SoEData> lstPara = new List<SoEData>();
                            if (bIsModuleOnNew)
                            {
                                // A null result leaves ret null and writes no parameters, not even
                                // the flag.
                                var axisResult = AX5000AxisMainBuilder.GetResult(axisInput);
                                if (axisResult != null)
                                {
                                    //need to set main result parameters
                                    SoEDataItem soeDataItemModuloOn = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_IsOn, 0) as SoEDataItem;
                                    if (soeDataItemModuloOn != null)
                                    {
                                        if (iparablock.HasParameter(DriveManagerParaNames.Modulo_IsOn))
                                        {
                                            if (soeDataItemModuloOn.SetDisplayValue(chnNo, WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                            {
                                                iparablock.SetObjectParameter(DriveManagerParaNames.Modulo_IsOn, dValInSI);

                                                if (lstPara.FirstOrDefault(s => s.Index == soeDataItemModuloOn.Index) == null)
                                                {
                                                    lstPara.Add((SoEData)soeDataItemModuloOn.GetTopPara());
                                                }
                                            }
                                        }
                                    }

                                    // The flag parameter, if written, is in lstPara;
                                    // SetDriveModuloParameters receives that list together with
                                    // axisResult and produces the returned result.
                                    ret = SetDriveModuloParameters(drvTree, _parameters, iparablock, chnNo, bIsChnDisabled, lstPara, axisResult);
                                }
                            }
                            else
                            {
                                // Switching off writes only the flag and its init command; ret is
                                // not assigned, so the method returns null and the finally block
                                // does not mark the drive dirty.
                                SoEDataItem soeDataItemModuloOn = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_IsOn, 0) as SoEDataItem;
                                if (soeDataItemModuloOn != null)
                                {
                                    if (iparablock.HasParameter(DriveManagerParaNames.Modulo_IsOn))
                                    {
                                        if (soeDataItemModuloOn.SetDisplayValue(chnNo, WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                        {
                                            iparablock.SetObjectParameter(DriveManagerParaNames.Modulo_IsOn, dValInSI);

                                            var retStartup = TcLogic.Startuplist.EnsureSoEInitCmd(chnNo, (SoEData)soeDataItemModuloOn.GetTopPara(), bIsChnDisabled);
                                            if (retStartup.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retStartup.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                            {
                                                TcLogic.SaveStartuplist(false);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (propName == DriveManagerParaNames.Modulo_Value)
                        {
                            // A new modulo value is only applied while modulo is on in the model;
                            // otherwise ret stays null.
                            if (modulo.IsModuloOn)
                            {
                                // The current value and remainder are saved so the input can be
                                // restored if Verify rejects the new value.
                                uint? curDrvModuloValOri = axisInput.CurDrvModuloValue;
                                ScalingFactor curDrvModuloReminderOri = axisInput.CurDrvModuloReminder;
                                // Only the value changes; the remainder's numerator and
                                // denominator are passed back unchanged.
                                axisInput.SetCurDrvModuloAndReminderValue(dValInSI, curDrvModuloReminderOri?.Numerator, curDrvModuloReminderOri?.Denominator);

                                var verRet = AX5000AxisMainBuilder.Verify(axisInput);
                                if (verRet != null && !verRet.IsValid)
                                {
                                    // Rollback uses the saved value, which may be null, with the
                                    // same remainder.
                                    axisInput.SetCurDrvModuloAndReminderValue(curDrvModuloValOri, curDrvModuloReminderOri?.Numerator, curDrvModuloReminderOri?.Denominator);
                                    return verRet;
                                }

                                var axisResult = AX5000AxisMainBuilder.GetResult(axisInput);
                                if (axisResult != null)
                                {
                                    List<SoEData> lstPara = new List<SoEData>();

                                    // Starts from an empty list because no parameter was written
                                    // yet on this path.
                                    ret = SetDriveModuloParameters(drvTree, _parameters, iparablock, chnNo, bIsChnDisabled, lstPara, axisResult);
                                }
                            }
                        }
                    }
                    return ret;
                }
            }
            catch (DMException ex)
            {
                // DMException is turned into an invalid result carrying its message instead of
                // being propagated.
                ret = new VerifyResult() { IsValid = false, ErrMessage = ex.Message };
            }
            catch (Exception ex)
            {
                // Any other exception is written to the report and rethrown unchanged to the
                // caller.
                WriteReport(ex.ToString(), ReportType.Error);
                throw;
            }
            finally
            {
                // Runs after every return inside the try, so each branch that yields a valid
                // result marks the root drive dirty.
                if (ret != null && ret.IsValid)
                {
                    TcLogic.RootTcDMDrive.SetDirty();
                }
            }

            // Reached when no block type matched (ret null) or after a DMException (invalid
            // result).
            return ret;
        }

        /// <summary>
        /// Loads the offline parameter list from TcLogic and hands it to the overload that takes an
        /// explicit list; the result is that overload's result.
        /// </summary>
        public async Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, IParameterBlock iparablock, string propName, WhichValue whichValue)
        {
            List<ParaData> lstPara = TcLogic.GetOfflineParameterlist();
            return await TryUpdateDMParaWithDrivePara(drvTree, lstPara, iparablock, propName, whichValue);
        }
    }
}
