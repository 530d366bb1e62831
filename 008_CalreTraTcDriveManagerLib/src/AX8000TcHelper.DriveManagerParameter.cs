/*
 * Pushes drive-manager model values for an AX8000 drive into its CoE parameter list and records
 * each changed item as a startup init command. SetDriveParaWithDMPara reads the value from the
 * parameter block and writes it into the matched CoEDataItem. TrySetDriveManagerParameter takes a
 * caller value in SI units, converts or encodes it per property, writes the matched item and
 * mirrors the value into the block. For controller filters it also repairs dependent frequencies
 * and dampings, and for modulo settings it verifies first and calls itself for the modulo value
 * and position range. All write paths end the same way: check CanRefreshCRC, ensure an init
 * command in TcLogic.Startuplist, save the list when a command was created or updated, then
 * refresh the CRC if the earlier check allowed it. The async TryUpdateDMParaWithDrivePara overload
 * fetches the offline list and delegates to the overload that takes a list.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerLib.Exceptions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.Ads;


using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// update drive with ParaData list from DM tree
        /// </summary>
        /// <remarks>only infeed/regen main suply and inverter device parameters can be updated</remarks>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <param name="iparablock"></param>
        /// <param name="propName"></param>
        public void SetDriveParaWithDMPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName)
        {

            // Only infeed and regen mains blocks and the inverter device block are handled here;
            // any other block type leaves the drive untouched and the method returns without
            // effect.
            if (iparablock is InfeedTypePowerSupplyMains || iparablock is RegenTypePowerSupplyMains
               || iparablock is DMInverterTypeDevice)
            {
                //match proper item with model item
                CoEDataItem matchedParaData = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                // The item is looked up by the drive-manager property name, and the block must
                // also expose that property; if either check fails, nothing is written and no init
                // command is touched.
                if (matchedParaData != null && iparablock.HasParameter(propName))
                {
                    // Later receives the CanRefreshCRC result, taken before the startup list is
                    // changed.
                    bool flag;
                    // The block's supply type is encoded as the drive value: PHASE_3_AC becomes 0,
                    // PHASE_1_AC becomes 1 and PHASE_1_DC becomes 2. Any other enum value writes
                    // nothing, but the init-command step below still runs for the unchanged item.
                    if (propName == "PowerSupplyType" || propName == "PowerSupplyRegeneratorPowerSupplyType")
                    {
                        MainSupplyType type;
                        // An infeed block reads its own PowerSupplyType; any other block reaching
                        // this branch is read through RegenTypePowerSupplyMains.
                        if (iparablock is InfeedTypePowerSupplyMains)
                        {
                            type = (iparablock as InfeedTypePowerSupplyMains).PowerSupplyType;
                        }
                        else
                        {
                            type = (iparablock as RegenTypePowerSupplyMains).PowerSupplyType;
                        }
                        if (type == MainSupplyType.PHASE_3_AC)
                        {
                            matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                   ((int)0).ToString(), TcLogic.CurrentCulture, true, true);

                        }
                        else if (type == MainSupplyType.PHASE_1_AC)
                        {
                            matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                   ((int)1).ToString(), TcLogic.CurrentCulture, true, true);
                        }
                        else if (type == MainSupplyType.PHASE_1_DC)
                        {
                            matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                   ((int)2).ToString(), TcLogic.CurrentCulture, true, true);
                        }

                    }
                    else if (propName == "UmainsPhaseErrDetection" || propName == "LongFilterForUmainsPhaseErrDetection")
                    {
                        // the davality of the para is direct mapped from UI options, 
                        //and each represents a bit in a ushot packed data type
                        int paraValue = (int)iparablock.GetObjectParameter(propName);

                        // The current packed word is read first so that only one bit is replaced
                        // and the other bits of the word are carried over.
                        var oldValue = matchedParaData.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);//every time, the default value will be crunched
                        // Bit packing is done only when the current value can be read and the
                        // item's value type is ushort; otherwise this property writes nothing.
                        if (oldValue.HasValue && matchedParaData.ValueType == typeof(ushort))
                        {

                            // The double read back is truncated to an int so it can be combined
                            // bitwise.
                            int davalue = (int)oldValue.Value;
                            if (propName == "UmainsPhaseErrDetection")
                            {
                                // The word is ANDed with the mask GetMask returns for bit 2, width
                                // 1, and the new bit is then ORed in at position 2. For example, a
                                // masked word of 3 with a UI value of 0 gives 3 | 4 = 7.
                                ushort pckMask = ParaData.GetMask<ushort>(2, 1);
                                // The sense is inverted: a UI value of 0 sets the bit to 1, and
                                // any non-zero UI value sets it to 0.
                                var bitValue = paraValue == 0 ? 1 : 0;
                                davalue = (davalue & pckMask) | (bitValue << 2);

                            }
                            else if (propName == "LongFilterForUmainsPhaseErrDetection")
                            {
                                // Same scheme at bit 3, with the UI value used directly. A UI
                                // value of 1 adds 8 to the masked word.
                                ushort pckMask = ParaData.GetMask<ushort>(3, 1);
                                var bitValue = paraValue;
                                davalue = (davalue & pckMask) | (bitValue << 3);
                            }

                            // The packed result is written back as a whole integer string in the
                            // current culture.
                            matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                davalue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                        }

                    }
                    else
                    {
                        // Every other property is copied as a plain double from the block and
                        // formatted in the current culture before being written.
                        double paraValue = iparablock.GetParameter(propName);
                        matchedParaData.SetDisplayValue(WhichValue.SetValue,
                            paraValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true, true);


                    }
                    // CanRefreshCRC is checked before the startup list changes, so the decision
                    // reflects the state before this edit.
                    flag = TcLogic.CanRefreshCRC();
                    // EnsureCoEInitCmd returns a tuple whose Item2 reports what happened to the
                    // init command for this item.
                    var ret = TcLogic.Startuplist.EnsureCoEInitCmd(matchedParaData);
                    // The startup list is saved only when an init command was actually added or
                    // changed, so an unchanged value causes no save.
                    if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                    {
                        // Saves the modified startup list before the CRC is recomputed, so the
                        // refresh works on the saved content.
                        TcLogic.SaveStartuplist(false);
                        if (flag)
                        {
                            // Refreshes the CRC only if CanRefreshCRC allowed it before this edit.
                            TcLogic.RefreshCRC();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Sets a drive manager parameter, using the offline parameter list.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="iparablock"></param>
        /// <param name="propName"></param>
        /// <param name="dValInSI"></param>
        /// <returns></returns>
        public VerifyResult TrySetDriveManagerParameter(
            IDriveTree drvTree,
            IParameterBlock iparablock,
            string propName,
            double dValInSI)
        {
            // This overload uses the offline parameter list as its source and defers all work to
            // the overload that takes the list explicitly.
            var _parameters = TcLogic.GetOfflineParameterlist();
            return TrySetDriveManagerParameter(drvTree, _parameters, iparablock, propName, dValInSI);

        }

        /// <summary>
        /// Sets a drive manager parameter in the given parameter list and in the parameter block.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <param name="iparablock"></param>
        /// <param name="propName"></param>
        /// <param name="dValInSI"></param>
        public VerifyResult TrySetDriveManagerParameter(
            IDriveTree drvTree,
            List<ParaData> _parameters,
            IParameterBlock iparablock,
            string propName,
            double dValInSI)
        {

            // Stays null when nothing was applied: no matching item, a rejected write, an
            // unhandled property or an unhandled block type. That is distinct from IsValid false,
            // which comes only from a DMException or a failed modulo verification.
            VerifyResult verifyResult = null;
            bool flag = false;
            // With an empty or missing parameter list, or no block, the method returns null before
            // touching anything.
            if (_parameters == null || _parameters.Count == 0 || iparablock == null)
            {
                return verifyResult;
            }
            // A DMException becomes an invalid result carrying its message; any other exception is
            // reported and rethrown.
            try
            {
                // These three block types share the supply and bit-packing rules of
                // SetDriveParaWithDMPara, but here the value comes from dValInSI instead of from
                // the block.
                if (iparablock is InfeedTypePowerSupplyMains || iparablock is RegenTypePowerSupplyMains
                    || iparablock is DMInverterTypeDevice)
                {
                    //match proper item with model item
                    CoEDataItem matchedParaData = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                    // Same guard as SetDriveParaWithDMPara: the item must be found and the block
                    // must expose the property.
                    if (matchedParaData != null && iparablock.HasParameter(propName))
                    {
                        if (propName == "PowerSupplyType" || propName == "PowerSupplyRegeneratorPowerSupplyType")
                        {


                            // The SI value carries the enum ordinal and is truncated to an int
                            // before the cast. A value that matches none of the three supply types
                            // leaves flag false, so the result is null.
                            MainSupplyType type = (MainSupplyType)(int)dValInSI;
                            if (type == MainSupplyType.PHASE_3_AC)
                            {
                                // flag records whether SetDisplayValue accepted the text; only an
                                // accepted write is mirrored into the block and the startup list.
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)0).ToString(), TcLogic.CurrentCulture, false, true);

                            }
                            else if (type == MainSupplyType.PHASE_1_AC)
                            {
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)1).ToString(), TcLogic.CurrentCulture, false, true);
                            }
                            else if (type == MainSupplyType.PHASE_1_DC)
                            {
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)2).ToString(), TcLogic.CurrentCulture, false, true);
                            }

                        }
                        else if (propName == "UmainsPhaseErrDetection" || propName == "LongFilterForUmainsPhaseErrDetection")
                        {
                            // the davality of the para is direct mapped from UI options, 
                            //and each represents a bit in a ushot packed data type

                            var oldValue = matchedParaData.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);//every time, the default value will be crunched
                            // If the old word cannot be read or the item is not a ushort, flag
                            // stays false and the method returns null.
                            if (oldValue.HasValue && matchedParaData.ValueType == typeof(ushort))
                            {

                                // The previous word is truncated to an int so the single bit can
                                // be replaced while the other bits are kept.
                                int davalue = (int)oldValue.Value;
                                if (propName == "UmainsPhaseErrDetection")
                                {
                                    ushort pckMask = ParaData.GetMask<ushort>(2, 1);
                                    // Inverted as in SetDriveParaWithDMPara: an SI value of 0 sets
                                    // bit 2, and any non-zero value clears it.
                                    var bitValue = (int)dValInSI == 0 ? 1 : 0;
                                    davalue = (davalue & pckMask) | (bitValue << 2);

                                }
                                else if (propName == "LongFilterForUmainsPhaseErrDetection")
                                {
                                    ushort pckMask = ParaData.GetMask<ushort>(3, 1);
                                    // The truncated SI value is shifted to bit 3 as is. A value of
                                    // 1 contributes 8.
                                    var bitValue = (int)dValInSI;
                                    davalue = (davalue & pckMask) | (bitValue << 3);
                                }

                                // The packed word, not dValInSI, is what reaches the CoE item.
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                    davalue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                            }

                        }
                        else
                        {
                            // Any other property of these blocks is written as the SI value in
                            // text form.
                            flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                        }
                        // The block always receives the raw dValInSI, not the encoded drive value,
                        // so the block keeps the model's value while the CoE item holds the
                        // drive's encoding.
                        if (flag)
                        {
                            iparablock.SetObjectParameter(propName, dValInSI);
                            // Checked before EnsureCoEInitCmd so the CRC decision reflects the
                            // state before this edit.
                            bool needRefreshCrc = TcLogic.CanRefreshCRC();
                            var ret = TcLogic.Startuplist.EnsureCoEInitCmd(matchedParaData);
                            if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew
                                || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {

                                TcLogic.SaveStartuplist(false);
                                if (needRefreshCrc)
                                {
                                    TcLogic.RefreshCRC();
                                }

                            }
                            // A successful write counts as valid even when the init command was
                            // already up to date and nothing was saved.
                            verifyResult = new VerifyResult() { IsValid = true };

                        }
                    }
                }
                else if (iparablock is InverterChannelTypeBlockLoad)
                {
                    // Load data lives on a channel block; the load block is used only when it has
                    // a parent.
                    InverterChannelTypeBlockLoad blk = (InverterChannelTypeBlockLoad)iparablock;
                    // A load block without a parent is skipped, and the result stays null.
                    if ((DMInverterChannelTypeBlock)blk.Parent != null)
                    {
                        //match proper item with model item
                        CoEDataItem matchedParaData = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        if (matchedParaData != null && iparablock.HasParameter(propName))
                        {
                            // Only three load properties are handled. Any other property leaves
                            // flag false and returns null.
                            if (propName == "MaxApplicationTorqueForce")
                            {
                                // The drive stores the maximum application torque as a percentage
                                // of the motor's rated torque, so the rated torque item is looked
                                // up as well.
                                var motorRatedTorqueData = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MotorRatedTorque");
                                if (motorRatedTorqueData != null)
                                {
                                    var motorRatedTorqueNm = motorRatedTorqueData.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                                    // A missing, zero or negative rated torque writes nothing,
                                    // which avoids a division by zero; the result is then null.
                                    if (motorRatedTorqueNm.HasValue && motorRatedTorqueNm.Value > 0)
                                    {
                                        // The percentage is rounded to a whole number. For
                                        // example, 3 Nm against a rated torque of 2 Nm gives
                                        // round(150.0) = 150.
                                        int newPercentValue = (int)Math.Round(dValInSI / motorRatedTorqueNm.Value * 100);
                                        flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                            newPercentValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                                    }
                                }


                            }
                            else if (propName == "MaxApplicationSpeed")
                            {
                                double maxApplicationSpeedRpm = dValInSI;
                                // For a rotary motor the SI angular speed is converted to rpm and
                                // rounded to a whole number. For example, 104.72 rad/s becomes
                                // 1000 rpm. Otherwise the SI value passes unchanged.
                                if (blk.IsMotorRotary == true)//motor rotary 
                                {
                                    maxApplicationSpeedRpm = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute).ConvertFromSI(dValInSI), 0);
                                }
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                            maxApplicationSpeedRpm.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                            }
                            else if (propName == "LoadInertiaMass")
                            {
                                // Load inertia or mass is written in SI without conversion.
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                            dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                            }
                            if (flag)
                            {
                                // As in the other branches, the block gets the SI input, not the
                                // percent or rpm value written to the drive.
                                iparablock.SetObjectParameter(propName, dValInSI);
                                bool needRefreshCrc = TcLogic.CanRefreshCRC();
                                var ret = TcLogic.Startuplist.EnsureCoEInitCmd(matchedParaData);
                                if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew
                                    || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {

                                    TcLogic.SaveStartuplist(false);
                                    if (needRefreshCrc)
                                    {
                                        TcLogic.RefreshCRC();
                                    }

                                }
                                // Returned as valid after a successful write, whether or not the
                                // startup list changed.
                                verifyResult = new VerifyResult() { IsValid = true };

                            }
                        }
                    }


                }
                else if (iparablock is ControllerFilter)
                {

                    ControllerFilter drvfilter = iparablock as ControllerFilter;
                    // Filter items are named per filter instance by appending the filter Id to the
                    // property name; for Id 2 the lookup key is propName followed by "2".
                    // HasParameter still checks the plain property name.
                    CoEDataItem matchedParaData = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName + drvfilter.Id.ToString());
                    if (matchedParaData != null && iparablock.HasParameter(propName))
                    {
                        // Changing the filter type also repairs the filter's other parameters so
                        // they stay consistent with the new type.
                        if (propName == DriveManagerParaNames.Filter_Type_n)
                        {

                            // The SI value carries the filter-type ordinal. It is written as 0 to
                            // 5 in the order of the branches below.
                            ControllerFilterType filterType = (ControllerFilterType)(int)dValInSI;
                            // The zero ordinal is written as 0.
                            if (filterType == 0)
                            {
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)0).ToString(), TcLogic.CurrentCulture, false, true);

                            }
                            else if (filterType == ControllerFilterType.LowPass1stOrder)
                            {
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)1).ToString(), TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.PhaseCorrection1stOrder)
                            {
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)2).ToString(), TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.LowPass2ndOrder)
                            {
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)3).ToString(), TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.PhaseCorrection2ndOrder)
                            {
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)4).ToString(), TcLogic.CurrentCulture, false, true);
                            }
                            else if (filterType == ControllerFilterType.Notch)
                            {
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                                       ((int)5).ToString(), TcLogic.CurrentCulture, false, true);
                            }
                            // Only an accepted type write triggers the corrections and the
                            // init-command work; otherwise the result is null.
                            if (flag)
                            {
                                // Collects every item changed by this type change so that their
                                // init commands are handled together and the list is saved at most
                                // once.
                                List<CoEDataItem> lstCoeDataItems = new List<CoEDataItem>();
                                lstCoeDataItems.Add(matchedParaData);
                                //this will update UI to sync with Model 
                                UpdateModelWithPara(drvTree, _parameters, iparablock, WhichValue.SetValue);
                                // A first-order phase correction needs its high-pass frequency
                                // above its low-pass frequency; otherwise both are corrected.
                                if (filterType == ControllerFilterType.PhaseCorrection1stOrder)
                                {

                                    if (drvfilter.HighPassFrequency <= drvfilter.LowPassFrequency)
                                    {
                                        var lpFreqPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + drvfilter.Id.ToString());
                                        var hpFreqPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + drvfilter.Id.ToString());
                                        if (lpFreqPara != null && hpFreqPara != null)
                                        {
                                            // A factor of 0.5 puts the high-pass corner at twice
                                            // the low-pass corner.
                                            double cornerOffet = 0.5;
                                            // The low-pass item's maximum value serves as the
                                            // upper limit for the high-pass frequency. Without it,
                                            // no correction is made.
                                            var hFreqMaxLimitSI = lpFreqPara.TryGetDoubleValueInUnit(WhichValue.MaxValue, TcLogic.CurrentCulture);
                                            if (hFreqMaxLimitSI.HasValue)
                                            {
                                                // When the low-pass frequency already reaches the
                                                // limit, the high pass is set to the limit and the
                                                // low pass to half of it. For example, a limit of
                                                // 1000 gives a high pass of 1000 and a low pass of
                                                // 500.
                                                if (drvfilter.LowPassFrequency >= hFreqMaxLimitSI.Value)
                                                {
                                                    var hpCorrectedValue = hFreqMaxLimitSI.Value;
                                                    var lpCorrectedValue = cornerOffet * hpCorrectedValue;
                                                    // Both writes must succeed before the filter model
                                                    // is updated. Because && short-circuits, a rejected
                                                    // low-pass write skips the high-pass write.
                                                    if (lpFreqPara.SetDisplayValue(WhichValue.SetValue,
                                                          lpCorrectedValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true) &&
                                                      hpFreqPara.SetDisplayValue(WhichValue.SetValue,
                                                          hpCorrectedValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                                    {
                                                        drvfilter.LowPassFrequency = lpCorrectedValue;
                                                        drvfilter.HighPassFrequency = hpCorrectedValue;
                                                        // Contains avoids adding the same item twice to the
                                                        // init-command list.
                                                        if (!lstCoeDataItems.Contains(lpFreqPara))
                                                        {
                                                            lstCoeDataItems.Add(lpFreqPara);
                                                        }
                                                        if (!lstCoeDataItems.Contains(hpFreqPara))
                                                        {
                                                            lstCoeDataItems.Add(hpFreqPara);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Otherwise the high pass becomes twice the low
                                                    // pass, capped at the limit. With a limit of 1000, a
                                                    // low pass of 300 gives 600, and a low pass of 700
                                                    // gives 1000.
                                                    var hpCorrectedValue = Math.Min(hFreqMaxLimitSI.Value,
                                                        drvfilter.LowPassFrequency / cornerOffet);
                                                    if (hpFreqPara.SetDisplayValue(WhichValue.SetValue,
                                                     hpCorrectedValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                                    {
                                                        // The model is updated only after the drive item
                                                        // accepted the value, which keeps the two in step.
                                                        drvfilter.HighPassFrequency = hpCorrectedValue;
                                                        if (!lstCoeDataItems.Contains(hpFreqPara))
                                                        {
                                                            lstCoeDataItems.Add(hpFreqPara);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (filterType == ControllerFilterType.LowPass2ndOrder
                                    || filterType == ControllerFilterType.PhaseCorrection2ndOrder)
                                {
                                    // A second-order low pass with zero or negative damping gets a
                                    // default damping of 0.5.
                                    if (drvfilter.LowPassDamping <= double.Epsilon)//low pass damping
                                    {
                                        var matchedDataItem1 = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + drvfilter.Id.ToString());
                                        if (matchedDataItem1 != null)
                                        {
                                            var defDamp = 0.5;
                                            if (matchedDataItem1.SetDisplayValue(WhichValue.SetValue,
                                                defDamp.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                drvfilter.LowPassDamping = defDamp;
                                                if (!lstCoeDataItems.Contains(matchedDataItem1))
                                                {
                                                    lstCoeDataItems.Add(matchedDataItem1);
                                                }
                                            }
                                        }
                                    }
                                    // Only the second-order phase correction also uses a high-pass
                                    // damping, which gets the same 0.5 default when zero or
                                    // negative.
                                    if (filterType == ControllerFilterType.PhaseCorrection2ndOrder)
                                    {
                                        if (drvfilter.HighPassDamping <= double.Epsilon)//high pass damping
                                        {
                                            var matchedDataItem1 = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + drvfilter.Id.ToString());
                                            if (matchedDataItem1 != null)
                                            {
                                                var defDamp = 0.5;
                                                if (matchedDataItem1.SetDisplayValue(WhichValue.SetValue,
                                                    defDamp.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                                {
                                                    // The model takes the default only after the drive
                                                    // item accepted it.
                                                    drvfilter.HighPassDamping = defDamp;
                                                    if (!lstCoeDataItems.Contains(matchedDataItem1))
                                                    {
                                                        lstCoeDataItems.Add(matchedDataItem1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (filterType == ControllerFilterType.Notch)
                                {
                                    //Wo
                                    if (drvfilter.LowPassFrequency <= double.Epsilon)
                                    {
                                        // A notch with a zero or negative centre frequency gets a
                                        // default of 10.
                                        var matchedDataItemLPFreq = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + drvfilter.Id.ToString());
                                        if (matchedDataItemLPFreq != null)
                                        {
                                            var defaultValue = 10;
                                            if (matchedDataItemLPFreq.SetDisplayValue(WhichValue.SetValue,
                                                defaultValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                drvfilter.LowPassFrequency = defaultValue;
                                                if (!lstCoeDataItems.Contains(matchedDataItemLPFreq))
                                                {
                                                    lstCoeDataItems.Add(matchedDataItemLPFreq);
                                                }
                                            }
                                        }
                                    }
                                    //Wz
                                    if (drvfilter.LowPassFrequency != drvfilter.HighPassFrequency)
                                    {
                                        var matchedDataItemHPFreq = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + drvfilter.Id.ToString());
                                        if (matchedDataItemHPFreq != null)
                                        {
                                            if (matchedDataItemHPFreq.SetDisplayValue(WhichValue.SetValue,
                                                drvfilter.LowPassFrequency.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                // Copies the value that was just written to the
                                                // drive item, so model and drive agree.
                                                drvfilter.HighPassFrequency = drvfilter.LowPassFrequency;
                                                if (!lstCoeDataItems.Contains(matchedDataItemHPFreq))
                                                {
                                                    lstCoeDataItems.Add(matchedDataItemHPFreq);
                                                }
                                            }
                                        }
                                    }
                                    //Dp
                                    if (drvfilter.LowPassDamping <= double.Epsilon)
                                    {
                                        // A zero or negative pole damping defaults to 0.5.
                                        var matchedDataItemLPDamping = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + drvfilter.Id.ToString());
                                        if (matchedDataItemLPDamping != null)
                                        {
                                            var defaultValue = 0.5;
                                            if (matchedDataItemLPDamping.SetDisplayValue(WhichValue.SetValue,
                                                defaultValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                drvfilter.LowPassDamping = defaultValue;
                                                if (!lstCoeDataItems.Contains(matchedDataItemLPDamping))
                                                {
                                                    lstCoeDataItems.Add(matchedDataItemLPDamping);
                                                }
                                            }
                                        }
                                    }
                                    //Dz
                                    if (drvfilter.HighPassDamping <= double.Epsilon || drvfilter.HighPassDamping >= drvfilter.LowPassDamping)
                                    {
                                        var matchedDataItemHPDamping = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + drvfilter.Id.ToString());
                                        if (matchedDataItemHPDamping != null)
                                        {
                                            //note: in ui, the depth will be inside [20,60], what's more,the depth may can't be 
                                            //changed when it has no effect, like [20=0.5*(10^(-20/20))]
                                            var depth = 20;
                                            // A depth of 20 divides the pole damping by 10^(20/20)
                                            // = 10. With the default pole damping of 0.5, the zero
                                            // damping becomes 0.05.
                                            var defaultValue = drvfilter.LowPassDamping / Math.Pow(10, depth / 20.0);
                                            if (matchedDataItemHPDamping.SetDisplayValue(WhichValue.SetValue,
                                                defaultValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                                            {
                                                drvfilter.HighPassDamping = defaultValue;
                                                if (!lstCoeDataItems.Contains(matchedDataItemHPDamping))
                                                {
                                                    lstCoeDataItems.Add(matchedDataItemHPDamping);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The list always holds at least the filter-type item added above,
                                // so this block runs whenever the type write succeeded.
                                if (lstCoeDataItems.Count > 0)
                                {
                                    bool needRefreshCrc = TcLogic.CanRefreshCRC();
                                    // Counts created or updated init commands so that the save and
                                    // the CRC refresh happen once for the whole batch.
                                    var updateCounter = 0;
                                    foreach (var item in lstCoeDataItems)
                                    {
                                        var ret = TcLogic.Startuplist.EnsureCoEInitCmd(item);
                                        if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ret.Item2
                                            == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {

                                            updateCounter++;

                                        }
                                    }
                                    // When none of the collected items changed its init command,
                                    // the list is not saved; the result is still valid.
                                    if (updateCounter > 0)
                                    {
                                        TcLogic.SaveStartuplist(false);
                                        if (needRefreshCrc)
                                        {
                                            TcLogic.RefreshCRC();
                                        }
                                    }
                                    verifyResult = new VerifyResult() { IsValid = true };
                                }


                            }

                        }
                        else
                        {
                            // Any other filter property is written directly in SI under its
                            // Id-suffixed item name.
                            flag = matchedParaData.SetDisplayValue(WhichValue.SetValue,
                               dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true);
                            if (flag)
                            {

                                // The block is updated by the plain property name, while the drive
                                // item carries the Id suffix.
                                iparablock.SetObjectParameter(propName, dValInSI);
                                bool needRefreshCrc = TcLogic.CanRefreshCRC();
                                var ret = TcLogic.Startuplist.EnsureCoEInitCmd(matchedParaData);
                                if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew
                                    || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {

                                    TcLogic.SaveStartuplist(false);
                                    if (needRefreshCrc)
                                    {
                                        TcLogic.RefreshCRC();
                                    }

                                }
                                // Valid after a successful write, whether or not the startup list
                                // changed.
                                verifyResult = new VerifyResult() { IsValid = true };

                            }
                        }
                    }
                }


                else if (iparablock is DriveModuloType)
                {

                    // Modulo settings depend on each other, so each one has its own branch and
                    // some call this method again.
                    DriveModuloType drive = (DriveModuloType)iparablock;
                    if (propName == DriveManagerParaNames.Modulo_IsOn)
                    {
                        // Modulo cannot be switched on or off directly; the storage source
                        // controls it. The exception is not a DMException, so it is reported and
                        // rethrown to the caller.
                        throw new NotSupportedException("In case of AX8yxx, you should use set storage source to activate modulo funktion");
                    }
                    else if (propName == DriveManagerParaNames.Modulo_DataStorage)
                    {
                        #region Check
                        // pchannel is null when the drive tree is not an inverter channel.
                        DMInverterChannelType pchannel = (drvTree is DMInverterChannelType ?
                            drvTree as DMInverterChannelType : null);

                        // The SI value carries the storage-mode ordinal.
                        DriveModuloDataStorageMode newMode = (DriveModuloDataStorageMode)(int)dValInSI;
                        // Refreshes axis input 0 from the parameter list before it is read, so the
                        // check below uses current values.
                        UpdateAxisMainInput(pchannel, 0, _parameters);
                        AX8yxxAxisMainInput mainInput = (AX8yxxAxisMainInput)GetAxisMainInput(pchannel, 0, _parameters);
                        DriveModuloDataStorageMode oldMode = mainInput.DrvModulo.ModuloDataStorage;
                        // The new mode is applied only to run the verification and is restored
                        // right after, so the check leaves the axis input as it was.
                        mainInput.DrvModulo.ModuloDataStorage = newMode;
                        AxisMainVerifyResult axisMainVerifyRet = AX8yxxAxisMainBuilder.Verify(mainInput);
                        mainInput.DrvModulo.ModuloDataStorage = oldMode;
                        // A failed verification is returned as is and nothing is written; a null
                        // verification result counts as a pass.
                        if (axisMainVerifyRet != null && axisMainVerifyRet.IsValid == false)
                        {
                            return axisMainVerifyRet;
                        }
                        #endregion

                        CoEDataItem matchedParaData = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                        // A read-only storage item blocks the change and the result stays null.
                        if (matchedParaData != null && matchedParaData.IsReadOnly == false)
                        {
                            long newValue = (long)dValInSI;
                            // Disabling modulo resets the encoder resolution item, the storage
                            // item and both position limits to their defaults and drops their init
                            // commands, instead of writing a new value.
                            if ((int)newValue == (int)DriveModuloDataStorageMode.Disabled)
                            {
                                //modulo value
                                CoEDataItem matchedEncoderDataItem = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_DrvPosResoFb1_Num");
                                //modulo min
                                CoEDataItem matchedParaDataItem1 = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_MinPositionRange);
                                //modulo max
                                CoEDataItem matchedParaDataItem2 = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_MaxPositionRange);
                                // All three related items must exist and be writable; otherwise
                                // nothing is reset and the result is null.
                                if (matchedEncoderDataItem != null && matchedEncoderDataItem.IsReadOnly == false
                                    && matchedParaDataItem2 != null && matchedParaDataItem2.IsReadOnly == false
                                    && matchedParaDataItem1 != null && matchedParaDataItem1.IsReadOnly == false)
                                {
                                    //CANRefreshCRC status value is firstly confirmed here, because we need inject the
                                    //remove operations into undo stack firstly.
                                    bool needRefreshCrc = TcLogic.CanRefreshCRC();
                                    // Defaults are assigned directly to SetValue, without going
                                    // through SetDisplayValue.
                                    matchedEncoderDataItem.SetValue = matchedEncoderDataItem.DefaultValue;
                                    matchedParaData.SetValue = matchedParaData.DefaultValue;
                                    matchedParaDataItem1.SetValue = matchedParaDataItem1.DefaultValue;
                                    matchedParaDataItem2.SetValue = matchedParaDataItem2.DefaultValue;
                                    // Each item's init command is removed, and any non-null result
                                    // is treated as a change to the startup list.
                                    var ret1 = TcLogic.Startuplist.RemoveCoEInitCmd(matchedEncoderDataItem);
                                    var ret2 = TcLogic.Startuplist.RemoveCoEInitCmd(matchedParaData);
                                    var ret3 = TcLogic.Startuplist.RemoveCoEInitCmd(matchedParaDataItem1);
                                    var ret4 = TcLogic.Startuplist.RemoveCoEInitCmd(matchedParaDataItem2);
                                    // The list is saved and the CRC refreshed only if at least one
                                    // removal reported a change.
                                    if ((ret1 != null) || (ret2 != null) || (ret3 != null) || (ret4 != null))
                                    {
                                        TcLogic.SaveStartuplist(false);
                                        if (needRefreshCrc)
                                        {
                                            TcLogic.RefreshCRC();
                                        }
                                    }

                                    // The maximum limit, now at its default, is read back to
                                    // rebuild the drive's modulo model. If it cannot be read, the
                                    // drive model is left unchanged and the result stays null.
                                    var modMaxPosDouble = matchedParaDataItem2.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                                    if (modMaxPosDouble.HasValue)
                                    {
                                        drive.IsModuloOn = false;
                                        drive.ModuloDataStorage = DriveModuloDataStorageMode.Disabled;
                                        // The modulo value is one above the maximum position. For
                                        // example, a maximum of 999 gives a modulo value of 1000.
                                        drive.ModuloValue = (uint)modMaxPosDouble.Value + 1;
                                        drive.MaxPosRangeLimit = (int)modMaxPosDouble.Value;
                                        var modMinPosDouble = matchedParaDataItem1.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                                        if (modMinPosDouble.HasValue)
                                        {
                                            // The minimum limit is applied only when it can be
                                            // read; otherwise the maximum limit alone is updated.
                                            drive.MinPosRangeLimit = (int)modMinPosDouble.Value;
                                        }
                                        verifyResult = new VerifyResult() { IsValid = true };
                                    }
                                }

                            }
                            else
                            {
                                // Any other storage mode is written as its integer ordinal.
                                string newStrValue = newValue.ToString();
                                flag = matchedParaData.SetDisplayValue(WhichValue.SetValue, newStrValue, TcLogic.CurrentCulture, false, false);
                                if (flag)
                                {
                                    bool needRefreshCrc = TcLogic.CanRefreshCRC();
                                    // The drive's storage mode is set before the recursive
                                    // modulo-value call, because that call does nothing while the
                                    // mode is Disabled.
                                    drive.ModuloDataStorage = (DriveModuloDataStorageMode)(int)newValue;
                                    var ret2 = TcLogic.Startuplist.EnsureCoEInitCmd(matchedParaData);
                                    if (ret2.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ret2.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        TcLogic.SaveStartuplist(false);
                                        if (needRefreshCrc)
                                        {
                                            TcLogic.RefreshCRC();
                                        }
                                    }
                                    double pdoModValue = drive.ModuloValue;
                                    //only when a user selects a modulo storage the mainInput is set. the method TrySetDriveManagerParameter can
                                    //get in this scenario
                                    //In common cases, if a user selects disable modulo storage, we compare and override the current modulo value from
                                    //mofule value data item.
                                    //at this scenario , the instance mainInput exist, but the mainInput is not set yet, and the mofule value old
                                    //value maybe not match, so we need offer an calaulated valid value
                                    if (mainInput != null)
                                    {
                                        // The largest supported position resolution becomes the
                                        // modulo value to apply.
                                        pdoModValue = mainInput.SupportedDrvPosResos.Keys.Max();
                                    }
                                    // Reuses this method for the modulo value, which writes the
                                    // position limits. The result of that call becomes this
                                    // method's result.
                                    verifyResult = TrySetDriveManagerParameter(pchannel, _parameters, drive, DriveManagerParaNames.Modulo_Value,
                                        pdoModValue);

                                    if (verifyResult != null && verifyResult.IsValid == true)
                                    {
                                        // Modulo is marked on only when the modulo value and both
                                        // limits were applied successfully.
                                        drive.IsModuloOn = true;
                                    }

                                }
                            }
                        }
                    }
                    else if (propName == DriveManagerParaNames.Modulo_Value)
                    {
                        // A modulo value is ignored while storage is disabled, and the result
                        // stays null.
                        if (drive.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                        {
                            long pdomovalue = (long)dValInSI;
                            // Zero or negative values are ignored. The value is truncated to a
                            // long first.
                            if (pdomovalue > 0)
                            {
                                //pdoModValue reduce ONE to provide modulo boundary. 

                                if (pdomovalue - 1 <= Int32.MaxValue)
                                {
                                    // The range runs from 0 to one below the modulo value. For
                                    // example, 3600 sets the maximum to 3599 and the minimum to 0.
                                    VerifyResult maxposVerifyRet = TrySetDriveManagerParameter(drvTree, _parameters, drive,
                                        DriveManagerParaNames.Modulo_MaxPositionRange, pdomovalue - 1);
                                    VerifyResult minposVerifyRet = TrySetDriveManagerParameter(drvTree, _parameters, drive,
                                        DriveManagerParaNames.Modulo_MinPositionRange, 0);
                                    // Both limit calls must succeed before the modulo value is
                                    // stored. If the maximum succeeds and the minimum fails, the
                                    // maximum stays written.
                                    if (maxposVerifyRet != null && maxposVerifyRet.IsValid == true
                                        && minposVerifyRet != null && minposVerifyRet.IsValid == true)
                                    {
                                        drive.ModuloValue = pdomovalue;
                                        verifyResult = new VerifyResult() { IsValid = true };
                                    }
                                }
                                else
                                {
                                    // A value whose upper bound does not fit in an int falls back
                                    // to the full int range for both limits.
                                    VerifyResult maxposVerifyRet = TrySetDriveManagerParameter(drvTree, _parameters, drive,
                                        DriveManagerParaNames.Modulo_MaxPositionRange, Int32.MaxValue);
                                    VerifyResult minposVerifyRet = TrySetDriveManagerParameter(drvTree, _parameters, drive,
                                        DriveManagerParaNames.Modulo_MinPositionRange, Int32.MinValue);
                                    if (maxposVerifyRet != null && maxposVerifyRet.IsValid == true
                                        && minposVerifyRet != null && minposVerifyRet.IsValid == true)
                                    {
                                        // The full, untruncated value is still stored as the
                                        // modulo value.
                                        drive.ModuloValue = pdomovalue;
                                        verifyResult = new VerifyResult() { IsValid = true };
                                    }
                                }
                            }
                        }


                    }
                    else if (propName == DriveManagerParaNames.Modulo_MaxPositionRange ||
                        propName == DriveManagerParaNames.Modulo_MinPositionRange)
                    {
                        // The limit is truncated to a long and written as integer text.
                        long pdomovalue = (long)dValInSI;
                        CoEDataItem matchedParaData = (CoEDataItem)GetParamterPerDMPropName(drvTree,
                            _parameters, propName);
                        // A missing or read-only limit item leaves the result null.
                        if (matchedParaData != null && matchedParaData.IsReadOnly == false)
                        {
                            flag = matchedParaData.SetDisplayValue(WhichValue.SetValue, pdomovalue.ToString(), TcLogic.CurrentCulture, false, false);
                            if (flag)
                            {
                                ((ParameterCollection)drive).SetObjectParameter(propName, pdomovalue);
                                bool needRefreshCrc = TcLogic.CanRefreshCRC();
                                var ret = TcLogic.Startuplist.EnsureCoEInitCmd(matchedParaData);
                                if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew
                                    || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {

                                    TcLogic.SaveStartuplist(false);
                                    if (needRefreshCrc)
                                    {
                                        TcLogic.RefreshCRC();
                                    }

                                }
                                // Valid after a successful write, whether or not the startup list
                                // changed.
                                verifyResult = new VerifyResult() { IsValid = true };

                            }
                        }
                    }
                }
            }
            catch (DMException ex)
            {
                // Turns a DMException into an invalid result with its message instead of letting
                // it propagate.
                verifyResult = new VerifyResult()
                {
                    IsValid = false,
                    ErrMessage = ex.Message
                };
            }
            catch (Exception x)
            {

                // Any other exception is reported as an error before being rethrown unchanged.
                WriteReport(x.ToString(), ReportType.Error, null);
                throw;
            }
            // Only a valid result marks the root drive dirty. Recursive calls that succeed mark it
            // as well.
            if (verifyResult != null && verifyResult.IsValid == true)
            {
                TcLogic.RootTcDMDrive.SetDirty();
            }

            return verifyResult;
        }


        /// <summary>
        /// match dm paradata from drive paradata, used when main suply is modified
        /// </summary>
        /// <remarks>
        /// only for infeed and regen
        /// </remarks>
        /// <param name="drvTree"></param>
        /// <param name="iparablock"></param>
        /// <param name="propName"></param>
        /// <param name="whichValue"></param>
        /// <returns></returns>
        public async Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, IParameterBlock iparablock, string propName, WhichValue whichValue)
        {
            // Uses the offline parameter list, like the matching TrySetDriveManagerParameter
            // overload.
            var _parameters = TcLogic.GetOfflineParameterlist();
            // Delegates to the overload that takes the list and returns its result.
            return await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue);

        }



    }
}
