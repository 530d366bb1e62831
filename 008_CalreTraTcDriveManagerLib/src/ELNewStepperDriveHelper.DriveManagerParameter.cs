/*
 * Writes drive-manager parameter values into the CoE data items of a stepper drive configuration
 * and keeps the startup list of CoE init commands in step with them. TrySetDriveManagerParameter
 * branches on the runtime type of the parameter block: inverter device, inverter channel load,
 * controller filter or modulo settings. In each branch it finds the matching CoEDataItem through
 * GetParamterPerDMPropName, writes the value as culture-formatted display text, copies it into the
 * block, and saves the startup list only when EnsureCoEInitCmd reports a created or updated
 * command. The modulo branches call the same method again to write the position-range items that
 * depend on them. TrySetFilterParameter pushes every parameter of one filter in a single pass, and
 * TryUpdateDMParaWithDrivePara loads the offline parameter list before handing off to an overload,
 * with culture, startup list, protocol type and CRC handling all reached through TcLogic.
 */
using System;
using System.Linq;
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveManagerLib.Exceptions;

namespace CalreTra.TcDriveManagerLib
{
    public partial class ELNewStepperDriveHelper : EL7TcDriveHelperBase, ITcDriveHelper
    {
        #region Set Parameter
        /// <summary>
        /// Returns null when the block type or property is not handled, the item is missing, or the
        /// CoE item rejects the value, so callers must treat null as "not set". Returns IsValid
        /// true after a successful write. Returns an invalid result with a message only for a
        /// DMException in the device branch or a failed modulo storage verification. dValInSI is in
        /// SI units and is converted only where a branch does so explicitly.
        /// </summary>
        public VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName, double dValInSI)
        {
            // Each branch assigns res only after a successful write, so any early exit leaves it
            // null.
            VerifyResult res = null;

            // Holds the outcome of SetDisplayValue; while it is false, no model update,
            // startup-list change or success result follows.
            bool result = false;

            // Device-level block: the value is written unchanged. Only DMException is caught here;
            // any other exception reaches the caller.
            if (iparablock is DMInverterTypeDevice)
            {
                // Device parameters are looked up by the bare property name, unlike filter
                // parameters, which carry an Id suffix.
                var parara = GetParamterPerDMPropName(drvTree, _parameters, propName);

                // Both checks must pass: the lookup must yield a CoEDataItem and the block must
                // declare the property. Otherwise res stays null.
                if (parara is CoEDataItem citem && iparablock.HasParameter(propName))
                {
                    try
                    {
                        // The value is formatted and parsed with the same TcLogic.CurrentCulture,
                        // so the decimal separator matches on both sides. For example, 1.5 becomes
                        // "1,5" under a comma-decimal culture and is read back as 1.5.
                        result = citem.SetDisplayValue(WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);

                        if (result)
                        {
                            // The block is updated only after the CoE item accepted the value, so
                            // the model never holds a value the item refused.
                            iparablock.SetParameter(propName, dValInSI);

                            int modifyingCount = 0;

                            // Item2 of the returned tuple tells what happened to the init command.
                            // Only CreateNew and UpdateExisted count as a change to the startup
                            // list.
                            var modRes = TcLogic.Startuplist.EnsureCoEInitCmd(citem);
                            if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                modifyingCount++;
                            }

                            // Saving only on a real change avoids rewriting an unchanged startup
                            // list.
                            if (modifyingCount > 0)
                            {
                                TcLogic.SaveStartuplist();
                            }

                            // Success is reported even when the init command was already up to
                            // date and nothing was saved.
                            res = new VerifyResult { IsValid = true };

                            // Among the branches of this method, only the device branch marks
                            // RootTcDMDrive dirty.
                            TcLogic.RootTcDMDrive.SetDirty();
                        }
                    }
                    catch (DMException ex)
                    {
                        // The exception message is handed back as ErrMessage instead of being
                        // rethrown.
                        res = new VerifyResult { IsValid = false, ErrMessage = ex.Message };
                    }
                }
            }

