/*
 * Presents one axis of a TwinCAT system manager tree as a flat list of typed parameter items, each
 * found by a dotted path and holding online, current and new values. The constructor and
 * ResetNewValue both go through InitResetItemsCurrentValue. It reads either the axis's NcAxisDef
 * (NC mode) or, for a module instance (MC mode), a cache of TComData built from the module's
 * parameter and data type definitions and its ParameterValues. Items are created once and reused;
 * each refresh rewrites only their current value through SetParameter. IsAnyItemChanged,
 * GetNcXElement and GetMcXElement read back edited values, and the two Get methods emit the
 * selected, visible, changed items as XML.
 */
namespace CalreTra.TcDriveManagerLib
{
    using Privalix.TwinCAT.Modules;

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    using TCatSysManagerLib;

    using TcBaseData;


    /// <summary>
    /// NC Axis parameter list
    /// </summary>
    public class NcAxisDefWrapper
    {
        /// <summary>
        /// Encoder count handed to InitResetNcItemsCurrentValue on every refresh. The encoder
        /// parameters are read only when the axis's Encoder array is longer than this value.
        /// </summary>
        private int nNcEnc;
        /// <summary>
        /// Drive count handed to InitResetNcItemsCurrentValue on every refresh. The drive
        /// parameters are read only when the axis's Drive array is longer than this value.
        /// </summary>
        private int nNcDrv;
        /// <summary>
        /// Cache of module parameter descriptions for MC axes, one TComData per non-array parameter
        /// per module instance. InitRefreshTComDataList rebuilds it only when a module in
        /// McSmTreeItemTreeItemWithModuleInstanceDic has no entry; otherwise it only refreshes the
        /// values. InitResetMcItemsCurrentValue looks parameters up here by PTCID.
        /// </summary>
        private List<TComData> tcomDataList = new List<TComData>();

        /// <summary>
        /// The ctor of <see cref="NcAxisDefWrapper"/>
        /// </summary>
        /// <param name="ncItem"></param>
        /// <param name="hiddenChildSmTreeItems"></param>
        /// <param name="nNcEnc"></param>
        /// <param name="nNcDrv"></param>
        public NcAxisDefWrapper(TcSmTreeItem ncItem, int nNcEnc, int nNcDrv
            , List<TcSmTreeItem> hiddenChildSmTreeItems)
        {
            // The counts are stored before the first refresh because InitResetItemsCurrentValue
            // hands these fields, not the constructor arguments, to the NC branch.
            this.nNcEnc = nNcEnc;
            this.nNcDrv = nNcDrv;
            // Kept for GetVeloScaling, which re-reads the tree item on each call instead of using
            // Items.
            this.NcCNCItem = ncItem;
            // Builds Items and sets AxisType and CurrentUnit. A null or unresolvable ncItem leaves
            // Items null and AxisType Unknown.
            InitResetItemsCurrentValue(ncItem,  hiddenChildSmTreeItems);
        }

        /// <summary>
        /// Chooses the data source for the axis and refreshes every item's current value from it.
        /// An NcAxisDef wins over a module instance when a tree item has both. Items created
        /// earlier are kept, so their selection, visibility and pending new values survive the
        /// refresh. hiddenChildSmTreeItems only matters for the MC branch, where it adds extra tree
        /// items whose module instances are searched for parameters.
        /// </summary>
        internal void InitResetItemsCurrentValue(TcSmTreeItem ncItem, List<TcSmTreeItem> hiddenChildSmTreeItems = null)
        {
            // A null ncItem and a tree item that cannot be resolved both lead to the Unknown
            // branch below.
            var ncTreeItem = ncItem?.GetTreeItem();
            if (ncTreeItem is not null)
            {
                // When the tree item has neither an NcAxisDef nor a module instance, AxisType and
                // Items keep whatever an earlier refresh left in them.
                if (ncTreeItem?.NcAxisDef is not null)
                {
                    InitResetNcItemsCurrentValue(ncTreeItem.NcAxisDef, nNcEnc, nNcDrv);
                }
                else if (ncTreeItem?.TcModuleInstance is not null)
                {
                    InitResetMcItemsCurrentValue(ncItem, ncTreeItem, hiddenChildSmTreeItems);
                }

                // CurrentUnit is the unit item's current value rendered with the invariant
                // culture. It is null when no item has the AxisParam.Unit path, for instance when
                // the MC module exposes no unit parameter. Because ResetNewValue calls this method
                // after clearing CurrentUnit, a full reset ends with the unit read afresh.
                this.CurrentUnit = Items?.FirstOrDefault(p => p.Path == AxisParam_Unit)
                    ?.GetDisplayValue( NCWhichValue.CurrentValue, CultureInfo.InvariantCulture);

                return;
            }
            else
            {
                // Items is not touched here, so a wrapper whose tree item can no longer be
                // resolved still holds its last items but reports Unknown.
                AxisType = NcCncMcAxisType.Unknown;
            }
        }

        /// <summary>
        /// NcCncMcAxisType
        /// </summary>
        public NcCncMcAxisType AxisType { get; set; }

        /// <summary>
        /// the NC CNC Item
        /// </summary>
        public TcSmTreeItem NcCNCItem { get; private set; }

        /// <summary>
        /// Axis parameter list
        /// </summary>
        public List<INcAxisDefWrapperParaItemGeneric> Items { get; private set; }

        /// <summary>
        /// reset the New Value with the Current Value
        /// </summary>
        /// <param name="ncItem"></param>
        /// <param name="hiddenSmTreeItems"></param>
        /// <param name="configValueTypes"></param>
        internal void ResetNewValue(TcSmTreeItem ncItem, List<TcSmTreeItem> hiddenSmTreeItems, params ConfigValueType[] configValueTypes)
        {
            // With no configValueTypes every category is reset. Otherwise the motor and NC
            // velocity figures are cleared only when Velocity is among the given categories.
            // Example: ResetNewValue(item, hidden, ConfigValueType.Acceleration) keeps
            // MotorVmaxForNc and both units, and only clears the new values of the items whose
            // ConfigValueType is Acceleration.
            if (configValueTypes == null || configValueTypes.Length == 0 || (configValueTypes != null && configValueTypes.Contains(ConfigValueType.Velocity)))
            {
                this.MotorVThermalMaxForNc = null;
                this.MotorVLimitForNc = null;
                this.MotorVmaxForNc = 0;
                this.MotorVeloUnit = string.Empty;
                this.VmaxInNcUnit = 0;
            }

            // Both unit strings are cleared only on a full reset. CurrentUnit is read again at the
            // end by InitResetItemsCurrentValue, while NewUnit stays empty until a caller sets it.
            if (configValueTypes == null || configValueTypes.Length == 0)
            {
                NewUnit = string.Empty;
                CurrentUnit = string.Empty;
            }

            // Items must already exist, because foreach over a null list throws. The constructor's
            // first refresh normally creates it.
            foreach (var ncItemPara in this.Items)
            {
                if (configValueTypes == null || configValueTypes.Length == 0 || (configValueTypes != null && configValueTypes.Contains(ncItemPara.ConfigValueType)))
                {
                    // Passing null as the NewValue drops the pending edit of each item in the
                    // chosen categories. The null goes through the same per-type conversion as any
                    // other write.
                    SetParameter(ncItemPara.Path, NcAxisDefWrapper.NCWhichValue.NewValue, null);
                }
            }

            // Current values are re-read afterwards, so the items reflect the configuration now
            // held in the tree rather than the state before the reset.
            InitResetItemsCurrentValue(ncItem, hiddenSmTreeItems);
        }

        /// <summary>
        /// Pairs a raw reference-system number with its XML enum name for display. If
        /// GetXmlEnumName throws, for example for a number with no matching member of
        /// NcEncReferenceSystemEnum, the exception is swallowed. The text then stays the number's
        /// decimal digits, so the EnumStruct always carries some text.
        /// </summary>
        internal EnumStruct GetNcEncReferenceSystemEnumStruct(UInt32 enumValue)
        {
            var enumText = enumValue.ToString();
            try
            {
                enumText = DMUtil.GetXmlEnumName<NcEncReferenceSystemEnum>((NcEncReferenceSystemEnum)enumValue);
            }
            catch
            { }

            return new EnumStruct(enumValue, enumText);
        }

        /// <summary>
        /// Get<double?> MotorVThermalMaxForNc
        /// </summary>
        public double? MotorVThermalMaxForNc { get; set; }

        /// <summary>
        /// Get MotorVLimitForNc
        /// </summary>
        public double? MotorVLimitForNc { get; set; }

        /// <summary>
        /// Motor Maximum Velocity for the NC
        /// </summary>
        public double MotorVmaxForNc { get; set; }

        /// <summary>
        /// Motor Velo Unit for the NC (e.g. rpm, mm/min ...)
        /// </summary>
        public string MotorVeloUnit { get; set; }

        /// <summary>
        /// Maximum velocity in the NC unit
        /// </summary>
        public double VmaxInNcUnit { get; set; }

        /// <summary>
        /// New Unit after the user changed the unit value ...
        /// </summary>
        public string NewUnit { get; internal set; }

        /// <summary>
        /// Reference velocity in the NC unit
        /// </summary>
        public double? VRefInNcUnit { get; set; }

        /// <summary>
        /// Current Unit
        /// </summary>
        public string CurrentUnit { get; private set; }

        private void SetParaItemUIVisible(INcAxisDefWrapperParaItemGeneric item, bool? isUIVisible = null)
        {
            if (item is not null && isUIVisible != null)
            {
                if (item.IsUIVisible != isUIVisible.Value)
                {
                    item.IsUIVisible = isUIVisible.Value;
                }
            }
        }

        private void SetParaItemSelected(INcAxisDefWrapperParaItemGeneric item, bool? isSelected = null)
        {
            if (item is not null && isSelected != null)
            {
                if (item.IsSelected != isSelected.Value)
                {
                    item.IsSelected = isSelected.Value;
                }
            }
        }

