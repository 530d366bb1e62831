/*
 * Builds the AX5000 axis main configuration and writes its results back to the drive. An
 * AX5000-specific input is filled from a work block (motor database, commutation and second
 * feedback, load) and from set values read out of the startup list. The input then goes to
 * AX5000AxisMainBuilder for verification and a result. Results become preview rows that compare
 * current and new values and say whether each can be set. Settable values are written into SoE
 * parameter items, their top-level parameters get init commands in the startup list, and the list
 * is saved once if any command was created or updated. Callers run UpdateAxisMainInput, then
 * GetAxisMainInput, then Verify, then GetResult.
 */
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.Ads.TypeSystem;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// AX5000 TcHelper
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {


        #region AxisMainBuilder
        //initialization all the required parameters for AxisMainBuilder       
        public void UpdateAxisMainInputWithWorkBlock(AxisMainInput axisMainInput, DMInverterChannelTypeBlock workBlock)
        {
            // Does nothing unless both arguments are present and the input is the AX5000 type; any
            // other input leaves everything unchanged.
            if (axisMainInput != null && workBlock != null && axisMainInput is AX5000AxisMainInput)
            {
                AX5000AxisMainInput ax5000AxisMainInput = axisMainInput as AX5000AxisMainInput;

                // With no motor, MotorModel keeps whatever it held before. A motor that has
                // neither database clears MotorModel to null.
                if (workBlock.Motor != null)
                {
                    // The synchronous database wins when both are set. Only this branch reads the
                    // encoder position offset, so an asynchronous motor keeps any earlier
                    // EncPosOff.
                    if(workBlock.Motor.SynchronAcMotorDatabase != null)
                    {
                        ax5000AxisMainInput.MotorModel = workBlock.Motor.SynchronAcMotorDatabase;

                        // Takes the first database parameter named EncPosOff. If there is none, or
                        // it has no data, EncPosOff keeps its previous value.
                        DSParameterType data1307 = workBlock.Motor.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.EncPosOff);
                        if (data1307 != null && data1307.Data != null)
                        {
                            ax5000AxisMainInput.EncPosOff = UnitUtil.CreateMDDouble(data1307.Data);
                        }

                    }
                    else if (workBlock.Motor.AsynchronAcMotorDatabase != null)
                    {
                        ax5000AxisMainInput.MotorModel = workBlock.Motor.AsynchronAcMotorDatabase;
                    }
                    else
                    {
                        ax5000AxisMainInput.MotorModel = null;
                    }
                }
                   
                // Feedback 1 is the first feedback entry marked for commutation. It is null when
                // the list is null, is empty or has no such entry.
                ax5000AxisMainInput.DMFeedback1 = 
                       workBlock.Feedback != null && workBlock.Feedback.Count > 0 ? 
                        workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation) : null;

                // Copied unconditionally, so a block without a load clears the load set earlier.
                ax5000AxisMainInput.Load = workBlock.Load;

                // Feedback 2 is chosen the same way, from the first entry marked Feedback2.
                ax5000AxisMainInput.DMFeedback2 =
                        workBlock.Feedback != null && workBlock.Feedback.Count > 0 ?
                        workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2) : null;
            }
        }



        /// <summary>
        /// Fills position resolution, modulo and scaling fields from set values in the startup
        /// list. Every read after the first depends on the position resolution: when
        /// GetPositionResolutionNumDenom returns null, nothing else is updated. Each later field is
        /// overwritten only when its parameter yields a value, so missing parameters leave earlier
        /// values in place.
        /// </summary>
        internal async Task UpdateAX5000AxisMainInputWithParameters(AX5000AxisMainInput axisMainInput, List<ParaData> _parameters, IDriveTree drvTree)
        {
            // Tree nodes that are not inverter channels are ignored without error.
            if(drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmInverterChannelType = (DMInverterChannelType)drvTree;

                if (axisMainInput!=null && _parameters != null)
                {
                    // The channel id selects the per-channel value in every read below.
                    int nChn = dmInverterChannelType.ChnId;

                    //(25) P-0-0257 NumDenom
                    ScalingFactor curPosResoFeedback1 = await GetPositionResolutionNumDenom(dmInverterChannelType, _parameters,WhichValue.SetValue);
                    if (curPosResoFeedback1 != null)
                    {
                        double nNum = curPosResoFeedback1.Numerator;
                        double nDen = curPosResoFeedback1.Denominator;
                        // A new ScalingFactor is built from the copied numerator and denominator,
                        // so the input does not hold the instance returned by the lookup.
                        axisMainInput.CurPosResoFb1 = new ScalingFactor() { Numerator = nNum, Denominator = nDen };


                        //(26) P-0-0076.7 Bit7
                        SoEDataItem soe_0076_Bit7 = LookupSoEDataItem(_parameters, 76, "Bit 7");
                        // Bit 7 of P-0-0076 is read as a number and truncated to int. For example,
                        // 1.0 turns drive modulo on and 0.0 turns it off.
                        double? _0076Bit7 = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soe_0076_Bit7, WhichValue.SetValue);
                        if (_0076Bit7.HasValue)
                        {
                            // A missing bit value leaves IsDrvModuloOn unchanged.
                            axisMainInput.IsDrvModuloOn = ((int)_0076Bit7.Value == 1);
                        }


                        //(27) P-0-0103 scp_dModuloValue
                        SoEData soe_0103 = (SoEData)LookupSoEDataItem(_parameters, 103, null);
                        // The hard cast to SoEData needs the lookup with no sub-name to return the
                        // whole parameter; any other non-null item type throws
                        // InvalidCastException. A null modulo value is passed on as it is.
                        double? nModuloValue = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soe_0103, WhichValue.SetValue);


                        //(28) P-0-0279 nNumerator
                        SoEDataItem soe_0279_nNumerator = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0279"), "nNumerator");
                        double? nNumerator = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soe_0279_nNumerator, WhichValue.SetValue);


                        //(29) P-0-0279 nDenominator
                        SoEDataItem soe_0279_nDenominator = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0279"), "nDenominator");
                        // The modulo value, numerator and denominator are handed over together,
                        // each possibly null, so the input can set modulo and reminder as one
                        // step.
                        double? nDenominator = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soe_0279_nDenominator, WhichValue.SetValue);

                        //Set Modulo and Reminder together
                        axisMainInput.SetCurDrvModuloAndReminderValue(nModuloValue, nNumerator, nDenominator);


                        //(30) P-0-0076 scp_iDrvPosDataScaling
                        SoEData soe_0076 = (SoEData)LookupSoEDataItem(_parameters, 76, null);
                        double? _0076 = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soe_0076, WhichValue.SetValue);
                        if (_0076.HasValue)
                        {
                            // The cast to ushort drops any fractional part of the scaling type
                            // read as double.
                            axisMainInput.DrvPosDataScalingType = (ushort)_0076.Value;
                        }


                        //(31) P-0-0044 scp_nDrvVeloSPDataScaling
                        SoEData soe_0044 = (SoEData)LookupSoEDataItem(_parameters, 44, null);
                        double? _0044 = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soe_0044, WhichValue.SetValue);
                        if (_0044.HasValue)
                        {
                            // Velocity scaling type is truncated to ushort the same way.
                            axisMainInput.DrvVeloDataScalingType = (ushort)_0044.Value;
                        }

                        //(32) P-0-0045 scp_nDrvVeloSPDataScalingFactor
                        SoEData soe_0045 = (SoEData)LookupSoEDataItem(_parameters, 45, null);
                        double? _0045 = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soe_0045, WhichValue.SetValue);
                        if (_0045.HasValue)
                        {
                            // The scaling factor is also stored as ushort, so a value with a
                            // fraction, for example 2.5, becomes 2.
                            axisMainInput.DrvVeloDataScalingFactor = (ushort)_0045.Value;
                        }

                        //(33) P-0-0046 scp_nDrvVeloSPDataScalingExponent
                        SoEData soe_0046 = (SoEData)LookupSoEDataItem(_parameters, 46, null);
                        double? _0046 = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soe_0046, WhichValue.SetValue);
                        if (_0046.HasValue)
                        {
                            // The exponent is stored as a signed short, so negative exponents such
                            // as -3 keep their sign.
                            axisMainInput.DrvVeloDataScalingExponent = (short)_0046.Value;
                        }
                    }

                }
            }

           
        }

        /// <summary>
        /// Returns null for a null input or a non-AX5000 input, so callers must check the result
        /// before use.
        /// </summary>
        public AxisMainResult GetAxisMainResult(AxisMainInput axisMainInput)
        {
            if (axisMainInput != null && axisMainInput is AX5000AxisMainInput)
            {
                return AX5000AxisMainBuilder.GetResult((AX5000AxisMainInput)axisMainInput);
            }

            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, when the node is not an inverter channel or the result
        /// is not AX5000. Returns an empty list when no value can be previewed. Items come in a
        /// fixed order: gear ratio Rm, Rg, modulo value, reminder numerator, reminder denominator,
        /// linear feed constant.
        /// </summary>
        public List<AxisMainResultPreviewItem> GetAxisMainResultPreviewItems(IDriveTree drvTree, AxisMainResult axisMainRet, List<ParaData> _parameters)
        {
            List<AxisMainResultPreviewItem> ret = null;

            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmInverterChannelType = (DMInverterChannelType)drvTree;

                if (axisMainRet != null && axisMainRet is AX5000AxisMainResult)
                {
                    AX5000AxisMainResult ax5000AxisMainRet = (AX5000AxisMainResult)axisMainRet;
                    ret = new List<AxisMainResultPreviewItem>();

                    if (ax5000AxisMainRet.DrvGearRatioFb1 != null)
                    {
                        // Values are boxed as ulong so NewAxisMainResultItem takes its integer
                        // comparison path. A null row, from a missing or read-only parameter, is
                        // skipped.
                        AxisMainResultPreviewItem previewItem = NewAxisMainResultItem(dmInverterChannelType, "DrvGearRatioFb1", "Rm",
                                                                                        _parameters, "AxisMain_DrvGearRatioFb1_Rm",
                                                                                        (ulong)ax5000AxisMainRet.DrvGearRatioFb1.Rm);
                        if (previewItem != null) { ret.Add(previewItem); }


                        previewItem = NewAxisMainResultItem(dmInverterChannelType, "DrvGearRatioFb1", "Rg",
                                                                                        _parameters, "AxisMain_DrvGearRatioFb1_Rg",
                                                                                        (ulong)ax5000AxisMainRet.DrvGearRatioFb1.Rg);
                        if (previewItem != null) { ret.Add(previewItem); }
                    }

                    if (ax5000AxisMainRet.DrvModuloValue.HasValue)
                    {
                        // Only a modulo value that is present is previewed; it is truncated to
                        // ulong.
                        AxisMainResultPreviewItem previewItem = NewAxisMainResultItem(dmInverterChannelType, "DrvModuloValue", null,
                                                                                        _parameters, DriveManagerParaNames.Modulo_Value,
                                                                                        (ulong)ax5000AxisMainRet.DrvModuloValue.Value);
                        if (previewItem != null) { ret.Add(previewItem); }
                    }

                    if(ax5000AxisMainRet.DrvModuloReminder != null)
                    {
                        // The reminder's numerator and denominator become two rows that each map
                        // to their own drive manager property name.
                        AxisMainResultPreviewItem previewItem = NewAxisMainResultItem(dmInverterChannelType, "DrvModuloReminder", "Numerator",
                                                                                        _parameters, DriveManagerParaNames.Modulo_Reminder_Num,
                                                                                        (ulong)ax5000AxisMainRet.DrvModuloReminder.Numerator);
                        if (previewItem != null) { ret.Add(previewItem); }


                        previewItem = NewAxisMainResultItem(dmInverterChannelType, "DrvModuloReminder", "Denominator",
                                                                                        _parameters, DriveManagerParaNames.Modulo_Reminder_Denom,
                                                                                        (ulong)ax5000AxisMainRet.DrvModuloReminder.Denominator);
                        if (previewItem != null) { ret.Add(previewItem); }
                    }



                    // Changes the unit of the result object itself to micrometer before
                    // ValueInUnit is read. The preview value is therefore expressed in that unit,
                    // and the change stays on the result for later readers. The value is passed as
                    // a double, so it takes the rounding comparison path.
                    if (ax5000AxisMainRet.FeedConstantLinearFb2 != null && ax5000AxisMainRet.FeedConstantLinearFb2.Unit is Privalix.TcDriveCommon.Unit.DistanceUnit)
                    {
                        ((ax5000AxisMainRet.FeedConstantLinearFb2.Unit as Privalix.TcDriveCommon.Unit.DistanceUnit)).UnitEnum = Privalix.TcDriveCommon.Unit.DistanceUnit.DistanceUnitEnum.micrometer;

                        AxisMainResultPreviewItem previewItem = NewAxisMainResultItem(dmInverterChannelType, "FeedConstantLinearFb2", null,
                                                                                        _parameters, "FeedConstantLinearFb2",
                                                                                        ax5000AxisMainRet.FeedConstantLinearFb2.ValueInUnit);
                        if (previewItem != null) { ret.Add(previewItem); }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds one preview row for a drive parameter found by drive manager property name. A
        /// read-only parameter gives null. A missing parameter gives null, except for
        /// FeedConstantLinearFb2, which gets a row with no parameter, no current value and CanSet
        /// true.
        /// </summary>
        private AxisMainResultPreviewItem NewAxisMainResultItem(IDriveTree drvTree, string name, string subName
                                                                  , List<ParaData> _parameters, string propName
                                                                  , object nValue)
        {
            if(drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmInverterChannelType = (DMInverterChannelType)drvTree;
                int nChn = dmInverterChannelType.ChnId;

                SoEDataItem drvPara = (SoEDataItem)GetParamterPerDMPropName(dmInverterChannelType, _parameters, propName);
                if(drvPara != null)
                {
                    if (!drvPara.IsReadOnly(nChn))
                    {
                        // The runtime type is kept to decide later how CurrentValue is boxed.
                        Type nType = nValue.GetType();
                        double? dVal = drvPara.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                        // When no current value can be read, the new value can always be set.
                        bool canSet = dVal == null;
                        if (dVal != null)
                        {
                            if (nValue is double || nValue is float)
                            {
                                // Floating values are compared after both are rounded to the
                                // parameter's decimal places. With 2 places, a current 1.004 and a
                                // new 1.001 both round to 1.00, so CanSet is false.
                                int nDecimalPlaces = drvPara.GetChnDecimalPlaces(nChn);
                                double dValDr = Math.Round(dVal.Value, nDecimalPlaces);
                                double dValNv = Math.Round((double)nValue, nDecimalPlaces);

                                canSet = !(dValDr == dValNv);
                            }
                            else
                            {
                                // Integer values are compared after both are truncated to ulong. A
                                // current 10.0 and a new 10UL are equal, so CanSet is false.
                                canSet = (ulong)dVal.Value != (ulong)nValue;
                            }
                        }

                        // The current value's enum text is looked up only when a current value
                        // exists; the new value is always converted to long, so nValue must be a
                        // numeric boxed type that converts that way.
                        EnumInfoType curEnumToType = dVal != null ? drvPara.EnumInfos.FirstOrDefault(e => e.Enum == (long)dVal.Value) : null;
                        EnumInfoType newEnumInfo = drvPara.EnumInfos.FirstOrDefault(e => e.Enum == (long)Convert.ToDouble(nValue));

                        // Enum texts use the current culture's LCID and are null when no enum
                        // entry matches the value.
                        AxisMainResultPreviewItem ret = new AxisMainResultPreviewItem()
                                                        {
                                                            Name                    = name,
                                                            SubItemName             = subName,
                                                            Para                    = drvPara,
                                                            CurrentValueEnumText    = curEnumToType != null ? curEnumToType.Text.GetCultureName(TcLogic.CurrentCulture.LCID) : null,
                                                            NewValue                = nValue,
                                                            NewValueEnumText        = newEnumInfo != null ? newEnumInfo.Text.GetCultureName(TcLogic.CurrentCulture.LCID) : null,
                                                            CanSet                  = canSet,
                                                        };

                        // Only a double new value keeps a double current value. A float or integer
                        // new value makes the current value a truncated ulong?, and a missing
                        // current value stays null.
                        if (nType == typeof(double))
                        {
                            ret.CurrentValue = dVal;
                        }
                        else
                        {
                            ret.CurrentValue = dVal != null ? (ulong?)dVal.Value : null;
                        }


                        return ret;
                    }
                }
                else
                {
                    // A missing parameter is accepted only for the feed constant.
                    // ConfigureAxisMain writes that value by its own route and skips rows that
                    // have no parameter.
                    if (propName == "FeedConstantLinearFb2")
                    {
                        AxisMainResultPreviewItem ret = new AxisMainResultPreviewItem()
                        {
                            Name = name,
                            SubItemName = subName,
                            NewValue = nValue,
                            CanSet = true,
                        };

                        return ret;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same type check as GetAxisMainResult: any input that is not AX5000, including null,
        /// returns null.
        /// </summary>
        public AxisMainVerifyResult VerifyAxisMain(AxisMainInput axisMainInput)
        {
            if (axisMainInput is AX5000AxisMainInput)
            {
                return AX5000AxisMainBuilder.Verify((AX5000AxisMainInput)axisMainInput);
            }

            return null;
        }


        /// <summary>
        /// Refreshes the input from the tree and the parameters, then verifies it. Only block 0 is
        /// handled. Any other block, any other node type or any exception returns null, and the
        /// exception is not reported.
        /// </summary>
        public AxisMainVerifyResult VerifyAxisMain(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            try
            {
                if (drvTree is DMInverterChannelType && nBlock == 0)
                {
                    DMInverterChannelType dmInverterChannelType = (DMInverterChannelType)drvTree;
                    var block = dmInverterChannelType.Block[nBlock];
                    // Must run before GetAxisMainInput so that verification sees current parameter
                    // values.
                    UpdateAxisMainInput(dmInverterChannelType, nBlock, _parameters);
                    // If GetAxisMainInput returns an input that is not AX5000, the cast throws,
                    // and the catch below turns that into null.
                    return AX5000AxisMainBuilder.Verify((AX5000AxisMainInput)GetAxisMainInput(dmInverterChannelType, nBlock, _parameters));
                }
            }
            catch(Exception )
            {
            }

            return null;
        }

        /// <summary>
        /// Full configuration pass for block 0: optionally refresh the input, verify it, compute
        /// the result, write settable preview values into SoE items, handle the linear feed
        /// constant, ensure init commands and save. Returns the verify result only when it is valid
        /// and a result exists. Otherwise returns null, and exceptions are reported as errors.
        /// </summary>
        public AxisMainVerifyResult ConfigureAxisMain(IDriveTree drvTree, int nBlock, List<ParaData> _parameters
                    , AxisMainBuilderCause axisMainBuilderCause, bool shouldUpdateInputFirst)
        {
            try
            {
                if (drvTree is DMInverterChannelType && nBlock == 0)
                {
                    DMInverterChannelType dmInverterChannelType = drvTree as DMInverterChannelType;
                    int nChn = dmInverterChannelType.ChnId;
                    // Callers pass false when the input is already up to date, so that stored
                    // input is reused as it is.
                    if (shouldUpdateInputFirst) { UpdateAxisMainInput(drvTree, nBlock, _parameters); }
                    AX5000AxisMainInput axisMainInput = (AX5000AxisMainInput)GetAxisMainInput(drvTree, nBlock, _parameters);
                    AxisMainVerifyResult verifyResult = AX5000AxisMainBuilder.Verify(axisMainInput);
                    if (verifyResult.IsValid)
                    {
                        // Counts changes made to the startup list, so the list is saved at most
                        // once, at the end.
                        int nSynInfo = 0;
                        AX5000AxisMainResult axisMainResult = AX5000AxisMainBuilder.GetResult(axisMainInput);
                        if (axisMainResult != null)
                        {
                            List<SoEData> soeDataList = new List<SoEData>();
                            
                            List<AxisMainResultPreviewItem> previewItems = GetAxisMainResultPreviewItems(drvTree, axisMainResult, _parameters);
                            // With no preview rows nothing is written and nothing is saved, but
                            // the valid verify result is still returned.
                            if (previewItems != null && previewItems.Count > 0)
                            {
                                foreach (AxisMainResultPreviewItem previewItem in previewItems)
                                {
                                    // Only rows that differ from the drive and carry an SoE
                                    // parameter are written. The feed constant row without a
                                    // parameter is skipped here.
                                    if (previewItem.CanSet && previewItem.Para != null && previewItem.Para is SoEDataItem)
                                    {
                                        SoEDataItem soeDataItem = previewItem.Para as SoEDataItem;
                                        // The new value is formatted and parsed with the same
                                        // culture, so decimal separators match.
                                        string sSetDisplayValue = previewItem.GetDisplayNewValue(TcLogic.CurrentCulture);
                                        if (soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, sSetDisplayValue, TcLogic.CurrentCulture))
                                        {
                                            // Rows such as Rm and Rg, or numerator and
                                            // denominator, can belong to one top-level parameter.
                                            // Deduplicating by Index makes each parameter's init
                                            // command be ensured once.
                                            if(soeDataList.FirstOrDefault(s=>s.Index == soeDataItem.Index) == null)
                                            {
                                                soeDataList.Add((SoEData)soeDataItem.GetTopPara());
                                            }
                                        }
                                    }
                                }


                                //Added to take one of the part processing of AX5000's CalculateModuloRotaryWithAxisMainResult() for now.
                                if (axisMainResult.FeedConstantLinearFb2 != null)
                                {
                                    //To find out the Drv parameter's property needed to change
                                    SoEDataItem dmParaFedConstantLinear
                                                        = (SoEDataItem)GetParamterPerDMPropName(dmInverterChannelType, _parameters, "FeedConstantLinearFb2");
                                    // The feed constant parameter is put into the startup list
                                    // only when it exists, a motor model is known and the motor is
                                    // built as linear.
                                    if (dmParaFedConstantLinear != null && axisMainInput.MotorModel != null)
                                    {
                                        //Configuring drive's parameters according to motor type: linear
                                        if (axisMainInput.MotorModel.ConstructType == ConstrTypeType.SyncLin ||
                                            axisMainInput.MotorModel.ConstructType == ConstrTypeType.AsyncLin ||
                                            axisMainInput.MotorModel.ConstructType == ConstrTypeType.SyncLin)
                                        {
                                            // The feed constant goes into the calculated SoE list
                                            // of feedback 2. A true return counts as one change.
                                            if (EnsureSoEDataItemListInStartuplistAndDMCalcSoE(dmInverterChannelType, TcLogic.Startuplist
                                                                                                , axisMainInput.DMFeedback2.Calc.SoE
                                                                                                , new List<SoEDataItem> { dmParaFedConstantLinear }))
                                            {
                                                nSynInfo++;
                                            }
                                        }


                                    }

                                    //Ajust Parameters : Reference to LinMotionApplication.CalculateDrivePreferences() in LinMotion concept
                                    if(CalculateAndAjustParameterForLinearMotorWithLinearFeedback(dmInverterChannelType, nBlock
                                                                                                , TcLogic.Startuplist, _parameters
                                                                                                , axisMainInput.DMFeedback2
                                                                                                , axisMainResult.FeedConstantLinearFb2.ValueInSI))
                                    {
                                        // The linear adjustment runs whenever the result holds a
                                        // feed constant, whatever the motor type. It receives the
                                        // SI value, not the micrometer value shown in the preview,
                                        // and a true return counts as one change.
                                        nSynInfo++;
                                    }
                                }



                                // Each collected top-level parameter gets an init command for this
                                // channel. Only a newly created or updated command counts, so
                                // unchanged commands do not trigger a save.
                                foreach (SoEData data in soeDataList)
                                {
                                    System.Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet>
                                                            ensureSoEInitCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(dmInverterChannelType.ChnId,
                                                                                                               data,
                                                                                                               dmInverterChannelType.IsChnDisabled);

                                    if (ensureSoEInitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew ||
                                        ensureSoEInitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        nSynInfo++;
                                    }
                                }

                                //Save StartupList
                                if (nSynInfo > 0)
                                {
                                    // Saved once after all commands are ensured, not after each
                                    // parameter.
                                    TcLogic.SaveStartuplist(false, false);
                                }
                            }



                            // Returned even when nothing needed to change.
                            return verifyResult;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The full exception text is reported as an error, and the method then returns
                // null.
                WriteReport(ex.ToString(), ReportType.Error,null, false);
                
            }

            return null;
        }


        /// <summary>
        /// Turns a drive modulo value in increments into the application modulo value through the
        /// AX5000 input for block 0. Returns 0.0 when TcLogic or the node is unusable, drive modulo
        /// is off, verification fails, no value results or an exception occurs, so 0.0 cannot be
        /// told apart from a real zero.
        /// </summary>
        public double GetApplicationModuloValue(IDriveTree drvTree, double drvModuloValueInInc)
        {
            try
            {
                if (TcLogic != null && drvTree!=null && drvTree is DMInverterChannelType)
                {
                    // Works on the offline parameter list.
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    DMInverterChannelType dmInverterChannelType = (DMInverterChannelType)drvTree;

                    UpdateAxisMainInput(dmInverterChannelType, 0, _parameters);
                    AX5000AxisMainInput axisMainInput = (AX5000AxisMainInput)GetAxisMainInput(dmInverterChannelType, 0, _parameters);
                    if (axisMainInput != null && axisMainInput.IsDrvModuloOn)
                    {
                        // Verification runs before the given increments are substituted, so the
                        // new modulo value itself is not verified.
                        AxisMainVerifyResult verifyResult = AX5000AxisMainBuilder.Verify(axisMainInput);
                        if (verifyResult != null && verifyResult.IsValid)
                        {
                            // Replaces only the modulo value and keeps the current reminder
                            // numerator and denominator, so ApplicationModuloValue reflects the
                            // given increments under the existing reminder.
                            axisMainInput.SetCurDrvModuloAndReminderValue(drvModuloValueInInc
                                , axisMainInput.CurDrvModuloReminder?.Numerator
                                , axisMainInput.CurDrvModuloReminder?.Denominator);


                            var dvalAppMo = axisMainInput.ApplicationModuloValue;
                            if (dvalAppMo != null)
                            {
                                return dvalAppMo.Value;
                            }
                        }
                    }
                }
            }
            catch { }

            return 0.0;
        }


        /// <summary>
        /// Inverse of GetApplicationModuloValue: sets the application modulo on the input, verifies
        /// it, computes the drive values and writes them. An invalid verification returns the
        /// builder's result. A null TcLogic, node, input or result gives null. An exception gives
        /// an invalid VerifyResult that holds the exception text.
        /// </summary>
        public VerifyResult SetApplicationModuloValue(IDriveTree drvTree, double ncModuloValue)
        {
            VerifyResult verifyRet = null;

            try
            {
                if (TcLogic != null && drvTree != null && drvTree is DMInverterChannelType)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    DMInverterChannelType dmInverterChannelType = (DMInverterChannelType)drvTree;
                    // The channel's modulo parameter block is passed on, so the computed modulo
                    // value is also mirrored there.
                    DriveModuloType iparablockModulo = dmInverterChannelType.Modulo;

                    UpdateAxisMainInput(dmInverterChannelType, 0, _parameters);
                    AX5000AxisMainInput axisMainInput = (AX5000AxisMainInput)GetAxisMainInput(dmInverterChannelType, 0, _parameters);
                    if (axisMainInput != null)
                    {
                        // The previous value is restored only when verification fails. On success
                        // the new value stays on the input.
                        var dValBackup = axisMainInput.ApplicationModuloValue;
                        axisMainInput.ApplicationModuloValue = ncModuloValue;

                        AxisMainVerifyResult verifyResult = AX5000AxisMainBuilder.Verify(axisMainInput);
                        if (verifyResult != null && !verifyResult.IsValid)
                        {
                            axisMainInput.ApplicationModuloValue = dValBackup;

                            return verifyResult;
                        }

                        AX5000AxisMainResult axisMainResult = AX5000AxisMainBuilder.GetResult(axisMainInput);
                        if (axisMainResult != null)
                        {
                            // A fresh list collects the top-level parameters touched while
                            // writing.
                            List<SoEData> soeDataList = new List<SoEData>();
                            verifyRet = SetDriveModuloParameters(drvTree, _parameters
                                , iparablockModulo, 
                                dmInverterChannelType.ChnId, dmInverterChannelType.IsChnDisabled,
                                soeDataList, axisMainResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                verifyRet = new VerifyResult() { IsValid = false, ErrMessage = ex.ToString() };
            }

            return verifyRet;
        }



        /// <summary>
        /// Writes the modulo value and the reminder numerator and denominator into their SoE items,
        /// collects their top-level parameters, ensures init commands and saves the startup list if
        /// anything changed. It returns IsValid true even when a parameter is missing or a value is
        /// rejected.
        /// </summary>
        private VerifyResult SetDriveModuloParameters(IDriveTree drvTree, List<ParaData> _parameters
                                                   , Privalix.TcDriveCommon.Systems.IParameterBlock iparablock
                                                   , int nChn ,bool isDisable,
                                                   List<SoEData> soeDataList
                                                   , AX5000AxisMainResult axisMainResult)
        {
            //Set parameter to drive
            if (axisMainResult.DrvModuloValue.HasValue)
            {
                SoEDataItem soeDataItemModuloValue = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_Value);
                if (soeDataItemModuloValue != null)
                {
                    // The value is formatted in the current culture and parsed back with the same
                    // culture.
                    if (soeDataItemModuloValue.SetDisplayValue(nChn, WhichValue.SetValue, 
                        axisMainResult.DrvModuloValue.Value.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                    {
                        // Only the modulo value is mirrored into the parameter block; the reminder
                        // goes only to the SoE items.
                        iparablock.SetObjectParameter(DriveManagerParaNames.Modulo_Value, axisMainResult.DrvModuloValue.Value);
                        if (soeDataList.FirstOrDefault(s=>s.Index == soeDataItemModuloValue.Index) == null)
                        {
                            soeDataList.Add((SoEData)soeDataItemModuloValue.GetTopPara());
                        }
                    }
                }
            }

            if (axisMainResult.DrvModuloReminder != null)
            {
                SoEDataItem soeDataItemModuloReminderNum = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_Reminder_Num);
                if (soeDataItemModuloReminderNum != null)
                {
                    if (soeDataItemModuloReminderNum.SetDisplayValue(nChn, WhichValue.SetValue, 
                        axisMainResult.DrvModuloReminder.Numerator.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                    {
                        // If the numerator and denominator share one top-level parameter, it is
                        // listed only once.
                        if (soeDataList.FirstOrDefault(s => s.Index == soeDataItemModuloReminderNum.Index) == null)
                        {
                            soeDataList.Add((SoEData)soeDataItemModuloReminderNum.GetTopPara());
                        }
                    }

                }


                SoEDataItem soeDataItemModuloReminderDem = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Modulo_Reminder_Denom);
                if (soeDataItemModuloReminderDem != null)
                {
                    if (soeDataItemModuloReminderDem.SetDisplayValue(nChn, WhichValue.SetValue, 
                        axisMainResult.DrvModuloReminder.Denominator.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                    {
                        if (soeDataList.FirstOrDefault(s => s.Index == soeDataItemModuloReminderDem.Index) == null)
                        {
                            soeDataList.Add((SoEData)soeDataItemModuloReminderDem.GetTopPara());
                        }
                    }
                }
            }

            int nSynInfo = 0;
            // Only created or updated init commands count toward the save below.
            foreach (SoEData data in soeDataList)
            {
                System.Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet>
                                        ensureSoEInitCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(nChn,
                                                                                           data,
                                                                                           isDisable);

                if (ensureSoEInitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew ||
                    ensureSoEInitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                {
                    nSynInfo++;
                }
            }



            //Save StartupList
            if (nSynInfo > 0)
            {
                TcLogic.SaveStartuplist(false, false);
            }

            return new VerifyResult() { IsValid = true };
        }


        /// <summary>
        /// Copies a power supply mains or inverter device value into its drive parameter on channel
        /// 0, then ensures the init command and saves the startup list at once if the command was
        /// created or updated. Other block types, a missing drive parameter or a property the block
        /// lacks leave everything unchanged.
        /// </summary>
        public void SetDriveParaWithDMPara(IDriveTree drvTree, List<ParaData> _parameters, Privalix.TcDriveCommon.Systems.IParameterBlock iparablock, string propName)
        {
            if(iparablock is InfeedTypePowerSupplyMains || iparablock is DMInverterTypeDevice)
            {
                SoEDataItem soeDataItemVal = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, propName);
                if (soeDataItemVal != null)
                {
                    if (iparablock.HasParameter(propName))
                    {
                        // Read for every property, though PowerSupplyType uses the block's enum
                        // instead.
                        double dVal = iparablock.GetParameter(propName);


                        // The supply type is written as a code: three-phase AC is "0",
                        // single-phase AC is "1", single-phase DC is "2". Any other type leaves
                        // the parameter value unchanged, but its init command is still ensured.
                        if (propName == "PowerSupplyType")
                        {
                            MainSupplyType powerSupplyType = ((InfeedTypePowerSupplyMains)iparablock).PowerSupplyType;
                            if (powerSupplyType==MainSupplyType.PHASE_3_AC)
                            {
                                soeDataItemVal.SetDisplayValue(0, WhichValue.SetValue, "0",TcLogic.CurrentCulture, true);
                            }
                            else if (powerSupplyType == MainSupplyType.PHASE_1_AC)
                            {
                                soeDataItemVal.SetDisplayValue(0, WhichValue.SetValue, "1", TcLogic.CurrentCulture, true);
                            }
                            else if (powerSupplyType == MainSupplyType.PHASE_1_DC)
                            {
                                soeDataItemVal.SetDisplayValue(0, WhichValue.SetValue, "2", TcLogic.CurrentCulture, true);
                            }
                        }
                        else
                        {
                            // Every other property is written as the block's numeric value
                            // formatted in the current culture.
                            soeDataItemVal.SetDisplayValue(0, WhichValue.SetValue, dVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, true);
                        }


                        // Channel 0 and "not disabled" are fixed here, unlike the per-channel
                        // calls above.
                        System.Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet>
                                                ensureSoEInitCmdRet = TcLogic.Startuplist.EnsureSoEInitCmd(0,
                                                                                                   (SoEData)soeDataItemVal.GetTopPara(),
                                                                                                   false);

                        if (ensureSoEInitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew ||
                            ensureSoEInitCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist(false, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the offline parameter list and passes it to the overload that takes the list.
        /// </summary>
        public VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, Privalix.TcDriveCommon.Systems.IParameterBlock iparablock, string propName, double dValInSI)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            return TrySetDriveManagerParameter(drvTree, _parameters, iparablock, propName, dValInSI);
        }

        #endregion


    }
}