            else if (iparablock is InverterChannelTypeBlockLoad)
            {
                // Channel-load block: nothing happens without a Parent, and the method then
                // returns null.
                InverterChannelTypeBlockLoad iChannelLoad = iparablock as InverterChannelTypeBlockLoad;
                if (iChannelLoad.Parent != null)
                {
                    var parara = GetParamterPerDMPropName(drvTree, _parameters, propName);

                    if (parara is CoEDataItem citem && iparablock.HasParameter(propName))
                    {
                        // Only the two property names below are written. Any other name leaves
                        // result false, and the method returns null without touching the item.
                        if (propName == DriveManagerParaNames.MaxApplicationTorqueForce)
                        {
                            // A null result from the permil helper means no value can be written,
                            // so result stays false and nothing else changes.
                            int? valInPermil = CalculateAppMaxTorqueInPermil(drvTree, _parameters, dValInSI);
                            if (valInPermil.HasValue)
                            {
                                result = citem.SetDisplayValue(WhichValue.SetValue, valInPermil.Value.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);
                            }
                        }
                        else if (propName == DriveManagerParaNames.MaxApplicationSpeed)
                        {
                            // Linear motors keep the SI value unchanged. Only rotary motors are
                            // converted below.
                            double valueStepperMotorMaxSpeed = dValInSI;

                            if (iChannelLoad.IsMotorRotary)
                            {
                                // Converts SI angular speed (rad/s) to revolutions per second and
                                // rounds to a whole number with Math.Round's default to-even
                                // midpoint rule. Example: 62.83 rad/s gives 10.0, and 2.5 rev/s
                                // rounds to 2.
                                valueStepperMotorMaxSpeed = Math.Round(new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerSecond).ConvertFromSI(dValInSI), 0);
                            }
                            result = citem.SetDisplayValue(WhichValue.SetValue, valueStepperMotorMaxSpeed.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);
                        }

                        if (result)
                        {
                            // The block keeps the original SI value, not the permil or rev/s
                            // figure that was written to the item.
                            iparablock.SetObjectParameter(propName, dValInSI);

                            // Here the startup list is saved straight away on a change, since only
                            // one item is involved.
                            var modRes = TcLogic.Startuplist.EnsureCoEInitCmd(citem);
                            if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                TcLogic.SaveStartuplist();
                            }

                            res = new VerifyResult { IsValid = true };
                        }
                    }
                }
            }
            else if (iparablock is ControllerFilter)
            {
                // Filter items exist once per filter, so the lookup appends the filter Id to the
                // property name. For example, Filter_Type_n with Id 2 is looked up as that name
                // plus "2". HasParameter still uses the bare name.
                ControllerFilter cFilter = iparablock as ControllerFilter;

                var parara = GetParamterPerDMPropName(drvTree, _parameters, propName + cFilter.Id.ToString());

                if (parara is CoEDataItem citem && iparablock.HasParameter(propName))
                {

                    // The filter type arrives as a double and is cast to the enum. It is mapped to
                    // codes 0 to 5 in the order NoFilter, LowPass1stOrder,
                    // PhaseCorrection1stOrder, LowPass2ndOrder, PhaseCorrection2ndOrder, Notch. An
                    // enum value outside this list leaves result false and returns null.
                    if (propName == DriveManagerParaNames.Filter_Type_n)
                    {
                        ControllerFilterType fType = (ControllerFilterType)dValInSI;
                        if (fType == ControllerFilterType.NoFilter)
                        {
                            result = citem.SetDisplayValue(WhichValue.SetValue, "0", TcLogic.CurrentCulture, false);
                        }
                        else if (fType == ControllerFilterType.LowPass1stOrder)
                        {
                            result = citem.SetDisplayValue(WhichValue.SetValue, "1", TcLogic.CurrentCulture, false);
                        }
                        else if (fType == ControllerFilterType.PhaseCorrection1stOrder)
                        {
                            result = citem.SetDisplayValue(WhichValue.SetValue, "2", TcLogic.CurrentCulture, false);
                        }
                        else if (fType == ControllerFilterType.LowPass2ndOrder)
                        {
                            result = citem.SetDisplayValue(WhichValue.SetValue, "3", TcLogic.CurrentCulture, false);
                        }
                        else if (fType == ControllerFilterType.PhaseCorrection2ndOrder)
                        {
                            result = citem.SetDisplayValue(WhichValue.SetValue, "4", TcLogic.CurrentCulture, false);
                        }
                        else if (fType == ControllerFilterType.Notch)
                        {
                            result = citem.SetDisplayValue(WhichValue.SetValue, "5", TcLogic.CurrentCulture, false);
                        }

                        // The follow-up adjustments run only after the type code was accepted by
                        // the item.
                        if (result)
                        {
                            // Collects every item changed in this call so that one pass over the
                            // init commands covers them all. The Contains checks below keep each
                            // item in the list once.
                            List<CoEDataItem> coeList = new List<CoEDataItem>();
                            coeList.Add(citem);

                            // Runs before the checks below, which read cFilter's frequency and
                            // damping properties to decide what to adjust.
                            UpdateModelWithPara(drvTree, _parameters, iparablock, WhichValue.SetValue);

                            if (fType == ControllerFilterType.PhaseCorrection1stOrder)
                            {
                                // A first-order phase correction is adjusted only when its
                                // high-pass frequency is not above its low-pass frequency.
                                if (cFilter.HighPassFrequency <= cFilter.LowPassFrequency)
                                {
                                    CoEDataItem LowPassFreq = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + cFilter.Id.ToString()) as CoEDataItem;
                                    CoEDataItem HighPassFreq = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + cFilter.Id.ToString()) as CoEDataItem;
                                    if (LowPassFreq != null && HighPassFreq != null)
                                    {
                                        // Ratio of low-pass to high-pass frequency that the
                                        // adjustments below aim for.
                                        double curPerceptMinRate = 0.5;
                                        // The upper limit comes from the low-pass item's MaxValue.
                                        // If it cannot be read, no adjustment is made.
                                        double? maxLowPassVal = LowPassFreq.TryGetDoubleValueInUnit(WhichValue.MaxValue, TcLogic.CurrentCulture);
                                        if (maxLowPassVal.HasValue)
                                        {
                                            if (cFilter.LowPassFrequency >= maxLowPassVal.Value)
                                            {
                                                //根据low调大high，让high强制值，low取Min, set two value
                                                double actMaxLowPassFreq = maxLowPassVal.Value;
                                                // Low-pass is at or above its limit, so low-pass
                                                // becomes half the limit and high-pass becomes the
                                                // limit. Example: limit 1000 gives low 500 and high
                                                // 1000.
                                                double lowPassFreq = curPerceptMinRate * actMaxLowPassFreq;


                                                // Because of the &&, the high-pass item is written
                                                // only if the low-pass write succeeded. cFilter and
                                                // coeList change only when both writes succeed.
                                                if (LowPassFreq.SetDisplayValue(WhichValue.SetValue, lowPassFreq.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false)
                               && HighPassFreq.SetDisplayValue(WhichValue.SetValue, actMaxLowPassFreq.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false))
                                                {
                                                    cFilter.LowPassFrequency = lowPassFreq;
                                                    cFilter.HighPassFrequency = actMaxLowPassFreq;
                                                    if (!coeList.Contains(LowPassFreq))
                                                    {
                                                        coeList.Add(LowPassFreq);
                                                    }
                                                    if (!coeList.Contains(HighPassFreq))
                                                    {
                                                        coeList.Add(HighPassFreq);
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                //根据low调大high
                                                double highPassFreq = Math.Min(maxLowPassVal.Value, (cFilter.LowPassFrequency / curPerceptMinRate));
                                                // The high-pass frequency computed just above is
                                                // twice the low-pass frequency, capped at the limit.
                                                // Example with limit 1000: low 300 gives high 600,
                                                // and low 700 gives high 1000.
                                                if (HighPassFreq.SetDisplayValue(WhichValue.SetValue, highPassFreq.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false))
                                                {
                                                    cFilter.HighPassFrequency = highPassFreq;
                                                    if (!coeList.Contains(HighPassFreq))
                                                    {
                                                        coeList.Add(HighPassFreq);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (fType == ControllerFilterType.LowPass2ndOrder || fType == ControllerFilterType.PhaseCorrection2ndOrder)
                            {
                                // For second-order types, a low-pass damping at or below
                                // double.Epsilon counts as unset and is replaced by 0.5.
                                if (cFilter.LowPassDamping <= double.Epsilon)
                                {
                                    CoEDataItem LowPassDampingItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + cFilter.Id.ToString()) as CoEDataItem;
                                    if (LowPassDampingItem != null)
                                    {
                                        double lowPassDamping = 0.5;
                                        if (LowPassDampingItem.SetDisplayValue(WhichValue.SetValue, lowPassDamping.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false))
                                        {
                                            cFilter.LowPassDamping = lowPassDamping;
                                            if (!coeList.Contains(LowPassDampingItem))
                                            {
                                                coeList.Add(LowPassDampingItem);
                                            }
                                        }
                                    }
                                }

                                // Only the second-order phase correction uses a high-pass damping,
                                // so only that type gets the 0.5 default here.
                                if (fType == ControllerFilterType.PhaseCorrection2ndOrder && cFilter.HighPassDamping <= double.Epsilon)
                                {
                                    CoEDataItem HighPassDampingItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + cFilter.Id.ToString()) as CoEDataItem;
                                    if (HighPassDampingItem != null)
                                    {
                                        double highPassDamping = 0.5;
                                        if (HighPassDampingItem.SetDisplayValue(WhichValue.SetValue, highPassDamping.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false))
                                        {
                                            cFilter.HighPassDamping = highPassDamping;
                                            if (!coeList.Contains(HighPassDampingItem))
                                            {
                                                coeList.Add(HighPassDampingItem);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (fType == ControllerFilterType.Notch)
                            {
                                // A notch needs a centre frequency. When the low-pass frequency is
                                // unset it defaults to 10.
                                if (cFilter.LowPassFrequency <= double.Epsilon)
                                {
                                    CoEDataItem LowPassFreq = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassFrequency_n + cFilter.Id.ToString()) as CoEDataItem;
                                    if (LowPassFreq != null)
                                    {
                                        double lowPassFrequency = 10;
                                        if (LowPassFreq.SetDisplayValue(WhichValue.SetValue, lowPassFrequency.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false))
                                        {
                                            cFilter.LowPassFrequency = lowPassFrequency;
                                            if (!coeList.Contains(LowPassFreq))
                                            {
                                                coeList.Add(LowPassFreq);
                                            }
                                        }
                                    }
                                }

                                // A notch uses the same frequency for both sides, so the high-pass
                                // item is set to the low-pass value whenever the two differ by any
                                // amount.
                                if (cFilter.HighPassFrequency != cFilter.LowPassFrequency)
                                {
                                    CoEDataItem HighPassFreq = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassFrequency_n + cFilter.Id.ToString()) as CoEDataItem;
                                    if (HighPassFreq != null)
                                    {
                                        if (HighPassFreq.SetDisplayValue(WhichValue.SetValue, cFilter.LowPassFrequency.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false))
                                        {
                                            cFilter.HighPassFrequency = cFilter.LowPassFrequency;
                                            if (!coeList.Contains(HighPassFreq))
                                            {
                                                coeList.Add(HighPassFreq);
                                            }
                                        }
                                    }
                                }

                                // Same unset-damping default as for the second-order types.
                                if (cFilter.LowPassDamping <= double.Epsilon)
                                {
                                    CoEDataItem LowPassDampingItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_LowPassDamping_n + cFilter.Id.ToString()) as CoEDataItem;
                                    if (LowPassDampingItem != null)
                                    {
                                        double lowPassDamping = 0.5;
                                        if (LowPassDampingItem.SetDisplayValue(WhichValue.SetValue, lowPassDamping.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false))
                                        {
                                            cFilter.LowPassDamping = lowPassDamping;
                                            if (!coeList.Contains(LowPassDampingItem))
                                            {
                                                coeList.Add(LowPassDampingItem);
                                            }
                                        }
                                    }
                                }

                                // The high-pass damping is reset when it is unset or not strictly
                                // below the low-pass damping.
                                if (cFilter.HighPassDamping <= double.Epsilon || cFilter.HighPassDamping >= cFilter.LowPassDamping)
                                {
                                    CoEDataItem HighPassDampingItem = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_HighPassDamping_n + cFilter.Id.ToString()) as CoEDataItem;

                                    if (HighPassDampingItem != null)
                                    {
                                        double notchAttn = 20;
                                        // The divisor is Math.Pow(10, 20 / 20) = 10, so the
                                        // high-pass damping becomes a tenth of the low-pass
                                        // damping. Example: 0.5 gives 0.05.
                                        double highPassDamping = cFilter.LowPassDamping / Math.Pow(10, notchAttn / 20);
                                        if (HighPassDampingItem.SetDisplayValue(WhichValue.SetValue, highPassDamping.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false))
                                        {
                                            cFilter.HighPassDamping = highPassDamping;
                                            if (!coeList.Contains(HighPassDampingItem))
                                            {
                                                coeList.Add(HighPassDampingItem);
                                            }
                                        }
                                    }
                                }
                            }

                            // citem was added at the start, so this holds whenever the type write
                            // succeeded.
                            if (coeList.Count > 0)
                            {
                                // Whether the CRC may be refreshed is read before the init
                                // commands change. RefreshCRC runs only if the startup list was
                                // actually saved.
                                bool refreshCRC = TcLogic.CanRefreshCRC();
                                int modifingCount = 0;
                                // Every collected item gets its init command ensured before a
                                // single save covers them all.
                                foreach (CoEDataItem item in coeList)
                                {
                                    var modRes = TcLogic.Startuplist.EnsureCoEInitCmd(item);
                                    if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        modifingCount++;
                                    }
                                }

                                if (modifingCount > 0)
                                {
                                    TcLogic.SaveStartuplist();

                                    if (refreshCRC)
                                    {
                                        TcLogic.RefreshCRC();
                                    }
                                }

                                // Success is reported even when no init command changed and
                                // nothing was saved.
                                res = new VerifyResult { IsValid = true };
                            }
                        }
                    }
                    else
                    {
                        // Any other filter property, such as a frequency or damping, is written
                        // directly without the cross-checks above.
                        result = citem.SetDisplayValue(WhichValue.SetValue, dValInSI.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false);

                        if (result)
                        {
                            iparablock.SetObjectParameter(propName, dValInSI);

                            // Same CRC handling as above, for a single item.
                            bool refreshCRC = TcLogic.CanRefreshCRC();
                            var modRes = TcLogic.Startuplist.EnsureCoEInitCmd(citem);
                            if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                TcLogic.SaveStartuplist();

                                if (refreshCRC)
                                {
                                    TcLogic.RefreshCRC();
                                }
                            }

                            res = new VerifyResult { IsValid = true };
                        }
                    }
                }
            }
            else if (iparablock is DriveModuloType)
            {
                // Modulo block: the action depends on which modulo property is being set.
                var moduloParaBlock = iparablock as DriveModuloType;
                // Switching modulo on or off directly throws NotSupportedException instead of
                // returning an invalid result. Callers must go through Modulo_DataStorage.
                if (propName == DriveManagerParaNames.Modulo_IsOn)
                {
                    //modulo on/off is controlled through drive storage mode
                    throw new NotSupportedException("In case of ELM72xx, you should use set storage source to activate modulo funktion");
                }
                else if (propName == DriveManagerParaNames.Modulo_DataStorage)//to control storage mode from User guide
                {
                    // drvChannel is null when drvTree is not an inverter channel, and it is passed
                    // on as is.
                    DMInverterChannelType drvChannel = drvTree is DMInverterChannelType ? (DMInverterChannelType)drvTree : null;
                    var newMode = (DriveModuloDataStorageMode)dValInSI;

                    //verify newMode is set or not
                    UpdateAxisMainInput(drvChannel, 0, _parameters);
                    // The axis main input at index 0 is refreshed from the parameters before it is
                    // read.
                    var amIn = (EL7ServoAxisMainInput)GetAxisMainInput(drvChannel, 0, _parameters);
                    // The new mode is applied only long enough to run Verify, then the previous
                    // mode is restored before any return. A rejected mode therefore leaves the
                    // axis main input unchanged.
                    var curMode = amIn.DrvModulo.ModuloDataStorage;
                    //verify with new mode, change mode is needed to update other parameter
                    amIn.DrvModulo.ModuloDataStorage = newMode;
                    var moduloRes = EL7ServoAxisMainBuilder.Verify(amIn);
                    //set origin value
                    amIn.DrvModulo.ModuloDataStorage = curMode;

                    // A null verification result counts as passing. Only an explicit invalid
                    // result stops the change and is returned to the caller.
                    if (moduloRes != null)
                    {
                        //not setted, return verify result
                        if (!moduloRes.IsValid)
                        {
                            return moduloRes;
                        }
                    }

                    var paItem = GetParamterPerDMPropName(drvTree, _parameters, propName);
                    if (paItem is CoEDataItem citem)
                    {
                        if (!citem.IsReadOnly)
                        {
                            // The mode is truncated to a whole number before use.
                            long lValue = (long)dValInSI;

                            // Mode 0 is not written as a value. Instead the storage item and the
                            // related feedback-bit and position-range items are reset to their
                            // defaults.
                            if ((int)lValue == 0)
                            {
                                List<CoEDataItem> coeList = new List<CoEDataItem>();
                                coeList.Add(citem);
                                // Related items are looked up by fixed names. Any that are missing
                                // are simply left out of the reset.
                                CoEDataItem FBSingleTurnBits = GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_SingleTurnBits") as CoEDataItem;
                                if (FBSingleTurnBits != null)
                                {
                                    coeList.Add(FBSingleTurnBits);
                                }

                                CoEDataItem FBMultiTurnBits = GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_MutiTurnBits") as CoEDataItem;
                                if (FBMultiTurnBits != null)
                                {
                                    coeList.Add(FBMultiTurnBits);
                                }

                                CoEDataItem MinPosRangeValue = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_MinPositionRange) as CoEDataItem;
                                if (MinPosRangeValue != null)
                                {
                                    coeList.Add(MinPosRangeValue);
                                }

                                CoEDataItem MaxPosRangeValue = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_MaxPositionRange) as CoEDataItem;
                                if (MaxPosRangeValue != null)
                                {
                                    coeList.Add(MaxPosRangeValue);
                                }


                                int modifyingCount = 0;
                                // The startup list is read once and reused for the whole reset
                                // loop.
                                var mStartuplist = TcLogic.Startuplist;

                                //reset values and update existing initcmds
                                foreach (var modulo in coeList)
                                {
                                    // Read-only items are skipped and keep their current value.
                                    if (modulo != null && !modulo.IsReadOnly)
                                    {
                                        // An exception from any single item is swallowed, so the
                                        // remaining items are still reset.
                                        try
                                        {
                                            //such as singleturnbit,multiturnbit and so on, set to defaultvalue 
                                            modulo.SetValueFromBinaryArr(WhichValue.SetValue, modulo.GetBinaryArrFromValue(WhichValue.DefaultValue));
                                            // The default is copied into SetValue through a binary
                                            // round trip. The init command is refreshed only if
                                            // one already exists for the same index and subindex,
                                            // both parsed from hex or decimal text. Items with a
                                            // null SubIndex never match, so they are reset only in
                                            // memory.
                                            var existedInitCmd = mStartuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && c.Index.ParseHexDecStringToInt() == modulo.Index && modulo.SubIndex != null && !string.IsNullOrEmpty(c.SubIndex) && c.SubIndex.ParseHexDecStringToInt() == modulo.SubIndex);
                                            if (existedInitCmd != null)
                                            {
                                                var modRes = mStartuplist.EnsureCoEInitCmd(modulo);
                                                if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                                {
                                                    modifyingCount++;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                }

                                // The startup list is saved once after the loop, and only if at
                                // least one existing command changed.
                                if (modifyingCount > 0)
                                {
                                    TcLogic.SaveStartuplist();
                                }

                                // The block is switched to Disabled and the result becomes valid
                                // only when the max position range can be read back. Otherwise res
                                // stays null.
                                double? maxPosRangeLimit = MaxPosRangeValue?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                                if (maxPosRangeLimit.HasValue)
                                {
                                    moduloParaBlock.IsModuloOn = false;
                                    moduloParaBlock.ModuloDataStorage = DriveModuloDataStorageMode.Disabled;
                                    // Example: a max range of 4294967295 gives a ModuloValue of
                                    // 4294967296.
                                    moduloParaBlock.ModuloValue = maxPosRangeLimit.Value + 1;//when mode is disabled, value is not used
                                    moduloParaBlock.MaxPosRangeLimit = maxPosRangeLimit.Value;
                                    // The min range limit is copied only when it can be read.
                                    // Otherwise the block keeps its previous value.
                                    double? minPosRangeLimit = MinPosRangeValue?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                                    if (minPosRangeLimit.HasValue)
                                    {
                                        moduloParaBlock.MinPosRangeLimit = minPosRangeLimit.Value;
                                    }

                                    res = new VerifyResult { IsValid = true };
                                }
                            }
                            else
                            {
                                string strStorageMode = lValue.ToString();
                                // A non-zero mode is written as integer text through the overload
                                // that takes the extra false argument.
                                result = citem.SetDisplayValue(WhichValue.SetValue, strStorageMode, TcLogic.CurrentCulture, false, false);

                                if (result)
                                {
                                    // The block records the new mode before the modulo value is
                                    // rewritten below.
                                    moduloParaBlock.ModuloDataStorage = (DriveModuloDataStorageMode)lValue;
                                    var modRes = TcLogic.Startuplist.EnsureCoEInitCmd(citem);
                                    if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        TcLogic.SaveStartuplist();
                                    }

                                    //storage mode changed, update modulo value when changing worked areas


                                    //get max factory group
                                    double maxPosReso = moduloParaBlock.ModuloValue;
                                    // By default the block's current ModuloValue is kept. When an
                                    // axis main input exists, the largest key of
                                    // SupportedDrvPosResos is used instead; LINQ Max throws if
                                    // that dictionary is empty.
                                    if (amIn != null)
                                    {
                                        maxPosReso = amIn.SupportedDrvPosResos.Keys.Max();
                                    }

                                    //update data
                                    res = TrySetDriveManagerParameter(drvChannel, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_Value, maxPosReso);
                                    // The recursive Modulo_Value call decides the result.
                                    // IsModuloOn becomes true only when that call succeeded.
                                    if (res != null && res.IsValid)
                                    {
                                        moduloParaBlock.IsModuloOn = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (propName == DriveManagerParaNames.Modulo_Value)
                {
                    // While storage is Disabled, modulo values are ignored and res stays null.
                    if (moduloParaBlock.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                    {
                        long idbModuloValue = (long)dValInSI;

                        // The value is truncated to a long. Zero and negative values are ignored.
                        if (idbModuloValue > 0)//0 will be ommitted
                        {
                            // For MDP742 the range is unsigned 32-bit: max becomes value minus 1,
                            // capped at 4294967295, and min becomes 0. Example: modulo 360000
                            // gives max 359999 and min 0. Protocols other than the two handled
                            // leave res null.
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_MDP742)
                            {
                                if (idbModuloValue - 1 <= 4294967295)
                                {
                                    // Both range writes go through this method recursively, and
                                    // both must succeed before ModuloValue and the result are
                                    // updated.
                                    var maxPosRangeRes = TrySetDriveManagerParameter(drvTree, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_MaxPositionRange, idbModuloValue - 1);
                                    var minPosRangeRes = TrySetDriveManagerParameter(drvTree, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_MinPositionRange, 0);

                                    if (maxPosRangeRes != null && maxPosRangeRes.IsValid && minPosRangeRes != null && minPosRangeRes.IsValid)
                                    {
                                        moduloParaBlock.ModuloValue = idbModuloValue;
                                        res = new VerifyResult { IsValid = true };

                                    }
                                }
                                else
                                {
                                    // Too large for the unsigned range, so max is pinned to
                                    // 4294967295. ModuloValue still stores the requested value.
                                    var maxPosRangeRes = TrySetDriveManagerParameter(drvTree, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_MaxPositionRange, 4294967295);
                                    var minPosRangeRes = TrySetDriveManagerParameter(drvTree, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_MinPositionRange, 0);

                                    if (maxPosRangeRes != null && maxPosRangeRes.IsValid && minPosRangeRes != null && minPosRangeRes.IsValid)
                                    {
                                        moduloParaBlock.ModuloValue = idbModuloValue;
                                        res = new VerifyResult { IsValid = true };
                                    }
                                }
                            }
                            else if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                // For DS402 the range is signed 32-bit: max becomes value minus 1
                                // while that fits within 2147483647.
                                if (idbModuloValue - 1 <= 2147483647)
                                {
                                    var maxPosRangeRes = TrySetDriveManagerParameter(drvTree, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_MaxPositionRange, idbModuloValue - 1);
                                    var minPosRangeRes = TrySetDriveManagerParameter(drvTree, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_MinPositionRange, 0);

                                    if (maxPosRangeRes != null && maxPosRangeRes.IsValid && minPosRangeRes != null && minPosRangeRes.IsValid)
                                    {
                                        moduloParaBlock.ModuloValue = idbModuloValue;
                                        res = new VerifyResult { IsValid = true };

                                    }
                                }
                                else
                                {
                                    // Too large for the signed range, so the full signed span from
                                    // -2147483648 to 2147483647 is written instead.
                                    var maxPosRangeRes = TrySetDriveManagerParameter(drvTree, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_MaxPositionRange, 2147483647);
                                    var minPosRangeRes = TrySetDriveManagerParameter(drvTree, _parameters, moduloParaBlock, DriveManagerParaNames.Modulo_MinPositionRange, -2147483648);

                                    if (maxPosRangeRes != null && maxPosRangeRes.IsValid && minPosRangeRes != null && minPosRangeRes.IsValid)
                                    {
                                        moduloParaBlock.ModuloValue = idbModuloValue;
                                        res = new VerifyResult { IsValid = true };
                                    }
                                }
                            }
                        }
                    }

                }
                else if (propName == DriveManagerParaNames.Modulo_MaxPositionRange || propName == DriveManagerParaNames.Modulo_MinPositionRange)
                {
                    // Position ranges are written as whole numbers. A read-only or missing item
                    // leaves res null.
                    var paItem = GetParamterPerDMPropName(drvTree, _parameters, propName);
                    if (paItem is CoEDataItem citem)
                    {
                        if (!citem.IsReadOnly)
                        {
                            long lValue = (long)dValInSI;
                            // The integer text is produced with the thread's current culture,
                            // while parsing uses TcLogic.CurrentCulture.
                            result = citem.SetDisplayValue(WhichValue.SetValue, lValue.ToString(), TcLogic.CurrentCulture, false, false);

                            if (result)
                            {
                                // The block stores the truncated long, not the original double.
                                moduloParaBlock.SetObjectParameter(propName, lValue);
                                var modRes = TcLogic.Startuplist.EnsureCoEInitCmd(citem);
                                if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {
                                    TcLogic.SaveStartuplist();
                                }

                                res = new VerifyResult { IsValid = true };
                            }
                        }
                    }
                }
            }

            // null here means no branch wrote a value.
            return res;
        }

        /// <summary>
        /// Pushes every parameter of one filter to its CoE items. The return convention is the
        /// reverse of TrySetDriveManagerParameter: null means no error, and an invalid VerifyResult
        /// carries all collected messages. A null _parameters also returns null without writing
        /// anything.
        /// </summary>
        public VerifyResult TrySetFilterParameter(IDriveTree drvTree, ControllerFilter filter, List<ParaData> _parameters)
        {
            VerifyResult result = null;
            if (_parameters != null)
            {
                int modifyingCount = 0;
                bool refreshCRC = TcLogic.CanRefreshCRC();
                // Parameters are visited by index, and a null definition is skipped.
                for (int i = 0; i < filter.NrOfParameters; i++)
                {
                    ParameterDefinition pParam = filter.GetParameterDefinition((uint)i);
                    if (pParam != null)
                    {
                        string propName = pParam.propertyName;
                        // As in the filter branch above, the item name is the property name with
                        // the filter Id appended.
                        var parara = GetParamterPerDMPropName(drvTree, _parameters, propName + filter.Id.ToString());

                        if (parara is CoEDataItem citem)
                        {
                            // Read-only items are skipped without being reported as an error.
                            if (!citem.IsReadOnly)
                            {
                                if (propName == DriveManagerParaNames.Filter_Type_n)
                                {
                                    // Starts at 0, so any filter type not matched below is written
                                    // as the NoFilter code. TrySetDriveManagerParameter instead
                                    // writes nothing for an unmatched type.
                                    int intVal = 0;
                                    if (filter.FilterType == ControllerFilterType.LowPass1stOrder)
                                    {
                                        intVal = 1;
                                    }
                                    else if (filter.FilterType == ControllerFilterType.PhaseCorrection1stOrder)
                                    {
                                        intVal = 2;
                                    }
                                    else if (filter.FilterType == ControllerFilterType.LowPass2ndOrder)
                                    {
                                        intVal = 3;
                                    }
                                    else if (filter.FilterType == ControllerFilterType.PhaseCorrection2ndOrder)
                                    {
                                        intVal = 4;
                                    }
                                    else if (filter.FilterType == ControllerFilterType.Notch)
                                    {
                                        intVal = 5;
                                    }

                                    string dspVal = intVal.ToString(TcLogic.CurrentCulture);
                                    try
                                    {
                                        // A false return is not reported. Only exceptions end up
                                        // in the result.
                                        if (citem.SetDisplayValue(WhichValue.SetValue, dspVal, TcLogic.CurrentCulture, false))
                                        {
                                            var modRes = TcLogic.Startuplist.EnsureCoEInitCmd(citem);
                                            if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                            {
                                                modifyingCount++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors are accumulated rather than stopping the loop, so
                                        // later parameters are still written.
                                        if (result == null)
                                        {
                                            result = new VerifyResult();
                                        }

                                        result.IsValid = false;
                                        // Each message is appended with a CRLF. Concatenating onto
                                        // a null ErrMessage starts from an empty string.
                                        result.ErrMessage += ex.Message + "\r\n";
                                    }

                                }
                                else
                                {
                                    // The value is read from the filter by the same index as its
                                    // definition.
                                    double dVal = filter.GetParameter((uint)i);
                                    string dspVal = dVal.ToString(TcLogic.CurrentCulture);
                                    try
                                    {
                                        if (citem.SetDisplayValue(WhichValue.SetValue, dspVal, TcLogic.CurrentCulture, false))
                                        {
                                            var modRes = TcLogic.Startuplist.EnsureCoEInitCmd(citem);
                                            if (modRes.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || modRes.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                            {
                                                modifyingCount++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (result == null)
                                        {
                                            result = new VerifyResult();
                                        }

                                        result.IsValid = false;
                                        result.ErrMessage += ex.Message + "\r\n";
                                    }
                                }
                            }
                        }
                    }
                }

                // Any recorded error suppresses the save, even though items processed before it
                // already had their init commands ensured in memory.
                if (result == null && modifyingCount > 0)
                {
                    TcLogic.SaveStartuplist();
                }
            }
            return result;
        }
        #endregion

        #region Update Parameter
        /// <summary>
        /// Loads the offline parameter list through TcLogic and awaits the overload that takes an
        /// explicit list.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> TryUpdateDMParaWithDrivePara(IDriveTree drvTree, IParameterBlock iparablock, string propName, WhichValue whichValue)
        {
            var _parameters = TcLogic.GetOfflineParameterlist();
            return await TryUpdateDMParaWithDrivePara(drvTree, _parameters, iparablock, propName, whichValue);
        }
        #endregion
    }
}