        /// <summary>
        /// get the encoder scale factor as numerator and denominator
        /// </summary>
        /// <returns></returns>
        public bool GetNcScaleFactor(NCWhichValue ncwhichvalue, ref double? ncScaleFactorNum, ref double? ncScaleFactorDenom)
        {
            // The single scale factor is looked for first; the numerator and denominator items are
            // tried only when no item with that path exists. This matches the two layouts
            // GetNCParaConfigDefs builds depending on ScaleFactorSpecified. MC axes only get the
            // numerator and denominator items from MCParaConfigDefList.
            if (Items is not null && Items.Count > 0)
            {
                var item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_ScaleFactor);
                if (item is not null)
                {
                    // A single scale factor is reported as a fraction over 1, so callers can
                    // compute num / denom in either layout. If the item exists but is not a double
                    // item, the method falls through to return false without touching the ref
                    // arguments.
                    if (item is NcAxisDefWrapperDoubleParaItem)
                    {
                        ncScaleFactorNum = ((NcAxisDefWrapperDoubleParaItem)item).GetValue(ncwhichvalue);
                        ncScaleFactorDenom = 1;
                        return true;
                    }
                }
                else
                {
                    var itemNumerator = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_ScaleFactorNumerator);
                    var itemDenominator = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_ScaleFactorDenominator);
                    // Both items must exist for true. Each ref argument is overwritten only when
                    // its item is a double item. Example: numerator 10000 and denominator 3600 in
                    // the chosen NCWhichValue slot give ncScaleFactorNum 10000 and
                    // ncScaleFactorDenom 3600.
                    if (itemNumerator is not null && itemDenominator is not null)
                    {
                        if (itemNumerator is NcAxisDefWrapperDoubleParaItem)
                        {
                            ncScaleFactorNum = ((NcAxisDefWrapperDoubleParaItem)itemNumerator).GetValue(ncwhichvalue);
                        }

                        if (itemDenominator is NcAxisDefWrapperDoubleParaItem)
                        {
                            ncScaleFactorDenom = ((NcAxisDefWrapperDoubleParaItem)itemDenominator).GetValue(ncwhichvalue);
                        }

                        return true;
                    }
                }
            }

            // False when Items is null or empty, or when neither layout of scale factor items is
            // present.
            return false;
        }

        /// <summary>
        /// Derives a velocity scaling from the NC configuration held in the tree, not from Items,
        /// so pending edits are not reflected. The value is the first encoder's RefSoftSyncMask
        /// times ScaleFactorNumerator divided by ScaleFactorDenominator, paired with the axis unit
        /// followed by "/s". It returns null without NcCNCItem, without NcAxisDef data, without a
        /// unit, without an Inc block or with a RefSoftSyncMask of zero. That null case covers
        /// every MC axis, since those have no NcAxisDef.
        /// </summary>
        public Tuple<double, string> GetVeloScaling(bool bUpdate = true)
        {
            Tuple<double, string> veloScaling = null;
            if (NcCNCItem is not null)
            {
                var ncTreeItem = NcCNCItem.GetTreeItem();
                if (ncTreeItem is not null)
                {
                    NcAxisDefTypeEncoderEncParam ncEnc = null;
                    if (ncTreeItem?.NcAxisDef?.Encoder?.Length > 0)
                    {
                        // Only the first encoder is used, whatever the stored encoder count.
                        var enc0 = ncTreeItem.NcAxisDef.Encoder[0];
                        if (enc0?.EncParam is not null)
                        {
                            ncEnc = enc0.EncParam;
                        }
                    }

                    NcAxisDefTypeAxisParam axisParam = null;
                    if (ncTreeItem?.NcAxisDef?.AxisParam is not null)
                    {
                        axisParam = ncTreeItem.NcAxisDef.AxisParam;
                    }

                    // The unit must be non-empty, and the encoder must have a positive sub mask,
                    // before the scaling is computed.
                    if (!string.IsNullOrEmpty(axisParam?.Unit)
                        && ncEnc is not null
                        && ncEnc is not null &&
                        ncEnc?.Inc?.RefSoftSyncMask > 0)
                    {
                        var wRefSoftMask = ncEnc.Inc.RefSoftSyncMask;
                        var wEncScalefactorx = ncEnc.ScaleFactorNumerator;
                        var wEncScalefactory = ncEnc.ScaleFactorDenominator;

                        // Example: a sub mask of 1000, numerator 2 and denominator 4 give 1000 * 2
                        // / 4 = 500, and unit "mm" becomes "mm/s".
                        var dVeloScalingFactor = wRefSoftMask * wEncScalefactorx / wEncScalefactory;

                        var veloScalingUnit = string.Concat(axisParam.Unit, "/s");
                        veloScaling = new Tuple<double, string>(dVeloScalingFactor, veloScalingUnit);
                    }
                }
            }

            return veloScaling;
        }
        /// <summary>
        /// update the New Value
        /// </summary>
        /// <param name="path"></param>
        /// <param name="ncwhichvalue"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public INcAxisDefWrapperParaItemGeneric SetParameter(string path, NCWhichValue ncwhichvalue, object value)
        {
            // Writes one slot of the item with this path, converting value to the item's own value
            // type, and returns that item. The first item with the path wins; when none has it,
            // nothing is written and null is returned. Items must not be null. A null value
            // becomes null for bool, enum-number and text items and is handed to NumericConvertTo
            // for the numeric ones.
            var item = Items.FirstOrDefault(p => p.Path == path);
            if (item != null)
            {
                try
                {
                    // The item's runtime class picks the conversion. An item whose class is not
                    // listed below is returned without any write.
                    if (item is NcAxisDefWrapperBoolParaItem)
                    {
                        ((NcAxisDefWrapperBoolParaItem)item).SetValue(ncwhichvalue, value is null ? null : Convert.ToBoolean(value));
                    }
                    else if (item is NcAxisDefWrapperByteParaItem)
                    {
                        ((NcAxisDefWrapperByteParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<Byte>(value));
                    }
                    else if (item is NcAxisDefWrapperSByteParaItem)
                    {
                        ((NcAxisDefWrapperSByteParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<SByte>(value));
                    }
                    else if (item is NcAxisDefWrapperEnumParaItem)
                    {
                        // Enum items accept three forms: an EnumStruct taken as is, a string
                        // looked up by enum text, or any other value converted to a UInt32 enum
                        // number.
                        if (value is EnumStruct)
                        {
                            ((NcAxisDefWrapperEnumParaItem)item).SetValue(ncwhichvalue, (EnumStruct)value);
                        }
                        else if (value is string)
                        {
                            var strVal = (string)value;
                            var enumText = strVal;
                            // The unit path only reaches this branch when its item was built as an
                            // enum item, which InitResetMCItem does when the module's unit
                            // parameter carries enum infos. The texts "°" and "Degree" are then
                            // both mapped to the enum text "deg", so either spelling selects the
                            // same entry.
                            if (path == NcAxisDefWrapper.AxisParam_Unit)
                            {
                                if (strVal == "°" || strVal == "Degree")
                                {
                                    enumText = "deg";
                                }
                            }

                            ((NcAxisDefWrapperEnumParaItem)item).SetValueWithEnumText(
                                ncwhichvalue, enumText);
                        }
                        else
                        {
                            ((NcAxisDefWrapperEnumParaItem)item).SetValueWithEnumValue(
                                ncwhichvalue, value is null ? null : Convert.ToUInt32(value));
                        }
                    }
                    else if (item is NcAxisDefWrapperTextParaItem)
                    {
                        var textItem = item as NcAxisDefWrapperTextParaItem;
                        if (textItem is not null)
                        {
                            // Text items keep their three slots as separate properties:
                            // CurrentValue goes to OldText, NewValue to NewText, and OnlineValue
                            // to OnlineText. Any non-null value is turned into a string with
                            // Convert.ToString.
                            if (ncwhichvalue == NCWhichValue.CurrentValue)
                            {
                                textItem.OldText = value != null ? Convert.ToString(value) : null;
                            }
                            else if (ncwhichvalue == NCWhichValue.NewValue)
                            {
                                textItem.NewText = value != null ? Convert.ToString(value) : null;
                            }
                            else
                            {
                                textItem.OnlineText = value != null ? Convert.ToString(value) : null;
                            }
                        }
                    }
                    else if (item is NcAxisDefWrapperInt16ParaItem)
                    {
                        ((NcAxisDefWrapperInt16ParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<Int16>(value));
                    }
                    else if (item is NcAxisDefWrapperUint16ParaItem)
                    {
                        ((NcAxisDefWrapperUint16ParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<UInt16>(value));
                    }
                    else if (item is NcAxisDefWrapperInt32ParaItem)
                    {
                        ((NcAxisDefWrapperInt32ParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<Int32>(value));
                    }
                    else if (item is NcAxisDefWrapperUint32ParaItem)
                    {
                        ((NcAxisDefWrapperUint32ParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<UInt32>(value));
                    }
                    else if (item is NcAxisDefWrapperLongParaItem)
                    {
                        ((NcAxisDefWrapperLongParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<Int64>(value));
                    }
                    else if (item is NcAxisDefWrapperUlongParaItem)
                    {
                        ((NcAxisDefWrapperUlongParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<UInt64>(value));
                    }
                    else if (item is NcAxisDefWrapperDoubleParaItem)
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<Double>(value));
                    }
                    else if (item is NcAxisDefWrapperFloatParaItem)
                    {
                        ((NcAxisDefWrapperFloatParaItem)item).SetValue(ncwhichvalue, DMUtil.NumericConvertTo<Single>(value));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            // Returning the item lets callers read back the converted value or detect an unknown
            // path by a null result.
            return item;
        }

        /// <summary>
        /// get whether any parameter item is changed
        /// </summary>        
        public bool IsAnyItemChanged
        {
            get
            {
                if (Items is not null)
                {
                    // Uses the same three conditions as GetNcXElement without a path, so this is
                    // true exactly when such an export would write at least one parameter. A null
                    // Items list gives false.
                    var item = Items.FirstOrDefault(t => t.IsSelected && t.IsUIVisible && t.ValueChanged);
                    return item is not null;
                }

                return false;
            }
        }

        /// <summary>
        /// Describes every NC parameter the wrapper shows, in display order. Each entry carries its
        /// path, category, display text, item value type, default visibility and the current value
        /// read from the axis definition. It returns null unless all three parameter blocks are
        /// present, and its only caller checks the same condition first.
        /// </summary>
        private List<NCParaConfigDef> GetNCParaConfigDefs(NcAxisDefTypeAxisParam AxisParam, NcAxisDefTypeDriveDrvParam DrvParam, NcAxisDefTypeEncoderEncParam EncParam)
        {
            if (AxisParam is not null && DrvParam is not null && EncParam is not null)
            {
                var ncParaConfigDefs = new List<NCParaConfigDef>();

                // ScaleFactorSpecified chooses between one Scale_factor item and a
                // numerator/denominator pair; GetNcScaleFactor looks for them in the same order.
                if (EncParam.ScaleFactorSpecified)
                {
                    ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_ScaleFactor, ConfigType = ConfigValueType.Scalingfactor, DisplayName = TcDriveManagerLib.Culture.Strings.Scale_factor, ValueType = typeof(double), CurrentValue = EncParam.ScaleFactor });
                }
                else
                {
                    ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_ScaleFactorNumerator, ConfigType = ConfigValueType.Scalingfactor, DisplayName = TcDriveManagerLib.Culture.Strings.Scale_factor_numerator, ValueType = typeof(double), CurrentValue = EncParam.ScaleFactorNumerator });
                    ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_ScaleFactorDenominator, ConfigType = ConfigValueType.Scalingfactor, DisplayName = TcDriveManagerLib.Culture.Strings.Scale_factor_denominator, ValueType = typeof(double), CurrentValue = EncParam.ScaleFactorDenominator });
                }

                // The mask is printed as lower-case hex and parsed back as UInt64, which reads its
                // bits as unsigned. For a 32-bit field with all bits set, ToString("x") gives
                // "ffffffff", which parses to 4294967295 whether the field is signed or not.
                var ulongMaxCount = System.UInt64.Parse(EncParam.MaxCount.ToString("x"), NumberStyles.HexNumber);
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_MaxCount, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Encoder_mask, ValueType = typeof(UInt64), CurrentValue = ulongMaxCount});

                // The same hex round trip is used for the sub mask. Without an Inc block the
                // current value is null, but the item is still listed.
                var ulongInc_RefSoftSyncMask = EncParam.Inc is null ? null : (ulong?)System.UInt64.Parse(EncParam.Inc.RefSoftSyncMask.ToString("x"), NumberStyles.HexNumber);
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_Inc_RefSoftSyncMask, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Encoder_sub_mask, ValueType = typeof(UInt64), CurrentValue = ulongInc_RefSoftSyncMask });

                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_Inverse, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Invert_encoder_counting_direct, ValueType = typeof(bool), CurrentValue = EncParam.Inverse });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_ModuloFactor, ConfigType = ConfigValueType.Position, DisplayName = TcDriveManagerLib.Culture.Strings.Modulo_factor, ValueType = typeof(double), CurrentValue = EncParam.ModuloFactor });

                // The current reference system is shown by its XML enum name, falling back to the
                // number. The item offers every member of NcEncReferenceSystemEnum as a choice.
                EnumStruct enumReferenceSystem = GetNcEncReferenceSystemEnumStruct(EncParam.ReferenceSystem);
                var enumStructs = new List<EnumStruct>();
                foreach (var enumValue in Enum.GetValues(typeof(NcEncReferenceSystemEnum)))
                {
                    // Unboxing the enum member to int needs NcEncReferenceSystemEnum to have int
                    // as its underlying type; the value is then stored as UInt32 in the
                    // EnumStruct.
                    var uVal = (int)enumValue;
                    enumStructs.Add(new EnumStruct()
                    {
                        EnumText = DMUtil.GetXmlEnumName<NcEncReferenceSystemEnum>((NcEncReferenceSystemEnum)enumValue),
                        EnumValue = (UInt32)uVal
                    });
                }
                // This is the only definition with EnumStructs, which makes
                // InitResetNcItemsCurrentValue create an enum item for it. It, the offset and the
                // soft limit entries are hidden by default.
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_ReferenceSystem, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Encoder_reference_system, ValueType = typeof(EnumStruct), CurrentValue = enumReferenceSystem, IsDefaultVisible = false, EnumStructs = enumStructs });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_Offset, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Encoder_position_offset, ValueType = typeof(double), CurrentValue = EncParam.Offset, IsDefaultVisible = false });

                // Soft limit entries appear only when the encoder has the matching control block,
                // so the number of items can differ between axes.
                if (EncParam.SoftEndMinControl is not null)
                {
                    ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_SoftEndMinControl_Enable, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Enable_encoder_soft_minimum_li, ValueType = typeof(bool), CurrentValue = EncParam.SoftEndMinControl.Enable, IsDefaultVisible = false });
                    ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_SoftEndMinControl_Range, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Soft_minimum_limit, ValueType = typeof(double), CurrentValue = EncParam.SoftEndMinControl.Range, IsDefaultVisible = false });
                }

                if (EncParam.SoftEndMaxControl is not null)
                {
                    ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_SoftEndMaxControl_Enable, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Enable_encoder_soft_maximum_li, ValueType = typeof(bool), CurrentValue = EncParam.SoftEndMaxControl.Enable, IsDefaultVisible = false });
                    ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Encoder_EncParam_SoftEndMaxControl_Range, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Soft_maximum_limit, ValueType = typeof(double), CurrentValue = EncParam.SoftEndMaxControl.Range, IsDefaultVisible = false });
                }

                // The remaining drive and axis entries are always listed. A missing Analog, Velo
                // or Dynamic block turns their current value into null rather than dropping the
                // entry.
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Drive_DrvParam_Inverse, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Invert_motor_polarity, ValueType = typeof(bool), CurrentValue = DrvParam.Inverse });

                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Drive_DrvParam_Analog_VeloScale, ConfigType = ConfigValueType.Scale, DisplayName = TcDriveManagerLib.Culture.Strings.Output_velocity_scaling_factor, ValueType = typeof(double), CurrentValue = DrvParam.Analog?.VeloScale });
                // The unit uses TextStruct as value type, which NewNcAxisDefWrapperParaitem turns
                // into a text item, so an NC axis's unit is edited as free text.
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Unit, ConfigType = ConfigValueType.Text, DisplayName = TcDriveManagerLib.Culture.Strings.Unit, ValueType = typeof(TextStruct), CurrentValue = AxisParam.Unit });
                // Velocity entries are the ones ResetNewValue clears under the Velocity category;
                // the accelerations and jerk below have their own categories.
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = Drive_DrvParam_Analog_VeloReferenz, ConfigType = ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Reference_velocity_110_of_max_, ValueType = typeof(double), CurrentValue = DrvParam.Analog?.VeloReferenz });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Velo_Maximum, ConfigType = ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Maximum_velocity_100_of_max_mo, ValueType = typeof(double), CurrentValue = AxisParam.Velo?.Maximum });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Velo_Fast, ConfigType = ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Fast_velocity_100_of_max_motor, ValueType = typeof(double), CurrentValue = AxisParam.Velo?.Fast });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Velo_FastManual, ConfigType = ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Manual_velocity_fast_30_of_max, ValueType = typeof(double), CurrentValue = AxisParam.Velo?.FastManual });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Velo_SlowManual, ConfigType = ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Manual_velocity_slow_5_of_max_, ValueType = typeof(double), CurrentValue = AxisParam.Velo?.SlowManual });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Velo_RefSearch, ConfigType = ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Calibration_velocity_towards_p, ValueType = typeof(double), CurrentValue = AxisParam.Velo?.RefSearch });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Velo_RefSync, ConfigType = ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Calibration_velocity_off_plc_c, ValueType = typeof(double), CurrentValue = AxisParam.Velo?.RefSync });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Dynamic_Acceleration, ConfigType = ConfigValueType.Acceleration, DisplayName = TcDriveManagerLib.Culture.Strings.Acceleration_with_an_accelerat, ValueType = typeof(double), CurrentValue = AxisParam.Dynamic?.Acceleration });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Dynamic_Deceleration, ConfigType = ConfigValueType.Acceleration, DisplayName = TcDriveManagerLib.Culture.Strings.Decceleration_with_an_accelera, ValueType = typeof(double), CurrentValue = AxisParam.Dynamic?.Deceleration });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Dynamic_AccelerationMaximum, ConfigType = ConfigValueType.Acceleration, DisplayName = TcDriveManagerLib.Culture.Strings.Max_allowed_acceleration, ValueType = typeof(double), CurrentValue = AxisParam.Dynamic?.AccelerationMaximum });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Dynamic_DecelerationMaximum, ConfigType = ConfigValueType.Acceleration, DisplayName = TcDriveManagerLib.Culture.Strings.Max_allowed_decceleration, ValueType = typeof(double), CurrentValue = AxisParam.Dynamic?.DecelerationMaximum });
                ncParaConfigDefs.Add(new NCParaConfigDef() { Path = NcAxisDefWrapper.AxisParam_Dynamic_Jerk, ConfigType = ConfigValueType.Jerk, DisplayName = TcDriveManagerLib.Culture.Strings.Jerk_with_an_acceleration_time, ValueType = typeof(double), CurrentValue = AxisParam.Dynamic?.Jerk });

                return ncParaConfigDefs;
            }

            return null;
        }
        /// <summary>
        /// NC-mode refresh: marks the axis as NC, creates Items on first use, and takes the
        /// definitions from GetNCParaConfigDefs. For each one it adds a missing item, then writes
        /// the definition's current value into it. Existing items are matched by path, and only
        /// their current value changes.
        /// </summary>
        private void InitResetNcItemsCurrentValue(NcAxisDefType ncAxisDefType, int nNcEnc, int nNcDrv)
        {
            if (ncAxisDefType is not null)
            {
                AxisType = NcCncMcAxisType.NC;

                if (Items == null)
                {
                    Items = new List<INcAxisDefWrapperParaItemGeneric>();
                }

                var AxisParam = ncAxisDefType.AxisParam;
                NcAxisDefTypeDriveDrvParam DrvParam = null;
                NcAxisDefTypeEncoderEncParam EncParam = null;

                // DrvParam and EncParam stay null when the arrays are missing or not longer than
                // the stored counts. In that case no definitions are built, and Items stays as it
                // was, possibly empty.
                if (ncAxisDefType.Drive != null && ncAxisDefType.Drive.Length > nNcDrv)
                {
                    DrvParam = ncAxisDefType.Drive[0].DrvParam;
                }

                if (ncAxisDefType.Encoder != null && ncAxisDefType.Encoder.Length > nNcEnc)
                {
                    EncParam = ncAxisDefType.Encoder[0].EncParam;
                }

                if (AxisParam is not null && DrvParam is not null && EncParam is not null)
                {
                    var ncParaConfigDefs = GetNCParaConfigDefs(AxisParam, DrvParam, EncParam);
                    foreach (var ncParaConfigDef in ncParaConfigDefs)
                    {
                        ConfigValueType configValueType = ncParaConfigDef.ConfigType;
                        var displayName = ncParaConfigDef.DisplayName;
                        var path = ncParaConfigDef.Path;

                        // Definitions with a choice list always become enum items, whatever their
                        // ValueType. The enum list and visibility are set only when the item is
                        // first created.
                        if (ncParaConfigDef.EnumStructs?.Count() > 0)
                        {
                            if (Items.FirstOrDefault(p => p.Path == path) is null)
                            {
                                Items.Add(new NcAxisDefWrapperEnumParaItem(configValueType, displayName, path)
                                {
                                    Enums = ncParaConfigDef.EnumStructs,
                                    IsUIVisible = ncParaConfigDef.IsDefaultVisible
                                });
                            }
                        }
                        else
                        {
                            // For other definitions the factory picks the item class from
                            // ValueType. A type it does not know gives null, and no item is added.
                            var item2 = Items.FirstOrDefault(p => p.Path == path);
                            if (item2 is null)
                            {
                                item2 = NewNcAxisDefWrapperParaitem(ncParaConfigDef.ValueType, configValueType, path, displayName);
                                if (item2 is not null)
                                {
                                    item2.IsUIVisible = ncParaConfigDef.IsDefaultVisible;
                                    Items.Add(item2);
                                }
                            }
                        }

                        // Runs for new and existing items alike. When no item could be created for
                        // the path, SetParameter finds nothing and returns null, so that
                        // definition is skipped without notice.
                        SetParameter(path, NcAxisDefWrapper.NCWhichValue.CurrentValue, ncParaConfigDef.CurrentValue);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a CLR value type to the matching parameter item class, shared by the NC and MC
        /// refresh. TextStruct gives a text item. EnumStruct and any type not listed, including
        /// null, give null, since enum items are built by the callers together with their choice
        /// lists.
        /// </summary>
        private INcAxisDefWrapperParaItemGeneric NewNcAxisDefWrapperParaitem(Type valueType, NcAxisDefWrapper.ConfigValueType configValueType, string path, string displayName)
        {
            INcAxisDefWrapperParaItemGeneric item = null;

            if (valueType == typeof(bool))
            {
                item = new NcAxisDefWrapperBoolParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(Byte))
            {
                item = new NcAxisDefWrapperByteParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(SByte))
            {
                item = new NcAxisDefWrapperSByteParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(Int16))
            {
                item = new NcAxisDefWrapperInt16ParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(UInt16))
            {
                item = new NcAxisDefWrapperUint16ParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(Int32))
            {
                item = new NcAxisDefWrapperInt32ParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(UInt32))
            {
                item = new NcAxisDefWrapperUint32ParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(long))
            {
                item = new NcAxisDefWrapperLongParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(ulong))
            {
                item = new NcAxisDefWrapperUlongParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(double))
            {
                item = new NcAxisDefWrapperDoubleParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(float))
            {
                item = new NcAxisDefWrapperFloatParaItem(configValueType, displayName, path);
            }
            else if (valueType == typeof(TextStruct))
            {
                item = new NcAxisDefWrapperTextParaItem(configValueType, displayName, path);
            }

            return item;
        }

        private void InitResetNcItemsCurrentValueBackup(NcAxisDefType ncAxisDefType, int nNcEnc, int nNcDrv)
        {
            if (ncAxisDefType is not null)
            {
                AxisType = NcCncMcAxisType.NC;

                if (Items == null)
                {
                    Items = new List<INcAxisDefWrapperParaItemGeneric>();
                }

                var AxisParam = ncAxisDefType.AxisParam;
                NcAxisDefTypeDriveDrvParam DrvParam = null;
                NcAxisDefTypeEncoderEncParam EncParam = null;

                if (ncAxisDefType.Drive != null && ncAxisDefType.Drive.Length > nNcDrv)
                {
                    DrvParam = ncAxisDefType.Drive[0].DrvParam;
                }

                if (ncAxisDefType.Encoder != null && ncAxisDefType.Encoder.Length > nNcEnc)
                {
                    EncParam = ncAxisDefType.Encoder[0].EncParam;
                }

                if (AxisParam is not null && DrvParam is not null && EncParam is not null)
                {
                    this.CurrentUnit = AxisParam.Unit;

                    INcAxisDefWrapperParaItemGeneric item = null;
                    if (EncParam.ScaleFactorSpecified)
                    {
                        item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_ScaleFactor);
                        if (item == null)
                        {
                            Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Scalingfactor, TcDriveManagerLib.Culture.Strings.Scale_factor, Encoder_EncParam_ScaleFactor)
                            {
                                OldValue = EncParam.ScaleFactor
                            });
                        }
                        else
                        {
                            ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.ScaleFactor);
                        }
                    }
                    else
                    {
                        item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_ScaleFactorNumerator);
                        if (item is null)
                        {
                            Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Scalingfactor, TcDriveManagerLib.Culture.Strings.Scale_factor_numerator, Encoder_EncParam_ScaleFactorNumerator)
                            {
                                OldValue = EncParam.ScaleFactorNumerator
                            });
                        }
                        else
                        {
                            ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.ScaleFactorNumerator);
                        }

                        item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_ScaleFactorDenominator);
                        if (item is null)
                        {
                            Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Scalingfactor, TcDriveManagerLib.Culture.Strings.Scale_factor_denominator, Encoder_EncParam_ScaleFactorDenominator)
                            {
                                OldValue = EncParam.ScaleFactorDenominator
                            });
                        }
                        else
                        {
                            ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.ScaleFactorDenominator);
                        }
                    }

                    var ulongMaxCount = UInt64.Parse(EncParam.MaxCount.ToString("x"), NumberStyles.HexNumber);
                    item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_MaxCount);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperUlongParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Encoder_mask, Encoder_EncParam_MaxCount)
                        {
                            OldValue = ulongMaxCount
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperUlongParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, ulongMaxCount);
                    }

                    var ulongInc_RefSoftSyncMask = EncParam.Inc is null ? null : (ulong?)UInt64.Parse(EncParam.Inc.RefSoftSyncMask.ToString("x"), NumberStyles.HexNumber);
                    item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_Inc_RefSoftSyncMask);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperUlongParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Encoder_sub_mask, Encoder_EncParam_Inc_RefSoftSyncMask)
                        {
                            OldValue = ulongInc_RefSoftSyncMask
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperUlongParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, ulongInc_RefSoftSyncMask);
                    }

                    item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_Inverse);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperBoolParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Invert_encoder_counting_direct, Encoder_EncParam_Inverse)
                        {
                            OldValue = EncParam.Inverse
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperBoolParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.Inverse);
                    }

                    item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_ModuloFactor);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Position, TcDriveManagerLib.Culture.Strings.Modulo_factor, Encoder_EncParam_ModuloFactor)
                        {
                            OldValue = EncParam.ModuloFactor
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.ModuloFactor);
                    }

                    EnumStruct enumReferenceSystem = GetNcEncReferenceSystemEnumStruct(EncParam.ReferenceSystem);
                    item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_ReferenceSystem);
                    if (item is null)
                    {
                        var enumStructs = new List<EnumStruct>();
                        foreach (var enumValue in Enum.GetValues(typeof(NcEncReferenceSystemEnum)))
                        {
                            var uVal = (int)enumValue;
                            enumStructs.Add(new EnumStruct()
                            {
                                EnumText = DMUtil.GetXmlEnumName<NcEncReferenceSystemEnum>((NcEncReferenceSystemEnum)enumValue),
                                EnumValue = (UInt32)uVal
                            });
                        }

                        Items.Add(new NcAxisDefWrapperEnumParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Encoder_reference_system, Encoder_EncParam_ReferenceSystem)
                        {
                            OldValue = enumReferenceSystem,
                            Enums = enumStructs,
                            IsUIVisible = false
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperEnumParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, enumReferenceSystem);
                    }

                    item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_Offset);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Encoder_position_offset, Encoder_EncParam_Offset)
                        {
                            OldValue = EncParam.Offset,
                            IsUIVisible = false
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.Offset);
                    }

                    if (EncParam.SoftEndMinControl is not null)
                    {
                        item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_SoftEndMinControl_Enable);
                        if (item is null)
                        {
                            Items.Add(new NcAxisDefWrapperBoolParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Enable_encoder_soft_minimum_li, Encoder_EncParam_SoftEndMinControl_Enable)
                            {
                                OldValue = EncParam.SoftEndMinControl.Enable,
                                IsUIVisible = false
                            });
                        }
                        else
                        {
                            ((NcAxisDefWrapperBoolParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.SoftEndMinControl.Enable);
                        }

                        item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_SoftEndMinControl_Range);
                        if (item is null)
                        {
                            Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Soft_minimum_limit, Encoder_EncParam_SoftEndMinControl_Range)
                            {
                                OldValue = EncParam.SoftEndMinControl.Range,
                                IsUIVisible = false
                            });
                        }
                        else
                        {
                            ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.SoftEndMinControl.Range);
                        }
                    }

                    if (EncParam.SoftEndMaxControl is not null)
                    {
                        item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_SoftEndMaxControl_Enable);
                        if (item is null)
                        {
                            Items.Add(new NcAxisDefWrapperBoolParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Enable_encoder_soft_maximum_li, Encoder_EncParam_SoftEndMaxControl_Enable)
                            {
                                OldValue = EncParam.SoftEndMaxControl.Enable,
                                IsUIVisible = false
                            });
                        }
                        else
                        {
                            ((NcAxisDefWrapperBoolParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.SoftEndMaxControl.Enable);
                        }

                        item = Items.FirstOrDefault(p => p.Path == Encoder_EncParam_SoftEndMaxControl_Range);
                        if (item is null)
                        {
                            Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Soft_maximum_limit, Encoder_EncParam_SoftEndMaxControl_Range)
                            {
                                OldValue = EncParam.SoftEndMaxControl.Range,
                                IsUIVisible = false
                            });
                        }
                        else
                        {
                            ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, EncParam.SoftEndMaxControl.Range);
                        }
                    }

                    item = Items.FirstOrDefault(p => p.Path == Drive_DrvParam_Inverse);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperBoolParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Invert_motor_polarity, Drive_DrvParam_Inverse)
                        {
                            OldValue = DrvParam.Inverse
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperBoolParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, DrvParam.Inverse);
                    }

                    item = Items.FirstOrDefault(p => p.Path == Drive_DrvParam_Analog_VeloScale);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Scale, TcDriveManagerLib.Culture.Strings.Output_velocity_scaling_factor, Drive_DrvParam_Analog_VeloScale)
                        {
                            OldValue = DrvParam.Analog?.VeloScale
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, DrvParam.Analog?.VeloScale);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Unit);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperTextParaItem(ConfigValueType.Text, TcDriveManagerLib.Culture.Strings.Unit, NcAxisDefWrapper.AxisParam_Unit)
                        {
                            OldText = AxisParam.Unit
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperTextParaItem)item).OldText = AxisParam.Unit;
                    }

                    item = Items.FirstOrDefault(p => p.Path == Drive_DrvParam_Analog_VeloReferenz);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Velocity, TcDriveManagerLib.Culture.Strings.Reference_velocity_110_of_max_, Drive_DrvParam_Analog_VeloReferenz)
                        {
                            OldValue = DrvParam.Analog?.VeloReferenz
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, DrvParam.Analog?.VeloReferenz);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Velo_Maximum);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Velocity, TcDriveManagerLib.Culture.Strings.Maximum_velocity_100_of_max_mo, NcAxisDefWrapper.AxisParam_Velo_Maximum)
                        {
                            OldValue = AxisParam.Velo?.Maximum
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Velo?.Maximum);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Velo_Fast);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Velocity, TcDriveManagerLib.Culture.Strings.Fast_velocity_100_of_max_motor, NcAxisDefWrapper.AxisParam_Velo_Fast)
                        {
                            OldValue = AxisParam.Velo?.Fast
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Velo?.Fast);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Velo_FastManual);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Velocity, TcDriveManagerLib.Culture.Strings.Manual_velocity_fast_30_of_max, NcAxisDefWrapper.AxisParam_Velo_FastManual)
                        {
                            OldValue = AxisParam.Velo?.FastManual
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Velo?.FastManual);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Velo_SlowManual);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Velocity, TcDriveManagerLib.Culture.Strings.Manual_velocity_slow_5_of_max_, NcAxisDefWrapper.AxisParam_Velo_SlowManual)
                        {
                            OldValue = AxisParam.Velo?.SlowManual
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Velo?.SlowManual);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Velo_RefSearch);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Velocity, TcDriveManagerLib.Culture.Strings.Calibration_velocity_towards_p, NcAxisDefWrapper.AxisParam_Velo_RefSearch)
                        {
                            OldValue = AxisParam.Velo?.RefSearch
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Velo?.RefSearch);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Velo_RefSync);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Velocity, TcDriveManagerLib.Culture.Strings.Calibration_velocity_off_plc_c, NcAxisDefWrapper.AxisParam_Velo_RefSync)
                        {
                            OldValue = AxisParam.Velo?.RefSync
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Velo?.RefSync);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Dynamic_Acceleration);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Acceleration, TcDriveManagerLib.Culture.Strings.Acceleration_with_an_accelerat, NcAxisDefWrapper.AxisParam_Dynamic_Acceleration)
                        {
                            OldValue = AxisParam.Dynamic?.Acceleration
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Dynamic?.Acceleration);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Dynamic_Deceleration);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Acceleration, TcDriveManagerLib.Culture.Strings.Decceleration_with_an_accelera, NcAxisDefWrapper.AxisParam_Dynamic_Deceleration)
                        {
                            OldValue = AxisParam.Dynamic?.Deceleration
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Dynamic?.Deceleration);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Dynamic_AccelerationMaximum);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Acceleration, TcDriveManagerLib.Culture.Strings.Max_allowed_acceleration, NcAxisDefWrapper.AxisParam_Dynamic_AccelerationMaximum)
                        {
                            OldValue = AxisParam.Dynamic?.AccelerationMaximum
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Dynamic?.AccelerationMaximum);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Dynamic_DecelerationMaximum);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Acceleration, TcDriveManagerLib.Culture.Strings.Max_allowed_decceleration, NcAxisDefWrapper.AxisParam_Dynamic_DecelerationMaximum)
                        {
                            OldValue = AxisParam.Dynamic?.DecelerationMaximum
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Dynamic?.DecelerationMaximum);
                    }

                    item = Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.AxisParam_Dynamic_Jerk);
                    if (item is null)
                    {
                        Items.Add(new NcAxisDefWrapperDoubleParaItem(ConfigValueType.Jerk, TcDriveManagerLib.Culture.Strings.Jerk_with_an_acceleration_time, NcAxisDefWrapper.AxisParam_Dynamic_Jerk)
                        {
                            OldValue = AxisParam.Dynamic?.Jerk
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperDoubleParaItem)item).SetValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, AxisParam.Dynamic?.Jerk);
                    }
                }
            }
        }

        /// <summary>
        /// get the Xml
        /// </summary>
        /// <param name="eleName"></param>
        /// <param name="ncWrapperItemPath"></param>
        /// <returns></returns>
        public XElement GetNcXElement(string eleName = "NcAxisDef", string ncWrapperItemPath = null)
        {
            // Writes changed NC parameters as children of a new element named eleName. Without a
            // path, every item that is selected, visible and changed fills the element. With a
            // path, only that item is written, when it has changed, regardless of selection and
            // visibility. An unknown path or no changes give an empty element rather than null.
            var node = new XElement(eleName);

            if (string.IsNullOrEmpty(ncWrapperItemPath))
            {
                // Items must not be null here, and the parameters are written in list order.
                foreach (var para in Items)
                {
                    if (para.IsSelected && para.IsUIVisible && para.ValueChanged)
                    {
                        para.FillXElement(node);
                    }
                }
            }
            else
            {
                var itemPara = Items.FirstOrDefault(n => n.Path == ncWrapperItemPath);
                if (itemPara is not null && itemPara.ValueChanged)
                {
                    itemPara.FillXElement(node);
                }
            }

            return node;
        }

        /// <summary>
        /// Tree items whose ItemType equals this value are the only ones
        /// CheckIfTcSmTreeItemHasTcModuleInstance examines and descends into.
        /// </summary>
        private const int CoESoEParamsItemType = 48;

        /// <summary>
        /// Data type GUIDs that SetValueType compares against a parameter's base type GUID to
        /// choose the CLR value type. The BIT1 and BIT8 entries bound a range compared with
        /// Guid.CompareTo.
        /// </summary>
        private static readonly Guid GUID_DataType_BYTE8 = Guid.Parse("{18071995-0000-0000-0000-000000000001}");
        private static readonly Guid GUID_DataType_USINT8 = Guid.Parse("{18071995-0000-0000-0000-000000000002}");
        private static readonly Guid GUID_DataType_SINT8 = Guid.Parse("{18071995-0000-0000-0000-000000000003}");
        private static readonly Guid GUID_DataType_WORD16 = Guid.Parse("{18071995-0000-0000-0000-000000000004}");
        private static readonly Guid GUID_DataType_UINT16 = Guid.Parse("{18071995-0000-0000-0000-000000000005}");
        private static readonly Guid GUID_DataType_INT16 = Guid.Parse("{18071995-0000-0000-0000-000000000006}");
        private static readonly Guid GUID_DataType_DWORD32 = Guid.Parse("{18071995-0000-0000-0000-000000000007}");
        private static readonly Guid GUID_DataType_UDINT32 = Guid.Parse("{18071995-0000-0000-0000-000000000008}");
        private static readonly Guid GUID_DataType_DINT32 = Guid.Parse("{18071995-0000-0000-0000-000000000009}");
        private static readonly Guid GUID_DataType_LWORD64 = Guid.Parse("{18071995-0000-0000-0000-00000000000A}");
        private static readonly Guid GUID_DataType_ULINT64 = Guid.Parse("{18071995-0000-0000-0000-00000000000B}");
        private static readonly Guid GUID_DataType_LINT64 = Guid.Parse("{18071995-0000-0000-0000-00000000000C}");
        private static readonly Guid GUID_DataType_REAL32 = Guid.Parse("{18071995-0000-0000-0000-00000000000D}");
        private static readonly Guid GUID_DataType_LREAL64 = Guid.Parse("{18071995-0000-0000-0000-00000000000E}");
        private static readonly Guid GUID_DataType_BIT1 = Guid.Parse("{18071995-0000-0000-0000-000000000010}");
        private static readonly Guid GUID_DataType_BIT8 = Guid.Parse("{18071995-0000-0000-0000-000000000017}");
        private static readonly Guid GUID_DataType_BOOL8 = Guid.Parse("{18071995-0000-0000-0000-000000000030}");

        /// <summary>
        /// Parameter ids that InitResetMcItemsCurrentValue matches against TComData.PTCID, through
        /// MCParaConfigDefList, to find the module parameter behind each item path.
        /// </summary>
        private static ulong MC_PTCID_EncParam_ReferenceSystem = 84082945u;
        private static ulong MC_PTCID_EncParam_ScaleFactorNumerator = 84082947u;
        private static ulong MC_PTCID_EncParam_ScaleFactorDenominator = 84082948u;
        private static ulong MC_PTCID_EncParam_MaxCount = 84082957u;
        private static ulong MC_PTCID_EncParam_Inc_RefSoftSyncMask = 84082959u;
        private static ulong MC_PTCID_EncParam_Offset = 84082950u;
        private static ulong MC_PTCID_DrvParam_VeloScale = 84082978u;
        private static ulong MC_PTCID_DrvParam_Inverse = 84082968u;
        private static ulong MC_PTCID_AxisParam_Unit = 84488231u;
        private static ulong MC_PTCID_AxisParam_Velo_Maximum = 84488201u;
        private static ulong MC_PTCID_AxisParam_Velo_SlowManual = 84488229u;
        private static ulong MC_PTCID_AxisParam_Velo_FastManual = 84488230u;
        private static ulong MC_PTCID_AxisParam_Dynamic_AccelerationMaximum = 84488202u;
        private static ulong MC_PTCID_AxisParam_Dynamic_DecelerationMaximum = 84488203u;
        private static ulong MC_PTCID_AxisParam_Dynamic_Acceleration = 84488204u;
        private static ulong MC_PTCID_AxisParam_Dynamic_Deceleration = 84488205u;
        private static ulong MC_PTCID_AxisParam_Dynamic_Jerk = 84488206u;
        private static ulong MC_PTCID_AxisParam_Dynamic_JerkMax = 84488213u;
        private static ulong MC_PTCID_AxisParam_Monitoring_PositionSoftLimitParameters = 84082979u;

        /// <summary>
        /// Name suffixes appended to the soft limit parameter's TComData name to look up its sub
        /// items, so the minimum limit is found under tcomData.Name + ".Minimum Limit".
        /// </summary>
        static readonly string MC_Subitem_PositionSoftLimitParameters_MinLimitEnforcementMode = ".Minimum Limit Enforcement Mode";
        static readonly string MC_Subitem_PositionSoftLimitParameters_MinLimit = ".Minimum Limit";
        static readonly string MC_Subitem_PositionSoftLimitParameters_MaxLimitEnforcementMode = ".Maximum Limit Enforcement Mode";
        static readonly string MC_Subitem_PositionSoftLimitParameters_MaxLimit = ".Maximum Limit";

        /// <summary>
        /// MC counterpart of GetNCParaConfigDefs: maps module parameter ids to the same item paths
        /// the NC branch uses, with category, default visibility and display text. Entries without
        /// DisplayName fall back to the parameter's own path from TComData. The soft limit entry
        /// has no Path of its own and maps four sub items instead. The list order decides the order
        /// in which MC items are first added.
        /// </summary>
        private static readonly List<MCParaConfigDef> MCParaConfigDefList = new List<MCParaConfigDef>()
            {
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_EncParam_ScaleFactorNumerator, Path = NcAxisDefWrapper.Encoder_EncParam_ScaleFactorNumerator, ConfigType = NcAxisDefWrapper.ConfigValueType.Scalingfactor},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_EncParam_ScaleFactorDenominator, Path = NcAxisDefWrapper.Encoder_EncParam_ScaleFactorDenominator, ConfigType = NcAxisDefWrapper.ConfigValueType.Scalingfactor},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_EncParam_MaxCount, Path = NcAxisDefWrapper.Encoder_EncParam_MaxCount, ConfigType = NcAxisDefWrapper.ConfigValueType.Scale},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_EncParam_Inc_RefSoftSyncMask, Path = NcAxisDefWrapper.Encoder_EncParam_Inc_RefSoftSyncMask, ConfigType = NcAxisDefWrapper.ConfigValueType.Scale},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_EncParam_ReferenceSystem, Path = NcAxisDefWrapper.Encoder_EncParam_ReferenceSystem, ConfigType = NcAxisDefWrapper.ConfigValueType.Scale, IsDefaultVisible = false},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_EncParam_Offset, Path = NcAxisDefWrapper.Encoder_EncParam_Offset, ConfigType = NcAxisDefWrapper.ConfigValueType.Scale, IsDefaultVisible = false},
                new MCParaConfigDef(){ PTCID=NcAxisDefWrapper.MC_PTCID_AxisParam_Monitoring_PositionSoftLimitParameters, ConfigType = NcAxisDefWrapper.ConfigValueType.Scale, IsDefaultVisible = false, SubItems=new List<MCParaConfigDefSubItem>()
                {
                    new MCParaConfigDefSubItem(){ PTCIDSubItem=NcAxisDefWrapper.MC_Subitem_PositionSoftLimitParameters_MinLimitEnforcementMode, Path=NcAxisDefWrapper.Encoder_EncParam_SoftEndMinControl_Enable},
                    new MCParaConfigDefSubItem(){ PTCIDSubItem=NcAxisDefWrapper.MC_Subitem_PositionSoftLimitParameters_MinLimit, Path=NcAxisDefWrapper.Encoder_EncParam_SoftEndMinControl_Range},
                    new MCParaConfigDefSubItem(){ PTCIDSubItem=NcAxisDefWrapper.MC_Subitem_PositionSoftLimitParameters_MaxLimitEnforcementMode, Path=NcAxisDefWrapper.Encoder_EncParam_SoftEndMaxControl_Enable},
                    new MCParaConfigDefSubItem(){ PTCIDSubItem=NcAxisDefWrapper.MC_Subitem_PositionSoftLimitParameters_MaxLimit, Path=NcAxisDefWrapper.Encoder_EncParam_SoftEndMaxControl_Range},
                }},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_DrvParam_Inverse, Path = NcAxisDefWrapper.Drive_DrvParam_Inverse, ConfigType = NcAxisDefWrapper.ConfigValueType.Scale},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_DrvParam_VeloScale, Path = NcAxisDefWrapper.Drive_DrvParam_Analog_VeloScale, ConfigType = NcAxisDefWrapper.ConfigValueType.Scale},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Unit, Path = NcAxisDefWrapper.AxisParam_Unit, ConfigType = NcAxisDefWrapper.ConfigValueType.Position},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Velo_Maximum, Path = NcAxisDefWrapper.AxisParam_Velo_Maximum, ConfigType = NcAxisDefWrapper.ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Maximum_velocity_100_of_max_mo},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Velo_FastManual, Path = NcAxisDefWrapper.AxisParam_Velo_FastManual, ConfigType = NcAxisDefWrapper.ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Fast_velocity_100_of_max_motor},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Velo_SlowManual, Path = NcAxisDefWrapper.AxisParam_Velo_SlowManual, ConfigType = NcAxisDefWrapper.ConfigValueType.Velocity, DisplayName = TcDriveManagerLib.Culture.Strings.Manual_velocity_slow_5_of_max_},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Dynamic_Acceleration, Path = NcAxisDefWrapper.AxisParam_Dynamic_Acceleration, ConfigType = NcAxisDefWrapper.ConfigValueType.Acceleration, DisplayName = TcDriveManagerLib.Culture.Strings.Acceleration_with_an_accelerat},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Dynamic_Deceleration, Path = NcAxisDefWrapper.AxisParam_Dynamic_Deceleration, ConfigType = NcAxisDefWrapper.ConfigValueType.Acceleration, DisplayName = TcDriveManagerLib.Culture.Strings.Decceleration_with_an_accelera},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Dynamic_AccelerationMaximum, Path = NcAxisDefWrapper.AxisParam_Dynamic_AccelerationMaximum, ConfigType = NcAxisDefWrapper.ConfigValueType.Acceleration, DisplayName = TcDriveManagerLib.Culture.Strings.Max_allowed_acceleration},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Dynamic_DecelerationMaximum, Path = NcAxisDefWrapper.AxisParam_Dynamic_DecelerationMaximum, ConfigType = NcAxisDefWrapper.ConfigValueType.Acceleration, DisplayName = TcDriveManagerLib.Culture.Strings.Max_allowed_decceleration},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Dynamic_Jerk, Path = NcAxisDefWrapper.AxisParam_Dynamic_Jerk, ConfigType = NcAxisDefWrapper.ConfigValueType.Jerk, DisplayName = TcDriveManagerLib.Culture.Strings.Jerk_with_an_acceleration_time},
                new MCParaConfigDef(){ PTCID = NcAxisDefWrapper.MC_PTCID_AxisParam_Dynamic_JerkMax, Path = NcAxisDefWrapper.AxisParam_Dynamic_JerkMaximum, ConfigType = NcAxisDefWrapper.ConfigValueType.Jerk, DisplayName = TcDriveManagerLib.Culture.Strings.Max_allowed_jerk},
            };

        /// <summary>
        /// Keeps tcomDataList in step with the modules in McSmTreeItemTreeItemWithModuleInstanceDic
        /// in three passes. The first drops the cache when a module has no entry. The second
        /// rebuilds the cache from the modules' parameter definitions when it is empty. The third
        /// copies every module's ParameterValues into matching entries or sub entries as their
        /// SetValue. The dictionary must be filled first, which RefreshSmTreeItemModuleInstanceDic
        /// does just before calling here.
        /// </summary>
        private void InitRefreshTComDataList()
        {
            // A module whose object id has no cached entry, for instance after the tree gained a
            // module, clears the whole cache so the next pass rebuilds it from scratch.
            if (this.tcomDataList?.Count > 0)
            {
                foreach (var dicMcAxes in McSmTreeItemTreeItemWithModuleInstanceDic)
                {
                    // Object ids are strings in the tree; they are turned into ulong so they can
                    // be compared with TargetSmTreeItemObjectId.
                    ulong targetSmTreeItemObjectId = TcBaseData.Extra.ParseHexDecStringToUlong(dicMcAxes.Value.ObjectId);
                    var tcomData = tcomDataList.FirstOrDefault(p => p.TargetSmTreeItemObjectId == targetSmTreeItemObjectId);
                    if (tcomData is null)
                    {
                        tcomDataList.Clear();
                        break;
                    }
                }
            }

            // Rebuild: one TComData per parameter definition of each module, tagged with the
            // module's object id, so the same parameter id in different modules stays distinct.
            if (tcomDataList.Count() == 0)
            {
                foreach (var dicMcAxes in McSmTreeItemTreeItemWithModuleInstanceDic)
                {
                    var targetSmTreeItemObjectId = dicMcAxes.Value.ObjectId;
                    var targetSmTreeItemObjectIdUlong = TcBaseData.Extra.ParseHexDecStringToUlong(targetSmTreeItemObjectId);
                    var mcAxisModuleInstance = dicMcAxes.Value.TcModuleInstance;
                    var parameterTypeParameters = mcAxisModuleInstance?.Module?.Parameters?.Parameter;
                    if (parameterTypeParameters is not null)
                    {
                        foreach (var ptp in parameterTypeParameters)
                        {
                            // Array parameters are left out; only parameters without array info
                            // become TComData.
                            if (ptp.GetArrayInfoType() is null)
                            {
                                // The entry starts without a parent; its name, bit size and parsed
                                // parameter id come from the definition.
                                var tcomData = new TComData(null)
                                {
                                    TargetSmTreeItemObjectId = targetSmTreeItemObjectIdUlong,
                                    Name = ptp.Name.Value,
                                    BitSize = (int)ptp.BitSize.Value,
                                    PTCID = TcBaseData.Extra.ParseHexDecStringToUlong(ptp.PTCID)
                                };
                                // The base type decides the value type and, through the module's
                                // data types, any sub items and enum texts; see InitTComDataItem.
                                var baseType = ptp.GetParameterTypeBaseType();

                                // Sub items and enum texts are built before the entry is added, so
                                // the value pass below sees the complete tree.
                                InitTComDataItem(mcAxisModuleInstance, tcomData, baseType);
                                tcomDataList.Add(tcomData);
                            }
                        }
                    }
                }
            }

            // Values are applied on every call, also when the cache was reused, so each entry's
            // SetValue follows the module's current ParameterValues.
            foreach (var dicMcAxes in McSmTreeItemTreeItemWithModuleInstanceDic)
            {
                var parameterValues = dicMcAxes.Value.TcModuleInstance?.Module?.ParameterValues;
                var valuesObjectId = TcBaseData.Extra.ParseHexDecStringToUlong(dicMcAxes.Value.ObjectId);
                if (parameterValues is not null)
                {
                    foreach (var paraValue in parameterValues)
                    {
                        // An entry matches when it belongs to the same module and its Name is a
                        // prefix of the value's name; the first such entry in list order is taken.
                        // A value named exactly like the entry sets the entry itself, and a longer
                        // name is looked up among its sub items.
                        var tcomDataItem = tcomDataList.FirstOrDefault(p => p.TargetSmTreeItemObjectId == valuesObjectId && paraValue.Name.StartsWith(p.Name));
                        if (tcomDataItem is not null)
                        {
                            var parameterTypeParameter = paraValue;

                            // When both texts are present the timestamp is written, not the value.
                            // Empty or null texts leave the slot as it was.
                            var strTimeStamp = parameterTypeParameter.GetNoneDataItem(ItemsChoiceType.TimeStamp);
                            var strValue = parameterTypeParameter.GetNoneDataItem(ItemsChoiceType.Value);
                            if (tcomDataItem.Name == paraValue.Name)
                            {
                                if (!string.IsNullOrEmpty(strTimeStamp))
                                {
                                    tcomDataItem.SetDisplayValue(WhichValue.SetValue, strTimeStamp, CultureInfo.InvariantCulture);
                                }
                                else if (!string.IsNullOrEmpty(strValue))
                                {
                                    tcomDataItem.SetDisplayValue(WhichValue.SetValue, strValue, CultureInfo.InvariantCulture);
                                }
                            }
                            else if (tcomDataItem.Items?.Count() > 0)
                            {
                                // Sub items are only searched when the entry has any, and a name
                                // with no matching sub item is ignored.
                                var subComDataItem = tcomDataItem.LookupSubItem(paraValue.Name);
                                if (subComDataItem is not null)
                                {
                                    if (!string.IsNullOrEmpty(strTimeStamp))
                                    {
                                        subComDataItem.SetDisplayValue(WhichValue.SetValue, strTimeStamp, CultureInfo.InvariantCulture);
                                    }
                                    else if (!string.IsNullOrEmpty(strValue))
                                    {
                                        subComDataItem.SetDisplayValue(WhichValue.SetValue, strValue, CultureInfo.InvariantCulture);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets comData.ValueType from a base type GUID, but only when BitSize fits the width of
        /// the chosen CLR type. Example: a 16-bit parameter whose GUID equals GUID_DataType_UINT16
        /// becomes ushort, while the same GUID with BitSize 20 matches nothing. Without a GUID or a
        /// match, ValueType is left as it was. A ValueType that NewNcAxisDefWrapperParaitem does
        /// not map means InitResetMCItem adds no item for the parameter.
        /// </summary>
        private static void SetValueType(TComDataItem comData, TypeType baseType)
        {
            if (baseType?.GUID is not null)
            {
                // Guid.Parse throws FormatException for a GUID string that is not well formed.
                var guid = Guid.Parse(baseType.GUID);
                if (guid == GUID_DataType_UDINT32 && comData.BitSize <= 32)
                {
                    comData.ValueType = typeof(uint);
                }
                else if (guid == GUID_DataType_UINT16 && comData.BitSize <= 16)
                {
                    comData.ValueType = typeof(ushort);
                }
                else if (guid == GUID_DataType_INT16 && comData.BitSize <= 16)
                {
                    comData.ValueType = typeof(short);
                }
                else if (guid == GUID_DataType_BOOL8 && comData.BitSize <= 8)
                {
                    comData.ValueType = typeof(bool);
                }
                else if (guid == GUID_DataType_LREAL64 && comData.BitSize <= 64)
                {
                    comData.ValueType = typeof(double);
                }
                else if (guid == GUID_DataType_LWORD64 && comData.BitSize <= 64)
                {
                    comData.ValueType = typeof(ulong);
                }
                else if (guid == GUID_DataType_USINT8 && comData.BitSize <= 8)
                {
                    comData.ValueType = typeof(byte);
                }
                else if (guid == GUID_DataType_DWORD32 && comData.BitSize <= 32)
                {
                    comData.ValueType = typeof(int);
                }
                else if (guid == GUID_DataType_WORD16 && comData.BitSize <= 16)
                {
                    comData.ValueType = typeof(short);
                }
                else if (guid == GUID_DataType_SINT8 && comData.BitSize <= 8)
                {
                    comData.ValueType = typeof(sbyte);
                }
                else if (guid == GUID_DataType_DINT32 && comData.BitSize <= 32)
                {
                    comData.ValueType = typeof(int);
                }
                else if (guid == GUID_DataType_BYTE8 && comData.BitSize <= 8)
                {
                    comData.ValueType = typeof(byte);
                }
                else if (guid == GUID_DataType_ULINT64 && comData.BitSize <= 64)
                {
                    comData.ValueType = typeof(ulong);
                }
                else if (guid == GUID_DataType_LINT64 && comData.BitSize <= 64)
                {
                    comData.ValueType = typeof(long);
                }
                else if (guid == GUID_DataType_REAL32 && comData.BitSize <= 32)
                {
                    comData.ValueType = typeof(float);
                }
                else if (guid.CompareTo(GUID_DataType_BIT1) >= 0 && guid.CompareTo(GUID_DataType_BIT8) <= 0 && comData.BitSize >= 1 && comData.BitSize <= 8)
                {
                    // GUIDs from GUID_DataType_BIT1 to GUID_DataType_BIT8 in Guid.CompareTo order,
                    // with a BitSize of 1 to 8, are held as a byte.
                    comData.ValueType = typeof(byte);
                }
            }
        }

        /// <summary>
        /// Fills one TComDataItem from its base type, recursing into structured types. The GUID is
        /// recorded, then the module's DataTypes are searched for a definition with that GUID. A
        /// definition adds one sub item per member, with name, bit size and bit offset, each filled
        /// by a recursive call. An enumeration definition takes its value type from its own base
        /// type and gets a copy of its enum texts. Without a definition, the GUID is treated as a
        /// plain base type.
        /// </summary>
        private void InitTComDataItem(TcModuleInstance mcAxisModuleInstance, TComDataItem comDataItem, TypeType baseType)
        {
            if (baseType is not null)
            {
                comDataItem.DataTypeStringInFile = baseType.GUID;

                // The first data type whose Name GUID equals the base type GUID is used.
                var dataTypesTypeDataType = mcAxisModuleInstance?.DataTypes?.DataType?.FirstOrDefault(d => d.Name?.GUID == baseType?.GUID);
                if (dataTypesTypeDataType is not null)
                {
                    var subItemTypes = dataTypesTypeDataType.GetSubItemTypes();
                    if (subItemTypes is not null)
                    {
                        foreach (var subItemType in subItemTypes)
                        {
                            // The parent is passed in; GetMcXElement later reaches the owning
                            // TComData from an item's MCParaData through GetTopPara.
                            var subComDataItem = new TComDataItem(comDataItem);
                            subComDataItem.Name = subItemType.Name.Value;
                            subComDataItem.BitSize = (int)subItemType.BitSize.Value;
                            subComDataItem.BitOffs = (int)subItemType.BitOffs.Value;
                            comDataItem.Items.Add(subComDataItem);

                            InitTComDataItem(mcAxisModuleInstance, subComDataItem, subItemType.Type);
                        }
                    }

                    var enumInfos = dataTypesTypeDataType.GetEnumInfos();
                    if (enumInfos?.Count > 0)
                    {
                        // A structured definition without enum infos gets no value type here; only
                        // its sub items do.
                        SetValueType(comDataItem, dataTypesTypeDataType.GetParameterTypeBaseType());

                        foreach (var enumInfo in enumInfos)
                        {
                            // Each enum text is copied as a single name entry, which
                            // GetEnumStructs reads back with the invariant culture's LCID.
                            comDataItem.EnumInfos.Add(new TcBaseData.EnumInfoType() { EnumText = enumInfo.Enum, Text = new TcBaseData.NameType[] { new TcBaseData.NameType() { Value = enumInfo.Text.Value } } });
                        }
                    }
                }
                else
                {
                    SetValueType(comDataItem, baseType);
                }
            }
        }

        /// <summary>
        /// Rebuilds the set of tree items whose module instances supply MC parameters, then
        /// refreshes the TComData cache from them. The dictionary is emptied every time. It then
        /// holds the axis item when it has a module instance, plus items of the
        /// CoESoEParamsItemType type that have a module instance, taken from
        /// hiddenChildSmTreeItems, from below the axis, and from their descendants of that type.
        /// Dictionary.Add throws ArgumentException for a key already present, so no tree item may
        /// be reached twice across these walks.
        /// </summary>
        internal void RefreshSmTreeItemModuleInstanceDic(TcSmTreeItem ncItem, TreeItem ncTreeItem, List<TcSmTreeItem> hiddenChildSmTreeItems)
        {
            // Created on the first MC refresh; later refreshes reuse and clear the same
            // dictionary.
            if (McSmTreeItemTreeItemWithModuleInstanceDic is null)
            {
                McSmTreeItemTreeItemWithModuleInstanceDic = new Dictionary<TcSmTreeItem, TreeItem>();
            }

            McSmTreeItemTreeItemWithModuleInstanceDic.Clear();

            if (ncTreeItem?.TcModuleInstance is not null)
            {
                McSmTreeItemTreeItemWithModuleInstanceDic.Add(ncItem, ncTreeItem);
            }

            if (hiddenChildSmTreeItems is not null)
            {
                foreach (var smTreeItem in hiddenChildSmTreeItems)
                {
                    CheckIfTcSmTreeItemHasTcModuleInstance(smTreeItem);
                }
            }

            // The child walk starts at the axis item itself.
            FillCoESoEEncoderDriveTcSmTreeItem(ncItem);

            // Must come last, since the cache is checked against and filled from the dictionary
            // just built.
            InitRefreshTComDataList();
        }

        /// <summary>
        /// Turns the enum infos of a TComDataItem into EnumStructs of number and invariant-culture
        /// text. It returns null for a null item or one without enum infos, which InitResetMCItem
        /// treats as a plain value parameter.
        /// </summary>
        private List<EnumStruct> GetEnumStructs(TComDataItem comDataItem)
        {
            if (comDataItem is not null)
            {
                var enumInfoCount = comDataItem.EnumInfos?.Count();
                if (enumInfoCount > 0)
                {
                    var enumStructs = new List<EnumStruct>();
                    foreach (var enumInfo in comDataItem.EnumInfos)
                    {
                        var enumStruct = new EnumStruct((uint)enumInfo.Enum, TcBaseData.Extra.GetCultureName(enumInfo.Text, CultureInfo.InvariantCulture.LCID));
                        enumStructs.Add(enumStruct);
                    }

                    return enumStructs;
                }
            }

            return null;
        }

        /// <summary>
        /// MC-mode refresh: rebuilds the module dictionary and TComData cache, marks the axis as
        /// MC, then walks MCParaConfigDefList. Each parameter found in the cache is handed to
        /// InitResetMCItem. AxisType becomes MC even when no module was found, and in that case
        /// Items is not touched.
        /// </summary>
        private void InitResetMcItemsCurrentValue(TcSmTreeItem ncItem, TreeItem ncTreeItem, List<TcSmTreeItem> hiddenChildSmTreeItems)
        {
            // getting TComData
            RefreshSmTreeItemModuleInstanceDic(ncItem, ncTreeItem, hiddenChildSmTreeItems);

            AxisType = NcCncMcAxisType.MC;
            if (McSmTreeItemTreeItemWithModuleInstanceDic?.Count > 0)
            {
                if (Items == null)
                {
                    Items = new List<INcAxisDefWrapperParaItemGeneric>();
                }

                foreach (var mcParaConfigDef in NcAxisDefWrapper.MCParaConfigDefList)
                {
                    // The first cached entry with the id is used, across all modules, so when
                    // several modules share an id the one listed first in tcomDataList wins.
                    // Definitions without a cached parameter produce no item.
                    var tcomData = tcomDataList.FirstOrDefault(p => p.PTCID == mcParaConfigDef.PTCID);
                    if (tcomData is not null)
                    {
                        if (mcParaConfigDef.SubItems is not null)
                        {
                            foreach (var subItem in mcParaConfigDef.SubItems)
                            {
                                // Sub items are found by the parameter's name followed by the
                                // suffix, for example tcomData.Name + ".Maximum Limit"; a missing
                                // sub item is skipped.
                                var subComData = tcomData.LookupSubItem(tcomData.Name + subItem.PTCIDSubItem);
                                if (subComData is not null)
                                {
                                    InitResetMCItem(mcParaConfigDef, subComData, subItem.Path);
                                }
                            }
                        }
                        else
                        {
                            InitResetMCItem(mcParaConfigDef, tcomData, mcParaConfigDef.Path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates or updates the item for one MC parameter from the parameter's SetValue. Nothing
        /// happens while SetValue is null, so parameters without a value in ParameterValues get no
        /// item. Enum parameters become enum items whose choice list comes from the enum infos.
        /// Other parameters become items of the class matching tcomData.ValueType, shown with
        /// integers in hex.
        /// </summary>
        private void InitResetMCItem(MCParaConfigDef mcParaConfigDef, TComDataItem tcomData, string path)
        {
            if (tcomData?.SetValue is not null)
            {
                var configValueType = mcParaConfigDef.ConfigType;
                // The display text falls back to tcomData.GetPath() when the definition has none.
                var displayName = string.IsNullOrEmpty(mcParaConfigDef.DisplayName) ? tcomData.GetPath() : mcParaConfigDef.DisplayName;

                var enumStructs = GetEnumStructs(tcomData);
                INcAxisDefWrapperParaItemGeneric item;
                if (enumStructs?.Count > 0)
                {
                    item = Items.FirstOrDefault(p => p.Path == path);
                    // Convert.ToUInt32 throws if SetValue cannot be converted, for example a
                    // number outside the UInt32 range.
                    var nEnum = Convert.ToUInt32(tcomData.SetValue);
                    if (item is null)
                    {
                        // A new item gets the EnumStruct matching the number as its current value
                        // (OldValue), or null when the number is not in the list. An existing item
                        // is updated through SetValueWithEnumValue on the CurrentValue slot.
                        Items.Add(new NcAxisDefWrapperEnumParaItem(configValueType, displayName, path)
                        {
                            MCParaData = tcomData,
                            OldValue = enumStructs.FirstOrDefault(p => p.EnumValue == nEnum),
                            Enums = enumStructs,
                            IsUIVisible = mcParaConfigDef.IsDefaultVisible
                        });
                    }
                    else
                    {
                        ((NcAxisDefWrapperEnumParaItem)item).SetValueWithEnumValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, nEnum);
                    }
                }
                else
                {
                    item = Items.FirstOrDefault(p => p.Path == path);
                    if (item is null)
                    {
                        // A ValueType the factory does not map gives no item, and the SetParameter
                        // call below then returns null without effect.
                        item = NewNcAxisDefWrapperParaitem(tcomData.ValueType, configValueType, path, displayName);
                        if (item is not null)
                        {
                            item.MCParaData = tcomData;
                            item.IsUIVisible = mcParaConfigDef.IsDefaultVisible;
                            item.ShowIntegerInHexFormat = true;
                            Items.Add(item);
                        }
                    }

                    // Writes the current value for both new and existing items, converting
                    // SetValue to the item's type.
                    SetParameter(path, NcAxisDefWrapper.NCWhichValue.CurrentValue, tcomData.SetValue);
                }
            }
        }
        /// <summary>
        /// Walks the children of mcItem and hands each to CheckIfTcSmTreeItemHasTcModuleInstance.
        /// The two methods call each other to descend through the tree.
        /// </summary>
        private void FillCoESoEEncoderDriveTcSmTreeItem(TcSmTreeItem mcItem)
        {
            foreach (var childSmTreeItem in mcItem.GetChilds())
            {
                CheckIfTcSmTreeItemHasTcModuleInstance(childSmTreeItem);
            }
        }

        private void CheckIfTcSmTreeItemHasTcModuleInstance(TcSmTreeItem child)
        {
            // Only children of this item type are examined; a child of another type is skipped
            // together with everything below it.
            if (child.ItemType == CoESoEParamsItemType)
            {
                var treeItem = child.GetTreeItem();
                // Items of the right type without a module instance are not added, but their
                // children are still walked.
                if (treeItem.TcModuleInstance is not null)
                {
                    McSmTreeItemTreeItemWithModuleInstanceDic.Add(child, treeItem);
                }

                FillCoESoEEncoderDriveTcSmTreeItem(child);
            }
        }

        /// <summary>
        /// Maps each contributing tree item to its resolved TreeItem. It is null until the first MC
        /// refresh and is rebuilt on every one. GetMcXElement uses it to find the module behind a
        /// tree item.
        /// </summary>
        internal Dictionary<TcSmTreeItem, TreeItem> McSmTreeItemTreeItemWithModuleInstanceDic { get; private set; }

        /// <summary>
        /// Writes the changed MC parameters of one module as a
        /// TcModuleInstance/Module/ParameterValues element tree. Only items whose MCParaData leads
        /// to a TComData with this module's object id are written, so each contributing tree item
        /// needs its own call. It returns null for a null tree item, a module dictionary that was
        /// never built, or a tree item without a module instance.
        /// </summary>
        public XElement GetMcXElement(TcSmTreeItem smTreeitem, string ncWrapperItemPath = null)
        {
            if (smTreeitem is null)
            {
                return null;
            }

            // The dictionary indexer throws KeyNotFoundException for a tree item that is not a
            // key, so only keys of McSmTreeItemTreeItemWithModuleInstanceDic may be passed.
            var treeItem = this.McSmTreeItemTreeItemWithModuleInstanceDic?[smTreeitem];
            if (treeItem is null)
            {
                return null;
            }

            if (treeItem.TcModuleInstance is not null)
            {
                // The module's object id as a ulong, compared below with each item's
                // TargetSmTreeItemObjectId.
                var targetSmTreeItemObjectId = TcBaseData.Extra.ParseHexDecStringToUlong(treeItem.ObjectId);

                // The skeleton is returned whenever the module exists, even if no parameter is
                // written into ParameterValues.
                var nodeModule = new XElement("TcModuleInstance");

                var nodePath = new XElement("Module");
                nodeModule.Add(nodePath);

                var nodePv = new XElement("ParameterValues");
                nodePath.Add(nodePv);

                // As in GetNcXElement, without a path every selected, visible and changed item is
                // considered, while a named item is written when changed regardless of selection
                // and visibility.
                if (string.IsNullOrEmpty(ncWrapperItemPath))
                {
                    foreach (var para in Items)
                    {
                        // The top of an item's MCParaData chain is cast to TComData, the type of
                        // every tcomDataList entry, to compare module object ids; items without
                        // MCParaData are skipped.
                        if (para.IsSelected && para.IsUIVisible && para.ValueChanged
                            && para.MCParaData is not null
                            && ((TComData)para.MCParaData.GetTopPara()).TargetSmTreeItemObjectId == targetSmTreeItemObjectId)
                        {
                            para.FillXElement(nodePv);
                        }
                    }
                }
                else
                {
                    var itemPara = Items.FirstOrDefault(n => n.Path == ncWrapperItemPath);
                    if (itemPara is not null && itemPara.ValueChanged
                        && itemPara.MCParaData is not null
                        && ((TComData)itemPara.MCParaData.GetTopPara()).TargetSmTreeItemObjectId == targetSmTreeItemObjectId)
                    {
                        itemPara.FillXElement(nodePv);
                    }
                }

                return nodeModule;
            }

            return null;
        }

        /// <summary>
        /// Category of a parameter item, set by the NC definitions and MCParaConfigDefList.
        /// ResetNewValue uses it to choose which items and velocity fields to clear.
        /// </summary>
        public enum ConfigValueType : int
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Text
            /// </summary>
            Text = 1,

            /// <summary>
            /// Scale
            /// </summary>
            Scale = 2,

            /// <summary>
            /// Time
            /// </summary>
            Time = 3,

            /// <summary>
            /// Scalingfactor
            /// </summary>
            Scalingfactor = 4,

            /// <summary>
            /// Position
            /// </summary>
            Position = 5,

            /// <summary>
            /// Velocity
            /// </summary>
            Velocity = 6,

            /// <summary>
            /// Acceleration
            /// </summary>
            Acceleration = 7,

            /// <summary>
            /// Jerk
            /// </summary>
            Jerk = 8
        }

        /// <summary>
        /// Selects which of an item's three value slots SetParameter and the item getters address.
        /// For text items, CurrentValue maps to OldText, NewValue to NewText, and OnlineValue to
        /// OnlineText.
        /// </summary>
        public enum NCWhichValue : int
        {
            /// <summary>
            /// get/set Online Value
            /// </summary>
            OnlineValue = 0,

            /// <summary>
            /// get/set Current Value
            /// </summary>
            CurrentValue = 1,

            /// <summary>
            /// get/set New Value
            /// </summary>
            NewValue = 2,
        }

        /// <summary>
        /// Item paths shared by the NC definitions and MCParaConfigDefList, so an item has the same
        /// path in both modes. Lookups in Items, GetNcScaleFactor and SetParameter's unit aliases
        /// compare against these strings.
        /// </summary>
        public static readonly string AxisParam_Unit = "AxisParam.Unit";
        public static readonly string AxisParam_Velo_Maximum = "AxisParam.Velo.Maximum";
        public static readonly string AxisParam_Velo_Fast = "AxisParam.Velo.Fast";
        public static readonly string AxisParam_Velo_FastManual = "AxisParam.Velo.FastManual";
        public static readonly string AxisParam_Velo_SlowManual = "AxisParam.Velo.SlowManual";
        public static readonly string AxisParam_Velo_RefSearch = "AxisParam.Velo.RefSearch";
        public static readonly string AxisParam_Velo_RefSync = "AxisParam.Velo.RefSync";
        public static readonly string AxisParam_Dynamic_Acceleration = "AxisParam.Dynamic.Acceleration";
        public static readonly string AxisParam_Dynamic_Deceleration = "AxisParam.Dynamic.Deceleration";
        public static readonly string AxisParam_Dynamic_AccelerationMaximum = "AxisParam.Dynamic.AccelerationMaximum";
        public static readonly string AxisParam_Dynamic_DecelerationMaximum = "AxisParam.Dynamic.DecelerationMaximum";
        public static readonly string AxisParam_Dynamic_Jerk = "AxisParam.Dynamic.Jerk";
        public static readonly string AxisParam_Dynamic_JerkMaximum = "AxisParam.Dynamic.JerkMaximum";

        /// <summary>
        /// Encoder parameter paths; the scale factor appears either alone or as the
        /// numerator/denominator pair, never both, for NC axes.
        /// </summary>
        public static readonly string Encoder_EncParam_ScaleFactor = "Encoder.EncParam.ScaleFactor";
        public static readonly string Encoder_EncParam_ScaleFactorNumerator = "Encoder.EncParam.ScaleFactorNumerator";
        public static readonly string Encoder_EncParam_ScaleFactorDenominator = "Encoder.EncParam.ScaleFactorDenominator";
        public static readonly string Encoder_EncParam_MaxCount = "Encoder.EncParam.MaxCount";
        public static readonly string Encoder_EncParam_Inc_RefSoftSyncMask = "Encoder.EncParam.Inc.RefSoftSyncMask";
        public static readonly string Encoder_EncParam_Inverse = "Encoder.EncParam.Inverse";
        public static readonly string Encoder_EncParam_ModuloFactor = "Encoder.EncParam.ModuloFactor";
        public static readonly string Encoder_EncParam_ReferenceSystem = "Encoder.EncParam.ReferenceSystem";
        public static readonly string Encoder_EncParam_Offset = "Encoder.EncParam.Offset";
        public static readonly string Encoder_EncParam_SoftEndMinControl_Enable = "Encoder.EncParam.SoftEndMinControl.Enable";
        public static readonly string Encoder_EncParam_SoftEndMinControl_Range = "Encoder.EncParam.SoftEndMinControl.Range";
        public static readonly string Encoder_EncParam_SoftEndMaxControl_Enable = "Encoder.EncParam.SoftEndMaxControl.Enable";
        public static readonly string Encoder_EncParam_SoftEndMaxControl_Range = "Encoder.EncParam.SoftEndMaxControl.Range";

        /// <summary>
        /// Drive parameter paths; VeloReferenz is listed under the Velocity category, the other two
        /// under Scale.
        /// </summary>
        public static readonly string Drive_DrvParam_Inverse = "Drive.DrvParam.Inverse";
        public static readonly string Drive_DrvParam_Analog_VeloScale = "Drive.DrvParam.Analog.VeloScale";
        public static readonly string Drive_DrvParam_Analog_VeloReferenz = "Drive.DrvParam.Analog.VeloReferenz";

        /// <summary>
        /// One NC parameter as produced by GetNCParaConfigDefs. A set EnumStructs means an enum
        /// item; otherwise ValueType chooses the item class.
        /// </summary>
        private class NCParaConfigDef
        {
            public string Path;
            public ConfigValueType ConfigType;
            public string DisplayName;
            public Type ValueType;
            public object CurrentValue;
            /// <summary>
            /// Items are visible unless a definition says otherwise.
            /// </summary>
            public bool IsDefaultVisible = true;
            public List<EnumStruct> EnumStructs;
        }

        /// <summary>
        /// One MC parameter as listed in MCParaConfigDefList, with either a Path for a plain
        /// parameter or SubItems for a structured one.
        /// </summary>
        private class MCParaConfigDef
        {
            /// <summary>
            /// Compared with TComData.PTCID; the values come from the MC_PTCID constants.
            /// </summary>
            public ulong PTCID;
            public string Path;
            public ConfigValueType ConfigType;
            /// <summary>
            /// When set, Path is not used, and each sub item maps a name suffix to its own item
            /// path.
            /// </summary>
            public List<MCParaConfigDefSubItem> SubItems;
            public string DisplayName;
            public bool IsDefaultVisible = true;
        }
        /// <summary>
        /// Pairs a name suffix of a structured MC parameter with the item path that suffix feeds.
        /// </summary>
        private struct MCParaConfigDefSubItem
        {
            public string PTCIDSubItem;
            public string Path;
        }
    }
}
