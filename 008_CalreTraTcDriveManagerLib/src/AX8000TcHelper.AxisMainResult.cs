/*
 * Builds, checks and applies axis scaling settings for an AX8000 channel tree node. Verification
 * and configuration read an AX8yxxAxisMainInput for a block and verify it with
 * AX8yxxAxisMainBuilder. A valid input is turned into an AX8yxxAxisMainResult, and
 * GetAxisMainResultPreviewItems flattens that result into one preview item per CoE parameter it
 * maps to. NewAxisMainResultItem pairs each new value with the parameter's current set value.
 * ConfigureAxisMain writes the settable items and records them in the startup list. The modulo
 * helpers always work on block 0 of the offline parameter list and convert between drive
 * increments and application units.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Privalix.TcDriveCommon.Systems;
    using CalreTra.TcBaseData;

    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns null unless drvTree is a DMInverterChannelType and axisMainRet is an
        /// AX8yxxAxisMainResult; otherwise returns a list, possibly empty. Null result groups add
        /// nothing, and any value whose parameter is missing or read-only is left out, because
        /// NewAxisMainResultItem returns null for it. Fraction groups yield two items under the
        /// same Name, told apart by SubItemName.
        /// </summary>
        public List<AxisMainResultPreviewItem> GetAxisMainResultPreviewItems(IDriveTree drvTree, AxisMainResult axisMainRet, List<ParaData> _parameters)
        {
            List<AxisMainResultPreviewItem> ret = null;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drv = (DMInverterChannelType)drvTree;
                if (axisMainRet != null && axisMainRet is AX8yxxAxisMainResult)
                {
                    AX8yxxAxisMainResult axisMain = (AX8yxxAxisMainResult)axisMainRet;
                    ret = new List<AxisMainResultPreviewItem>();
                    if (axisMain.DrvPosResoFb1 != null)
                    {
                        AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvPosResoFb1", "Numerator", _parameters, "AxisMain_DrvPosResoFb1_Num", (ulong)axisMain.DrvPosResoFb1.Numerator);
                        if (item != null) { ret.Add(item); }
                        item = NewAxisMainResultItem(drv, "DrvPosResoFb1", "Denominator", _parameters, "AxisMain_DrvPosResoFb1_Denom", (ulong)axisMain.DrvPosResoFb1.Denominator);
                        if (item != null) { ret.Add(item); }
                    }

                    if (axisMain.DrvPosResoFb2 != null)
                    {
                        AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvPosResoFb2", "Numerator", _parameters, "AxisMain_DrvPosResoFb2_Num", (ulong)axisMain.DrvPosResoFb2.Numerator);
                        if (item != null) { ret.Add(item); }
                        item = NewAxisMainResultItem(drv, "DrvPosResoFb2", "Denominator", _parameters, "AxisMain_DrvPosResoFb2_Denom", (ulong)axisMain.DrvPosResoFb2.Denominator);
                        if (item != null) { ret.Add(item); }
                    }

                    if (axisMain.DrvGearRatioFb1 != null)
                    {
                        AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvGearRatioFb1", "Rm", _parameters, "AxisMain_DrvGearRatioFb1_Rm", (ulong)axisMain.DrvGearRatioFb1.Rm);
                        if (item != null) { ret.Add(item); }
                        item = NewAxisMainResultItem(drv, "DrvGearRatioFb1", "Rg", _parameters, "AxisMain_DrvGearRatioFb1_Rg", (ulong)axisMain.DrvGearRatioFb1.Rg);
                        if (item != null) { ret.Add(item); }
                    }

                    if (axisMain.DrvGearRatioFb2 != null)
                    {
                        AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvGearRatioFb2", "Rm", _parameters, "AxisMain_DrvGearRatioFb2_Rm", (ulong)axisMain.DrvGearRatioFb2.Rm);
                        if (item != null) { ret.Add(item); }
                        item = NewAxisMainResultItem(drv, "DrvGearRatioFb2", "Rg", _parameters, "AxisMain_DrvGearRatioFb2_Rg", (ulong)axisMain.DrvGearRatioFb2.Rg);
                        if (item != null) { ret.Add(item); }
                    }

                    if (axisMain.DrvVeloFactor != null)
                    {
                        AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvVeloFactor", "Numerator", _parameters, "AxisMain_DrvVeloFactor_Num", (ulong)axisMain.DrvVeloFactor.Numerator);
                        if (item != null) { ret.Add(item); }
                        item = NewAxisMainResultItem(drv, "DrvVeloFactor", "Denominator", _parameters, "AxisMain_DrvVeloFactor_Denom", (ulong)axisMain.DrvVeloFactor.Denominator);
                        if (item != null) { ret.Add(item); }
                    }

                    if (axisMain.DrvAccelFactor != null)
                    {
                        AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvAccelFactor", "Numerator", _parameters, "AxisMain_DrvAccelFactor_Num", (ulong)axisMain.DrvAccelFactor.Numerator);
                        if (item != null) { ret.Add(item); }
                        item = NewAxisMainResultItem(drv, "DrvAccelFactor", "Denominator", _parameters, "AxisMain_DrvAccelFactor_Denom", (ulong)axisMain.DrvAccelFactor.Denominator);
                        if (item != null) { ret.Add(item); }
                    }

                    if (axisMain.DrvJerkFactor != null)
                    {
                        AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvJerkFactor", "Numerator", _parameters, "AxisMain_DrvJerkFactor_Num", (ulong)axisMain.DrvJerkFactor.Numerator);
                        if (item != null) { ret.Add(item); }
                        item = NewAxisMainResultItem(drv, "DrvJerkFactor", "Denominator", _parameters, "AxisMain_DrvJerkFactor_Denom", (ulong)axisMain.DrvJerkFactor.Denominator);
                        if (item != null) { ret.Add(item); }
                    }

                    // A single value with no sub-part, so subName is null.
                    if (axisMain.DrvFollowingErr.HasValue)
                    {
                        AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvFollowingErr", null, _parameters, "AxisMain_DrvFollowingErr", (ulong)axisMain.DrvFollowingErr.Value);
                        if (item != null) { ret.Add(item); }
                    }

                    // NcPosScalingIndex and NcPosPerSecondScalingIndex are optional and passed
                    // through unchanged. Every other index is shifted left by 8 and added to a
                    // fixed offset, and the offsets rise by 0x1000 per field from 0x2000 to
                    // 0xB000, with 0x6000 not used here.
                    if (axisMain.DrvScalingIndex != null)
                    {
                        ulong v;
                        if (axisMain.DrvScalingIndex.NcPosScalingIndex.HasValue)
                        {
                            AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvScalingIndex", "NcPosScalingIndex", _parameters, "AxisMain_DrvScalingIndex_NcPosScalingIndex", (ulong)axisMain.DrvScalingIndex.NcPosScalingIndex.Value);
                            if (item != null) { ret.Add(item); }
                        }
                        // Example: NcVeloScalingIndex = 3 gives (3 << 8) + 0x2000 = 0x300 + 0x2000
                        // = 0x2300.
                        v = ((ulong)axisMain.DrvScalingIndex.NcVeloScalingIndex << 8) + 0x2000;
                        AxisMainResultPreviewItem item1 = NewAxisMainResultItem(drv, "DrvScalingIndex", "NcVeloScalingIndex", _parameters, "AxisMain_DrvScalingIndex_NcVeloScalingIndex", v);
                        if (item1 != null) { ret.Add(item1); }
                        v = ((ulong)axisMain.DrvScalingIndex.AccelScalingIndex << 8) + 0x3000;
                        AxisMainResultPreviewItem item2 = NewAxisMainResultItem(drv, "DrvScalingIndex", "AccelScalingIndex", _parameters, "AxisMain_DrvScalingIndex_AccelScalingIndex", v);
                        if (item2 != null) { ret.Add(item2); }
                        v = ((ulong)axisMain.DrvScalingIndex.JerkScalingIndex << 8) + 0x4000;
                        AxisMainResultPreviewItem item3 = NewAxisMainResultItem(drv, "DrvScalingIndex", "JerkScalingIndex", _parameters, "AxisMain_DrvScalingIndex_JerkScalingIndex", v);
                        if (item3 != null) { ret.Add(item3); }
                        v = ((ulong)axisMain.DrvScalingIndex.TorqueForceScalingIndex << 8) + 0x5000;
                        AxisMainResultPreviewItem item4 = NewAxisMainResultItem(drv, "DrvScalingIndex", "TorqueForceScalingIndex", _parameters, "AxisMain_DrvScalingIndex_TorqueForceScalingIndex", v);
                        if (item4 != null) { ret.Add(item4); }
                        if (axisMain.DrvScalingIndex.NcPosPerSecondScalingIndex.HasValue)
                        {
                            AxisMainResultPreviewItem item = NewAxisMainResultItem(drv, "DrvScalingIndex", "NcPosPerSecondScalingIndex", _parameters, "AxisMain_DrvScalingIndex_NcPosPerSecondScalingIndex", (ulong)axisMain.DrvScalingIndex.NcPosPerSecondScalingIndex.Value);
                            if (item != null) { ret.Add(item); }
                        }
                        v = ((ulong)axisMain.DrvScalingIndex.NcVeloPerSecondScalingIndex << 8) + 0x7000;
                        AxisMainResultPreviewItem item5 = NewAxisMainResultItem(drv, "DrvScalingIndex", "NcVeloPerSecondScalingIndex", _parameters, "AxisMain_DrvScalingIndex_NcVeloPerSecondScalingIndex", v);
                        if (item5 != null) { ret.Add(item5); }
                        v = ((ulong)axisMain.DrvScalingIndex.VeloNativeScalingIndex << 8) + 0x8000;
                        AxisMainResultPreviewItem item6 = NewAxisMainResultItem(drv, "DrvScalingIndex", "VeloNativeScalingIndex", _parameters, "AxisMain_DrvScalingIndex_VeloNativeScalingIndex", v);
                        if (item6 != null) { ret.Add(item6); }
                        v = ((ulong)axisMain.DrvScalingIndex.VeloProportinalGainScalingIndex << 8) + 0x9000;
                        AxisMainResultPreviewItem item7 = NewAxisMainResultItem(drv, "DrvScalingIndex", "VeloProportinalGainScalingIndex", _parameters, "AxisMain_DrvScalingIndex_VeloProportinalGainScalingIndex", v);
                        if (item7 != null) { ret.Add(item7); }
                        v = ((ulong)axisMain.DrvScalingIndex.SpringRateGainScalingIndex << 8) + 0xA000;
                        AxisMainResultPreviewItem item8 = NewAxisMainResultItem(drv, "DrvScalingIndex", "SpringRateGainScalingIndex", _parameters, "AxisMain_DrvScalingIndex_SpringRateGainScalingIndex", v);
                        if (item8 != null) { ret.Add(item8); }
                        v = ((ulong)axisMain.DrvScalingIndex.InertiaMassScalingIndex << 8) + 0xB000;
                        AxisMainResultPreviewItem item9 = NewAxisMainResultItem(drv, "DrvScalingIndex", "InertiaMassScalingIndex", _parameters, "AxisMain_DrvScalingIndex_InertiaMassScalingIndex", v);
                        if (item9 != null) { ret.Add(item9); }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns null when drvTree is not a DMInverterChannelType, when no parameter matches
        /// propName, or when the matched parameter is read-only. Otherwise the item carries both
        /// the current and the new value, plus enum texts in the current culture where the
        /// parameter's EnumInfos has a matching entry.
        /// </summary>
        private AxisMainResultPreviewItem NewAxisMainResultItem(IDriveTree drvTree, string name, string subName, List<ParaData> _parameters, string propName, ulong nValue)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drv = (DMInverterChannelType)drvTree;
                CoEDataItem p = (CoEDataItem)GetParamterPerDMPropName(drv, _parameters, propName);
                if (p != null && !p.IsReadOnly)
                {
                    double? dbl = p.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                    // CanSet is false only when a current value exists and equals nValue after
                    // truncation to ulong. For example, current 1048576.0 and new 1048576 give
                    // false, so ConfigureAxisMain skips the item; a missing current value always
                    // allows setting.
                    bool canSet = !dbl.HasValue || (dbl.HasValue && ((ulong)dbl.Value != nValue));

                    // Enum entries are matched on the integer part of the current value and on
                    // nValue as a long. When there is no match, the text stays null.
                    var cur = dbl.HasValue ? p.EnumInfos.FirstOrDefault(e => e.Enum == (long)dbl.Value) : null;
                    var setValue = p.EnumInfos.FirstOrDefault(e => e.Enum == (long)nValue);
                    AxisMainResultPreviewItem r = new AxisMainResultPreviewItem()
                    {
                        Name = name,
                        SubItemName = subName,
                        Para = p,
                        CurrentValue = dbl.HasValue ? (ulong)dbl.Value : (ulong?)null,
                        CurrentValueEnumText = cur != null ? cur.Text.GetCultureName(TcLogic.CurrentCulture.LCID) : null,
                        NewValue = nValue,
                        NewValueEnumText = setValue != null ? setValue.Text.GetCultureName(TcLogic.CurrentCulture.LCID) : null,
                        CanSet = canSet,
                    };

                    // 2^32 = 4294967296, one more than the largest UInt32. For the
                    // position-resolution fractions it stands in for a stored 0.
                    ulong maxValue = (ulong)Math.Pow(2, 32);
                    if (propName == "AxisMain_DrvPosResoFb1_Num" || propName == "AxisMain_DrvPosResoFb1_Denom"
                        || propName == "AxisMain_DrvPosResoFb2_Num" || propName == "AxisMain_DrvPosResoFb2_Denom")
                    {
                        // A current value of 0 or below for a position-resolution numerator or
                        // denominator is shown as 2^32 instead of 0.
                        if (dbl.HasValue && dbl.Value <= double.Epsilon)
                        {
                            r.CurrentValue = maxValue;
                        }
                    }

                    // For numerators only, a current or new value of 2^32 takes the text of enum
                    // entry 0, so both sides show the same label as a stored 0.
                    if (propName == "AxisMain_DrvPosResoFb1_Num" || propName == "AxisMain_DrvPosResoFb2_Num")
                    {
                        if (r.CurrentValue != null && (ulong)r.CurrentValue == maxValue)
                        {
                            cur = p.EnumInfos.FirstOrDefault(e => e.Enum == (long)0);
                            r.CurrentValueEnumText = cur != null ? cur.Text.GetCultureName(TcLogic.CurrentCulture.LCID) : null;
                        }

                        if ((ulong)r.NewValue == maxValue)
                        {
                            setValue = p.EnumInfos.FirstOrDefault(e => e.Enum == (long)0);
                            r.NewValueEnumText = setValue != null ? setValue.Text.GetCultureName(TcLogic.CurrentCulture.LCID) : null;
                        }
                    }

                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for any input type other than AX8yxxAxisMainInput.
        /// </summary>
        public AxisMainVerifyResult VerifyAxisMain(AxisMainInput axisMainInput)
        {
            if (axisMainInput is AX8yxxAxisMainInput)
            {
                return AX8yxxAxisMainBuilder.Verify((AX8yxxAxisMainInput)axisMainInput);
            }
            return null;
        }

        /// <summary>
        /// Any exception, including an out-of-range nBlock in drv.Block, is swallowed and yields
        /// null. Null also comes back when drvTree is not a DMInverterChannelType.
        /// </summary>
        public AxisMainVerifyResult VerifyAxisMain(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drv = (DMInverterChannelType)drvTree;
                    DMInverterChannelTypeBlock paraBlock = drv.Block[nBlock];
                    int drvSubId = drv.ChnId;
                    // The input is refreshed and read for block nBlock; the values read into
                    // paraBlock and drvSubId do not affect the result.
                    UpdateAxisMainInput(drv, nBlock, _parameters);
                    AxisMainInput axisMainInput = GetAxisMainInput(drv, nBlock, _parameters);
                    return AX8yxxAxisMainBuilder.Verify((AX8yxxAxisMainInput)axisMainInput);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Steps, in order: optionally refresh the input, read it, and verify it. When valid,
        /// compute the result and build preview items. Then write each settable item and make sure
        /// a startup init command exists for it. Returns the verify result once a result object was
        /// built, even if nothing was written. Returns null when verification fails, when GetResult
        /// returns null, or when the type does not match. Exceptions are reported as errors and
        /// also give null.
        /// </summary>
        public AxisMainVerifyResult ConfigureAxisMain(IDriveTree drvTree, int nBlock, List<ParaData> _parameters,
            AxisMainBuilderCause axisMainBuilderCause, bool shouldUpdateInputFirst)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drv = (DMInverterChannelType)drvTree;
                    // When false, GetAxisMainInput reads whatever input state is already held for
                    // this block without updating it first.
                    if (shouldUpdateInputFirst) UpdateAxisMainInput(drv, nBlock, _parameters);
                    AX8yxxAxisMainInput axisMainInput = (AX8yxxAxisMainInput)GetAxisMainInput(drv, nBlock, _parameters);
                    AxisMainVerifyResult r = AX8yxxAxisMainBuilder.Verify(axisMainInput);
                    if (r.IsValid)
                    {
                        int nCount = 0;
                        AX8yxxAxisMainResult res = AX8yxxAxisMainBuilder.GetResult(axisMainInput);
                        if (res != null)
                        {
                            List<AxisMainResultPreviewItem> items = GetAxisMainResultPreviewItems(drv, res, _parameters);
                            if (items != null && items.Count > 0)
                            {
                                // Queried once, before any parameter is changed, and that answer
                                // alone decides the RefreshCRC call after saving.
                                bool canRefresh = TcLogic.CanRefreshCRC();
                                foreach (AxisMainResultPreviewItem item in items)
                                {
                                    // Items with CanSet false already hold the new value, so
                                    // skipping them avoids creating startup commands that change
                                    // nothing.
                                    if (item.CanSet && item.Para != null && item.Para is CoEDataItem)
                                    {
                                        CoEDataItem coeItem = item.Para as CoEDataItem;
                                        string sDisplayVal = item.GetDisplayNewValue(TcLogic.CurrentCulture);
                                        // Matches the preview mapping: a new value of 2^32 or
                                        // above for a UInt32 parameter is written as "0". For
                                        // example, 4294967296 becomes "0".
                                        if (coeItem.ValueType == typeof(UInt32) && (ulong)item.NewValue >= (ulong)Math.Pow(2, 32))
                                        {
                                            sDisplayVal = "0";
                                        }
                                        // Only a parameter whose set value was accepted gets a
                                        // startup init command. Only a newly created or updated
                                        // command counts toward nCount.
                                        if (coeItem.SetDisplayValue(WhichValue.SetValue, sDisplayVal, TcLogic.CurrentCulture, true))
                                        {
                                            var setCmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(coeItem);
                                            if (setCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || setCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                                nCount++;
                                        }
                                    }
                                }
                                // Saving, the CRC refresh and the advanced tuning check happen
                                // once after the loop, and only if at least one startup command
                                // was created or updated.
                                if (nCount > 0)
                                {
                                    TcLogic.SaveStartuplist(false, false);
                                    if (canRefresh) TcLogic.RefreshCRC();
                                    CheckAndSetSetValueForAdvancedTuningConfigParas(drv, axisMainBuilderCause);
                                }
                            }
                            return r;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Error);
            }
            return null;
        }

        /// <summary>
        /// Converts a drive modulo value in increments into application units. The factor is
        /// FeedConstant divided by Numerator/Denominator of the current feedback-1 position
        /// resolution. Example: FeedConstant 10, resolution 1048576/1, and 1048576 increments give
        /// 1048576 × 10/1048576 = 10. Returns 0 when the modulo storage mode is the default, when
        /// verification fails, when Load is null, or on any exception, including a drvTree that is
        /// not a DMInverterChannelType.
        /// </summary>
        public double GetApplicationModuloValue(IDriveTree drvTree, double drvModuloValueInInc)
        {
            try
            {
                DMInverterChannelType drv = (DMInverterChannelType)drvTree;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                UpdateAxisMainInput(drv, 0, _parameters);
                AX8yxxAxisMainInput axisMainInput = (AX8yxxAxisMainInput)GetAxisMainInput(drv, 0, _parameters);
                if (axisMainInput.DrvModulo.ModuloDataStorage != default(DriveModuloDataStorageMode))
                {
                    AxisMainVerifyResult r = AX8yxxAxisMainBuilder.Verify(axisMainInput);
                    if (r != null && r.IsValid && axisMainInput.Load != null)
                    {
                        double factor = axisMainInput.Load.FeedConstant / (axisMainInput.CurPosResoFb1.Numerator / axisMainInput.CurPosResoFb1.Denominator);
                        return drvModuloValueInInc * factor;
                    }
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Inverse of GetApplicationModuloValue: the application value is divided by the same
        /// factor. For example, 10 with factor 10/1048576 gives 1048576 increments, which are
        /// written to the Modulo_Value parameter of the DrvModulo block. If that write is never
        /// reached, the method returns the verify result as it stood. That is null when no
        /// verification ran, the failed result when verification failed, and the valid result when
        /// Load is null. Exceptions are swallowed and return r as it stood.
        /// </summary>
        public VerifyResult SetApplicationModuloValue(IDriveTree drvTree, double ncModuloValue)
        {
            AxisMainVerifyResult r = null;

            try
            {
                if (drvTree != null && drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drv = (DMInverterChannelType)drvTree;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    UpdateAxisMainInput(drv, 0, _parameters);
                    AX8yxxAxisMainInput axisMainInput = (AX8yxxAxisMainInput)GetAxisMainInput(drv, 0, _parameters);
                    if (axisMainInput.DrvModulo.ModuloDataStorage != default(DriveModuloDataStorageMode))
                    {
                        r = AX8yxxAxisMainBuilder.Verify(axisMainInput);
                        if (r != null && r.IsValid && axisMainInput.Load != null)
                        {
                            double factor = axisMainInput.Load.FeedConstant / (axisMainInput.CurPosResoFb1.Numerator / axisMainInput.CurPosResoFb1.Denominator);
                            double val = ncModuloValue / factor;
                            return TrySetDriveManagerParameter(drvTree, (IParameterBlock)axisMainInput.DrvModulo, DriveManagerParaNames.Modulo_Value, val);
                        }
                    }
                }
            }
            catch { }
            return r;
        }

        //get parameter per Drive Manager 2's property name
        public ParaData GetParamterPerDMPropName(IDriveTree drvTree, List<ParaData> _parameters, string propName, int nBlock = 0)
        {
            // Returns null when the list is null or when propName maps to no index/subindex. The
            // channel id selects the address for DMInverterChannelType trees; other trees use
            // channel 0.
            if (_parameters != null)
            {
                Tuple<int, int> addr = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, propName, drvTree is DMInverterChannelType ? ((DMInverterChannelType)drvTree).ChnId : 0);
                if (addr != null)
                {
                    return LookupCoEDataItem(_parameters, addr.Item1, addr.Item2);
                }
            }
            return null;
        }
    }
}
